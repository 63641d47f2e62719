namespace ValleLin.Core.Models
{
    /// <summary>
    /// Request body for removing the signed-in user's custom profile image.
    /// </summary>
    public sealed class UserProfilePictureRemoveCommand
    {
        /// <summary>
        /// The profile version the removal is based on.
        /// </summary>
        public int ExpectedProfileVersion { get; set; }
    }
}
