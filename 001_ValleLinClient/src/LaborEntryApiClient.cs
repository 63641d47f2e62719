/*
 * Queries labor entries by production order, employee, cost center or a combined search, and saves
 * or deletes them. Dates go into the query string in yyyy-MM-dd form, both in BuildDateQuery and
 * in Search.
 */
using ValleLin.Core.Interfaces.Repositories;
using ValleLin.Core.Models;
using System.Collections.Generic;

namespace ValleLin.Client;

public class LaborEntryApiClient : ApiClientBase, ILaborEntryRepository
{
    public LaborEntryApiClient(HttpClient http) : base(http) { }

    public List<LaborEntry> GetByProductionOrder(int productionOrderId)
        => GetList<LaborEntry>($"api/labor/by-production-order/{productionOrderId}");

    /// <summary>
    /// Either date can be left out. With neither, the path carries no query string at all.
    /// </summary>
    public List<LaborEntry> GetByEmployee(int employeeId, DateTime? from = null, DateTime? to = null)
    {
        var q = $"api/labor/by-employee/{employeeId}";
        var dates = BuildDateQuery(from, to);
        return GetList<LaborEntry>(q + dates);
    }

    public List<LaborEntry> GetByCostCenter(int costCenterId, DateTime? from = null, DateTime? to = null)
    {
        var q = $"api/labor/by-cost-center/{costCenterId}";
        var dates = BuildDateQuery(from, to);
        return GetList<LaborEntry>(q + dates);
    }

    /// <summary>
    /// Each filter that has a value adds one name=value pair. For example, employeeId 7 and
    /// costCenterId 3 with no dates give search?employeeId=7&amp;costCenterId=3. The ids are
    /// integers, so they need no escaping.
    /// </summary>
    public List<LaborEntry> Search(DateTime? from = null, DateTime? to = null, int? employeeId = null,
                                     int? costCenterId = null, int? productionOrderId = null)
    {
        var parts = new List<string>();
        if (from.HasValue)            parts.Add($"from={from.Value:yyyy-MM-dd}");
        if (to.HasValue)              parts.Add($"to={to.Value:yyyy-MM-dd}");
        if (employeeId.HasValue)      parts.Add($"employeeId={employeeId.Value}");
        if (costCenterId.HasValue)    parts.Add($"costCenterId={costCenterId.Value}");
        if (productionOrderId.HasValue) parts.Add($"productionOrderId={productionOrderId.Value}");
        var q = parts.Count > 0 ? "?" + string.Join("&", parts) : "";
        return GetList<LaborEntry>($"api/labor/search{q}");
    }

    public void Save(LaborEntry entry) => Post("api/labor", entry);

    public void Delete(int entryId) => Delete($"api/labor/{entryId}");

    /// <summary>
    /// The yyyy-MM-dd format drops the time of day, so a to value that includes a time still sends
    /// only its day. Returns an empty string when both dates are null, and otherwise a string
    /// starting with ?.
    /// </summary>
    private static string BuildDateQuery(DateTime? from, DateTime? to)
    {
        var parts = new List<string>();
        if (from.HasValue) parts.Add($"from={from.Value:yyyy-MM-dd}");
        if (to.HasValue)   parts.Add($"to={to.Value:yyyy-MM-dd}");
        return parts.Count > 0 ? "?" + string.Join("&", parts) : "";
    }
}
