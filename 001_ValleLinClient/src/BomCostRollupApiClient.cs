/*
 * Posts to costing endpoints with an empty body; one returns nothing, the other returns the
 * decimal the server computes.
 */
using ValleLin.Core.Interfaces.Services;

namespace ValleLin.Client;

public class BomCostRollupApiClient : ApiClientBase, IBomCostRollupService
{
    public BomCostRollupApiClient(System.Net.Http.HttpClient http) : base(http) { }

    public void RecalculateUpstreamFromItem(int changedItemId)
        => Post($"api/costing/rollup/{changedItemId}", new { });

    public decimal RecalculateFinishedGood(int finishedGoodItemId)
        => PostReturn<object, decimal>($"api/costing/finished-good/{finishedGoodItemId}", new { });
}
