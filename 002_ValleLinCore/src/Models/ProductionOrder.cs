/*
 * Models a production order and its lines, and adds string-constant helpers for issue types and
 * run statuses. A line derives its open quantity from planned, additional and issued amounts, and
 * uses it together with a percentage tolerance to decide shortage. ProductionIssueTypes.Normalize
 * reduces any text to one of three constants and falls back to Manual. ProductionExecutionStatuses
 * checks run-status text strictly, and AlignWithLifecycle combines the lifecycle status with the
 * stored run status, so that a closed order reads as Finished and any order that is not released
 * reads as Idle.
 */
using System;
using System.Collections.Generic;
using System.Linq;
namespace ValleLin.Core.Models
{
    public class ProductionOrder
    {
        public int ProductionOrderId { get; set; }
        public int DocNum { get; set; }

        /// <summary>
        /// These two members have the same shape as
        /// ProductionSourceScopePreview.SourceScopeCapturedUtc and SourceScopeToken; both are null
        /// on a new order.
        /// </summary>
        public DateTime? SourceScopeCapturedUtc { get; set; }
        public Guid? SourceScopeToken { get; set; }
        /// <summary>
        /// Version 1 codifies the existing single-site execution contract.
        /// The field is persisted now so later scoped execution can become a
        /// versioned extension without changing the order-read contract.
        /// </summary>
        public int Version { get; set; } = 1;

        /// <summary>
        /// ItemCode, ItemName and the other string members in this class without an initializer
        /// start as null, not empty.
        /// </summary>
        public string ItemCode { get; set; }
        public string ItemName { get; set; }
        public string Status { get; set; } = "Planned";

        /// <summary>
        /// Starts as Idle. Given Status's default "Planned", AlignWithLifecycle("Planned",
        /// anything) also gives Idle, so a new order is already consistent.
        /// </summary>
        public string ExecutionStatus { get; set; } = ProductionExecutionStatuses.Idle;
        public DateTime? RunStartedUtc { get; set; }
        public int? RunOutputLocationId { get; set; }
        public int? RunOutputBinId { get; set; }
        
        public int? ProductionLineId { get; set; }
        public string ProductionLineName { get; set; }
        public int? PlanningSiteId { get; set; }
        public string PlanningSiteName { get; set; }
        public int? CostCenterId { get; set; }
        public string CostCenterName { get; set; }
        public decimal PlannedQty { get; set; }
        public decimal CompletedQty { get; set; }
        public decimal RejectedQty { get; set; }
        public string WarehouseCode { get; set; }
        public string Comments { get; set; }
        public int? StagingLocationId { get; set; }
        public string StagingLocationName { get; set; }
        public int? StagingBinId { get; set; }
        public string StagingBinCode { get; set; }
        public DateTime? CreationDate { get; set; }
        public string CreatedBy { get; set; }
        public DateTime? LastModified { get; set; }
        public string ModifiedBy { get; set; }

        /// <summary>
        /// Warnings and Finalization are created with the order, so readers can use them without a
        /// null check.
        /// </summary>
        public List<string> Warnings { get; set; } = new();
        public ProductionOrderFinalizationSummary Finalization { get; set; } = new();

        /// <summary>
        /// These defaults use local time (DateTime.Now), unlike the Utc members. Each one is read
        /// separately at construction, so they can differ by a few ticks.
        /// </summary>
        public DateTime OrderDate { get; set; } = DateTime.Now;
        public DateTime StartDate { get; set; } = DateTime.Now;
        public DateTime DueDate { get; set; } = DateTime.Now;

        public List<ProductionOrderLine> Lines { get; set; } = new();
    }

    /// <summary>
    /// Read-time production finalization authority derived from execution
    /// history and the effective posted inventory ledger. The summary is not
    /// an authorization token: every cancel/close service operation recomputes
    /// its facts from SQL inside the finalization transaction boundary.
    /// </summary>
    public sealed class ProductionOrderFinalizationSummary
    {
        /// <summary>True only when this process recognizes the row version.</summary>
        public bool IsAuthoritative { get; set; }

        /// <summary>True when the caller or server recomputation may cancel.</summary>
        public bool CanCancel { get; set; }

        /// <summary>True when the caller or server recomputation may close/finish.</summary>
        public bool CanFinishAndClose { get; set; }

        /// <summary>True when an already-closed order still owns execution ledger history.</summary>
        public bool RequiresFinishAndClose { get; set; }

        public bool HasExecutionHistory { get; set; }
        public bool HasPostedProductionWork { get; set; }
        public bool HasLoadedMaterialHistory { get; set; }

        public decimal PlannedQuantity { get; set; }
        public decimal CompletedQuantity { get; set; }
        public decimal RejectedQuantity { get; set; }

        /// <summary>
        /// Counts start at zero, and this class does not keep them in step with each other, for
        /// example IssuedMaterialLineCount against MaterialLineCount.
        /// </summary>
        public int MaterialLineCount { get; set; }
        public int IssuedMaterialLineCount { get; set; }
        public int RequiredIssueShortfallLineCount { get; set; }

        public int ProductionIssueDocumentCount { get; set; }
        public int ProductionIssueLedgerLineCount { get; set; }
        public int WasteIssueDocumentCount { get; set; }
        public int WasteIssueLedgerLineCount { get; set; }
        public int FinishedGoodsReceiptDocumentCount { get; set; }
        public int FinishedGoodsReceiptLedgerLineCount { get; set; }

        public string CancellationBlockReason { get; set; } = string.Empty;
    }

    /// <summary>
    /// Each line is a material, labor or overhead row of an order. Its open quantity and its
    /// shortage test are computed from the quantity members on each read, not stored.
    /// </summary>
    public class ProductionOrderLine
    {
        public int LineId { get; set; }
        public int ProductionOrderId { get; set; }
        public int LineNum { get; set; }
        public string? ResourceName { get; set; }

        public string? ItemCode { get; set; }
        public string? ItemName { get; set; }

        public string LineType { get; set; } = "Material"; // Material, Labor, or Overhead
        public string ItemType { get; set; } = "Item";
        public decimal BaseQty { get; set; }
        public decimal PlannedQty { get; set; }
        public decimal IssuedQty { get; set; }
        /// <summary>
        /// Example: PlannedQty 100, AdditionalQty 10 and IssuedQty 30 give 80. If IssuedQty is 120,
        /// 110 − 120 is negative and is clamped to 0, so an over-issued line never shows negative
        /// open quantity.
        /// </summary>
        public decimal OpenQty => Math.Max(0m, PlannedQty + AdditionalQty - IssuedQty);
        public string? UomCode { get; set; }
        public string? WarehouseCode { get; set; }
        public int? SourceLocationId { get; set; }
        public string SourceLocationName { get; set; }
        public int? SourceBinId { get; set; }
        public string SourceBinCode { get; set; }
        public int? CostCenterId { get; set; }
        public string CostCenterName { get; set; }
        public string WipAccountCode { get; set; }
        public int? RequestedItemId { get; set; }
        public int? GenericItemId { get; set; }
        public int? ResolvedItemId { get; set; }
        /// <summary>
        /// Defaults to Manual, but the setter does not normalize, so stored text can vary in case
        /// or spacing; ProductionIssueTypes.Normalize handles that when the value is read.
        /// </summary>
        public string IssueType { get; set; } = ProductionIssueTypes.Manual;
        public string SourcePreference { get; set; } = "Any";
        public decimal? SnapshotUnitCost { get; set; }
        public bool IsOptional { get; set; }
        /// <summary>
        /// Planned additional quantity; included in <see cref="OpenQty"/>.
        /// </summary>
        public decimal AdditionalQty { get; set; }
        /// <summary>
        /// Read by IsShort as a percentage of OpenQty; null counts as 0%.
        /// </summary>
        public decimal? QtyTolerancePct { get; set; }
        public bool WeighingRequired { get; set; }
        public decimal? WeighBatchQty { get; set; }
        public bool IsBaseComponent { get; set; }
        public string? LineNotes { get; set; }
        public int? RouteSequence { get; set; }
        
        /// <summary>
        /// Comparison ignores case, and a null or empty LineType also counts as material. Any other
        /// text, such as "Tool", makes all three flags false.
        /// </summary>
        public bool IsMaterial => string.Equals(LineType, "Material", StringComparison.OrdinalIgnoreCase) || string.IsNullOrEmpty(LineType);
        public bool IsLabor => string.Equals(LineType, "Labor", StringComparison.OrdinalIgnoreCase);
        public bool IsOverhead => string.Equals(LineType, "Overhead", StringComparison.OrdinalIgnoreCase);
        public bool IsResource => IsLabor || IsOverhead;

        /// <summary>
        /// Optional lines are never short. Otherwise the line is short when available falls below
        /// OpenQty reduced by the tolerance. Example: OpenQty 80 with 5% gives 76, so 75 is short
        /// and 76 is not. A tolerance of 100 or more brings the threshold to zero or below.
        /// </summary>
        public bool IsShort(decimal available) => !IsOptional && available < OpenQty * (1 - (QtyTolerancePct ?? 0) / 100m);
    }

    public static class ProductionIssueTypes
    {
        public const string Manual = "Manual";
        public const string OnReport = "OnReport";
        public const string OnClose = "OnClose";

        /// <summary>
        /// Trims the value and compares it without regard to case, then returns the canonical
        /// constant. " onclose " gives OnClose, while null, blank or unknown text gives Manual, so
        /// this method never throws.
        /// </summary>
        public static string Normalize(string value)
        {
            string trimmed = value?.Trim();
            return string.Equals(trimmed, OnReport, StringComparison.OrdinalIgnoreCase) ? OnReport :
                string.Equals(trimmed, OnClose, StringComparison.OrdinalIgnoreCase) ? OnClose : Manual;
        }

        /// <summary>
        /// Since unknown text normalizes to Manual, only values that read as OnReport or OnClose
        /// return true.
        /// </summary>
        public static bool IsAutomaticAtDisposition(string value)
        {
            string normalized = Normalize(value);
            return normalized == OnReport || normalized == OnClose;
        }
    }

    public static class ProductionExecutionStatuses
    {
        public const string Idle = "Idle";
        public const string Started = "Started";
        /// <summary>
        /// The stored value contains a space, so "OnHold" without the space fails Normalize.
        /// </summary>
        public const string OnHold = "On Hold";
        public const string Finished = "Finished";

        /// <summary>
        /// The order of this list sets the order of the names in Normalize's error message.
        /// </summary>
        public static IReadOnlyList<string> All { get; } = new[] { Idle, Started, OnHold, Finished };

        /// <summary>
        /// Trims and matches without regard to case, then returns the canonical spelling, so "on
        /// hold" gives "On Hold". Null, blank or unknown text matches nothing, and FirstOrDefault
        /// returns null, so the method throws ArgumentException.
        /// </summary>
        public static string Normalize(string value)
        {
            string normalized = All.FirstOrDefault(candidate =>
                string.Equals(candidate, value?.Trim(), StringComparison.OrdinalIgnoreCase));
            return normalized ?? throw new ArgumentException(
                $"Run Status must be one of: {string.Join(", ", All)}.", nameof(value));
        }

        /// <summary>
        /// A lifecycle of Finished or Closed returns Finished without checking executionStatus, so
        /// ("Closed", "junk") does not throw. Any lifecycle other than Released, including null,
        /// returns Idle. Only with Released is executionStatus normalized, with blank treated as
        /// Idle; for example ("released", "on hold") gives "On Hold", while unknown text throws.
        /// </summary>
        public static string AlignWithLifecycle(string lifecycleStatus, string executionStatus)
        {
            if (string.Equals(lifecycleStatus?.Trim(), Finished, StringComparison.OrdinalIgnoreCase) ||
                string.Equals(lifecycleStatus?.Trim(), "Closed", StringComparison.OrdinalIgnoreCase))
                return Finished;
            if (!string.Equals(lifecycleStatus?.Trim(), "Released", StringComparison.OrdinalIgnoreCase))
                return Idle;
            return Normalize(string.IsNullOrWhiteSpace(executionStatus) ? Idle : executionStatus);
        }
    }
}
