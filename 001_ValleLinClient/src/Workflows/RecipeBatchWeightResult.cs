/*
 * Carries a weight total with its unit code and counts of lines.
 */
namespace ValleLin.Client.Workflows;

public sealed record RecipeBatchWeightResult(
    decimal Weight,
    string UomCode,
    int IncludedLineCount,
    int UnconvertedLineCount)
{
    public bool HasWeight => IncludedLineCount > 0;

    /// <summary>
    /// Requires at least one included line and no unconverted ones.
    /// </summary>
    public bool IsComplete => HasWeight && UnconvertedLineCount == 0;
}
