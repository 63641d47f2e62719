using ValleLin.Client;
using System;
using System.Collections.Generic;

namespace ValleLin.Mobile.Services;

/// <summary>
/// Persists only local connection shortcuts and successful endpoints. Backup,
/// restore, device credentials, tokens, and session state remain elsewhere.
/// </summary>
public sealed class MobileConnectionProfileStore
{
    private const string ProfilesPreferenceKey = "storm.connection.profiles.v1";
    private const string LastSuccessfulPreferenceKey = "storm.connection.last-successful.v1";

    public IReadOnlyList<ConnectionProfile> GetProfiles()
    {
        return ConnectionProfileCatalog.GetProfiles(GetStoredJson());
    }

    /// <summary>
    /// The fallback is used only when no successful entry or stored profile supplies one.
    /// </summary>
    public string GetStartupEntry(string platformFallback)
    {
        return ConnectionProfileCatalog.GetStartupEntry(
            Preferences.Default.Get(LastSuccessfulPreferenceKey, string.Empty),
            GetStoredJson(),
            platformFallback);
    }

    /// <summary>
    /// Stores a successful connection without letting shortcut persistence break
    /// an otherwise usable local or restored server connection.
    /// </summary>
    public void RecordSuccessfulConnection(string? entry, string resolvedBaseUrl)
    {
        try
        {
            // The catalog gets the current JSON and returns the complete new state; both keys are
            // written from the same update.
            var update = ConnectionProfileCatalog.RecordSuccessfulConnection(
                GetStoredJson(),
                entry,
                resolvedBaseUrl,
                DateTime.UtcNow);
            Preferences.Default.Set(ProfilesPreferenceKey, update.StoredJson);
            Preferences.Default.Set(LastSuccessfulPreferenceKey, update.StartupEntry);
        }
        catch
        {
            // The live connection has already succeeded; shortcut metadata is only
            // a convenience and must not make startup or login fail.
        }
    }

    private static string GetStoredJson()
    {
        return Preferences.Default.Get(ProfilesPreferenceKey, string.Empty);
    }
}
