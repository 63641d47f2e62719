/*
 * Pins down how a bin template turns rack geometry into bin codes: axis values from a sequence
 * type, start and padding, segment order from the naming style, an optional depth segment,
 * lettered repeat sections, a single bulk code and sequential numbering across sections. It also
 * checks that the display grid lays out exactly the codes of the flat list, in rows, section
 * breaks and one layer per depth.
 */
using ValleLin.Core.Models;

namespace ValleLin.Tests.Core;

public class BinTemplateTests
{
    /// <summary>
    /// A null prefix lets the template apply its own Prefix, while an empty string suppresses it,
    /// as the first test shows.
    /// </summary>
    private static string Codes(BinTemplate t, string? prefix = null) => string.Join(",", t.GenerateBinCodes(prefix));

    [Fact]
    public void A_rack_generates_height_first_codes_with_its_prefix()
    {
        var rack = new BinTemplate { Name = "Rack", Height = 2, Width = 2, Prefix = "R" };

        Assert.Equal("R1-1,R1-2,R2-1,R2-2", Codes(rack));
        Assert.Equal("1-1,1-2,2-1,2-2", Codes(rack, ""));
        Assert.Equal(4, rack.TotalBins);
    }

    /// <summary>
    /// Style letters set the segment order and are matched without regard to case; the alpha width
    /// axis starts at b and is upper-cased. A depth segment appears when depth exceeds 1 or when
    /// the style names D, and then it sits where D is placed.
    /// </summary>
    [Theory]
    [InlineData("WH", 1, "B.1,B.2,C.1,C.2")]
    [InlineData("hw", 1, "1.B,1.C,2.B,2.C")]
    [InlineData("HW", 2, "1.B.1,1.B.2,1.C.1,1.C.2,2.B.1,2.B.2,2.C.1,2.C.2")]
    [InlineData("WHD", 1, "B.1.1,B.2.1,C.1.1,C.2.1")]
    public void Naming_style_orders_the_axes_and_depth_adds_a_segment(string style, int depth, string expected)
    {
        var rack = new BinTemplate
        {
            Name = "Rack", NamingStyle = style, Height = 2, Width = 2, Depth = depth,
            WidthSeq = "alpha", WidthStart = "b", Separator = "."
        };

        Assert.Equal(expected, Codes(rack));
    }

    /// <summary>
    /// Padding width follows the wider of the start text and the last value, so 12 values pad to
    /// two digits, 100 to three, and a four-character start keeps four. Without padding a leading
    /// zero is dropped, an unparsable numeric start falls back to 0, and alpha starts are
    /// upper-cased, an empty one meaning A.
    /// </summary>
    [Theory]
    [InlineData(12, "Numeric", "1", true, "01", "12")]
    [InlineData(3, "Numeric", "0001", true, "0001", "0003")]
    [InlineData(3, "Numeric", "01", false, "1", "3")]
    [InlineData(100, "Numeric", "1", true, "001", "100")]
    [InlineData(3, "Numeric", "x", false, "0", "2")]
    [InlineData(3, "Alpha", "c", true, "C", "E")]
    [InlineData(2, "Alpha", "", false, "A", "B")]
    public void Axis_values_follow_sequence_type_start_and_zero_padding(
        int count, string seq, string start, bool zeroPad, string first, string last)
    {
        var values = BinTemplate.BuildAxisValues(count, seq, start, zeroPad);

        Assert.Equal(count, values.Count);
        Assert.Equal((first, last), (values[0], values[^1]));
    }

    [Fact]
    public void Repeat_sections_prefix_every_code_with_their_label()
    {
        var rack = new BinTemplate { Name = "Rack", Height = 1, Width = 2, RepeatCount = 2, Prefix = "R" };

        // Each repeat section's letter is placed between the prefix and the rack code, and section
        // A is listed in full before B.
        Assert.Equal("RA-1-1,RA-1-2,RB-1-1,RB-1-2", Codes(rack));
    }

    [Fact]
    public void A_bulk_bin_is_one_code_in_both_the_list_and_the_grid()
    {
        // Height and width do not matter for a bulk bin: the only code is the prefix plus
        // BulkBinCode, and the grid holds one layer, one row and one cell with that same code.
        var bulk = new BinTemplate { Name = "Bulk", Height = 3, Width = 3, IsBulkBin = true, Prefix = "Z", BulkBinCode = "BULK" };

        Assert.Equal("ZBULK", Codes(bulk));
        Assert.Equal("BULK", Codes(bulk, ""));
        Assert.Equal("ZBULK", Assert.Single(Assert.Single(Assert.Single(bulk.GenerateBinGrid()).Rows).Cells));
    }

    [Fact]
    public void Sequential_mode_numbers_all_sections_as_one_padded_stream_and_the_grid_agrees()
    {
        var rack = new BinTemplate
        {
            Name = "Seq", Height = 2, Width = 3, RepeatCount = 2, RepeatDirection = "Vertical",
            UseSequentialNumbering = true, SequentialStart = "1", SequentialZeroPad = true
        };

        var codes = rack.GenerateBinCodes();
        var grid = Assert.Single(rack.GenerateBinGrid());

        // Two sections of 2 × 3 bins number 1 to 12 as one stream, padded to two digits because 12
        // has two, so A holds 01–06 and B holds 07–12.
        Assert.Equal(12, codes.Count);
        Assert.Equal(("A-01", "A-06", "B-07", "B-12"), (codes[0], codes[5], codes[6], codes[11]));
        // Vertical repetition stacks the sections in one layer, so reading rows top to bottom
        // reproduces the flat list and the break falls after section A's two rows.
        Assert.Equal(codes, grid.Rows.SelectMany(row => row.Cells));
        Assert.Equal([2], grid.SectionBreaks);
    }

    [Fact]
    public void The_grid_puts_horizontal_sections_side_by_side_bottom_up_and_one_layer_per_depth()
    {
        // With TopDown false the highest height value fills the first row, horizontal sections sit
        // side by side so each row spans both, and break 2 marks the column where B begins; each
        // depth gets its own layer, with codes read as section, height, width, depth.
        var rack = new BinTemplate { Name = "Grid", Height = 2, Width = 2, Depth = 2, RepeatCount = 2, TopDown = false };

        var layers = rack.GenerateBinGrid();

        Assert.Equal(["Depth 1", "Depth 2"], layers.Select(l => l.DepthLabel));
        var bottom = layers[0].Rows[0];
        Assert.Equal("A-2", bottom.RowLabel);
        Assert.Equal(["A-2-1-1", "A-2-2-1", "B-2-1-1", "B-2-2-1"], bottom.Cells);
        Assert.Equal([2], layers[0].SectionBreaks);
        Assert.Equal(["A", "B"], layers[0].SectionLabels);
        // Sorting both sides makes the check independent of layout: the grid holds exactly the
        // listed codes.
        Assert.Equal(rack.GenerateBinCodes().Order(), layers.SelectMany(l => l.Rows).SelectMany(r => r.Cells).Order());
    }

    /// <summary>
    /// Unlike the template's axis builder, a standalone dimension pads only to the width of its
    /// start text, so 1 through 10 keeps single digits while a start of 01 keeps two.
    /// </summary>
    [Theory]
    [InlineData("Numeric", "01", 3, true, "01,02,03")]
    [InlineData("Numeric", "1", 10, true, "1,2,3,4,5,6,7,8,9,10")]
    [InlineData("Alpha", "x", 3, true, "X,Y,Z")]
    public void A_standalone_dimension_pads_only_to_its_start_width(string seq, string start, int count, bool pad, string expected)
    {
        var dimension = new BinDimension { SequenceType = seq, StartValue = start, Count = count, ZeroPad = pad };

        Assert.Equal(expected, string.Join(",", dimension.GenerateValues()));
    }
}
