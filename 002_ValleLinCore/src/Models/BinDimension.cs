/*
 * Describes one axis of a bin-naming scheme and expands it into Count labels. The labels are
 * either consecutive letters from the first character of StartValue, or consecutive integers from
 * StartValue that can be zero-padded to the start string's length.
 */
namespace ValleLin.Core.Models;

public class BinDimension
{
    /// <summary>Human-readable label for this dimension e.g. "Row", "Bay", "Shelf", "Aisle"</summary>
    public string? Label { get; set; }

    /// <summary>Numeric or Alpha</summary>
    public string SequenceType { get; set; } = "Numeric";

    /// <summary>Starting value e.g. "1" or "A"</summary>
    public string StartValue { get; set; } = "1";

    public int Count { get; set; } = 1;

    public bool ZeroPad { get; set; } = true;

    public static readonly string[] ValidSequenceTypes = { "Numeric", "Alpha" };

    /// <summary>Generate the list of dimension values</summary>
    public List<string> GenerateValues()
    {
        var values = new List<string>();

        if (string.Equals(SequenceType, "Alpha", StringComparison.OrdinalIgnoreCase))
        {
            // Only the first character is used, and it is upper-cased, so "c" with Count 3 gives
            // C, D, E.
            char start = string.IsNullOrEmpty(StartValue) ? 'A' : char.ToUpper(StartValue[0]);
            for (int i = 0; i < Count; i++)
                values.Add(((char)(start + i)).ToString());
        }
        else // Numeric
        {
            int start = 1;
            int zeroPadding = 1;

            if (!string.IsNullOrWhiteSpace(StartValue))
            {
                int.TryParse(StartValue, out start);
                // The pad width comes from the typed start, so "01" with Count 12 gives 01..12
                // while "1" gives 1..12. A start that is not an integer leaves start at 0.
                zeroPadding = ZeroPad ? StartValue.Length : 0;
            }

            for (int i = 0; i < Count; i++)
            {
                int num = start + i;
                values.Add(zeroPadding > 0
                    ? num.ToString().PadLeft(zeroPadding, '0')
                    : num.ToString());
            }
        }

        return values;
    }
}
