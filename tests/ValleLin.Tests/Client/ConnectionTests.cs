/*
 * Tests for connecting the client: expanding a server entry into candidate URLs, probing
 * readiness, keeping connection profiles, signing in, delegated authorization and building the
 * service container. Local fake HTTP servers answer by method and path and record each call, so
 * the tests can check paths, bodies and bearer tokens. LoginAndCreate ties the steps together: it
 * signs in, waits until the current-user call succeeds, then builds a container that uses the
 * token. The container sets the static ApiClientBase.Logger, and the last test reads that logger.
 */
using System.Net;
using ValleLin.Client;
using ValleLin.Tests.Mobile;

namespace ValleLin.Tests.Client;

/// <summary>
/// Finding the server, remembering connections, signing in and building the session's container.
/// Shares a collection with every test that reads ApiClientBase.Logger, which is static.
/// </summary>
[Collection("ApiClientLogger")]
public class ConnectionTests
{
    /// <summary>
    /// A bare name yields a tenant-host URL and then a direct https URL; an explicit scheme is
    /// kept, the host is lowercased, https is assumed when no scheme is given, a path is kept, and
    /// spaces and trailing slashes are removed.
    /// </summary>
    [Theory]
    [InlineData(" Acme/ ", "https://acme.tenant-host.example|https://acme")]
    [InlineData("http://127.0.0.1:5215/", "http://127.0.0.1:5215")]
    [InlineData("HOST.example:8080/api", "https://host.example:8080/api")]
    public void Resolver_lists_candidates_for_an_entry(string entry, string expected)
    {
        Assert.Equal(expected.Split('|'), ServerEndpointResolver.GetCandidateUrls(entry));
        // The direct URL is always the last candidate.
        Assert.Equal(expected.Split('|')[^1], ServerEndpointResolver.NormalizeDirectUrl(entry));
    }

    [Theory]
    [InlineData(" ")]
    [InlineData("http://host.example/?tenant=1")]
    public void Resolver_refuses_blank_or_query_entries(string entry) =>
        Assert.Throws<InvalidOperationException>(() => ServerEndpointResolver.GetCandidateUrls(entry));

    /// <summary>
    /// Rows: a failure resets the run, so the first row succeeds on probe 5, the second never
    /// reaches three in a row within 5 attempts, and the third stops after three probes with one
    /// attempt to spare.
    /// </summary>
    [Theory]
    [InlineData("200,500,200,200,200", 5, true, 5)]
    [InlineData("200,200,500,200,200", 5, false, 5)]
    [InlineData("200,200,200,200", 4, true, 3)]
    public async Task Readiness_needs_three_successes_in_a_row(string statuses, int attempts, bool ready, int probes)
    {
        // Once the queued statuses run out, the endpoint answers 500.
        var queue = new Queue<int>(statuses.Split(',').Select(int.Parse));
        using var server = new FakeApi().On("GET api/auth/ready", _ => (queue.Count > 0 ? queue.Dequeue() : 500, ""));

        // A trailing slash on the base URL is accepted, and every probe goes to api/auth/ready.
        Assert.Equal(ready, await ApiHandshake.WaitForReadyAsync(server.BaseUrl + "/", attempts, 0, 5));
        Assert.Equal(probes, server.Calls.Count);
        Assert.All(server.Calls, r => Assert.Equal("api/auth/ready", r.Path));
    }

    [Fact]
    public async Task Resolving_returns_the_ready_candidate_or_null()
    {
        using var server = new FakeApi().On("GET api/auth/ready", "");

        // The resolved URL is returned without the trailing slash it was given.
        Assert.Equal(server.BaseUrl, await ApiHandshake.ResolveReadyBaseUrlAsync(server.BaseUrl + "/", 3, 0, 5));
        // A free port with nothing listening yields null rather than an exception.
        Assert.Null(await ApiHandshake.ResolveReadyBaseUrlAsync($"http://127.0.0.1:{FakeApi.FreePort()}", 3, 0, 2));
        // An empty URL simply reports not ready, unlike GetCandidateUrls, which throws on blank
        // input.
        Assert.False(ApiHandshake.WaitForReady("", 3, 0, 1));
    }

    [Fact]
    public void Profiles_keep_one_entry_per_url_newest_first()
    {
        var first = ConnectionProfileCatalog.RecordSuccessfulConnection(null, "acme", "https://acme.tenant-host.example/", new DateTime(2024, 1, 1));
        // The URL is matched without regard to case or a trailing slash, so this replaces the
        // first profile, and the entry is stored trimmed.
        var second = ConnectionProfileCatalog.RecordSuccessfulConnection(first.StoredJson, " ACME2 ", "https://ACME.tenant-host.example", new DateTime(2024, 2, 1));
        var other = ConnectionProfileCatalog.RecordSuccessfulConnection(second.StoredJson, "lab", "http://127.0.0.1:5215", new DateTime(2023, 6, 1));

        Assert.Equal("ACME2", second.StartupEntry);
        // Profiles are ordered newest first, and two built-in entries always follow the stored
        // ones.
        Assert.Equal(["ACME2", "lab", "http://localhost:5215", "playground"],
            ConnectionProfileCatalog.GetProfiles(other.StoredJson).Select(p => p.Entry));
        // Unreadable stored JSON leaves only the built-in entries.
        Assert.Equal(["http://localhost:5215", "playground"], ConnectionProfileCatalog.GetProfiles("{broken").Select(p => p.Entry));
        // Only http and https URLs can be recorded.
        Assert.Throws<InvalidOperationException>(() =>
            ConnectionProfileCatalog.RecordSuccessfulConnection(null, "x", "ftp://x", DateTime.UtcNow));
    }

    /// <summary>
    /// Rows: the last entry is trimmed and loses its slash, a stored profile beats the platform
    /// default, the platform value is used when nothing is stored, and with all three missing or
    /// unusable the localhost entry is returned.
    /// </summary>
    [Theory]
    [InlineData(" last/ ", null, null, "last")]
    [InlineData(null, "stored", "http://10.0.2.2:5215", "ACME2")]
    [InlineData(null, null, "http://10.0.2.2:5215", "http://10.0.2.2:5215")]
    [InlineData(" ", "{broken", null, "http://localhost:5215")]
    public void Startup_entry_prefers_last_then_stored_then_platform(string? last, string? stored, string? platform, string expected)
    {
        // The "stored" marker is replaced by real profile JSON, while other values pass through as
        // raw stored text.
        var json = stored == "stored"
            ? ConnectionProfileCatalog.RecordSuccessfulConnection(null, "ACME2", "https://acme.example", DateTime.UtcNow).StoredJson
            : stored;
        Assert.Equal(expected, ConnectionProfileCatalog.GetStartupEntry(last, json, platform));
    }

    [Fact]
    public async Task Auth_client_signs_in_reads_the_session_and_system_info()
    {
        // Login succeeds only when the body carries password "pw"; any other login gets 401.
        var server = new FakeServer((method, path, body) => path switch
        {
            "api/auth/login" when body.Contains("\"password\":\"pw\"") =>
                (HttpStatusCode.OK, """{"userId":4,"token":"tok","username":"ann","roles":["clerk"],"permissions":["inventory.view"]}"""),
            "api/auth/login" => (HttpStatusCode.Unauthorized, ""),
            "api/auth/me" => (HttpStatusCode.OK, """{"userId":4,"username":"ann","isActive":true,"role":"clerk"}"""),
            "api/auth/system-info" => (HttpStatusCode.OK, """{"databaseVersion":"16.2","databaseVersionNumber":160002}"""),
            _ => (HttpStatusCode.NotFound, "")
        });
        var http = server.Client();
        var auth = new AuthApiClient(http);

        var login = await auth.LoginAsync("ann", "pw");
        // The server sends role "clerk" in its roles list, yet the login result's Role is "user".
        Assert.Equal(("tok", 4, "user", "inventory.view"), (login.Token, login.UserId, login.Role, login.Permissions.Single()));
        Assert.Contains("\"username\":\"ann\"", server.Requests[0].Body);
        // A 401 on login surfaces as UnauthorizedAccessException.
        await Assert.ThrowsAsync<UnauthorizedAccessException>(() => auth.LoginAsync("ann", "bad"));

        // ApplyToken sets the Bearer header on the shared HttpClient, which the later calls reuse.
        AuthApiClient.ApplyToken(http, login.Token);
        Assert.Equal("Bearer tok", http.DefaultRequestHeaders.Authorization!.ToString());
        Assert.Equal(("ann", true), (auth.GetCurrentUser().Username, auth.GetCurrentUser().IsActive));
        var info = auth.GetSystemInfo();
        // The engine name is absent from the response body, so the client fills it in.
        Assert.Equal(("PostgreSQL", "16.2", 160002), (info.DatabaseEngine, info.DatabaseVersion, info.DatabaseVersionNumber));
    }

    /// <summary>
    /// 503 from the current-user call maps to InvalidOperationException and 401 to
    /// UnauthorizedAccessException.
    /// </summary>
    [Theory]
    [InlineData(HttpStatusCode.ServiceUnavailable, typeof(InvalidOperationException))]
    [InlineData(HttpStatusCode.Unauthorized, typeof(UnauthorizedAccessException))]
    public void Current_user_call_maps_unready_and_signed_out(HttpStatusCode status, Type expected) =>
        Assert.Throws(expected, () => new AuthApiClient(FakeServer.Always(status, "").Client()).GetCurrentUser());

    [Fact]
    public void Login_and_create_returns_a_wired_session()
    {
        var meCalls = 0;
        using var server = new FakeApi()
            .On("POST api/auth/login", """{"userId":9,"token":"jwt-9","username":"sam"}""")
            // The server may accept a login before it can answer the current-user call.
            .On("GET api/auth/me", _ => ++meCalls < 2
                ? (503, "")
                : (200, """{"userId":9,"username":"sam","isActive":true,"role":" ","roles":["supervisor"],"permissions":["production.runs.execute"]}"""))
            .On("GET api/vendors", """[{"vendorId":3}]""");

        // The first current-user call returns 503, so this passes only if LoginAndCreate retries
        // it.
        var result = ApiHandshake.LoginAndCreate(server.BaseUrl, "sam", "pw");

        // The session role is blank on the server, and the session user gets "user".
        Assert.Equal(("jwt-9", 9, "sam", "user"), (result.AccessToken, result.SessionUser.UserId, result.SessionUser.Username, result.SessionUser.Role));
        Assert.Equal(["supervisor"], result.Roles);
        Assert.Equal(["production.runs.execute"], result.Permissions);
        Assert.Equal(server.BaseUrl, result.ServiceContainer.ApiBaseUrl);
        Assert.Single(result.ServiceContainer.Vendors!.GetAll());
        // The vendor read goes through the container with the login token as its Bearer header.
        Assert.Equal("jwt-9", server.Calls.Last().Bearer);
    }

    [Fact]
    public void Login_and_create_gives_up_when_the_session_never_loads()
    {
        using var server = new FakeApi().On("POST api/auth/login", """{"userId":1,"token":"t"}""").On("GET api/auth/me", "", 401);

        // A current-user call that keeps returning 401 ends the attempt with an
        // InvalidOperationException wrapping the UnauthorizedAccessException.
        var error = Assert.Throws<InvalidOperationException>(() => ApiHandshake.LoginAndCreate(server.BaseUrl, "a", "b"));
        Assert.IsType<UnauthorizedAccessException>(error.InnerException);
    }

    [Fact]
    public async Task Delegated_authorization_returns_a_one_time_token_or_the_refusal()
    {
        // Only PIN 1234 is granted; any other PIN gets 403 with a problem body whose detail is the
        // refusal text.
        var server = new FakeServer((_, _, body) => body.Contains("\"pin\":\"1234\"")
            ? (HttpStatusCode.OK, """{"delegationId":"6f1c1c1e-0000-4000-8000-000000000001","token":"one-time","actorUsername":"boss","permission":"inventory.cold-chain.override"}""")
            : (HttpStatusCode.Forbidden, """{"title":"Forbidden","detail":"PIN does not match."}"""));
        var auth = new AuthApiClient(server.Client());

        var granted = await auth.RequestDelegatedAuthorizationAsync("boss", "1234", "inventory.cold-chain.override", "POST", "/api/inventory-workflows/manual-transfers");
        Assert.Equal(("one-time", "boss"), (granted.Token, granted.ActorUsername));
        Assert.Equal(("POST", "api/auth/delegated-authorizations"), (server.Requests[0].Method, server.Requests[0].Path));
        Assert.Contains("\"requestPath\":\"/api/inventory-workflows/manual-transfers\"", server.Requests[0].Body);

        var refused = Assert.Throws<UnauthorizedAccessException>(() =>
            auth.RequestDelegatedAuthorization("boss", "0000", "inventory.cold-chain.override", "POST", "/x"));
        // The refusal message is taken from the problem body's detail.
        Assert.Equal("PIN does not match.", refused.Message);
    }

    [Fact]
    public void Container_fills_every_slot_and_routes_client_log_lines_by_level()
    {
        var deadUrl = $"http://127.0.0.1:{FakeApi.FreePort()}";
        // Creation succeeds against a port with no listener, so building the container does not
        // need a reachable server.
        var container = ServiceContainer.CreateFromApi(deadUrl, "jwt");

        // Reflection checks that every reference-type property on the container has been set.
        var empty = typeof(ServiceContainer).GetProperties()
            .Where(p => !p.PropertyType.IsValueType && p.GetValue(container) is null)
            .Select(p => p.Name);
        Assert.Empty(empty);
        // Both workflow slots hold the same instance.
        Assert.Same(container.InventoryWorkflows, container.ProductionWorkflows);

        container.SystemLog!.Clear();
        // The container routes the static logger into its system log: Debug, Info and Warn keep
        // their levels, while "Warning" and "Confirm" are recorded as Error.
        foreach (var level in new[] { "Debug", "Info", "Warn", "Warning", "Confirm" })
            ApiClientBase.Logger!(level, level + " line");
        // A lenient read against a dead server logs its failure and returns nothing.
        Assert.Empty(container.Items!.GetAll());

        // The sixth entry is the failed item read, logged as Error.
        Assert.Equal(
            [SystemLogLevel.Debug, SystemLogLevel.Info, SystemLogLevel.Warn, SystemLogLevel.Error, SystemLogLevel.Error, SystemLogLevel.Error],
            container.SystemLog.GetSnapshot().Select(e => e.Level));
        Assert.All(container.SystemLog.GetSnapshot(), e => Assert.Equal("ApiClient", e.Source));
        Assert.Contains("GET api/items/all failed: ", container.SystemLog.GetSnapshot()[^1].Message);
    }
}
