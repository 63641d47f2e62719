/*
 * Declares one call that turns a planning request into a production material planning projection.
 */
using ValleLin.Core.Models;

namespace ValleLin.Core.Interfaces.Services
{
    public interface IProductionMaterialPlanningService
    {
        ProductionMaterialPlanningProjection Project(ProductionMaterialPlanningRequest request);
    }
}
