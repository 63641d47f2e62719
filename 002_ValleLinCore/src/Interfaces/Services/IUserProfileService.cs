/*
 * Declares self-service profile actions for the current user. Edits and picture changes return the
 * updated profile, while PIN and password changes return nothing.
 */
using ValleLin.Core.Models;

namespace ValleLin.Core.Interfaces.Services
{
    public interface IUserProfileService
    {
        UserProfile GetCurrent();
        UserProfile UpdateCurrent(UserProfileUpdateCommand command);
        void ChangeCurrentPin(UserPinChangeCommand command);
        void ChangeCurrentPassword(UserPasswordChangeCommand command);
        UserProfile UpdateProfilePicture(UserProfilePictureUpdateCommand command);
        UserProfile RemoveProfilePicture(UserProfilePictureRemoveCommand command);
    }
}
