/*
 * Renders the sign-in screen by hand with RenderTreeBuilder: a server URL field with a drop-down
 * of saved connection profiles, a username field and a password field, all bound to one form
 * model. OnInitialized fills the profile list and the URL field before the first render. The
 * EditForm checks the Required rules through DataAnnotationsValidator and calls SignInAsync only
 * when they pass. The fields _busy, _showConnections and _error are set by the event handlers and
 * read by BuildFormContent on the next render. Sign-in failures become a message in _error, and
 * the password is cleared on success and on failures treated as bad credentials.
 */
using System.ComponentModel.DataAnnotations;
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Maui.Controls;
using ValleLin.Client;
using ValleLin.Mobile.Services;

namespace ValleLin.Mobile.Components;

public class LoginView : ComponentBase
{
    [Inject] private MobileConnectionProfileStore Connections { get; set; } = default!;
    [Inject] private MobileAuthService Auth { get; set; } = default!;

    /// <summary>
    /// Created once and changed in place, so EditForm gets the same Model instance on every render
    /// and keeps the same EditContext and validation state.
    /// </summary>
    private readonly LoginForm _form = new();

    /// <summary>
    /// True only while SignInAsync awaits the auth service; it disables the submit button and adds
    /// the spinner.
    /// </summary>
    private bool _busy;
    /// <summary>
    /// Controls whether the saved-connection menu is rendered; the toggle button flips it, and
    /// picking a profile or submitting closes it.
    /// </summary>
    private bool _showConnections;
    private string? _error;
    /// <summary>
    /// Loaded once in OnInitialized and not refreshed later by this component; the empty array
    /// keeps the menu loop safe if it renders first.
    /// </summary>
    private IReadOnlyList<ConnectionProfile> _connectionProfiles = Array.Empty<ConnectionProfile>();

    /// <summary>
    /// Sequence numbers are fixed literals so the renderer can match frames between renders; the
    /// EditContext passed to ChildContent is ignored and BuildFormContent renders the fields
    /// directly.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "main");
        builder.AddAttribute(1, "class", "desktop-login-screen");
        builder.OpenElement(2, "section");
        builder.AddAttribute(3, "class", "desktop-login-paper");
        builder.AddAttribute(4, "aria-labelledby", "login-product-name");
        builder.OpenComponent<EditForm>(5);
        builder.AddComponentParameter(6, "Model", _form);
        // OnValidSubmit fires only after every Required rule passes, so SignInAsync is never
        // reached with an empty or whitespace-only field.
        builder.AddComponentParameter(7, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, SignInAsync));
        builder.AddComponentParameter(8, "FormName", "mobile-login");
        builder.AddComponentParameter(9, "class", "desktop-login-stack");
        builder.AddComponentParameter(10, "ChildContent", (RenderFragment<EditContext>)(_ => BuildFormContent));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Renders inside EditForm's child content, which is why DataAnnotationsValidator sees the
    /// form's EditContext; numbering restarts at 0 for this fragment.
    /// </summary>
    private void BuildFormContent(RenderTreeBuilder builder)
    {
        builder.OpenComponent<DataAnnotationsValidator>(0);
        builder.CloseComponent();

        builder.AddMarkupContent(1, "<img src=\"images/storm_logo.png\" alt=\"STORM\" class=\"desktop-login-logo\">");
        builder.AddMarkupContent(2, "<div id=\"login-product-name\" class=\"desktop-login-subtitle\">Inventory &amp; Production Management</div>");

        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "desktop-outlined-field connection-picker-field");
        builder.AddMarkupContent(5, "<svg class=\"desktop-field-icon\" viewBox=\"0 0 24 24\" aria-hidden=\"true\"><path d=\"M20 13H4c-1.1 0-2 .9-2 2v4c0 1.1.9 2 2 2h16c1.1 0 2-.9 2-2v-4c0-1.1-.9-2-2-2ZM7 19c-1.1 0-2-.9-2-2s.9-2 2-2 2 .9 2 2-.9 2-2 2ZM20 3H4c-1.1 0-2 .9-2 2v4c0 1.1.9 2 2 2h16c1.1 0 2-.9 2-2V5c0-1.1-.9-2-2-2ZM7 9c-1.1 0-2-.9-2-2s.9-2 2-2 2 .9 2 2-.9 2-2 2Z\"></path></svg>");
        builder.AddMarkupContent(6, "<label for=\"api-url\">Organization or server URL</label>");
        builder.OpenComponent<InputText>(7);
        builder.AddComponentParameter(8, "id", "api-url");
        builder.AddComponentParameter(9, "inputmode", "text");
        builder.AddComponentParameter(10, "placeholder", "playground or https://server.example.com");
        builder.AddComponentParameter(11, "Value", _form.ServerUrl);
        // ValueChanged writes the typed text back into _form, and ValueExpression names the same
        // property so validation messages attach to this field.
        builder.AddComponentParameter(12, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) => _form.ServerUrl = value));
        builder.AddComponentParameter(13, "ValueExpression", (Expression<Func<string>>)(() => _form.ServerUrl));
        builder.CloseComponent();
        builder.OpenElement(14, "button");
        builder.AddAttribute(15, "class", "connection-picker-toggle");
        builder.AddAttribute(16, "type", "button");
        builder.AddAttribute(17, "aria-label", "Choose a saved organization or server");
        builder.AddAttribute(18, "aria-expanded", _showConnections);
        builder.AddAttribute(19, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ToggleConnections));
        builder.AddMarkupContent(20, "<svg viewBox=\"0 0 24 24\" aria-hidden=\"true\"><path d=\"m7 10 5 5 5-5H7Z\"></path></svg>");
        builder.CloseElement();
        builder.CloseElement();

        // The menu lists every loaded profile whatever has been typed; the empty-state text
        // appears only when no profiles were loaded at all.
        if (_showConnections)
        {
            builder.OpenElement(21, "div");
            builder.AddAttribute(22, "class", "connection-picker-menu");
            builder.AddAttribute(23, "role", "listbox");
            builder.AddAttribute(24, "aria-label", "Saved organizations and servers");
            foreach (var profile in _connectionProfiles)
            {
                builder.OpenElement(25, "button");
                builder.AddAttribute(26, "type", "button");
                builder.AddAttribute(27, "role", "option");
                // Comparison ignores case, so typing "abc" marks a profile with Entry "ABC" as
                // selected.
                builder.AddAttribute(28, "aria-selected", string.Equals(_form.ServerUrl, profile.Entry, StringComparison.OrdinalIgnoreCase));
                // Each foreach iteration has its own profile variable, so each option button's
                // lambda selects its own profile and not the last one.
                builder.AddAttribute(29, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SelectConnection(profile)));
                builder.OpenElement(30, "span");
                builder.AddContent(31, profile.Entry);
                builder.CloseElement();
                builder.OpenElement(32, "small");
                builder.AddContent(33, profile.ResolvedBaseUrl);
                builder.CloseElement();
                builder.CloseElement();
            }

            if (_connectionProfiles.Count == 0)
            {
                builder.AddMarkupContent(34, "<div class=\"connection-picker-empty\">No saved connection matches this entry.</div>");
            }

            builder.CloseElement();
        }

        builder.OpenComponent<ValidationMessage<string>>(35);
        builder.AddComponentParameter(36, "For", (Expression<Func<string>>)(() => _form.ServerUrl));
        builder.CloseComponent();

        builder.OpenElement(37, "div");
        builder.AddAttribute(38, "class", "desktop-outlined-field");
        builder.AddMarkupContent(39, "<svg class=\"desktop-field-icon\" viewBox=\"0 0 24 24\" aria-hidden=\"true\"><path d=\"M12 12c2.21 0 4-1.79 4-4s-1.79-4-4-4-4 1.79-4 4 1.79 4 4 4Zm0 2c-2.67 0-8 1.34-8 4v2h16v-2c0-2.66-5.33-4-8-4Z\"></path></svg>");
        builder.AddMarkupContent(40, "<label for=\"username\">Username</label>");
        builder.OpenComponent<InputText>(41);
        builder.AddComponentParameter(42, "id", "username");
        builder.AddComponentParameter(43, "autocomplete", "username");
        builder.AddComponentParameter(44, "Value", _form.Username);
        builder.AddComponentParameter(45, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) => _form.Username = value));
        builder.AddComponentParameter(46, "ValueExpression", (Expression<Func<string>>)(() => _form.Username));
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenComponent<ValidationMessage<string>>(47);
        builder.AddComponentParameter(48, "For", (Expression<Func<string>>)(() => _form.Username));
        builder.CloseComponent();

        builder.OpenElement(49, "div");
        builder.AddAttribute(50, "class", "desktop-outlined-field");
        builder.AddMarkupContent(51, "<svg class=\"desktop-field-icon\" viewBox=\"0 0 24 24\" aria-hidden=\"true\"><path d=\"M18 8h-1V6c0-2.76-2.24-5-5-5S7 3.24 7 6v2H6c-1.1 0-2 .9-2 2v10c0 1.1.9 2 2 2h12c1.1 0 2-.9 2-2V10c0-1.1-.9-2-2-2Zm-6 9c-1.1 0-2-.9-2-2s.9-2 2-2 2 .9 2 2-.9 2-2 2ZM9 8V6c0-1.66 1.34-3 3-3s3 1.34 3 3v2H9Z\"></path></svg>");
        builder.AddMarkupContent(52, "<label for=\"password\">Password</label>");
        builder.OpenComponent<InputText>(53);
        builder.AddComponentParameter(54, "id", "password");
        builder.AddComponentParameter(55, "type", "password");
        builder.AddComponentParameter(56, "autocomplete", "current-password");
        builder.AddComponentParameter(57, "Value", _form.Password);
        builder.AddComponentParameter(58, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) => _form.Password = value));
        builder.AddComponentParameter(59, "ValueExpression", (Expression<Func<string>>)(() => _form.Password));
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenComponent<ValidationMessage<string>>(60);
        builder.AddComponentParameter(61, "For", (Expression<Func<string>>)(() => _form.Password));
        builder.CloseComponent();

        // An error that is null, empty or only whitespace shows no alert box.
        if (!string.IsNullOrWhiteSpace(_error))
        {
            builder.OpenElement(62, "div");
            builder.AddAttribute(63, "class", "desktop-login-alert error");
            builder.AddAttribute(64, "role", "alert");
            builder.AddContent(65, _error);
            builder.CloseElement();
        }

        builder.OpenElement(66, "div");
        builder.AddAttribute(67, "class", "desktop-login-actions");
        builder.OpenElement(68, "button");
        builder.AddAttribute(69, "class", "desktop-sign-in");
        builder.AddAttribute(70, "type", "submit");
        // Disabling the submit button while busy blocks a second submit during the await.
        builder.AddAttribute(71, "disabled", _busy);
        if (_busy)
        {
            builder.AddMarkupContent(72, "<span class=\"desktop-button-spinner\" aria-hidden=\"true\"></span>");
        }
        builder.AddMarkupContent(73, "<span>Sign In</span>");
        builder.CloseElement();
        builder.OpenElement(74, "button");
        builder.AddAttribute(75, "class", "desktop-exit");
        builder.AddAttribute(76, "type", "button");
        builder.AddAttribute(77, "title", "Exit");
        builder.AddAttribute(78, "aria-label", "Exit");
        builder.AddAttribute(79, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ExitApplication));
        builder.AddMarkupContent(80, "<svg viewBox=\"0 0 24 24\" aria-hidden=\"true\"><path d=\"m16.56 5.44-1.45 1.45A5.98 5.98 0 0 1 18 12a6 6 0 1 1-9.12-5.12L7.44 5.44A7.98 7.98 0 0 0 4 12a8 8 0 1 0 12.56-6.56ZM11 2h2v10h-2V2Z\"></path></svg>");
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Runs before the first render, so the URL field opens with the auth service's saved server
    /// URL and the menu has its profiles.
    /// </summary>
    protected override void OnInitialized()
    {
        _connectionProfiles = Connections.GetProfiles();
        _form.ServerUrl = Auth.SavedServerUrl;
    }

    private void ToggleConnections()
    {
        _showConnections = !_showConnections;
    }

    /// <summary>
    /// Copies the profile's Entry (not ResolvedBaseUrl) into the URL field and clears any earlier
    /// error.
    /// </summary>
    private void SelectConnection(ConnectionProfile profile)
    {
        _form.ServerUrl = profile.Entry;
        _showConnections = false;
        _error = null;
    }

    /// <summary>
    /// State is reset first so the spinner shows and the menu closes during the await; each outcome
    /// then sets _error and decides whether the password is kept.
    /// </summary>
    private async Task SignInAsync()
    {
        _busy = true;
        _error = null;
        _showConnections = false;

        try
        {
            await Auth.SignInAsync(_form.ServerUrl, _form.Username, _form.Password);
            // On success only the password is cleared; the server URL and username stay in the
            // form.
            _form.Password = string.Empty;
        }
        catch (UnauthorizedAccessException)
        {
            _error = "Invalid username or password.";
            _form.Password = string.Empty;
        }
        catch (ApiNotReadyException exception)
        {
            // The password is kept here, so the user can retry without typing it again.
            _error = exception.Message;
        }
        catch (InvalidOperationException exception) when (exception.Message.StartsWith("Enter ", StringComparison.Ordinal))
        {
            _error = exception.Message;
        }
        catch (Exception exception)
        {
            // Any other failure whose message contains "401" or "Unauthorized" in any case counts
            // as bad credentials, e.g. "Response status code does not indicate success: 401
            // (Unauthorized)." shows "Invalid username or password."; anything else is shown after
            // the "Connected but login failed: " prefix.
            _error = exception.Message.Contains("401", StringComparison.OrdinalIgnoreCase)
                || exception.Message.Contains("Unauthorized", StringComparison.OrdinalIgnoreCase)
                    ? "Invalid username or password."
                    : "Connected but login failed: " + exception.Message;
            _form.Password = string.Empty;
        }
        finally
        {
            // Runs on every path, including exceptions not caught above, so the button is enabled
            // again; Blazor re-renders once the handler's task completes.
            _busy = false;
        }
    }

    private static void ExitApplication()
    {
        // Does nothing when there is no current MAUI Application.
        Application.Current?.Quit();
    }

    /// <summary>
    /// Every field is Required, which also rejects whitespace-only text, and InputText writes its
    /// values back here.
    /// </summary>
    private sealed class LoginForm
    {
        [Required]
        public string ServerUrl { get; set; } = string.Empty;

        [Required]
        public string Username { get; set; } = string.Empty;

        [Required]
        public string Password { get; set; } = string.Empty;
    }
}
