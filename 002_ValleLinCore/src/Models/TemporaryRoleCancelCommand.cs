/*
 * Request body carrying only the version the caller expects the record to have.
 */
namespace ValleLin.Core.Models
{
    public sealed class TemporaryRoleCancelCommand
    {
        public int ExpectedVersion { get; set; }
    }
}
