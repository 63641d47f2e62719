using ValleLin.Core.Interfaces.Repositories;
using ValleLin.Core.Models;

namespace ValleLin.Client;

/// <summary>
/// Roles, permissions and user role assignments over HTTP; the server enforces the rules.
/// </summary>
public class AccessApiClient : ApiClientBase, IAccessRepository
{
    public AccessApiClient(HttpClient http) : base(http) { }

    public List<AccessPermission> GetPermissions() => GetList<AccessPermission>("api/access/permissions");
    public List<AccessRole> GetRoles() => GetList<AccessRole>("api/access/roles");
    public AccessRole GetRole(int roleId) => Get<AccessRole>($"api/access/roles/{roleId}");

    public AccessRole SaveRole(AccessRole role) =>
        PostReturn<AccessRole, AccessRole>("api/access/roles", role)
        ?? throw new InvalidOperationException("Saving the role returned no record.");

    public void DeleteRole(int roleId) => Delete($"api/access/roles/{roleId}");
    public UserAccess GetUserAccess(int userId) => Get<UserAccess>($"api/access/users/{userId}");

    /// <summary>
    /// The role id set replaces the user's assignments as a whole.
    /// </summary>
    public void SetUserRoles(int userId, IReadOnlyCollection<int> roleIds, int? assignedByUserId) =>
        Put($"api/access/users/{userId}/roles", new { roleIds, assignedByUserId });

    public bool IsUserActive(int userId) => Get<bool>($"api/access/users/{userId}/active");

    public bool HasPermission(int userId, string permissionCode) =>
        Get<bool>($"api/access/users/{userId}/has-permission?code={Uri.EscapeDataString(permissionCode)}");

    /// <summary>
    /// The server refuses (and this throws with its reason) when the user must stay enabled.
    /// </summary>
    public void EnsureUserCanBeDisabledOrDeleted(int userId) =>
        Post($"api/access/users/{userId}/ensure-removable", new { });
}
