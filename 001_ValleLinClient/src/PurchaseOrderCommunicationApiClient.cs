/*
 * Reads a purchase order's communication history and records outbound dispatches and supplier
 * responses. Each write posts its command to a sub-route of the PO id and returns the record the
 * server created. History is read with the non-strict Get helper.
 */
using ValleLin.Core.Interfaces.Repositories;
using ValleLin.Core.Models;

namespace ValleLin.Client;

public sealed class PurchaseOrderCommunicationApiClient : ApiClientBase, IPurchaseOrderCommunicationRepository
{
    public PurchaseOrderCommunicationApiClient(HttpClient http) : base(http) { }

    public PurchaseOrderCommunicationHistory GetHistory(int poId) =>
        Get<PurchaseOrderCommunicationHistory>($"api/purchase-orders/{poId}/communications");

    /// <summary>
    /// The POST route carries poId, and only the command object is sent as the request body.
    /// </summary>
    public PurchaseOrderDispatch RecordDispatch(
        int poId,
        RecordPurchaseOrderDispatchCommand command,
        string? recordedBy = null)
    {
        return PostReturn<RecordPurchaseOrderDispatchCommand, PurchaseOrderDispatch>(
            $"api/purchase-orders/{poId}/dispatches",
            command)!;
    }

    /// <summary>
    /// Supplier responses use the same pattern, posting to the supplier-responses sub-route instead
    /// of dispatches.
    /// </summary>
    public PurchaseOrderSupplierResponse RecordSupplierResponse(
        int poId,
        RecordPurchaseOrderSupplierResponseCommand command,
        string? recordedBy = null)
    {
        return PostReturn<RecordPurchaseOrderSupplierResponseCommand, PurchaseOrderSupplierResponse>(
            $"api/purchase-orders/{poId}/supplier-responses",
            command)!;
    }
}
