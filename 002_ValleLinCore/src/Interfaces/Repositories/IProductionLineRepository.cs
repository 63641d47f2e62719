/*
 * Declares storage for production lines: list all or active only, fetch, save and delete by id.
 */
using System.Collections.Generic;
using ValleLin.Core.Models;

namespace ValleLin.Core.Interfaces.Repositories
{
    public interface IProductionLineRepository
    {
        List<ProductionLine> GetAll();
        List<ProductionLine> GetAllActive();
        ProductionLine GetById(int id);
        void Save(ProductionLine line);
        void Delete(int id);
    }
}
