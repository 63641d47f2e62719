using System;

namespace ValleLin.Core.Helpers
{
    /// <summary>
    /// Helpers for lot consumption methods.
    /// Maps stored values onto the canonical method strings
    /// ("FEFO", "FIFO", "LIFO", "Manual") and provides UI labels and descriptions.
    /// </summary>
    public static class ConsumptionMethodHelper
    {
        /// <summary>The picker values in display order.</summary>
        public static readonly string[] ValidMethods =
        {
            "FEFO",
            "FIFO",
            "LIFO",
            "Manual"
        };

        /// <summary>
        /// Normalize a stored method value into one of the canonical strings.
        /// Accepts:
        ///   "FEFO"/"FEFO_FIFO" → "FEFO"
        ///   "FIFO"             → "FIFO"
        ///   "LIFO"             → "LIFO"
        ///   "Manual"/"MANUAL"  → "Manual"
        /// Anything else defaults to "FEFO".
        /// </summary>
        public static string Normalize(string method)
        {
            // Null, empty or blank input falls back to FEFO, the default method.
            if (string.IsNullOrWhiteSpace(method)) return "FEFO";
            // Comparison is case-insensitive and ignores outer spaces, so " fifo " gives "FIFO".
            string normalized = method.Trim().ToUpperInvariant();
            switch (normalized)
            {
                case "FEFO":
                case "FIFO":
                case "LIFO":
                    // These three come back in upper case, the same as their canonical form.
                    return normalized;
                case "MANUAL":
                    // Manual is the only canonical value that is not all upper case, so it is
                    // mapped explicitly.
                    return "Manual";
                case "FEFO_FIFO":
                    // The FEFO_FIFO value that is still stored is folded into FEFO.
                    return "FEFO";
                default:
                    // An unknown value becomes FEFO instead of throwing, so bad stored data still
                    // loads.
                    return "FEFO";
            }
        }

        /// <summary>
        /// Return a compact label suitable for combo box / grid display.
        /// </summary>
        public static string ToDisplayLabel(string method)
        {
            // The input is normalized first, so this default branch cannot be reached.
            switch (Normalize(method))
            {
                case "FEFO": return "FEFO";
                case "FIFO": return "FIFO";
                case "LIFO": return "LIFO";
                case "Manual": return "Manual";
                default: return "FEFO";
            }
        }

        /// <summary>Longer human-readable description for tooltips / status bars.</summary>
        public static string ToDescription(string method)
        {
            // Normalize only returns the four cases above, so the default text is never shown.
            switch (Normalize(method))
            {
                case "FEFO":
                    return "First Expired, First Out — consume lots closest to expiration first.";
                case "FIFO":
                    return "First In, First Out — consume lots in the order they were received.";
                case "LIFO":
                    return "Last In, First Out — consume most recently received lots first. Affects cost valuation.";
                case "Manual":
                    return "Manual — user selects specific lots at issue time.";
                default:
                    return "First Expired, First Out (default).";
            }
        }
    }
}
