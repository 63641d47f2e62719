/*
 * Each screen's data is read through MobileApiService, so each call runs on its own short-lived
 * authenticated client, and session or permission failures surface as that service's exceptions.
 * GetLinesAsync loads the staging workbench and the active lines side by side and matches orders
 * to lines by line id. GetActivityAsync maps notifications to feed items with local times and a
 * style keyword.
 */
using ValleLin.Core.Models;
using ValleLin.Mobile.Models;

namespace ValleLin.Mobile.Services;

/// <summary>
/// Builds the Overview's line snapshots from the active production lines and the staging
/// workbench, and the Activity feed from the signed-in user's notifications.
/// </summary>
public sealed class ApiProductionOverviewService : IProductionOverviewService
{
    private readonly MobileApiService _api;

    public ApiProductionOverviewService(MobileApiService api)
    {
        _api = api;
    }

    /// <summary>
    /// Each line shows its running order, else one on hold, else the next released order waiting
    /// on it; a line with none of these is only configured.
    /// </summary>
    public async Task<IReadOnlyList<ProductionLineSnapshot>> GetLinesAsync()
    {
        // Same window as the production floor, so both screens see the same orders.
        var workbenchTask = _api.GetProductionWorkbenchAsync(new ProductionStagingQueueRequest
        {
            FromDate = DateTime.Today.AddDays(-90),
            ToDate = DateTime.Today.AddDays(90)
        });
        // Started before the workbench is awaited, so both requests are in flight at once.
        var linesTask = _api.GetActiveProductionLinesAsync();
        // If either request fails, its exception is thrown here and no snapshots are built.
        await Task.WhenAll(workbenchTask, linesTask);

        // Both tasks have finished, so these awaits only unwrap results.
        var orders = (await workbenchTask).Orders;
        return (await linesTask).Select(line =>
        {
            // A line can carry several orders; orders whose line id matches no active line are
            // never shown.
            var onLine = orders.Where(order => order.ProductionLineId == line.ProductionLineId).ToList();
            // Priority trace: a line with one OnHold order and two Released Idle orders starting
            // on the 5th and the 3rd shows the OnHold one; without it, the order starting on the
            // 3rd. Idle orders whose status is not Released are ignored.
            var order = onLine.FirstOrDefault(order => order.ExecutionStatus == ProductionExecutionStatuses.Started)
                ?? onLine.FirstOrDefault(order => order.ExecutionStatus == ProductionExecutionStatuses.OnHold)
                ?? onLine.Where(order => order.ExecutionStatus == ProductionExecutionStatuses.Idle
                        && string.Equals(order.Status, "Released", StringComparison.OrdinalIgnoreCase))
                    .OrderBy(order => order.StartDate)
                    .FirstOrDefault();
            // Changeover is never chosen here; no matching order gives Configured.
            var state = order?.ExecutionStatus switch
            {
                ProductionExecutionStatuses.Started => ProductionLineState.Running,
                ProductionExecutionStatuses.OnHold => ProductionLineState.Attention,
                ProductionExecutionStatuses.Idle => ProductionLineState.Idle,
                _ => ProductionLineState.Configured
            };
            // E.g. completed 12.5 of planned 40 gives "12.5 of 40 reported".
            var note = order is null
                ? "No released production order"
                : $"{order.CompletedQuantity:0.##} of {order.PlannedQuantity:0.##} reported";
            // Unit counts use Math.Round's default round-half-to-even, so 12.5 becomes 12;
            // efficiency and shift are left empty.
            return new ProductionLineSnapshot(
                line.ProductionLineId,
                line.Name,
                order?.ItemName ?? string.Empty,
                order is null ? string.Empty : $"PO #{order.DocNum}",
                state,
                EfficiencyPercent: null,
                ActualUnits: order is null ? null : (int)Math.Round(order.CompletedQuantity),
                TargetUnits: order is null ? null : (int)Math.Round(order.PlannedQuantity),
                Shift: string.Empty,
                Note: note,
                IsLocationBacked: line.ParentLocationId.HasValue,
                ParentLocationId: line.ParentLocationId,
                ParentLocationName: line.ParentLocationName,
                ParentLocationPath: line.ParentLocationPath,
                SiteName: order?.SiteName ?? string.Empty);
        }).ToList();
    }

    /// <summary>
    /// The newest notifications first, whether read or not.
    /// </summary>
    public async Task<IReadOnlyList<FloorActivityItem>> GetActivityAsync()
    {
        // Up to 100 notifications, read and unread alike.
        var inbox = await _api.GetNotificationsAsync(unreadOnly: false, 100);
        // CreatedUtc is marked as UTC before conversion to local time; severity matching ignores
        // case, and any unlisted severity shows as info.
        return inbox.Notifications
            .OrderByDescending(notification => notification.CreatedUtc)
            .Select(notification => new FloorActivityItem(
                new DateTimeOffset(DateTime.SpecifyKind(notification.CreatedUtc, DateTimeKind.Utc)).ToLocalTime(),
                notification.Category,
                notification.Title,
                notification.Message,
                notification.Severity.ToLowerInvariant() switch
                {
                    "error" or "critical" => "danger",
                    "warning" => "warning",
                    "success" => "success",
                    _ => "info"
                }))
            .ToList();
    }
}
