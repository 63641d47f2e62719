/*
 * Loads the active production lines when the page starts and again on retry, and shows them as
 * compact ProductionLineCard components. A button to the production floor is added for users who
 * may view production orders. LoadAsync turns each kind of failure into the sentence shown in the
 * error box.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using ValleLin.Mobile.Models;
using ValleLin.Mobile.Services;

namespace ValleLin.Mobile.Components;

/// <summary>
/// Landing page: one card per active production line and the way to the production floor. It
/// shows exactly one of the spinner, the error with retry, the empty state or the cards.
/// </summary>
public class OverviewPage : ComponentBase
{
    [Parameter] public EventCallback OnOpenLines { get; set; }
    [Inject] private IProductionOverviewService Production { get; set; } = null!;
    [Inject] private MobileSession Session { get; set; } = default!;

    /// <summary>
    /// Starts empty and is replaced only by a successful load; after a failure the old list stays
    /// but the error branch hides it.
    /// </summary>
    private IReadOnlyList<ProductionLineSnapshot> _lines = Array.Empty<ProductionLineSnapshot>();
    private string? _error;
    /// <summary>
    /// True at first, so the spinner shows before the first load returns rather than the empty
    /// state.
    /// </summary>
    private bool _loading = true;

    /// <summary>
    /// The floor button is gated on the same permission as the Floor tab.
    /// </summary>
    private bool CanViewLines => Session.HasPermission("production.orders.view");

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "section");
        builder.AddAttribute(1, "class", "page-stack");
        builder.AddMarkupContent(2,
            "<div class=\"page-intro\"><div><span class=\"kicker\">Production overview</span>\n" +
            "            <h1>Lines</h1></div>\n" +
            "        <span class=\"live-pill\">Live API</span></div>");

        if (_loading)
        {
            builder.AddMarkupContent(3, "<div class=\"loading-state\"><span class=\"spinner\"></span><span>Loading lines…</span></div>");
        }
        else if (!string.IsNullOrWhiteSpace(_error))
        {
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "screen-error");
            builder.AddAttribute(6, "role", "alert");
            builder.AddMarkupContent(7, "<strong>Lines could not be loaded</strong>\n            ");
            builder.OpenElement(8, "span");
            builder.AddContent(9, _error);
            builder.CloseElement();
            builder.AddMarkupContent(10, "\n            ");
            builder.OpenElement(11, "button");
            builder.AddAttribute(12, "type", "button");
            // Retry calls LoadAsync again, which clears the old error and shows the spinner.
            builder.AddAttribute(13, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, LoadAsync));
            builder.AddContent(14, "Try again");
            builder.CloseElement();
            builder.CloseElement();
        }
        else if (_lines.Count == 0)
        {
            builder.AddMarkupContent(15,
                "<div class=\"empty-state\"><strong>No active production lines</strong>\n" +
                "            <span>Lines configured on the server will appear here.</span></div>");
        }
        else
        {
            builder.OpenElement(16, "div");
            builder.AddAttribute(17, "class", "line-list");
            foreach (var line in _lines)
            {
                builder.OpenComponent<ProductionLineCard>(18);
                builder.AddComponentParameter(19, "Line", line);
                // Every card is drawn in its compact form on this page.
                builder.AddComponentParameter(20, "Compact", true);
                builder.CloseComponent();
            }
            builder.CloseElement();
        }

        // Outside the chain of states, so the button shows while loading and after an error, as
        // long as the permission is held.
        if (CanViewLines)
        {
            builder.OpenElement(21, "button");
            builder.AddAttribute(22, "class", "storm-button primary");
            builder.AddAttribute(23, "type", "button");
            // Navigation is left to the parent through OnOpenLines; this page only raises it.
            builder.AddAttribute(24, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnOpenLines));
            builder.OpenComponent<MaterialIcon>(25);
            builder.AddComponentParameter(26, "Name", "factory");
            builder.CloseComponent();
            builder.AddMarkupContent(27, "<span>Open production floor</span>");
            builder.CloseElement();
        }

        builder.CloseElement();
    }

    /// <summary>
    /// Returning the task lets Blazor render again when the load finishes.
    /// </summary>
    protected override Task OnInitializedAsync()
    {
        return LoadAsync();
    }

    private async Task LoadAsync()
    {
        _loading = true;
        // Cleared before the call so that a successful retry removes the old error text.
        _error = null;

        try
        {
            // Replaces the whole list in one step; a failure leaves _lines unchanged.
            _lines = await Production.GetLinesAsync();
        }
        catch (Exception ex) when (ex is UnauthorizedAccessException or MobileAccessDeniedException)
        {
            _error = ex.Message;
        }
        catch (HttpRequestException)
        {
            _error = "The app could not reach the production endpoints. Check the server connection and try again.";
        }
        catch (TaskCanceledException)
        {
            _error = "The production request timed out.";
        }
        catch (Exception)
        {
            _error = "The server returned an unexpected response while loading lines.";
        }
        finally
        {
            // Runs on every outcome, so the spinner always clears.
            _loading = false;
        }
    }
}
