/*
 * Maps a count or purchase unit code to its eaches per unit.
 */
namespace ValleLin.Core.Models;

public class CountPurchaseUomDefinition
{
    public string? UomCode { get; set; }
    public string? Name { get; set; }
    public decimal EachesPerUom { get; set; }
}
