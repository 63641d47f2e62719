/*
 * Sends a material-readiness request to the server and returns its preview. The "!" only
 * suppresses nullability warnings, so a null response is passed through as null.
 */
using ValleLin.Core.Interfaces.Services;
using ValleLin.Core.Models;

namespace ValleLin.Client;

public sealed class ProductionMaterialReadinessApiClient : ApiClientBase, IProductionMaterialReadinessService
{
    public ProductionMaterialReadinessApiClient(HttpClient http) : base(http) { }

    public ProductionMaterialReadinessPreview Preview(ProductionMaterialReadinessRequest request) =>
        PostReturn<ProductionMaterialReadinessRequest, ProductionMaterialReadinessPreview>(
            "api/production/material-readiness-preview",
            request)!;
}
