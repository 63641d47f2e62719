/*
 * Declares data access for role-based permissions: the permission catalogue, editable roles,
 * per-user role assignment, and checks on whether a user is active or holds a given permission
 * code.
 */
using System.Collections.Generic;
using ValleLin.Core.Models;

namespace ValleLin.Core.Interfaces.Repositories
{
    public interface IAccessRepository
    {
        List<AccessPermission> GetPermissions();
        List<AccessRole> GetRoles();
        AccessRole GetRole(int roleId);
        AccessRole SaveRole(AccessRole role);
        void DeleteRole(int roleId);
        UserAccess GetUserAccess(int userId);
        void SetUserRoles(int userId, IReadOnlyCollection<int> roleIds, int? assignedByUserId);
        bool IsUserActive(int userId);
        bool HasPermission(int userId, string permissionCode);
        void EnsureUserCanBeDisabledOrDeleted(int userId);
    }
}
