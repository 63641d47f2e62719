/*
 * Data carrier for one committed change: a unique id, the scope, entity type and operation as free
 * strings, an optional entity key, version and reference, the source window, the commit time and
 * the acting user.
 */
using System;

namespace ValleLin.Core.Models;

public sealed class ApplicationChangeEnvelope
{
    public Guid ChangeId { get; set; }
    public string Scope { get; set; } = string.Empty;
    public string EntityType { get; set; } = string.Empty;
    public string Operation { get; set; } = string.Empty;
    public string? EntityKey { get; set; }
    public int? EntityVersion { get; set; }
    public Guid? SourceWindowId { get; set; }
    public string? ReferenceId { get; set; }
    public DateTimeOffset CommittedUtc { get; set; }
    public int? ActorUserId { get; set; }
    public string? ActorUsername { get; set; }
}
