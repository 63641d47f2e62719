/*
 * A sealed command class that declares no members.
 */
namespace ValleLin.Core.Models
{
    public sealed class TemporaryRoleRequestCommand
    {
    }
}
