/*
 * A conversion factor from one unit to another, optionally tied to a single item.
 */
namespace ValleLin.Core.Models
{
    public class UnitConversion
    {
        public int ConversionId { get; set; }
        public int? ItemId { get; set; }
        public string? FromUom { get; set; }
        public string? ToUom { get; set; }
        public decimal Factor { get; set; }
    }
}
