/*
 * Two sealed positional records with value equality; only StoredJson is nullable.
 */
namespace ValleLin.Client;

public sealed record ConnectionProfile(string Entry, string ResolvedBaseUrl, DateTime LastSuccessfulUtc);

public sealed record ConnectionProfileUpdate(string? StoredJson, string StartupEntry);
