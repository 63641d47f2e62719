/*
 * Declares unit conversion between unit strings. Each call takes an optional item id that defaults
 * to null, which allows item-specific conversions.
 */
using System.Collections.Generic;
using ValleLin.Core.Models;

namespace ValleLin.Core.Interfaces.Services
{
    public interface IUnitConversionService
    {
        decimal Convert(decimal quantity, string fromUom, string toUom, int? itemId = null);
        /// <summary>
        /// The factor is nullable, unlike the quantity returned by Convert.
        /// </summary>
        decimal? GetFactor(string fromUom, string toUom, int? itemId = null);
        bool CanConvert(string fromUom, string toUom, int? itemId = null);
        /// <summary>
        /// Lists the units of measure reachable from the given unit.
        /// </summary>
        List<UnitOfMeasure> GetConvertibleUoms(string fromUom, int? itemId = null);
    }
}
