/*
 * A temporary role grant row, carrying the user, role, granting user, the policy in force and a
 * version number, with its status derived on each read.
 */
using System;

namespace ValleLin.Core.Models
{
    /// <summary>
    /// Active, expired, or revoked temporary role grant from the database.
    /// </summary>
    public sealed class TemporaryRoleAssignmentRecord
    {
        public long AssignmentId { get; set; }
        public long RequestId { get; set; }
        public int? UserId { get; set; }
        public string Username { get; set; } = string.Empty;
        public int RoleId { get; set; }
        public string RoleCode { get; set; } = string.Empty;
        public string RoleName { get; set; } = string.Empty;
        public int? GrantedByUserId { get; set; }
        public string GrantedByUsername { get; set; } = string.Empty;
        public long GrantPolicyId { get; set; }
        public int GrantApproverRoleId { get; set; }
        public int GrantPolicyMaxHours { get; set; }
        public DateTime EffectiveFromUtc { get; set; }
        public DateTime ExpiresUtc { get; set; }
        public DateTime? RevokedUtc { get; set; }
        public string? RevokedByUsername { get; set; }
        public string? RevocationReason { get; set; }
        public int Version { get; set; }

        /// <summary>
        /// The checks run in order, so revocation wins over everything, then expiry, then a future
        /// start; for example, a grant that is not revoked, starts tomorrow and expires next week
        /// is Scheduled. Expiry is inclusive: at exactly ExpiresUtc the grant is Expired.
        /// </summary>
        public string EffectiveStatus =>
            RevokedUtc is not null ? "Revoked" :
            DateTime.UtcNow >= ExpiresUtc ? "Expired" :
            DateTime.UtcNow < EffectiveFromUtc ? "Scheduled" : "Active";
    }
}
