/*
 * Plain data classes for access control: permissions with a code and module, roles that carry
 * permission codes as strings plus optional temporary-assignment details, and a per-user view with
 * permanent and temporary role lists beside a flat permission list. They hold no logic, and every
 * property is settable.
 */
using System;
using System.Collections.Generic;

namespace ValleLin.Core.Models;

public sealed class AccessPermission
{
    public int PermissionId { get; set; }
    public string Code { get; set; } = string.Empty;
    public string Name { get; set; } = string.Empty;
    public string Module { get; set; } = string.Empty;
    public string? Description { get; set; }
    public bool IsActive { get; set; } = true;
    public bool IsTemporaryDelegable { get; set; }
}

public sealed class AccessRole
{
    public int RoleId { get; set; }
    public string Code { get; set; } = string.Empty;
    public string Name { get; set; } = string.Empty;
    public string? Description { get; set; }
    public bool IsSystem { get; set; }
    public bool IsTemporaryAssignable { get; set; }
    public bool IsActive { get; set; } = true;
    /// <summary>
    /// IsTemporary, TemporaryAssignmentId and TemporaryExpiresUtc describe one temporary assignment
    /// of the role; nothing in this class links these fields or checks the expiry.
    /// </summary>
    public bool IsTemporary { get; set; }
    public long? TemporaryAssignmentId { get; set; }
    public DateTime? TemporaryExpiresUtc { get; set; }
    public List<string> Permissions { get; set; } = new();
}

public sealed class UserAccess
{
    public int UserId { get; set; }
    public List<AccessRole> Roles { get; set; } = new();
    public List<AccessRole> PermanentRoles { get; set; } = new();
    public List<AccessRole> TemporaryRoles { get; set; } = new();
    public List<string> Permissions { get; set; } = new();
}
