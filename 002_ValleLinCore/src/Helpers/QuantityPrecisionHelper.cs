using System;
using System.Globalization;
using System.Threading;

namespace ValleLin.Core.Helpers
{
    /// <summary>
    /// Single source of truth for quantity precision limits. Exposes one
    /// method per concern (round for input, format for display, allow-precision
    /// check, configurable default).
    /// </summary>
    public static class QuantityPrecisionHelper
    {
        /// <summary>
        /// Read and written only through Volatile, so threads see the latest configured value.
        /// </summary>
        private static int _configuredDefaultPrecision = DefaultPrecision;

        /// <summary>Setting key for the default quantity precision.</summary>
        public const string DefaultPrecisionSettingKey = "Inventory_DefaultQuantityPrecision";

        /// <summary>Default precision when no setting / configuration is present.</summary>
        public const int DefaultPrecision = 4;

        /// <summary>Hard cap on fractional digits.</summary>
        public const int MaximumPrecision = 6;

        /// <summary>
        /// The currently active default precision, set through
        /// <c>ConfigureDefault(precision)</c>. Starts at <see cref="DefaultPrecision"/>.
        /// </summary>
        public static int ConfiguredDefaultPrecision
        {
            get { return Volatile.Read(ref _configuredDefaultPrecision); }
        }

        /// <summary>
        /// Apply a configured default. Safe to call from any thread — exposes the
        /// change via Volatile.Write. Null resets to <see cref="DefaultPrecision"/>;
        /// out-of-range values are clamped to 0..<see cref="MaximumPrecision"/>.
        /// </summary>
        public static void ConfigureDefault(int? precision)
        {
            // A null setting resets to 4, and 9 is clamped to 6 and -1 to 0.
            Volatile.Write(ref _configuredDefaultPrecision, Math.Clamp(precision ?? DefaultPrecision, 0, MaximumPrecision));
        }

        /// <summary>
        /// <see cref="ConfigureDefault(int?)"/> overload for string values.
        /// Null/unparseable values reset the default to <see cref="DefaultPrecision"/>.
        /// </summary>
        public static void ConfigureDefault(string precision)
        {
            // Any text that does not parse as an int, null included, resets the default.
            int? parsed = int.TryParse(precision, out int v) ? v : null;
            ConfigureDefault(parsed);
        }

        /// <summary>
        /// Normalize a caller-supplied precision to the valid range. Null →
        /// configured default. Negative → 0. Above <see cref="MaximumPrecision"/>
        /// → cap.
        /// </summary>
        public static int Normalize(int? precision)
        {
            // A null precision follows the current configured default, which can change at run
            // time.
            return Math.Clamp(precision ?? ConfiguredDefaultPrecision, 0, MaximumPrecision);
        }

        /// <summary>
        /// Round a quantity to the requested precision using AwayFromZero
        /// rounding (so 0.045 with precision 2 becomes 0.05, not 0.04).
        /// </summary>
        public static decimal RoundForInput(decimal quantity, int? precision)
        {
            // A value such as 2.5 at precision 0 rounds to 3.
            return Math.Round(quantity, Normalize(precision), MidpointRounding.AwayFromZero);
        }

        /// <summary>True when the value already has at most the requested number of fractional digits.</summary>
        public static bool IsAllowed(decimal quantity, int? precision)
        {
            // With precision 2, 1.25 is allowed and 1.255 is not, because it would round to 1.26.
            return quantity == RoundForInput(quantity, precision);
        }

        /// <summary>
        /// .NET numeric format string for the given precision (e.g. "N4").
        /// See <see cref="FormatForInput"/> for the alternative that strips
        /// trailing zeroes.
        /// </summary>
        public static string Format(int? precision)
        {
            // "N" formatting groups thousands by culture, so this output is for display, not for
            // parsing.
            return $"N{Normalize(precision)}";
        }

        /// <summary>
        /// Format a quantity for InvariantCulture input that strips trailing
        /// zeroes and the trailing decimal point. Integer-valued decimals
        /// render with no decimal point at all; non-integer values keep exactly
        /// the digits they need up to <paramref name="precision"/>.
        /// </summary>
        public static string FormatForInput(decimal quantity, int? precision)
        {
            int normalized = Normalize(precision);
            // The '#' digits drop trailing zeros, so 1.5000 at precision 4 prints as "1.5" and 2
            // prints as "2".
            string format = normalized == 0 ? "0" : "0." + new string('#', normalized);
            // Rounding first keeps the printed text equal to the value that input rounding would
            // store.
            decimal rounded = RoundForInput(quantity, normalized);
            // Invariant culture always uses '.' as the decimal separator, whatever the user's
            // locale.
            return rounded.ToString(format, CultureInfo.InvariantCulture);
        }

        /// <summary>Smallest increment for the given precision (e.g. 0.01 for 2 places, 0.0001 for 4 places).</summary>
        public static string Step(int? precision)
        {
            int normalized = Normalize(precision);
            // For precision 3 this builds "0." + "00" + "1", which is "0.001".
            return normalized == 0 ? "1" : "0." + new string('0', normalized - 1) + "1";
        }

        /// <summary>Half of the smallest increment for the given precision (e.g. 0.00005 for 4 places).</summary>
        public static decimal HalfIncrement(int? precision)
        {
            decimal increment = 1m;
            int normalized = Normalize(precision);
            // The loop divides with decimal arithmetic, so there is no floating-point error:
            // precision 4 gives 0.0001, and half of it is 0.00005.
            for (int i = 0; i < normalized; i++)
                increment /= 10m;
            return increment / 2m;
        }
    }
}
