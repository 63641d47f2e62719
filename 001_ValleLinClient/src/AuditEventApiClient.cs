/*
 * Fetches recent audit events by building a query string from a clamped limit plus only the
 * non-blank filters, each one trimmed and URL-escaped.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;

namespace ValleLin.Client;

public sealed class AuditEventApiClient : ApiClientBase
{
    public AuditEventApiClient(HttpClient http) : base(http) { }

    public List<ValleLin.Core.Models.AuditEvent> GetRecent(
        int limit = 250,
        string? outcome = null,
        string? actor = null,
        string? search = null)
    {
        // The limit is forced into 1..500, so 0 becomes 1 and 1000 becomes 500. Because the limit
        // is always present, the joined query is never empty.
        var query = new List<string> { $"limit={Math.Clamp(limit, 1, 500)}" };
        Add(query, "outcome", outcome);
        Add(query, "actor", actor);
        Add(query, "search", search);

        return GetListStrict<ValleLin.Core.Models.AuditEvent>("api/audit-events?" + string.Join("&", query));
    }

    private static void Add(List<string> query, string key, string? value)
    {
        if (!string.IsNullOrWhiteSpace(value))
        {
            query.Add(key + "=" + Uri.EscapeDataString(value.Trim()));
        }
    }
}
