/*
 * Groups requestable roles, requests and assignments into one object; all three lists start empty,
 * and TemporaryRoleOption has no members.
 */
using System.Collections.Generic;

namespace ValleLin.Core.Models
{
    public sealed class TemporaryRoleOverview
    {
        public List<TemporaryRoleOption> RequestableRoles { get; set; } = new();
        public List<TemporaryRoleRequestRecord> Requests { get; set; } = new();
        public List<TemporaryRoleAssignmentRecord> Assignments { get; set; } = new();
    }

    public sealed class TemporaryRoleOption { }
}
