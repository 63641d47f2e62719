/*
 * Declares storage for locations: fetch by id, list all or active only, save and delete.
 */
using System.Collections.Generic;
using ValleLin.Core.Models;

namespace ValleLin.Core.Interfaces.Repositories
{
    public interface ILocationRepository
    {
        Location GetById(int id);
        List<Location> GetAll();
        List<Location> GetAllActive();
        void Save(Location loc);
        void Delete(int id);
    }
}
