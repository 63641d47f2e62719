using System.ComponentModel.DataAnnotations;

namespace ValleLin.Core.Models;

/// <summary>
/// BlockId takes the first 8 hex characters of a new Guid, so each block built in code gets a fresh
/// id. Deserializing replaces it with the stored one, and nothing here checks uniqueness. Geometry
/// is in millimetres.
/// </summary>
public sealed class LabelBlock
{
    /// <summary>Stable identifier for a layout block regardless of array index.</summary>
    public string BlockId { get; set; } = Guid.NewGuid().ToString("N")[..8];

    /// <summary>Human-readable block name for the selection panel.</summary>
    public string Name { get; set; } = string.Empty;

    /// <summary>Text, FixedText, Shape, Barcode, Rule, Logo, NutritionFacts, or IngredientList.</summary>
    public string BlockType { get; set; } = "Text";

    /// <summary>Supports placeholders like {ItemCode}, {ItemName}, {Price}, {BestBy}, {LotId}.</summary>
    public string ContentTemplate { get; set; } = string.Empty;

    /// <summary>Fields bound to this block for scope resolution.</summary>
    public List<string> BoundFields { get; set; } = [];

    /// <summary>Position and size in millimetres.</summary>
    public decimal X { get; set; }
    public decimal Y { get; set; }
    public decimal Width { get; set; }
    public decimal Height { get; set; }

    /// <summary>
    /// Matches LabelLayout.DefaultFontSize of 10, so blocks left at their default render at the
    /// layout default.
    /// </summary>
    public decimal FontSize { get; set; } = 10;           // point size

    /// <summary>Block-level text alignment and wrapping controls.</summary>
    public string Alignment { get; set; } = "Left";        // Left, Center, Right

    public string VerticalAlignment { get; set; } = "Top"; // Top, Middle, Bottom
    /// <summary>
    /// A blank value falls back to the layout's DefaultFontFamily.
    /// </summary>
    public string FontFamily { get; set; } = string.Empty;                    // empty = use scope default
    public string Color { get; set; } = "#000000";  // hex
    public string BackgroundColor { get; set; } = string.Empty;               // empty = transparent
    public bool Bold { get; set; }
    public bool Italic { get; set; }
    public string Border { get; set; } = "None";           // None, Thin, Medium, Thick

    public decimal Padding { get; set; } = 0.5m;          // mm inside border
    public string Overflow { get; set; } = "Shrink";       // Shrink, AutoWrap, Ellipsis
    public decimal LineHeight { get; set; } = 1.2m;       // multiplier
    public int MaxLines { get; set; }           // 0 = unlimited

    /// <summary>Barcode settings.</summary>
    public string BarcodePayload { get; set; } = string.Empty;
    public string BarcodeFormat { get; set; } = "QR";       // e.g. QR, Code128
    public string QrErrorCorrection { get; set; } = "M";    // L, M, Q, H

    /// <summary>Semantic content control: safe reimport can update text without changing geometry or design.</summary>
    public bool AllowContentReimport { get; set; } = true;

    /// <summary>Style controls.</summary>
    public decimal BorderWidth { get; set; }
    public decimal CornerRadius { get; set; }

    /// <summary>Alignment helper group membership.</summary>
    public string GroupId { get; set; } = string.Empty;

    /// <summary>Lock controls.</summary>
    public bool PositionLocked { get; set; }
    public bool StyleLocked { get; set; }

    /// <summary>Z-ordering and layers.</summary>
    public int ZIndex { get; set; }
    /// <summary>
    /// New blocks are visible. A hidden block stays in Blocks and keeps its ZIndex.
    /// </summary>
    public bool Visible { get; set; } = true;

    /// <summary>Rotation in degrees (0–360).</summary>
    public decimal Rotation { get; set; }

    /// <summary>Image settings.</summary>
    public string ImageSource { get; set; } = string.Empty;   // path or URL

    /// <summary>Nutrition facts preset.</summary>
    public string NutritionStyle { get; set; } = "Basic";     // Basic, Full, Tabular
}

/// <summary>
/// Revision starts at 1 and CreatedUtc is the construction time in UTC. Deserializing overwrites
/// both with stored values when they are present.
/// </summary>
public sealed class LabelRevision
{
    public int Revision { get; set; } = 1;
    public string Notes { get; set; } = string.Empty;
    public string ChangedBy { get; set; } = string.Empty;
    public DateTime CreatedUtc { get; set; } = DateTime.UtcNow;

    /// <summary>Block IDs that were changed since previous revision.</summary>
    public List<string> ModifiedBlockIds { get; set; } = [];
    public List<string> AddedBlockIds { get; set; } = [];
    public List<string> RemovedBlockIds { get; set; } = [];
}

/// <summary>Top-level label layout — the serialised JSON shape.</summary>
public sealed class LabelLayout
{
    /// <summary>
    /// Starts at 1, the same value a new LabelRevision takes.
    /// </summary>
    public int CurrentRevision { get; set; } = 1;
    public string DefaultFontFamily { get; set; } = "Arial, sans-serif";
    public decimal DefaultFontSize { get; set; } = 10m;
    /// <summary>
    /// Converts millimetre geometry to printer dots. At 203 dpi one millimetre is 203 / 25.4, about
    /// 8 dots, so a block at X 10 mm starts near dot 80.
    /// </summary>
    public int Dpi { get; set; } = 203;
    public List<LabelBlock> Blocks { get; set; } = [];
    public List<LabelRevision> Revisions { get; set; } = [];

    /// <summary>Alignment/grid settings.</summary>
    public decimal GridSnapMm { get; set; } = 0.5m;   // snap to grid in mm; 0 = no snap
    public decimal MarginMm { get; set; } = 2m;   // safe print margin inside label
}

public sealed class LabelTemplate
{
    public int LabelTemplateId { get; set; }
}

public sealed class LabelTemplateRevision { }

public sealed class LabelBatch
{
    public int LabelBatchId { get; set; }
    public string BatchCode { get; set; } = string.Empty;
}

public sealed class LabelBatchValidationResult { }

public sealed class PrintJob
{
    public int PrintJobId { get; set; }
}
