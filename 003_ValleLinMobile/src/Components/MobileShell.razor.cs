/*
 * Renders the mobile app's frame as a Blazor component: a header with the server label, a
 * notification button with an unread badge and an avatar button, a main area whose page is chosen
 * by _activePage, and a bottom tab bar. All navigation goes through SelectPage, which sends users
 * without line permission to Overview instead of Lines. Handlers are wrapped in EventCallbacks
 * with this component as receiver, so Blazor re-renders the shell after each one finishes. Startup
 * registers a system back handler and loads the unread count, profile picture and quantity
 * precision concurrently. Dispose releases the back registration.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using ValleLin.Core.Helpers;
using ValleLin.Mobile.Models;
using ValleLin.Mobile.Services;

namespace ValleLin.Mobile.Components;

public class MobileShell : ComponentBase, IDisposable
{
    /// <summary>
    /// The only field that decides which page the main area shows, and which tab is highlighted.
    /// </summary>
    private MobileDestination _activePage = MobileDestination.Overview;
    /// <summary>
    /// Zero hides the badge, and it is also the value after a failed fetch.
    /// </summary>
    private int _unreadCount;
    /// <summary>
    /// Empty when no picture is loaded or the fetch failed; the header avatar and MorePage both
    /// receive it.
    /// </summary>
    private string _profilePictureDataUrl = string.Empty;
    /// <summary>
    /// Null until OnInitializedAsync runs; disposed in Dispose to stop receiving back events.
    /// </summary>
    private IDisposable? _backRegistration;

    [Inject] private MobileBackNavigationService BackNavigation { get; set; } = default!;
    [Inject] private MobileApiService Api { get; set; } = default!;
    [Inject] private MobileSession Session { get; set; } = default!;

    /// <summary>
    /// Controls whether the Floor tab is drawn, the tab bar's column class, and the Lines redirect
    /// in SelectPage.
    /// </summary>
    private bool CanViewLines => Session.HasPermission("production.orders.view");

    private string ServerLabel
    {
        get
        {
            // For an https URL on port 443 the port is default, so only the host is shown; on port
            // 8443 the label is host:8443. A value that is not an absolute URI falls back to
            // "Connected".
            if (Uri.TryCreate(Session.ServerUrl, UriKind.Absolute, out var uri))
            {
                return uri.IsDefaultPort ? uri.Host : $"{uri.Host}:{uri.Port}";
            }

            return "Connected";
        }
    }

    /// <summary>
    /// Splits the username on space, dot, underscore and hyphen, drops empty parts and uppercases
    /// the first letter of at most two parts: "line_lead" gives "LL", "admin" gives "A", and "..."
    /// gives an empty string.
    /// </summary>
    private string Initials => string.Join(string.Empty, Session.Username
        .Split([' ', '.', '_', '-'], StringSplitOptions.RemoveEmptyEntries)
        .Take(2)
        .Select(value => char.ToUpperInvariant(value[0])));

    /// <summary>
    /// Sequence numbers must stay fixed per call site and increase in code order for Blazor's diff,
    /// so new markup needs fresh literal numbers, not computed ones.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "app-shell");

        builder.OpenElement(2, "header");
        builder.AddAttribute(3, "class", "app-header");

        builder.OpenElement(4, "button");
        builder.AddAttribute(5, "class", "site-switcher");
        builder.AddAttribute(6, "type", "button");
        // The site switcher opens More, which is where connection and account details live.
        builder.AddAttribute(7, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SelectPage(MobileDestination.More)));
        builder.AddAttribute(8, "aria-label", "Connection and account");
        // Markup content is inserted as raw HTML, so only literal strings go here; dynamic text
        // such as ServerLabel goes through AddContent, which escapes it.
        builder.AddMarkupContent(9, "<img src=\"images/storm_icon.png\" alt class=\"mini-logo\">\n            ");
        builder.OpenElement(10, "span");
        builder.AddMarkupContent(11, "<strong>STORM Mobile</strong>\n                ");
        builder.OpenElement(12, "small");
        builder.AddContent(13, ServerLabel);
        // These three closes end the small, span and site-switcher button, in that order.
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(14, "\n        ");

        builder.OpenElement(15, "div");
        builder.AddAttribute(16, "class", "header-user-actions");

        builder.OpenElement(17, "button");
        builder.AddAttribute(18, "class", "header-notification-button");
        builder.AddAttribute(19, "type", "button");
        builder.AddAttribute(20, "aria-label", "Open notifications");
        builder.AddAttribute(21, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OpenActivity));
        builder.OpenComponent<MaterialIcon>(22);
        builder.AddComponentParameter(23, "Name", "notifications");
        builder.CloseComponent();
        // The badge shows up to two digits: 7 shows "7", while 120 shows "99+".
        if (_unreadCount > 0)
        {
            builder.OpenElement(24, "span");
            builder.AddAttribute(25, "class", "notification-badge");
            builder.AddContent(26, _unreadCount > 99 ? "99+" : _unreadCount.ToString());
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.AddMarkupContent(27, "\n            ");

        builder.OpenElement(28, "button");
        builder.AddAttribute(29, "class", "avatar-button");
        builder.AddAttribute(30, "type", "button");
        builder.AddAttribute(31, "aria-label", "Open account for " + Session.Username);
        builder.AddAttribute(32, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OpenAccount));
        builder.OpenComponent<UserAvatar>(33);
        builder.AddComponentParameter(34, "ProfilePictureDataUrl", _profilePictureDataUrl);
        builder.AddComponentParameter(35, "Initials", Initials);
        builder.AddComponentParameter(36, "AltText", "Profile picture for " + Session.Username);
        builder.CloseComponent();
        builder.CloseElement();

        // Closes the header-user-actions div, then the header.
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(37, "\n\n    ");

        builder.OpenElement(38, "main");
        builder.AddAttribute(39, "class", "app-content");
        // Each page sits at its own sequence number, so switching pages replaces the child
        // component instance and drops the old page's state.
        switch (_activePage)
        {
            // Routing through OpenLines keeps the permission check that SelectPage applies.
            case MobileDestination.Overview:
                builder.OpenComponent<OverviewPage>(40);
                builder.AddComponentParameter(41, "OnOpenLines", EventCallback.Factory.Create(this, OpenLines));
                builder.CloseComponent();
                break;
            case MobileDestination.Lines:
                builder.OpenComponent<ProductionExecutionPage>(42);
                builder.CloseComponent();
                break;
            case MobileDestination.Activity:
                builder.OpenComponent<ActivityPage>(43);
                builder.CloseComponent();
                break;
            case MobileDestination.Account:
                builder.OpenComponent<AccountPage>(44);
                builder.AddComponentParameter(45, "OnBack", EventCallback.Factory.Create(this, OpenMore));
                builder.AddComponentParameter(46, "OnProfileChanged", EventCallback.Factory.Create<Core.Models.UserProfile>(this, ProfileChanged));
                builder.CloseComponent();
                break;
            // Inventory and Purchasing share one menu page, told apart by the Destination
            // parameter. Its OnNavigate goes through SelectPage, so Lines stays gated.
            case MobileDestination.Inventory:
            case MobileDestination.Purchasing:
                builder.OpenComponent<ModuleMenuPage>(47);
                builder.AddComponentParameter(48, "Destination", _activePage);
                builder.AddComponentParameter(49, "OnBack", EventCallback.Factory.Create(this, OpenMore));
                builder.AddComponentParameter(50, "OnNavigate", EventCallback.Factory.Create<MobileDestination>(this, SelectPage));
                builder.CloseComponent();
                break;
            // Back from Items returns to Inventory, the same step HandleSystemBack takes.
            case MobileDestination.Items:
                builder.OpenComponent<ItemBrowsePage>(51);
                builder.AddComponentParameter(52, "OnBack", EventCallback.Factory.Create(this, OpenInventory));
                builder.CloseComponent();
                break;
            // Covers More and any destination without its own case.
            default:
                builder.OpenComponent<MorePage>(53);
                builder.AddComponentParameter(54, "OnNavigate", EventCallback.Factory.Create<MobileDestination>(this, SelectPage));
                builder.AddComponentParameter(55, "ProfilePictureDataUrl", _profilePictureDataUrl);
                builder.CloseComponent();
                break;
        }
        builder.CloseElement();
        builder.AddMarkupContent(56, "\n\n    ");

        builder.OpenElement(57, "nav");
        // The column class matches the number of tab buttons: three with Floor, two without.
        builder.AddAttribute(58, "class", "bottom-nav " + (CanViewLines ? "columns-3" : "columns-2"));
        builder.AddAttribute(59, "aria-label", "Primary navigation");

        builder.OpenElement(60, "button");
        builder.AddAttribute(61, "class", NavClass(MobileDestination.Overview));
        builder.AddAttribute(62, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SelectPage(MobileDestination.Overview)));
        builder.OpenComponent<MaterialIcon>(63);
        builder.AddComponentParameter(64, "Name", "home");
        builder.AddComponentParameter(65, "CssClass", "nav-icon");
        builder.CloseComponent();
        builder.AddMarkupContent(66, "\n            ");
        builder.AddMarkupContent(67, "<span>Overview</span>");
        builder.CloseElement();

        if (CanViewLines)
        {
            builder.OpenElement(68, "button");
            builder.AddAttribute(69, "class", NavClass(MobileDestination.Lines));
            builder.AddAttribute(70, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SelectPage(MobileDestination.Lines)));
            builder.OpenComponent<MaterialIcon>(71);
            builder.AddComponentParameter(72, "Name", "factory");
            builder.AddComponentParameter(73, "CssClass", "nav-icon");
            builder.CloseComponent();
            builder.AddMarkupContent(74, "\n                ");
            builder.AddMarkupContent(75, "<span>Floor</span>");
            builder.CloseElement();
        }

        // Through NavClass this tab also lights up while a sub-page of More is open.
        builder.OpenElement(76, "button");
        builder.AddAttribute(77, "class", NavClass(MobileDestination.More));
        builder.AddAttribute(78, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OpenMore));
        builder.OpenComponent<MaterialIcon>(79);
        builder.AddComponentParameter(80, "Name", "more");
        builder.AddComponentParameter(81, "CssClass", "nav-icon");
        builder.CloseComponent();
        builder.AddMarkupContent(82, "\n            ");
        builder.AddMarkupContent(83, "<span>More</span>");
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// The back handler is registered before the first await, so back works while data is still
    /// loading. Each refresh catches its own exceptions, so WhenAll completes and Blazor re-renders
    /// with whatever values were loaded.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        _backRegistration = BackNavigation.Register(HandleSystemBack);
        await Task.WhenAll(
            RefreshUnreadCountAsync(),
            RefreshProfilePictureAsync(),
            RefreshQuantityPrecisionAsync());
    }

    /// <summary>
    /// This sets no field of the component; it only passes the server setting to
    /// QuantityPrecisionHelper.
    /// </summary>
    private async Task RefreshQuantityPrecisionAsync()
    {
        try
        {
            // If the setting cannot be fetched or read, the catch applies the default precision.
            QuantityPrecisionHelper.ConfigureDefault(await Api.GetAppSettingAsync("Inventory_DefaultQuantityPrecision"));
        }
        catch
        {
            QuantityPrecisionHelper.ConfigureDefault(QuantityPrecisionHelper.DefaultPrecision);
        }
    }

    /// <summary>
    /// Maps each page to its parent: Inventory, Purchasing and Account go to More, Items to
    /// Inventory, and Lines, Activity and More to Overview. Overview and unmapped pages return
    /// false, leaving the back press unhandled. Example: Items, then Inventory, then More, then
    /// Overview, then false.
    /// </summary>
    private bool HandleSystemBack()
    {
        var destination = _activePage switch
        {
            MobileDestination.Inventory or MobileDestination.Purchasing or MobileDestination.Account => MobileDestination.More,
            MobileDestination.Items => MobileDestination.Inventory,
            MobileDestination.Lines or MobileDestination.Activity or MobileDestination.More => MobileDestination.Overview,
            _ => (MobileDestination?)null
        };

        if (destination is null)
        {
            return false;
        }

        // No EventCallback triggers a render here, so the change goes through InvokeAsync onto the
        // renderer's dispatcher and StateHasChanged is called explicitly. The task is discarded so
        // the method can return its answer synchronously.
        _ = InvokeAsync(() =>
        {
            _activePage = destination.Value;
            StateHasChanged();
        });
        return true;
    }

    /// <summary>
    /// No render is requested here; callers rely on the EventCallback re-render that follows their
    /// handler.
    /// </summary>
    private void SelectPage(MobileDestination destination)
    {
        if (destination == MobileDestination.Lines && !CanViewLines)
        {
            destination = MobileDestination.Overview;
        }

        _activePage = destination;
    }

    /// <summary>
    /// These Task-returning wrappers fit parameterless EventCallbacks, which child pages invoke for
    /// back or open actions.
    /// </summary>
    private Task OpenLines()
    {
        SelectPage(MobileDestination.Lines);
        return Task.CompletedTask;
    }

    private Task OpenMore()
    {
        SelectPage(MobileDestination.More);
        return Task.CompletedTask;
    }

    private Task OpenInventory()
    {
        SelectPage(MobileDestination.Inventory);
        return Task.CompletedTask;
    }

    private Task OpenAccount()
    {
        SelectPage(MobileDestination.Account);
        return Task.CompletedTask;
    }

    /// <summary>
    /// The page switches before the fetch, so the Activity page appears at once and the badge
    /// updates after the refresh completes.
    /// </summary>
    private async Task OpenActivity()
    {
        SelectPage(MobileDestination.Activity);
        await RefreshUnreadCountAsync();
    }

    /// <summary>
    /// Example: while Items is open, the More tab gets "nav-item active" and Overview gets
    /// "nav-item".
    /// </summary>
    private string NavClass(MobileDestination destination)
    {
        var active = _activePage == destination
            || (destination == MobileDestination.More && (_activePage is MobileDestination.Inventory
                or MobileDestination.Items or MobileDestination.Purchasing or MobileDestination.Account));
        return active ? "nav-item active" : "nav-item";
    }

    private async Task RefreshUnreadCountAsync()
    {
        try
        {
            // The badge uses the inbox's UnreadCount rather than counting the returned entries.
            var inbox = await Api.GetNotificationsAsync(unreadOnly: true, 1);
            _unreadCount = inbox.UnreadCount;
        }
        catch (Exception)
        {
            // Any failure hides the badge instead of showing a stale count.
            _unreadCount = 0;
        }
    }

    private async Task RefreshProfilePictureAsync()
    {
        try
        {
            // A failed profile fetch clears the picture, the same as having none.
            var profile = await Api.GetCurrentProfileAsync();
            _profilePictureDataUrl = profile.ProfilePictureDataUrl;
        }
        catch (Exception)
        {
            _profilePictureDataUrl = string.Empty;
        }
    }

    /// <summary>
    /// AccountPage passes back the updated profile, so the header and MorePage pick up the new
    /// picture without another API call.
    /// </summary>
    private Task ProfileChanged(Core.Models.UserProfile profile)
    {
        _profilePictureDataUrl = profile.ProfilePictureDataUrl;
        return Task.CompletedTask;
    }

    /// <summary>
    /// The null-conditional covers disposal before OnInitializedAsync has registered the handler.
    /// </summary>
    public void Dispose()
    {
        _backRegistration?.Dispose();
    }
}
