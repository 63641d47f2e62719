/*
 * Posts a material-planning request and returns the server's production-requirements projection. A
 * null request is replaced by a default-constructed one, so the endpoint always receives a body.
 */
using ValleLin.Core.Interfaces.Services;
using ValleLin.Core.Models;

namespace ValleLin.Client;

public sealed class ProductionMaterialPlanningApiClient : ApiClientBase, IProductionMaterialPlanningService
{
    public ProductionMaterialPlanningApiClient(HttpClient http) : base(http)
    {
    }

    public ProductionMaterialPlanningProjection Project(ProductionMaterialPlanningRequest request) =>
        PostReturn<ProductionMaterialPlanningRequest, ProductionMaterialPlanningProjection>(
            "api/material-planning/production-requirements",
            request ?? new ProductionMaterialPlanningRequest())!;
}
