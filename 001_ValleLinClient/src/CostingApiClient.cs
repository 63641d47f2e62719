/*
 * Implements the costing service by fetching one item's cost estimate from the costing endpoint.
 */
using System.Net.Http;
using ValleLin.Core.Interfaces.Services;
using ValleLin.Core.Models;

namespace ValleLin.Client;

public class CostingApiClient : ApiClientBase, ICostingService
{
    public CostingApiClient(HttpClient http) : base(http) { }

    public CostEstimate? GetEstimate(int itemId) =>
        Get<CostEstimate>($"api/costing/estimate/{itemId}");
}
