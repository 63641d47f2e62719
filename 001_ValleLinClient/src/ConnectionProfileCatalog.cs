/*
 * Keeps a JSON list of connection profiles that have connected successfully and merges it with two
 * built-in entries. GetStoredProfiles parses and cleans the stored JSON. GetProfiles and
 * RecordSuccessfulConnection both build on it, and GetStartupEntry uses it to choose the entry to
 * open first. The class holds no state: callers pass the stored JSON in and must save the JSON
 * that RecordSuccessfulConnection returns. URLs are compared without regard to case.
 */
using System.Text.Json;

namespace ValleLin.Client;

/// <summary>Combines stored successful connections with well-known entries, sorts by recency, and records new successes without duplicates.</summary>
public static class ConnectionProfileCatalog
{
    /// <summary>
    /// The built-in entries use DateTime.MinValue, so a stored success for the same URL wins the
    /// grouping in GetProfiles. They also sort after every stored profile. Their order matters
    /// because GetStartupEntry falls back to the first one.
    /// </summary>
    private static readonly IReadOnlyList<ConnectionProfile> KnownConnections =
    [
        new("http://localhost:5215", "http://localhost:5215", DateTime.MinValue),
        new("playground", "https://playground.example", DateTime.MinValue)
    ];

    /// <summary>Return stored profiles merged with the known connections, one per URL, most recent first.</summary>
    public static IReadOnlyList<ConnectionProfile> GetProfiles(string? storedJson)
        => GetStoredProfiles(storedJson)
            .Concat(KnownConnections)
            .GroupBy(profile => profile.ResolvedBaseUrl, StringComparer.OrdinalIgnoreCase)
            .Select(group => group.OrderByDescending(profile => profile.LastSuccessfulUtc).First())
            .OrderByDescending(profile => profile.LastSuccessfulUtc)
            .ThenBy(profile => profile.Entry, StringComparer.OrdinalIgnoreCase)
            .ToList();

    /// <summary>Return the last successful connection, then a stored profile, then the platform default, then the first known connection.</summary>
    public static string GetStartupEntry(string? lastSuccessfulEntry, string? storedJson, string? platformFallback = null)
    {
        var last = Normalize(lastSuccessfulEntry);
        if (!string.IsNullOrWhiteSpace(last))
            return last;

        var platform = Normalize(platformFallback);
        // Stored profiles come back sorted newest first, so this takes the most recent stored
        // entry.
        var stored = GetStoredProfiles(storedJson).FirstOrDefault()?.Entry;
        // A blank or whitespace platform fallback falls through to the first built-in entry.
        return stored ?? (string.IsNullOrWhiteSpace(platform) ? KnownConnections[0].Entry : platform);
    }

    /// <summary>Add one successful connection, replacing an older profile for the same URL and preserving other stored profiles.</summary>
    public static ConnectionProfileUpdate RecordSuccessfulConnection(
        string? storedJson,
        string entry,
        string resolvedBaseUrl,
        DateTime successfulUtc)
    {
        var normalizedEntry = Normalize(entry);
        var normalizedUrl = Normalize(resolvedBaseUrl);
        // The check runs before the stored JSON is read, so bad input throws without touching any
        // stored profile.
        if (string.IsNullOrWhiteSpace(normalizedEntry) || !IsHttpUrl(normalizedUrl))
            throw new InvalidOperationException("A valid connection entry and resolved HTTP/HTTPS URL are required.");

        // This removes any stored profile with the same resolved URL, even one with a different
        // entry text. Recording a URL again replaces its profile instead of adding a duplicate.
        var profiles = GetStoredProfiles(storedJson)
            .Where(profile => !string.Equals(
                profile.ResolvedBaseUrl,
                normalizedUrl,
                StringComparison.OrdinalIgnoreCase))
            .Append(new ConnectionProfile(normalizedEntry, normalizedUrl, successfulUtc))
            .OrderByDescending(profile => profile.LastSuccessfulUtc)
            .ToList();

        // The caller receives the new JSON to persist, along with the normalized entry.
        return new ConnectionProfileUpdate(JsonSerializer.Serialize(profiles), normalizedEntry);
    }

    private static IReadOnlyList<ConnectionProfile> GetStoredProfiles(string? storedJson)
    {
        // Null, empty or whitespace JSON means there are no stored profiles.
        if (string.IsNullOrWhiteSpace(storedJson))
            return [];

        try
        {
            // A JSON literal null deserializes to null and is turned into an empty list. Invalid
            // profiles are dropped, and duplicates for one URL collapse to the newest.
            return (JsonSerializer.Deserialize<List<ConnectionProfile>>(storedJson) ?? [])
                .Where(IsValid)
                .GroupBy(profile => profile.ResolvedBaseUrl, StringComparer.OrdinalIgnoreCase)
                .Select(group => group.OrderByDescending(profile => profile.LastSuccessfulUtc).First())
                .OrderByDescending(profile => profile.LastSuccessfulUtc)
                .ToList();
        }
        catch (JsonException)
        {
            // Malformed JSON is treated the same as having no stored profiles.
            return [];
        }
    }

    private static bool IsValid(ConnectionProfile? profile)
        => profile is not null
           && !string.IsNullOrWhiteSpace(profile.Entry)
           && IsHttpUrl(profile.ResolvedBaseUrl);

    private static bool IsHttpUrl(string value)
        => Uri.TryCreate(value, UriKind.Absolute, out var uri)
           && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);

    /// <summary>
    /// Null becomes the empty string. Trailing slashes are removed only after the whitespace is
    /// trimmed.
    /// </summary>
    private static string Normalize(string? value) => value?.Trim().TrimEnd('/') ?? string.Empty;
}
