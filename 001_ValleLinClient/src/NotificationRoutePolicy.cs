/*
 * Turns a navigation route from a notification into one of a fixed set of in-app routes, or
 * rejects it. A procurement-exception route is rebuilt from its parsed numeric id. Two exact
 * literal routes pass through unchanged. Anything else yields false and an empty safeRoute.
 */
using System.Linq;

namespace ValleLin.Client;

public static class NotificationRoutePolicy
{
    private const string ProcurementPrefix = "/purchasing/exceptions/";

    public static bool TryNormalize(string? route, out string safeRoute)
    {
        safeRoute = string.Empty;
        if (string.IsNullOrWhiteSpace(route))
        {
            return false;
        }

        var candidate = route.Trim();
        // Backslashes, query strings, fragments and a leading "//" are rejected before any prefix
        // matching, so they can never reach an accepted route.
        if (candidate.Contains('\\') || candidate.Contains('?') || candidate.Contains('#') ||
            candidate.StartsWith("//", StringComparison.Ordinal))
        {
            return false;
        }

        if (candidate.StartsWith(ProcurementPrefix, StringComparison.Ordinal))
        {
            var suffix = candidate[ProcurementPrefix.Length..];
            // Only ASCII-parsable positive ids pass. "0" fails the id > 0 check, and a 20-digit
            // suffix fails long.TryParse with overflow, so both return false.
            if (suffix.Length == 0 || !suffix.All(char.IsDigit) || !long.TryParse(suffix, out var id) || id <= 0)
            {
                return false;
            }
            // The route is rebuilt from the parsed number rather than echoed, so
            // "/purchasing/exceptions/007" becomes "/purchasing/exceptions/7".
            safeRoute = $"{ProcurementPrefix}{id}";
            return true;
        }

        // Exact ordinal matches only, so "/profile/" or "/Profile" falls through to false.
        if (candidate == "/profile" || candidate == "/temporary-roles/approvals")
        {
            safeRoute = candidate;
            return true;
        }

        return false;
    }
}
