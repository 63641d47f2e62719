/*
 * Reads production staging data. The workbench is fetched by POSTing a queue request body. Line
 * inventory and the completion preview are per-order GETs through GetStrict, keyed by
 * productionOrderId in the route.
 */
using ValleLin.Core.Interfaces.Services;
using ValleLin.Core.Models;

namespace ValleLin.Client;

public sealed class ProductionStagingApiClient : ApiClientBase, IProductionStagingService
{
    public ProductionStagingApiClient(HttpClient http) : base(http) { }

    /// <summary>
    /// A POST is used so the queue request travels as a JSON body instead of query parameters.
    /// </summary>
    public ProductionStagingWorkbench GetWorkbench(ProductionStagingQueueRequest request) =>
        PostReturn<ProductionStagingQueueRequest, ProductionStagingWorkbench>(
            "api/production/staging-workbench",
            request)!;

    public ProductionLineInventorySnapshot GetLineInventory(int productionOrderId) =>
        GetStrict<ProductionLineInventorySnapshot>($"api/production/{productionOrderId}/line-inventory");

    public ProductionCompletionPreview GetCompletionPreview(int productionOrderId) =>
        GetStrict<ProductionCompletionPreview>($"api/production/{productionOrderId}/completion-preview");
}
