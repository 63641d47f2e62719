/*
 * Immutable description of one committed change, used by the hub for deduplication and broadcast.
 */
namespace ValleLin.Client.Workflows;

public sealed record ApplicationChangeNotification(
    ApplicationChangeScope Scope,
    ApplicationChangeOperation Operation,
    string? EntityType = null,
    string? EntityKey = null,
    int? EntityVersion = null,
    Guid? SourceWindowId = null,
    string? ReferenceId = null,
    DateTimeOffset? CommittedUtc = null,
    Guid? ChangeId = null)
{
    /// <summary>
    /// Set once at construction, falling back to creation time when no commit time is given.
    /// </summary>
    public DateTimeOffset EffectiveCommittedUtc { get; } = CommittedUtc ?? DateTimeOffset.UtcNow;
}
