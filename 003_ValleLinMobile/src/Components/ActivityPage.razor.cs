/*
 * Shows a page of production activity fetched from the injected overview service, rendered
 * directly with the render tree builder. OnInitializedAsync and the retry button both run
 * LoadAsync. LoadAsync sets the loading flag, error text and item list, and BuildRenderTree reads
 * them to pick one of four views: spinner, error with retry, empty notice, or a timeline of items.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using ValleLin.Mobile.Models;
using ValleLin.Mobile.Services;

namespace ValleLin.Mobile.Components;

public class ActivityPage : ComponentBase
{
    [Inject]
    private IProductionOverviewService Production { get; set; } = null!;

    /// <summary>
    /// Starts as an empty list, not null, so the Count check in BuildRenderTree never meets a null.
    /// </summary>
    private IReadOnlyList<FloorActivityItem> _activity = Array.Empty<FloorActivityItem>();
    private string? _error;
    /// <summary>
    /// Starts true so the first render, before the fetch completes, shows the spinner rather than
    /// the empty-state message.
    /// </summary>
    private bool _loading = true;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "section");
        builder.AddAttribute(1, "class", "page-stack");
        builder.AddMarkupContent(2,
            "<div class=\"page-intro\"><div><span class=\"kicker\">Server notifications</span>\n" +
            "            <h1>Production activity</h1></div>\n" +
            "        <span class=\"live-pill\">Live API</span></div>");

        // Loading is checked before error, and error before the item count. A retry in progress
        // therefore hides the old error, and a failed load shows the error even if items from an
        // earlier load remain in _activity.
        if (_loading)
        {
            builder.AddMarkupContent(3, "<div class=\"loading-state\"><span class=\"spinner\"></span><span>Loading activity…</span></div>");
        }
        else if (!string.IsNullOrWhiteSpace(_error))
        {
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "screen-error");
            builder.AddAttribute(6, "role", "alert");
            builder.AddMarkupContent(7, "<strong>Activity could not be loaded</strong>\n            ");
            builder.OpenElement(8, "span");
            builder.AddContent(9, _error);
            builder.CloseElement();
            builder.AddMarkupContent(10, "\n            ");
            builder.OpenElement(11, "button");
            builder.AddAttribute(12, "type", "button");
            // Creating the callback with this component as receiver makes Blazor re-render after
            // LoadAsync's task finishes, so the retry's outcome appears without a manual
            // StateHasChanged.
            builder.AddAttribute(13, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, LoadAsync));
            builder.AddContent(14, "Try again");
            builder.CloseElement();
            builder.CloseElement();
        }
        else if (_activity.Count == 0)
        {
            builder.AddMarkupContent(15,
                "<div class=\"empty-state\"><strong>No production notifications</strong>\n" +
                "            <span>Production-related server notifications will appear here.</span></div>");
        }
        else
        {
            builder.AddMarkupContent(16, "<div class=\"date-divider\"><span>Recent</span></div>\n        ");
            builder.OpenElement(17, "div");
            builder.AddAttribute(18, "class", "timeline");

            // Every item reuses sequence numbers 19 to 38. No key is set, so the diff matches
            // items by position in the list.
            foreach (var item in _activity)
            {
                builder.OpenElement(19, "article");
                builder.AddAttribute(20, "class", "timeline-item");

                builder.OpenElement(21, "div");
                // Tone is appended as an extra CSS class; a Tone of "warning" yields class
                // "timeline-marker warning".
                builder.AddAttribute(22, "class", "timeline-marker " + item.Tone);
                builder.CloseElement();
                builder.AddMarkupContent(23, "\n                    ");

                builder.OpenElement(24, "div");
                builder.AddAttribute(25, "class", "timeline-card");

                builder.OpenElement(26, "div");
                builder.AddAttribute(27, "class", "timeline-heading");
                builder.OpenElement(28, "strong");
                builder.AddContent(29, item.Title);
                builder.CloseElement();
                builder.OpenElement(30, "span");
                // Formats under the current culture as abbreviated month, day without a leading
                // zero, and 12-hour time with an AM/PM designator.
                builder.AddContent(31, item.OccurredAt.ToString("MMM d, h:mm tt"));
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(32, "\n                        ");

                builder.OpenElement(33, "span");
                builder.AddAttribute(34, "class", "timeline-line");
                builder.AddContent(35, item.Line);
                builder.CloseElement();
                builder.AddMarkupContent(36, "\n                        ");

                builder.OpenElement(37, "p");
                builder.AddContent(38, item.Detail);
                builder.CloseElement();

                builder.CloseElement();
                builder.CloseElement();
            }

            builder.CloseElement();
        }

        builder.CloseElement();
    }

    protected override Task OnInitializedAsync()
    {
        // ComponentBase renders once while this task is pending and again when it completes, which
        // is how the spinner gives way to a result.
        return LoadAsync();
    }

    private async Task LoadAsync()
    {
        _loading = true;
        // Clearing the previous error lets a retry fall back to the loading view instead of
        // keeping the old message.
        _error = null;

        try
        {
            _activity = await Production.GetActivityAsync();
        }
        catch (UnauthorizedAccessException ex)
        {
            // Only this exception's own message reaches the screen; the other handlers replace the
            // error with fixed text.
            _error = ex.Message;
        }
        catch (HttpRequestException)
        {
            _error = "The app could not reach the notification endpoint. Check the server connection and try again.";
        }
        catch (TaskCanceledException)
        {
            // HttpClient reports a timeout as a TaskCanceledException, which this handler turns
            // into a timeout message.
            _error = "The notification request timed out.";
        }
        catch (Exception)
        {
            _error = "STORM returned an unexpected response while loading activity.";
        }
        finally
        {
            // Runs on every path. Since every exception is caught above, the page always leaves
            // the spinner once the call ends.
            _loading = false;
        }
    }
}
