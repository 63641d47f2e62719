/*
 * Holds the signed-in user's id, name, server, token, roles and permissions; SignIn replaces them
 * all and SignOut resets them, each then raising Changed.
 */
namespace ValleLin.Mobile.Services;

public sealed class MobileSession
{
    public int UserId { get; private set; }

    public string Username { get; private set; } = string.Empty;

    public string ServerUrl { get; private set; } = string.Empty;

    public IReadOnlyList<string> Roles { get; private set; } = Array.Empty<string>();

    public IReadOnlySet<string> Permissions { get; private set; } = new HashSet<string>();

    internal string AccessToken { get; private set; } = string.Empty;

    /// <summary>
    /// Only a positive id and a non-blank name count; the token is not checked.
    /// </summary>
    public bool IsAuthenticated => UserId > 0 && !string.IsNullOrWhiteSpace(Username);

    public event Action? Changed;

    public void SignIn(int userId, string username, string serverUrl, string accessToken, IEnumerable<string> roles, IEnumerable<string> permissions)
    {
        UserId = userId;
        Username = username;
        ServerUrl = serverUrl;
        AccessToken = accessToken;
        // Blank entries are dropped; roles are deduplicated case-sensitively, while permissions
        // below match ignoring case.
        Roles = roles.Where(value => !string.IsNullOrWhiteSpace(value)).Distinct().ToArray();
        Permissions = permissions.Where(value => !string.IsNullOrWhiteSpace(value)).ToHashSet(StringComparer.OrdinalIgnoreCase);
        Changed?.Invoke();
    }

    public void SignOut()
    {
        UserId = 0;
        Username = string.Empty;
        ServerUrl = string.Empty;
        AccessToken = string.Empty;
        Roles = Array.Empty<string>();
        Permissions = new HashSet<string>();
        Changed?.Invoke();
    }

    public bool HasPermission(string permission)
    {
        // A "*" entry grants everything, so a set holding only "*" passes any name.
        return Permissions.Contains(permission) || Permissions.Contains("*");
    }

    public bool HasAnyPermission(params string[] permissions)
    {
        // True if any single name passes; no arguments gives false.
        return permissions.Any(HasPermission);
    }
}
