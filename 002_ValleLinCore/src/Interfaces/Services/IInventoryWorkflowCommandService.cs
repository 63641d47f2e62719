/*
 * Declares the command entry points for inventory workflows. Each method takes one command object
 * and returns its own result type: manual issue, receipt and transfer; lot split, merge, best-by
 * and quality changes; purchase order receipt; staging; and production material issue, return and
 * completion.
 */
using ValleLin.Core.Models;

namespace ValleLin.Core.Interfaces.Services
{
    public interface IInventoryWorkflowCommandService
    {
        ManualInventoryIssueResult IssueManualInventory(ManualInventoryIssueCommand command);
        ManualInventoryReceiptResult ReceiveManualInventory(ManualInventoryReceiptCommand command);
        ManualInventoryTransferResult TransferManualInventory(ManualInventoryTransferCommand command);
        StageProductionMaterialsResult StageProductionMaterials(StageProductionMaterialsCommand command);
        SplitInventoryLotResult SplitInventoryLot(SplitInventoryLotCommand command);
        MergeInventoryLotsResult MergeInventoryLots(MergeInventoryLotsCommand command);
        UpdateLotBestByResult UpdateLotBestBy(UpdateLotBestByCommand command);
        ChangeLotQualityStatusesResult ChangeLotQualityStatuses(ChangeLotQualityStatusesCommand command);
        PurchaseOrderReceiptResult ReceivePurchaseOrder(PurchaseOrderReceiptCommand command);
        /// <summary>
        /// The six production run state changes, from start through close and resume, share
        /// ProductionRunTransitionResult, while each has its own command type.
        /// </summary>
        ProductionRunTransitionResult StartProductionRun(StartProductionRunCommand command);
        /// <summary>
        /// Loading and starting is a separate command from a plain start, and it returns the same
        /// transition result.
        /// </summary>
        ProductionRunTransitionResult LoadAndStartProductionRun(LoadAndStartProductionRunCommand command);
        ProductionRunTransitionResult HoldProductionRun(HoldProductionRunCommand command);
        ProductionRunTransitionResult UndoProductionRunStart(UndoProductionRunStartCommand command);
        ProductionRunTransitionResult CloseProductionRun(CloseProductionRunCommand command);
        ProductionRunTransitionResult ResumeProductionRun(ResumeProductionRunCommand command);
        /// <summary>
        /// Returning loaded materials and issuing materials are separate commands with separate
        /// result types.
        /// </summary>
        ReturnProductionLoadedMaterialsResult ReturnProductionLoadedMaterials(ReturnProductionLoadedMaterialsCommand command);
        ProductionMaterialIssueResult IssueProductionMaterials(ProductionMaterialIssueCommand command);
        ProductionCompletionResult CompleteProduction(ProductionCompletionCommand command);
    }
}
