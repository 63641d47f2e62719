/*
 * Calls the server's authentication endpoints on a caller-supplied HttpClient: login, current
 * user, system info and one-time delegated authorization. Each async call also has a blocking
 * wrapper built on SyncBridge.Run. ApplyToken puts the login token on the client's default
 * headers, so later calls through that client send the bearer header. Status codes are mapped to
 * distinct exception types, and ReadError pulls a readable message out of a rejected
 * delegated-authorization body. The nested classes are the JSON request and response shapes.
 */
using System.Net.Http.Json;
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text.Json;
using System.Threading.Tasks;

namespace ValleLin.Client
{
    public class AuthApiClient
    {
        /// <summary>
        /// Relative request paths depend on this client having a BaseAddress set.
        /// </summary>
        private readonly HttpClient _http;
        public AuthApiClient(HttpClient http) => _http = http;

        public LoginResponse Login(string username, string password) =>
            SyncBridge.Run(() => LoginAsync(username, password));

        public async Task<LoginResponse> LoginAsync(string username, string password)
        {
            var req = new LoginRequest { Username = username, Password = password };
            using var resp = await _http.PostAsJsonAsync("api/auth/login", req).ConfigureAwait(false);
            // 401 is checked before EnsureSuccessStatusCode, so wrong credentials raise
            // UnauthorizedAccessException with a clear message instead of HttpRequestException.
            if (resp.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                throw new UnauthorizedAccessException("Invalid username or password.");

            resp.EnsureSuccessStatusCode();
            var content = await resp.Content.ReadFromJsonAsync<LoginResponse>().ConfigureAwait(false);
            // A body of JSON null deserializes to null and is turned into an exception, so callers
            // never receive a null response.
            return content ?? throw new InvalidOperationException("Login returned empty response.");
        }

        public CurrentUserResponse GetCurrentUser() =>
            SyncBridge.Run(GetCurrentUserAsync);

        public async Task<CurrentUserResponse> GetCurrentUserAsync()
        {
            using var resp = await _http.GetAsync("api/auth/me").ConfigureAwait(false);
            if (resp.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                throw new UnauthorizedAccessException("Authenticated session bootstrap failed.");

            // 503 becomes InvalidOperationException. ApiHandshake.LoginAndCreate catches any
            // exception in its retry loop, so a not-yet-ready server is retried there.
            if (resp.StatusCode == System.Net.HttpStatusCode.ServiceUnavailable)
                throw new InvalidOperationException("API is not fully ready yet.");

            resp.EnsureSuccessStatusCode();
            var content = await resp.Content.ReadFromJsonAsync<CurrentUserResponse>().ConfigureAwait(false);
            return content ?? throw new InvalidOperationException("Current-user bootstrap returned empty response.");
        }

        public SystemInfoResponse GetSystemInfo() =>
            SyncBridge.Run(GetSystemInfoAsync);

        public async Task<SystemInfoResponse> GetSystemInfoAsync()
        {
            using var response = await _http.GetAsync("api/auth/system-info").ConfigureAwait(false);

            // Any non-success status, including 401, surfaces here as HttpRequestException.
            response.EnsureSuccessStatusCode();

            var content = await response.Content.ReadFromJsonAsync<SystemInfoResponse>().ConfigureAwait(false);
            return content ?? throw new InvalidOperationException("System information returned an empty response.");
        }

        public DelegatedAuthorizationResponse RequestDelegatedAuthorization(string username, string pin, string permission, string httpMethod, string requestPath) =>
            SyncBridge.Run(() => RequestDelegatedAuthorizationAsync(username, pin, permission, httpMethod, requestPath));

        public async Task<DelegatedAuthorizationResponse> RequestDelegatedAuthorizationAsync(string username, string pin, string permission, string httpMethod, string requestPath)
        {
            var request = new DelegatedAuthorizationRequest
            {
                Username = username,
                Pin = pin,
                Permission = permission,
                HttpMethod = httpMethod,
                RequestPath = requestPath
            };

            using var response = await _http.PostAsJsonAsync("api/auth/delegated-authorizations", request).ConfigureAwait(false);
            if (!response.IsSuccessStatusCode)
            {
                // The error body is read before the status is mapped, so every thrown exception
                // carries the server's own message when one is present.
                var body = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                var message = ReadError(body, "The one-time authorization request was rejected.");

                // 401 and 403 throw UnauthorizedAccessException, and any other 4xx throws
                // InvalidOperationException. 5xx and any remaining non-success codes throw
                // HttpRequestException. For example, 422 gives InvalidOperationException and 502
                // gives HttpRequestException.
                if (response.StatusCode is HttpStatusCode.Unauthorized or HttpStatusCode.Forbidden)
                    throw new UnauthorizedAccessException(message);

                if ((int)response.StatusCode >= 400 && (int)response.StatusCode < 500)
                    throw new InvalidOperationException(message);

                throw new HttpRequestException(message);
            }

            var content = await response.Content.ReadFromJsonAsync<DelegatedAuthorizationResponse>().ConfigureAwait(false);
            return content ?? throw new InvalidOperationException("One-time authorization returned an empty response.");
        }

        /// <summary>
        /// Checks "detail", "error", "message" and "title" in that order and returns the first
        /// non-blank string, so {"error":"","message":"PIN expired"} yields "PIN expired". Non-JSON
        /// text is returned trimmed. A non-object root also lands in the catch, because
        /// TryGetProperty throws on it, so the raw body is returned. A blank body, or JSON without
        /// any of those fields, gives the fallback.
        /// </summary>
        internal static string ReadError(string body, string fallback)
        {
            try
            {
                using var document = JsonDocument.Parse(body);
                foreach (var name in new[] { "detail", "error", "message", "title" })
                {
                    if (document.RootElement.TryGetProperty(name, out var prop)
                        && prop.ValueKind == JsonValueKind.String
                        && !string.IsNullOrWhiteSpace(prop.GetString()))
                        return prop.GetString()!;
                }
            }
            catch
            {
                if (!string.IsNullOrWhiteSpace(body))
                    return body.Trim();
            }

            return fallback;
        }

        // Add the bearer token to a new HttpClient:
        public static void ApplyToken(HttpClient http, string token) =>
            http.DefaultRequestHeaders.Authorization =
                new AuthenticationHeaderValue("Bearer", token);

        public class LoginRequest
        {
            public string Username { get; set; } = "";
            public string Password { get; set; } = "";
        }
        /// <summary>
        /// The default values apply only when a field is missing from the JSON. An explicit null
        /// still deserializes to null, which is why ApiHandshake guards the arrays with ??.
        /// </summary>
        public class LoginResponse
        {
            public int UserId { get; set; }
            public string Token { get; set; } = "";
            public string Username { get; set; } = "";
            public string Role { get; set; } = "user";
            public string[] Roles { get; set; } = Array.Empty<string>();
            public string[] PermanentRoles { get; set; } = Array.Empty<string>();
            public string[] TemporaryRoles { get; set; } = Array.Empty<string>();
            public string[] Permissions { get; set; } = Array.Empty<string>();
            public DateTime ExpiresUtc { get; set; }
        }
        public class CurrentUserResponse
        {
            public int UserId { get; set; }
            public string Username { get; set; } = "";
            public bool IsActive { get; set; }
            public string Role { get; set; } = "user";
            public string[] Roles { get; set; } = Array.Empty<string>();
            public string[] PermanentRoles { get; set; } = Array.Empty<string>();
            public string[] TemporaryRoles { get; set; } = Array.Empty<string>();
            public string[] Permissions { get; set; } = Array.Empty<string>();
        }
        public class SystemInfoResponse
        {
            /// <summary>
            /// "PostgreSQL" is used only when the server omits the field.
            /// </summary>
            public string DatabaseEngine { get; set; } = "PostgreSQL";
            public string DatabaseVersion { get; set; } = "";
            public int DatabaseVersionNumber { get; set; }
        }
        /// <summary>
        /// Asks another user, identified by username and PIN, to approve one permission for a
        /// specific HTTP method and request path.
        /// </summary>
        public class DelegatedAuthorizationRequest
        {
            public string Username { get; set; } = "";
            public string Pin { get; set; } = "";
            public string Permission { get; set; } = "";
            public string HttpMethod { get; set; } = "";
            public string RequestPath { get; set; } = "";
        }
        /// <summary>
        /// Returns a token together with both identities: the approving actor and the requesting
        /// user.
        /// </summary>
        public class DelegatedAuthorizationResponse
        {
            public Guid DelegationId { get; set; }
            public string Token { get; set; } = "";
            public int ActorUserId { get; set; }
            public string ActorUsername { get; set; } = "";
            public int RequesterUserId { get; set; }
            public string RequesterUsername { get; set; } = "";
            public string Permission { get; set; } = "";
            public DateTime ExpiresUtc { get; set; }
        }
    }
}
