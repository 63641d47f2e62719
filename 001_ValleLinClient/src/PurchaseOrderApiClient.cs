/*
 * Wraps purchase-order endpoints: number allocation reads, lookups, search, saving, receipt
 * updates, status transitions and status history. Save writes the server's id, number, version,
 * vendor and contact details, destination name and lines back into the caller's object. Submit,
 * Cancel and Close carry the caller's expectedVersion in the query string, and each returns the
 * server's updated order. All decimals in URLs are formatted with the invariant culture, while
 * free text is escaped with Uri.EscapeDataString.
 */
using ValleLin.Core.Interfaces.Repositories;
using ValleLin.Core.Models;

namespace ValleLin.Client;

public class PurchaseOrderApiClient : ApiClientBase, IPurchaseOrderRepository
{
    public PurchaseOrderApiClient(HttpClient http) : base(http) { }

    public int GetNextPoNumber()
        => Get<int>("api/purchase-orders/next-po-number");

    public int PeekNextPoNumber()
        => Get<int>("api/purchase-orders/peek-next-po-number");

    public PurchaseOrder? GetById(int id)
        => Get<PurchaseOrder>($"api/purchase-orders/{id}");

    public PurchaseOrder? GetByPoNumber(int poNumber)
        => Get<PurchaseOrder>($"api/purchase-orders/by-number/{poNumber}");

    public List<PurchaseOrder> Search(string query, string? status = null,
        DateTime? fromDate = null, DateTime? toDate = null)
    {
        // A null query becomes an empty q= parameter. Optional status and dates follow, e.g.
        // Search("bolt", "Open") gives "...search?q=bolt&status=Open".
        var url = $"api/purchase-orders/search?q={Uri.EscapeDataString(query ?? "")}";
        if (!string.IsNullOrWhiteSpace(status)) url += $"&status={Uri.EscapeDataString(status)}";
        if (fromDate.HasValue) url += $"&from={fromDate.Value:yyyy-MM-dd}";
        if (toDate.HasValue) url += $"&to={toDate.Value:yyyy-MM-dd}";
        return GetList<PurchaseOrder>(url);
    }

    public List<PurchaseOrder> GetOpenByVendor(int vendorId, DateTime? needDate = null)
    {
        // needDate is the only optional parameter, so it starts the query with "?" rather than
        // "&".
        var url = $"api/purchase-orders/open-by-vendor/{vendorId}";
        if (needDate.HasValue) url += $"?needDate={needDate.Value:yyyy-MM-dd}";
        return GetList<PurchaseOrder>(url);
    }

    public void Save(PurchaseOrder po)
    {
        // When the response is null the PO keeps its local values, including PoId and Version, and
        // no error is raised here.
        var saved = PostReturn<PurchaseOrder, PurchaseOrder>("api/purchase-orders", po);
        if (saved is null) return;

        po.PoId = saved.PoId;
        po.PoNumber = saved.PoNumber;
        po.Version = saved.Version;
        po.VendorName = saved.VendorName;
        po.VendorContactId = saved.VendorContactId;
        po.VendorContactName = saved.VendorContactName;
        po.VendorContactRole = saved.VendorContactRole;
        po.VendorContactEmail = saved.VendorContactEmail;
        po.VendorContactPhone = saved.VendorContactPhone;
        po.DestinationSiteName = saved.DestinationSiteName;
        po.Lines = saved.Lines;
    }

    /// <summary>
    /// The decimal quantity is formatted with the invariant culture, the same as in the longer
    /// overload.
    /// </summary>
    public void UpdateLineReceived(int lineId, decimal qtyJustReceived)
        => Put(FormattableString.Invariant($"api/purchase-orders/lines/{lineId}/received?qty={qtyJustReceived}"));

    /// <summary>
    /// Only qty is always sent. UpdateLineReceived(12, 2.5m, 3.75m, "x") builds
    /// ".../lines/12/received?qty=2.5&amp;actualCost=3.75&amp;changedBy=x". With a null cost and a
    /// blank changedBy, it matches the short overload.
    /// </summary>
    public void UpdateLineReceived(int lineId, decimal qtyJustReceived,
        decimal? actualUnitCost, string? changedBy)
    {
        var url = FormattableString.Invariant($"api/purchase-orders/lines/{lineId}/received?qty={qtyJustReceived}");
        if (actualUnitCost.HasValue) url += FormattableString.Invariant($"&actualCost={actualUnitCost.Value}");
        if (!string.IsNullOrWhiteSpace(changedBy)) url += $"&changedBy={Uri.EscapeDataString(changedBy)}";
        Put(url);
    }

    /// <summary>
    /// expectedVersion must match the PO's current version held by the caller, e.g. the Version
    /// copied back by Save. The override flag is appended only when true, and its reason only when
    /// non-blank.
    /// </summary>
    public PurchaseOrder Submit(
        int poId,
        int expectedVersion,
        string? changedBy = null,
        bool allowOrderLimitOverride = false,
        string? orderLimitOverrideReason = null)
    {
        var url = $"api/purchase-orders/{poId}/submit?expectedVersion={expectedVersion}";
        if (!string.IsNullOrWhiteSpace(changedBy)) url += $"&changedBy={Uri.EscapeDataString(changedBy)}";
        if (allowOrderLimitOverride) url += "&allowOrderLimitOverride=true";
        if (!string.IsNullOrWhiteSpace(orderLimitOverrideReason)) url += $"&orderLimitOverrideReason={Uri.EscapeDataString(orderLimitOverrideReason)}";
        // Everything travels in the query string. The body argument is null, and the "!" marks
        // only suppress compiler nullability warnings.
        return PostReturn<object, PurchaseOrder>(url, null!)!;
    }

    /// <summary>
    /// Cancel and Close follow the same pattern as Submit, minus the order-limit override
    /// parameters.
    /// </summary>
    public PurchaseOrder Cancel(int poId, int expectedVersion, string? changedBy = null)
    {
        var url = $"api/purchase-orders/{poId}/cancel?expectedVersion={expectedVersion}";
        if (!string.IsNullOrWhiteSpace(changedBy)) url += $"&changedBy={Uri.EscapeDataString(changedBy)}";
        return PostReturn<object, PurchaseOrder>(url, null!)!;
    }

    public PurchaseOrder Close(int poId, int expectedVersion, string? changedBy = null)
    {
        var url = $"api/purchase-orders/{poId}/close?expectedVersion={expectedVersion}";
        if (!string.IsNullOrWhiteSpace(changedBy)) url += $"&changedBy={Uri.EscapeDataString(changedBy)}";
        return PostReturn<object, PurchaseOrder>(url, null!)!;
    }

    public List<PoStatusHistory> GetStatusHistory(int poId)
        => GetList<PoStatusHistory>($"api/purchase-orders/{poId}/history");
}
