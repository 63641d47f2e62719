/*
 * Carries the request and the result of a material readiness check for a production order. The
 * result has an overall start flag and one line per material, each with its own quantities, status
 * and diagnostics. Every collection and nested object starts as a new instance, so a preview that
 * has not been filled in still reads as empty data rather than null.
 */
using System.Collections.Generic;

namespace ValleLin.Core.Models;

public sealed class ProductionMaterialReadinessRequest
{
    /// <summary>
    /// Defaults to a new ProductionOrder, whose Status is "Planned" and whose Lines list is empty,
    /// so Order is non-null unless a caller assigns null.
    /// </summary>
    public ProductionOrder Order { get; set; } = new();
    public bool AllowMaterialShortage { get; set; }
}

public sealed class ProductionMaterialReadinessPreview
{
    public int? ProductionOrderId { get; set; }
    public int? OrderVersion { get; set; }
    /// <summary>
    /// A new ProductionSourceScopePreview starts with ScopeMode "PlantWidePooled",
    /// IsPlantWidePooled true and no entries.
    /// </summary>
    public ProductionSourceScopePreview EffectiveScope { get; set; } = new();
    public decimal PlannedOutputQuantity { get; set; }
    public decimal MaxFullUnitsFromExecutableStock { get; set; }
    public decimal MaxFullUnitsFromIssuedMaterial { get; set; }
    public bool CanStart { get; set; }
    public List<ProductionMaterialReadinessLine> Lines { get; set; } = new();
    public List<ProductionReadinessDiagnostic> Diagnostics { get; set; } = new();
}

public sealed class ProductionMaterialReadinessLine
{
    public int LineId { get; set; }
    public int LineNum { get; set; }
    public int? RequestedItemId { get; set; }
    public int? GenericItemId { get; set; }
    public int? ResolvedItemId { get; set; }
    public int? ProposedItemId { get; set; }
    public string ProposedItemCode { get; set; } = string.Empty;
    public string ProposedItemName { get; set; } = string.Empty;
    public decimal RequiredQuantity { get; set; }
    public decimal EffectiveRequiredQuantity { get; set; }
    public string UomCode { get; set; } = string.Empty;
    /// <summary>
    /// Defaults to 2, unlike ProductionCompletionPreview.QuantityPrecision, which starts at 0.
    /// </summary>
    public int QuantityPrecision { get; set; } = 2;
    public decimal IssuedQuantity { get; set; }
    public decimal PlantWideOnHandQuantity { get; set; }
    public decimal InScopeOnHandQuantity { get; set; }
    public decimal OrderControlledQuantity { get; set; }
    public decimal OverlappingCommittedQuantity { get; set; }
    public decimal NetExecutableAvailableQuantity { get; set; }
    public decimal ShortageQuantity { get; set; }
    public decimal MaxFullOutputUnits { get; set; }
    public bool IsOptional { get; set; }
    public bool CanStart { get; set; }
    /// <summary>
    /// A new line reads "Ready" while CanStart is still false, so code that fills it must set both
    /// values.
    /// </summary>
    public string StatusCode { get; set; } = "Ready";
    public List<ProductionReadinessDiagnostic> Diagnostics { get; set; } = new();
}

public sealed class ProductionReadinessDiagnostic { }
