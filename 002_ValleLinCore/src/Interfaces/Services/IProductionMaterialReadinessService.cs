/*
 * Declares one call that turns a readiness request into a material readiness preview.
 */
using ValleLin.Core.Models;

namespace ValleLin.Core.Interfaces.Services
{
    public interface IProductionMaterialReadinessService
    {
        ProductionMaterialReadinessPreview Preview(ProductionMaterialReadinessRequest request);
    }
}
