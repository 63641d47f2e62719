/*
 * Revoke request body with an expected version and a reason text.
 */
namespace ValleLin.Core.Models
{
    public sealed class TemporaryRoleRevokeCommand
    {
        public int ExpectedVersion { get; set; }
        public string Reason { get; set; } = string.Empty;
    }
}
