/*
 * Declares storage for unit conversions, read in full or for one item. ResolveUomCode maps a unit
 * string to a code.
 */
using System.Collections.Generic;
using ValleLin.Core.Models;

namespace ValleLin.Core.Interfaces.Repositories
{
    public interface IUnitConversionRepository
    {
        List<UnitConversion> GetAll();
        List<UnitConversion> GetForItem(int itemId);
        string ResolveUomCode(string uom);
        void Save(UnitConversion conversion);
        void Delete(int id);
    }
}
