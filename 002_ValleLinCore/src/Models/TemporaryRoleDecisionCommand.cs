/*
 * Approve-or-reject decision with an expected version, optional approved hours and a comment.
 */
namespace ValleLin.Core.Models
{
    public sealed class TemporaryRoleDecisionCommand
    {
        public int ExpectedVersion { get; set; }
        public bool Approve { get; set; }
        public int? ApprovedDurationHours { get; set; }
        public string Comment { get; set; } = string.Empty;
    }
}
