/*
 * Posts a source-scope preview request to the production endpoint and returns the server's preview
 * unchanged, with the response typed as non-null via "!".
 */
using ValleLin.Core.Interfaces.Services;
using ValleLin.Core.Models;

namespace ValleLin.Client;

public sealed class ProductionSourceScopeApiClient : ApiClientBase, IProductionSourceScopeService
{
    public ProductionSourceScopeApiClient(HttpClient http) : base(http) { }

    public ProductionSourceScopePreview Preview(ProductionSourceScopePreviewRequest request) =>
        PostReturn<ProductionSourceScopePreviewRequest, ProductionSourceScopePreview>(
            "api/production/source-scope-preview",
            request)!;
}
