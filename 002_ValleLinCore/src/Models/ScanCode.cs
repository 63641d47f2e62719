using System;

namespace ValleLin.Core.Models
{
    /// <summary>
    /// Storm's internal barcode / QR scan-code format.
    ///
    /// Format: STORM|TYPE|ID
    ///   STORM|PK|91
    ///   STORM|ITEM|8
    ///   STORM|LOC|29
    ///   STORM|REORDER|apple-20oz-45oz
    ///
    /// Any scan that begins with "STORM|" is treated as a STORM code.
    /// </summary>
    public sealed class ScanCode
    {
        /// <summary>
        /// TryParse matches the prefix without regard to case. Build always writes it in this form.
        /// </summary>
        public const string Prefix    = "STORM";
        public const char   Separator = '|';

        public string Type  { get; set; } = string.Empty;   // PK | ITEM | LOC | REORDER | …
        public string Id    { get; set; } = string.Empty;   // entity identifier (never null for a valid code)
        public string Raw   { get; set; } = string.Empty;   // original payload, preserved verbatim

        /// <summary>Returns the verbatim payload that was parsed, or reconstructs one if not available.</summary>
        public override string ToString() =>
            !string.IsNullOrEmpty(Raw) ? Raw : Build(Type, Id);

        /// <summary>
        /// Builds a canonical STORM payload: STORM|TYPE|ID.
        /// </summary>
        public static string Build(string type, object? id) =>
            $"{Prefix}{Separator}{(type ?? string.Empty).Trim().ToUpperInvariant()}{Separator}{(id?.ToString() ?? string.Empty).Trim()}";

        /// <summary>
        /// Tries to parse a raw string into a structured ScanCode.
        /// Returns false when the string is not a valid STORM code.
        /// </summary>
        public static bool TryParse(string? raw, out ScanCode? code)
        {
            // Set first so every false return leaves code null.
            code = null;
            // A null, empty or blank raw value is rejected before trimming.
            if (string.IsNullOrWhiteSpace(raw)) return false;

            var trimmed = raw.Trim();
            // Both the type and the id are split on the separator, so an id containing "|"
            // produces more than three parts and is rejected.
            var parts   = trimmed.Split(Separator);

            // Exactly three segments. Example: "STORM|LOC|29" is valid, while "STORM|LOC" and
            // "STORM|LOC|29|x" are not.
            if (parts.Length != 3)                                          return false;
            if (!string.Equals(parts[0], Prefix, StringComparison.OrdinalIgnoreCase)) return false;
            if (string.IsNullOrWhiteSpace(parts[1]))                        return false;
            if (string.IsNullOrWhiteSpace(parts[2]))                        return false;

            // Type is upper-cased so comparisons need not ignore case. Raw keeps the trimmed
            // payload with its original casing.
            code = new ScanCode
            {
                Type = parts[1].Trim().ToUpperInvariant(),
                Id   = parts[2].Trim(),
                Raw  = trimmed
            };
            return true;
        }

        /// <summary>
        /// Returns true if the payload begins with the STORM| prefix,
        /// whether or not it is fully valid. Useful for routing logic
        /// before committing to a full parse.
        /// </summary>
        public static bool LooksLikeStormCode(string? raw) =>
            !string.IsNullOrWhiteSpace(raw) &&
            raw.TrimStart().StartsWith(Prefix + Separator, StringComparison.OrdinalIgnoreCase);
    }
}
