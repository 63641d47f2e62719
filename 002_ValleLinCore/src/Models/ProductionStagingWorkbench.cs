using System;
using System.Collections.Generic;

namespace ValleLin.Core.Models;

/// <summary>
/// Read-only request workbench for production staging. It is intentionally a
/// query projection over existing orders, lines, inventory, and configured
/// destinations; it never becomes another issue/transfer workflow.
/// </summary>
public sealed class ProductionStagingWorkbench
{
    public List<ProductionStagingOrder> Orders { get; set; } = new();
    /// <summary>
    /// This marks when the projection was built, so the orders may have changed since then.
    /// </summary>
    public DateTime GeneratedUtc { get; set; }
}

/// <summary>
/// One order in the staging workbench. Status is the lifecycle status and ExecutionStatus the run
/// status (ProductionExecutionStatuses); Version is sent back as ExpectedOrderVersion.
/// </summary>
public sealed class ProductionStagingOrder
{
    public int ProductionOrderId { get; set; }
    public int DocNum { get; set; }
    public int Version { get; set; }
    public string ItemCode { get; set; } = string.Empty;
    public string ItemName { get; set; } = string.Empty;
    public string Status { get; set; } = string.Empty;
    public string ExecutionStatus { get; set; } = ProductionExecutionStatuses.Idle;
    public int? ProductionLineId { get; set; }
    public string ProductionLineName { get; set; } = string.Empty;
    public string SiteName { get; set; } = string.Empty;
    public int? ProductionZoneLocationId { get; set; }
    public DateTime StartDate { get; set; }
    public DateTime? RunStartedUtc { get; set; }
    public decimal PlannedQuantity { get; set; }
    public decimal CompletedQuantity { get; set; }
    public decimal RejectedQuantity { get; set; }
    public bool CanUndoStart { get; set; }
    public string? UndoStartBlockReason { get; set; }
    public List<string> Diagnostics { get; set; } = new();
    public List<ProductionStagingMaterialLine> Lines { get; set; } = new();
}

/// <summary>
/// Date window of the orders the staging workbench shows.
/// </summary>
public sealed class ProductionStagingQueueRequest
{
    public DateTime? FromDate { get; set; }
    public DateTime? ToDate { get; set; }
}
