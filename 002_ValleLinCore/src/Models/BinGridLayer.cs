namespace ValleLin.Core.Models;

/// <summary>One depth layer of a bin grid preview (or the single layer for 2-axis bins).</summary>
public class BinGridLayer
{
    /// <summary>
    /// Empty when the template has a single depth.
    /// </summary>
    public string DepthLabel { get; set; } = "";
    /// <summary>
    /// In horizontal mode each row holds W × RepeatCount cells.
    /// </summary>
    public List<BinGridRow> Rows { get; set; } = new();
    /// <summary>Indices (0-based) where a new repeat section begins: rows in vertical mode, columns in horizontal mode. Used for visual separators.</summary>
    public List<int> SectionBreaks { get; set; } = new();
    /// <summary>Section labels (e.g. A, B, C) corresponding to each repeat group.</summary>
    public List<string> SectionLabels { get; set; } = new();
    /// <summary>Column count per section (i.e. Width) — used by the UI to render section headers in horizontal mode.</summary>
    public int SectionWidth { get; set; }
}
