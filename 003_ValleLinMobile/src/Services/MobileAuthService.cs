/*
 * Signs users in, restores a stored session at startup and signs out. The bearer token is kept in
 * SecureStorage and only the resolved server URL in Preferences. SignInAsync resolves the typed
 * entry, logs in and fetches the current user, then persists URL, shortcut and token and fills the
 * shared MobileSession. RestoreSessionAsync replays the stored token against the saved URL, and
 * any failure there clears the token and signs out.
 */
using ValleLin.Client;

namespace ValleLin.Mobile.Services;

using System.Net.Http.Headers;

public sealed class MobileAuthService
{
    public const string DefaultAndroidEmulatorUrl = "http://10.0.2.2:5215";

    private const string ServerPreferenceKey = "storm.mobile.server_url";
    /// <summary>
    /// Kept in SecureStorage, unlike the server URL key, which sits in plain Preferences.
    /// </summary>
    private const string TokenStorageKey = "storm.mobile.jwt";
    private readonly MobileSession _session;
    private readonly MobileConnectionProfileStore _connections;

    public MobileAuthService(
        MobileSession session,
        MobileConnectionProfileStore connections)
    {
        _session = session;
        _connections = connections;

        // Earlier diagnostic builds stored these values insecurely. Remove them
        // on construction so upgraded apps do not retain plaintext credentials.
        Preferences.Default.Remove("storm_token");
        Preferences.Default.Remove("storm_username");
        Preferences.Default.Remove("storm_user_id");
    }

    /// <summary>
    /// Falls back from the resolved-URL key to the "storm_server_url" key, then to the device-type
    /// default, and hands that value to the connection store as the fallback for its startup entry.
    /// </summary>
    public string SavedServerUrl => _connections.GetStartupEntry(Preferences.Default.Get(
        ServerPreferenceKey,
        Preferences.Default.Get("storm_server_url", DefaultServerUrl)));

    private static string DefaultServerUrl =>
        DeviceInfo.Current.DeviceType == DeviceType.Virtual
                ? DefaultAndroidEmulatorUrl
                : "playground";

    public async Task SignInAsync(string serverUrl, string username, string password)
    {
        // A null result means no ready base URL was found within the given attempts; nothing has
        // been persisted at this point.
        string? resolvedBaseUrl = await ApiHandshake.ResolveReadyBaseUrlAsync(
            serverUrl,
            maxAttempts: 10,
            retryDelayMs: 1500,
            timeoutSeconds: 5);
        if (resolvedBaseUrl is null)
        {
            throw new ApiNotReadyException(
                "STORM could not resolve that organization or reach the supplied server URL. Check the entry and try again.");
        }

        using var http = CreateClient(resolvedBaseUrl);
        var auth = new AuthApiClient(http);
        // Only the username is trimmed; the password is sent exactly as typed.
        var result = await auth.LoginAsync(username.Trim(), password);
        if (string.IsNullOrWhiteSpace(result.Token))
            throw new InvalidOperationException("The server did not return a session token.");

        // The user fetch runs on this same client, so the token is applied to it first.
        AuthApiClient.ApplyToken(http, result.Token);
        var currentUser = await GetCurrentUserWithRetryAsync(auth);

        // State is persisted only after the user fetch succeeds, so a failed login or setup leaves
        // the previously stored URL and token unchanged.
        Preferences.Default.Set(ServerPreferenceKey, resolvedBaseUrl);
        _connections.RecordSuccessfulConnection(serverUrl, resolvedBaseUrl);
        await SecureStorage.Default.SetAsync(TokenStorageKey, result.Token);
        _session.SignIn(
            currentUser.UserId,
            currentUser.Username,
            resolvedBaseUrl,
            result.Token,
            currentUser.Roles,
            currentUser.Permissions);
    }

    public async Task RestoreSessionAsync()
    {
        string? token;
        // A read failure from SecureStorage removes the entry and returns without touching the
        // session.
        try
        {
            token = await SecureStorage.Default.GetAsync(TokenStorageKey);
        }
        catch (Exception)
        {
            SecureStorage.Default.Remove(TokenStorageKey);
            return;
        }
        if (string.IsNullOrWhiteSpace(token))
            return;

        // The URL sign-in resolved and saved; SavedServerUrl is the typed entry for the login field.
        var serverUrl = Preferences.Default.Get(ServerPreferenceKey, SavedServerUrl);
        try
        {
            // Restore skips the readiness handshake, so an unreachable server lands in the catch
            // below and clears the token. The session keeps the normalized URL the client uses.
            serverUrl = NormalizeServerUrl(serverUrl);
            using var http = CreateClient(serverUrl);
            http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
            var currentUser = await new AuthApiClient(http).GetCurrentUserAsync();
            _session.SignIn(
                currentUser.UserId,
                currentUser.Username,
                serverUrl,
                token,
                currentUser.Roles,
                currentUser.Permissions);
        }
        catch (Exception)
        {
            // Any failure here, such as an unreachable server, a rejected token or a bad URL,
            // drops the stored token so the next launch does not retry it.
            SecureStorage.Default.Remove(TokenStorageKey);
            _session.SignOut();
        }
    }

    public Task SignOutAsync()
    {
        SecureStorage.Default.Remove(TokenStorageKey);
        _session.SignOut();
        return Task.CompletedTask;
    }

    public static string NormalizeServerUrl(string value) =>
        ServerEndpointResolver.NormalizeDirectUrl(value);

    private static HttpClient CreateClient(string serverUrl) => new()
    {
        BaseAddress = new Uri(serverUrl + "/"),
        Timeout = TimeSpan.FromSeconds(30)
    };

    private static async Task<AuthApiClient.CurrentUserResponse> GetCurrentUserWithRetryAsync(
        AuthApiClient auth)
    {
        Exception? lastException = null;
        // Five tries with 400 ms between the first four add at most 1.6 s of delay, and the filter
        // lets the fifth failure propagate as thrown.
        for (int attempt = 0; attempt < 5; attempt++)
        {
            try
            {
                return await auth.GetCurrentUserAsync();
            }
            catch (Exception exception) when (attempt < 4)
            {
                // A warm server can issue the token before it has finished
                // initializing role/audit state and returns 503 for the first fetch.
                lastException = exception;
                await Task.Delay(TimeSpan.FromMilliseconds(400));
            }
        }

        throw new HttpRequestException(
            "The server signed in but did not finish session setup. Wait a moment, then try again.",
            lastException);
    }
}
