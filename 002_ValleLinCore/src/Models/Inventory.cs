using System.ComponentModel.DataAnnotations;
using ValleLin.Core.Enums;

namespace ValleLin.Core.Models;

/// <summary>
/// Represents an inventory transaction (audit record).
/// Every stock movement creates one of these records.
/// </summary>
public class InventoryTransaction
{
    /// <summary>
    /// Each new instance gets a fresh id, so rebuilding a record without copying TxnId yields a
    /// different transaction.
    /// </summary>
    public Guid TxnId { get; set; }=Guid.NewGuid();
    /// <summary>
    /// Set at construction in UTC. Server receipt time is kept separately and stays null until it
    /// is assigned.
    /// </summary>
    public DateTime TimestampUtc { get; set; }=DateTime.UtcNow;
    public DateTime? ServerReceivedUtc { get; set; }


    // User & Device
    public int? UserId { get; set; }
    public string? Username { get; set; }
    public string? DeviceId { get; set; }
    public string? ClientType { get; set; }  // "Web" or "MAUI"
    public string? ClientIpAddress { get; set; }
    public string? SessionId { get; set; }
    public string UomCode { get; set; }="EA";

    // Item & Lot
    public int ItemId { get; set; }
    public string? ItemCode { get; set; }
    public string? ItemName { get; set; }
    public int? LotId { get; set; }

    // Quantity & Cost

    public decimal QtyDelta { get; set; }  // Positive = In, Negative = Out
    public decimal? AffectedQty { get; set; }  // Absolute value of change (used for actual quantity from rcv doc)
    

    // Show absolute quantity in UI
    public decimal AbsoluteQty => Math.Abs(QtyDelta);
    /// <summary>
    /// Falls back to the signed delta, so it can be negative when AffectedQty is null: a delta of
    /// -5 shows -5, while an AffectedQty of 4 shows 4.
    /// </summary>
    public decimal DisplayQty => AffectedQty ?? QtyDelta;

    public decimal? UnitCost { get; set; }
    /// <summary>
    /// This class does not compute the value; it holds whatever was assigned.
    /// </summary>
    public decimal? ExtendedCost { get; set; }  // UnitCost × AbsoluteQty (calculated)
   
    // Movement Details
    public int? FromLocationId { get; set; }  // null = external
    public string? FromLocationName { get; set; }
    public int? FromBinId { get; set; }
    public string? FromBinCode { get; set; }
    public int? ToLocationId { get; set; }
    public string? ToLocationName { get; set; }
    public int? ToBinId { get; set; }
    public string? ToBinCode { get; set; }

    // Show movement description
    public string MovementDescription => (FromLocationName ?? "External") + " → " + (ToLocationName ?? "External");



    // Reason & Reference
    public TransactionReason Reason { get; set; }
    public string? ReasonDetail { get; set; }
    public string? ReferenceType { get; set; }
    public string? ReferenceId { get; set; }
    public long? MovementDocumentId { get; set; }
    public string? MovementDocumentType { get; set; }
    public int? MovementDocumentLineNumber { get; set; }
    /// <summary>
    /// A zero delta is reported as IN.
    /// </summary>
    public string Direction => QtyDelta >= 0 ? "IN" : "OUT";
    public int? ProductionOrderId { get; set; }
    public int? ProductionOrderLineId { get; set; }
    public int? ProductionOrderDocNum { get; set; }
    public int? VendorId {get; set;}
    public string? VendorName {get; set;}
    

    // ── Sync Fields ────────────────────────────────────────
    public bool IsSynced { get; set; } = true;
    public int Version { get; set; } = 1;

    // ── Extended/Contextual Fields ─────────────────────────
    public string? Notes { get; set; }
    /// <summary>
    /// A reversed transaction points forward to its reversal, and the reversal points back through
    /// ReversesOriginalTxnId.
    /// </summary>
    public Guid? ReversedByTxnId { get; set; }  // If this transaction was reversed by another txn
    public Guid? ReversesOriginalTxnId { get; set; }  // If this is a reversal, this is the original txn

    // ⛔️ Void fields (cleanup flow)
    public bool IsVoided { get; set; } = false;
    public int? VoidedByUserId { get; set; }
    public DateTime? VoidedAtUtc { get; set; }
    public string? VoidReason { get; set; }

    public string DisplayLocation
    {
        get
        {
            // Whitespace-only names count as missing here. The result is "" when neither side has
            // a name.
            if (!string.IsNullOrWhiteSpace(FromLocationName) && !string.IsNullOrWhiteSpace(ToLocationName)) {
                return FromLocationName + " → " + ToLocationName;
            }

            if (!string.IsNullOrWhiteSpace(FromLocationName)) {
                return FromLocationName;
            }

            if (!string.IsNullOrWhiteSpace(ToLocationName)) {
                return ToLocationName;
            }


            return "";
        }
    }

    public string MovementDocumentNumber
    {
        get
        {
            if (!MovementDocumentId.HasValue) {
                return "";
            }

            // Only the exact, case-sensitive type "GoodsReceipt" gets the GR prefix. Every other
            // type, including null, is shown as GI.
            var prefix = MovementDocumentType == "GoodsReceipt" ? "GR" : "GI";
            // The id is padded to at least six digits, so 42 becomes "GR-000042" and 1234567 stays
            // "GR-1234567".
            return $"{prefix}-{MovementDocumentId.Value:000000}";
        }
    }
}

/// <summary>
/// Standard envelope for any command that mutates inventory. Every inventory operation must arrive
/// with a caller-generated key so retries cannot duplicate stock movements.
/// </summary>
public abstract class InventoryIdempotentCommand
{
    /// <summary>
    /// The default "" fails Required, so callers must always supply their own key of 8 to 100
    /// characters.
    /// </summary>
    [Required, StringLength(100, MinimumLength = 8)]
    public string IdempotencyKey {get; set;} = "";
}

public abstract class InventoryWorkflowCommand : InventoryIdempotentCommand
{
    /// <summary>
    /// The default 0 fails this range, so every workflow command must carry an order version of at
    /// least 1.
    /// </summary>
    [Range(1,int.MaxValue)]
    public int ExpectedOrderVersion {get; set;}
}

public sealed class ManualInventoryIssueCommand : InventoryIdempotentCommand
{
    /// <summary>
    /// MinLength rejects an empty list. It does not reject null, which only an explicit null
    /// assignment can produce here.
    /// </summary>
    [MinLength(1)]
    public List<ManualInventoryIssueLineCommand> Lines {get; set;}=new();
}

public sealed class ManualInventoryIssueLineCommand
{
    [Range(1,int.MaxValue)]
    public int LineNumber {get; set;}

    [Range(1,int.MaxValue)]
    public int ItemId {get; set;}

    /// <summary>
    /// The double upper bound is about decimal.MaxValue, so only the floor matters in practice.
    /// Zero, negatives and anything below 0.0001 fail validation.
    /// </summary>
    [Range(0.0001,(double)decimal.MaxValue)]
    public decimal Quantity {get; set;}

    [Required]
    public string UomCode {get; set;}="ea";

    public TransactionReason Reason {get; set;}=TransactionReason.Consume;
    public string? ReasonDetail {get; set;}

    /// <summary>
    /// Range ignores null, so the location may be omitted. When it is given, it must be 1 or more.
    /// </summary>
    [Range(1,int.MaxValue)]
    public int? AutomaticLocationId {get; set;}

    /// <summary>
    /// No minimum length is set, so an empty allocation list passes validation on issue lines.
    /// </summary>
    public List<ManualIssueLotAllocationCommand> Allocations {get; set;}=new();
}

public sealed class ManualIssueLotAllocationCommand
{
    [Range(1,int.MaxValue)]public int LotId {get; set;}
    [Range(1,int.MaxValue)]public int LocationId {get; set;}
    [Range(0.0001,(double)decimal.MaxValue)]public decimal Quantity {get; set;}
    [Range(1,int.MaxValue)]public int ExpectedLotVersion {get; set;}
}

public sealed class ManualInventoryTransferCommand : InventoryIdempotentCommand
{
    [MinLength(1)]
    public List<ManualInventoryTransferLineCommand> Lines {get; set;}=new();

    // Explicit, server-validated acknowledgement for moving products between a normal location
    // and one designated as cold storage. This is not displayed in the document notes.
    public bool AllowColdChainOverride {get; set;}
    /// <summary>
    /// Only the length is checked by attributes. No attribute ties the comment to
    /// AllowColdChainOverride being set.
    /// </summary>
    [StringLength(1000)]
    public string? ColdChainOverrideComment {get; set;}
}

public sealed class ManualInventoryTransferLineCommand
{
    [Range(1,int.MaxValue)]
    public int LineNumber {get; set;}

    [Range(1,int.MaxValue)]
    public int ItemId {get; set;}

    [Range(1,int.MaxValue)]
    public int ToLocationId {get; set;}

    public int? ToBinId {get; set;}
    public string? ReasonDetail {get; set;}

    [MinLength(1)]
    public List<ManualTransferLotAllocationCommand> Allocations {get; set;}=new();
}

public sealed class ManualTransferLotAllocationCommand
{
    [Range(1,int.MaxValue)]public int LotId {get; set;}
    [Range(0.0001,(double)decimal.MaxValue)]public decimal Quantity {get; set;}
    [Range(1,int.MaxValue)]public int ExpectedLotVersion {get; set;}
}

public sealed class SplitInventoryLotCommand : InventoryIdempotentCommand
{
    [Range(1,int.MaxValue)] public int SourceLotId {get; set;}
    [Range(1,int.MaxValue)] public int ExpectedLotVersion {get; set;}
    [Range(0.0001,(double)decimal.MaxValue)]
    public decimal Quantity {get; set;}
    /// <summary>
    /// Required also rejects whitespace-only text, so the default "" always fails and a remark must
    /// be given.
    /// </summary>
    [Required,StringLength(1000,MinimumLength=1)] public string Remark {get; set;}="";
}

public sealed class MergeInventoryLotsCommand : InventoryIdempotentCommand
{
    /// <summary>
    /// At least two lots are required. Repeated lot ids are not rejected by these attributes.
    /// </summary>
    [MinLength(2)] public List<MergeInventoryLotSelection> Lots {get; set;}=new();
    [Required,StringLength(1000,MinimumLength=1)] public string Remark {get; set;}="";
}

public sealed class MergeInventoryLotSelection
{
    [Range(1,int.MaxValue)] public int LotId {get; set;}
    [Range(1,int.MaxValue)] public int ExpectedLotVersion {get; set;}
}

public sealed class UpdateLotBestByCommand : InventoryIdempotentCommand
{
    [Range(1,int.MaxValue)] public int LotId {get; set;}
    [Range(1,int.MaxValue)] public int ExpectedLotVersion {get; set;}
    /// <summary>
    /// Null passes validation.
    /// </summary>
    public DateOnly? BestByDate {get; set;}
    [Required,StringLength(1000,MinimumLength=1)] public string Remark {get; set;}="";
}

public sealed class ManualInventoryReceiptCommand : InventoryIdempotentCommand
{
    public int? VendorId {get; set;}
    [StringLength(1000)] public string? Notes {get; set;}

    [MinLength(1)]
    public List<ManualInventoryReceiptLineCommand> Lines {get; set;}=new();
}

public sealed class ManualInventoryReceiptLineCommand
{
    [Range(1,int.MaxValue)]
    public int LineNumber {get; set;}

    [Required]
    public ItemLot Lot {get; set;}=new();

    [Range(0.0001,(double)decimal.MaxValue)]
    public decimal Quantity {get; set;}

    public string? ReasonDetail {get; set;}
}

/// <summary>Changes quality status across a complete or verified partial quantity of each selected lot.</summary>
public sealed class ChangeLotQualityStatusesCommand : InventoryIdempotentCommand
{
    [Range(1, int.MaxValue)] public int QualityStatusId {get; set;}
    [MinLength(1)] public List<ChangeLotQualityStatusSelection> Lots {get; set;}=new();
    [Required, StringLength(1000, MinimumLength = 1)] public string Remark {get; set;}="";
}

public sealed class ChangeLotQualityStatusSelection
{
    [Range(1, int.MaxValue)] public int LotId {get; set;}
    [Range(1, int.MaxValue)] public int ExpectedLotVersion {get; set;}
    /// <summary>Null means the full quantity on hand. A positive value changes a verified partial quantity.</summary>
    [Range(0.0001,(double)decimal.MaxValue)]
    public decimal? Quantity {get; set;}
}

public sealed class PurchaseOrderReceiptCommand : InventoryWorkflowCommand
{
    [Range(1,int.MaxValue)]
    public int PurchaseOrderId {get; set;}

    [MinLength(1)]
    public List<PurchaseOrderReceiptLineCommand> Lines {get; set;}=new();
}

public sealed class PurchaseOrderReceiptLineCommand
{
    [Range(1,int.MaxValue)]
    public int PurchaseOrderLineId {get; set;}
    /// <summary>
    /// Null skips the check and zero is allowed, so a receipt line may carry a zero actual cost.
    /// </summary>
    [Range(0,(double)decimal.MaxValue)]
    public decimal? ActualUnitCost {get; set;}

    [Required]
    public ItemLot Lot {get; set;}=new();

    [Range(0.0001,(double)decimal.MaxValue)]
    public decimal Quantity {get; set;}

    /// <summary>
    /// Per-line opt-in. Without it, quantity above the ordered line is not requested.
    /// </summary>
    public bool AllowOverReceipt {get; set;}
    public string? ReasonDetail {get; set;}
}

public sealed class ProductionMaterialIssueCommand : InventoryWorkflowCommand
{
    [Range(1,int.MaxValue)]
    public int ProductionOrderId {get; set;}

    [MinLength(1)]
    public List<ProductionMaterialIssueLineCommand> Lines {get; set;}=new();
}

public sealed class StageProductionMaterialsCommand : InventoryWorkflowCommand
{
    [Range(1,int.MaxValue)]
    public int ProductionOrderId {get; set;}

    [MinLength(1)]
    public List<StageProductionMaterialLineCommand> Lines {get; set;}=new();

    // Cold-chain mixtures require a deliberate, recorded override so a normal pick-list screen
    // cannot accidentally put frozen and ambient stock in the same staging location or bin.
    public bool AllowColdChainOverride {get; set;}
    [StringLength(1000)]
    public string? ColdChainOverrideComment {get; set;}
}

public sealed class StageProductionMaterialLineCommand
{
    [Range(1,int.MaxValue)]
    public int ProductionOrderLineId {get; set;}

    [Range(1,int.MaxValue)]
    public int ItemId {get; set;}

    [Range(1,int.MaxValue)]
    public int ToLocationId {get; set;}

    public int? ToBinId {get; set;}

    [MinLength(1)]
    public List<StageProductionLotAllocationCommand> Allocations {get; set;}=new();
}

public sealed class StageProductionLotAllocationCommand
{
    [Range(1,int.MaxValue)]
    public int LotId {get; set;}

    [Range(0.0001,(double)decimal.MaxValue)]
    public decimal Quantity {get; set;}

    /// <summary>Version observed on the pick screen. A changed lot is not staged until reviewed.</summary>
    [Range(1,int.MaxValue)]
    public int ExpectedLotVersion {get; set;}
}

public sealed class ProductionMaterialIssueLineCommand
{
    [Range(1,int.MaxValue)]
    public int ProductionOrderLineId {get; set;}

    [Range(1,int.MaxValue)]
    public int ItemId {get; set;}

    [Range(0.0001,(double)decimal.MaxValue)]
    public decimal Quantity {get; set;}

    public string UomCode {get; set;}="ea";

    public TransactionReason Reason {get; set;}=TransactionReason.ProductionIssue;
    public string? ReasonDetail {get; set;}

    // Each issued piece of a partial lot must name the observed stock row it came from.
    // Slot-specific draft rows and the generated issue transactions use this same value, so
    // the production card can total staged, remaining, and consumed material without ambiguity.
    public List<ProductionLotAllocationCommand> Allocations {get; set;}=new();
}

public sealed class ProductionLotAllocationCommand
{
    [Range(1,int.MaxValue)] public int LotId {get; set;}
    [Range(1,int.MaxValue)] public int LocationId {get; set;}
    [Range(0.0001,(double)decimal.MaxValue)] public decimal Quantity {get; set;}
    [Range(1,int.MaxValue)] public int ExpectedLotVersion {get; set;}
}

public sealed class ProductionCompletionCommand : InventoryWorkflowCommand
{
    [Range(1,int.MaxValue)]
    public int ProductionOrderId {get; set;}

    /// <summary>
    /// A completion must report a positive produced quantity.
    /// </summary>
    [Range(0.0001,(double)decimal.MaxValue)]
    public decimal ProducedQuantity {get; set;}

    /// <summary>
    /// Unlike ProducedQuantity, zero is valid here, so a run may report no rejects.
    /// </summary>
    [Range(0d,(double)decimal.MaxValue)]
    public decimal RejectedQuantity {get; set;}

    [Required]
    public ItemLot OutputLot {get; set;}=new();
}

/// <summary>
/// Common replay protocol for every inventory command. The ledger arrays provide a proof of the
/// original movement on an exact retry; no UI method can bypass or substitute this audit trail.
/// </summary>
public abstract class InventoryIdempotentCommandResult
{
    /// <summary>
    /// True when the key matched an earlier command. The id lists then describe the original
    /// movement rather than a new one.
    /// </summary>
    public bool WasReplay {get; set;}
    public string IdempotencyKey {get; set;}="";
    public List<Guid> InventoryTransactionIds {get; set;}=new();
    public List<long> InventoryMovementDocumentIds {get; set;}=new();
}

public sealed class StartProductionRunCommand : InventoryWorkflowCommand
{
    [Range(1,int.MaxValue)]
    public int ProductionOrderId {get; set;}

    public bool AllowMaterialShortage {get; set;}

    [StringLength(1000)]
    public string? MaterialShortageReason {get; set;}
}

public sealed class LoadAndStartProductionRunCommand : InventoryWorkflowCommand
{
    [Range(1,int.MaxValue)]
    public int ProductionOrderId {get; set;}

    [MinLength(1)]
    public List<LoadProductionMaterialLineCommand> Lines {get; set;}=new();

    // Cold-chain and expiry acknowledgements are independent server-side checks. Both are
    // deliberately captured after the explicit final review, not hidden as lot comments.
    public bool AllowColdChainOverride {get; set;}
    [StringLength(1000)]
    public string? ColdChainOverrideComment {get; set;}

    [StringLength(1000)]
    public string? ExpiryOverrideReason {get; set;}
    /// <summary>
    /// May be empty at validation; entries are matched per lot, lot version and quantity.
    /// </summary>
    public List<ProductionMaterialExpiryApproval> ExpiryApprovals {get; set;}=new();

    public bool AllowMaterialShortage {get; set;}

    [StringLength(1000)]
    public string? MaterialShortageReason {get; set;}
}

public sealed class ProductionMaterialExpiryApproval
{
    [Range(1,int.MaxValue)] public int LotId {get; set;}
    [Range(1,int.MaxValue)] public int ExpectedLotVersion {get; set;}
    // Each expired allocation is approved independently by the consuming operation.
    // Including the allocated quantity makes the approval retry-safe if it is extended later.
    [Range(typeof(decimal),"0.000001","79228162514264337593543950335")]
    public decimal Quantity {get; set;}
}

public sealed class LoadProductionMaterialLineCommand
{
    [Range(1,int.MaxValue)]
    public int ProductionOrderLineId {get; set;}

    [Range(1,int.MaxValue)]
    public int ItemId {get; set;}

    [MinLength(1)]
    public List<LoadProductionLotAllocationCommand> Allocations {get; set;}=new();
}

public sealed class LoadProductionLotAllocationCommand
{
    [Range(1,int.MaxValue)]
    public int LotId {get; set;}

    [Range(0.0001,(double)decimal.MaxValue)]
    public decimal Quantity {get; set;}

    [Range(1,int.MaxValue)]
    public int ExpectedLotVersion {get; set;}
}

public sealed class HoldProductionRunCommand : InventoryWorkflowCommand
{
    [Range(1,int.MaxValue)]
    public int ProductionOrderId {get; set;}

    [Required]
    [StringLength(1000)]
    public string Reason {get; set;}="";

    // A deliberate return to cold storage can be overridden only with the explicit
    // acknowledgement and comment used for every other cold-chain transfer.
    public bool AllowColdChainOverride {get; set;}
    [StringLength(1000)]
    public string? ColdChainOverrideComment {get; set;}

    // The status gate is the only card surface allowed to confirm actual material use.
    // Material consumption is recorded only once here. A lot must still be complete;
    // requiring an explicit consumption confirmation prevents partially used cartons
    // from being merged into a following run merely because the status changes.
    public List<ProductionMaterialActualCommand> MaterialActuals {get; set;}=new();
}

/// <summary>
/// Undo immediately after status review. The server accepts only that form of movement-return;
/// running, held and completed orders are not mutable through this command.
/// </summary>
public sealed class UndoProductionRunStartCommand : InventoryWorkflowCommand
{
    [Range(1,int.MaxValue)]
    public int ProductionOrderId {get; set;}

    [Required, StringLength(1000)]
    public string Reason {get; set;}=string.Empty;

    // Same deliberate command as the staging override: removing a cold-chain mixture
    // is allowed only with an explicit reviewer acknowledgement and a retained comment.
    public bool AllowColdChainOverride {get; set;}
    [StringLength(1000)]
    public string? ColdChainOverrideComment {get; set;}
}

/// <summary>
/// Resume is a status transition only. It must never mutate normal inventory balances because
/// the pause/resume path intentionally leaves loaded materials and observed time intact.
/// </summary>
public sealed class ResumeProductionRunCommand : InventoryWorkflowCommand
{
    [Range(1,int.MaxValue)]
    public int ProductionOrderId {get; set;}

    public bool AllowMaterialShortage {get; set;}

    [StringLength(1000)]
    public string? MaterialShortageReason {get; set;}
}

/// <summary>
/// Requests the scaled return of actual un-issued material without a production quantity reversal.
/// Physical quantity remains the responsibility of the returning operator and is surfaced through an
/// incompletion gate; the gate prevents release confirmation until it has been recorded.
/// </summary>
public sealed class ReturnProductionLoadedMaterialsCommand : InventoryWorkflowCommand
{
    [Range(1,int.MaxValue)]
    public int ProductionOrderId {get; set;}

    [Required]
    [StringLength(1000)]
    public string Reason {get; set;}=string.Empty;

    // Material return is subject to the same deliberate cold-chain disruption gate as staging.
    // Failing to acknowledge this is rejected before any ledger or balance change is made.
    public bool AllowColdChainOverride {get; set;}
    [StringLength(1000)]
    public string? ColdChainOverrideComment {get; set;}

    [MinLength(1)]
    public List<ReturnProductionLoadedMaterialCommand> Materials {get; set;}=new();
}
