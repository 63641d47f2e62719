/*
 * Renders a Blazor account screen directly through RenderTreeBuilder rather than markup. On
 * initialization it loads the current profile from Api and copies its email, phone and
 * notification flag into editable fields. It then draws an identity card, a profile form, password
 * and PIN forms, and a read-only access summary. Every action follows the same pattern: set a busy
 * flag, clear the message, call Api, replace _profile with the returned profile, and report it to
 * the parent through OnProfileChanged. Password and PIN changes instead end by signing out through
 * Auth.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using ValleLin.Core.Models;
using ValleLin.Mobile.Services;

namespace ValleLin.Mobile.Components;

public class AccountPage : ComponentBase
{
    [Parameter] public EventCallback OnBack { get; set; }
    [Parameter] public EventCallback<UserProfile> OnProfileChanged { get; set; }
    /// <summary>
    /// Session is read only for the initials fallback; Auth is used only to sign out after a
    /// credential change.
    /// </summary>
    [Inject] private MobileSession Session { get; set; } = default!;
    [Inject] private MobileAuthService Auth { get; set; } = default!;
    [Inject] private MobileApiService Api { get; set; } = default!;

    /// <summary>
    /// Null while loading and after a failed load. BuildRenderTree uses this to choose between the
    /// error screen and the loaded view.
    /// </summary>
    private UserProfile? _profile;
    /// <summary>
    /// Starts true so the first render, before OnInitializedAsync finishes, shows the spinner and
    /// disables refresh.
    /// </summary>
    private bool _loading = true;
    /// <summary>
    /// Held by the profile save and both credential changes. It disables the text inputs, and the
    /// picture handlers refuse to run while it is set.
    /// </summary>
    private bool _busy;
    /// <summary>
    /// A separate flag for picture upload and removal, so the text fields stay usable during
    /// picture work.
    /// </summary>
    private bool _pictureBusy;
    /// <summary>
    /// One shared banner for every action. An empty string hides it.
    /// </summary>
    private string _message = string.Empty;
    private bool _messageIsError;
    private string _email = string.Empty;
    private string _phone = string.Empty;
    private bool _emailNotificationsEnabled;
    /// <summary>
    /// A separate PIN field for saving the profile, kept apart from _currentPin so the profile form
    /// and the PIN-change form never share input.
    /// </summary>
    private string _profileCurrentPin = string.Empty;
    private string _currentPassword = string.Empty;
    private string _newPassword = string.Empty;
    private string _confirmPassword = string.Empty;
    private string _currentPin = string.Empty;
    private string _newPin = string.Empty;
    private string _confirmPin = string.Empty;

    /// <summary>
    /// Takes the uppercased first letter of each non-blank name part, at most two. For example,
    /// "ana" and "lee" give "AL", and a blank first name with "lee" gives "L". When both are blank
    /// the joined string is empty, so the first character of the session username is used instead.
    /// </summary>
    private string Initials => string.Join(string.Empty,
        new[] { _profile?.FirstName, _profile?.LastName }
            .Where(value => !string.IsNullOrWhiteSpace(value))
            .Take(2)
            .Select(value => char.ToUpperInvariant(value![0]))) is { Length: > 0 } initials
        ? initials
        : Session.Username.Substring(0, 1).ToUpperInvariant();
    /// <summary>
    /// Joins the names and trims, so a missing part leaves no stray space. For example, "Ana" with
    /// a null last name gives "Ana", and two nulls trim to "" and fall back to "STORM user".
    /// </summary>
    private string DisplayName => $"{_profile?.FirstName} {_profile?.LastName}".Trim() is { Length: > 0 } value ? value : "STORM user";
    /// <summary>
    /// Checks only that all three fields are filled and nothing is busy. Whether the new password
    /// and its confirmation match is checked later, in ChangePasswordAsync.
    /// </summary>
    private bool CanChangePassword => !_busy
        && !string.IsNullOrWhiteSpace(_currentPassword)
        && !string.IsNullOrWhiteSpace(_newPassword)
        && !string.IsNullOrWhiteSpace(_confirmPassword);
    private bool CanChangePin => !_busy
        && !string.IsNullOrWhiteSpace(_currentPin)
        && !string.IsNullOrWhiteSpace(_newPin)
        && !string.IsNullOrWhiteSpace(_confirmPin);

    /// <summary>
    /// The sequence numbers are fixed per call site so the diffing can match frames between
    /// renders. Helper output is wrapped in regions so each helper can number from 0 without
    /// clashing with this method.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "section");
        builder.AddAttribute(1, "class", "page-stack account-page");

        builder.OpenElement(2, "button");
        builder.AddAttribute(3, "class", "back-button");
        builder.AddAttribute(4, "type", "button");
        builder.AddAttribute(5, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnBack));
        // AddIcon uses two sequence numbers (sequence and sequence + 1), which is why the next
        // number here skips ahead.
        AddIcon(builder, 6, "back");
        builder.AddMarkupContent(8, " More ");
        builder.CloseElement();
        builder.AddMarkupContent(9, " ");

        builder.OpenElement(10, "div");
        builder.AddAttribute(11, "class", "page-intro account-page-heading");
        builder.AddMarkupContent(12, "<div><span class=\"kicker\">User control panel</span> <h1>My account</h1></div> ");
        builder.OpenElement(13, "button");
        builder.AddAttribute(14, "class", "icon-action");
        builder.AddAttribute(15, "type", "button");
        builder.AddAttribute(16, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, LoadAsync));
        // Refresh is blocked while a load or a form action is running, so a reload cannot
        // overwrite _profile halfway through a save.
        builder.AddAttribute(17, "disabled", _loading || _busy);
        builder.AddAttribute(18, "aria-label", "Refresh account");
        AddIcon(builder, 19, "refresh");
        builder.CloseElement();
        builder.CloseElement();

        // There are three states: loading; a failed load, where _profile is null and _message
        // holds the error set by LoadAsync; and the full account view.
        if (_loading)
        {
            builder.AddMarkupContent(21, "<div class=\"loading-state\"><span class=\"spinner\"></span><span>Loading your account…</span></div>");
        }
        else if (_profile is null)
        {
            builder.OpenElement(22, "div");
            builder.AddAttribute(23, "class", "screen-error");
            builder.AddAttribute(24, "role", "alert");
            builder.AddMarkupContent(25, "<strong>Account could not be loaded</strong> ");
            builder.OpenElement(26, "span");
            builder.AddContent(27, _message);
            builder.CloseElement();
            builder.AddMarkupContent(28, " ");
            builder.OpenElement(29, "button");
            builder.AddAttribute(30, "type", "button");
            builder.AddAttribute(31, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, LoadAsync));
            builder.AddContent(32, "Try again");
            builder.CloseElement();
            builder.CloseElement();
        }
        else
        {
            builder.OpenRegion(33);
            BuildIdentityCard(builder, _profile);
            builder.CloseRegion();

            // The banner appears only in the loaded view. A failed load shows its message inside
            // the error block above instead.
            if (!string.IsNullOrWhiteSpace(_message))
            {
                builder.OpenElement(34, "div");
                builder.AddAttribute(35, "class", "account-message " + (_messageIsError ? "error" : "success"));
                builder.AddAttribute(36, "role", "status");
                AddIcon(builder, 37, _messageIsError ? "warning" : "verified");
                builder.AddMarkupContent(39, " ");
                builder.OpenElement(40, "span");
                builder.AddContent(41, _message);
                builder.CloseElement();
                builder.CloseElement();
            }

            builder.OpenRegion(42);
            BuildProfileSection(builder);
            builder.CloseRegion();

            builder.OpenRegion(43);
            BuildPasswordSection(builder);
            builder.CloseRegion();

            builder.OpenRegion(44);
            BuildPinSection(builder);
            builder.CloseRegion();

            builder.OpenRegion(45);
            BuildAccessSection(builder, _profile);
            builder.CloseRegion();
        }

        builder.CloseElement();
    }

    private void BuildIdentityCard(RenderTreeBuilder builder, UserProfile profile)
    {
        // Decides both the "Change" or "Add photo" wording and whether the Remove button is
        // rendered.
        var hasPicture = !string.IsNullOrWhiteSpace(profile.ProfilePictureDataUrl);

        builder.OpenElement(0, "article");
        builder.AddAttribute(1, "class", "account-identity-card");
        builder.OpenComponent<UserAvatar>(2);
        builder.AddComponentParameter(3, "CssClass", "large-avatar account-avatar");
        builder.AddComponentParameter(4, "ProfilePictureDataUrl", profile.ProfilePictureDataUrl);
        builder.AddComponentParameter(5, "Initials", Initials);
        builder.AddComponentParameter(6, "AltText", "Profile picture for " + profile.Username);
        builder.CloseComponent();
        builder.AddMarkupContent(7, " ");

        builder.OpenElement(8, "div");
        builder.AddAttribute(9, "class", "account-identity-copy");
        builder.AddMarkupContent(10, "<span>Signed in as</span> ");
        builder.OpenElement(11, "strong");
        builder.AddContent(12, profile.Username);
        builder.CloseElement();
        builder.AddMarkupContent(13, " ");
        builder.OpenElement(14, "small");
        builder.AddContent(15, DisplayName);
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(16, " ");

        builder.OpenElement(17, "div");
        builder.AddAttribute(18, "class", "profile-picture-actions");
        // The InputFile sits inside the label, so tapping the styled label opens the file picker.
        // The "disabled" class only changes styling; the InputFile's own disabled parameter is
        // what blocks input.
        builder.OpenElement(19, "label");
        builder.AddAttribute(20, "class", "profile-picture-button " + (_pictureBusy ? "disabled" : string.Empty));
        AddIcon(builder, 21, "camera");
        builder.AddMarkupContent(23, " ");
        builder.OpenElement(24, "span");
        builder.AddContent(25, hasPicture ? "Change" : "Add photo");
        builder.CloseElement();
        builder.AddMarkupContent(26, " ");
        builder.OpenComponent<InputFile>(27);
        builder.AddComponentParameter(28, "OnChange", EventCallback.Factory.Create<InputFileChangeEventArgs>(this, UpdateProfilePictureAsync));
        // This only filters what the picker offers. The upload handler converts whatever is chosen
        // to JPEG anyway.
        builder.AddComponentParameter(29, "accept", "image/jpeg,image/png,image/webp");
        builder.AddComponentParameter(30, "disabled", _busy || _pictureBusy);
        builder.CloseComponent();
        builder.CloseElement();

        if (hasPicture)
        {
            builder.OpenElement(31, "button");
            builder.AddAttribute(32, "class", "profile-picture-remove");
            builder.AddAttribute(33, "type", "button");
            builder.AddAttribute(34, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, RemoveProfilePictureAsync));
            builder.AddAttribute(35, "disabled", _busy || _pictureBusy);
            builder.AddAttribute(36, "aria-label", "Remove profile picture");
            AddIcon(builder, 37, "delete");
            builder.AddMarkupContent(39, " Remove ");
            builder.CloseElement();
        }

        builder.CloseElement();
        builder.CloseElement();
    }

    private void BuildProfileSection(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "section");
        builder.AddAttribute(1, "class", "account-section");
        AddSectionHeading(builder, 2, "account-section-icon", "account", "Contact", "Profile details");
        builder.AddMarkupContent(3, " ");

        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "account-field-grid");
        // Arguments follow AddCredentialField's order: class, label, type, maxlength, inputmode
        // (null means none), autocomplete, current value and setter.
        AddCredentialField(builder, 6, "account-field", "Email address", "email", "320", null, "email", _email, value => _email = value);
        builder.AddMarkupContent(7, " ");
        AddCredentialField(builder, 8, "account-field", "Phone number", "tel", "50", null, "tel", _phone, value => _phone = value);
        builder.CloseElement();
        builder.AddMarkupContent(9, " ");

        builder.OpenElement(10, "label");
        builder.AddAttribute(11, "class", "account-toggle");
        builder.OpenElement(12, "input");
        builder.AddAttribute(13, "type", "checkbox");
        builder.AddAttribute(14, "disabled", _busy);
        // The checkbox is bound by hand. FormatValue renders the current state, the binder writes
        // changes back, and SetUpdatesAttributeName tells the renderer the browser itself changes
        // "checked".
        builder.AddAttribute(15, "checked", BindConverter.FormatValue(_emailNotificationsEnabled));
        builder.AddAttribute(16, "onchange", EventCallback.Factory.CreateBinder(this, value => _emailNotificationsEnabled = value, _emailNotificationsEnabled));
        builder.SetUpdatesAttributeName("checked");
        builder.CloseElement();
        builder.AddMarkupContent(17, " <span><strong>Email notifications</strong><small>Store my preference for supplemental email alerts.</small></span>");
        builder.CloseElement();
        builder.AddMarkupContent(18, " ");

        // Saving contact details needs the current PIN. This field is cleared after every save
        // attempt, successful or not, so it must be re-entered each time.
        AddCredentialField(builder, 19, "account-field credential-field", "Current authorization PIN", "password", "12", "numeric", "current-password",
            _profileCurrentPin, value => _profileCurrentPin = value, "Required to save contact or notification changes.");
        builder.AddMarkupContent(20, " ");

        builder.OpenElement(21, "button");
        builder.AddAttribute(22, "class", "account-primary-button");
        builder.AddAttribute(23, "type", "button");
        builder.AddAttribute(24, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SaveProfileAsync));
        // The save button also waits for picture work, because both operations send the same
        // profile version.
        builder.AddAttribute(25, "disabled", _busy || _pictureBusy || string.IsNullOrWhiteSpace(_profileCurrentPin));
        AddIcon(builder, 26, "save");
        builder.AddMarkupContent(28, " Save profile ");
        builder.CloseElement();
        builder.CloseElement();
    }

    private void BuildPasswordSection(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "section");
        builder.AddAttribute(1, "class", "account-section");
        AddSectionHeading(builder, 2, "account-section-icon warning", "password", "Sign-in security", "Change password");
        builder.AddMarkupContent(3, " ");

        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "account-field-grid credential-grid");
        AddCredentialField(builder, 6, "account-field", "Current password", "password", "1024", null, "current-password",
            _currentPassword, value => _currentPassword = value);
        builder.AddMarkupContent(7, " ");
        AddCredentialField(builder, 8, "account-field", "New password", "password", "1024", null, "new-password",
            _newPassword, value => _newPassword = value, "At least 8 characters.");
        builder.AddMarkupContent(9, " ");
        AddCredentialField(builder, 10, "account-field", "Confirm new password", "password", "1024", null, "new-password",
            _confirmPassword, value => _confirmPassword = value);
        builder.CloseElement();
        builder.AddMarkupContent(11, " ");

        // CanChangePassword is evaluated at render time, so the button's enabled state reflects
        // the fields as of the last input event.
        AddCredentialActions(builder, 12, " Changing your password signs out every active STORM session.",
            "password", "Change password", ChangePasswordAsync, CanChangePassword);
        builder.CloseElement();
    }

    private void BuildPinSection(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "section");
        builder.AddAttribute(1, "class", "account-section");
        AddSectionHeading(builder, 2, "account-section-icon warning", "pin", "Step-up security", "Change authorization PIN");
        builder.AddMarkupContent(3, " ");

        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "account-field-grid credential-grid");
        AddCredentialField(builder, 6, "account-field", "Current PIN", "password", "12", "numeric", "current-password",
            _currentPin, value => _currentPin = value);
        builder.AddMarkupContent(7, " ");
        AddCredentialField(builder, 8, "account-field", "New PIN", "password", "12", "numeric", "new-password",
            _newPin, value => _newPin = value, "4 to 12 digits.");
        builder.AddMarkupContent(9, " ");
        AddCredentialField(builder, 10, "account-field", "Confirm new PIN", "password", "12", "numeric", "new-password",
            _confirmPin, value => _confirmPin = value);
        builder.CloseElement();
        builder.AddMarkupContent(11, " ");

        AddCredentialActions(builder, 12, " Changing your PIN signs out every active STORM session.",
            "pin", "Change PIN", ChangePinAsync, CanChangePin);
        builder.CloseElement();
    }

    /// <summary>
    /// Static because it reads only the profile passed in, not component state.
    /// </summary>
    private static void BuildAccessSection(RenderTreeBuilder builder, UserProfile profile)
    {
        builder.OpenElement(0, "section");
        builder.AddAttribute(1, "class", "account-section access-section");
        AddSectionHeading(builder, 2, "account-section-icon", "verified", "Read only", "My access");
        builder.AddMarkupContent(3, " <span class=\"access-label\">Assigned roles</span> ");

        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "access-chip-list");
        // The neutral chip appears only when both role lists are empty. Otherwise permanent chips
        // are listed first, then temporary chips suffixed with " · temporary".
        if (profile.PermanentRoles.Count == 0 && profile.TemporaryRoles.Count == 0)
        {
            builder.AddMarkupContent(6, "<span class=\"access-chip neutral\">No assigned roles</span>");
        }
        foreach (var role in profile.PermanentRoles)
        {
            builder.OpenElement(7, "span");
            builder.AddAttribute(8, "class", "access-chip");
            builder.AddContent(9, role.Name);
            builder.CloseElement();
        }
        foreach (var role in profile.TemporaryRoles)
        {
            builder.OpenElement(10, "span");
            builder.AddAttribute(11, "class", "access-chip temporary");
            builder.AddContent(12, role.Name);
            builder.AddContent(13, " · temporary");
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.AddMarkupContent(14, " ");

        // Builds the plural by hand: 1 gives "1 effective permission", and 0 or 3 give "0
        // effective permissions" or "3 effective permissions".
        var permissionCount = profile.EffectivePermissions.Count;
        builder.OpenElement(15, "small");
        builder.AddAttribute(16, "class", "access-summary");
        builder.AddContent(17, permissionCount);
        builder.AddContent(18, " effective permission");
        builder.AddContent(19, permissionCount == 1 ? string.Empty : "s");
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Uses two sequence numbers, so callers leave a gap after the one they pass.
    /// </summary>
    private static void AddIcon(RenderTreeBuilder builder, int sequence, string name)
    {
        builder.OpenComponent<MaterialIcon>(sequence);
        builder.AddComponentParameter(sequence + 1, "Name", name);
        builder.CloseComponent();
    }

    /// <summary>
    /// The region gives the heading its own sequence space starting at 0, so every section can call
    /// this with the same outer number.
    /// </summary>
    private static void AddSectionHeading(RenderTreeBuilder builder, int sequence, string iconClass, string icon, string kicker, string title)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "account-section-heading");
        builder.OpenElement(2, "span");
        builder.AddAttribute(3, "class", iconClass);
        AddIcon(builder, 4, icon);
        builder.CloseElement();
        builder.AddMarkupContent(6, " ");
        builder.OpenElement(7, "div");
        builder.OpenElement(8, "span");
        builder.AddContent(9, kicker);
        builder.CloseElement();
        builder.OpenElement(10, "strong");
        builder.AddContent(11, title);
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseRegion();
    }

    /// <summary>
    /// Renders a label wrapping an input that is bound manually. It is shared by the profile,
    /// password and PIN forms; the setter lambda chooses which field receives the text.
    /// </summary>
    private void AddCredentialField(RenderTreeBuilder builder, int sequence, string cssClass, string label, string type, string maxLength,
        string? inputMode, string autocomplete, string value, Action<string> setter, string? hint = null)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "label");
        builder.AddAttribute(1, "class", cssClass);
        builder.OpenElement(2, "span");
        builder.AddContent(3, label);
        builder.CloseElement();
        builder.AddMarkupContent(4, " ");
        builder.OpenElement(5, "input");
        builder.AddAttribute(6, "type", type);
        builder.AddAttribute(7, "maxlength", maxLength);
        if (inputMode is not null)
        {
            // Sequence 8 is present or absent depending on inputMode. That is allowed because
            // sequence numbers only need to be fixed per call site, not present on every render.
            builder.AddAttribute(8, "inputmode", inputMode);
        }
        builder.AddAttribute(9, "autocomplete", autocomplete);
        // Every text input locks while _busy is set, so values cannot change under a request in
        // flight.
        builder.AddAttribute(10, "disabled", _busy);
        builder.AddAttribute(11, "value", BindConverter.FormatValue(value));
        // Binding on "oninput" updates the field on each keystroke rather than on blur. That keeps
        // CanChangePassword and CanChangePin current for the button state. A null value is stored
        // as an empty string.
        builder.AddAttribute(12, "oninput", EventCallback.Factory.CreateBinder(this, newValue => setter(newValue ?? string.Empty), value));
        builder.SetUpdatesAttributeName("value");
        builder.CloseElement();
        if (hint is not null)
        {
            builder.AddMarkupContent(13, " ");
            builder.OpenElement(14, "small");
            builder.AddContent(15, hint);
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.CloseRegion();
    }

    /// <summary>
    /// The enabled flag is computed by the caller at render time. The handlers recheck their own
    /// conditions because state may have changed by the time of the click.
    /// </summary>
    private void AddCredentialActions(RenderTreeBuilder builder, int sequence, string warning, string icon, string label, Func<Task> action, bool enabled)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "credential-warning");
        AddIcon(builder, 2, "warning");
        builder.AddContent(4, warning);
        builder.CloseElement();
        builder.AddMarkupContent(5, " ");
        builder.OpenElement(6, "button");
        builder.AddAttribute(7, "class", "account-warning-button");
        builder.AddAttribute(8, "type", "button");
        builder.AddAttribute(9, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, action));
        builder.AddAttribute(10, "disabled", !enabled);
        AddIcon(builder, 11, icon);
        builder.AddContent(13, " " + label + " ");
        builder.CloseElement();
        builder.CloseRegion();
    }

    /// <summary>
    /// The first render shows the spinner, because _loading starts true, until this load completes.
    /// </summary>
    protected override Task OnInitializedAsync() => LoadAsync();

    /// <summary>
    /// Used both for the first load and for the refresh and "Try again" buttons.
    /// </summary>
    private async Task LoadAsync()
    {
        _loading = true;
        SetMessage(string.Empty, false);
        try
        {
            _profile = await Api.GetCurrentProfileAsync();
            // Overwrites any unsaved edits in the profile form with the server's values.
            _email = _profile.Email;
            _phone = _profile.Phone;
            _emailNotificationsEnabled = _profile.EmailNotificationsEnabled;
            // A throw from the parent's callback also lands in the catch below, which discards the
            // profile and shows the error screen.
            await OnProfileChanged.InvokeAsync(_profile);
        }
        catch (Exception exception)
        {
            // Clearing the profile switches the render to the error block, with this message and a
            // retry button.
            _profile = null;
            SetMessage(FriendlyMessage(exception), true);
        }
        finally { _loading = false; }
    }

    private async Task SaveProfileAsync()
    {
        // Also guards against a second tap landing while a save or a picture change is still
        // running, since both send the same profile version.
        if (_profile is null || _busy || _pictureBusy) return;
        _busy = true;
        SetMessage(string.Empty, false);
        try
        {
            // The returned profile replaces the local one, so the next save or picture change
            // sends the version from this response.
            _profile = await Api.UpdateCurrentProfileAsync(new UserProfileUpdateCommand
            {
                CurrentPin = _profileCurrentPin,
                Email = _email,
                Phone = _phone,
                ExpectedProfileVersion = _profile.ProfileVersion,
                EmailNotificationsEnabled = _emailNotificationsEnabled
            });
            // Reloads the editable fields from the returned profile, so the form shows what the
            // server stored rather than what was typed.
            _email = _profile.Email;
            _phone = _profile.Phone;
            _emailNotificationsEnabled = _profile.EmailNotificationsEnabled;
            await OnProfileChanged.InvokeAsync(_profile);
            // The success message is set after the callback, so a failing callback shows its error
            // instead.
            SetMessage("Your profile was saved.", false);
        }
        catch (Exception exception)
        {
            SetMessage(FriendlyMessage(exception), true);
        }
        finally { _profileCurrentPin = string.Empty; _busy = false; }
    }

    private async Task ChangePasswordAsync()
    {
        if (!CanChangePassword) return;
        // Ordinal comparison requires an exact, case-sensitive match. A mismatch reports an error
        // without sending anything and keeps the typed fields.
        if (!string.Equals(_newPassword, _confirmPassword, StringComparison.Ordinal))
        {
            SetMessage("The new password and confirmation do not match.", true);
            return;
        }

        _busy = true;
        SetMessage(string.Empty, false);
        try
        {
            await Api.ChangeCurrentPasswordAsync(new UserPasswordChangeCommand
            {
                CurrentPassword = _currentPassword,
                NewPassword = _newPassword
            });
            // Fields are wiped before signing out, and the finally block wipes them again. On a
            // failed request the user must therefore retype every field.
            ClearPasswordFields();
            await Auth.SignOutAsync();
        }
        catch (Exception exception) { SetMessage(FriendlyMessage(exception), true); }
        finally { ClearPasswordFields(); _busy = false; }
    }

    private async Task ChangePinAsync()
    {
        if (!CanChangePin) return;
        // Same exact-match check as the password form. A mismatch sends no request.
        if (!string.Equals(_newPin, _confirmPin, StringComparison.Ordinal))
        {
            SetMessage("The new PIN and confirmation do not match.", true);
            return;
        }

        _busy = true;
        SetMessage(string.Empty, false);
        try
        {
            await Api.ChangeCurrentPinAsync(new UserPinChangeCommand
            {
                CurrentPin = _currentPin,
                NewPin = _newPin
            });
            // As with the password, PIN fields are cleared before sign-out, and again on failure.
            ClearPinFields();
            await Auth.SignOutAsync();
        }
        catch (Exception exception) { SetMessage(FriendlyMessage(exception), true); }
        finally { ClearPinFields(); _busy = false; }
    }

    /// <summary>
    /// Picture work uses its own _pictureBusy flag, so the text forms stay editable during an
    /// upload, though Save profile waits for it. The guard still refuses while a form action holds
    /// _busy.
    /// </summary>
    private async Task UpdateProfilePictureAsync(InputFileChangeEventArgs args)
    {
        if (_profile is null || _pictureBusy || _busy) return;
        _pictureBusy = true;
        SetMessage(string.Empty, false);
        try
        {
            // Asks the browser to re-encode the image as JPEG, fitted within 512 by 512 pixels,
            // before any bytes are read.
            var file = await args.File.RequestImageFileAsync("image/jpeg", 512, 512);
            // Caps the read at 512 * 1024 = 524,288 bytes. A larger result makes the read throw an
            // IOException, which the first catch turns into a specific message.
            await using var source = file.OpenReadStream(maxAllowedSize: 512 * 1024);
            await using var buffer = new MemoryStream();
            await source.CopyToAsync(buffer);
            // Sends the buffered bytes with a fixed JPEG type, matching the conversion requested
            // above, and stores the returned profile with its new version.
            _profile = await Api.UpdateProfilePictureAsync(new UserProfilePictureUpdateCommand
            {
                ContentType = "image/jpeg",
                Content = buffer.ToArray(),
                ExpectedProfileVersion = _profile.ProfileVersion
            });
            await OnProfileChanged.InvokeAsync(_profile);
            SetMessage("Your profile picture was updated.", false);
        }
        catch (IOException) { SetMessage("That image is still too large after resizing. Choose a smaller image.", true); }
        catch (Exception exception) { SetMessage(FriendlyMessage(exception), true); }
        finally { _pictureBusy = false; }
    }

    private async Task RemoveProfilePictureAsync()
    {
        // Uses the same guards and flag as the upload, so removal cannot overlap an upload or a
        // form action.
        if (_profile is null || _pictureBusy || _busy) return;
        _pictureBusy = true;
        SetMessage(string.Empty, false);
        try
        {
            _profile = await Api.RemoveProfilePictureAsync(new UserProfilePictureRemoveCommand
            {
                ExpectedProfileVersion = _profile.ProfileVersion
            });
            await OnProfileChanged.InvokeAsync(_profile);
            SetMessage("Your profile picture was removed.", false);
        }
        catch (Exception exception) { SetMessage(FriendlyMessage(exception), true); }
        finally { _pictureBusy = false; }
    }

    /// <summary>
    /// Passing an empty message hides the banner. Every action calls it that way first, so a stale
    /// result never lingers during a new request.
    /// </summary>
    private void SetMessage(string message, bool isError)
    {
        _message = message;
        _messageIsError = isError;
    }

    /// <summary>
    /// Takes the first matching case. Authorization, access-denied and HTTP errors show their own
    /// text, a cancelled task is reported as a timeout, and anything else gets a generic sentence
    /// instead of the exception text.
    /// </summary>
    private static string FriendlyMessage(Exception ex) => ex switch
    {
        UnauthorizedAccessException => ex.Message,
        MobileAccessDeniedException => ex.Message,
        TaskCanceledException => "The account request timed out. Check the network and try again.",
        HttpRequestException => ex.Message,
        _ => "STORM returned an unexpected response while updating your account."
    };

    /// <summary>
    /// The chained assignment sets all three password fields to empty in one expression.
    /// </summary>
    private void ClearPasswordFields() => _currentPassword = _newPassword = _confirmPassword = string.Empty;
    private void ClearPinFields() => _currentPin = _newPin = _confirmPin = string.Empty;
}
