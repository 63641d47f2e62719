using System.Net;
using System.Net.Http.Json;
using System.Text.Json;

namespace ValleLin.Client;

/// <summary>
/// Shared HTTP plumbing of the API clients. Routes are relative to the HttpClient's base address
/// and bodies are JSON with web defaults, as AuthApiClient sends them. Lenient reads (Get, GetList)
/// log a failure and return default or an empty list; strict reads and every write throw:
/// 403 ApiPermissionDeniedException, 401 UnauthorizedAccessException, other 4xx
/// InvalidOperationException, 5xx HttpRequestException, each with the server's detail.
/// </summary>
public abstract class ApiClientBase
{
    protected readonly HttpClient _http;

    protected ApiClientBase(HttpClient http) => _http = http;

    /// <summary>
    /// Receives (level, message) for every failed request; ServiceContainer routes it into its
    /// SystemLogService.
    /// </summary>
    public static Action<string, string>? Logger { get; set; }

    protected T? Get<T>(string relativeUrl)
    {
        try { return GetStrict<T>(relativeUrl); }
        catch { return default; }
    }

    protected T GetStrict<T>(string relativeUrl) =>
        RunSync(() => SendAsync<T>(HttpMethod.Get, relativeUrl, null, CancellationToken.None))!;

    protected List<T> GetList<T>(string relativeUrl) => Get<List<T>>(relativeUrl) ?? [];

    protected List<T> GetListStrict<T>(string relativeUrl) => GetStrict<List<T>>(relativeUrl) ?? [];

    protected void Post<T>(string relativeUrl, T body) =>
        RunSync(() => SendAsync<object>(HttpMethod.Post, relativeUrl, Json(body), CancellationToken.None));

    protected TResp? PostReturn<TReq, TResp>(string relativeUrl, TReq body) =>
        RunSync(() => SendAsync<TResp>(HttpMethod.Post, relativeUrl, Json(body), CancellationToken.None));

    protected async Task<TResp> PostReturnAsync<TReq, TResp>(string relativeUrl, TReq body, CancellationToken cancellationToken) =>
        (await SendAsync<TResp>(HttpMethod.Post, relativeUrl, Json(body), cancellationToken).ConfigureAwait(false))!;

    protected void Put(string relativeUrl) =>
        RunSync(() => SendAsync<object>(HttpMethod.Put, relativeUrl, null, CancellationToken.None));

    protected void Put<T>(string relativeUrl, T body) =>
        RunSync(() => SendAsync<object>(HttpMethod.Put, relativeUrl, Json(body), CancellationToken.None));

    protected void Delete(string relativeUrl) =>
        RunSync(() => SendAsync<object>(HttpMethod.Delete, relativeUrl, null, CancellationToken.None));

    protected T RunSync<T>(Func<Task<T>> work) => SyncBridge.Run(work);

    /// <summary>
    /// The server's error text, read by the same rule as AuthApiClient's errors.
    /// </summary>
    protected static string ExtractErrorDetail(string responseBody) =>
        AuthApiClient.ReadError(responseBody, "The server rejected the request.");

    private static JsonContent? Json<T>(T body) => body is null ? null : JsonContent.Create(body);

    private async Task<T?> SendAsync<T>(HttpMethod method, string relativeUrl, HttpContent? content, CancellationToken cancellationToken)
    {
        try
        {
            using var request = new HttpRequestMessage(method, relativeUrl) { Content = content };
            using var response = await _http.SendAsync(request, cancellationToken).ConfigureAwait(false);
            var body = await response.Content.ReadAsStringAsync(cancellationToken).ConfigureAwait(false);
            if (!response.IsSuccessStatusCode)
                throw ToException(response.StatusCode, body);

            // An empty body (204 or no content) reads as default.
            return string.IsNullOrWhiteSpace(body) ? default : JsonSerializer.Deserialize<T>(body, JsonSerializerOptions.Web);
        }
        catch (Exception ex)
        {
            Logger?.Invoke("Error", $"{method} {relativeUrl} failed: {ex.Message}");
            throw;
        }
    }

    private static Exception ToException(HttpStatusCode status, string body)
    {
        var code = (int)status;
        var detail = AuthApiClient.ReadError(body, $"The server answered {code} ({status}).");
        if (status == HttpStatusCode.Forbidden)
            return new ApiPermissionDeniedException(detail, ReadRequiredPermissions(body));
        if (status == HttpStatusCode.Unauthorized)
            return new UnauthorizedAccessException(detail);
        if (code >= 400 && code < 500)
            return new InvalidOperationException(detail);
        return new HttpRequestException(detail, null, status);
    }

    /// <summary>
    /// The permission codes a 403 body names in its "requiredPermissions" array.
    /// </summary>
    private static string[] ReadRequiredPermissions(string body)
    {
        try
        {
            return JsonSerializer.Deserialize<PermissionDenial>(body, JsonSerializerOptions.Web)?.RequiredPermissions?
                .Where(code => !string.IsNullOrWhiteSpace(code)).ToArray() ?? [];
        }
        catch
        {
            return [];
        }
    }

    private sealed class PermissionDenial
    {
        public string[]? RequiredPermissions { get; set; }
    }
}
