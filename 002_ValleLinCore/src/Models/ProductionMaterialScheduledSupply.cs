/*
 * Describes one open purchase order line as scheduled supply, with its quantity in the original
 * unit and in a base unit, a receipt date and a destination site. The item can be linked to a
 * generic family item.
 */
using System;

namespace ValleLin.Core.Models;

public sealed class ProductionMaterialScheduledSupply
{
    public string SourceKey { get; set; } = string.Empty;
    /// <summary>
    /// Defaults to "SubmittedFirm" until it is assigned.
    /// </summary>
    public string SupplyClass { get; set; } = "SubmittedFirm";
    public int PurchaseOrderId { get; set; }
    public int PurchaseOrderNumber { get; set; }
    public int PurchaseOrderLineId { get; set; }
    public int LineNum { get; set; }
    public int? VendorId { get; set; }
    public string VendorName { get; set; } = string.Empty;
    public int ItemId { get; set; }
    public string ItemCode { get; set; } = string.Empty;
    public string ItemName { get; set; } = string.Empty;
    public int? GenericFamilyItemId { get; set; }
    public string GenericFamilyItemCode { get; set; } = string.Empty;
    public decimal OriginalOutstandingQuantity { get; set; }
    public string OriginalUomCode { get; set; } = string.Empty;
    /// <summary>
    /// Unlike ProductionMaterialRequirement.QuantityBase, this is not nullable, so a supply always
    /// carries a base quantity, which is zero if it is never set.
    /// </summary>
    public decimal QuantityBase { get; set; }
    public string BaseUomCode { get; set; } = string.Empty;
    public DateTime ScheduledReceiptDate { get; set; }
    public int DestinationSiteId { get; set; }
    public string DestinationSiteName { get; set; } = string.Empty;
}
