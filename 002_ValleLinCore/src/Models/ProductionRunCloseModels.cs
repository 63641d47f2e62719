/*
 * Request and result shapes for closing a production run, returning loaded material, and reporting
 * manual inventory issues and transfers. Validation rules are expressed as DataAnnotations
 * attributes and take effect when a validator checks these objects.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace ValleLin.Core.Models;

public sealed class CloseProductionRunCommand : InventoryWorkflowCommand
{
    /// <summary>
    /// The lower bound of 1 rejects the default 0, so an order id that is never set fails
    /// validation.
    /// </summary>
    [Range(1, int.MaxValue)]
    public int ProductionOrderId { get; set; }

    /// <summary>
    /// Required rejects empty strings by default, so the "" initial value fails until a real reason
    /// is supplied.
    /// </summary>
    [Required]
    [StringLength(1000)]
    public string Reason { get; set; } = "";

    /// <summary>
    /// Each override flag has its own optional text field, and the attributes alone do not require
    /// that text when the flag is true.
    /// </summary>
    public bool AllowColdChainOverride { get; set; }

    [StringLength(1000)]
    public string? ColdChainOverrideComment { get; set; }

    public bool AllowUnderIssue { get; set; }

    [StringLength(1000)]
    public string? UnderIssueOverrideReason { get; set; }

    public List<ProductionMaterialActualCommand> MaterialActuals { get; set; } = new();
}

public sealed class ProductionMaterialActualCommand
{
    [Range(1, int.MaxValue)]
    public int ProductionOrderLineId { get; set; }

    /// <summary>
    /// The bounds run from zero to decimal's maximum, so only negative quantities fail and 0 is
    /// accepted.
    /// </summary>
    [Range(typeof(decimal), "0", "79228162514264337593543950335")]
    public decimal ActualQuantity { get; set; }

    [Required]
    public string UomCode { get; set; } = string.Empty;
}

public sealed class ReturnProductionLoadedMaterialCommand
{
    [Range(1, int.MaxValue)]
    public int LoadedMaterialId { get; set; }

    /// <summary>
    /// Both expected versions must be at least 1, so unset defaults of 0 are rejected.
    /// </summary>
    [Range(1, int.MaxValue)]
    public int ExpectedLoadedMaterialVersion { get; set; }

    [Range(1, int.MaxValue)]
    public int ExpectedLotVersion { get; set; }
}

public abstract class InventoryWorkflowCommandResult : InventoryIdempotentCommandResult
{
    public int OrderVersion { get; set; }

    public string OrderStatus { get; set; } = "";
}

public sealed class ManualInventoryIssueResult : InventoryIdempotentCommandResult
{
    public List<ManualInventoryIssueLineResult> Lines { get; set; } = new();
}

public sealed class ManualInventoryIssueLineResult
{
    public int LineNumber { get; set; }

    public int ItemId { get; set; }

    /// <summary>
    /// Requested and issued quantities are kept separately, so the two can differ, for example 10
    /// requested and 7 issued.
    /// </summary>
    public decimal RequestedQuantity { get; set; }

    public decimal IssuedQuantity { get; set; }

    /// <summary>
    /// Defaults to "ea" when the unit is not set.
    /// </summary>
    public string UomCode { get; set; } = "ea";

    public List<LotConsumption> ConsumptionDetails { get; set; } = new();
}

public sealed class ManualInventoryTransferResult : InventoryIdempotentCommandResult
{
    public List<ManualInventoryTransferLineResult> Lines { get; set; } = new();
}

public sealed class ManualInventoryTransferLineResult
{
    public int LineNumber { get; set; }

    public int ItemId { get; set; }

    public decimal TransferredQuantity { get; set; }

    public List<ManualInventoryTransferAllocationResult> Allocations { get; set; } = new();
}
