/*
 * Models for users and the current user's profile, plus the commands that change a profile, PIN,
 * password or picture. Every string and list starts non-null, so a field missing from a reply
 * reads as empty rather than null.
 */
namespace ValleLin.Core.Models;

/// <summary>
/// The signed-in user of a session. The PIN is never sent by the server.
/// </summary>
public class User
{
    public int UserId { get; set; }
    public string Username { get; set; } = string.Empty;
    public string PinCode { get; set; } = string.Empty;
    /// <summary>
    /// These defaults hold when a reply leaves the field out, as the tests' user reply does when it
    /// carries only the id and username.
    /// </summary>
    public bool IsActive { get; set; } = true;
    public string Role { get; set; } = "user";
}

/// <summary>
/// The current user's own profile. ProfileVersion is sent back as ExpectedProfileVersion.
/// </summary>
public sealed class UserProfile
{
    public string Username { get; set; } = string.Empty;
    public string? FirstName { get; set; }
    public string? LastName { get; set; }
    public string Email { get; set; } = string.Empty;
    public string Phone { get; set; } = string.Empty;
    public bool EmailNotificationsEnabled { get; set; }
    public string ProfilePictureDataUrl { get; set; } = string.Empty;
    public int ProfileVersion { get; set; }
    /// <summary>
    /// Each list starts empty, so code can enumerate roles and permissions without null checks.
    /// </summary>
    public List<AccessRole> PermanentRoles { get; set; } = new();
    public List<AccessRole> TemporaryRoles { get; set; } = new();
    public List<string> EffectivePermissions { get; set; } = new();
}

/// <summary>
/// The current PIN confirms the change.
/// </summary>
public sealed class UserProfileUpdateCommand
{
    public string CurrentPin { get; set; } = string.Empty;
    public string Email { get; set; } = string.Empty;
    public string Phone { get; set; } = string.Empty;
    public int ExpectedProfileVersion { get; set; }
    public bool EmailNotificationsEnabled { get; set; }
}

public sealed class UserPasswordChangeCommand
{
    public string CurrentPassword { get; set; } = string.Empty;
    public string NewPassword { get; set; } = string.Empty;
}

public sealed class UserPinChangeCommand
{
    public string CurrentPin { get; set; } = string.Empty;
    public string NewPin { get; set; } = string.Empty;
}

public sealed class UserProfilePictureUpdateCommand
{
    public string ContentType { get; set; } = string.Empty;
    /// <summary>
    /// Starts as an empty array, so a command whose picture was never set carries no bytes rather
    /// than null.
    /// </summary>
    public byte[] Content { get; set; } = [];
    public int ExpectedProfileVersion { get; set; }
}
