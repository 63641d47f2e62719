using System;
using System.Collections.Generic;
using System.Linq;

namespace ValleLin.Client;

/// <summary>
/// Turns a setup-screen server value into the endpoint URLs worth probing.
/// The hosted organization subdomain pattern is used only when the value is a
/// bare organization name; complete URLs remain fully under the user's control.
/// </summary>
public static class ServerEndpointResolver
{
    /// <summary>
    /// Hosted domain. An organization name is served as a subdomain of it.
    /// Tenants that provide a complete URL (a private deployment or self-host)
    /// won't hit this code path at all; it only fires when the user types just a name.
    /// </summary>
    public const string HostedDomain = "tenant-host.example";

    public static IReadOnlyList<string> GetCandidateUrls(string value)
    {
        var entered = value?.Trim().TrimEnd('/') ?? string.Empty;
        if (string.IsNullOrWhiteSpace(entered))
            throw new InvalidOperationException("Enter your organization name or STORM server URL.");

        // A complete http or https URL is used as typed, with no hosted-domain guess added.
        if (TryNormalizeAbsoluteUrl(entered, out var absolute))
            return new[] { absolute };

        var candidates = new List<string>();
        if (IsOrganizationName(entered))
            candidates.Add("https://" + entered.ToLowerInvariant() + "." + HostedDomain);

        var directUrl = NormalizeDirectUrl(entered);
        // Duplicates are compared ignoring case, so a name already matching the hosted URL is not
        // probed twice.
        if (!candidates.Contains(directUrl, StringComparer.OrdinalIgnoreCase))
            candidates.Add(directUrl);

        return candidates;
    }

    public static string NormalizeDirectUrl(string value)
    {
        var entered = value?.Trim().TrimEnd('/') ?? string.Empty;
        if (string.IsNullOrWhiteSpace(entered))
            throw new InvalidOperationException("Enter your organization name or STORM server URL.");
        if (!entered.StartsWith("http://", StringComparison.OrdinalIgnoreCase)
            && !entered.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
            entered = "https://" + entered;

        if (!TryNormalizeAbsoluteUrl(entered, out var absolute))
            throw new InvalidOperationException("Enter a valid organization name or HTTP/HTTPS server URL.");
        return absolute;
    }

    private static bool IsOrganizationName(string value)
    {
        // The 1 to 63 length and the letter-or-digit first and last characters match the rules for
        // a single DNS label; dots disqualify the value.
        if (value.Length is < 1 or > 63
            || !char.IsLetterOrDigit(value[0])
            || !char.IsLetterOrDigit(value[^1]))
            return false;
        return value.All(character => char.IsLetterOrDigit(character) || character == '-');
    }

    private static bool TryNormalizeAbsoluteUrl(string value, out string normalized)
    {
        normalized = string.Empty;
        // Values with a query or fragment are rejected so a base URL never carries them into every
        // request path.
        if (!Uri.TryCreate(value, UriKind.Absolute, out var uri)
            || (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps)
            || string.IsNullOrWhiteSpace(uri.Host)
            || !string.IsNullOrEmpty(uri.Query)
            || !string.IsNullOrEmpty(uri.Fragment))
            return false;

        // AbsoluteUri lowercases the host and adds a trailing slash, which is trimmed so the
        // result matches the other candidates.
        normalized = uri.AbsoluteUri.TrimEnd('/');
        return true;
    }
}
