/*
 * Pins down the quantity-precision, consumption-method and transaction-reason helpers with
 * data-driven cases. Precision helpers clamp any requested precision into 0 to 6, round half away
 * from zero and format input text with invariant separators. The configurable default is
 * process-wide, so its tests sit in a non-parallel collection and put the prior value back.
 * Consumption methods normalize stored text to one of four canonical picker values, falling back
 * to FEFO. Transaction reasons classify as inbound, outbound or neither, each with a display
 * string.
 */
using System.Globalization;
using ValleLin.Core.Enums;
using ValleLin.Core.Helpers;

namespace ValleLin.Tests.Core;

/// <summary>
/// QuantityPrecisionHelper keeps a process-wide default; tests that change it run alone and put
/// the previous value back.
/// </summary>
[CollectionDefinition(Name, DisableParallelization = true)]
public sealed class QuantityPrecisionState
{
    /// <summary>
    /// Shared by the collection definition and every class that joins it; the attribute text must
    /// match exactly for xUnit to group them.
    /// </summary>
    public const string Name = "Quantity precision default";
}

[Collection(QuantityPrecisionState.Name)]
public class QuantityPrecisionDefaultTests
{
    /// <summary>
    /// Each case first sets 2, so the "abc" and null rows show that unreadable text resets to 4
    /// instead of keeping the earlier value. "9" clamps to 6, "-1" clamps to 0, and surrounding
    /// spaces are trimmed.
    /// </summary>
    [Theory]
    [InlineData("3", 3)]
    [InlineData(" 5 ", 5)]
    [InlineData("9", 6)]
    [InlineData("-1", 0)]
    [InlineData("abc", 4)]
    [InlineData(null, 4)]
    public void A_setting_configures_the_default_that_a_null_precision_follows(string? setting, int expected)
    {
        // Captured as an int so the finally block can restore it through the numeric overload,
        // whatever the case does.
        var before = QuantityPrecisionHelper.ConfiguredDefaultPrecision;
        try
        {
            QuantityPrecisionHelper.ConfigureDefault(2);
            QuantityPrecisionHelper.ConfigureDefault(setting!);

            Assert.Equal(expected, QuantityPrecisionHelper.ConfiguredDefaultPrecision);
            // A null precision passed to Normalize or Format follows the configured default; for
            // example, "3" gives 3 and "N3".
            Assert.Equal(expected, QuantityPrecisionHelper.Normalize(null));
            Assert.Equal($"N{expected}", QuantityPrecisionHelper.Format(null));
        }
        finally
        {
            QuantityPrecisionHelper.ConfigureDefault(before);
        }
    }
}

public class QuantityPrecisionTests
{
    private static decimal D(string s) => decimal.Parse(s, CultureInfo.InvariantCulture);

    /// <summary>
    /// 0.045 at 2 gives 0.05 and 2.5 at 0 gives 3, where banker's rounding would give 0.04 and 2.
    /// Precision 9 clamps to 6, so 1.23456789 becomes 1.234568, and -1 clamps to 0, so 1.5 becomes
    /// 2.
    /// </summary>
    [Theory]
    [InlineData("0.045", 2, "0.05")]
    [InlineData("-0.045", 2, "-0.05")]
    [InlineData("2.5", 0, "3")]
    [InlineData("1.23456789", 9, "1.234568")]
    [InlineData("1.5", -1, "2")]
    public void Rounding_for_input_is_away_from_zero_within_the_allowed_range(string qty, int precision, string expected)
    {
        Assert.Equal(D(expected), QuantityPrecisionHelper.RoundForInput(D(qty), precision));
    }

    [Theory]
    [InlineData("1.25", 2, true)]
    [InlineData("1.255", 2, false)]
    [InlineData("7", 0, true)]
    public void Only_values_already_at_the_precision_are_allowed(string qty, int precision, bool allowed)
    {
        Assert.Equal(allowed, QuantityPrecisionHelper.IsAllowed(D(qty), precision));
    }

    [Theory]
    [InlineData("1.5000", 4, "1.5")]
    [InlineData("2", 4, "2")]
    [InlineData("1.23456", 2, "1.23")]
    [InlineData("1234.5", 2, "1234.5")]
    [InlineData("0.6", 0, "1")]
    public void Input_text_is_invariant_rounded_and_drops_trailing_zeros(string qty, int precision, string expected)
    {
        // The German culture uses a comma decimal separator and period grouping, so the expected
        // "1234.5" proves the output ignores the current culture. The previous culture is put back
        // even if the assertion fails.
        var previous = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            Assert.Equal(expected, QuantityPrecisionHelper.FormatForInput(D(qty), precision));
        }
        finally
        {
            CultureInfo.CurrentCulture = previous;
        }
    }

    /// <summary>
    /// Precision 8 clamps to 6, so the step is 0.000001, the format is N6 and the half increment is
    /// 0.0000005, half of one step.
    /// </summary>
    [Theory]
    [InlineData(0, "1", "N0", "0.5")]
    [InlineData(3, "0.001", "N3", "0.0005")]
    [InlineData(8, "0.000001", "N6", "0.0000005")]
    public void Step_format_and_half_increment_follow_the_precision(int precision, string step, string format, string half)
    {
        Assert.Equal(step, QuantityPrecisionHelper.Step(precision));
        Assert.Equal(format, QuantityPrecisionHelper.Format(precision));
        Assert.Equal(D(half), QuantityPrecisionHelper.HalfIncrement(precision));
    }
}

public class ConsumptionMethodTests
{
    /// <summary>
    /// Stored text is trimmed and matched without case. The FEFO_FIFO value, unknown text, blanks
    /// and null all become FEFO, and the display label equals the normalized value.
    /// </summary>
    [Theory]
    [InlineData(" fifo ", "FIFO")]
    [InlineData("lifo", "LIFO")]
    [InlineData("MANUAL", "Manual")]
    [InlineData("FEFO_FIFO", "FEFO")]
    [InlineData("bogus", "FEFO")]
    [InlineData("  ", "FEFO")]
    [InlineData(null, "FEFO")]
    public void Stored_methods_normalize_to_a_canonical_value(string? stored, string expected)
    {
        Assert.Equal(expected, ConsumptionMethodHelper.Normalize(stored!));
        Assert.Equal(expected, ConsumptionMethodHelper.ToDisplayLabel(stored!));
    }

    [Fact]
    public void Every_picker_value_is_canonical_and_has_its_own_description()
    {
        Assert.All(ConsumptionMethodHelper.ValidMethods,
            method => Assert.Equal(method, ConsumptionMethodHelper.Normalize(method)));
        var descriptions = ConsumptionMethodHelper.ValidMethods.Select(ConsumptionMethodHelper.ToDescription).ToList();
        // Four distinct descriptions mean four picker values, none sharing text. The lookup for
        // lowercase "lifo" shows that descriptions also normalize their input first.
        Assert.Equal(4, descriptions.Distinct().Count());
        Assert.StartsWith("Last In, First Out", ConsumptionMethodHelper.ToDescription("lifo"));
    }
}

public class TransactionReasonTests
{
    /// <summary>
    /// Move, Adjustment and AutoConsume count as neither direction. Move displays as "Transfer",
    /// while TransferIn keeps its direction in the label.
    /// </summary>
    [Theory]
    [InlineData(TransactionReason.Purchase, true, false, "Purchase")]
    [InlineData(TransactionReason.TransferIn, true, false, "Transfer (In)")]
    [InlineData(TransactionReason.QuarantineRelease, true, false, "Released from Quarantine")]
    [InlineData(TransactionReason.ProductionIssue, false, true, "Issued to Production")]
    [InlineData(TransactionReason.Quarantine, false, true, "Quarantined")]
    [InlineData(TransactionReason.LotSplitOut, false, true, "Lot Split (Out)")]
    [InlineData(TransactionReason.Move, false, false, "Transfer")]
    [InlineData(TransactionReason.Adjustment, false, false, "Adjustment")]
    [InlineData(TransactionReason.AutoConsume, false, false, "AutoConsume")]
    public void Reasons_classify_as_in_out_or_neither_and_display(TransactionReason reason, bool inbound, bool outbound, string display)
    {
        Assert.Equal((inbound, outbound, display), (reason.IsInbound(), reason.IsOutbound(), reason.ToDisplayString()));
    }

    [Fact]
    public void No_reason_is_both_inbound_and_outbound()
    {
        // Checks every enum member, so a newly added reason is covered without a new InlineData
        // row.
        Assert.DoesNotContain(Enum.GetValues<TransactionReason>(), r => r.IsInbound() && r.IsOutbound());
    }
}
