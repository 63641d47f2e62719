using ValleLin.Mobile.Models;

namespace ValleLin.Mobile.Services;

/// <summary>
/// Read-only production picture for the Overview and Activity screens.
/// </summary>
public interface IProductionOverviewService
{
    Task<IReadOnlyList<ProductionLineSnapshot>> GetLinesAsync();

    Task<IReadOnlyList<FloorActivityItem>> GetActivityAsync();
}
