/*
 * Wraps production-order endpoints under api/production: document-number reads, lookups, recipe
 * templates, generic resolution, two search styles, save and delete. Save posts the order and then
 * copies the server-owned fields back into the caller's object, so callers keep using the same
 * instance after saving. Search URLs are built by appending optional filters, with text escaped
 * and dates sent as yyyy-MM-dd.
 */
using ValleLin.Core.Interfaces.Repositories;
using ValleLin.Core.Models;

namespace ValleLin.Client;

public class ProductionApiClient : ApiClientBase, IProductionRepository
{
    public ProductionApiClient(HttpClient http) : base(http) { }

    /// <summary>
    /// GetNextDocNum and PeekNextDocNum call different routes. Which one a caller picks depends on
    /// the server-side semantics of each.
    /// </summary>
    public int GetNextDocNum()
        => Get<int>("api/production/next-docnum");

    public int PeekNextDocNum()
        => Get<int>("api/production/peek-next-docnum");

    public ProductionOrder? GetById(int id)
        => Get<ProductionOrder>($"api/production/{id}");

    public ProductionOrder? GetByDocNum(int docNum)
        => Get<ProductionOrder>($"api/production/by-docnum/{docNum}");

    /// <summary>
    /// Only the code is escaped. The qty is formatted with the invariant culture, so a culture that
    /// uses a decimal comma still sends "2.5" rather than "2,5".
    /// </summary>
    public ProductionOrder? CreateTemplateFromRecipe(string code, decimal qty)
        => Get<ProductionOrder>(FormattableString.Invariant($"api/production/template?code={Uri.EscapeDataString(code)}&qty={qty}"));

    public ProductionOrder? ResolveGenerics(ProductionOrder order)
        => PostReturn<ProductionOrder, ProductionOrder>("api/production/resolve-generics", order);

    public List<ProductionOrder> SearchOrders(string q, DateTime? from = null, DateTime? to = null)
    {
        // A null q is sent as an empty q= parameter rather than being left out. Dates are appended
        // only when present.
        var url = $"api/production/search?q={Uri.EscapeDataString(q ?? "")}";
        if (from.HasValue) url += $"&from={from:yyyy-MM-dd}";
        if (to.HasValue) url += $"&to={to:yyyy-MM-dd}";
        return GetList<ProductionOrder>(url);
    }

    /// <summary>
    /// This overload fixes dateField to "post". The longer overload would otherwise default a blank
    /// dateField to "order".
    /// </summary>
    public List<ProductionOrder> SearchAdvanced(
        string? itemCode, int? docNum, DateTime? min, DateTime? max)
        => SearchAdvanced(itemCode, docNum, min, max, "post");

    public List<ProductionOrder> SearchAdvanced(
        string? itemCode, int? docNum, DateTime? min, DateTime? max,
        string? dateField, string? status = null)
    {
        // After this step dateField is never blank, so the dateField parameter is always present
        // in the URL.
        if (string.IsNullOrWhiteSpace(dateField))
        {
            dateField = "order";
        }

        var url = "api/production/search-advanced?";
        if (!string.IsNullOrEmpty(itemCode)) url += $"itemCode={Uri.EscapeDataString(itemCode)}&";
        if (docNum.HasValue) url += $"docNum={docNum.Value}&";
        if (!string.IsNullOrWhiteSpace(status)) url += $"status={Uri.EscapeDataString(status)}&";
        if (!string.IsNullOrWhiteSpace(dateField)) url += $"dateField={Uri.EscapeDataString(dateField)}&";
        if (min.HasValue) url += $"min={min:yyyy-MM-dd}&";
        if (max.HasValue) url += $"max={max:yyyy-MM-dd}&";
        // Each filter ends with "&", and the last one is trimmed. For example, itemCode "A1" with
        // nothing else gives "api/production/search-advanced?itemCode=A1&dateField=order".
        return GetList<ProductionOrder>(url.TrimEnd('&', '?'));
    }

    public void Save(ProductionOrder o)
    {
        // On a null response the method returns early and leaves the order untouched. Otherwise
        // the id, doc number, version, site/line scope, lines and warnings come from the server
        // copy.
        var saved = PostReturn<ProductionOrder, ProductionOrder>("api/production", o);
        if (saved is null) return;

        o.ProductionOrderId = saved.ProductionOrderId;
        o.DocNum = saved.DocNum;
        o.Version = saved.Version;
        o.PlanningSiteId = saved.PlanningSiteId;
        o.PlanningSiteName = saved.PlanningSiteName;
        o.ProductionLineId = saved.ProductionLineId;
        o.ProductionLineName = saved.ProductionLineName;
        o.SourceScopeCapturedUtc = saved.SourceScopeCapturedUtc;
        o.SourceScopeToken = saved.SourceScopeToken;
        o.Lines = saved.Lines;
        // A missing warnings list becomes an empty collection, so callers can enumerate Warnings
        // without a null check.
        o.Warnings = saved.Warnings ?? [];
    }

    public List<int> GetAllDocNums()
        => GetList<int>("api/production/all-docnums");

    public void Delete(int productionOrderId) =>
        Delete($"api/production/{productionOrderId}");
}
