/*
 * Pairs a requirement key with a supply key, and records the site, the physical item and the
 * base-unit quantity allocated; no member validates or links the two keys.
 */
namespace ValleLin.Core.Models;

public sealed class ProductionMaterialSupplyAllocation
{
    public string RequirementSourceKey { get; set; } = string.Empty;
    public string SupplySourceKey { get; set; } = string.Empty;
    public string SupplyClass { get; set; } = string.Empty;
    public int SiteId { get; set; }
    public int PhysicalItemId { get; set; }
    public string PhysicalItemCode { get; set; } = string.Empty;
    public decimal QuantityBase { get; set; }
    public string BaseUomCode { get; set; } = string.Empty;
    /// <summary>
    /// Nullable, so an allocation can have no available date.
    /// </summary>
    public DateTime? AvailableDate { get; set; }
}
