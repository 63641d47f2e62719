/*
 * Code-behind for a sheet that collects a username, PIN and comment for a delegated authorization
 * and passes them to the parent's AuthorizeAsync callback, showing an error message if that call
 * fails. A submitting flag blocks repeat submits and cancelling while a call is in flight.
 */
using System.Net.Http;
using Microsoft.AspNetCore.Components;
using ValleLin.Client;

namespace ValleLin.Mobile.Components;

public partial class MobileDelegatedAuthorizationSheet
{
    /// <summary>
    /// Username and comment arrive trimmed, while the PIN is passed exactly as typed.
    /// </summary>
    public sealed record Request(string Username, string Pin, string Comment);

    private string _username = string.Empty;
    private string _pin = string.Empty;
    private string _comment = string.Empty;
    private string? _error;
    private bool _submitting;

    [Parameter, EditorRequired] public string Violation { get; set; } = string.Empty;
    [Parameter, EditorRequired] public string ActionSummary { get; set; } = string.Empty;
    [Parameter, EditorRequired] public Func<Request, Task> AuthorizeAsync { get; set; } = default!;
    [Parameter] public EventCallback OnCancel { get; set; }

    /// <summary>
    /// Whitespace-only input counts as empty, so a comment of "  " keeps this false.
    /// </summary>
    private bool CanAuthorize =>
        !_submitting &&
        !string.IsNullOrWhiteSpace(_username) &&
        !string.IsNullOrWhiteSpace(_pin) &&
        !string.IsNullOrWhiteSpace(_comment);

    private async Task Authorize()
    {
        // Rechecking here makes a second call during a pending submit return at once.
        if (!CanAuthorize) return;
        _submitting = true;
        _error = null;
        try
        {
            await AuthorizeAsync(new Request(_username.Trim(), _pin, _comment.Trim()));
        }
        catch (Exception exception) when (exception is UnauthorizedAccessException or ApiPermissionDeniedException or HttpRequestException)
        {
            // These three exception types show their own message; any other failure gets the fixed
            // generic text below.
            _error = exception.Message;
        }
        catch
        {
            _error = "STORM could not authorize this transfer. Check the credentials and try again.";
        }
        finally
        {
            // Runs on success and failure alike, so the form becomes usable again.
            _submitting = false;
        }
    }

    /// <summary>
    /// Cancel does nothing while a submit is pending.
    /// </summary>
    private Task Cancel() => _submitting ? Task.CompletedTask : OnCancel.InvokeAsync();
}
