using ValleLin.Client;
using ValleLin.Core.Models;

namespace ValleLin.Mobile.Services;

/// <summary>
/// Authenticated reads and account actions for the mobile screens, each over the Client's own API
/// class and a short-lived client from the current session. A missing session or a 401 surfaces as
/// UnauthorizedAccessException and a 403 as MobileAccessDeniedException with the server's text;
/// the Client's lenient list reads (items, lots, locations, bins, lines) answer a failure with an
/// empty list instead.
/// </summary>
public sealed class MobileApiService
{
    private readonly MobileAuthenticatedHttpClientFactory _httpClientFactory;

    public MobileApiService(MobileAuthenticatedHttpClientFactory httpClientFactory)
    {
        _httpClientFactory = httpClientFactory;
    }

    public Task<string> GetAppSettingAsync(string key) =>
        CallAsync(http => new UiSettingsApiClient(http).GetSetting(key));

    public Task<UserNotificationInbox> GetNotificationsAsync(bool unreadOnly, int limit) =>
        CallAsync(http => new UserNotificationApiClient(http).GetInbox(unreadOnly, limit));

    public Task<UserProfile> GetCurrentProfileAsync() =>
        CallAsync(http => new UserProfileApiClient(http).GetCurrent());

    public Task<UserProfile> UpdateCurrentProfileAsync(UserProfileUpdateCommand command) =>
        CallAsync(http => new UserProfileApiClient(http).UpdateCurrent(command));

    public Task ChangeCurrentPasswordAsync(UserPasswordChangeCommand command) =>
        CallAsync(http => new UserProfileApiClient(http).ChangeCurrentPassword(command));

    public Task ChangeCurrentPinAsync(UserPinChangeCommand command) =>
        CallAsync(http => new UserProfileApiClient(http).ChangeCurrentPin(command));

    public Task<UserProfile> UpdateProfilePictureAsync(UserProfilePictureUpdateCommand command) =>
        CallAsync(http => new UserProfileApiClient(http).UpdateProfilePicture(command));

    public Task<UserProfile> RemoveProfilePictureAsync(UserProfilePictureRemoveCommand command) =>
        CallAsync(http => new UserProfileApiClient(http).RemoveProfilePicture(command));

    public Task<List<Location>> GetActiveLocationsAsync() =>
        CallAsync(http => new LocationApiClient(http).GetAllActive());

    public Task<List<LocationBin>> GetLocationBinsAsync(int locationId) =>
        CallAsync(http => new LocationBinApiClient(http).GetByLocationId(locationId));

    public Task<ProductionStagingWorkbench> GetProductionWorkbenchAsync(ProductionStagingQueueRequest request) =>
        CallAsync(http => new ProductionStagingApiClient(http).GetWorkbench(request));

    public Task<List<ProductionLine>> GetActiveProductionLinesAsync() =>
        CallAsync(http => new ProductionLineApiClient(http).GetAllActive());

    public Task<ProductionLineInventorySnapshot> GetProductionLineInventoryAsync(int productionOrderId) =>
        CallAsync(http => new ProductionStagingApiClient(http).GetLineInventory(productionOrderId));

    public Task<ProductionCompletionPreview> GetProductionCompletionPreviewAsync(int productionOrderId) =>
        CallAsync(http => new ProductionStagingApiClient(http).GetCompletionPreview(productionOrderId));

    public Task<List<Item>> GetActiveItemsAsync() =>
        CallAsync(http => new ItemApiClient(http).GetAllActive());

    /// <summary>
    /// On-hand totals keyed by item id, for every item in one call.
    /// </summary>
    public Task<Dictionary<int, decimal>> GetInventorySummaryAsync() =>
        CallAsync(http => new ItemApiClient(http).GetInventorySummary());

    public Task<List<InventorySearchRow>> SearchInventoryLotsAsync(string query) =>
        CallAsync(http => new InventoryApiClient(http).SearchInventoryLots(query));

    private Task CallAsync(Action<HttpClient> call) => CallAsync(http =>
    {
        call(http);
        return true;
    });

    /// <summary>
    /// The Client's API classes block on their requests, so the call runs on the thread pool to keep
    /// the UI thread free; the client is disposed once it returns.
    /// </summary>
    private async Task<T> CallAsync<T>(Func<HttpClient, T> call)
    {
        using var http = _httpClientFactory.CreateClient();
        try
        {
            return await Task.Run(() => call(http)).ConfigureAwait(false);
        }
        catch (ApiPermissionDeniedException ex)
        {
            throw new MobileAccessDeniedException(ex.Message);
        }
    }
}
