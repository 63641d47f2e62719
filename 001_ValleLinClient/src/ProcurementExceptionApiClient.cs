/*
 * Drives the procurement-exception workflow over HTTP: reconcile, list and read work items, read
 * their history, preview and create draft purchase orders, and move items through assign,
 * acknowledge and resolve. Reads of items and history use the strict Get helpers. Every command is
 * a POST to a sub-route of the work item id, and its response is returned as the updated record.
 * The "!" on each PostReturn result only silences the compiler, so a null response reaches the
 * caller as null despite the non-nullable return type.
 */
using ValleLin.Core.Interfaces.Services;
using ValleLin.Core.Models;

namespace ValleLin.Client;

public sealed class ProcurementExceptionApiClient : ApiClientBase, IProcurementExceptionWorkflowService
{
    public ProcurementExceptionApiClient(HttpClient http) : base(http) { }

    /// <summary>
    /// An empty object is posted because the reconcile endpoint takes no input, and the call still
    /// needs a request body.
    /// </summary>
    public ProcurementExceptionReconcileResult ReconcilePlantWide() =>
        PostReturn<object, ProcurementExceptionReconcileResult>(
            "api/procurement-exceptions/reconcile",
            new { })!;

    public List<ProcurementExceptionWorkItem> GetWorkItems(
        string? status = null,
        int? siteId = null,
        int? assignedUserId = null,
        bool includeResolved = false,
        int limit = 250)
    {
        // bool.ToString gives "False"/"True", so it is lowercased. With defaults the URL is
        // "api/procurement-exceptions?includeResolved=false&limit=250".
        var query = $"api/procurement-exceptions?includeResolved={includeResolved.ToString().ToLowerInvariant()}&limit={limit}";
        if (!string.IsNullOrWhiteSpace(status))
        {
            query += $"&status={Uri.EscapeDataString(status)}";
        }
        // Filters are appended only when set. GetWorkItems("open", 3) yields
        // "...&limit=250&status=open&siteId=3". Status is escaped, and the ids are plain integers.
        if (siteId.HasValue)
        {
            query += $"&siteId={siteId.Value}";
        }
        if (assignedUserId.HasValue)
        {
            query += $"&assignedUserId={assignedUserId.Value}";
        }

        return GetListStrict<ProcurementExceptionWorkItem>(query);
    }

    public ProcurementExceptionWorkItem GetById(long workItemId) =>
        GetStrict<ProcurementExceptionWorkItem>($"api/procurement-exceptions/{workItemId}");

    public List<ProcurementExceptionEvent> GetHistory(long workItemId) =>
        GetListStrict<ProcurementExceptionEvent>($"api/procurement-exceptions/{workItemId}/history");

    /// <summary>
    /// Preview and create post to separate routes (draft-po-preview versus draft-po), so the same
    /// work item can be previewed repeatedly before a draft is created.
    /// </summary>
    public ProcurementExceptionDraftPreview PreviewDraftPurchaseOrder(
        long workItemId,
        ProcurementExceptionDraftPreviewRequest request) =>
        PostReturn<ProcurementExceptionDraftPreviewRequest, ProcurementExceptionDraftPreview>(
            $"api/procurement-exceptions/{workItemId}/draft-po-preview",
            request)!;

    public ProcurementExceptionDraftCreateResult CreateDraftPurchaseOrder(
        long workItemId,
        ProcurementExceptionDraftCreateCommand command) =>
        PostReturn<ProcurementExceptionDraftCreateCommand, ProcurementExceptionDraftCreateResult>(
            $"api/procurement-exceptions/{workItemId}/draft-po",
            command)!;

    public ProcurementExceptionWorkItem Assign(
        long workItemId,
        ProcurementExceptionAssignCommand command) =>
        PostReturn<ProcurementExceptionAssignCommand, ProcurementExceptionWorkItem>(
            $"api/procurement-exceptions/{workItemId}/assign",
            command)!;

    public ProcurementExceptionWorkItem Acknowledge(
        long workItemId,
        ProcurementExceptionAcknowledgeCommand command) =>
        PostReturn<ProcurementExceptionAcknowledgeCommand, ProcurementExceptionWorkItem>(
            $"api/procurement-exceptions/{workItemId}/acknowledge",
            command)!;

    public ProcurementExceptionWorkItem Resolve(
        long workItemId,
        ProcurementExceptionResolveCommand command) =>
        PostReturn<ProcurementExceptionResolveCommand, ProcurementExceptionWorkItem>(
            $"api/procurement-exceptions/{workItemId}/resolve",
            command)!;
}
