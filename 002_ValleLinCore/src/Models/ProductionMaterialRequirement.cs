/*
 * Describes what a production order line needs in material and which suppliers can provide it. A
 * requirement keeps its quantity in the original unit and, separately, in a base unit. It names a
 * target item, an optional preferred item and an optional hard commitment. Its dates, site and
 * line fields place it in time and space, and each supplier option carries its own lead time and
 * order-by date. Lists start empty and strings start empty, apart from the stated defaults.
 */
using System;
using System.Collections.Generic;

namespace ValleLin.Core.Models;

public sealed class ProductionMaterialRequirement
{
    public string SourceKey { get; set; } = string.Empty;
    public int ProductionOrderId { get; set; }
    public int DocNum { get; set; }
    public int ProductionOrderLineId { get; set; }
    public int LineNum { get; set; }
    public int TargetItemId { get; set; }
    public string TargetItemCode { get; set; } = string.Empty;
    public string TargetItemName { get; set; } = string.Empty;
    public int? PreferredItemId { get; set; }
    public string PreferredItemCode { get; set; } = string.Empty;
    public decimal OriginalOpenQuantity { get; set; }
    public string OriginalUomCode { get; set; } = string.Empty;
    /// <summary>
    /// Nullable, unlike OriginalOpenQuantity, so a requirement can exist with no base-unit
    /// quantity, and readers must handle null before doing arithmetic.
    /// </summary>
    public decimal? QuantityBase { get; set; }
    public string BaseUomCode { get; set; } = string.Empty;
    /// <summary>
    /// Defaults to "PlannedSoft"; TargetKind below defaults to "ExactItem". No member checks either
    /// value against a fixed set.
    /// </summary>
    public string DemandClass { get; set; } = "PlannedSoft";
    public string LifecycleStatus { get; set; } = string.Empty;
    public string ExecutionStatus { get; set; } = string.Empty;
    public string TargetKind { get; set; } = "ExactItem";
    /// <summary>
    /// These three dates are not nullable, so an unset one reads as DateTime.MinValue rather than
    /// null.
    /// </summary>
    public DateTime ProductionDate { get; set; }
    public DateTime StagingRequiredDate { get; set; }
    public DateTime SupplyRequiredDate { get; set; }
    public int? SiteId { get; set; }
    public string SiteName { get; set; } = string.Empty;
    public int? ProductionLineId { get; set; }
    public int? ProductionZoneLocationId { get; set; }
    /// <summary>
    /// The item and the quantity are separate nullable members, and nothing here requires both to
    /// be set together.
    /// </summary>
    public int? HardCommitmentItemId { get; set; }
    public decimal? HardCommitmentQuantityBase { get; set; }
    public List<ProductionMaterialSupplierOption> SupplierOptions { get; set; } = new();
    public List<ProductionPlanningDiagnostic> Diagnostics { get; set; } = new();
}

public sealed class ProductionMaterialSupplierOption
{
    public int ItemId { get; set; }
    public string ItemCode { get; set; } = string.Empty;
    public int VendorId { get; set; }
    public string VendorCode { get; set; } = string.Empty;
    public string VendorName { get; set; } = string.Empty;
    public int ItemVendorId { get; set; }
    public string VendorSku { get; set; } = string.Empty;
    public string PurchaseUomCode { get; set; } = string.Empty;
    /// <summary>
    /// Stores the conversion factor and BaseUnitPrice side by side; this class does not derive one
    /// from the other or from Price.
    /// </summary>
    public decimal BaseQtyPerPurchaseUom { get; set; }
    public decimal Price { get; set; }
    public decimal BaseUnitPrice { get; set; }
    /// <summary>
    /// Null means no limit is recorded; nothing here keeps MinimumOrderQty at or below
    /// MaximumOrderQty.
    /// </summary>
    public decimal? MinimumOrderQty { get; set; }
    public decimal? MaximumOrderQty { get; set; }
    public int? OrderLimitWindowDays { get; set; }
    public bool IsPreferred { get; set; }
    public int Priority { get; set; }
    public int EffectiveLeadTimeDays { get; set; }
    public DateTime SupplyRequiredDate { get; set; }
    public DateTime OrderByDate { get; set; }
}

public sealed class ProductionPlanningDiagnostic { }

public sealed class ProductionMaterialPlanningRequest { }

public sealed class ProductionMaterialPlanningProjection { }
