/*
 * Implements the inventory service by sending each operation to the server as JSON over HTTP. Most
 * write calls wrap their arguments in an anonymous object along with a ctx field. That field is
 * the context cached by SetUserContext if there is one, otherwise a context built from the session
 * at call time. Lookups by id use GET, while searches that take a query object use POST. The only
 * local state is the cached context.
 */
using System.Net.Http;
using System.Net.Http.Json;
using ValleLin.Core.Enums;
using ValleLin.Core.Models;
using ValleLin.Core.Services;

namespace ValleLin.Client;

/// <summary>
/// HTTP proxy for IInventoryService. Identical method signatures to IInventoryService.
/// </summary>
public class InventoryApiClient : ApiClientBase, IInventoryService
{
    // Cached transaction context — set once and reused for all subsequent operations.
    private TransactionContext? _cachedContext;

    public InventoryApiClient(HttpClient http) : base(http) { }

    public void SetUserContext(TransactionContext ctx)
    {
        // The context is cached before it is posted, so it is used by later calls even if the post
        // throws.
        _cachedContext = ctx;
        Post("api/inventory/context", ctx);
    }
    /// <summary>
    /// This does not return the cached context; it builds a new one from the session on every call.
    /// </summary>
    public TransactionContext GetUserContext() => TransactionContext.FromSession();

    // -------------------------------------------------------------------------
    // Core operations
    // -------------------------------------------------------------------------

    public int ReceiveIntoLot(ItemLot lot,
        TransactionReason reason = TransactionReason.Purchase,
        string? reasonDetail = null,
        string referenceType = "Receive",
        string? referenceId = null)
    {
        // Anonymous members take the parameter names, so renaming a parameter changes the JSON
        // field name that is sent. The server's integer result is returned as is.
        return PostReturn<object, int>("api/inventory/receive", new
        {
            lot, reason, reasonDetail, referenceType, referenceId,
            ctx = _cachedContext ?? TransactionContext.FromSession()
        });
    }
    
    public ConsumptionResult IssueFromLocation(int itemId, int fromLocationId,
        decimal qty, string uomCode,
        TransactionReason reason,
        string? reasonDetail = null,
        string? referenceType = null,
        string? referenceId = null)
    {
        // The null-forgiving ! only silences the compiler and does no check at run time.
        return PostReturn<object, ConsumptionResult>("api/inventory/issue-location", new
        {
            itemId, fromLocationId, qty, uomCode, reason, reasonDetail, referenceType, referenceId,
            ctx = _cachedContext ?? TransactionContext.FromSession()
        })!;
    }

    public ConsumptionResult IssueFromSpecificLot(int lotId,
        int itemId, int fromLocationId,
        decimal qty, string uomCode,
        TransactionReason reason,
        string? reasonDetail = null,
        string? referenceType = null,
        string? referenceId = null)
    {
        // Unlike IssueFromLocation, this sends lotId, so the issue is tied to one particular lot.
        return PostReturn<object, ConsumptionResult>("api/inventory/issue-lot", new
        {
            lotId, itemId, fromLocationId, qty, uomCode, reason, reasonDetail, referenceType, referenceId,
            ctx = _cachedContext ?? TransactionContext.FromSession()
        })!;
    }

    public TransferResult TransferBetweenLocations(int itemId,
        int fromLocationId, int toLocationId,
        decimal qty, string uomCode,
        string? reasonDetail = null)
    {
        // Transfers send no reason code, only the free-text reasonDetail.
        return PostReturn<object, TransferResult>("api/inventory/transfer", new
        {
            itemId, fromLocationId, toLocationId, qty, uomCode, reasonDetail,
            ctx = _cachedContext ?? TransactionContext.FromSession()
        })!;
    }

    public TransferResult TransferLot(int lotId, int toLocationId,
        string? reasonDetail = null, int? toBinId = null)
    {
        // When toBinId is omitted it is sent as a JSON null.
        return PostReturn<object, TransferResult>("api/inventory/transfer-lot", new
        {
            lotId, toLocationId, toBinId, reasonDetail,
            ctx = _cachedContext ?? TransactionContext.FromSession()
        })!;
    }

    public TransferResult TransferSpecificLotQuantity(
        int lotId, int toLocationId, decimal qty, string? reasonDetail = null,
        int? toBinId = null, string? referenceType = null, string? referenceId = null)
    {
        return PostReturn<object, TransferResult>("api/inventory/transfer-lot-qty", new
        {
            lotId, toLocationId, toBinId, qty, reasonDetail, referenceType, referenceId,
            ctx = _cachedContext ?? TransactionContext.FromSession()
        })!;
    }

    public void AdjustQuantity(int lotId, decimal newQty, TransactionReason reason, string reasonDetail)
    {
        // Unlike most other writes, this payload carries no ctx field; the cycle count below is
        // the same.
        Post("api/inventory/adjust",
            new { lotId, newQty, reason, reasonDetail });
    }

    public InventoryTransaction ChangeLotQualityStatus(int lotId, int qualityStatusId, string? remark)
    {
        return PostReturn<object, InventoryTransaction>("api/inventory/change-quality-status", new
        {
            lotId, qualityStatusId, remark,
            ctx = _cachedContext ?? TransactionContext.FromSession()
        })!;
    }

    public void RecordCycleCount(int itemId, int locationId, decimal countedQty,
        string uomCode, string? countReference)
    {
        Post("api/inventory/cycle-count",
            new { itemId, locationId, countedQty, uomCode, countReference });
    }

    public InventoryTransaction VoidTransaction(Guid txnId, string? reason)
    {
        // The reason travels escaped in the query string, and a null reason is sent as an empty
        // string. The body is an empty object.
        return PostReturn<object, InventoryTransaction>(
            $"api/inventory/void/{txnId}?reason={Uri.EscapeDataString(reason ?? "")}", new { })!;
    }

    // -------------------------------------------------------------------------
    // Read queries
    // -------------------------------------------------------------------------

    public List<InventoryTransaction> GetTransactions(TransactionQuery query) =>
        PostReturn<TransactionQuery, List<InventoryTransaction>?>("api/inventory/transactions", query)
            ?? [];

    /// <summary>
    /// GetTransactions above posts the query object and turns a null response into an empty list;
    /// the movement-document search does the same.
    /// </summary>
    public InventoryTransaction? GetTransactionById(Guid txnId) =>
        Get<InventoryTransaction>($"api/inventory/transactions/{txnId}");

    public IEnumerable<InventoryTransaction> GetTransactionsForLot(int lotId) =>
        GetList<InventoryTransaction>($"api/inventory/transactions/for-lot/{lotId}");

    /// <summary>
    /// A new empty list is returned on every call.
    /// </summary>
    public IEnumerable<InventoryTransaction> GetPendingSyncTransactions() => new List<InventoryTransaction>();   // no offline queue in thin client

    public List<ValleLin.Core.Models.InventoryMovementDocument> GetMovementDocuments(
        ValleLin.Core.Models.InventoryMovementDocumentQuery query)
        => PostReturn<ValleLin.Core.Models.InventoryMovementDocumentQuery,
            List<ValleLin.Core.Models.InventoryMovementDocument>?>(
            "api/inventory/movement-documents/search", query) ?? [];

    public ValleLin.Core.Models.InventoryMovementDocument? GetMovementDocumentById(long movementDocumentId)
        => Get<ValleLin.Core.Models.InventoryMovementDocument>(
            $"api/inventory/movement-documents/{movementDocumentId}");

    public List<InventorySearchRow> SearchInventoryLots(string query)
    {
        // A null query is sent as an empty q parameter.
        var url = "api/inventory/lots/search?q=" + Uri.EscapeDataString(query ?? "");
        return GetList<InventorySearchRow>(url);
    }

    // -------------------------------------------------------------------------
    // Availability
    // -------------------------------------------------------------------------

    public ItemAvailability GetAvailability(int itemId, DateTime? needDate = null)
    {
        var url = $"api/inventory/availability/{itemId}";
        // The need date is sent in round-trip "o" form, which keeps the time and any offset. It is
        // escaped because that form contains colons and may contain "+".
        if (needDate.HasValue)
            url += "?needDate=" + Uri.EscapeDataString(needDate.Value.ToString("o"));
        return Get<ItemAvailability>(url);
    }

    public List<ItemAvailability> GetAllAvailability(DateTime? needDate = null)
    {
        // Leaving out needDate leaves out the query string, so the server decides the date.
        var url = "api/inventory/availability";
        if (needDate.HasValue)
            url += "?needDate=" + Uri.EscapeDataString(needDate.Value.ToString("o"));
        return GetList<ItemAvailability>(url);
    }
}
