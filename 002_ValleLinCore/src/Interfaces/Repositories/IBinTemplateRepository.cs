/*
 * Declares basic storage for bin templates: list all, fetch or delete by id, and save.
 */
using System.Collections.Generic;
using ValleLin.Core.Models;

namespace ValleLin.Core.Interfaces.Repositories
{
    public interface IBinTemplateRepository
    {
        List<BinTemplate> GetAll();
        BinTemplate GetById(int id);
        void Save(BinTemplate template);
        void Delete(int id);
    }
}
