/*
 * Declares storage for sites, with separate reads for all sites and for active ones only.
 */
using System.Collections.Generic;
using ValleLin.Core.Models;

namespace ValleLin.Core.Interfaces.Repositories
{
    public interface ISiteRepository
    {
        Site GetById(int id);
        List<Site> GetAll();
        List<Site> GetAllActive();
        void Save(Site site);
        void Delete(int id);
    }
}
