/*
 * Renders a production-floor screen that lists production orders, shows one order's material
 * readiness and progress, and drives three server actions: starting a run, undoing a start, and
 * posting a finished-goods receipt. LoadAsync fetches the workbench orders and the active
 * production lines together, and every render derives the filtered, searched and area-grouped
 * queue from those two lists plus _filter and _search. Selecting an order opens its detail, from
 * which one of three overlay sheets (line inventory, run confirmation, completion report) can
 * open, each with its own loading, error and submitting flags that buttons and the system back
 * handler consult. Successful actions close their sheet, set _actionSuccess and reload, and the
 * reload reselects the same order by id. A one-minute timer and a back-navigation registration are
 * created on initialization and released in Dispose.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using ValleLin.Client;
using ValleLin.Core.Models;
using ValleLin.Mobile.Services;
using System.Globalization;
using System.Net.Http;

namespace ValleLin.Mobile.Components;

/// <summary>
/// Markup is built by hand in BuildRenderTree and its helpers. Each literal sequence number marks
/// one call site for the renderer's diffing, so the numbers must stay unchanged between renders and
/// distinct per call site. Inside loops the same number repeats for every item, which is expected.
/// </summary>
public class ProductionExecutionPage : ComponentBase, IDisposable
{
    /// <summary>
    /// Receives HandleSystemBack during initialization. The IDisposable it returns is kept in
    /// _backRegistration and disposed in Dispose, so the handler does not outlive the page.
    /// </summary>
    [Inject] private MobileBackNavigationService BackNavigation { get; set; } = null!;
    /// <summary>
    /// Holds the orders from the last successful workbench load and is replaced as a whole on each
    /// reload. _selectedOrder must be an instance taken from this list, because the order card's
    /// highlight compares by reference.
    /// </summary>
    private IReadOnlyList<ProductionStagingOrder> _orders = [];
    /// <summary>
    /// Source of every permission check on the page: action enablement, action hints, and whether
    /// the line-inventory trigger appears.
    /// </summary>
    [Inject] private MobileSession Session { get; set; } = null!;
    /// <summary>
    /// Carries the three write commands (start, undo start, completion). Its ExecuteAsync passes
    /// each callback a workflows client and a cancellation token.
    /// </summary>
    [Inject] private MobileProductionWorkflowClient ProductionWorkflows { get; set; } = null!;
    /// <summary>
    /// Carries the read calls: workbench orders, active production lines, line inventory snapshots
    /// and completion previews.
    /// </summary>
    [Inject] private MobileApiService Api { get; set; } = null!;
    /// <summary>
    /// Lookup table for LineFor, which uses it to find a line's parent location for area grouping
    /// and for search. It is reloaded together with _orders.
    /// </summary>
    private IReadOnlyList<ProductionLine> _productionLines = [];
    /// <summary>
    /// The server's snapshot time converted to local time. It is shown as "Updated h:mm tt" above
    /// the queue.
    /// </summary>
    private DateTime _generatedLocal = DateTime.Now;
    /// <summary>
    /// Paired with _clientReceivedUtc to estimate current server time without trusting the device
    /// clock's absolute value (see EstimatedServerUtc).
    /// </summary>
    private DateTime _serverGeneratedUtc = DateTime.UtcNow;
    private DateTime _clientReceivedUtc = DateTime.UtcNow;
    /// <summary>
    /// The default of Active makes the page open on running orders. Successful run transitions
    /// switch it so the changed order stays visible.
    /// </summary>
    private OrderFilter _filter = OrderFilter.Active;
    private string _search = string.Empty;
    private ProductionStagingOrder? _selectedOrder;
    /// <summary>
    /// Starts true so the first render shows the spinner. LoadAsync's guard still lets the first
    /// load through because _orders is empty at that point.
    /// </summary>
    private bool _loading = true;
    private string? _error;
    private bool _lineInventoryOpen;
    private bool _lineInventoryLoading;
    /// <summary>
    /// Records which order's inventory load currently owns _lineInventoryLoading. An earlier load
    /// finishing late therefore cannot clear the flag set by a newer one.
    /// </summary>
    private int _lineInventoryLoadingOrderId;
    private ProductionLineInventorySnapshot? _lineInventory;
    /// <summary>
    /// When non-null, the inventory sheet shows this one assignment instead of the summary. A
    /// reload re-finds it in the fresh snapshot by role, location and bin, and sets it to null if
    /// it is gone.
    /// </summary>
    private ProductionLineInventoryAssignment? _lineInventoryDetail;
    private string? _lineInventoryError;
    private bool _completionOpen;
    private bool _completionLoading;
    private bool _completionSubmitting;
    /// <summary>
    /// Null while a preview is loading or after a failed load. When it is null and nothing is
    /// loading, the completion sheet shows its error view with a retry button.
    /// </summary>
    private ProductionCompletionPreview? _completionPreview;
    /// <summary>
    /// The produced, rejected, batch and date fields are filled from the preview only when the
    /// sheet first opens (initializeValues true). A "Try again" refresh keeps what the user typed.
    /// </summary>
    private decimal _completionProduced;
    private decimal _completionRejected;
    private string _completionBatch = string.Empty;
    private DateTime _completionDate = DateTime.Today;
    private string? _completionError;
    /// <summary>
    /// Shared by run transitions and completions. It is cleared when another order is selected or
    /// another action opens, and shown in the detail's run-actions section.
    /// </summary>
    private string? _actionSuccess;
    private bool _runTransitionOpen;
    private bool _runTransitionSubmitting;
    /// <summary>
    /// Switches the sheet's copy, the submit button label and tone, whether a reason is required,
    /// and which command SubmitRunTransitionAsync sends.
    /// </summary>
    private bool _runTransitionIsUndo;
    private string _runTransitionReason = string.Empty;
    private string? _runTransitionError;
    /// <summary>
    /// Each of the two idempotency keys is generated once each time its sheet opens. A failed
    /// submit leaves the sheet open with the same key, so a retry sends the same key again.
    /// </summary>
    private string _completionIdempotencyKey = string.Empty;
    private string _runTransitionIdempotencyKey = string.Empty;
    /// <summary>
    /// Ticks once a minute only to re-render, so the "Started … ago" and elapsed values advance
    /// without a reload.
    /// </summary>
    private System.Threading.Timer? _elapsedTimer;
    private IDisposable? _backRegistration;

    /// <summary>
    /// Shows exactly one of three states: spinner, load error with retry, or the workspace. It then
    /// appends whichever sheets are open after that content, whatever the loading state. The run
    /// sheet also needs a selected order because it renders that order's details.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "section");
        builder.AddAttribute(1, "class", "page-stack production-floor-page");
        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "page-intro production-floor-heading");
        builder.AddMarkupContent(4, "<div><span class=\"kicker\">Line execution</span>\n            <h1>Production floor</h1></div>\n        ");
        builder.OpenElement(5, "button");
        builder.AddAttribute(6, "class", "icon-action");
        builder.AddAttribute(7, "type", "button");
        // Refresh calls LoadAsync and is disabled while _loading is set. LoadAsync also drops
        // overlapping calls once orders exist.
        builder.AddAttribute(8, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, LoadAsync));
        builder.AddAttribute(9, "disabled", _loading);
        builder.AddAttribute(10, "aria-label", "Refresh production orders");
        builder.OpenComponent<MaterialIcon>(11);
        builder.AddComponentParameter(12, "Name", "refresh");
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();

        if (_loading)
        {
            builder.AddMarkupContent(13, "<div class=\"loading-state\"><span class=\"spinner\"></span><span>Loading production floor…</span></div>");
        }
        else if (!string.IsNullOrWhiteSpace(_error))
        {
            builder.OpenElement(14, "div");
            builder.AddAttribute(15, "class", "screen-error");
            builder.AddAttribute(16, "role", "alert");
            builder.AddMarkupContent(17, "<strong>Production floor could not be loaded</strong>\n");
            builder.OpenElement(18, "span");
            builder.AddContent(19, _error);
            builder.CloseElement();
            builder.AddMarkupContent(20, "\n");
            builder.OpenElement(21, "button");
            builder.AddAttribute(22, "type", "button");
            builder.AddAttribute(23, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, LoadAsync));
            builder.AddContent(24, "Try again");
            builder.CloseElement();
            builder.CloseElement();
        }
        else
        {
            RenderWorkspace(builder);
        }

        // The sheets are not mutually exclusive in state, but the open methods close the other
        // sheets first, so normally only one is open.
        if (_lineInventoryOpen)
        {
            RenderLineInventorySheet(builder);
        }
        if (_runTransitionOpen && _selectedOrder is not null)
        {
            RenderRunTransitionSheet(builder, _selectedOrder);
        }
        if (_completionOpen)
        {
            RenderCompletionSheet(builder);
        }
        builder.CloseElement();
    }

    /// <summary>
    /// Lays out the queue beside the detail pane and adds a "detail-open" class whenever an order
    /// is selected. With no selection the detail pane shows a placeholder prompt.
    /// </summary>
    private void RenderWorkspace(RenderTreeBuilder builder)
    {
        builder.OpenElement(25, "div");
        builder.AddAttribute(26, "class", "production-workspace " + (_selectedOrder is null ? string.Empty : "detail-open"));
        builder.OpenElement(27, "aside");
        builder.AddAttribute(28, "class", "production-queue");
        builder.AddAttribute(29, "aria-label", "Production order queue");
        RenderQueue(builder);
        builder.CloseElement();
        builder.AddMarkupContent(161, "\n");
        builder.OpenElement(162, "section");
        builder.AddAttribute(163, "class", "production-detail");
        builder.AddAttribute(164, "aria-label", "Production order detail");
        if (_selectedOrder is null)
        {
            builder.OpenElement(165, "div");
            builder.AddAttribute(166, "class", "production-detail-placeholder");
            builder.OpenComponent<MaterialIcon>(167);
            builder.AddComponentParameter(168, "Name", "touch");
            builder.CloseComponent();
            builder.AddMarkupContent(169, "\n");
            builder.AddMarkupContent(170, "<strong>Select a production order</strong>\n");
            builder.AddMarkupContent(171, "<span>Review live material readiness, loaded lots, and the execution actions this companion will guide.</span>");
            builder.CloseElement();
        }
        else
        {
            RenderOrderDetail(builder, _selectedOrder);
        }
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Builds the search box, the filter chips, the summary count, and either an empty state or the
    /// orders grouped by area. FilteredOrders and QueueAreas are properties that rerun their
    /// queries on every read, so every count here reflects the current _filter and _search.
    /// </summary>
    private void RenderQueue(RenderTreeBuilder builder)
    {
        builder.OpenElement(30, "div");
        builder.AddAttribute(31, "class", "production-queue-tools");
        builder.OpenElement(32, "label");
        builder.AddAttribute(33, "class", "production-search");
        builder.OpenComponent<MaterialIcon>(34);
        builder.AddComponentParameter(35, "Name", "search");
        builder.CloseComponent();
        builder.AddMarkupContent(36, "\n");
        builder.OpenElement(37, "input");
        builder.AddAttribute(38, "value", _search);
        builder.AddAttribute(39, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, SearchChanged));
        builder.AddAttribute(40, "placeholder", "Order, item, or line");
        builder.AddAttribute(41, "aria-label", "Search production orders");
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(42, "\n");
        builder.OpenElement(43, "div");
        builder.AddAttribute(44, "class", "filter-strip production-filters");
        builder.AddAttribute(45, "role", "group");
        builder.AddAttribute(46, "aria-label", "Production status filter");
        // Enum.GetValues returns members in declared value order, so the chips appear as Running,
        // Ready, On Hold, All. Each foreach iteration has its own filter variable, so every chip's
        // lambda captures its own value.
        foreach (var filter in Enum.GetValues<OrderFilter>())
        {
            builder.OpenElement(47, "button");
            builder.AddAttribute(48, "class", FilterClass(filter));
            builder.AddAttribute(49, "type", "button");
            builder.AddAttribute(50, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SetFilter(filter)));
            builder.AddContent(51, FilterLabel(filter));
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.CloseElement();

        builder.AddMarkupContent(52, "\n");
        builder.OpenElement(53, "div");
        builder.AddAttribute(54, "class", "production-queue-summary");
        builder.OpenElement(55, "span");
        builder.AddContent(56, FilteredOrders.Count);
        builder.AddContent(57, " order");
        // Simple English pluralisation: 1 gives "1 order", and 0 or 2 give "0 orders" and "2
        // orders".
        builder.AddContent(58, FilteredOrders.Count == 1 ? string.Empty : "s");
        builder.CloseElement();
        builder.AddMarkupContent(59, "\n");
        builder.OpenElement(60, "small");
        builder.AddContent(61, "Updated ");
        builder.AddContent(62, _generatedLocal.ToString("h:mm tt"));
        builder.CloseElement();
        builder.CloseElement();

        // An empty result skips the area list entirely. The summary above still reads "0 orders".
        if (FilteredOrders.Count == 0)
        {
            builder.OpenElement(63, "div");
            builder.AddAttribute(64, "class", "empty-state production-empty");
            builder.OpenComponent<MaterialIcon>(65);
            builder.AddComponentParameter(66, "Name", "factory");
            builder.CloseComponent();
            builder.AddMarkupContent(67, "\n");
            builder.AddMarkupContent(68, "<strong>No matching production orders</strong>\n");
            builder.AddMarkupContent(69, "<span>Change the filter or refresh after an order is released.</span>");
            builder.CloseElement();
            return;
        }

        builder.OpenElement(70, "div");
        builder.AddAttribute(71, "class", "production-area-order-list");
        // Areas arrive sorted by path and then by name, and each carries its orders in
        // FilteredOrders' priority order.
        foreach (var area in QueueAreas)
        {
            builder.OpenElement(72, "section");
            builder.AddAttribute(73, "class", "production-area-orders");
            builder.OpenElement(74, "header");
            builder.AddAttribute(75, "class", "production-area-orders-heading");
            builder.OpenElement(76, "span");
            builder.OpenComponent<MaterialIcon>(77);
            builder.AddComponentParameter(78, "Name", "warehouse");
            builder.CloseComponent();
            builder.CloseElement();
            builder.AddMarkupContent(79, "\n");
            builder.OpenElement(80, "div");
            builder.AddMarkupContent(81, "<small>Production area</small>\n");
            builder.OpenElement(82, "strong");
            builder.AddContent(83, area.Name);
            builder.CloseElement();
            // AreaPath falls back to AreaName. An area without a separate path therefore shows
            // only its name rather than the same text twice.
            if (!string.IsNullOrWhiteSpace(area.Path) && !area.Path.Equals(area.Name, StringComparison.OrdinalIgnoreCase))
            {
                builder.OpenElement(84, "em");
                builder.AddContent(85, area.Path);
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.AddMarkupContent(86, "\n");
            builder.OpenElement(87, "b");
            builder.AddContent(88, area.Orders.Count);
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(89, "\n");
            builder.OpenElement(90, "div");
            builder.AddAttribute(91, "class", "production-order-list");
            foreach (var order in area.Orders)
            {
                RenderOrderCard(builder, order);
            }
            builder.CloseElement();
            builder.CloseElement();
        }
        builder.CloseElement();
    }

    /// <summary>
    /// Renders one order as a clickable card. The card shows the line, run status, item, document
    /// number, planned units, completed/planned units, progress bar and a required-shortage alert.
    /// Clicking it calls SelectOrder.
    /// </summary>
    private void RenderOrderCard(RenderTreeBuilder builder, ProductionStagingOrder order)
    {
        builder.OpenElement(92, "button");
        builder.AddAttribute(93, "type", "button");
        // Compares by reference, not by id. This works because LoadAsync reassigns _selectedOrder
        // to the matching instance from the freshly loaded _orders.
        builder.AddAttribute(94, "class", "production-order-card " + (ReferenceEquals(order, _selectedOrder) ? "selected" : string.Empty));
        builder.AddAttribute(95, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SelectOrder(order)));
        builder.OpenElement(96, "span");
        builder.AddAttribute(97, "class", "order-status-rail " + StatusTone(order));
        builder.CloseElement();
        builder.AddMarkupContent(98, "\n");
        builder.OpenElement(99, "span");
        builder.AddAttribute(100, "class", "order-card-copy");

        builder.OpenElement(101, "span");
        builder.AddAttribute(102, "class", "order-card-title");
        builder.OpenElement(103, "strong");
        builder.AddContent(104, DisplayLine(order));
        builder.CloseElement();
        builder.AddMarkupContent(105, "\n");
        builder.OpenElement(106, "em");
        builder.AddAttribute(107, "class", "status-chip " + StatusTone(order));
        builder.AddContent(108, RunStatus(order));
        builder.CloseElement();
        builder.CloseElement();

        builder.AddMarkupContent(109, "\n");
        builder.OpenElement(110, "span");
        builder.AddAttribute(111, "class", "order-product");
        builder.AddContent(112, order.ItemCode);
        builder.AddMarkupContent(113, " · ");
        builder.AddContent(114, order.ItemName);
        builder.CloseElement();

        builder.AddMarkupContent(115, "\n");
        builder.OpenElement(116, "span");
        builder.AddAttribute(117, "class", "order-card-meta");
        builder.OpenElement(118, "span");
        builder.OpenComponent<MaterialIcon>(119);
        builder.AddComponentParameter(120, "Name", "receipt");
        builder.CloseComponent();
        builder.AddContent(121, " PO #");
        builder.AddContent(122, order.DocNum);
        builder.CloseElement();
        builder.AddMarkupContent(123, "\n");
        builder.OpenElement(124, "span");
        builder.AddAttribute(125, "class", "order-planned-units");
        builder.OpenComponent<MaterialIcon>(126);
        builder.AddComponentParameter(127, "Name", "inventory");
        builder.CloseComponent();
        builder.AddContent(128, " ");
        builder.AddContent(129, order.PlannedQuantity.ToString("N2"));
        builder.AddContent(130, " units");
        builder.CloseElement();
        builder.CloseElement();

        builder.AddMarkupContent(131, "\n");
        builder.OpenElement(132, "span");
        builder.AddAttribute(133, "class", "order-run-summary");
        builder.OpenElement(134, "span");
        builder.OpenElement(135, "strong");
        builder.AddContent(136, order.CompletedQuantity.ToString("N2"));
        builder.AddContent(137, " / ");
        builder.AddContent(138, order.PlannedQuantity.ToString("N2"));
        builder.CloseElement();
        builder.AddContent(139, " completed units");
        builder.CloseElement();
        builder.AddMarkupContent(140, "\n");
        builder.OpenElement(141, "span");
        // Idle orders show percent complete, because they have no run time to report. Any other
        // execution status shows "Started X ago", or "Start time unavailable" when RunStartedUtc
        // is missing.
        builder.AddContent(142, order.ExecutionStatus == "Idle" ? $"{ProgressPercent(order):N0}%" : ElapsedLabel(order));
        builder.CloseElement();
        builder.CloseElement();

        builder.AddMarkupContent(143, "\n");
        builder.OpenElement(144, "span");
        builder.AddAttribute(145, "class", "order-progress");
        builder.AddAttribute(146, "aria-label", ProgressAriaLabel(order));
        builder.OpenElement(147, "span");
        // Uses the clamped width, so over-completion such as 150 of 120 fills the bar to 100%
        // while the aria label still reads 125 percent.
        builder.AddAttribute(148, "style", $"width: {ProgressBarWidth(order)}%");
        builder.CloseElement();
        builder.CloseElement();

        // RequiredShortageCount returns 0 whenever the order has no execution material state.
        // Planned-only orders therefore never show the shortage alert.
        if (RequiredShortageCount(order) > 0)
        {
            builder.OpenElement(149, "span");
            builder.AddAttribute(150, "class", "order-alert");
            builder.OpenComponent<MaterialIcon>(151);
            builder.AddComponentParameter(152, "Name", "warning");
            builder.CloseComponent();
            builder.AddContent(153, " ");
            builder.AddContent(154, RequiredShortageCount(order));
            builder.AddContent(155, " required material shortage");
            builder.AddContent(156, RequiredShortageCount(order) == 1 ? string.Empty : "s");
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.AddMarkupContent(157, "\n");
        builder.OpenComponent<MaterialIcon>(158);
        builder.AddComponentParameter(159, "Name", "chevron");
        builder.AddComponentParameter(160, "CssClass", "row-chevron");
        builder.CloseComponent();
        builder.CloseElement();
    }

    /// <summary>
    /// Renders the selected order's header, its progress card and, when applicable, the run
    /// actions, the line-inventory trigger, order-level diagnostics and the material lines. The
    /// diagnostics and actions are computed once per render and reused below.
    /// </summary>
    private void RenderOrderDetail(RenderTreeBuilder builder, ProductionStagingOrder selected)
    {
        var diagnostics = OrderOnlyDiagnostics(selected);
        var actions = PreviewActions(selected);

        builder.OpenElement(172, "button");
        builder.AddAttribute(173, "class", "back-button production-phone-back");
        builder.AddAttribute(174, "type", "button");
        builder.AddAttribute(175, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseDetail));
        builder.OpenComponent<MaterialIcon>(176);
        builder.AddComponentParameter(177, "Name", "back");
        builder.CloseComponent();
        builder.AddMarkupContent(178, " Orders\n");
        builder.CloseElement();

        builder.OpenElement(179, "div");
        builder.AddAttribute(180, "class", "production-order-heading");
        builder.OpenElement(181, "div");
        builder.AddAttribute(182, "class", "production-order-icon");
        builder.OpenComponent<MaterialIcon>(183);
        builder.AddComponentParameter(184, "Name", "factory");
        builder.CloseComponent();
        builder.CloseElement();
        builder.AddMarkupContent(185, "\n");
        builder.OpenElement(186, "div");
        builder.OpenElement(187, "span");
        builder.AddAttribute(188, "class", "kicker");
        builder.AddContent(189, "PO #");
        builder.AddContent(190, selected.DocNum);
        builder.AddMarkupContent(191, " · ");
        builder.AddContent(192, selected.ItemCode);
        builder.CloseElement();
        builder.AddMarkupContent(193, "\n");
        builder.OpenElement(194, "h2");
        builder.AddContent(195, selected.ItemName);
        builder.CloseElement();
        builder.AddMarkupContent(196, "\n");
        builder.OpenElement(197, "p");
        builder.AddContent(198, DisplayLine(selected));
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(199, "\n");
        builder.OpenElement(200, "em");
        builder.AddAttribute(201, "class", "status-chip " + StatusTone(selected));
        builder.AddContent(202, RunStatus(selected));
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(203, "section");
        builder.AddAttribute(204, "class", "run-progress-card");
        builder.OpenElement(205, "div");
        builder.AddAttribute(206, "class", "run-progress-heading");
        builder.OpenElement(207, "div");
        builder.AddMarkupContent(208, "<span>Production progress</span>\n");
        builder.OpenElement(209, "strong");
        builder.AddContent(210, selected.CompletedQuantity.ToString("N2"));
        builder.AddContent(211, " ");
        builder.OpenElement(212, "small");
        builder.AddContent(213, "of ");
        builder.AddContent(214, selected.PlannedQuantity.ToString("N2"));
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(215, "\n");
        builder.OpenElement(216, "em");
        builder.AddContent(217, ProgressPercent(selected).ToString("N0"));
        builder.AddContent(218, "%");
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(219, "\n");
        builder.OpenElement(220, "div");
        builder.AddAttribute(221, "class", "run-progress-track");
        builder.AddAttribute(222, "aria-label", ProgressAriaLabel(selected));
        builder.OpenElement(223, "span");
        builder.AddAttribute(224, "style", $"width: {ProgressBarWidth(selected)}%");
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(225, "\n");
        builder.OpenElement(226, "div");
        builder.AddAttribute(227, "class", "run-progress-facts");
        builder.OpenElement(228, "span");
        builder.AddMarkupContent(229, "<small>Good reported</small>");
        builder.OpenElement(230, "strong");
        builder.AddContent(231, selected.CompletedQuantity.ToString("N2"));
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(232, "\n");
        builder.OpenElement(233, "span");
        builder.AddMarkupContent(234, "<small>Rejected / waste</small>");
        builder.OpenElement(235, "strong");
        builder.AddContent(236, selected.RejectedQuantity.ToString("N2"));
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(237, "\n");
        builder.OpenElement(238, "span");
        builder.AddMarkupContent(239, "<small>Time since start</small>");
        builder.OpenElement(240, "strong");
        // ElapsedValue returns "Not started" for Idle orders without a start time and
        // "Unavailable" for other orders without one. Otherwise it returns a compact duration such
        // as "1d 2h".
        builder.AddContent(241, ElapsedValue(selected));
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        // The section also renders when there are no actions but a success message exists. A
        // message posted just before the order's state changes therefore stays visible after the
        // reload.
        if (actions.Count > 0 || !string.IsNullOrWhiteSpace(_actionSuccess))
        {
            builder.OpenElement(242, "section");
            builder.AddAttribute(243, "class", "execution-preview floor-actions");
            builder.AddMarkupContent(244, "<div class=\"production-section-title compact\"><div><h3>Run actions</h3></div></div>\n");
            builder.OpenElement(245, "div");
            builder.AddAttribute(246, "class", "execution-button-grid");
            foreach (var action in actions)
            {
                builder.OpenElement(247, "button");
                builder.AddAttribute(248, "type", "button");
                builder.AddAttribute(249, "class", "storm-button " + action.Tone);
                // A button is disabled when its action is not permitted for this order, or while a
                // completion preview is loading, a completion is posting, or a run transition is
                // submitting. This keeps actions from overlapping.
                builder.AddAttribute(250, "disabled", !CanExecute(action, selected) || _completionLoading || _completionSubmitting || _runTransitionSubmitting);
                // Both the action and the order are captured per button. ExecuteActionAsync then
                // re-checks permission inside the open methods, not only through the disabled
                // attribute.
                builder.AddAttribute(251, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ExecuteActionAsync(action, selected)));
                builder.OpenComponent<MaterialIcon>(252);
                builder.AddComponentParameter(253, "Name", action.Icon);
                builder.CloseComponent();
                builder.AddMarkupContent(254, "\n");
                builder.OpenElement(255, "span");
                builder.OpenElement(256, "strong");
                builder.AddContent(257, action.Label);
                builder.CloseElement();
                builder.OpenElement(258, "small");
                builder.AddContent(259, ActionHint(action));
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();
            if (!string.IsNullOrWhiteSpace(_actionSuccess))
            {
                builder.OpenElement(260, "div");
                builder.AddAttribute(261, "class", "completion-success");
                builder.AddAttribute(262, "role", "status");
                builder.OpenComponent<MaterialIcon>(263);
                builder.AddComponentParameter(264, "Name", "verified");
                builder.CloseComponent();
                builder.AddMarkupContent(265, "\n");
                builder.OpenElement(266, "span");
                builder.AddContent(267, _actionSuccess);
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();
        }

        // The inventory look needs both a production-zone location on the order and the
        // "inventory.view" permission. Without either, the trigger is omitted rather than shown
        // disabled.
        if (selected.ProductionZoneLocationId.HasValue && Session.HasPermission("inventory.view"))
        {
            builder.OpenElement(268, "button");
            builder.AddAttribute(269, "class", "line-inventory-trigger");
            builder.AddAttribute(270, "type", "button");
            builder.AddAttribute(271, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenLineInventoryAsync(selected)));
            builder.OpenElement(272, "span");
            builder.AddAttribute(273, "class", "line-inventory-trigger-icon");
            builder.OpenComponent<MaterialIcon>(274);
            builder.AddComponentParameter(275, "Name", "inventory");
            builder.CloseComponent();
            builder.CloseElement();
            builder.AddMarkupContent(276, "\n");
            builder.AddMarkupContent(277, "<span><small>Assigned inputs &amp; outputs</small><strong>Quick inventory look</strong></span>\n");
            builder.OpenComponent<MaterialIcon>(278);
            builder.AddComponentParameter(279, "Name", "chevron");
            builder.AddComponentParameter(280, "CssClass", "row-chevron");
            builder.CloseComponent();
            builder.CloseElement();
        }

        // Only diagnostics not already attached to a material line are listed, and
        // OrderOnlyDiagnostics caps them at four.
        if (diagnostics.Count > 0)
        {
            builder.OpenElement(281, "section");
            builder.AddAttribute(282, "class", "production-diagnostics");
            builder.AddAttribute(283, "role", "status");
            builder.OpenElement(284, "div");
            builder.OpenComponent<MaterialIcon>(285);
            builder.AddComponentParameter(286, "Name", "warning");
            builder.CloseComponent();
            builder.AddMarkupContent(287, "<strong>Order diagnostics</strong>");
            builder.CloseElement();
            foreach (var diagnostic in diagnostics)
            {
                builder.OpenElement(288, "p");
                builder.AddContent(289, diagnostic);
                builder.CloseElement();
            }
            builder.CloseElement();
        }

        builder.OpenElement(290, "div");
        builder.AddAttribute(291, "class", "production-section-title");
        builder.AddMarkupContent(292, "<div><span class=\"kicker\">Server calculated</span><h3>Materials</h3></div>\n");
        builder.OpenElement(293, "button");
        builder.AddAttribute(294, "class", "text-button");
        builder.AddAttribute(295, "type", "button");
        builder.AddAttribute(296, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, LoadAsync));
        builder.AddContent(297, "Refresh");
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(298, "div");
        builder.AddAttribute(299, "class", "production-material-list");
        // Material lines are shown in LineNum order regardless of the order in which the server
        // returned them.
        foreach (var line in selected.Lines.OrderBy(line => line.LineNum))
        {
            RenderMaterialLine(builder, selected, line);
        }
        builder.CloseElement();
    }

    /// <summary>
    /// Renders one BOM line: a tone and status chip, an availability bar, four quantity columns in
    /// the line's unit, a "Missing" warning, and up to three loaded lots.
    /// </summary>
    private void RenderMaterialLine(RenderTreeBuilder builder, ProductionStagingOrder selected, ProductionStagingMaterialLine line)
    {
        builder.OpenElement(300, "article");
        builder.AddAttribute(301, "class", "production-material-card " + MaterialTone(selected, line));
        builder.OpenElement(302, "div");
        builder.AddAttribute(303, "class", "material-card-heading");
        builder.OpenElement(304, "div");
        builder.OpenElement(305, "span");
        builder.AddAttribute(306, "class", "material-line-number");
        builder.AddContent(307, "Line ");
        builder.AddContent(308, line.LineNum);
        builder.CloseElement();
        builder.AddMarkupContent(309, "\n");
        builder.OpenElement(310, "strong");
        builder.AddContent(311, line.ProposedItemCode);
        builder.CloseElement();
        builder.AddMarkupContent(312, "\n");
        builder.OpenElement(313, "small");
        builder.AddContent(314, line.ProposedItemName);
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(315, "\n");
        builder.OpenElement(316, "em");
        builder.AddAttribute(317, "class", "status-chip " + MaterialTone(selected, line));
        builder.AddContent(318, MaterialStatus(selected, line));
        builder.CloseElement();
        builder.CloseElement();

        builder.AddMarkupContent(319, "\n");
        builder.OpenElement(320, "div");
        builder.AddAttribute(321, "class", "material-progress");
        builder.AddAttribute(322, "aria-label", "Material availability");
        builder.OpenElement(323, "span");
        builder.AddAttribute(324, "style", $"width: {MaterialProgress(line)}%");
        builder.CloseElement();
        builder.CloseElement();

        builder.AddMarkupContent(325, "\n");
        builder.OpenElement(326, "div");
        builder.AddAttribute(327, "class", "material-quantity-grid");
        builder.OpenElement(328, "span");
        builder.AddMarkupContent(329, "<small>Required</small>");
        builder.OpenElement(330, "strong");
        builder.AddContent(331, Quantity(line.RequiredQuantity, line.UomCode));
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(332, "\n");
        builder.OpenElement(333, "span");
        builder.AddMarkupContent(334, "<small>Issued</small>");
        builder.OpenElement(335, "strong");
        builder.AddContent(336, Quantity(line.IssuedQuantity, line.UomCode));
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(337, "\n");
        builder.OpenElement(338, "span");
        builder.AddMarkupContent(339, "<small>In inputs</small>");
        builder.OpenElement(340, "strong");
        builder.AddContent(341, Quantity(line.StagedQuantity, line.UomCode));
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(342, "\n");
        builder.OpenElement(343, "span");
        builder.AddMarkupContent(344, "<small>Loaded</small>");
        builder.OpenElement(345, "strong");
        builder.AddContent(346, Quantity(line.RemainingLoadedQuantity, line.UomCode));
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        // The shortage warning needs both execution material state and a remaining-to-stage amount
        // above the epsilon. Optional lines with a remainder show it too, even though their chip
        // reads "Optional".
        if (HasExecutionMaterialState(selected) && line.RemainingToStageQuantity > QuantityEpsilon)
        {
            builder.OpenElement(347, "div");
            builder.AddAttribute(348, "class", "material-shortage");
            builder.OpenComponent<MaterialIcon>(349);
            builder.AddComponentParameter(350, "Name", "warning");
            builder.CloseComponent();
            builder.AddContent(351, " Missing ");
            builder.AddContent(352, Quantity(line.RemainingToStageQuantity, line.UomCode));
            builder.CloseElement();
        }

        if (line.LoadedMaterials.Count > 0)
        {
            builder.OpenElement(353, "div");
            builder.AddAttribute(354, "class", "material-lot-row");
            // Only lots with remaining quantity above the epsilon are listed, capped at three. If
            // every lot is used up, the lot row renders empty.
            foreach (var loaded in line.LoadedMaterials.Where(lot => lot.RemainingQuantity > QuantityEpsilon).Take(3))
            {
                builder.OpenElement(355, "span");
                builder.AddAttribute(356, "title", $"Loaded lot {loaded.LoadedLotId}");
                // Falls back to "Lot {id}" when a lot has no batch number. The title attribute
                // always carries the lot id.
                builder.AddContent(357, string.IsNullOrWhiteSpace(loaded.BatchNumber) ? $"Lot {loaded.LoadedLotId}" : loaded.BatchNumber);
                builder.AddMarkupContent(358, "\n · ");
                builder.AddContent(359, loaded.RemainingQuantity.ToString("N2"));
                builder.AddContent(360, " ");
                builder.AddContent(361, loaded.UomCode);
                builder.CloseElement();
            }
            builder.CloseElement();
        }
        builder.CloseElement();
    }

    /// <summary>
    /// Renders the inventory sheet over a backdrop; clicking the backdrop closes the sheet. The
    /// header switches between summary and single-location titles, and the body shows, in order of
    /// precedence: loading, error, detail, summary, or nothing if no snapshot exists yet.
    /// </summary>
    private void RenderLineInventorySheet(RenderTreeBuilder builder)
    {
        builder.OpenElement(362, "div");
        builder.AddAttribute(363, "class", "line-inventory-backdrop");
        builder.AddAttribute(364, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseLineInventory));
        builder.OpenElement(365, "section");
        builder.AddAttribute(366, "class", "line-inventory-sheet");
        builder.AddAttribute(367, "role", "dialog");
        builder.AddAttribute(368, "aria-modal", "true");
        builder.AddAttribute(369, "aria-label", "Assigned line inventory");
        // Stops clicks inside the sheet from bubbling to the backdrop's onclick. Without this, any
        // tap inside the sheet would close it.
        builder.AddEventStopPropagationAttribute(370, "onclick", true);

        builder.OpenElement(371, "header");
        builder.AddAttribute(372, "class", "line-inventory-sheet-heading");
        builder.OpenElement(373, "div");
        builder.OpenElement(374, "span");
        builder.AddAttribute(375, "class", "kicker");
        builder.AddContent(376, _lineInventoryDetail is null ? "Live assigned inventory" : "Location inventory");
        builder.CloseElement();
        builder.AddMarkupContent(377, "\n");
        builder.OpenElement(378, "h2");
        // The title prefers the open location's name, then the snapshot's line name, then the
        // selected order's line. The last option dereferences _selectedOrder and relies on the
        // sheet only being opened from a selected order.
        builder.AddContent(379, _lineInventoryDetail?.LocationName ?? _lineInventory?.ProductionLineName ?? DisplayLine(_selectedOrder!));
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(380, "\n");
        builder.OpenElement(381, "div");
        builder.AddAttribute(382, "class", "line-inventory-sheet-actions");
        // The back arrow appears only in the single-location view. It returns to the summary
        // without reloading.
        if (_lineInventoryDetail is not null)
        {
            builder.OpenElement(383, "button");
            builder.AddAttribute(384, "type", "button");
            builder.AddAttribute(385, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseLineInventoryDetail));
            builder.AddAttribute(386, "aria-label", "Back to assigned inventory summary");
            builder.OpenComponent<MaterialIcon>(387);
            builder.AddComponentParameter(388, "Name", "back");
            builder.CloseComponent();
            builder.CloseElement();
        }
        builder.OpenElement(389, "button");
        builder.AddAttribute(390, "type", "button");
        builder.AddAttribute(391, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, RefreshLineInventoryAsync));
        builder.AddAttribute(392, "disabled", _lineInventoryLoading);
        builder.AddAttribute(393, "aria-label", "Refresh line inventory");
        builder.OpenComponent<MaterialIcon>(394);
        builder.AddComponentParameter(395, "Name", "refresh");
        builder.CloseComponent();
        builder.CloseElement();
        builder.AddMarkupContent(396, "\n");
        builder.OpenElement(397, "button");
        builder.AddAttribute(398, "type", "button");
        builder.AddAttribute(399, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseLineInventory));
        builder.AddAttribute(400, "aria-label", "Close line inventory");
        builder.AddContent(401, "×");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        // Loading wins over everything, so a refresh hides the current snapshot behind the spinner
        // until the new one arrives or fails.
        if (_lineInventoryLoading)
        {
            builder.AddMarkupContent(402, "<div class=\"loading-state line-inventory-loading\"><span class=\"spinner\"></span><span>Checking assigned inventory…</span></div>");
        }
        else if (!string.IsNullOrWhiteSpace(_lineInventoryError))
        {
            builder.OpenElement(403, "div");
            builder.AddAttribute(404, "class", "screen-error line-inventory-error");
            builder.AddAttribute(405, "role", "alert");
            builder.AddMarkupContent(406, "<strong>Line inventory could not be loaded</strong>\n");
            builder.OpenElement(407, "span");
            builder.AddContent(408, _lineInventoryError);
            builder.CloseElement();
            builder.AddMarkupContent(409, "\n");
            builder.OpenElement(410, "button");
            builder.AddAttribute(411, "type", "button");
            builder.AddAttribute(412, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, RefreshLineInventoryAsync));
            builder.AddContent(413, "Try again");
            builder.CloseElement();
            builder.CloseElement();
        }
        else if (_lineInventory is not null && _lineInventoryDetail is not null)
        {
            RenderLineInventoryDetail(builder, _lineInventory, _lineInventoryDetail);
        }
        else if (_lineInventory is not null)
        {
            RenderLineInventorySummary(builder, _lineInventory);
        }
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Lists every lot in one assigned location, then a footer with the snapshot time. It is static
    /// because it reads only its arguments.
    /// </summary>
    private static void RenderLineInventoryDetail(
        RenderTreeBuilder builder,
        ProductionLineInventorySnapshot inventory,
        ProductionLineInventoryAssignment detail)
    {
        builder.OpenElement(414, "div");
        builder.AddAttribute(415, "class", "line-inventory-scroll line-inventory-detail");
        builder.OpenElement(416, "div");
        builder.AddAttribute(417, "class", "line-inventory-detail-context");
        builder.OpenElement(418, "span");
        builder.AddContent(419, RoleLabel(detail.Role));
        builder.CloseElement();
        builder.AddMarkupContent(420, "\n");
        builder.OpenElement(421, "strong");
        // A null BinId means the assignment covers the whole location, so "All bins" is shown
        // instead of a bin code.
        builder.AddContent(422, detail.BinId.HasValue ? "Bin " + detail.BinCode : "All bins");
        builder.CloseElement();
        builder.CloseElement();

        if (detail.Lots.Count == 0)
        {
            builder.AddMarkupContent(423, "<div class=\"line-inventory-empty\">This location is currently empty.</div>");
        }
        else
        {
            builder.OpenElement(424, "div");
            builder.AddAttribute(425, "class", "line-inventory-detail-lots");
            // Lots are sorted by item code (case-insensitive), then expiration date, then lot id.
            // Lots without an expiration date sort before dated ones because a null nullable
            // compares lowest.
            foreach (var detailLot in detail.Lots
                .OrderBy(lot => lot.ItemCode, StringComparer.OrdinalIgnoreCase)
                .ThenBy(lot => lot.ExpirationDateUtc)
                .ThenBy(lot => lot.LotId))
            {
                builder.OpenElement(426, "article");
                builder.AddAttribute(427, "class", "line-inventory-detail-lot");
                builder.OpenElement(428, "header");
                builder.OpenElement(429, "span");
                builder.OpenElement(430, "strong");
                builder.AddContent(431, detailLot.ItemCode);
                builder.CloseElement();
                builder.OpenElement(432, "small");
                builder.AddContent(433, detailLot.ItemName);
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(434, "\n");
                builder.OpenElement(435, "strong");
                builder.AddContent(436, Quantity(detailLot.QuantityOnHand, detailLot.UomCode));
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(437, "\n");
                builder.OpenElement(438, "dl");
                builder.OpenElement(439, "div");
                builder.AddMarkupContent(440, "<dt>Lot / batch</dt>");
                builder.OpenElement(441, "dd");
                builder.AddContent(442, string.IsNullOrWhiteSpace(detailLot.BatchNumber) ? $"Lot {detailLot.LotId}" : detailLot.BatchNumber);
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(443, "\n");
                builder.OpenElement(444, "div");
                builder.AddMarkupContent(445, "<dt>Bin</dt>");
                builder.OpenElement(446, "dd");
                builder.AddContent(447, string.IsNullOrWhiteSpace(detailLot.BinCode) ? "Unbinned" : detailLot.BinCode);
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(448, "\n");
                builder.OpenElement(449, "div");
                builder.AddMarkupContent(450, "<dt>Quality</dt>");
                builder.OpenElement(451, "dd");
                builder.AddContent(452, string.IsNullOrWhiteSpace(detailLot.QualityStatusName) ? "Not set" : detailLot.QualityStatusName);
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(453, "\n");
                builder.OpenElement(454, "div");
                builder.AddMarkupContent(455, "<dt>Best by</dt>");
                builder.OpenElement(456, "dd");
                // Expiration dates are stored in UTC and converted to local time before
                // formatting, so a value near midnight UTC can show the neighbouring calendar day
                // locally.
                builder.AddContent(457, detailLot.ExpirationDateUtc?.ToLocalTime().ToString("MMM d, yyyy") ?? "Not set");
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.AddMarkupContent(458, "\n");
        builder.OpenElement(459, "footer");
        builder.AddAttribute(460, "class", "line-inventory-sheet-footer");
        builder.AddContent(461, "Updated ");
        builder.AddContent(462, inventory.GeneratedUtc.ToLocalTime().ToString("h:mm:ss tt"));
        builder.CloseElement();
    }

    /// <summary>
    /// Shows two fixed sections, material inputs and then finished-goods outputs. Each lists its
    /// assigned locations with per-item totals and a button into the detail view. Assignments with
    /// any other role string never appear in this summary.
    /// </summary>
    private void RenderLineInventorySummary(RenderTreeBuilder builder, ProductionLineInventorySnapshot inventory)
    {
        builder.OpenElement(463, "div");
        builder.AddAttribute(464, "class", "line-inventory-scroll");
        foreach (var role in new[] { "MaterialInput", "FinishedGoodsOutput" })
        {
            // InventoryAssignments filters the snapshot by role case-insensitively and sorts by
            // priority, then location name.
            var assignments = InventoryAssignments(role);
            var isInput = role == "MaterialInput";
            builder.OpenElement(465, "section");
            builder.AddAttribute(466, "class", "line-inventory-role");
            builder.OpenElement(467, "div");
            builder.AddAttribute(468, "class", "line-inventory-role-heading");
            builder.OpenElement(469, "span");
            builder.OpenComponent<MaterialIcon>(470);
            builder.AddComponentParameter(471, "Name", isInput ? "receive" : "issue");
            builder.CloseComponent();
            builder.CloseElement();
            builder.AddMarkupContent(472, "\n");
            builder.OpenElement(473, "div");
            builder.OpenElement(474, "small");
            builder.AddContent(475, isInput ? "Material inputs" : "Finished-goods outputs");
            builder.CloseElement();
            builder.AddMarkupContent(476, "\n");
            builder.OpenElement(477, "strong");
            // Counts distinct items across all locations of the role, so an item stored in two
            // input locations counts once.
            builder.AddContent(478, DistinctItemCount(assignments));
            builder.AddContent(479, " item code");
            builder.AddContent(480, DistinctItemCount(assignments) == 1 ? string.Empty : "s");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            if (assignments.Count == 0)
            {
                builder.OpenElement(481, "div");
                builder.AddAttribute(482, "class", "line-inventory-empty");
                builder.AddContent(483, "No usable ");
                builder.AddContent(484, isInput ? "input" : "output");
                builder.AddContent(485, " locations are available.");
                builder.CloseElement();
            }
            else
            {
                foreach (var assignment in assignments)
                {
                    builder.OpenElement(486, "article");
                    builder.AddAttribute(487, "class", "line-inventory-location");
                    builder.OpenElement(488, "header");
                    builder.OpenElement(489, "div");
                    builder.OpenElement(490, "strong");
                    builder.AddContent(491, assignment.LocationName);
                    builder.CloseElement();
                    builder.AddMarkupContent(492, "\n");
                    builder.OpenElement(493, "span");
                    builder.AddContent(494, assignment.BinId.HasValue ? "Bin " + assignment.BinCode : "All bins");
                    builder.CloseElement();
                    builder.CloseElement();
                    if (assignment.IsDefault)
                    {
                        builder.AddMarkupContent(495, "<em>Default</em>");
                    }
                    builder.CloseElement();

                    // An assignment with no lots still renders, with an "Assigned and currently
                    // empty" note, so the user can see the location exists.
                    if (assignment.Lots.Count == 0)
                    {
                        builder.AddMarkupContent(496, "<p class=\"line-inventory-empty compact\">Assigned and currently empty.</p>");
                    }
                    else
                    {
                        builder.OpenElement(497, "div");
                        builder.AddAttribute(498, "class", "line-inventory-lots line-inventory-totals");
                        // Lots are collapsed into one row per item and unit, with quantities
                        // summed (see InventoryTotals).
                        foreach (var total in InventoryTotals(assignment))
                        {
                            builder.OpenElement(499, "div");
                            builder.AddAttribute(500, "class", "line-inventory-lot");
                            builder.OpenElement(501, "span");
                            builder.OpenElement(502, "strong");
                            builder.AddContent(503, total.ItemCode);
                            builder.CloseElement();
                            builder.AddMarkupContent(504, "\n");
                            builder.OpenElement(505, "small");
                            builder.AddContent(506, total.ItemName);
                            builder.CloseElement();
                            builder.CloseElement();
                            builder.AddMarkupContent(507, "\n");
                            builder.OpenElement(508, "span");
                            builder.AddAttribute(509, "class", "line-inventory-lot-quantity");
                            builder.OpenElement(510, "strong");
                            builder.AddContent(511, Quantity(total.QuantityOnHand, total.UomCode));
                            builder.CloseElement();
                            builder.CloseElement();
                            builder.CloseElement();
                        }
                        builder.CloseElement();
                    }

                    builder.OpenElement(512, "button");
                    builder.AddAttribute(513, "class", "line-inventory-detail-button");
                    builder.AddAttribute(514, "type", "button");
                    // Passes the assignment instance from the current snapshot.
                    // LoadLineInventoryAsync later re-finds the equivalent instance by key after a
                    // refresh.
                    builder.AddAttribute(515, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenLineInventoryDetail(assignment)));
                    builder.AddMarkupContent(516, "<span>Detailed view</span>\n");
                    builder.OpenComponent<MaterialIcon>(517);
                    builder.AddComponentParameter(518, "Name", "chevron");
                    builder.CloseComponent();
                    builder.CloseElement();
                    builder.CloseElement();
                }
            }
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.AddMarkupContent(519, "\n");
        builder.OpenElement(520, "footer");
        builder.AddAttribute(521, "class", "line-inventory-sheet-footer");
        builder.AddContent(522, "Updated ");
        builder.AddContent(523, inventory.GeneratedUtc.ToLocalTime().ToString("h:mm:ss tt"));
        builder.CloseElement();
    }

    /// <summary>
    /// Renders the confirmation sheet for either starting a run or undoing a start. The order
    /// summary, any inline error and mode-specific copy are shared; undo adds a required reason
    /// textarea. Every close path is disabled or ignored while a submit is running.
    /// </summary>
    private void RenderRunTransitionSheet(RenderTreeBuilder builder, ProductionStagingOrder selected)
    {
        builder.OpenElement(524, "div");
        builder.AddAttribute(525, "class", "completion-report-backdrop");
        // The backdrop routes to CloseRunTransition, which returns immediately while submitting. A
        // stray tap therefore cannot close the sheet mid-request.
        builder.AddAttribute(526, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseRunTransition));
        builder.OpenElement(527, "section");
        builder.AddAttribute(528, "class", "completion-report-sheet run-transition-sheet");
        builder.AddAttribute(529, "role", "dialog");
        builder.AddAttribute(530, "aria-modal", "true");
        builder.AddAttribute(531, "aria-label", _runTransitionIsUndo ? "Undo production run start" : "Start production run");
        builder.AddEventStopPropagationAttribute(532, "onclick", true);

        builder.OpenElement(533, "header");
        builder.AddAttribute(534, "class", "completion-report-heading");
        builder.OpenElement(535, "div");
        builder.AddMarkupContent(536, "<span class=\"kicker\">Production run</span>\n");
        builder.OpenElement(537, "h2");
        builder.AddContent(538, _runTransitionIsUndo ? "Undo this start?" : "Start this run?");
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(539, "\n");
        builder.OpenElement(540, "button");
        builder.AddAttribute(541, "type", "button");
        builder.AddAttribute(542, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseRunTransition));
        builder.AddAttribute(543, "disabled", _runTransitionSubmitting);
        builder.AddAttribute(544, "aria-label", "Close run confirmation");
        builder.AddContent(545, "×");
        builder.CloseElement();
        builder.CloseElement();

        builder.AddMarkupContent(546, "\n");
        builder.OpenElement(547, "div");
        builder.AddAttribute(548, "class", "completion-report-scroll run-transition-content");
        builder.OpenElement(549, "div");
        builder.AddAttribute(550, "class", "completion-product");
        builder.OpenElement(551, "span");
        builder.OpenElement(552, "small");
        builder.AddContent(553, "PO #");
        builder.AddContent(554, selected.DocNum);
        builder.CloseElement();
        builder.OpenElement(555, "strong");
        builder.AddContent(556, selected.ItemCode);
        builder.CloseElement();
        builder.OpenElement(557, "em");
        builder.AddContent(558, DisplayLine(selected));
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        if (!string.IsNullOrWhiteSpace(_runTransitionError))
        {
            builder.OpenElement(559, "div");
            builder.AddAttribute(560, "class", "completion-inline-error");
            builder.AddAttribute(561, "role", "alert");
            builder.OpenComponent<MaterialIcon>(562);
            builder.AddComponentParameter(563, "Name", "warning");
            builder.CloseComponent();
            builder.OpenElement(564, "span");
            builder.AddContent(565, _runTransitionError);
            builder.CloseElement();
            builder.CloseElement();
        }

        if (_runTransitionIsUndo)
        {
            builder.AddMarkupContent(566, "<p class=\"run-transition-copy\">STORM will return any loaded-but-unissued material, release this order's commitments, clear its start time, and make the line available for another Released order.</p>\n");
            builder.OpenElement(567, "label");
            builder.AddAttribute(568, "class", "run-transition-reason");
            builder.AddMarkupContent(569, "<span>Reason</span>\n");
            builder.OpenElement(570, "textarea");
            builder.AddAttribute(571, "maxlength", "1000");
            builder.AddAttribute(572, "rows", "3");
            builder.AddAttribute(573, "disabled", _runTransitionSubmitting);
            builder.AddAttribute(574, "value", BindConverter.FormatValue(_runTransitionReason));
            // The binder writes each keystroke into _runTransitionReason. SetUpdatesAttributeName
            // tells the renderer that the browser changes "value" itself, so diffing does not
            // overwrite what the user is typing.
            builder.AddAttribute(575, "oninput", EventCallback.Factory.CreateBinder(this, (string value) => _runTransitionReason = value, _runTransitionReason));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(576, "\n");
            builder.AddMarkupContent(577, "<p class=\"completion-report-note\">This is allowed only before any production issue, waste, or finished-goods receipt has posted. Runs with posted work must use Hold or Finish &amp; Close.</p>");
        }
        else
        {
            builder.AddMarkupContent(578, "<p class=\"run-transition-copy\">STORM will recheck the released order, current material authority, and whether this production line is free before starting it.</p>\n");
            builder.AddMarkupContent(579, "<p class=\"completion-report-note\">A shortage or another active order on this line will stop the action without changing the run.</p>");
        }
        builder.CloseElement();

        builder.AddMarkupContent(580, "\n");
        builder.OpenElement(581, "footer");
        builder.AddAttribute(582, "class", "completion-report-actions");
        builder.OpenElement(583, "button");
        builder.AddAttribute(584, "type", "button");
        builder.AddAttribute(585, "class", "completion-cancel");
        builder.AddAttribute(586, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseRunTransition));
        builder.AddAttribute(587, "disabled", _runTransitionSubmitting);
        builder.AddContent(588, "Cancel");
        builder.CloseElement();
        builder.AddMarkupContent(589, "\n");
        builder.OpenElement(590, "button");
        builder.AddAttribute(591, "type", "button");
        builder.AddAttribute(592, "class", "completion-submit " + (_runTransitionIsUndo ? "danger" : string.Empty));
        builder.AddAttribute(593, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SubmitRunTransitionAsync));
        // CanSubmitRunTransition requires a non-blank reason in undo mode. Clearing the textarea
        // therefore disables "Return to idle".
        builder.AddAttribute(594, "disabled", !CanSubmitRunTransition);
        if (_runTransitionSubmitting)
        {
            builder.AddMarkupContent(595, "<span class=\"spinner compact\"></span>");
        }
        builder.OpenElement(596, "span");
        builder.AddContent(597, _runTransitionSubmitting ? "Working..." : _runTransitionIsUndo ? "Return to idle" : "Start run");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Renders the finished-goods report sheet. It shows a spinner while the preview loads, an
    /// error view with retry when no preview is available, and otherwise the form. The close button
    /// and backdrop are ignored while posting.
    /// </summary>
    private void RenderCompletionSheet(RenderTreeBuilder builder)
    {
        builder.OpenElement(598, "div");
        builder.AddAttribute(599, "class", "completion-report-backdrop");
        builder.AddAttribute(600, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseCompletion));
        builder.OpenElement(601, "section");
        builder.AddAttribute(602, "class", "completion-report-sheet");
        builder.AddAttribute(603, "role", "dialog");
        builder.AddAttribute(604, "aria-modal", "true");
        builder.AddAttribute(605, "aria-label", "Report finished goods");
        builder.AddEventStopPropagationAttribute(606, "onclick", true);

        builder.OpenElement(607, "header");
        builder.AddAttribute(608, "class", "completion-report-heading");
        builder.AddMarkupContent(609, "<div><span class=\"kicker\">Production receipt</span>\n                        <h2>Report finished goods</h2></div>\n");
        builder.OpenElement(610, "button");
        builder.AddAttribute(611, "type", "button");
        builder.AddAttribute(612, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseCompletion));
        builder.AddAttribute(613, "disabled", _completionSubmitting);
        builder.AddAttribute(614, "aria-label", "Close report finished goods");
        builder.AddContent(615, "×");
        builder.CloseElement();
        builder.CloseElement();

        if (_completionLoading)
        {
            builder.AddMarkupContent(616, "<div class=\"loading-state completion-report-loading\"><span class=\"spinner\"></span><span>Checking current material authority...</span></div>");
        }
        else if (_completionPreview is null)
        {
            builder.OpenElement(617, "div");
            builder.AddAttribute(618, "class", "screen-error completion-report-error");
            builder.AddAttribute(619, "role", "alert");
            builder.AddMarkupContent(620, "<strong>Report could not be prepared</strong>\n");
            builder.OpenElement(621, "span");
            builder.AddContent(622, _completionError);
            builder.CloseElement();
            builder.AddMarkupContent(623, "\n");
            builder.OpenElement(624, "button");
            builder.AddAttribute(625, "type", "button");
            builder.AddAttribute(626, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, RefreshCompletionPreviewAsync));
            builder.AddContent(627, "Try again");
            builder.CloseElement();
            builder.CloseElement();
        }
        else
        {
            RenderCompletionForm(builder, _completionPreview);
        }
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Renders the report form: the output item and its maximum, any inline error, four bound
    /// inputs, the server-chosen destination, and cancel and post buttons. All inputs are disabled
    /// while posting.
    /// </summary>
    private void RenderCompletionForm(RenderTreeBuilder builder, ProductionCompletionPreview preview)
    {
        builder.OpenElement(628, "div");
        builder.AddAttribute(629, "class", "completion-report-scroll");
        builder.OpenElement(630, "div");
        builder.AddAttribute(631, "class", "completion-product");
        builder.OpenElement(632, "span");
        builder.OpenElement(633, "small");
        builder.AddContent(634, "PO #");
        builder.AddContent(635, preview.DocNum);
        builder.CloseElement();
        builder.OpenElement(636, "strong");
        builder.AddContent(637, preview.OutputItemCode);
        builder.CloseElement();
        builder.OpenElement(638, "em");
        builder.AddContent(639, preview.OutputItemName);
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(640, "\n");
        builder.OpenElement(641, "span");
        builder.AddAttribute(642, "class", "completion-report-limit");
        builder.AddMarkupContent(643, "<small>Max available now</small>");
        builder.OpenElement(644, "strong");
        // Shows the material-limited maximum only when the preview has required material lines,
        // matching the upper bound enforced in CanSubmitCompletion.
        builder.AddContent(645, CompletionMaximumDisplay);
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        if (!string.IsNullOrWhiteSpace(_completionError))
        {
            builder.OpenElement(646, "div");
            builder.AddAttribute(647, "class", "completion-inline-error");
            builder.AddAttribute(648, "role", "alert");
            builder.OpenComponent<MaterialIcon>(649);
            builder.AddComponentParameter(650, "Name", "warning");
            builder.CloseComponent();
            builder.OpenElement(651, "span");
            builder.AddContent(652, _completionError);
            builder.CloseElement();
            builder.CloseElement();
        }

        builder.OpenElement(653, "div");
        builder.AddAttribute(654, "class", "completion-fields");

        builder.OpenElement(655, "label");
        builder.AddMarkupContent(656, "<span>Good quantity</span>\n");
        builder.OpenElement(657, "input");
        builder.AddAttribute(658, "type", "number");
        builder.AddAttribute(659, "inputmode", "decimal");
        builder.AddAttribute(660, "min", "0");
        // The step follows the output unit's decimal precision, for example "0.01" for two
        // decimals, so the browser's spinner moves in valid increments.
        builder.AddAttribute(661, "step", CompletionQuantityStep);
        builder.AddAttribute(662, "disabled", _completionSubmitting);
        // Formats and parses with the invariant culture because number inputs exchange values with
        // "." as the decimal separator, whatever the device's locale.
        builder.AddAttribute(663, "value", BindConverter.FormatValue(_completionProduced, CultureInfo.InvariantCulture));
        // Binding on oninput updates _completionProduced on every keystroke, so
        // CanSubmitCompletion re-evaluates the submit button while the user types.
        builder.AddAttribute(664, "oninput", EventCallback.Factory.CreateBinder(this, (decimal value) => _completionProduced = value, _completionProduced, CultureInfo.InvariantCulture));
        builder.SetUpdatesAttributeName("value");
        builder.CloseElement();
        builder.AddMarkupContent(665, "\n");
        builder.OpenElement(666, "small");
        builder.AddContent(667, preview.OutputUomCode);
        builder.CloseElement();
        builder.CloseElement();

        builder.AddMarkupContent(668, "\n");
        builder.OpenElement(669, "label");
        builder.AddMarkupContent(670, "<span>Rejected / waste</span>\n");
        builder.OpenElement(671, "input");
        builder.AddAttribute(672, "type", "number");
        builder.AddAttribute(673, "inputmode", "decimal");
        builder.AddAttribute(674, "min", "0");
        builder.AddAttribute(675, "step", CompletionQuantityStep);
        builder.AddAttribute(676, "disabled", _completionSubmitting);
        builder.AddAttribute(677, "value", BindConverter.FormatValue(_completionRejected, CultureInfo.InvariantCulture));
        builder.AddAttribute(678, "oninput", EventCallback.Factory.CreateBinder(this, (decimal value) => _completionRejected = value, _completionRejected, CultureInfo.InvariantCulture));
        builder.SetUpdatesAttributeName("value");
        builder.CloseElement();
        builder.AddMarkupContent(679, "\n");
        builder.OpenElement(680, "small");
        builder.AddContent(681, preview.OutputUomCode);
        builder.CloseElement();
        builder.CloseElement();

        builder.AddMarkupContent(682, "\n");
        builder.OpenElement(683, "label");
        builder.AddAttribute(684, "class", "completion-field-wide");
        builder.AddMarkupContent(685, "<span>Batch / lot number</span>\n");
        builder.OpenElement(686, "input");
        builder.AddAttribute(687, "type", "text");
        builder.AddAttribute(688, "maxlength", "200");
        builder.AddAttribute(689, "disabled", _completionSubmitting);
        builder.AddAttribute(690, "value", BindConverter.FormatValue(_completionBatch));
        builder.AddAttribute(691, "oninput", EventCallback.Factory.CreateBinder(this, (string value) => _completionBatch = value, _completionBatch));
        builder.SetUpdatesAttributeName("value");
        builder.CloseElement();
        builder.CloseElement();

        builder.AddMarkupContent(692, "\n");
        builder.OpenElement(693, "label");
        builder.AddAttribute(694, "class", "completion-field-wide");
        builder.AddMarkupContent(695, "<span>Completion date</span>\n");
        builder.OpenElement(696, "input");
        builder.AddAttribute(697, "type", "date");
        builder.AddAttribute(698, "disabled", _completionSubmitting);
        builder.AddAttribute(699, "value", BindConverter.FormatValue(_completionDate, "yyyy-MM-dd", CultureInfo.InvariantCulture));
        // Date inputs exchange values as yyyy-MM-dd. Binding on onchange applies the value only
        // once a full date has been picked.
        builder.AddAttribute(700, "onchange", EventCallback.Factory.CreateBinder(this, (DateTime value) => _completionDate = value, _completionDate, "yyyy-MM-dd", CultureInfo.InvariantCulture));
        builder.SetUpdatesAttributeName("value");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.AddMarkupContent(701, "\n");
        builder.OpenElement(702, "div");
        builder.AddAttribute(703, "class", "completion-destination");
        builder.OpenComponent<MaterialIcon>(704);
        builder.AddComponentParameter(705, "Name", "warehouse");
        builder.CloseComponent();
        builder.AddMarkupContent(706, "\n");
        builder.OpenElement(707, "span");
        builder.AddMarkupContent(708, "<small>Finished-goods destination</small>");
        builder.OpenElement(709, "strong");
        builder.AddContent(710, CompletionDestinationDisplay);
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(711, "\n");
        builder.AddMarkupContent(712, "<p class=\"completion-report-note\">STORM will recheck current material availability, issue the required BOM quantities, and create the finished-goods receipt together. Nothing posts if any part fails.</p>");
        builder.CloseElement();

        builder.AddMarkupContent(713, "\n");
        builder.OpenElement(714, "footer");
        builder.AddAttribute(715, "class", "completion-report-actions");
        builder.OpenElement(716, "button");
        builder.AddAttribute(717, "type", "button");
        builder.AddAttribute(718, "class", "completion-cancel");
        builder.AddAttribute(719, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseCompletion));
        builder.AddAttribute(720, "disabled", _completionSubmitting);
        builder.AddContent(721, "Cancel");
        builder.CloseElement();
        builder.AddMarkupContent(722, "\n");
        builder.OpenElement(723, "button");
        builder.AddAttribute(724, "type", "button");
        builder.AddAttribute(725, "class", "completion-submit");
        builder.AddAttribute(726, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SubmitCompletionAsync));
        builder.AddAttribute(727, "disabled", !CanSubmitCompletion);
        if (_completionSubmitting)
        {
            builder.AddMarkupContent(728, "<span class=\"spinner compact\"></span>");
        }
        builder.OpenElement(729, "span");
        builder.AddContent(730, _completionSubmitting ? "Posting..." : "Post receipt");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Recomputes on every read: applies the status filter and search, then sorts by OrderPriority
    /// (Started, On Hold, Released, other), then start date, then document number.
    /// </summary>
    private List<ProductionStagingOrder> FilteredOrders =>
        _orders
            .Where(MatchesFilter)
            .Where(MatchesSearch)
            .OrderBy(OrderPriority)
            .ThenBy(order => order.StartDate)
            .ThenBy(order => order.DocNum)
            .ToList();

    /// <summary>
    /// Groups the filtered orders by AreaKey and takes each area's display name and path from the
    /// group's first order. Areas are sorted by path, then name, both case-insensitively. Orders
    /// keep FilteredOrders' order within each group because GroupBy preserves source order.
    /// </summary>
    private IReadOnlyList<ProductionQueueArea> QueueAreas =>
        FilteredOrders
            .GroupBy(order => AreaKey(LineFor(order), order))
            .Select(group =>
            {
                var order = group.First();
                var line = LineFor(order);
                return new ProductionQueueArea(
                    AreaName(line, order),
                    AreaPath(line, order),
                    group.ToArray());
            })
            .OrderBy(area => area.Path, StringComparer.OrdinalIgnoreCase)
            .ThenBy(area => area.Name, StringComparer.OrdinalIgnoreCase)
            .ToArray();

    /// <summary>
    /// Registers the back handler and starts the re-render timer before the first load, so both
    /// exist even if loading fails. Dispose releases both.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        _backRegistration = BackNavigation.Register(HandleSystemBack);
        // System.Threading.Timer calls back on a thread-pool thread. InvokeAsync moves the
        // StateHasChanged call onto the component's dispatcher, and the returned task is discarded
        // deliberately.
        _elapsedTimer = new System.Threading.Timer(
            _ => _ = InvokeAsync(StateHasChanged),
            null,
            TimeSpan.FromMinutes(1),
            TimeSpan.FromMinutes(1));
        await LoadAsync();
    }

    /// <summary>
    /// Closes the innermost open layer: run confirmation, then completion report, then inventory
    /// detail, then inventory sheet, then order detail. It returns true when it has queued a close
    /// and false when nothing is open, leaving the back press to the caller.
    /// </summary>
    private bool HandleSystemBack()
    {
        // A sheet that is mid-submit is skipped here, so the back press falls through to the next
        // open layer instead of interrupting the request.
        if (_runTransitionOpen && !_runTransitionSubmitting)
        {
            // The close and the re-render are marshalled through InvokeAsync so they run on the
            // component's dispatcher, whichever thread raised the back press.
            _ = InvokeAsync(() =>
            {
                CloseRunTransition();
                StateHasChanged();
            });
            return true;
        }
        if (_completionOpen && !_completionSubmitting)
        {
            _ = InvokeAsync(() =>
            {
                CloseCompletion();
                StateHasChanged();
            });
            return true;
        }
        if (_lineInventoryDetail is not null)
        {
            _ = InvokeAsync(() =>
            {
                CloseLineInventoryDetail();
                StateHasChanged();
            });
            return true;
        }
        if (_lineInventoryOpen)
        {
            _ = InvokeAsync(() =>
            {
                CloseLineInventory();
                StateHasChanged();
            });
            return true;
        }
        if (_selectedOrder is not null)
        {
            _ = InvokeAsync(() =>
            {
                CloseDetail();
                StateHasChanged();
            });
            return true;
        }
        return false;
    }

    /// <summary>
    /// Refreshes orders and production lines, updates the snapshot timestamps, and reselects the
    /// previously selected order by id. Failures become a user-facing _error and leave the previous
    /// lists in place; the error view hides them.
    /// </summary>
    private async Task LoadAsync()
    {
        // Drops overlapping refreshes once data exists. Before the first successful load _orders
        // is empty, so the initial call, and retries after a failed first load, go through even
        // though _loading starts true.
        if (_loading && _orders.Count > 0)
        {
            return;
        }

        // Only the id is kept, because the reload replaces every order instance and the selection
        // must point into the new list.
        var selectedOrderId = _selectedOrder?.ProductionOrderId;
        _loading = true;
        _error = null;

        try
        {
            // Requests the workbench for a window of 90 days either side of today. Orders outside
            // that window are not returned, so their detail closes on the next reload.
            var workbenchTask = Api.GetProductionWorkbenchAsync(new ProductionStagingQueueRequest
            {
                FromDate = DateTime.Today.AddDays(-90),
                ToDate = DateTime.Today.AddDays(90)
            });
            var linesTask = Api.GetActiveProductionLinesAsync();
            // Both requests run concurrently. Awaiting Task.WhenAll rethrows the first failure, so
            // one failed call sends the whole load to the catch and neither list is updated; the
            // awaits that follow only read results that are already complete.
            await Task.WhenAll(workbenchTask, linesTask);

            var workbench = await workbenchTask;
            _orders = workbench.Orders;
            _productionLines = await linesTask;
            // SpecifyKind relabels the server timestamp as UTC without shifting it. A value
            // deserialized as Unspecified is therefore read as UTC before ToLocalTime converts it
            // for display.
            _serverGeneratedUtc = DateTime.SpecifyKind(workbench.GeneratedUtc, DateTimeKind.Utc);
            _clientReceivedUtc = DateTime.UtcNow;
            _generatedLocal = DateTime.SpecifyKind(workbench.GeneratedUtc, DateTimeKind.Utc).ToLocalTime();
            // If the selected order is no longer in the reloaded list, for example because it left
            // the date window, the selection becomes null and the detail pane returns to its
            // placeholder.
            _selectedOrder = selectedOrderId is int id
                ? _orders.FirstOrDefault(order => order.ProductionOrderId == id)
                : null;
        }
        catch (Exception ex)
        {
            _error = FriendlyMessage(ex);
        }
        finally
        {
            _loading = false;
        }
    }

    /// <summary>
    /// Closes any open sheet and clears the previous success message before switching orders, so no
    /// sheet or message from one order carries over to another.
    /// </summary>
    private void SelectOrder(ProductionStagingOrder order)
    {
        CloseLineInventory();
        CloseCompletion();
        CloseRunTransition();
        _actionSuccess = null;
        _selectedOrder = order;
    }

    /// <summary>
    /// Used by the detail's back button and by the system back handler. It closes all sheets before
    /// clearing the selection.
    /// </summary>
    private void CloseDetail()
    {
        CloseLineInventory();
        CloseCompletion();
        CloseRunTransition();
        _selectedOrder = null;
    }

    /// <summary>
    /// Opens the sheet empty and loads the snapshot for this order. Clearing the old snapshot and
    /// error first avoids showing another order's inventory while the new one loads.
    /// </summary>
    private async Task OpenLineInventoryAsync(ProductionStagingOrder order)
    {
        _lineInventoryOpen = true;
        _lineInventory = null;
        _lineInventoryError = null;
        await LoadLineInventoryAsync(order.ProductionOrderId);
    }

    /// <summary>
    /// Reloads the current sheet's order. With neither a selection nor a snapshot it passes 0, and
    /// the result is then discarded by the selected-order check in LoadLineInventoryAsync.
    /// </summary>
    private Task RefreshLineInventoryAsync() =>
        LoadLineInventoryAsync(_selectedOrder?.ProductionOrderId ?? _lineInventory?.ProductionOrderId ?? 0);

    /// <summary>
    /// Loads the inventory snapshot for one order. A call for the same order made while its load
    /// is running is dropped.
    /// </summary>
    private async Task LoadLineInventoryAsync(int productionOrderId)
    {
        // A load for a different order is not blocked here. It takes over the loading flag and its
        // order id, and the earlier load's result is later discarded by the selected-order check.
        if (_lineInventoryLoading && _lineInventoryLoadingOrderId == productionOrderId)
        {
            return;
        }

        // Captures which assignment the user was viewing before the await, so the reload can show
        // the same location and bin from the fresh snapshot.
        var detailKey = _lineInventoryDetail is null
            ? null
            : new LineInventoryAssignmentKey(
                _lineInventoryDetail.Role,
                _lineInventoryDetail.LocationId,
                _lineInventoryDetail.BinId);
        _lineInventoryLoading = true;
        _lineInventoryLoadingOrderId = productionOrderId;
        _lineInventoryError = null;
        try
        {
            var nextInventory = await Api.GetProductionLineInventoryAsync(productionOrderId);
            // Discards the result if the sheet was closed or another order was selected while the
            // request ran. A late response therefore cannot repopulate a closed sheet or show the
            // wrong order.
            if (!_lineInventoryOpen || _selectedOrder?.ProductionOrderId != productionOrderId)
            {
                return;
            }
            _lineInventory = nextInventory;
            // Matches role case-insensitively and location and bin ids exactly. If the assignment
            // no longer exists, the detail becomes null and the sheet falls back to the summary.
            _lineInventoryDetail = detailKey is null
                ? null
                : nextInventory.Assignments.FirstOrDefault(assignment =>
                    string.Equals(assignment.Role, detailKey.Role, StringComparison.OrdinalIgnoreCase)
                    && assignment.LocationId == detailKey.LocationId
                    && assignment.BinId == detailKey.BinId);
        }
        catch (Exception ex)
        {
            _lineInventoryError = FriendlyMessage(ex);
        }
        finally
        {
            // An older order's load ending leaves the newer load's flag alone.
            if (_lineInventoryLoadingOrderId == productionOrderId) _lineInventoryLoading = false;
        }
    }

    /// <summary>
    /// Clears the open flag along with the data. Any load still running sees the flag cleared when
    /// it resumes and drops its result.
    /// </summary>
    private void CloseLineInventory()
    {
        _lineInventoryOpen = false;
        _lineInventory = null;
        _lineInventoryDetail = null;
        _lineInventoryError = null;
    }

    private void OpenLineInventoryDetail(ProductionLineInventoryAssignment assignment)
    {
        _lineInventoryDetail = assignment;
    }

    private void CloseLineInventoryDetail()
    {
        _lineInventoryDetail = null;
    }

    /// <summary>
    /// Returns the assignments for one role, ordered by priority and then location name, or an
    /// empty list when no snapshot is loaded.
    /// </summary>
    private IReadOnlyList<ProductionLineInventoryAssignment> InventoryAssignments(string role) =>
        _lineInventory?.Assignments
            .Where(assignment => string.Equals(assignment.Role, role, StringComparison.OrdinalIgnoreCase))
            .OrderBy(assignment => assignment.Priority)
            .ThenBy(assignment => assignment.LocationName, StringComparer.OrdinalIgnoreCase)
            .ToList()
        ?? [];

    /// <summary>
    /// Collapses an assignment's lots into one total per item id, code, name and unit. For example,
    /// two lots of the same item in EA holding 4 and 6 give one row of 10.00 EA, while a third lot
    /// of that item in another unit gets its own row.
    /// </summary>
    private static IReadOnlyList<LineInventoryItemTotal> InventoryTotals(
        ProductionLineInventoryAssignment assignment) =>
        assignment.Lots
            .GroupBy(lot => new { lot.ItemId, lot.ItemCode, lot.ItemName, lot.UomCode })
            .Select(group => new LineInventoryItemTotal(
                group.Key.ItemId,
                group.Key.ItemCode,
                group.Key.ItemName,
                group.Sum(lot => lot.QuantityOnHand),
                group.Key.UomCode))
            .OrderBy(total => total.ItemCode, StringComparer.OrdinalIgnoreCase)
            .ThenBy(total => total.UomCode, StringComparer.OrdinalIgnoreCase)
            .ToList();

    /// <summary>
    /// Counts distinct ItemId values across every lot of the given assignments, regardless of unit
    /// or location.
    /// </summary>
    private static int DistinctItemCount(IEnumerable<ProductionLineInventoryAssignment> assignments) =>
        assignments
            .SelectMany(assignment => assignment.Lots)
            .Select(lot => lot.ItemId)
            .Distinct()
            .Count();

    /// <summary>
    /// Any role other than "MaterialInput", compared case-insensitively, is labelled as a
    /// finished-goods output.
    /// </summary>
    private static string RoleLabel(string role) =>
        string.Equals(role, "MaterialInput", StringComparison.OrdinalIgnoreCase)
            ? "Material input"
            : "Finished-goods output";

    private void SetFilter(OrderFilter filter)
    {
        _filter = filter;
    }

    /// <summary>
    /// Runs on every keystroke. A null event value becomes an empty search, which matches every
    /// order.
    /// </summary>
    private void SearchChanged(ChangeEventArgs args)
    {
        _search = args.Value?.ToString() ?? string.Empty;
    }

    /// <summary>
    /// Running means ExecutionStatus "Started". Ready needs both ExecutionStatus "Idle" and order
    /// Status "Released". On Hold matches "On Hold". All, through the default arm, matches
    /// everything. Execution statuses are compared case-sensitively, and only Status uses an
    /// ordinal ignore-case comparison.
    /// </summary>
    private bool MatchesFilter(ProductionStagingOrder order) => _filter switch
    {
        OrderFilter.Active => order.ExecutionStatus == "Started",
        OrderFilter.Ready => order.ExecutionStatus == "Idle"
            && order.Status.Equals("Released", StringComparison.OrdinalIgnoreCase),
        OrderFilter.OnHold => order.ExecutionStatus == "On Hold",
        _ => true
    };

    /// <summary>
    /// The trimmed term matches case-insensitively against the document number as text, item code,
    /// item name, line name, and the line's parent location name and path. The "== true"
    /// comparisons treat an order with no known line as not matching those two location fields.
    /// </summary>
    private bool MatchesSearch(ProductionStagingOrder order)
    {
        var term = _search.Trim();
        var line = LineFor(order);
        return term.Length == 0
            || order.DocNum.ToString().Contains(term, StringComparison.OrdinalIgnoreCase)
            || order.ItemCode.Contains(term, StringComparison.OrdinalIgnoreCase)
            || order.ItemName.Contains(term, StringComparison.OrdinalIgnoreCase)
            || order.ProductionLineName.Contains(term, StringComparison.OrdinalIgnoreCase)
            || line?.ParentLocationName.Contains(term, StringComparison.OrdinalIgnoreCase) == true
            || line?.ParentLocationPath.Contains(term, StringComparison.OrdinalIgnoreCase) == true;
    }

    /// <summary>
    /// A linear search of the loaded lines by id. It returns null when the order has no line, or
    /// when its line is not among the active lines loaded.
    /// </summary>
    private ProductionLine? LineFor(ProductionStagingOrder order) =>
        order.ProductionLineId is int lineId
            ? _productionLines.FirstOrDefault(line => line.ProductionLineId == lineId)
            : null;

    /// <summary>
    /// Builds the grouping key. For example, a line whose parent location id is 7 gives
    /// "location:7". An order without such a line but with site " North " gives "site:North". An
    /// order with neither gives "unassigned". The prefixes keep site names and location ids from
    /// colliding.
    /// </summary>
    private static string AreaKey(ProductionLine? line, ProductionStagingOrder order)
    {
        if (line?.ParentLocationId is int locationId)
        {
            return $"location:{locationId}";
        }
        return string.IsNullOrWhiteSpace(order.SiteName)
            ? "unassigned"
            : $"site:{order.SiteName.Trim()}";
    }

    /// <summary>
    /// Prefers the line's parent location name, then the order's site name, then a fixed
    /// "Unassigned production area" label. The site name here is untrimmed, although AreaKey trims
    /// it.
    /// </summary>
    private static string AreaName(ProductionLine? line, ProductionStagingOrder order) =>
        string.IsNullOrWhiteSpace(line?.ParentLocationName)
            ? string.IsNullOrWhiteSpace(order.SiteName)
                ? "Unassigned production area"
                : order.SiteName
            : line.ParentLocationName;

    private static string AreaPath(ProductionLine? line, ProductionStagingOrder order) =>
        string.IsNullOrWhiteSpace(line?.ParentLocationPath)
            ? AreaName(line, order)
            : line.ParentLocationPath;

    /// <summary>
    /// Sort rank for the queue: Started 0, On Hold 1, any other execution status on a Released
    /// order 2, everything else 3. Ties are broken by start date and document number in
    /// FilteredOrders.
    /// </summary>
    private static int OrderPriority(ProductionStagingOrder order) => order.ExecutionStatus switch
    {
        "Started" => 0,
        "On Hold" => 1,
        _ when order.Status.Equals("Released", StringComparison.OrdinalIgnoreCase) => 2,
        _ => 3
    };

    private string FilterClass(OrderFilter filter) =>
        filter == _filter ? "filter-chip active" : "filter-chip";

    private static string FilterLabel(OrderFilter filter) => filter switch
    {
        OrderFilter.Active => "Running",
        OrderFilter.Ready => "Ready",
        OrderFilter.OnHold => "On Hold",
        _ => "All"
    };

    /// <summary>
    /// Chip text mirrors OrderPriority's buckets. Released orders that are neither started nor on
    /// hold read "Ready"; all others show their raw Status.
    /// </summary>
    private static string RunStatus(ProductionStagingOrder order) => order.ExecutionStatus switch
    {
        "Started" => "Started",
        "On Hold" => "On Hold",
        _ when order.Status.Equals("Released", StringComparison.OrdinalIgnoreCase) => "Ready",
        _ => order.Status
    };

    /// <summary>
    /// A started run is "success" only while it has no required shortages; started with shortages,
    /// or on hold, is "warning". Released orders are "primary" and the rest "neutral". The tone is
    /// used as a CSS class on both the rail and the chip.
    /// </summary>
    private static string StatusTone(ProductionStagingOrder order) => order.ExecutionStatus switch
    {
        "Started" when RequiredShortageCount(order) <= 0 => "success",
        "Started" => "warning",
        "On Hold" => "warning",
        _ when order.Status.Equals("Released", StringComparison.OrdinalIgnoreCase) => "primary",
        _ => "neutral"
    };

    private static string DisplayLine(ProductionStagingOrder order)
    {
        return string.IsNullOrWhiteSpace(order.ProductionLineName)
            ? "No line assigned"
            : order.ProductionLineName;
    }

    /// <summary>
    /// Counts non-optional material lines that still need more than the epsilon staged. Orders
    /// without execution material state report 0, because their remaining quantities are not
    /// meaningful for execution.
    /// </summary>
    private static int RequiredShortageCount(ProductionStagingOrder order) =>
        HasExecutionMaterialState(order)
            ? order.Lines.Count(line => !line.IsOptional && line.RemainingToStageQuantity > QuantityEpsilon)
            : 0;

    /// <summary>
    /// Returns the order's own diagnostics minus any that already appear on a material line. Both
    /// comparisons ignore case, duplicates are removed, and at most four are returned. For example,
    /// order diagnostics "A", "a", "B" with a line diagnostic "b" yield just "A".
    /// </summary>
    private static IReadOnlyList<string> OrderOnlyDiagnostics(ProductionStagingOrder order)
    {
        if (!HasExecutionMaterialState(order))
        {
            return [];
        }
        var materialDiagnostics = order.Lines
            .SelectMany(line => line.Diagnostics)
            .ToHashSet(StringComparer.OrdinalIgnoreCase);
        return order.Diagnostics
            .Where(diagnostic => !materialDiagnostics.Contains(diagnostic))
            .Distinct(StringComparer.OrdinalIgnoreCase)
            .Take(4)
            .ToList();
    }

    /// <summary>
    /// Completed over planned as a percent, not capped. Planned 120 with 30 completed gives 25, and
    /// 150 completed gives 125. A planned quantity at or below the epsilon returns 0 instead of
    /// dividing, and a negative result is floored at 0.
    /// </summary>
    private static decimal ProgressPercent(ProductionStagingOrder order) =>
        order.PlannedQuantity <= QuantityEpsilon
            ? 0
            : Math.Max(0, order.CompletedQuantity / order.PlannedQuantity * 100);

    /// <summary>
    /// Caps the bar width to 0–100 so over-completion does not overflow the track. The labels keep
    /// using the uncapped percent.
    /// </summary>
    private static decimal ProgressBarWidth(ProductionStagingOrder order) =>
        Math.Clamp(ProgressPercent(order), 0, 100);

    private static string ProgressAriaLabel(ProductionStagingOrder order) =>
        $"{ProgressPercent(order):N0} percent complete";

    /// <summary>
    /// Adds the time elapsed on the device since the response arrived to the server's snapshot
    /// time. Durations then depend on device elapsed time rather than on whether the device clock
    /// is set correctly. For example, 5 minutes after receipt the estimate is the server's
    /// generated time plus 5 minutes.
    /// </summary>
    private DateTime EstimatedServerUtc => _serverGeneratedUtc + (DateTime.UtcNow - _clientReceivedUtc);

    private string ElapsedLabel(ProductionStagingOrder order)
    {
        if (order.RunStartedUtc is null)
        {
            return "Start time unavailable";
        }

        return "Started " + ElapsedValue(order) + " ago";
    }

    /// <summary>
    /// Formats time since the run started, using estimated server time. For example, 26h 30m gives
    /// "1d 2h", 90 minutes gives "1h 30m", 45 seconds gives "&lt;1m".
    /// </summary>
    private string ElapsedValue(ProductionStagingOrder order)
    {
        if (order.RunStartedUtc is null)
        {
            return order.ExecutionStatus == "Idle" ? "Not started" : "Unavailable";
        }
        var started = DateTime.SpecifyKind(order.RunStartedUtc.Value, DateTimeKind.Utc);
        var elapsed = EstimatedServerUtc - started;
        // A start time slightly ahead of the estimate, from clock skew between server timestamps,
        // is shown as zero rather than as a negative duration.
        if (elapsed < TimeSpan.Zero)
        {
            elapsed = TimeSpan.Zero;
        }
        if (elapsed.TotalDays >= 1)
        {
            return $"{(int)elapsed.TotalDays}d {elapsed.Hours}h";
        }
        if (elapsed.TotalHours >= 1)
        {
            return $"{(int)elapsed.TotalHours}h {elapsed.Minutes}m";
        }
        return elapsed.TotalMinutes >= 1
            ? $"{(int)elapsed.TotalMinutes}m"
            : "<1m";
    }

    private static bool HasExecutionMaterialState(ProductionStagingOrder order) =>
        ValleLin.Client.Workflows.ProductionRunActionRules.HasMaterialContext(
            order.Status,
            order.ExecutionStatus);

    /// <summary>
    /// Planned-only orders stay "neutral". Optional lines with a remainder are "neutral" rather
    /// than "warning", so they do not look like blockers. Otherwise any remainder above the epsilon
    /// is "warning", and none is "success".
    /// </summary>
    private static string MaterialTone(ProductionStagingOrder order, ProductionStagingMaterialLine line)
    {
        if (!HasExecutionMaterialState(order))
        {
            return "neutral";
        }
        if (line.IsOptional && line.RemainingToStageQuantity > QuantityEpsilon)
        {
            return "neutral";
        }
        return line.RemainingToStageQuantity > QuantityEpsilon ? "warning" : "success";
    }

    /// <summary>
    /// Uses the same branch order as MaterialTone, so the chip text (Planned, Optional, Short,
    /// Ready) always agrees with its tone.
    /// </summary>
    private static string MaterialStatus(ProductionStagingOrder order, ProductionStagingMaterialLine line)
    {
        if (!HasExecutionMaterialState(order))
        {
            return "Planned";
        }
        if (line.IsOptional && line.RemainingToStageQuantity > QuantityEpsilon)
        {
            return "Optional";
        }
        return line.RemainingToStageQuantity > QuantityEpsilon ? "Short" : "Ready";
    }

    /// <summary>
    /// Treats issued, staged and loaded quantities together as coverage of the requirement, rounded
    /// to one decimal and capped at 100. For example, required 10 with issued 2, staged 3 and
    /// loaded 1 gives 60.0, and a coverage of 12 gives 100. A requirement at or below the epsilon
    /// counts as fully covered.
    /// </summary>
    private static decimal MaterialProgress(ProductionStagingMaterialLine line)
    {
        if (line.RequiredQuantity <= QuantityEpsilon)
        {
            return 100;
        }
        var covered = line.IssuedQuantity + line.StagedQuantity + line.RemainingLoadedQuantity;
        return Math.Clamp(decimal.Round(covered / line.RequiredQuantity * 100, 1), 0, 100);
    }

    /// <summary>
    /// Formats with two decimals in the current culture. TrimEnd drops the trailing space when the
    /// unit is empty.
    /// </summary>
    private static string Quantity(decimal quantity, string uom) =>
        $"{quantity:N2} {uom}".TrimEnd();

    /// <summary>
    /// Decides whether an action is allowed. Report needs "production.orders.complete" and a state
    /// that can post inventory. Start needs run permission, an assigned line and a startable state.
    /// Undo needs run, issue and transfer permissions plus the order's CanUndoStart flag. Unknown
    /// keys are never allowed.
    /// </summary>
    private bool CanExecute(ExecutionPreviewAction action, ProductionStagingOrder order) => action.Key switch
    {
        ExecutionActionKeys.ReportFinished =>
            Session.HasPermission("production.orders.complete")
            && ValleLin.Client.Workflows.ProductionRunActionRules.CanPostInventory(order.Status, order.ExecutionStatus),
        ExecutionActionKeys.Start =>
            CanExecuteProductionRuns
            && order.ProductionLineId.HasValue
            && ValleLin.Client.Workflows.ProductionRunActionRules.CanStart(order.Status, order.ExecutionStatus),
        ExecutionActionKeys.UndoStart =>
            CanExecuteProductionRuns
            && Session.HasPermission("production.orders.issue")
            && Session.HasPermission("inventory.transfer")
            && order.CanUndoStart,
        _ => false
    };

    /// <summary>
    /// Replaces the action's normal hint with the first missing-permission reason. For Undo it also
    /// shows the server's block reason when one is set. The block reason is read from
    /// _selectedOrder, which is the order the detail pane renders.
    /// </summary>
    private string ActionHint(ExecutionPreviewAction action)
    {
        if (action.Key == ExecutionActionKeys.ReportFinished
            && !Session.HasPermission("production.orders.complete"))
        {
            return "Completion permission required";
        }
        if (action.Key == ExecutionActionKeys.Start
            && !CanExecuteProductionRuns)
        {
            return "Run management permission required";
        }
        if (action.Key == ExecutionActionKeys.UndoStart)
        {
            if (!CanExecuteProductionRuns
                || !Session.HasPermission("production.orders.issue")
                || !Session.HasPermission("inventory.transfer"))
            {
                return "Run, issue, and transfer permissions required";
            }
            if (!string.IsNullOrWhiteSpace(_selectedOrder?.UndoStartBlockReason))
            {
                return _selectedOrder.UndoStartBlockReason!;
            }
        }
        return action.Hint;
    }

    /// <summary>
    /// Either of two permissions grants run management. Start and Undo both require it.
    /// </summary>
    private bool CanExecuteProductionRuns =>
        Session.HasPermission("production.runs.execute")
        || Session.HasPermission("production.orders.manage");

    /// <summary>
    /// Routes a tapped action to its sheet. Report loads a preview asynchronously; Start and Undo
    /// only open the confirmation sheet, so their tasks complete immediately.
    /// </summary>
    private Task ExecuteActionAsync(ExecutionPreviewAction action, ProductionStagingOrder order)
    {
        if (action.Key == ExecutionActionKeys.ReportFinished)
        {
            return OpenCompletionAsync(order);
        }
        if (action.Key == ExecutionActionKeys.Start)
        {
            OpenRunTransition(order, undoStart: false);
            return Task.CompletedTask;
        }
        if (action.Key == ExecutionActionKeys.UndoStart)
        {
            OpenRunTransition(order, undoStart: true);
            return Task.CompletedTask;
        }
        return Task.CompletedTask;
    }

    /// <summary>
    /// Opens the confirmation sheet for Start or Undo after re-checking CanExecute. It closes the
    /// other sheets, pre-fills a default undo reason and creates a fresh idempotency key for this
    /// opening.
    /// </summary>
    private void OpenRunTransition(ProductionStagingOrder order, bool undoStart)
    {
        // Only Key is read by CanExecute, so the display fields are left empty.
        var action = new ExecutionPreviewAction(
            undoStart ? ExecutionActionKeys.UndoStart : ExecutionActionKeys.Start,
            string.Empty,
            string.Empty,
            string.Empty,
            string.Empty);
        if (!CanExecute(action, order))
        {
            return;
        }
        CloseCompletion();
        CloseLineInventory();
        _runTransitionIsUndo = undoStart;
        _runTransitionReason = undoStart ? "Run was started by mistake" : string.Empty;
        // The key combines the action key with a new GUID, for example "mobile-production-start-"
        // followed by 32 hex digits. It stays the same across retries until the sheet is opened
        // again.
        _runTransitionIdempotencyKey = $"mobile-production-{(undoStart ? ExecutionActionKeys.UndoStart : ExecutionActionKeys.Start)}-{Guid.NewGuid():N}";
        _runTransitionError = null;
        _actionSuccess = null;
        _runTransitionOpen = true;
    }

    private bool CanSubmitRunTransition =>
        _runTransitionOpen
        && !_runTransitionSubmitting
        && _selectedOrder is not null
        && (!_runTransitionIsUndo || !string.IsNullOrWhiteSpace(_runTransitionReason));

    /// <summary>
    /// Sends Start or Undo with the order version seen at load time and this opening's idempotency
    /// key. On success it switches the filter, records a success message, closes the sheet and
    /// reloads. On failure the sheet stays open with a friendly error.
    /// </summary>
    private async Task SubmitRunTransitionAsync()
    {
        if (!CanSubmitRunTransition || _selectedOrder is null)
        {
            return;
        }

        _runTransitionSubmitting = true;
        _runTransitionError = null;
        // The order is captured before awaiting, so the command and the success message refer to
        // the order that was confirmed even if the selection changes meanwhile.
        var selected = _selectedOrder;
        try
        {
            if (_runTransitionIsUndo)
            {
                await ProductionWorkflows.ExecuteAsync((workflows, cancellationToken) =>
                    workflows.UndoProductionRunStartAsync(new UndoProductionRunStartCommand
                    {
                        ProductionOrderId = selected.ProductionOrderId,
                        ExpectedOrderVersion = selected.Version,
                        IdempotencyKey = _runTransitionIdempotencyKey,
                        Reason = _runTransitionReason.Trim()
                    }, cancellationToken));
                // An undone order becomes Idle, so switching to Ready keeps it in the visible
                // queue. A start switches to Running for the same reason.
                _filter = OrderFilter.Ready;
                _actionSuccess = $"PO #{selected.DocNum} is Idle. {DisplayLine(selected)} is available for another released run.";
            }
            else
            {
                await ProductionWorkflows.ExecuteAsync((workflows, cancellationToken) =>
                    workflows.StartProductionRunAsync(new StartProductionRunCommand
                    {
                        ProductionOrderId = selected.ProductionOrderId,
                        ExpectedOrderVersion = selected.Version,
                        IdempotencyKey = _runTransitionIdempotencyKey
                    }, cancellationToken));
                _filter = OrderFilter.Active;
                _actionSuccess = $"PO #{selected.DocNum} is Started on {DisplayLine(selected)}.";
            }
            // Closed directly rather than through CloseRunTransition, which returns early while
            // _runTransitionSubmitting is still true. The reason text is reset the next time the
            // sheet opens.
            _runTransitionOpen = false;
            await LoadAsync();
        }
        catch (Exception ex)
        {
            _runTransitionError = RunTransitionFriendlyMessage(ex);
        }
        finally
        {
            _runTransitionSubmitting = false;
        }
    }

    /// <summary>
    /// Ignored while a submit is running, so the sheet and its pending request stay together.
    /// Otherwise it closes the sheet and clears the error and reason.
    /// </summary>
    private void CloseRunTransition()
    {
        if (_runTransitionSubmitting)
        {
            return;
        }
        _runTransitionOpen = false;
        _runTransitionError = null;
        _runTransitionReason = string.Empty;
    }

    /// <summary>
    /// Shows the server's own message for permission, access and invalid-operation failures and for
    /// HTTP errors that carry a message. A timeout suggests refreshing before retrying. Anything
    /// else gets a generic message.
    /// </summary>
    private static string RunTransitionFriendlyMessage(Exception ex) => ex switch
    {
        ApiPermissionDeniedException => ex.Message,
        InvalidOperationException => ex.Message,
        MobileAccessDeniedException => ex.Message,
        UnauthorizedAccessException => ex.Message,
        TaskCanceledException => "The run request timed out. Refresh the production floor before trying again.",
        HttpRequestException when !string.IsNullOrWhiteSpace(ex.Message) => ex.Message,
        _ => "STORM could not change the run status. Refresh the production floor and try again."
    };

    /// <summary>
    /// Opens the report sheet only if the action is still allowed. It clears the previous success
    /// message and creates a new idempotency key, then loads a preview that seeds the form values.
    /// </summary>
    private async Task OpenCompletionAsync(ProductionStagingOrder order)
    {
        if (!CanExecute(new ExecutionPreviewAction(ExecutionActionKeys.ReportFinished, string.Empty, string.Empty, string.Empty, string.Empty), order))
        {
            return;
        }
        _completionOpen = true;
        _actionSuccess = null;
        _completionIdempotencyKey = $"mobile-production-completion-{Guid.NewGuid():N}";
        await LoadCompletionPreviewAsync(order.ProductionOrderId, initializeValues: true);
    }

    /// <summary>
    /// Retries a failed preview for the selected order without resetting what the user has typed.
    /// </summary>
    private Task RefreshCompletionPreviewAsync() =>
        _selectedOrder is null
            ? Task.CompletedTask
            : LoadCompletionPreviewAsync(_selectedOrder.ProductionOrderId, initializeValues: false);

    /// <summary>
    /// Fetches the completion preview. The first load for an opening seeds suggested values;
    /// failures clear the preview so the sheet shows its error view.
    /// </summary>
    private async Task LoadCompletionPreviewAsync(int productionOrderId, bool initializeValues)
    {
        // Overlapping loads are dropped, and so is any load requested while a post is running, so
        // a refresh cannot replace the preview being posted.
        if (_completionLoading || _completionSubmitting)
        {
            return;
        }
        _completionLoading = true;
        _completionError = null;
        try
        {
            var preview = await Api.GetProductionCompletionPreviewAsync(productionOrderId);
            // A response arriving after the sheet closed or the selection changed is dropped, so
            // it never fills a different order's form.
            if (!_completionOpen || _selectedOrder?.ProductionOrderId != productionOrderId)
            {
                return;
            }
            _completionPreview = preview;
            if (initializeValues)
            {
                // Suggests the unreported remainder, floored at 0. For example, planned 100,
                // completed 40 and rejected 5 suggest 55. With required material lines and a
                // reportable maximum of 30, the suggestion becomes 30. If completed plus rejected
                // already exceed planned, it is 0 and posting stays disabled until the user enters
                // more.
                var suggested = Math.Max(
                    0,
                    preview.PlannedQuantity - preview.CompletedQuantity - preview.RejectedQuantity);
                _completionProduced = preview.HasRequiredMaterialLines
                    ? Math.Min(suggested, preview.MaximumReportableQuantity)
                    : suggested;
                _completionRejected = 0;
                // The default batch is the local date as yyMMdd, a hyphen and the document number.
                _completionBatch = $"{DateTime.Now:yyMMdd}-{preview.DocNum}";
                _completionDate = DateTime.Today;
            }
        }
        catch (Exception ex)
        {
            _completionPreview = null;
            _completionError = CompletionFriendlyMessage(ex);
        }
        finally
        {
            _completionLoading = false;
        }
    }

    /// <summary>
    /// Posting requires a loaded preview, no load or post in progress, a positive good quantity, a
    /// non-negative rejected quantity and, when material lines are required, good plus rejected not
    /// above the maximum (plus epsilon). For example, with a maximum of 30, 25 + 5 is allowed and
    /// 26 + 5 is not.
    /// </summary>
    private bool CanSubmitCompletion =>
        !_completionLoading
        && !_completionSubmitting
        && _completionPreview is not null
        && _completionProduced > QuantityEpsilon
        && _completionRejected >= 0
        && (!_completionPreview.HasRequiredMaterialLines
            || _completionProduced + _completionRejected <= _completionPreview.MaximumReportableQuantity + QuantityEpsilon);

    /// <summary>
    /// Builds the input step from the unit's precision. Precision 3 gives "0." + "00" + "1" =
    /// "0.001", precision 1 gives "0.1", and 0 or no preview gives "1".
    /// </summary>
    private string CompletionQuantityStep =>
        _completionPreview?.QuantityPrecision is > 0
            ? "0." + new string('0', Math.Max(0, _completionPreview.QuantityPrecision - 1)) + "1"
            : "1";

    private string CompletionMaximumDisplay => _completionPreview is null
        ? "Unavailable"
        : _completionPreview.HasRequiredMaterialLines
            ? Quantity(_completionPreview.MaximumReportableQuantity, _completionPreview.OutputUomCode)
            : "No material limit";

    /// <summary>
    /// Shows the server-chosen output location, with its bin code appended when the output has a
    /// specific bin.
    /// </summary>
    private string CompletionDestinationDisplay => _completionPreview is null
        ? "Server-selected output"
        : _completionPreview.OutputBinId.HasValue
            ? _completionPreview.OutputLocationName + " / " + _completionPreview.OutputBinCode
            : _completionPreview.OutputLocationName;

    /// <summary>
    /// Posts the completion with the preview's order version and this opening's idempotency key.
    /// The output lot uses the preview's item, location, bin and unit with the entered quantity,
    /// batch and date. On success it records the receipt lot, closes the sheet and reloads.
    /// </summary>
    private async Task SubmitCompletionAsync()
    {
        if (!CanSubmitCompletion || _completionPreview is null)
        {
            return;
        }
        _completionSubmitting = true;
        _completionError = null;
        var preview = _completionPreview;
        try
        {
            // Treats the chosen date as local midnight and converts it to UTC. In a zone at UTC+2,
            // for example, that instant falls at 22:00 UTC on the previous day. The "o" round-trip
            // format below keeps that exact instant.
            var completionUtc = DateTime
                .SpecifyKind(_completionDate.Date, DateTimeKind.Local)
                .ToUniversalTime();
            var result = await ProductionWorkflows.ExecuteAsync((workflows, cancellationToken) =>
                workflows.CompleteProductionAsync(new ProductionCompletionCommand
                {
                    ProductionOrderId = preview.ProductionOrderId,
                    ExpectedOrderVersion = preview.OrderVersion,
                    IdempotencyKey = _completionIdempotencyKey,
                    ProducedQuantity = _completionProduced,
                    RejectedQuantity = _completionRejected,
                    OutputLot = new ItemLot
                    {
                        ItemId = preview.OutputItemId,
                        LocationId = preview.OutputLocationId,
                        BinId = preview.OutputBinId,
                        BinCode = preview.OutputBinCode,
                        QtyOnHand = _completionProduced,
                        UomCode = preview.OutputUomCode,
                        DateAddedUtc = completionUtc.ToString("o"),
                        BatchNumber = _completionBatch.Trim(),
                        Notes = $"Finished Good from Order #{preview.DocNum}"
                    }
                }, cancellationToken));
            // The success message uses the produced quantity and the lot id returned by the
            // server. _actionSuccess survives the reload and shows under the run actions.
            _actionSuccess = $"Posted {_completionProduced:N2} {preview.OutputUomCode} from PO #{preview.DocNum}. Receipt lot {result.OutputLotId}.";
            // Closed directly because CloseCompletion returns early while _completionSubmitting is
            // still true. Clearing the preview means the next opening loads a fresh one.
            _completionOpen = false;
            _completionPreview = null;
            await LoadAsync();
        }
        catch (Exception ex)
        {
            // The sheet, values and idempotency key are all kept, so a retry after a timeout
            // resends the same request identity.
            _completionError = CompletionFriendlyMessage(ex);
        }
        finally
        {
            _completionSubmitting = false;
        }
    }

    /// <summary>
    /// Ignored while posting. Otherwise it clears the open, loading, preview and error state; the
    /// typed values are overwritten on the next opening.
    /// </summary>
    private void CloseCompletion()
    {
        if (_completionSubmitting)
        {
            return;
        }
        _completionOpen = false;
        _completionLoading = false;
        _completionPreview = null;
        _completionError = null;
    }

    /// <summary>
    /// Uses the same exception mapping as run transitions, but with receipt-specific wording. Its
    /// timeout text tells the user to retry with the same values, which the unchanged idempotency
    /// key supports.
    /// </summary>
    private static string CompletionFriendlyMessage(Exception ex) => ex switch
    {
        ApiPermissionDeniedException => ex.Message,
        InvalidOperationException => ex.Message,
        MobileAccessDeniedException => ex.Message,
        UnauthorizedAccessException => ex.Message,
        TaskCanceledException => "The report request timed out. Check the network and try again with the same values.",
        HttpRequestException when !string.IsNullOrWhiteSpace(ex.Message) => ex.Message,
        _ => "STORM could not post the finished-goods receipt. Refresh the report and try again."
    };

    /// <summary>
    /// Chooses the action buttons from the order's state. An order that can post inventory gets
    /// Report, plus Undo when CanUndoStart is set. An order that can start gets Start. Any other
    /// order gets none. The Tone strings become CSS classes on the buttons.
    /// </summary>
    private static IReadOnlyList<ExecutionPreviewAction> PreviewActions(ProductionStagingOrder order)
    {
        if (ValleLin.Client.Workflows.ProductionRunActionRules.CanPostInventory(order.Status, order.ExecutionStatus))
        {
            List<ExecutionPreviewAction> actions =
            [
                new(ExecutionActionKeys.ReportFinished, "Report finished goods", "Post good output and waste", "receipt", "success hero")
            ];
            if (order.CanUndoStart)
            {
                actions.Add(new(ExecutionActionKeys.UndoStart, "Undo start", "Return to Idle and release the line", "back", "secondary"));
            }
            return actions;
        }

        return ValleLin.Client.Workflows.ProductionRunActionRules.CanStart(order.Status, order.ExecutionStatus)
            ? [new(ExecutionActionKeys.Start, "Start run", "Claim this line and begin", "play", "primary hero")]
            : [];
    }

    /// <summary>
    /// Maps load failures to screen messages. Access failures show their own text. A timeout or an
    /// HTTP failure gets a network hint, and anything else a generic message.
    /// </summary>
    private static string FriendlyMessage(Exception ex) => ex switch
    {
        MobileAccessDeniedException => ex.Message,
        UnauthorizedAccessException => ex.Message,
        TaskCanceledException => "The production request timed out. Check the network and try again.",
        HttpRequestException => "The app could not reach the production workbench. Check the server and network, then try again.",
        _ => "STORM returned an unexpected response while loading production orders."
    };

    /// <summary>
    /// Unregisters the back handler and stops the timer, so neither calls into the page after it is
    /// removed.
    /// </summary>
    public void Dispose()
    {
        _backRegistration?.Dispose();
        _elapsedTimer?.Dispose();
    }

    /// <summary>
    /// Tolerance for decimal comparisons. Amounts at or below one millionth are treated as zero
    /// when checking shortages, progress denominators and quantities to post.
    /// </summary>
    private const decimal QuantityEpsilon = 0.000001m;

    /// <summary>
    /// The members' declared order sets the order of the filter chips, and Active is the initial
    /// filter.
    /// </summary>
    private enum OrderFilter
    {
        Active,
        Ready,
        OnHold,
        All
    }

    /// <summary>
    /// Identifies an assignment across reloads by role, location and optional bin, because the
    /// snapshot's assignment instances are replaced on every refresh.
    /// </summary>
    private sealed record LineInventoryAssignmentKey(
        string Role,
        int LocationId,
        int? BinId);

    /// <summary>
    /// One summed row in the inventory summary for an item and unit within a single location.
    /// </summary>
    private sealed record LineInventoryItemTotal(
        int ItemId,
        string ItemCode,
        string ItemName,
        decimal QuantityOnHand,
        string UomCode);

    /// <summary>
    /// One queue section, with its display name, path and the already-sorted orders it contains.
    /// </summary>
    private sealed record ProductionQueueArea(
        string Name,
        string Path,
        IReadOnlyList<ProductionStagingOrder> Orders);

    /// <summary>
    /// An action button's routing key, label, hint text, icon name and CSS tone. CanExecute and
    /// ExecuteActionAsync read only Key.
    /// </summary>
    private sealed record ExecutionPreviewAction(
        string Key,
        string Label,
        string Hint,
        string Icon,
        string Tone);

    /// <summary>
    /// These keys route actions and also form part of the run-transition idempotency key prefix.
    /// </summary>
    private static class ExecutionActionKeys
    {
        public const string ReportFinished = "report-finished";
        public const string UndoStart = "undo-start";
        public const string Start = "start";
    }
}
