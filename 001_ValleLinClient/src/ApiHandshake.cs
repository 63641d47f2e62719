/*
 * Checks that a server is ready, picks a base URL that passes that check, then logs in and builds
 * an authenticated session. WaitForReadyAsync polls "/api/auth/ready" under the given base URL. It
 * returns true only after RequiredReadySuccesses successful responses in a row, and any
 * non-success status or exception resets the streak. ResolveReadyBaseUrlAsync runs that probe
 * against each URL from ServerEndpointResolver in turn. LoginAndCreate logs in, applies the bearer
 * token, retries the current-user call, and packages the container, user, token, roles and
 * permissions into an ApiBootstrapResult.
 */
using ValleLin.Core.Interfaces.Repositories;
using ValleLin.Core.Interfaces.Services;
using ValleLin.Core.Models;
using System;
using System.Net.Http;
using System.Net.Http.Json;
using System.Net.Http.Headers;
using System.Text.Json;
using System.Threading.Tasks;

namespace ValleLin.Client
{
    public static class ApiHandshake
    {
        /// <summary>
        /// Number of back-to-back successful probes required. With maxAttempts below 3,
        /// WaitForReadyAsync can never return true.
        /// </summary>
        private const int RequiredReadySuccesses = 3;
        /// <summary>
        /// Retry budget for the current-user call after login. Five attempts with a 750 ms pause
        /// between them means at most four waits, about 3 seconds of delay.
        /// </summary>
        private const int BootstrapAttempts = 5;
        private const int BootstrapDelayMs = 750;

        public static bool WaitForReady(string apiBaseUrl, int maxAttempts, int retryDelayMs, int timeoutSeconds)
        {
            // Blocks the caller by running the async probe through SyncBridge.Run.
            return SyncBridge.Run(() => WaitForReadyAsync(apiBaseUrl, maxAttempts, retryDelayMs, timeoutSeconds));
        }

        public static async Task<bool> WaitForReadyAsync(string apiBaseUrl, int maxAttempts, int retryDelayMs, int timeoutSeconds)
        {
            // A null, empty or whitespace URL returns false without sending any request.
            if (string.IsNullOrWhiteSpace(apiBaseUrl))
            {
                return false;
            }

            var baseUrl = apiBaseUrl.TrimEnd('/');
            // timeoutSeconds limits each single probe request, not the whole polling loop.
            using var http = new HttpClient { Timeout = TimeSpan.FromSeconds(timeoutSeconds) };

            int consecutiveSuccesses = 0;

            // Example with maxAttempts 5: ok, fail, ok, ok, ok returns true on attempt 5. Ok, ok,
            // fail, ok, ok returns false because the streak never reaches 3.
            for (int attempt = 1; attempt <= maxAttempts; attempt++)
            {
                try
                {
                    using var resp = await http.GetAsync(baseUrl + "/api/auth/ready").ConfigureAwait(false);
                    if (resp.IsSuccessStatusCode)
                    {
                        consecutiveSuccesses++;
                        if (consecutiveSuccesses >= RequiredReadySuccesses)
                        {
                            return true;
                        }
                    }
                    else
                    {
                        consecutiveSuccesses = 0;
                    }
                }
                catch
                {
                    // Timeouts and connection errors are swallowed and counted as a failed probe.
                    consecutiveSuccesses = 0;
                }

                // No delay follows the final attempt, so a failing URL returns false right after
                // its last probe.
                if (attempt < maxAttempts)
                {
                    await Task.Delay(retryDelayMs).ConfigureAwait(false);
                }
            }

            return false;
        }

        public static async Task<string?> ResolveReadyBaseUrlAsync(string serverEntry, int maxAttempts, int retryDelayMs, int timeoutSeconds)
        {
            // Candidates are tried in the order returned, each with the full attempt budget, so
            // the worst-case wait grows with the number of candidates.
            var candidates = ServerEndpointResolver.GetCandidateUrls(serverEntry);
            foreach (var candidate in candidates)
            {
                if (await WaitForReadyAsync(candidate, maxAttempts, retryDelayMs, timeoutSeconds).ConfigureAwait(false))
                {
                    return candidate;
                }
            }

            return null;
        }

        public static ApiBootstrapResult LoginAndCreate(string apiBaseUrl, string username, string password)
        {
            // Relative paths such as "api/auth/login" are resolved against this BaseAddress with
            // standard Uri rules. Any path segment after the last slash of apiBaseUrl is replaced.
            var http = new HttpClient
            {
                BaseAddress = new Uri(apiBaseUrl),
                Timeout = TimeSpan.FromSeconds(30)
            };

            var auth = new AuthApiClient(http);
            // Bad credentials throw UnauthorizedAccessException from Login, and that happens
            // before the retry loop, so they are never retried.
            var login = auth.Login(username, password);

            AuthApiClient.ApplyToken(http, login.Token);

            AuthApiClient.CurrentUserResponse? me = null;
            Exception? lastBootstrapError = null;
            // Only the current-user call is retried, and the pause between tries blocks the
            // calling thread.
            for (int attempt = 1; attempt <= BootstrapAttempts; attempt++)
            {
                try
                {
                    me = auth.GetCurrentUser();
                    break;
                }
                catch (Exception ex) when (attempt < BootstrapAttempts)
                {
                    // Earlier attempts record the error and sleep. A failure on the last attempt
                    // falls to the next catch and ends the loop.
                    lastBootstrapError = ex;
                    Task.Delay(BootstrapDelayMs).GetAwaiter().GetResult();
                }
                catch (Exception ex)
                {
                    lastBootstrapError = ex;
                    break;
                }
            }

            // me stays null only when every attempt threw, and the last exception becomes the
            // inner exception.
            if (me is null)
            {
                throw new InvalidOperationException(
                    "API login succeeded but post-login bootstrap did not complete. " +
                    "The server may still be starting or the database may not be fully available.",
                    lastBootstrapError);
            }

            var container = ServiceContainer.CreateFromApi(apiBaseUrl, login.Token);

            // No PIN is known from the API, so PinCode is left empty. A blank role falls back to
            // "user".
            var user = new ValleLin.Core.Models.User
            {
                UserId = me.UserId,
                Username = me.Username,
                PinCode = string.Empty,
                IsActive = me.IsActive,
                Role = string.IsNullOrWhiteSpace(me.Role) ? "user" : me.Role
            };

            // Roles and Permissions can be null when the JSON sends explicit nulls, so they are
            // replaced with empty arrays.
            return new ApiBootstrapResult
            {
                ServiceContainer = container,
                SessionUser = user,
                AccessToken = login.Token,
                Roles = me.Roles ?? Array.Empty<string>(),
                Permissions = me.Permissions ?? Array.Empty<string>()
            };
        }
    }
}
