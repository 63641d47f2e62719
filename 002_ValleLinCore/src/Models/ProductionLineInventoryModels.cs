using System;
using System.Collections.Generic;

namespace ValleLin.Core.Models;

/// <summary>
/// Immutable, read-only projection of the finished-good locations configured for a
/// Production Line. Filter request authority before exposing it to a caller.
/// </summary>
public sealed class ProductionLineInventorySnapshot
{
    public int ProductionOrderId { get; set; }
    public int? ProductionLineId { get; set; }
    public string ProductionLineName { get; set; } = string.Empty;
    public int? ProductionZoneLocationId { get; set; }
    public DateTime GeneratedUtc { get; set; }
    public List<ProductionLineInventoryAssignment> Assignments { get; set; } = new();
}

/// <summary>
/// One configured location or bin for the line, with the lots found there.
/// </summary>
public sealed class ProductionLineInventoryAssignment
{
    public int AssignmentId { get; set; }
    public int LocationId { get; set; }
    public string LocationName { get; set; } = string.Empty;
    public int? BinId { get; set; }
    public string BinCode { get; set; } = string.Empty;
    public string Role { get; set; } = string.Empty;
    public int Priority { get; set; }
    public bool IsDefault { get; set; }
    /// <summary>
    /// Each lot has its own BinId, which under a whole-location assignment can be any bin at that
    /// location.
    /// </summary>
    public List<ProductionLineInventoryLot> Lots { get; set; } = new();
}

public sealed class ProductionLineInventoryLot
{
    public int LotId { get; set; }
    public int ItemId { get; set; }
    public string ItemCode { get; set; } = string.Empty;
    public string ItemName { get; set; } = string.Empty;
    public int? BinId { get; set; }
    public string BinCode { get; set; } = string.Empty;
    public string BatchNumber { get; set; } = string.Empty;
    public decimal QuantityOnHand { get; set; }
    public string UomCode { get; set; } = string.Empty;
    public string QualityStatusName { get; set; } = string.Empty;
    public DateTime? ExpirationDateUtc { get; set; }
}

/// <summary>
/// One destination from the deliberately raw Production Staging value. The
/// value may contain a location, a location/bin, or several comma/semicolon
/// separated destinations; destinations are loaded in configured priority order.
/// </summary>
public sealed class ProductionStagingDestination
{
    public int LocationId { get; set; }
    public string LocationName { get; set; } = string.Empty;
    public int? BinId { get; set; }
    public string BinCode { get; set; } = string.Empty;
    public int Priority { get; set; }
    /// <summary>
    /// A location-only destination covers every bin there, while a destination with a bin is
    /// limited to that bin.
    /// </summary>
    public bool CoversWholeLocation => BinId is null;
}
