/*
 * Renders the account and tools screen: a profile card, three work-area rows, the connected server
 * and a sign-out button. Session supplies the username, roles, server address and permission
 * checks, and Auth handles sign-out. No navigation happens here; each row reports a
 * MobileDestination to the parent through OnNavigate, and the parent decides what to show.
 * Permissions are read again through the Can properties on each render, so row states follow the
 * session whenever the component re-renders.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using ValleLin.Mobile.Models;
using ValleLin.Mobile.Services;

namespace ValleLin.Mobile.Components;

public class MorePage : ComponentBase
{
    [Parameter] public EventCallback<MobileDestination> OnNavigate { get; set; }
    [Inject] private MobileSession Session { get; set; } = default!;
    [Inject] private MobileAuthService Auth { get; set; } = default!;
    /// <summary>
    /// Passed straight to UserAvatar together with Initials; it stays empty when the parent
    /// supplies no picture.
    /// </summary>
    [Parameter] public string ProfilePictureDataUrl { get; set; } = string.Empty;
    private bool CanViewProduction => Session.HasPermission("production.orders.view");
    /// <summary>
    /// Any one of these five permissions unlocks the inventory row. They match the permissions of
    /// the inventory actions in the module menu, which then locks each action whose permissions the
    /// user does not hold.
    /// </summary>
    private bool CanUseInventory => Session.HasAnyPermission("master-data.items.view","inventory.view","inventory.receive","inventory.issue","inventory.transfer");
    /// <summary>
    /// Any one of these two permissions unlocks the purchasing row.
    /// </summary>
    private bool CanUsePurchasing => Session.HasAnyPermission("purchasing.orders.view","purchasing.exceptions.view");
    /// <summary>
    /// Splits the username on spaces, dots, underscores and hyphens and drops empty pieces. It then
    /// upper-cases the first letter of at most two pieces: warehouse_lead gives WL, ops gives O,
    /// and a username made only of separators gives an empty string.
    /// </summary>
    private string Initials => string.Join(string.Empty, Session.Username.Split([' ', '.', '_', '-'], StringSplitOptions.RemoveEmptyEntries).Take(2).Select(value => char.ToUpperInvariant(value[0])));
    /// <summary>
    /// With no roles a fixed fallback label is shown; otherwise the roles are joined with a middle
    /// dot, so Planner and Buyer become Planner · Buyer.
    /// </summary>
    private string RoleSummary => Session.Roles.Count == 0 ? "STORM user" : string.Join(" · ", Session.Roles);

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "section");
        builder.AddAttribute(1, "class", "page-stack");
        // AddMarkupContent inserts raw HTML, so the ampersand must stay escaped as &amp;.
        builder.AddMarkupContent(2, "<div class=\"page-intro\"><div><span class=\"kicker\">Account &amp; tools</span>\n            <h1>More</h1></div></div>\n\n    ");

        builder.OpenElement(3, "button");
        builder.AddAttribute(4, "class", "profile-card account-entry");
        builder.AddAttribute(5, "type", "button");
        // The profile card is never disabled, so the account screen stays reachable whatever
        // permissions the user holds.
        builder.AddAttribute(6, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Navigate(MobileDestination.Account)));
        builder.OpenComponent<UserAvatar>(7);
        builder.AddComponentParameter(8, "CssClass", "large-avatar");
        builder.AddComponentParameter(9, "ProfilePictureDataUrl", ProfilePictureDataUrl);
        builder.AddComponentParameter(10, "Initials", Initials);
        builder.AddComponentParameter(11, "AltText", "Profile picture for " + Session.Username);
        builder.CloseComponent();
        builder.AddMarkupContent(12, "\n        ");
        builder.OpenElement(13, "div");
        builder.OpenElement(14, "strong");
        // AddContent writes text-encoded output, so the username and role names are shown
        // literally rather than parsed as markup.
        builder.AddContent(15, Session.Username);
        builder.CloseElement();
        builder.AddMarkupContent(16, "\n            ");
        builder.OpenElement(17, "span");
        builder.AddContent(18, RoleSummary);
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(19, "\n        ");
        builder.OpenComponent<MaterialIcon>(20);
        builder.AddComponentParameter(21, "Name", "chevron");
        builder.AddComponentParameter(22, "CssClass", "row-chevron");
        builder.CloseComponent();
        builder.CloseElement();
        builder.AddMarkupContent(23, "\n\n    ");

        builder.AddMarkupContent(24, "<div class=\"menu-section-label\">Work areas</div>\n    ");
        builder.OpenElement(25, "div");
        builder.AddAttribute(26, "class", "menu-group");

        builder.OpenElement(27, "button");
        builder.AddAttribute(28, "class", "menu-row");
        builder.AddAttribute(29, "type", "button");
        // Blazor leaves out a boolean attribute that is false, so the row is enabled when the
        // check passes and carries disabled otherwise. Unlike the module menu, the chevron below
        // is drawn in both states.
        builder.AddAttribute(30, "disabled", !CanUseInventory);
        builder.AddAttribute(31, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Navigate(MobileDestination.Inventory)));
        builder.OpenElement(32, "span");
        builder.AddAttribute(33, "class", "menu-icon");
        builder.OpenComponent<MaterialIcon>(34);
        builder.AddComponentParameter(35, "Name", "warehouse");
        builder.CloseComponent();
        builder.CloseElement();
        builder.AddMarkupContent(36, "\n            ");
        builder.OpenElement(37, "span");
        builder.AddMarkupContent(38, "<strong>Inventory</strong>");
        builder.OpenElement(39, "small");
        builder.AddContent(40, CanUseInventory ? "Browse mobile inventory workflows" : "No inventory permission");
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(41, "\n            ");
        builder.OpenComponent<MaterialIcon>(42);
        builder.AddComponentParameter(43, "Name", "chevron");
        builder.AddComponentParameter(44, "CssClass", "row-chevron");
        builder.CloseComponent();
        builder.CloseElement();
        builder.AddMarkupContent(45, "\n        ");

        builder.OpenElement(46, "button");
        builder.AddAttribute(47, "class", "menu-row");
        builder.AddAttribute(48, "type", "button");
        builder.AddAttribute(49, "disabled", !CanViewProduction);
        // The production row opens the Lines destination and needs only the single
        // production.orders.view permission.
        builder.AddAttribute(50, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Navigate(MobileDestination.Lines)));
        builder.OpenElement(51, "span");
        builder.AddAttribute(52, "class", "menu-icon");
        builder.OpenComponent<MaterialIcon>(53);
        builder.AddComponentParameter(54, "Name", "factory");
        builder.CloseComponent();
        builder.CloseElement();
        builder.AddMarkupContent(55, "\n            ");
        builder.OpenElement(56, "span");
        builder.AddMarkupContent(57, "<strong>Production</strong>");
        builder.OpenElement(58, "small");
        builder.AddContent(59, CanViewProduction ? "View configured production lines" : "No production permission");
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(60, "\n            ");
        builder.OpenComponent<MaterialIcon>(61);
        builder.AddComponentParameter(62, "Name", "chevron");
        builder.AddComponentParameter(63, "CssClass", "row-chevron");
        builder.CloseComponent();
        builder.CloseElement();
        builder.AddMarkupContent(64, "\n        ");

        builder.OpenElement(65, "button");
        builder.AddAttribute(66, "class", "menu-row");
        builder.AddAttribute(67, "type", "button");
        builder.AddAttribute(68, "disabled", !CanUsePurchasing);
        builder.AddAttribute(69, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Navigate(MobileDestination.Purchasing)));
        builder.OpenElement(70, "span");
        builder.AddAttribute(71, "class", "menu-icon");
        builder.OpenComponent<MaterialIcon>(72);
        builder.AddComponentParameter(73, "Name", "cart");
        builder.CloseComponent();
        builder.CloseElement();
        builder.AddMarkupContent(74, "\n            ");
        builder.OpenElement(75, "span");
        builder.AddMarkupContent(76, "<strong>Purchasing</strong>");
        builder.OpenElement(77, "small");
        builder.AddContent(78, CanUsePurchasing ? "Orders and exception workflows" : "No purchasing permission");
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(79, "\n            ");
        builder.OpenComponent<MaterialIcon>(80);
        builder.AddComponentParameter(81, "Name", "chevron");
        builder.AddComponentParameter(82, "CssClass", "row-chevron");
        builder.CloseComponent();
        builder.CloseElement();

        builder.CloseElement();
        builder.AddMarkupContent(83, "\n\n    ");

        builder.OpenElement(84, "div");
        builder.AddAttribute(85, "class", "server-card");
        builder.AddMarkupContent(86, "<span class=\"kicker\">Connected server</span>\n        ");
        builder.OpenElement(87, "strong");
        // Shows the session's server address as plain text.
        builder.AddContent(88, Session.ServerUrl);
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(89, "\n\n    ");

        builder.OpenElement(90, "button");
        builder.AddAttribute(91, "class", "secondary-button danger-text");
        builder.AddAttribute(92, "type", "button");
        // Only asks the auth service to sign out; the page raises no OnNavigate and changes
        // nothing of its own afterwards.
        builder.AddAttribute(93, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SignOutAsync));
        builder.AddContent(94, "Sign out");
        builder.CloseElement();
        builder.AddMarkupContent(95, "\n    ");
        builder.AddMarkupContent(96, "<div class=\"version-label\">STORM Mobile · authenticated API preview</div>");

        builder.CloseElement();
    }

    /// <summary>
    /// If the parent set no OnNavigate handler, the default EventCallback completes without calling
    /// anything, so the enabled rows do nothing.
    /// </summary>
    private Task Navigate(MobileDestination destination) => OnNavigate.InvokeAsync(destination);
    private Task SignOutAsync() => Auth.SignOutAsync();
}
