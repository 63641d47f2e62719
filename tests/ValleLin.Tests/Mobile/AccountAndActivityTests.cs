/*
 * Drives the account and activity pages through bUnit against scripted API routes, checking both
 * the requests sent and what the pages show afterwards. Api.On answers a route, Api.Fail makes it
 * fail with a status and Api.To lists the calls made to it; these come from MobileTest along with
 * SignIn, Render and the field helpers. Profile saves and picture changes carry the last known
 * profile version and pass the server's reply on through OnProfileChanged. Password and PIN
 * changes sign the user out. The picture case reaches internal InputFile types by reflection to
 * play the browser side of a file pick.
 */
using Bunit;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.JSInterop;
using Microsoft.Maui.Storage;
using ValleLin.Core.Models;
using ValleLin.Mobile.Components;

namespace ValleLin.Tests.Mobile;

public sealed class AccountAndActivityTests : MobileTest
{
    /// <summary>
    /// Builds the profile payload; version becomes profileVersion, which each later save must send
    /// back as expectedProfileVersion.
    /// </summary>
    private static object Profile(int version, string picture = "", string email = "ada@example.com") => new
    {
        username = "floor.lead", firstName = "Ada", lastName = "Lovelace", email, phone = "555-0100",
        profilePictureDataUrl = picture, profileVersion = version, permanentRoles = new[] { new { name = "Operator" } }
    };

    /// <summary>
    /// Waiting for .account-section means the profile GET has finished and the form is filled
    /// before a test types into it.
    /// </summary>
    private IRenderedComponent<AccountPage> Account(Action<UserProfile>? changed = null)
    {
        var cut = Render<AccountPage>(p => p.Add(x => x.OnProfileChanged, profile => changed?.Invoke(profile)));
        cut.WaitForElement(".account-section");
        return cut;
    }

    /// <summary>
    /// Labels follow the pattern "Current password", "New PIN", "Confirm new PIN", so one helper
    /// covers both the password and PIN forms.
    /// </summary>
    private static void Fill(IRenderedComponent<AccountPage> cut, string what, string current, string next, string confirm)
    {
        Field(cut, $"Current {what}").Type(current);
        Field(cut, $"New {what}").Type(next);
        Field(cut, $"Confirm new {what}").Type(confirm);
    }

    private static void Says(IRenderedComponent<AccountPage> cut, string message) =>
        cut.WaitForAssertion(() => Assert.Equal(message, cut.Find(".account-message span").TextContent));

    [Fact]
    public void Contact_save_sends_the_pin_and_profile_version_and_shows_what_was_stored()
    {
        SignIn();
        Api.On("GET api/profile", Profile(3))
            .On("POST api/profile", call => (200, Profile(4, email: call.Json.GetProperty("email").GetString()!)));
        UserProfile? changed = null;
        var cut = Account(profile => changed = profile);

        Assert.Equal("ada@example.com", Field(cut, "Email address").GetAttribute("value"));
        Field(cut, "Email address").Type("ada@lab.example");
        // Save stays disabled until the current authorization PIN is entered.
        Assert.True(cut.Find(".account-primary-button").HasAttribute("disabled"));
        Field(cut, "Current authorization PIN").Type("2468");
        Click(cut, ".account-primary-button");

        Says(cut, "Your profile was saved.");
        var command = Api.To("POST api/profile").Single().Json;
        // The expected version is 3, the one loaded, not the 4 returned by the save.
        Assert.Equal(("ada@lab.example", "2468", 3),
            (command.GetProperty("email").GetString(), command.GetProperty("currentPin").GetString(), command.GetProperty("expectedProfileVersion").GetInt32()));
        Assert.Equal((4, "ada@lab.example"), (changed!.ProfileVersion, Field(cut, "Email address").GetAttribute("value")));
        // The PIN field is emptied after a successful save.
        Assert.Equal("", Field(cut, "Current authorization PIN").GetAttribute("value"));
    }

    [Fact]
    public void Picture_change_uploads_the_resized_jpeg_and_remove_clears_it()
    {
        SignIn();
        byte[] jpeg = [0xFF, 0xD8, 0xFF, 0xD9];
        Api.On("GET api/profile", Profile(3))
            .On("POST api/profile/picture", Profile(4, "data:image/jpeg;base64,/9j/2Q=="))
            .On("POST api/profile/picture/remove", Profile(5));
        UserProfile? changed = null;
        var cut = Account(profile => changed = profile);

        // The WebView's InputFile script reports the pick, resizes it and streams the JPEG back;
        // bunit's JS interop plays that part against the framework's own InputFile.
        var input = cut.FindComponent<InputFile>().Instance;
        // BrowserFile and IInputFileJsCallbacks are internal to the forms assembly, so they are
        // reached by name through reflection.
        var forms = typeof(InputFile).Assembly;
        var fileType = forms.GetType("Microsoft.AspNetCore.Components.Forms.BrowserFile")!;
        // Builds a one-element BrowserFile array with its id, name, size and content type set
        // property by property, the shape NotifyChange takes.
        Array Files(long size, string type)
        {
            var file = Activator.CreateInstance(fileType)!;
            foreach (var (name, value) in new (string, object)[] { ("Id", 1), ("Name", "me"), ("Size", size), ("ContentType", type) })
                fileType.GetProperty(name)!.SetValue(file, value);
            var files = Array.CreateInstance(fileType, 1);
            files.SetValue(file, 0);
            return files;
        }
        // Picks the Setup<T> overload whose parameters are BunitJSInterop, string and
        // InvocationMatcher and closes it over BrowserFile. It then registers it for the
        // image-conversion call with a matcher that accepts any arguments.
        var resized = typeof(BunitJSInteropSetupExtensions).GetMethods()
            .Single(m => m.Name == "Setup" && m.GetParameters().Select(p => p.ParameterType).SequenceEqual([typeof(BunitJSInterop), typeof(string), typeof(InvocationMatcher)]))
            .MakeGenericMethod(fileType).Invoke(null, [JSInterop, "Blazor._internal.InputFile.toImageFile", (InvocationMatcher)(_ => true)])!;
        // The converted file reports the four-byte length and the image/jpeg type; the stream set
        // up next supplies the bytes themselves.
        resized.GetType().GetMethod("SetResult")!.Invoke(resized, [Files(jpeg.Length, "image/jpeg").GetValue(0)]);
        JSInterop.Setup<IJSStreamReference>("Blazor._internal.InputFile.readFileData", _ => true).SetResult(new PictureStream(jpeg));
        // The pick itself is a 3,000,000-byte PNG, yet the upload carries image/jpeg. This shows
        // the page sends the converted file rather than the original.
        cut.InvokeAsync(() => (Task)forms.GetType("Microsoft.AspNetCore.Components.Forms.IInputFileJsCallbacks")!
            .GetMethod("NotifyChange")!.Invoke(input, [Files(3_000_000, "image/png")])!);

        Says(cut, "Your profile picture was updated.");
        var upload = Api.To("POST api/profile/picture").Single().Json;
        // The content is the base64 of the streamed bytes, and version 3 is the one loaded.
        Assert.Equal(("image/jpeg", Convert.ToBase64String(jpeg), 3),
            (upload.GetProperty("contentType").GetString(), upload.GetProperty("content").GetString(), upload.GetProperty("expectedProfileVersion").GetInt32()));
        Assert.Equal("data:image/jpeg;base64,/9j/2Q==", cut.Find(".account-avatar img").GetAttribute("src"));

        Click(cut, ".profile-picture-remove");
        Says(cut, "Your profile picture was removed.");
        // Removal sends version 4, taken from the upload reply, so each action uses the version
        // from the latest server answer.
        Assert.Equal(4, Api.To("POST api/profile/picture/remove").Single().Json.GetProperty("expectedProfileVersion").GetInt32());
        // Profile(5) has an empty picture, so the avatar falls back to initials text.
        Assert.Equal((5, "AL"), (changed!.ProfileVersion, cut.Find(".account-avatar").TextContent));
    }

    [Theory]
    [InlineData("password", "api/profile/password", "currentPassword", "newPassword")]
    [InlineData("PIN", "api/profile/pin", "currentPin", "newPin")]
    public async Task Password_and_pin_change_post_the_pair_and_sign_out(string what, string route, string current, string next)
    {
        // The change routes answer with an empty body; only success matters here.
        Api.On("GET api/profile", new { username = "floor.lead", profileVersion = 3 }).On("POST " + route, "");
        // Launch starts the whole app, so the sign-out after the change can be seen as the login
        // screen.
        var cut = Launch("inventory.view");
        Click(cut, ".avatar-button");
        var account = cut.FindComponent<AccountPage>();
        account.WaitForElement(".account-section");

        Fill(account, what, "old-1", "new-2", "new-2");
        Click(cut, ".account-warning-button", $"Change {what}");

        cut.WaitForElement(".desktop-login-screen");
        var command = Api.To("POST " + route).Single().Json;
        Assert.Equal(("old-1", "new-2"), (command.GetProperty(current).GetString(), command.GetProperty(next).GetString()));
        // The stored token key is gone after the change, so the next launch needs a fresh sign-in.
        Assert.Null(await SecureStorage.Default.GetAsync("storm.mobile.jwt"));
    }

    /// <summary>
    /// Mismatched confirmations leave the button enabled and report the mismatch on tap. A blank or
    /// whitespace confirmation keeps the button disabled; these are the null-message rows.
    /// </summary>
    [Theory]
    [InlineData("password", "new-2", "new-3", "The new password and confirmation do not match.")]
    [InlineData("PIN", "1234", "4321", "The new PIN and confirmation do not match.")]
    [InlineData("password", "new-2", " ", null)]
    [InlineData("PIN", "1234", "", null)]
    public void Password_and_pin_change_need_every_field_and_a_matching_confirmation(string what, string next, string confirm, string? message)
    {
        SignIn();
        Api.On("GET api/profile", Profile(3));
        var cut = Account();

        Fill(cut, what, "old-1", next, confirm);
        var button = cut.FindAll(".account-warning-button").Single(b => b.TextContent.Contains($"Change {what}"));
        Assert.Equal(message is null, button.HasAttribute("disabled"));
        if (message is not null)
        {
            button.Tap();
            Says(cut, message);
        }
        // In every case nothing is posted, so this validation is done entirely on the page.
        Assert.DoesNotContain(Api.Calls, call => call.Method == "POST");
    }

    /// <summary>
    /// Every HTTP status shows its code, while the 0 case shows the timeout message.
    /// </summary>
    [Theory]
    [InlineData(401, "Server refused (401)")]
    [InlineData(403, "Server refused (403)")]
    [InlineData(500, "Server refused (500)")]
    [InlineData(0, "The account request timed out. Check the network and try again.")]
    public void Account_load_failures_show_their_reason(int status, string message)
    {
        SignIn();
        Api.Fail("GET api/profile", status);
        var cut = Render<AccountPage>();
        cut.WaitForAssertion(() => Assert.Equal(message, cut.Find(".screen-error span").TextContent));
    }

    [Fact]
    public void Activity_lists_all_notifications_newest_first_with_their_tone()
    {
        SignIn();
        Api.On("GET api/notifications/inbox", new
        {
            unreadCount = 1,
            notifications = new[]
            {
                new { createdUtc = DateTime.UtcNow.AddHours(-2), title = "Line 2 stopped", message = "Jam at filler", category = "Line 2", severity = "Warning" },
                new { createdUtc = DateTime.UtcNow.AddMinutes(-5), title = "Run failed", message = "PO #1001", category = "Line 1", severity = "error" }
            }
        });
        var cut = Render<ActivityPage>();

        // The payload lists the older notification first, yet the page shows the newer one first.
        // Severity "error" maps to the danger marker and "Warning" to warning, so case does not
        // matter.
        cut.WaitForAssertion(() => Assert.Equal(
            "timeline-marker danger/Run failed/Line 1/PO #1001 | timeline-marker warning/Line 2 stopped/Line 2/Jam at filler",
            string.Join(" | ", cut.FindAll(".timeline-item").Select(item => string.Join("/", item.QuerySelector(".timeline-marker")!.ClassName,
                item.QuerySelector("strong")!.TextContent, item.QuerySelector(".timeline-line")!.TextContent, item.QuerySelector("p")!.TextContent)))));
        // The inbox is asked for read and unread items together, up to 100.
        Assert.Equal("api/notifications/inbox?unreadOnly=false&limit=100", Api.To("GET api/notifications/inbox").Single().Path);
    }

    /// <summary>
    /// Unlike the account page, activity gives 403 and 500 their own wording; only 401 shows the
    /// raw code.
    /// </summary>
    [Theory]
    [InlineData(401, "Server refused (401)")]
    [InlineData(403, "STORM returned an unexpected response while loading activity.")]
    [InlineData(500, "The app could not reach the notification endpoint. Check the server connection and try again.")]
    [InlineData(0, "The notification request timed out.")]
    public void Activity_failures_show_their_reason(int status, string message)
    {
        SignIn();
        Api.Fail("GET api/notifications/inbox", status);
        var cut = Render<ActivityPage>();
        cut.WaitForAssertion(() => Assert.Equal(message, cut.Find(".screen-error span").TextContent));
    }

    /// <summary>
    /// Serves the given bytes as a JS stream reference. Each open returns a new MemoryStream
    /// starting at the beginning, and disposal does nothing.
    /// </summary>
    private sealed class PictureStream(byte[] bytes) : IJSStreamReference
    {
        public long Length => bytes.Length;
        public ValueTask<Stream> OpenReadStreamAsync(long maxAllowedSize, CancellationToken cancellationToken) => ValueTask.FromResult<Stream>(new MemoryStream(bytes));
        public ValueTask DisposeAsync() => default;
    }
}
