/*
 * Tests for the client's in-memory state services: the capped system log and its level filters,
 * the date/time display loaded from app settings through a fake server, the deep-link route
 * policy, the change hub with its debounced subscriptions and session fence, draft protection
 * leases and route retention. Each test builds its own instance, so no state is shared between
 * tests. The display helper feeds settings to `DateTimeDisplayService.Load` by path, which is why
 * its tests start from `DisplayFrom`.
 */
using System.Net;
using ValleLin.Client;
using ValleLin.Client.Workflows;

namespace ValleLin.Tests.Client;

/// <summary>
/// System log, date/time display, deep-link policy, live-change hub and draft protection.
/// </summary>
public class ClientStateTests
{
    [Fact]
    public void System_log_keeps_the_newest_entries_and_mirrors_them_to_the_dump_file()
    {
        // The constructor gets 10, yet the assertions below expect 50 of the 60 entries to be
        // kept, so the retained count is not simply this argument.
        var log = new SystemLogService(10);
        var raised = 0;
        log.EntryAdded += _ => raised++;
        var dump = Path.GetTempFileName();
        log.DumpFilePath = dump;

        // The messages are padded with spaces, and the assertions expect them trimmed, for example
        // " m10 " is stored as "m10".
        for (var i = 0; i < 60; i++) log.Info($" m{i} ", "Test");
        // A whitespace-only message is dropped entirely: it raises no event, writes no dump line
        // and never reaches the snapshot, which keeps both counts at 60.
        log.Warn("   ");
        var snapshot = log.GetSnapshot();
        // Clear runs after the snapshot is taken, and the snapshot still holds 50 entries, so
        // GetSnapshot returns a list that Clear does not empty.
        log.Clear();

        Assert.Equal(50, snapshot.Count);
        // With 60 entries and 50 kept, the ten oldest (m0 to m9) are dropped, so the window runs
        // from m10 to m59.
        Assert.Equal(("m10", "m59"), (snapshot[0].Message, snapshot[^1].Message));
        // EntryAdded fires for every accepted entry, including the ten that were later pushed out
        // of memory.
        Assert.Equal(60, raised);
        var lines = File.ReadAllLines(dump);
        // The dump file receives all 60 lines, so trimming the in-memory window never removes
        // lines from the file.
        Assert.Equal(60, lines.Length);
        // A dump line ends with the level padded to a fixed width, then the source in brackets,
        // then the trimmed message.
        Assert.EndsWith(" Info    [Test] m59", lines[^1]);
        Assert.Empty(log.GetSnapshot());
        File.Delete(dump);
    }

    [Fact]
    public void System_log_filters_hide_debug_info_and_warn_but_never_confirm_or_error()
    {
        var log = new SystemLogService { ShowDebug = false, ShowInfo = false, ShowWarn = false };
        var notified = 0;
        log.FiltersChanged += () => notified++;
        // The handler is attached after the initializer has set the flags, so only this explicit
        // call is counted.
        log.NotifyFiltersChanged();

        Assert.Equal(1, notified);
        // GetValues yields the levels in declaration order; three are hidden by the cleared Show
        // flags, and the two levels that have no flag stay visible.
        Assert.Equal([false, false, true, false, true],
            Enum.GetValues<SystemLogLevel>().Select(log.IsVisible));
        // IsVisible reads the flag each time it is called, so a change applies without any further
        // notification.
        log.ShowWarn = true;
        Assert.True(log.IsVisible(SystemLogLevel.Warn));
    }

    /// <summary>
    /// Builds a display service in a fixed UTC+2 zone, loaded from a fake settings endpoint that
    /// serves the three given values.
    /// </summary>
    private static DateTimeDisplayService DisplayFrom(string mode, string format, string showZone)
    {
        var settings = new Dictionary<string, string>
        {
            [DateTimeDisplayService.SettingKey] = mode,
            [DateTimeDisplayService.FormatSettingKey] = format,
            [DateTimeDisplayService.ShowZoneSettingKey] = showZone
        };
        // The handler strips the "api/settings/app/" prefix to get the setting key and returns the
        // value as a JSON string; a request for any other key throws KeyNotFoundException inside
        // the handler.
        var server = new FakeServer((_, path, _) =>
            (HttpStatusCode.OK, System.Text.Json.JsonSerializer.Serialize(settings[path["api/settings/app/".Length..]])));
        // A custom +2 h zone keeps local-time results independent of the machine running the
        // tests.
        var display = new DateTimeDisplayService(TimeZoneInfo.CreateCustomTimeZone("Plus2", TimeSpan.FromHours(2), "Plus2", "Plus2"));
        display.Load(new UiSettingsApiClient(server.Client()));
        return display;
    }

    [Fact]
    public void Date_time_display_loads_its_settings_and_formats_in_utc_or_local_time()
    {
        var stamp = new DateTime(2024, 1, 2, 3, 4, 0, DateTimeKind.Utc);

        // " utc " is trimmed and matched without regard to case, giving Mode "UTC", and "TRUE"
        // turns on the " UTC" suffix.
        var utc = DisplayFrom(" utc ", "dd.MM.yyyy HH:mm", "TRUE");
        Assert.Equal(("UTC", "02.01.2024 03:04 UTC"), (utc.Mode, utc.FormatDateTime(stamp)));
        // In UTC mode, an Unspecified input is returned unchanged and given the Utc kind.
        Assert.Equal(stamp, utc.ToUtc(new DateTime(2024, 1, 2, 3, 4, 0)));

        // An empty format falls back to the default pattern, and "yes" is not read as true, so no
        // zone suffix is added; 03:04 UTC plus 2 h gives 05:04.
        var local = DisplayFrom("Local", "", "yes");
        Assert.Equal(("Local", "2024-01-02 05:04"), (local.Mode, local.FormatDateTime(stamp)));
        // An unrecognised mode is accepted and leaves the service in Local mode.
        Assert.True(local.TryConfigure("anything", "HH:mm", true, out _));
        // An Unspecified stamp is treated as UTC, so it still shows as 05:04, and in local mode
        // the suffix is the zone offset, "UTC+02:00".
        Assert.Equal(("Local", "05:04 UTC+02:00"), (local.Mode, local.FormatDateTime(DateTime.SpecifyKind(stamp, DateTimeKind.Unspecified))));
        // The local-to-UTC conversion subtracts the zone offset: 05:04 minus 2 h gives 03:04 UTC.
        Assert.Equal(stamp, local.ToUtc(new DateTime(2024, 1, 2, 5, 4, 0)));
        Assert.Equal("", local.FormatDateTime((DateTime?)null));
    }

    [Fact]
    public void Date_time_display_refuses_bad_formats_without_changing_state()
    {
        // A stored "%" format is invalid, so the service ignores all three stored settings,
        // including UTC mode and the zone suffix, and keeps its defaults.
        var display = DisplayFrom("UTC", "%", "true");
        Assert.Equal((DateTimeDisplayService.LocalMode, DateTimeDisplayService.DefaultFormat, false),
            (display.Mode, display.FormatPattern, display.ShowZoneSuffix));

        // 81 characters is one over the limit, and the error text quotes the limit of 80.
        Assert.False(display.TryConfigure("UTC", new string('y', 81), true, out var tooLong));
        Assert.Contains("80", tooLong);
        Assert.False(DateTimeDisplayService.TryValidateFormat("%", out var invalid));
        Assert.StartsWith("Invalid date/time format", invalid);
        // The preview formats with the settings it is given (07:08 with a UTC suffix) but leaves
        // the service's own mode unchanged.
        Assert.True(display.TryFormatPreview(new DateTime(2024, 5, 6, 7, 8, 0, DateTimeKind.Utc), "utc", "HH:mm", true, out var preview, out _));
        Assert.Equal(("07:08 UTC", DateTimeDisplayService.LocalMode), (preview, display.Mode));
    }

    /// <summary>
    /// Leading zeros in the id are removed and surrounding spaces trimmed; zero, signed,
    /// overflowing, query-bearing, protocol-relative, wrongly cased and trailing-slash routes are
    /// refused, and so is null.
    /// </summary>
    [Theory]
    [InlineData("/purchasing/exceptions/007", "/purchasing/exceptions/7")]
    [InlineData(" /profile ", "/profile")]
    [InlineData("/temporary-roles/approvals", "/temporary-roles/approvals")]
    [InlineData("/purchasing/exceptions/0", null)]
    [InlineData("/purchasing/exceptions/+5", null)]
    [InlineData("/purchasing/exceptions/99999999999999999999", null)]
    [InlineData("/purchasing/exceptions/5?x=1", null)]
    [InlineData("//evil.example/profile", null)]
    [InlineData("/Profile", null)]
    [InlineData("/profile/", null)]
    [InlineData(null, null)]
    public void Notification_routes_accept_only_known_safe_pages(string? route, string? expected)
    {
        // The return value must match whether a row expects a route, and a refused route must come
        // back as an empty string rather than null.
        Assert.Equal(expected is not null, NotificationRoutePolicy.TryNormalize(route, out var safe));
        Assert.Equal(expected ?? "", safe);
    }

    [Fact]
    public void Change_hub_broadcasts_each_change_once_and_reports_transport_state()
    {
        var hub = new ApplicationChangeHub();
        var seen = new List<ApplicationChangeNotification>();
        // The first handler always throws, yet seen still receives every change, so one failing
        // subscriber does not stop delivery to the others.
        hub.Changed += _ => throw new InvalidOperationException("broken page");
        hub.Changed += seen.Add;
        var id = Guid.NewGuid();

        // Publish returns true when it delivers a change; the reference is trimmed, which is why
        // "lot-1" below counts as a repeat.
        Assert.True(hub.Publish(new(ApplicationChangeScope.Inventory, ApplicationChangeOperation.Updated, ReferenceId: " lot-1 ", ChangeId: id)));
        // A repeated ChangeId is refused even though the scope and operation differ.
        Assert.False(hub.Publish(new(ApplicationChangeScope.Sales, ApplicationChangeOperation.Created, ChangeId: id)));
        // Without a ChangeId, the same scope and reference are refused as a repeat even though the
        // operation differs.
        Assert.False(hub.Publish(new(ApplicationChangeScope.Inventory, ApplicationChangeOperation.Deleted, ReferenceId: "lot-1")));
        // The same reference in another scope is delivered.
        Assert.True(hub.Publish(new(ApplicationChangeScope.Production, ApplicationChangeOperation.Updated, ReferenceId: "lot-1")));
        Assert.True(hub.Publish(new(ApplicationChangeScope.Inventory, ApplicationChangeOperation.Updated)));
        // 2048 fresh ids push the first id out of the remembered set, so republishing it below is
        // delivered again.
        for (var i = 0; i < 2048; i++) hub.Publish(new(ApplicationChangeScope.Items, ApplicationChangeOperation.Updated, ChangeId: Guid.NewGuid()));
        Assert.True(hub.Publish(new(ApplicationChangeScope.Items, ApplicationChangeOperation.Updated, ChangeId: id)));
        // 2048 + 4 counts the four accepted publishes (first, Production, bare Inventory and the
        // replayed id) plus the loop.
        Assert.Equal(2048 + 4, seen.Count);

        var states = new List<ApplicationChangeTransportStatus>();
        hub.TransportStateChanged += states.Add;
        Assert.Equal(ApplicationChangeTransportState.Offline, hub.TransportStatus.State);
        // Setting the current state again raises no event.
        hub.SetTransportState(ApplicationChangeTransportState.Offline);
        hub.SetTransportState(ApplicationChangeTransportState.Online, " connected ");
        hub.SetTransportState(ApplicationChangeTransportState.Online, "connected");
        hub.SetTransportState(ApplicationChangeTransportState.Online, " connected ");
        Assert.Single(states);
        Assert.Equal((ApplicationChangeTransportState.Online, "connected"), (hub.TransportStatus.State, hub.TransportStatus.Detail));
    }

    [Fact]
    public async Task Change_subscription_merges_a_burst_into_one_refresh()
    {
        var hub = new ApplicationChangeHub();
        var refreshed = new List<string?>();
        var first = new TaskCompletionSource();
        // The refresh receives the last matching notification of a burst; the 150 ms argument is
        // the window in which changes are merged.
        var subscription = new ApplicationChangeSubscription(hub,
            n => n.Scope == ApplicationChangeScope.Inventory,
            (n, _) => { lock (refreshed) refreshed.Add(n.ReferenceId); first.TrySetResult(); return Task.CompletedTask; },
            TimeSpan.FromMilliseconds(150));

        // Three Inventory changes in quick succession merge into one refresh carrying the last
        // reference, "3".
        foreach (var reference in new[] { "1", "2", "3" })
            hub.Publish(new(ApplicationChangeScope.Inventory, ApplicationChangeOperation.Updated, ReferenceId: reference));
        // A Sales change fails the filter and never reaches the refresh.
        hub.Publish(new(ApplicationChangeScope.Sales, ApplicationChangeOperation.Updated, ReferenceId: "4"));
        await first.Task.WaitAsync(TimeSpan.FromSeconds(5));
        // The extra wait past the window confirms no second refresh follows the merged one.
        await Task.Delay(300);
        // After Dispose the subscription no longer reacts, so reference "5" never arrives.
        subscription.Dispose();
        hub.Publish(new(ApplicationChangeScope.Inventory, ApplicationChangeOperation.Updated, ReferenceId: "5"));
        await Task.Delay(300);

        Assert.Equal(["3"], refreshed);
    }

    [Fact]
    public void Transport_session_fence_moves_only_when_the_user_or_credential_changes()
    {
        var fence = new ApplicationChangeTransportSessionFence();
        // A fresh fence's own Current is not current, so nothing captured before the first Observe
        // is ever treated as valid.
        Assert.False(fence.IsCurrent(fence.Current));

        var signedIn = fence.Observe(7, "cred-a");
        Assert.Equal((1L, true), (signedIn.Revision, signedIn.IsAuthenticated));
        // Observing the same user and credential returns an equal session without raising the
        // revision.
        Assert.Equal(signedIn, fence.Observe(7, "cred-a"));
        Assert.True(fence.IsCurrent(signedIn));

        // A new credential for the same user raises the revision to 2, and the earlier session is
        // no longer current.
        var renewed = fence.Observe(7, "cred-b");
        Assert.Equal(2L, renewed.Revision);
        Assert.False(fence.IsCurrent(signedIn));

        // User id 0 is treated as signed out: UserId becomes null and IsAuthenticated is false.
        var anonymous = fence.Observe(0, "cred-c");
        Assert.Equal((3L, null, false), (anonymous.Revision, anonymous.UserId, anonymous.IsAuthenticated));
        // Once signed out, a null user with a different credential yields the same session, so the
        // credential does not move the fence while anonymous.
        Assert.Equal(anonymous, fence.Observe(null, "other"));
    }

    [Fact]
    public void Draft_protection_follows_the_newest_dirty_lease()
    {
        var state = new DraftProtectionState();
        var changes = 0;
        state.Changed += () => changes++;
        var dirty = true;

        // Title and type are trimmed and a blank fourth argument becomes null; the returned lease
        // is disposable.
        var order = state.Protect(DraftProtectionKind.Record, " Order 5 ", " ProductionOrder ", " ", () => dirty);
        using var notes = state.Protect(DraftProtectionKind.Document, "Notes", isDirty: () => false);
        // Notes is the newer lease but is not dirty, so Current shows the older, dirty order
        // lease.
        Assert.Equal(new DraftProtectionSnapshot(DraftProtectionKind.Record, "Order 5", "ProductionOrder", null), state.Current);

        dirty = false;
        // With no dirty lease left, nothing is protected.
        Assert.False(state.IsProtected);
        using var broken = state.Protect(DraftProtectionKind.Settings, "Settings", isDirty: () => throw new InvalidOperationException());
        // A lease whose dirty check throws is treated as dirty and, being newest, becomes Current.
        Assert.Equal("Settings", state.Current!.Title);

        state.Clear();
        order.Dispose();
        // After Clear, disposing the order lease restores nothing; Changed fired four times across
        // these calls.
        Assert.Equal((false, 4), (state.IsProtected, changes));
        // A blank title is rejected with ArgumentException.
        Assert.Throws<ArgumentException>(() => state.Protect(DraftProtectionKind.Record, " "));
    }

    [Fact]
    public void Permission_route_retention_keeps_a_dirty_page_after_access_is_lost()
    {
        var routes = new PermissionRouteRetentionState();

        Assert.True(routes.CanRender("/orders", isAllowed: true, hasDirtyDraft: false));
        // A denied route that was never retained is not rendered, even with a dirty draft.
        Assert.False(routes.CanRender("/admin", isAllowed: false, hasDirtyDraft: true));
        // An allowed route with a dirty draft is retained under its trimmed key.
        Assert.True(routes.CanRender(" /orders ", isAllowed: true, hasDirtyDraft: true));
        // After access is lost, the retained route still renders while its draft stays dirty.
        Assert.True(routes.CanRender("/orders", isAllowed: false, hasDirtyDraft: true));
        Assert.Equal("/orders", routes.RetainedRouteKey);
        // ReconcileAuthority returns true in only one of these calls: when access is denied and no
        // route is retained.
        Assert.False(routes.ReconcileAuthority(isAllowed: false, hasDirtyDraft: true));

        // A clean draft drops the retained route.
        routes.ReconcileDraft(hasDirtyDraft: false);
        Assert.Null(routes.RetainedRouteKey);
        Assert.False(routes.CanRender("/orders", isAllowed: false, hasDirtyDraft: false));
        Assert.True(routes.ReconcileAuthority(isAllowed: false, hasDirtyDraft: true));
        // An allowed check reports false and does not retain anything.
        Assert.False(routes.ReconcileAuthority(isAllowed: true, hasDirtyDraft: true));
        Assert.Null(routes.RetainedRouteKey);
    }
}
