/*
 * Flat record of one audit entry: the UTC time, the category, action and outcome, the affected
 * entity, the acting and requesting users, an optional delegation and permission code, HTTP
 * request details and a summary. Only a few strings default to empty; the rest may be null.
 */
using System;

namespace ValleLin.Core.Models;

public sealed class AuditEvent
{
    public long AuditEventId { get; set; }
    public DateTime OccurredUtc { get; set; }
    public string? RequestId { get; set; }
    public string Category { get; set; } = string.Empty;
    public string Action { get; set; } = string.Empty;
    public string Outcome { get; set; } = string.Empty;
    public string? EntityType { get; set; }
    public string? EntityId { get; set; }
    public string? EntityKey { get; set; }
    public int? ActorUserId { get; set; }
    public string ActorUsername { get; set; } = string.Empty;
    public int? RequesterUserId { get; set; }
    public string? RequesterUsername { get; set; }
    public Guid? DelegationId { get; set; }
    public string? PermissionCode { get; set; }
    public string? HttpMethod { get; set; }
    public string? RequestPath { get; set; }
    public int? ResponseStatus { get; set; }
    /// <summary>
    /// Before and after values are kept as raw JSON text; nothing here parses or validates them.
    /// </summary>
    public string? OldValuesJson { get; set; }
    public string? NewValuesJson { get; set; }
    public string? ClientIp { get; set; }
    public string Summary { get; set; } = string.Empty;
}
