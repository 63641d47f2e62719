/*
 * Holds a reusable rack layout and turns it into bin codes. GenerateBinCodes returns a flat list:
 * either every height, width and optional depth combination, or one running number per cell. That
 * list is repeated once per section, with the section label folded into the prefix.
 * GenerateBinGrid builds the same codes as depth layers of rows and columns for preview, then
 * places the section groups side by side or stacked. Both share BuildAxisValues, and a bulk
 * template reduces both to one code.
 */
using System.ComponentModel.DataAnnotations;

namespace ValleLin.Core.Models;

public class BinTemplate
{
    public int BinTemplateId { get; set; }

    [Required(AllowEmptyStrings = false, ErrorMessage = "Template name is required.")]
    public string Name { get; set; }

    public string? Description { get; set; }

    // Dimensions
    public int Height { get; set; } = 1;
    public int Width { get; set; } = 1;
    public int Depth { get; set; } = 1;

    // Naming
    public string NamingStyle { get; set; } = "HW";
    public string HeightLabel { get; set; } = "Shelf";
    public string WidthLabel { get; set; } = "Position";
    /// <summary>
    /// Used only as the title prefix of grid layers, never inside codes.
    /// </summary>
    public string DepthLabel { get; set; } = "Depth";

    /// <summary>
    /// Any value other than Alpha, compared ignoring case, is treated as Numeric by
    /// BuildAxisValues.
    /// </summary>
    public string HeightSeq { get; set; } = "Numeric";
    public string WidthSeq { get; set; } = "Numeric";
    public string DepthSeq { get; set; } = "Numeric";

    /// <summary>
    /// For Alpha only the first character is used. For Numeric the string is parsed as an integer,
    /// and its length is the minimum pad width when the matching zero-pad flag is on.
    /// </summary>
    public string HeightStart { get; set; } = "1";
    public string WidthStart { get; set; } = "1";
    public string DepthStart { get; set; } = "1";

    /// <summary>
    /// When on, numbers are padded to the longer of the start string and the largest value, so
    /// start "1" with count 12 gives 01..12.
    /// </summary>
    public bool HeightZeroPad { get; set; } = false;
    public bool WidthZeroPad { get; set; } = false;
    public bool DepthZeroPad { get; set; } = false;

    public string Separator { get; set; } = "-";
    public string? Prefix { get; set; }
    /// <summary>
    /// Only GenerateBinGrid reads this: when false, height rows are displayed in reverse order, and
    /// the flat code list is unchanged.
    /// </summary>
    public bool TopDown { get; set; } = true;
    /// <summary>
    /// Counts one section only, while GenerateBinCodes multiplies by RepeatCount. For example, 3
    /// high by 4 wide with RepeatCount 2 gives TotalBins 12 but 24 codes.
    /// </summary>
    public int TotalBins => Math.Max(1, Height) * Math.Max(1, Width) * Math.Max(1, Depth);

    // Repeat column groups horizontally/vertically
    public int RepeatCount { get; set; } = 1;
    /// <summary>
    /// Only the grid preview reads this: Horizontal, in any case, puts sections side by side, and
    /// any other value stacks them.
    /// </summary>
    public string RepeatDirection { get; set; } = "Horizontal"; // Horizontal | Vertical
    /// <summary>
    /// Section labels are built only when RepeatCount is above 1; with one section, codes get no
    /// label and no extra separator.
    /// </summary>
    public string RepeatSeq { get; set; } = "Alpha";
    public string RepeatStart { get; set; } = "A";
    public bool RepeatZeroPad { get; set; } = false;
    public string RepeatLabel { get; set; } = "Section";

    // Bulk bin — single pooled location
    public bool IsBulkBin { get; set; } = false;
    // The bin code to use for the bulk location e.g. "00", "G", "BULK"
    public string BulkBinCode { get; set; } = "00";

    // Sequential numbering — single stream of numbers across all cells
    public bool UseSequentialNumbering { get; set; } = false;
    /// <summary>
    /// Parsed as an integer, so an unparsable value starts numbering at 0. With SequentialZeroPad
    /// on, its length is the minimum pad width.
    /// </summary>
    public string SequentialStart { get; set; } = "1";
    public bool SequentialZeroPad { get; set; } = false;

    // Metadata
    public bool IsActive { get; set; } = true;
    public DateTime? CreatedUtc { get; set; }
    public DateTime? UpdatedUtc { get; set; }

    /// <summary>
    /// HW and HWD put height first, WH and WHD put width first. The D styles add a depth segment
    /// even when Depth is 1, and any Depth above 1 adds it whatever the style. Values are compared
    /// ignoring case, and an unlisted value falls back to height-first.
    /// </summary>
    public static readonly string[] ValidNamingStyles = { "HW", "HWD", "WH", "WHD" };
    public static readonly string[] ValidSeqTypes = { "Numeric", "Alpha" };

    // ── Generator ─────────────────────────────────────────────────────────────

    public List<string> GenerateBinCodes() => GenerateBinCodes(null);

    /// <summary>
    /// Generate bin codes. If overridePrefix is provided it replaces Prefix.
    /// Use "" to force no prefix for preview/display purposes.
    /// </summary>
    public List<string> GenerateBinCodes(string? overridePrefix)
    {
        // Bulk bin — single cell, pooled location
        if (IsBulkBin)
            return new List<string> { (overridePrefix ?? Prefix ?? "") + (BulkBinCode ?? "00") };

        // Sizes below 1 are clamped to 1, so every axis yields at least one value and the loops
        // always run.
        int h = Math.Max(1, Height);
        int w = Math.Max(1, Width);
        int d = Math.Max(1, Depth);
        int repeats = Math.Max(1, RepeatCount);

        // For example, 2 high by 3 wide by 1 deep with RepeatCount 2 gives 6 cells per group and
        // 12 codes.
        int cellsPerGroup = h * w * d;
        int totalBins = cellsPerGroup * repeats;

        // An empty overridePrefix wins over Prefix, because ?? only skips null.
        string effectivePrefix = overridePrefix ?? Prefix ?? "";
        string sep = Separator ?? "-";

        // Build repeat-axis values
        var repeatValues = repeats > 1
            ? BuildAxisValues(repeats, RepeatSeq, RepeatStart, RepeatZeroPad)
            : new List<string> { "" };

        // ── Sequential numbering mode ─────────────────────────────────────────
        if (UseSequentialNumbering)
        {
            // Parse start number and compute padding width
            int seqStart = 1;
            int seqPad = 0;
            if (!string.IsNullOrWhiteSpace(SequentialStart))
            {
                int.TryParse(SequentialStart, out seqStart);
                seqPad = SequentialZeroPad ? SequentialStart.Length : 0;
            }
            // Padding widens to fit the last number: start "1" with 120 bins gives width 3 and
            // codes 001..120, while start "0001" keeps width 4.
            if (SequentialZeroPad)
                seqPad = Math.Max(seqPad, (seqStart + totalBins - 1).ToString().Length);

            var codes = new List<string>(totalBins);
            for (int r = 0; r < repeats; r++)
            {
                string repeatLabel = repeatValues[r];
                // The section label and separator come after the prefix with no separator between
                // them. Prefix "R", section "B" and separator "-" give "RB-".
                string groupPrefix = repeats > 1 ? effectivePrefix + repeatLabel + sep : effectivePrefix;
                for (int cell = 0; cell < cellsPerGroup; cell++)
                {
                    // Numbering continues across sections: with 6 cells per group and start 1, the
                    // second section runs 7..12.
                    int num = seqStart + (r * cellsPerGroup) + cell;
                    string numStr = seqPad > 0 ? num.ToString().PadLeft(seqPad, '0') : num.ToString();
                    codes.Add(groupPrefix + numStr);
                }
            }
            return codes;
        }

        // ── Standard cartesian mode ───────────────────────────────────────────
        var heights = BuildAxisValues(h, HeightSeq, HeightStart, HeightZeroPad);
        var widths = BuildAxisValues(w, WidthSeq, WidthStart, WidthZeroPad);
        var depths = BuildAxisValues(d, DepthSeq, DepthStart, DepthZeroPad);

        // With style HW and Depth 1, codes look like "1-2"; with style HWD they look like "1-2-1".
        bool includeDepth = d > 1
            || string.Equals(NamingStyle, "HWD", StringComparison.OrdinalIgnoreCase)
            || string.Equals(NamingStyle, "WHD", StringComparison.OrdinalIgnoreCase);
        // Width-first styles change both the segment order and the loop order, so codes run column
        // by column.
        bool isWH = string.Equals(NamingStyle, "WH", StringComparison.OrdinalIgnoreCase)
            || string.Equals(NamingStyle, "WHD", StringComparison.OrdinalIgnoreCase);

        var allCodes = new List<string>(totalBins);

        for (int r = 0; r < repeats; r++)
        {
            string repeatLabel = repeatValues[r];
            string groupPrefix = repeats > 1 ? effectivePrefix + repeatLabel + sep : effectivePrefix;

            if (isWH)
            {
                // The outer loop is the first segment, so codes are grouped by that axis, then by
                // the second, then by depth.
                foreach (var wVal in widths)
                    foreach (var hVal in heights)
                    {
                        if (includeDepth)
                            foreach (var dVal in depths)
                                allCodes.Add(groupPrefix + wVal + sep + hVal + sep + dVal);
                        else
                            allCodes.Add(groupPrefix + wVal + sep + hVal);
                    }
            }
            else
            {
                foreach (var hVal in heights)
                    foreach (var wVal in widths)
                    {
                        if (includeDepth)
                            foreach (var dVal in depths)
                                allCodes.Add(groupPrefix + hVal + sep + wVal + sep + dVal);
                        else
                            allCodes.Add(groupPrefix + hVal + sep + wVal);
                    }
            }
        }

        return allCodes;
    }

    /// <summary>
    /// Expands one axis into count labels and is shared by both generators, so flat codes and grid
    /// cells match. Alpha steps through character codes from the upper-cased first character; any
    /// other type is numeric, and a failed parse starts at 0.
    /// </summary>
    public static List<string> BuildAxisValues(int count, string seqType, string startVal, bool zeroPad)
    {
        var vals = new List<string>(count);
        if (string.Equals(seqType, "Alpha", StringComparison.OrdinalIgnoreCase))
        {
            char c = string.IsNullOrEmpty(startVal) ? 'A' : char.ToUpper(startVal[0]);
            for (int i = 0; i < count; i++) vals.Add(((char)(c + i)).ToString());
        }
        else
        {
            int start = 1;
            int pad = 0;
            if (!string.IsNullOrWhiteSpace(startVal))
            {
                int.TryParse(startVal, out start);
                // Use the user-configured zero-pad toggle to determine padding width.
                // If zero pad is off, pad = 0 (no zero padding regardless of startVal length).
                // If zero pad is on but startVal has no leading zeros (e.g. "1"), derive pad width
                // from the maximum value that will be generated (start + count - 1) so all values
                // in the axis are padded consistently (e.g. 9 → "09", 10 → "10").
                pad = zeroPad ? startVal.Length : 0;
            }
            // With an empty startVal, numbering starts at 1 and the width comes only from the
            // largest value.
            if (zeroPad)
                pad = Math.Max(pad, (start + count - 1).ToString().Length);
            for (int i = 0; i < count; i++)
            {
                int n = start + i;
                vals.Add(pad > 0 ? n.ToString().PadLeft(pad, '0') : n.ToString());
            }
        }
        return vals;
    }

    /// <summary>
    /// Generate a grid-friendly preview showing the rack layout explicitly.
    /// Each layer = one depth (or the single layer for H×W bins).
    /// Each layer has rows (heights) and columns (widths); every cell holds the full bin code.
    /// </summary>
    public List<BinGridLayer> GenerateBinGrid()
    {
        // Bulk bin — single cell
        if (IsBulkBin)
        {
            // The bulk preview is one layer with one unlabeled row holding the single code. Prefix
            // is used directly with no override, and a null Prefix adds nothing to the
            // concatenation.
            return new List<BinGridLayer>
            {
                new BinGridLayer
                {
                    DepthLabel = "",
                    Rows = new List<BinGridRow>
                    {
                        new BinGridRow { RowLabel = "", Cells = new List<string> { Prefix + (BulkBinCode ?? "00") } }
                    }
                }
            };
        }

        int h = Math.Max(1, Height);
        int w = Math.Max(1, Width);
        int d = Math.Max(1, Depth);
        int repeats = Math.Max(1, RepeatCount);

        // Unlike GenerateBinCodes, there is no prefix override here.
        string pfx = Prefix ?? "";
        string sep = Separator ?? "-";

        var heights = BuildAxisValues(h, HeightSeq, HeightStart, HeightZeroPad);
        var widths = BuildAxisValues(w, WidthSeq, WidthStart, WidthZeroPad);
        var depths = BuildAxisValues(d, DepthSeq, DepthStart, DepthZeroPad);
        var repeatValues = repeats > 1
            ? BuildAxisValues(repeats, RepeatSeq, RepeatStart, RepeatZeroPad)
            : new List<string> { "" };

        bool includeDepth = d > 1
            || string.Equals(NamingStyle, "HWD", StringComparison.OrdinalIgnoreCase)
            || string.Equals(NamingStyle, "WHD", StringComparison.OrdinalIgnoreCase);
        bool isWH = string.Equals(NamingStyle, "WH", StringComparison.OrdinalIgnoreCase)
            || string.Equals(NamingStyle, "WHD", StringComparison.OrdinalIgnoreCase);
        bool isHorizontal = string.Equals(RepeatDirection, "Horizontal", StringComparison.OrdinalIgnoreCase);

        // First pass: build the repeat groups (each group is a full bin set for that repeat)
        // repeatGroup[r][depth][row] = { rowLabel, cells[] }
        var repeatGroups = new List<List<List<BinGridRow>>>(repeats);

        int cellsPerGroup = h * w * d;

        for (int r = 0; r < repeats; r++)
        {
            string repeatLabel = repeatValues[r];
            string groupPrefix = repeats > 1 ? pfx + repeatLabel + sep : pfx;

            var groupLayers = new List<List<BinGridRow>>(d);
            for (int dk = 0; dk < d; dk++)
            {
                // Reversing changes which height each displayed row holds, so bottom-up shows the
                // last height value first.
                var indices = Enumerable.Range(0, h);
                if (!TopDown) indices = indices.Reverse();

                var rows = new List<BinGridRow>(h);
                foreach (int i in indices)
                {
                    // With several sections, row labels carry the section label, for example
                    // "B-03", so stacked sections stay distinguishable.
                    var row = new BinGridRow { RowLabel = repeats > 1 ? repeatLabel + sep + heights[i] : heights[i] };
                    var cells = new List<string>(w);
                    for (int j = 0; j < w; j++)
                    {
                        string fullCode;
                        if (UseSequentialNumbering)
                        {
                            int baseStart = 1;
                            if (!string.IsNullOrWhiteSpace(SequentialStart)) int.TryParse(SequentialStart, out baseStart);
                            // When TopDown=false the row index is mirrored so numbering follows display order
                            int seqOffset = r * cellsPerGroup + dk * h * w
                                          + (TopDown ? i : (h - 1 - i)) * w + j;
                            // total across all repeats
                            int total = cellsPerGroup * repeats;
                            // Uses the same width rule as GenerateBinCodes: the longer of the
                            // start string and the largest number across all sections.
                            int seqPad = SequentialZeroPad
                                ? Math.Max(SequentialStart?.Length ?? 0, (baseStart + total - 1).ToString().Length)
                                : 0;
                            // For example, with 2 rows by 3 columns, one depth and TopDown, the
                            // second section's row index 1, column 2 has offset 6+3+2 = 11. Start
                            // 1 then gives 12, the same as the twelfth flat code.
                            int num = baseStart + seqOffset;
                            fullCode = seqPad > 0 ? groupPrefix + num.ToString().PadLeft(seqPad, '0')
                                                  : groupPrefix + num.ToString();
                        }
                        else if (isWH)
                        {
                            // Uses the same segment order as GenerateBinCodes, so each cell equals
                            // the matching flat code produced without a prefix override.
                            fullCode = includeDepth
                                ? groupPrefix + widths[j] + sep + heights[i] + sep + depths[dk]
                                : groupPrefix + widths[j] + sep + heights[i];
                        }
                        else
                        {
                            fullCode = includeDepth
                                ? groupPrefix + heights[i] + sep + widths[j] + sep + depths[dk]
                                : groupPrefix + heights[i] + sep + widths[j];
                        }
                        cells.Add(fullCode);
                    }
                    row.Cells = cells;
                    rows.Add(row);
                }
                groupLayers.Add(rows);
            }
            repeatGroups.Add(groupLayers);
        }

        // Second pass: combine repeat groups into final layers
        var layers = new List<BinGridLayer>(d);
        for (int dk = 0; dk < d; dk++)
        {
            // Single-depth grids get an empty title; otherwise the title reads like "Depth 2".
            var layer = new BinGridLayer
            {
                DepthLabel = d > 1 ? DepthLabel + " " + depths[dk] : ""
            };

            if (isHorizontal)
            {
                // Merge: stack repeat groups side by side
                // Each row concatenates the cells of the same height row from every repeat group
                var mergedRows = new List<BinGridRow>(h);
                // Every group has the same row count for a given depth, so group 0 supplies the
                // count. The merged row keeps group 0's label, which carries the first section
                // label.
                int rowCount = repeatGroups[0][dk].Count;
                for (int ri = 0; ri < rowCount; ri++)
                {
                    var mergedRow = new BinGridRow
                    {
                        RowLabel = repeatGroups[0][dk][ri].RowLabel
                    };
                    var mergedCells = new List<string>();
                    for (int r = 0; r < repeats; r++)
                    {
                        var srcRow = repeatGroups[r][dk][ri];
                        mergedCells.AddRange(srcRow.Cells);
                    }
                    mergedRow.Cells = mergedCells;
                    mergedRows.Add(mergedRow);
                }
                layer.Rows = mergedRows;
                // Breaks are the column indexes where each later section starts, so width 3 with
                // three sections gives 3 and 6.
                layer.SectionBreaks = repeats > 1
                    ? Enumerable.Range(1, repeats - 1).Select(i => i * w).ToList()
                    : new List<int>();
                layer.SectionLabels = repeats > 1 ? repeatValues : new List<string>();
                layer.SectionWidth = w;
            }
            else
            {
                // Vertical: stack repeat groups one after another
                var allRows = new List<BinGridRow>();
                var breaks = new List<int>();
                for (int r = 0; r < repeats; r++)
                {
                    breaks.Add(allRows.Count);
                    allRows.AddRange(repeatGroups[r][dk]);
                }
                layer.Rows = allRows;
                // Breaks are the row indexes where each later section starts, so 4 heights with
                // three sections gives 4 and 8.
                layer.SectionBreaks = repeats > 1
                    ? Enumerable.Range(1, repeats - 1).Select(i => i * h).ToList()
                    : new List<int>();
                layer.SectionLabels = repeats > 1 ? repeatValues : new List<string>();
                layer.SectionWidth = w;
            }

            layers.Add(layer);
        }

        return layers;
    }
}
