/*
 * Defines the data used to stage material for a production order and to pick production zone
 * locations. Each material line gathers its quantities, diagnostics, candidate source lots,
 * already staged lots and the materials loaded into the zone. A loaded material works out its
 * issued quantity from its loaded, returned and remaining figures. Zone location assignments carry
 * a role, a priority and a default flag, and the roles class picks the finished goods output
 * location from a set of them.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ValleLin.Core.Models;

/// <summary>
/// One production order material line as shown for staging. QuantityPrecision defaults to 2 and
/// StatusCode to "Ready", and all four lists start empty, so callers can add to them without null
/// checks.
/// </summary>
public sealed class ProductionStagingMaterialLine
{
    public int ProductionOrderLineId { get; set; }
    public int LineNum { get; set; }
    public int? ProposedItemId { get; set; }
    public string ProposedItemCode { get; set; } = string.Empty;
    public string ProposedItemName { get; set; } = string.Empty;
    public string UomCode { get; set; } = string.Empty;
    public int QuantityPrecision { get; set; } = 2;
    public string IssueType { get; set; } = "Manual";
    public decimal RequiredQuantity { get; set; }
    public decimal IssuedQuantity { get; set; }
    public decimal StagedQuantity { get; set; }
    public decimal RemainingToStageQuantity { get; set; }
    public decimal PlantWideOnHandQuantity { get; set; }
    public decimal LoadedQuantity { get; set; }
    public decimal ReturnedQuantity { get; set; }
    public decimal RemainingLoadedQuantity { get; set; }
    public decimal ReportedConsumptionTargetQuantity { get; set; }
    public decimal RequiredIssueShortfallQuantity { get; set; }
    public decimal HoldIssueDeltaQuantity { get; set; }
    public decimal ProjectedHoldReturnQuantity { get; set; }
    public string StatusCode { get; set; } = "Ready";
    public bool IsOptional { get; set; }
    public List<string> Diagnostics { get; set; } = new();
    public List<ProductionStagingSourceLot> SourceLots { get; set; } = new();
    public List<ProductionStagingSourceLot> StagedLots { get; set; } = new();
    public List<ProductionStagingLoadedMaterial> LoadedMaterials { get; set; } = new();
}

public sealed class ProductionStagingLoadedMaterial
{
    public int LoadedMaterialId { get; set; }
    public int Version { get; set; }
    public int ProductionOrderLineId { get; set; }
    public int ItemId { get; set; }
    public string ItemCode { get; set; } = string.Empty;
    public string ItemName { get; set; } = string.Empty;
    public int SourceLotId { get; set; }
    public int LoadedLotId { get; set; }
    public int LoadedLotVersion { get; set; }
    public int OriginLocationId { get; set; }
    public string OriginLocationName { get; set; } = string.Empty;
    public int? OriginBinId { get; set; }
    public string OriginBinCode { get; set; } = string.Empty;
    public int ProductionZoneLocationId { get; set; }
    public string ProductionZoneLocationName { get; set; } = string.Empty;
    public string UomCode { get; set; } = string.Empty;
    public decimal LoadedQuantity { get; set; }
    public decimal ReturnedQuantity { get; set; }
    /// <summary>
    /// Computed, not stored: whatever was loaded and has not been returned and is not still
    /// remaining counts as issued, floored at zero. Loaded 10, returned 2 and remaining 3 gives 5.
    /// Loaded 10, returned 4 and remaining 7 gives -1, which is reported as 0.
    /// </summary>
    public decimal IssuedQuantity => Math.Max(0m, LoadedQuantity - ReturnedQuantity - RemainingQuantity);
    public decimal RemainingQuantity { get; set; }
    public DateTime LoadedUtc { get; set; }
    public string LoadedBy { get; set; } = string.Empty;
    public string BatchNumber { get; set; } = string.Empty;
    public DateTime? ExpirationDateUtc { get; set; }
    public string QualityStatusName { get; set; } = string.Empty;
    public bool IsFrozen { get; set; }
}

public sealed class ProductionStagingSourceLot
{
    public int LotId { get; set; }
    public int Version { get; set; }
    public int ItemId { get; set; }
    public string ItemCode { get; set; } = string.Empty;
    public string ItemName { get; set; } = string.Empty;
    public int LocationId { get; set; }
    public string LocationName { get; set; } = string.Empty;
    public int? BinId { get; set; }
    public string BinCode { get; set; } = string.Empty;
    public decimal QuantityOnHand { get; set; }
    public string LotUomCode { get; set; } = string.Empty;
    public string LineUomCode { get; set; } = string.Empty;
    /// <summary>
    /// Holds the lot quantity in the line's unit, which can differ from QuantityOnHand when
    /// LotUomCode and LineUomCode differ; this class does no conversion itself.
    /// </summary>
    public decimal EquivalentLineQuantity { get; set; }
    public string BatchNumber { get; set; } = string.Empty;
    public DateTime? ExpirationDateUtc { get; set; }
    public string QualityStatusName { get; set; } = string.Empty;
    public bool IsFrozen { get; set; }
}

public class ProductionZoneLocationAssignment
{
    public int AssignmentId { get; set; }
    public int ProductionZoneLocationId { get; set; }
    public string ProductionZoneName { get; set; } = "";
    public int AssignedLocationId { get; set; }
    public string AssignedLocationName { get; set; } = "";
    public int? BinId { get; set; }
    public string BinCode { get; set; } = "";
    /// <summary>
    /// New assignments default to the material input role and to active. Role is compared without
    /// regard to case when an output location is picked.
    /// </summary>
    public string Role { get; set; } = ProductionZoneAssignmentRoles.MaterialInput;
    public int Priority { get; set; }
    public bool IsDefault { get; set; }
    public bool IsActive { get; set; } = true;
}

public static class ProductionZoneAssignmentRoles
{
    public const string MaterialInput = "MaterialInput";
    public const string FinishedGoodsOutput = "FinishedGoodsOutput";
    /// <summary>
    /// Lists both role constants, once each.
    /// </summary>
    public static readonly string[] All =
    {
        MaterialInput,
        FinishedGoodsOutput
    };

    /// <summary>
    /// A null sequence is treated as empty. Only active assignments whose Role equals
    /// FinishedGoodsOutput, ignoring case, qualify. Among those, a default assignment wins, then
    /// the lowest Priority number, then the location name in case-insensitive order. An assignment
    /// marked IsDefault but holding the material input role is never returned. The result is null
    /// when nothing qualifies.
    /// </summary>
    public static ProductionZoneLocationAssignment? SelectDefaultFinishedGoodsOutput(IEnumerable<ProductionZoneLocationAssignment> assignments) =>
        (assignments ?? Enumerable.Empty<ProductionZoneLocationAssignment>())
        .Where(assignment => assignment.IsActive
            && string.Equals(assignment.Role, FinishedGoodsOutput, StringComparison.OrdinalIgnoreCase))
        .OrderByDescending(assignment => assignment.IsDefault)
        .ThenBy(assignment => assignment.Priority)
        .ThenBy(assignment => assignment.AssignedLocationName, StringComparer.OrdinalIgnoreCase)
        .FirstOrDefault();
}
