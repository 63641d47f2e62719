/*
 * Renders the action menu for one work area, either inventory or purchasing, with a back button
 * that hands control to the parent through OnBack. The parent picks the area through Destination
 * and learns the next screen through OnNavigate. On every render each row's state comes from a
 * fixed ModuleAction list checked against the injected session's permissions. A row is enabled
 * only when the user holds every listed permission and the action names a destination. Rows with
 * no destination show as planned, and rows the user lacks permission for show as locked.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using ValleLin.Mobile.Models;
using ValleLin.Mobile.Services;

namespace ValleLin.Mobile.Components;

public class ModuleMenuPage : ComponentBase
{
    [Parameter, EditorRequired] public MobileDestination Destination { get; set; }
    [Parameter] public EventCallback OnBack { get; set; }
    [Parameter] public EventCallback<MobileDestination> OnNavigate { get; set; }
    [Inject] private MobileSession Session { get; set; } = default!;

    /// <summary>
    /// Any Destination other than Inventory gets the purchasing text here, in Summary and in
    /// Actions; other values are not rejected.
    /// </summary>
    private string Title => Destination == MobileDestination.Inventory ? "Inventory" : "Purchasing";
    private string Summary => Destination == MobileDestination.Inventory
        ? "Inventory actions will use the existing authenticated workflow endpoints."
        : "Purchasing actions will use the current order and exception endpoints.";

    /// <summary>
    /// The list is built anew on each access, so every render walks a fresh list. Only the
    /// inventory overview carries a destination, so it is the only row that can be enabled, and
    /// only for a user holding both of its permissions.
    /// </summary>
    private IReadOnlyList<ModuleAction> Actions => Destination == MobileDestination.Inventory
    ?
    [
        new("inventory","Inventory overview","Review item totals and exact lot/location inventory",["master-data.items.view","inventory.view"],MobileDestination.Items),
        new("receive","Receive inventory","Receive material with phone-friendly validation",["inventory.receive"]),
        new("issue","Issue inventory","Issue material to an approved destination",["inventory.issue"]),
        new("transfer","Transfer inventory","Move stock between locations",["inventory.transfer"])
    ]
    :
    [
        new("receipt","Purchase orders","Review current purchase orders",["purchasing.orders.view"]),
        new("warning","Procurement exceptions","Review material shortage exceptions",["purchasing.exceptions.view"]),
        new("receive","Receive against PO","Receive scheduled supply",["purchasing.orders.receive"])
    ];

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "section");
        builder.AddAttribute(1, "class", "page-stack");

        builder.OpenElement(2, "button");
        builder.AddAttribute(3, "class", "back-button");
        builder.AddAttribute(4, "type", "button");
        // Wraps the parent's OnBack so the click is dispatched with this component as receiver;
        // the button is never disabled, so back is always offered.
        builder.AddAttribute(5, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnBack));
        builder.OpenComponent<MaterialIcon>(6);
        builder.AddComponentParameter(7, "Name", "back");
        builder.CloseComponent();
        builder.AddContent(8, " More");
        builder.CloseElement();
        builder.AddMarkupContent(9, "\n\n    ");

        builder.OpenElement(10, "div");
        builder.AddAttribute(11, "class", "page-intro module-intro");
        builder.OpenElement(12, "div");
        builder.AddMarkupContent(13, "<span class=\"kicker\">Mobile work area</span>\n            ");
        builder.OpenElement(14, "h1");
        builder.AddContent(15, Title);
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(16, "\n        ");
        builder.AddMarkupContent(17, "<span class=\"planned-pill\">Next slice</span>");
        builder.CloseElement();
        builder.AddMarkupContent(18, "\n\n    ");

        builder.OpenElement(19, "div");
        builder.AddAttribute(20, "class", "contract-note");
        builder.OpenElement(21, "strong");
        builder.AddContent(22, Summary);
        builder.CloseElement();
        builder.AddMarkupContent(23, "\n        ");
        builder.AddMarkupContent(24, "<span>The menu is permission-aware now. Data entry stays disabled until each phone workflow and validation path is verified.</span>");
        builder.CloseElement();
        builder.AddMarkupContent(25, "\n\n    ");

        builder.OpenElement(26, "div");
        builder.AddAttribute(27, "class", "menu-group module-menu");
        // Sequence numbers 28 to 49 repeat in every iteration, as render-tree loops expect; with
        // no key set, rows are matched by position between renders.
        foreach (var action in Actions)
        {
            var allowed = IsAllowed(action);
            var available = allowed && action.Destination.HasValue;
            // Three-way state. For the receive row, which has no destination, a user holding
            // inventory.receive gets planned-action and a user without it gets locked-action. Only
            // allowed rows with a destination get available-action.
            var stateClass = available ? "available-action" : allowed ? "planned-action" : "locked-action";

            builder.OpenElement(28, "button");
            builder.AddAttribute(29, "class", "menu-row " + stateClass);
            builder.AddAttribute(30, "type", "button");
            // A disabled button cannot be clicked, and Navigate also ignores actions without a
            // destination, so planned rows stay inert either way.
            builder.AddAttribute(31, "disabled", !available);
            // The lambda captures the foreach variable, which is fresh for each iteration, so each
            // row navigates with its own action.
            builder.AddAttribute(32, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Navigate(action)));

            builder.OpenElement(33, "span");
            builder.AddAttribute(34, "class", "menu-icon");
            builder.OpenComponent<MaterialIcon>(35);
            builder.AddComponentParameter(36, "Name", action.Icon);
            builder.CloseComponent();
            builder.CloseElement();
            builder.AddMarkupContent(37, "\n                ");

            builder.OpenElement(38, "span");
            builder.OpenElement(39, "strong");
            builder.AddContent(40, action.Title);
            builder.CloseElement();
            builder.AddMarkupContent(41, "\n                    ");
            builder.OpenElement(42, "small");
            // Locked rows replace the description with a permission notice, so the user sees why
            // the row is disabled.
            builder.AddContent(43, allowed ? action.Description : "Your account does not have this permission");
            builder.CloseElement();
            builder.CloseElement();

            if (available)
            {
                builder.OpenComponent<MaterialIcon>(44);
                builder.AddComponentParameter(45, "Name", "chevron");
                builder.AddComponentParameter(46, "CssClass", "row-chevron");
                builder.CloseComponent();
            }
            else
            {
                builder.OpenElement(47, "span");
                builder.AddAttribute(48, "class", "menu-status");
                builder.AddContent(49, allowed ? "Planned" : "Locked");
                builder.CloseElement();
            }

            builder.CloseElement();
        }
        builder.CloseElement();

        builder.CloseElement();
    }

    /// <summary>
    /// Every listed permission must pass. An action with an empty Permissions list would count as
    /// allowed, because All returns true on an empty sequence.
    /// </summary>
    private bool IsAllowed(ModuleAction action) => action.Permissions.All(Session.HasPermission);
    private Task Navigate(ModuleAction action) => action.Destination is { } destination ? OnNavigate.InvokeAsync(destination) : Task.CompletedTask;
    /// <summary>
    /// Destination defaults to null, which marks the action as planned rather than navigable.
    /// </summary>
    private sealed record ModuleAction(string Icon, string Title, string Description, IReadOnlyList<string> Permissions, MobileDestination? Destination = null);
}
