/*
 * Declares one call that previews the source scope for a production request.
 */
using ValleLin.Core.Models;

namespace ValleLin.Core.Interfaces.Services
{
    public interface IProductionSourceScopeService
    {
        ProductionSourceScopePreview Preview(ProductionSourceScopePreviewRequest request);
    }
}
