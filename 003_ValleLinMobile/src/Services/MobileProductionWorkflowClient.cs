using ValleLin.Client;
using ValleLin.Client.Workflows;

namespace ValleLin.Mobile.Services;

/// <summary>
/// Creates a disposable short-lived client context from the authenticated mobile
/// session. It does not retain credentials or endpoint metadata in preferences.
/// </summary>
public sealed class MobileProductionWorkflowClient
{
    private readonly MobileAuthenticatedHttpClientFactory _httpClientFactory;

    public MobileProductionWorkflowClient(
        MobileAuthenticatedHttpClientFactory httpClientFactory)
    {
        _httpClientFactory = httpClientFactory;
    }

    /// <summary>
    /// The client is disposed once the operation completes, so the operation must not keep the API
    /// instance for later use.
    /// </summary>
    public async Task<TResult> ExecuteAsync<TResult>(
        Func<IProductionWorkflowApiClient, CancellationToken, Task<TResult>> operation,
        CancellationToken cancellationToken = default)
    {
        using var http = _httpClientFactory.CreateClient();
        IProductionWorkflowApiClient api = new InventoryWorkflowApiClient(http);
        return await operation(api, cancellationToken).ConfigureAwait(false);
    }
}
