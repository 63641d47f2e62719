/*
 * Root Blazor component that shows a startup screen while a saved session is restored, then shows
 * the login view or the app shell depending on whether the session is authenticated. It subscribes
 * to the session's change event before restoring, so any later sign-in or sign-out re-renders it,
 * and it unsubscribes on disposal.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using ValleLin.Mobile.Services;

namespace ValleLin.Mobile.Components;

public class Main : ComponentBase, IDisposable
{
    [Inject] private MobileSession Session { get; set; } = default!;
    [Inject] private MobileAuthService Auth { get; set; } = default!;

    private bool _starting = true;

    /// <summary>
    /// The sequence numbers 0, 1 and 2 stay fixed per branch, so the renderer can tell the three
    /// views apart when switching between them.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (_starting)
        {
            builder.AddMarkupContent(0, "<div class=\"startup-screen\" aria-label=\"Restoring session\"><img src=\"images/storm_logo.png\" alt=\"STORM\" class=\"startup-logo\">\n        <div class=\"spinner\" aria-hidden=\"true\"></div></div>");
        }
        else if (!Session.IsAuthenticated)
        {
            builder.OpenComponent<LoginView>(1);
            builder.CloseComponent();
        }
        else
        {
            builder.OpenComponent<MobileShell>(2);
            builder.CloseComponent();
        }
    }

    protected override async Task OnInitializedAsync()
    {
        // Subscribing before the awaited restore lets a session change raised during restoration
        // trigger a re-render.
        Session.Changed += OnSessionChanged;
        await Auth.RestoreSessionAsync();
        _starting = false;
    }

    /// <summary>
    /// The event may fire off the renderer's context, so the re-render is dispatched through
    /// InvokeAsync.
    /// </summary>
    private void OnSessionChanged() => InvokeAsync(StateHasChanged);

    public void Dispose() => Session.Changed -= OnSessionChanged;
}
