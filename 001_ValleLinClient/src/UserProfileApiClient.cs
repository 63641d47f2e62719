/*
 * Sends the current user's profile reads and changes to the profile routes. Calls that return a
 * profile give back the server's updated copy, while PIN and password changes return nothing.
 */
using ValleLin.Core.Interfaces.Services;
using ValleLin.Core.Models;

namespace ValleLin.Client;

/// <summary>
/// The signed-in user's own profile; the server takes the user from the bearer token.
/// </summary>
public class UserProfileApiClient : ApiClientBase, IUserProfileService
{
    public UserProfileApiClient(HttpClient http) : base(http) { }

    public UserProfile GetCurrent() => GetStrict<UserProfile>("api/profile");

    /// <summary>
    /// The server checks ExpectedProfileVersion against its copy, so this takes the ProfileVersion
    /// from the last GetCurrent or update.
    /// </summary>
    public UserProfile UpdateCurrent(UserProfileUpdateCommand command) =>
        PostReturn<UserProfileUpdateCommand, UserProfile>("api/profile", command);

    /// <summary>
    /// The command is sent as-is; the tests expect the body {"currentPin":"1111","newPin":"2222"}.
    /// </summary>
    public void ChangeCurrentPin(UserPinChangeCommand command) => Post("api/profile/pin", command);

    public void ChangeCurrentPassword(UserPasswordChangeCommand command) => Post("api/profile/password", command);

    public UserProfile UpdateProfilePicture(UserProfilePictureUpdateCommand command) =>
        PostReturn<UserProfilePictureUpdateCommand, UserProfile>("api/profile/picture", command);

    public UserProfile RemoveProfilePicture(UserProfilePictureRemoveCommand command) =>
        PostReturn<UserProfilePictureRemoveCommand, UserProfile>("api/profile/picture/remove", command);
}
