/*
 * Wraps inventory workflow calls in a fresh session-authenticated HttpClient per call, disposed
 * when the call ends. When a delegated token is given, it replaces the session bearer for that one
 * transfer. AuthorizeColdChainTransferAsync asks the server for such authorization with a username
 * and PIN.
 */
using ValleLin.Client;
using ValleLin.Client.Workflows;
using ValleLin.Core.Models;
using System.Net.Http.Headers;

namespace ValleLin.Mobile.Services;

/// <summary>
/// Authenticated adapter for mobile inventory workflows.
/// </summary>
public sealed class MobileInventoryWorkflowClient
{
    private readonly MobileAuthenticatedHttpClientFactory _httpClientFactory;

    public MobileInventoryWorkflowClient(
        MobileAuthenticatedHttpClientFactory httpClientFactory)
    {
        _httpClientFactory = httpClientFactory;
    }

    /// <summary>
    /// Submits the register transfer to the inventory-owned authenticated endpoint.
    /// </summary>
    public async Task<ManualInventoryTransferResult> TransferAsync(
        ManualInventoryTransferCommand command,
        string? delegatedAuthorizationToken = null,
        CancellationToken cancellationToken = default)
    {
        using var http = _httpClientFactory.CreateClient();
        // The override applies only to this disposable client; the session token and other clients
        // are unchanged.
        if (!string.IsNullOrWhiteSpace(delegatedAuthorizationToken))
        {
            http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue(
                "Bearer",
                delegatedAuthorizationToken);
        }

        return await new InventoryWorkflowApiClient(http)
            .TransferManualInventoryAsync(command, cancellationToken)
            .ConfigureAwait(false);
    }

    public async Task<AuthApiClient.DelegatedAuthorizationResponse> AuthorizeColdChainTransferAsync(
        string username,
        string pin,
        CancellationToken cancellationToken = default)
    {
        using var http = _httpClientFactory.CreateClient();
        // The request names the cold-chain override scope and the POST to the manual-transfer path
        // as the action being authorized; the cancellation token only ends the wait through
        // WaitAsync, since the request call takes none.
        return await new AuthApiClient(http)
            .RequestDelegatedAuthorizationAsync(
                username,
                pin,
                "inventory.cold-chain.override",
                HttpMethod.Post.Method,
                "/api/inventory-workflows/manual-transfers")
            .WaitAsync(cancellationToken)
            .ConfigureAwait(false);
    }
}
