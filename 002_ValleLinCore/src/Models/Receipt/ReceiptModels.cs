using System;
using System.Collections.Generic;

namespace ValleLin.Core.Models.Receipt
{
    // =========================================================================
    // Receipt Import Model (line items)
    // =========================================================================

    /// <summary>
    /// A line item extracted from a receipt OCR, with parsing + matching info.
    /// </summary>
    public class ReceiptImportLine
    {
        /// <summary>
        /// One row per OCR line of a receipt import; LineIndex orders the lines within that import.
        /// </summary>
        public int ReceiptImportLineId { get; set; }
        public int ReceiptImportId { get; set; }
        public int LineIndex { get; set; }
        public string RawText { get; set; }
        public string NormalizedText { get; set; }

        // Parsed fields
        public string ParsedName { get; set; }
        /// <summary>
        /// Each parsed value is null when the text gave no readable number, which keeps it apart
        /// from a real zero.
        /// </summary>
        public decimal? ParsedQty { get; set; }
        public string ParsedUom { get; set; }
        public decimal? ParsedUnitPrice { get; set; }
        public decimal? ParsedExtendedPrice { get; set; }

        // Line classification
        public string LineType { get; set; } = "Unknown";
        /// <summary>
        /// New lines start out needing review until parsing or a user clears them.
        /// </summary>
        public bool RequiresReview { get; set; } = true;

        // Match info
        public int? MatchedItemId { get; set; }
        /// <summary>
        /// Set together with MatchedItemId when a candidate item was found.
        /// </summary>
        public decimal? MatchConfidence { get; set; }

        // User actions
        public bool UserConfirmed { get; set; }
        public bool UserIgnored { get; set; }
        /// <summary>
        /// When set, this item is meant to win over MatchedItemId; UserIgnored drops the line from
        /// the import.
        /// </summary>
        public int? UserOverrideItemId { get; set; }
        public string UserOverrideNotes { get; set; }

        // Warning flags
        public string WarningFlags { get; set; }

        // Populated by repository (not persisted)
        public string MatchedItemCode { get; set; }
        /// <summary>
        /// MatchedItemCode and MatchedItemName are filled on read for display and are not saved
        /// back.
        /// </summary>
        public string MatchedItemName { get; set; }
    }

    // =========================================================================
    // OCR Pipeline Models
    // =========================================================================

    /// <summary>Individual word from OCR output with bounding box.</summary>
    public class ReceiptOcrWord
    {
        public string Text { get; set; } = "";
        public float Confidence { get; set; }
        public float X { get; set; }
        public float Y { get; set; }
        public float Width { get; set; }
        public float Height { get; set; }

        /// <summary>
        /// Right and Bottom are the far edges of the box, so with X 10 and Width 30, Right is 40.
        /// </summary>
        public float Right => X + Width;
        public float Bottom => Y + Height;
        public float CenterX => X + Width / 2;
        /// <summary>
        /// Centers use half the size, so Y 100 with Height 20 gives CenterY 110; rows are grouped
        /// by this value.
        /// </summary>
        public float CenterY => Y + Height / 2;
    }

    /// <summary>A visual line after word clustering (words at same Y-level).</summary>
    public class ReceiptOcrLine
    {
        public string Text { get; set; } = "";
        public float Confidence { get; set; }
        public float X { get; set; }
        public float Y { get; set; }
        public float Width { get; set; }
        public float Height { get; set; }
        /// <summary>
        /// Words holds the pieces that make up Text, in the same coordinate space as the line box.
        /// </summary>
        public List<ReceiptOcrWord> Words { get; set; } = new();
    }

    /// <summary>Complete OCR result from a receipt image.</summary>
    public class ReceiptOcrResult
    {
        /// <summary>Full recognized text in reading order.</summary>
        public string FullText { get; set; } = "";

        /// <summary>Overall confidence.</summary>
        public float MeanConfidence { get; set; }

        /// <summary>Lines grouped by Y-proximity (visual rows).</summary>
        public List<ReceiptOcrLine> Lines { get; set; } = new();

        /// <summary>Word-level details with bounding boxes and confidence.</summary>
        public List<ReceiptOcrWord> Words { get; set; } = new();

        /// <summary>Detected merchant name.</summary>
        public string? DetectedMerchant { get; set; }

        /// <summary>Detected receipt date/time.</summary>
        public DateTime? DetectedDate { get; set; }

        /// <summary>
        /// Totals stay null when they were not found, so a missing total is not read as zero.
        /// </summary>
        public decimal? DetectedSubtotal { get; set; }
        public decimal? DetectedTax { get; set; }
        public decimal? DetectedTotal { get; set; }

        /// <summary>Raw OCR provider JSON.</summary>
        public string RawProviderJson { get; set; }

        /// <summary>Which recognizer produced the result?</summary>
        public string ProviderName { get; set; }

        /// <summary>Processing time (for diagnostics).</summary>
        public long ProcessingMs { get; set; }

        /// <summary>Image dimensions (for coordinate normalization).</summary>
        public int ImageWidth { get; set; }
        /// <summary>
        /// Coordinates are in pixels of this image size, and these values let them be scaled.
        /// </summary>
        public int ImageHeight { get; set; }
    }
}
