namespace ValleLin.Core.Models;

/// <summary>
/// Snapshot of the landed cost calculated for an item at a point in time.
/// </summary>
public class CostEstimate
{
    /// <summary>Item the costing was requested for.</summary>
    public int RequestedItemId { get; set; }

    /// <summary>Item whose cost data was actually used for costing; may differ from RequestedItemId.</summary>
    public int CostItemId { get; set; }

    /// <summary>VendorId of the effective vendor.</summary>
    public int? EffectiveVendorId { get; set; }

    /// <summary>Name of the effective vendor — populated for display, may be null.</summary>
    public string? EffectiveVendorName { get; set; }

    /// <summary>Raw purchase price before taxes.</summary>
    public decimal EffectivePurchasePrice { get; set; }

    /// <summary>
    /// Combined tax rate (sum of applied tax percentages), 0–100.
    /// </summary>
    public decimal TotalTaxRate { get; set; }

    /// <summary>
    /// Computed landed cost including taxes.
    /// </summary>
    public decimal LandedCost { get; set; }

    /// <summary>
    /// IDs of tax entries that contributed to TotalTaxRate, in application order.
    /// </summary>
    public List<int> AppliedTaxIds { get; set; } = new();

    /// <summary>
    /// Stocking base UOM code for the item, e.g. "EA", "LB", "G".
    /// </summary>
    public string? BaseUomCode { get; set; }

    /// <summary>Purchase UOM code; <c>null</c> when no configured purchase UOM matched the requested UOM.</summary>
    public string? PurchaseUomCode { get; set; }

    /// <summary>
    /// How many stocking units one purchase UOM unit is worth.
    /// </summary>
    public decimal PackQty { get; set; }

    /// <summary>
    /// <see cref="EffectivePurchasePrice"/> expressed per <see cref="BaseUomCode"/>: the pre-tax
    /// purchase price per stocking unit — compare with <see cref="LandedUnitCost"/>.
    /// </summary>
    public decimal EffectiveUnitPrice { get; set; }

    /// <summary>
    /// The fully-loaded stocking-unit cost after taxes.
    /// </summary>
    public decimal LandedUnitCost { get; set; }

    /// <summary>
    /// Free-text description of how this estimate was derived.
    /// Intended for UI display and audit logs, not programmatic dispatch.
    /// </summary>
    public string? Method { get; set; }
}
