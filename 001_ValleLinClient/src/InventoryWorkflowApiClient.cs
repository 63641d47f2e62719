/*
 * Sends inventory and production-run workflow commands to the server over HTTP, with one method
 * per endpoint. Each method passes its command object and a path from the nested Routes class to
 * the base class's PostReturn or PostReturnAsync helper, and returns the result typed for that
 * command. The class holds no state of its own beyond the HttpClient it hands to the base
 * constructor, so calls share nothing but that client. A synchronous method and its async twin
 * post to the same route constant, so changing a path in Routes changes both at once. The manual
 * issue and receipt, the four lot operations and the purchase-order receipt have only a
 * synchronous form here.
 */
using System.Net.Http;
using ValleLin.Core.Interfaces.Services;
using ValleLin.Core.Models;
using ValleLin.Client.Workflows;
using System.Threading;
using System.Threading.Tasks;

namespace ValleLin.Client;

/// <summary>
/// The primary constructor passes the HttpClient straight to ApiClientBase. The class implements
/// both the inventory command service interface and the production workflow client interface, so
/// one instance can serve callers of either.
/// </summary>
public sealed class InventoryWorkflowApiClient(HttpClient http) : ApiClientBase(http), IInventoryWorkflowCommandService, IProductionWorkflowApiClient
{
    /// <summary>
    /// This is a synchronous call, so the caller waits until the base helper hands back the
    /// ManualInventoryIssueResult for the posted command.
    /// </summary>
    public ManualInventoryIssueResult IssueManualInventory(ManualInventoryIssueCommand command) =>
        PostReturn<ManualInventoryIssueCommand, ManualInventoryIssueResult>(Routes.ManualIssue, command);

    /// <summary>
    /// A manual receipt has its own route and result type, separate from a manual issue, even
    /// though both are single manual stock movements.
    /// </summary>
    public ManualInventoryReceiptResult ReceiveManualInventory(ManualInventoryReceiptCommand command) =>
        PostReturn<ManualInventoryReceiptCommand, ManualInventoryReceiptResult>(Routes.ManualReceipt, command);

    /// <summary>
    /// This is the synchronous form of the transfer. TransferManualInventoryAsync below posts the
    /// same command to the same ManualTransfer route.
    /// </summary>
    public ManualInventoryTransferResult TransferManualInventory(ManualInventoryTransferCommand command) =>
        PostReturn<ManualInventoryTransferCommand, ManualInventoryTransferResult>(Routes.ManualTransfer, command);

    /// <summary>
    /// The cancellation token is forwarded to the base helper. ConfigureAwait(false) lets the
    /// continuation run without returning to the caller's synchronization context. Every async
    /// method in this class follows the same pattern.
    /// </summary>
    public async Task<ManualInventoryTransferResult> TransferManualInventoryAsync(
        ManualInventoryTransferCommand command,
        CancellationToken cancellationToken = default) =>
        await PostReturnAsync<ManualInventoryTransferCommand, ManualInventoryTransferResult>(
            Routes.ManualTransfer,
            command,
            cancellationToken).ConfigureAwait(false);

    /// <summary>
    /// Staging posts to the production-staging route and returns StageProductionMaterialsResult
    /// rather than a transfer result. Its async form below mirrors it on the same path.
    /// </summary>
    public StageProductionMaterialsResult StageProductionMaterials(StageProductionMaterialsCommand command) =>
        PostReturn<StageProductionMaterialsCommand, StageProductionMaterialsResult>(Routes.ProductionStaging, command);

    public async Task<StageProductionMaterialsResult> StageProductionMaterialsAsync(
        StageProductionMaterialsCommand command,
        CancellationToken cancellationToken = default) =>
        await PostReturnAsync<StageProductionMaterialsCommand, StageProductionMaterialsResult>(
            Routes.ProductionStaging,
            command,
            cancellationToken).ConfigureAwait(false);

    /// <summary>
    /// Split, merge, best-by update and quality-status change each have their own command type,
    /// result type and route. None of them has an async form in this class.
    /// </summary>
    public SplitInventoryLotResult SplitInventoryLot(SplitInventoryLotCommand command) =>
        PostReturn<SplitInventoryLotCommand, SplitInventoryLotResult>(Routes.LotSplit, command);

    public MergeInventoryLotsResult MergeInventoryLots(MergeInventoryLotsCommand command) =>
        PostReturn<MergeInventoryLotsCommand, MergeInventoryLotsResult>(Routes.LotMerge, command);

    public UpdateLotBestByResult UpdateLotBestBy(UpdateLotBestByCommand command) =>
        PostReturn<UpdateLotBestByCommand, UpdateLotBestByResult>(Routes.LotBestBy, command);

    public ChangeLotQualityStatusesResult ChangeLotQualityStatuses(ChangeLotQualityStatusesCommand command) =>
        PostReturn<ChangeLotQualityStatusesCommand, ChangeLotQualityStatusesResult>(Routes.LotQualityStatuses, command);

    /// <summary>
    /// The purchase-order receipt is posted to its own route, apart from the manual receipt route,
    /// and returns PurchaseOrderReceiptResult.
    /// </summary>
    public PurchaseOrderReceiptResult ReceivePurchaseOrder(PurchaseOrderReceiptCommand command) =>
        PostReturn<PurchaseOrderReceiptCommand, PurchaseOrderReceiptResult>(Routes.PurchaseOrderReceipt, command);

    /// <summary>
    /// Start, load-and-start, hold, undo-start, close and resume all return
    /// ProductionRunTransitionResult, so a caller can handle every run state change with one result
    /// type. Only the command type and the route differ between them.
    /// </summary>
    public ProductionRunTransitionResult StartProductionRun(StartProductionRunCommand command) =>
        PostReturn<StartProductionRunCommand, ProductionRunTransitionResult>(Routes.Start, command);

    public async Task<ProductionRunTransitionResult> StartProductionRunAsync(
        StartProductionRunCommand command,
        CancellationToken cancellationToken = default) =>
        await PostReturnAsync<StartProductionRunCommand, ProductionRunTransitionResult>(
            Routes.Start,
            command,
            cancellationToken).ConfigureAwait(false);

    /// <summary>
    /// Load-and-start posts one LoadAndStartProductionRunCommand to the load-start route. It does
    /// not call the staging and Start methods one after the other from the client.
    /// </summary>
    public ProductionRunTransitionResult LoadAndStartProductionRun(LoadAndStartProductionRunCommand command) =>
        PostReturn<LoadAndStartProductionRunCommand, ProductionRunTransitionResult>(Routes.LoadStart, command);

    public async Task<ProductionRunTransitionResult> LoadAndStartProductionRunAsync(
        LoadAndStartProductionRunCommand command,
        CancellationToken cancellationToken = default) =>
        await PostReturnAsync<LoadAndStartProductionRunCommand, ProductionRunTransitionResult>(
            Routes.LoadStart,
            command,
            cancellationToken).ConfigureAwait(false);

    /// <summary>
    /// Hold, like the other run transitions, has a synchronous method and an async twin that both
    /// use the Hold route.
    /// </summary>
    public ProductionRunTransitionResult HoldProductionRun(HoldProductionRunCommand command) =>
        PostReturn<HoldProductionRunCommand, ProductionRunTransitionResult>(Routes.Hold, command);

    public async Task<ProductionRunTransitionResult> HoldProductionRunAsync(
        HoldProductionRunCommand command,
        CancellationToken cancellationToken = default) =>
        await PostReturnAsync<HoldProductionRunCommand, ProductionRunTransitionResult>(
            Routes.Hold,
            command,
            cancellationToken).ConfigureAwait(false);

    /// <summary>
    /// Undo-start posts to its own undo-start route and returns the same transition result type as
    /// Start.
    /// </summary>
    public ProductionRunTransitionResult UndoProductionRunStart(UndoProductionRunStartCommand command) =>
        PostReturn<UndoProductionRunStartCommand, ProductionRunTransitionResult>(Routes.UndoStart, command);

    public async Task<ProductionRunTransitionResult> UndoProductionRunStartAsync(
        UndoProductionRunStartCommand command,
        CancellationToken cancellationToken = default) =>
        await PostReturnAsync<UndoProductionRunStartCommand, ProductionRunTransitionResult>(
            Routes.UndoStart,
            command,
            cancellationToken).ConfigureAwait(false);

    /// <summary>
    /// Close posts the close command to the Close route and returns the shared run transition
    /// result.
    /// </summary>
    public ProductionRunTransitionResult CloseProductionRun(CloseProductionRunCommand command) =>
        PostReturn<CloseProductionRunCommand, ProductionRunTransitionResult>(Routes.Close, command);

    public async Task<ProductionRunTransitionResult> CloseProductionRunAsync(
        CloseProductionRunCommand command,
        CancellationToken cancellationToken = default) =>
        await PostReturnAsync<CloseProductionRunCommand, ProductionRunTransitionResult>(
            Routes.Close,
            command,
            cancellationToken).ConfigureAwait(false);

    /// <summary>
    /// Resume has its own command type but shares ProductionRunTransitionResult with hold and the
    /// other transitions.
    /// </summary>
    public ProductionRunTransitionResult ResumeProductionRun(ResumeProductionRunCommand command) =>
        PostReturn<ResumeProductionRunCommand, ProductionRunTransitionResult>(Routes.Resume, command);

    public async Task<ProductionRunTransitionResult> ResumeProductionRunAsync(
        ResumeProductionRunCommand command,
        CancellationToken cancellationToken = default) =>
        await PostReturnAsync<ResumeProductionRunCommand, ProductionRunTransitionResult>(
            Routes.Resume,
            command,
            cancellationToken).ConfigureAwait(false);

    /// <summary>
    /// Returning loaded materials sits under the production-runs/ path like the state changes.
    /// Unlike them, it returns its own ReturnProductionLoadedMaterialsResult.
    /// </summary>
    public ReturnProductionLoadedMaterialsResult ReturnProductionLoadedMaterials(ReturnProductionLoadedMaterialsCommand command) =>
        PostReturn<ReturnProductionLoadedMaterialsCommand, ReturnProductionLoadedMaterialsResult>(Routes.ReturnLoadedMaterials, command);

    public async Task<ReturnProductionLoadedMaterialsResult> ReturnProductionLoadedMaterialsAsync(
        ReturnProductionLoadedMaterialsCommand command,
        CancellationToken cancellationToken = default) =>
        await PostReturnAsync<ReturnProductionLoadedMaterialsCommand, ReturnProductionLoadedMaterialsResult>(
            Routes.ReturnLoadedMaterials,
            command,
            cancellationToken).ConfigureAwait(false);

    /// <summary>
    /// Material issues post to a route directly under inventory-workflows/, outside the
    /// production-runs/ prefix.
    /// </summary>
    public ProductionMaterialIssueResult IssueProductionMaterials(ProductionMaterialIssueCommand command) =>
        PostReturn<ProductionMaterialIssueCommand, ProductionMaterialIssueResult>(Routes.IssueMaterials, command);

    public async Task<ProductionMaterialIssueResult> IssueProductionMaterialsAsync(
        ProductionMaterialIssueCommand command,
        CancellationToken cancellationToken = default) =>
        await PostReturnAsync<ProductionMaterialIssueCommand, ProductionMaterialIssueResult>(
            Routes.IssueMaterials,
            command,
            cancellationToken).ConfigureAwait(false);

    /// <summary>
    /// Completions also use a route directly under inventory-workflows/, and they return
    /// ProductionCompletionResult.
    /// </summary>
    public ProductionCompletionResult CompleteProduction(ProductionCompletionCommand command) =>
        PostReturn<ProductionCompletionCommand, ProductionCompletionResult>(Routes.Complete, command);

    public async Task<ProductionCompletionResult> CompleteProductionAsync(
        ProductionCompletionCommand command,
        CancellationToken cancellationToken = default) =>
        await PostReturnAsync<ProductionCompletionCommand, ProductionCompletionResult>(
            Routes.Complete,
            command,
            cancellationToken).ConfigureAwait(false);

    /// <summary>
    /// These are relative paths with no leading slash. When resolved against a base address whose
    /// path ends in '/', they are appended to that path instead of replacing it. Run state changes
    /// and the loaded-material return share the production-runs/ prefix.
    /// </summary>
    private static class Routes
    {
        public const string ManualIssue = "api/inventory-workflows/manual-issues";
        public const string ManualReceipt = "api/inventory-workflows/manual-receipts";
        public const string ManualTransfer = "api/inventory-workflows/manual-transfers";
        public const string ProductionStaging = "api/inventory-workflows/production-staging";
        public const string LotSplit = "api/inventory-workflows/lot-splits";
        public const string LotMerge = "api/inventory-workflows/lot-merges";
        public const string LotBestBy = "api/inventory-workflows/lot-best-by";
        public const string LotQualityStatuses = "api/inventory-workflows/lot-quality-statuses";
        public const string PurchaseOrderReceipt = "api/inventory-workflows/purchase-order-receipts";
        public const string Start = "api/inventory-workflows/production-runs/start";
        public const string LoadStart = "api/inventory-workflows/production-runs/load-start";
        public const string Hold = "api/inventory-workflows/production-runs/hold";
        public const string UndoStart = "api/inventory-workflows/production-runs/undo-start";
        public const string Close = "api/inventory-workflows/production-runs/close";
        public const string Resume = "api/inventory-workflows/production-runs/resume";
        public const string ReturnLoadedMaterials = "api/inventory-workflows/production-runs/return-loaded-materials";
        public const string IssueMaterials = "api/inventory-workflows/production-material-issues";
        public const string Complete = "api/inventory-workflows/production-completions";
    }
}
