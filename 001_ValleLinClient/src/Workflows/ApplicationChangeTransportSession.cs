/*
 * Pairs a revision number with an optional user id.
 */
namespace ValleLin.Client.Workflows;

public readonly record struct ApplicationChangeTransportSession(
    long Revision,
    int? UserId)
{
    /// <summary>
    /// Null, zero and negative ids count as unauthenticated.
    /// </summary>
    public bool IsAuthenticated => UserId is > 0;
}
