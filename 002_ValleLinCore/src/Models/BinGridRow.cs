namespace ValleLin.Core.Models;

/// <summary>
/// One horizontal row in a bin grid layer.
/// RowLabel = short Height value (e.g. "A", "03", "Row-01")
/// Cells    = one entry per Width column, each entry is the full bin code string.
/// </summary>
public class BinGridRow
{
    /// <summary>
    /// Includes the section value when sections repeat.
    /// </summary>
    public string RowLabel { get; set; } = "";
    public List<string> Cells { get; set; } = new();
}
