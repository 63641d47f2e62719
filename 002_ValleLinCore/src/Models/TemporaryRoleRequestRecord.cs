/*
 * A temporary role request row: who asked, for whom, which role and for how many hours, plus the
 * decision fields.
 */
using System;

namespace ValleLin.Core.Models
{
    /// <summary>
    /// Database-backed trainee role request, including the decision and the
    /// policy that applied to it.
    /// </summary>
    public sealed class TemporaryRoleRequestRecord
    {
        public long RequestId { get; set; }
        public int? RequesterUserId { get; set; }
        public string RequesterUsername { get; set; } = string.Empty;
        public int? TargetUserId { get; set; }
        public string TargetUsername { get; set; } = string.Empty;
        public int RoleId { get; set; }
        public string RoleCode { get; set; } = string.Empty;
        public string RoleName { get; set; } = string.Empty;
        public int RequestedDurationHours { get; set; }
        public string Reason { get; set; } = string.Empty;
        public string Status { get; set; } = string.Empty;
        public DateTime RequestedUtc { get; set; }
        /// <summary>
        /// The decision fields are nullable, so they can stay empty until a decision is recorded.
        /// The approved hours are held apart from RequestedDurationHours, and the policy id,
        /// approver role and maximum hours keep the policy that applied to the decision.
        /// </summary>
        public DateTime? DecidedUtc { get; set; }
        public int? DecisionUserId { get; set; }
        public string? DecisionUsername { get; set; }
        public string? DecisionComment { get; set; }
        public int? ApprovedDurationHours { get; set; }
        public long? DecisionPolicyId { get; set; }
        public int? DecisionApproverRoleId { get; set; }
        public int? DecisionPolicyMaxHours { get; set; }
        /// <summary>
        /// Row version number, held alongside the ExpectedVersion values that the cancel, decision
        /// and revoke commands carry.
        /// </summary>
        public int Version { get; set; }
    }
}
