/*
 * Exercises the mobile sign-in flow, session restore from stored credentials, sign-out, per-window
 * page creation, shell navigation under system back, permission-locked menus, and the back-handler
 * stack. Each test scripts the fake `Api` with canned answers through `On` and `Fail`, renders a
 * component with bUnit and drives it through `Pick`, `Send` and `Click`. It then checks the
 * recorded calls, `Preferences`, `SecureStorage` and the shared `Session`. `Launch` and `Get` from
 * the base class give a signed-in shell and resolved services.
 */
using Bunit;
using Microsoft.Maui.Storage;
using ValleLin.Mobile.Components;
using ValleLin.Mobile.Services;
using Window = Microsoft.Maui.Controls.Window;

namespace ValleLin.Tests.Mobile;

public sealed class SessionAndShellTests : MobileTest
{
    /// <summary>
    /// The me endpoint answers 200 only when the bearer equals the token the login returned; any
    /// other bearer gets 401. A reached shell therefore proves the client forwarded the login
    /// token.
    /// </summary>
    private void ServeLogin() => Api.On("GET api/auth/ready", "")
        .On("POST api/auth/login", new { userId = 3, token = "tok-3", username = "supervisor" })
        .On("GET api/auth/me", call => call.Bearer == "tok-3"
            ? (200, new { userId = 3, username = "supervisor", roles = new[] { "lead" }, permissions = new[] { "inventory.view" } })
            : (401, null));

    /// <summary>
    /// Waits for the URL field instead of finding it at once, so the form is in place before
    /// typing. The rendered component is returned so callers can wait on the outcome.
    /// </summary>
    private IRenderedComponent<Main> SubmitLogin(string password)
    {
        var cut = Render<Main>();
        cut.WaitForElement("#api-url").Pick(Api.BaseUrl);
        cut.Find("#username").Pick("supervisor");
        cut.Find("#password").Pick(password);
        cut.Find("form").Send();
        return cut;
    }

    [Fact]
    public async Task Sign_in_resolves_the_server_fills_the_session_and_stores_the_token()
    {
        ServeLogin();
        var cut = SubmitLogin("supervisor123");

        // The 20-second allowance covers the ready, login and me round trips before the shell
        // appears.
        cut.WaitForElement(".app-shell", TimeSpan.FromSeconds(20));
        // Only a floor of three ready probes is required, so the exact probe count is not pinned.
        Assert.True(Api.To("GET api/auth/ready").Count >= 3);
        Assert.Equal("supervisor123", Api.To("POST api/auth/login").Single().Json.GetProperty("password").GetString());
        Assert.Equal(Api.BaseUrl, Preferences.Default.Get("storm.mobile.server_url", ""));
        Assert.Equal("tok-3", await SecureStorage.Default.GetAsync("storm.mobile.jwt"));
        // The user id and name come from login, but the permission check is answered by the roles
        // and permissions from the me response.
        Assert.Equal((3, "supervisor", Api.BaseUrl, true), (Session.UserId, Session.Username, Session.ServerUrl, Session.HasPermission("inventory.view")));
    }

    /// <summary>
    /// Only 401 gets the friendly text; every other status shows the `HttpClient` exception message
    /// after a fixed prefix. Status 0 expects the timeout message.
    /// </summary>
    [Theory]
    [InlineData(401, "Invalid username or password.")]
    [InlineData(403, "Connected but login failed: Response status code does not indicate success: 403 (Forbidden).")]
    [InlineData(500, "Connected but login failed: Response status code does not indicate success: 500 (Internal Server Error).")]
    [InlineData(0, "Connected but login failed: The request was canceled due to the configured HttpClient.Timeout of 30 seconds elapsing.")]
    public void Sign_in_failures_show_their_reason_on_the_login_form(int status, string message)
    {
        ServeLogin();
        Api.Fail("POST api/auth/login", status);
        var cut = SubmitLogin("wrong");

        cut.WaitForAssertion(() => Assert.Equal(message, cut.Find(".desktop-login-alert").TextContent), TimeSpan.FromSeconds(20));
        // A failed login must leave the session signed out, whatever the failure.
        Assert.False(Session.IsAuthenticated);
    }

    [Theory]
    [InlineData("#api-url")]
    [InlineData("#username")]
    [InlineData("#password")]
    public void Sign_in_needs_every_field(string blank)
    {
        // `LoginView` is rendered without `Main`, and the username and password fields start with
        // empty values.
        var cut = Render<LoginView>();
        Assert.Equal(("", ""), (cut.Find("#username").GetAttribute("value"), cut.Find("#password").GetAttribute("value")));
        cut.Find("#api-url").Pick(Api.BaseUrl);
        cut.Find("#username").Pick("supervisor");
        cut.Find("#password").Pick("supervisor123");
        // A single space overwrites one field, so whitespace-only input counts as blank.
        cut.Find(blank).Pick(" ");
        cut.Find("form").Send();

        // Exactly one validation message and no recorded calls at all shows that validation stops
        // the submit before any request, including the ready probe.
        Assert.Single(cut.FindAll(".validation-message"));
        Assert.Empty(Api.Calls);
    }

    [Theory]
    [InlineData(200, true)]
    [InlineData(401, false)]
    [InlineData(500, false)]
    public async Task Restore_signs_in_with_the_stored_token_or_drops_it(int me, bool restored)
    {
        // As a sign-in leaves the device: the typed entry ("plant-7") differs from the URL it resolved to.
        Preferences.Default.Set("storm.mobile.server_url", Api.BaseUrl);
        // Records that the typed entry "plant-7" resolved to `BaseUrl`, as a real sign-in would.
        Get<MobileConnectionProfileStore>().RecordSuccessfulConnection("plant-7", Api.BaseUrl);
        await SecureStorage.Default.SetAsync("storm.mobile.jwt", "stored-token");
        // The me status comes from the theory data: 200 restores, while 401 and 500 both fail.
        Api.On("GET api/auth/me", _ => (me, new { userId = 4, username = "operator", permissions = new[] { "inventory.view" } }));

        var cut = Render<Main>();

        cut.WaitForElement(restored ? ".app-shell" : ".desktop-login-screen");
        Assert.Equal("stored-token", Api.To("GET api/auth/me").Single().Bearer);
        Assert.Equal((restored, restored ? "operator" : ""), (Session.IsAuthenticated, Session.Username));
        // The stored token survives only a 200; an auth failure and a server error both remove it.
        Assert.Equal(restored ? "stored-token" : null, await SecureStorage.Default.GetAsync("storm.mobile.jwt"));
    }

    [Fact]
    public async Task Restore_from_an_older_builds_entry_keeps_the_url_it_reached()
    {
        // The legacy key holds the URL with an upper-case scheme. The assertion below expects
        // `Session.ServerUrl` to equal the lowercase `BaseUrl`, not the stored spelling.
        Preferences.Default.Set("storm_server_url", Api.BaseUrl.Replace("http://", "HTTP://"));
        await SecureStorage.Default.SetAsync("storm.mobile.jwt", "stored-token");
        Api.On("GET api/auth/me", new { userId = 4, username = "operator" });

        // Calls the restore directly on the service, without rendering `Main`.
        await Get<MobileAuthService>().RestoreSessionAsync();

        Assert.Equal((true, Api.BaseUrl), (Session.IsAuthenticated, Session.ServerUrl));
    }

    [Fact]
    public async Task Sign_out_drops_the_token_and_returns_to_login()
    {
        // Sign-out is reached through the More tab, so only `inventory.view` is needed.
        var cut = Launch("inventory.view");
        Click(cut, ".bottom-nav button", "More");
        Click(cut, "button", "Sign out");

        cut.WaitForElement(".desktop-login-screen");
        Assert.False(Session.IsAuthenticated);
        Assert.Null(await SecureStorage.Default.GetAsync("storm.mobile.jwt"));
    }

    [Fact]
    public void Each_window_gets_a_main_page_of_its_own()
    {
        var app = Get<Microsoft.Maui.IApplication>();
        // Each `CreateWindow` call must give a window whose page's `Parent` is that window, so two
        // windows never share one page.
        var first = (Window)app.CreateWindow(null);
        var second = (Window)app.CreateWindow(null);

        Assert.Equal((first, second), (first.Page!.Parent, second.Page!.Parent));
    }

    [Fact]
    public void Shell_navigates_and_system_back_climbs_to_overview()
    {
        // "*" grants every permission, so every tab and row in the path is reachable.
        var cut = Launch("*");
        var back = Get<MobileBackNavigationService>();
        // `On` waits for the heading, and `Back` also requires `TryHandleBack` to report it
        // consumed the press.
        void On(string page) => cut.WaitForAssertion(() => Assert.Equal(page, cut.Find("main h1").TextContent));
        void Back(string page)
        {
            Assert.True(back.TryHandleBack());
            On(page);
        }

        // Bottom tabs and header buttons fall back to Lines, account falls back to More, and
        // nested menus climb one level per press. At Lines the press goes unhandled, leaving it to
        // the platform.
        Click(cut, ".bottom-nav button", "Floor");
        On("Production floor");
        Back("Lines");
        Click(cut, ".header-notification-button");
        On("Production activity");
        Back("Lines");
        Click(cut, ".avatar-button");
        On("My account");
        Back("More");
        Click(cut, ".menu-row", "Inventory");
        Click(cut, ".menu-row", "Inventory overview");
        On("Items");
        Back("Inventory");
        Back("More");
        Back("Lines");
        Assert.False(back.TryHandleBack());
    }

    [Fact]
    public void More_and_module_menus_lock_the_rows_the_user_lacks()
    {
        // With four permissions the bottom bar shows two columns, and the More menu shows three
        // modules.
        var cut = Launch("inventory.view", "master-data.items.view", "inventory.transfer", "purchasing.orders.view");
        // Each row renders as name:on/off:status, joined by " | ".
        void Rows(string expected) => cut.WaitForAssertion(() => Assert.Equal(expected, string.Join(" | ", cut.FindAll("main .menu-row").Select(row =>
            $"{row.QuerySelector("strong")!.TextContent}:{(row.HasAttribute("disabled") ? "off" : "on")}:{row.QuerySelector(".menu-status")?.TextContent}"))));

        Assert.Equal("bottom-nav columns-2", cut.Find(".bottom-nav").ClassName);
        Click(cut, ".bottom-nav button", "More");
        Rows("Inventory:on: | Production:off: | Purchasing:on:");
        Click(cut, ".menu-row", "Inventory");
        // Locked marks a missing permission. Planned rows stay off even when granted, as with
        // `inventory.transfer` here and `purchasing.orders.view` below.
        Rows("Inventory overview:on: | Receive inventory:off:Locked | Issue inventory:off:Locked | Transfer inventory:off:Planned");
        Click(cut, ".back-button");
        Click(cut, ".menu-row", "Purchasing");
        Rows("Purchase orders:off:Planned | Procurement exceptions:off:Locked | Receive against PO:off:Locked");
    }

    [Theory]
    [InlineData("inventory.view", "inventory.view", true)]
    [InlineData("INVENTORY.VIEW", "inventory.view", true)]
    [InlineData("*", "production.orders.complete", true)]
    [InlineData("inventory.view", "inventory.transfer,production.orders.view", false)]
    [InlineData("inventory.view", "inventory.transfer,inventory.view", true)]
    [InlineData("*", "", false)]
    [InlineData(" ,inventory.view", " ", false)]
    public void Session_grants_named_permissions_ignoring_case_and_star_grants_all(string granted, string asked, bool expected)
    {
        // Splitting " ,inventory.view" keeps a whitespace-only entry, and `RemoveEmptyEntries`
        // keeps " " on the asked side. The last case shows such names never match. An empty asked
        // list is false even under "*".
        Session.SignIn(1, "u", Api.BaseUrl, "t", [], granted.Split(','));
        Assert.Equal(expected, Session.HasAnyPermission(asked.Split(',', StringSplitOptions.RemoveEmptyEntries)));
    }

    /// <summary>
    /// Handlers answer t (handled), f (not handled) or d (disposes the oldest registration, not
    /// handled); <paramref name="disposed"/> is disposed before the press.
    /// </summary>
    [Theory]
    [InlineData("ftt", -1, true, "2")]
    [InlineData("tff", -1, true, "210")]
    [InlineData("ftt", 2, true, "1")]
    [InlineData("tfd", -1, false, "21")]
    [InlineData("ff", -1, false, "10")]
    public void System_back_asks_the_newest_live_handler_first(string answers, int disposed, bool handled, string asked)
    {
        // Each handler appends its index, so `order` records the asking sequence, newest first.
        // For "tfd", handler 2 disposes registration 0 and declines, and 1 declines. Handler 0 is
        // then skipped, giving "21" and unhandled.
        var back = Get<MobileBackNavigationService>();
        var order = "";
        var registrations = new List<IDisposable>();
        foreach (var (answer, index) in answers.Select((answer, index) => (answer, index)))
            registrations.Add(back.Register(() =>
            {
                order += index;
                if (answer == 'd') registrations[0].Dispose();
                return answer == 't';
            }));
        // Disposing before the press removes that handler. For "ftt" with 2 disposed, handler 1
        // answers first and ends the search with "1".
        if (disposed >= 0) registrations[disposed].Dispose();

        Assert.Equal(handled, back.TryHandleBack());
        Assert.Equal(asked, order);
    }
}
