using System;

namespace ValleLin.Core.Models.Receipt
{
    /// <summary>
    /// Represents vendor-specific layout configuration for receipt OCR and parsing.
    /// Allows defining zone boundaries, row-clustering tolerance, and filtering patterns.
    /// </summary>
    public class ReceiptVendorProfile
    {
        /// <summary>Row ID from database.</summary>
        public int ReceiptVendorProfileId { get; set; }

        /// <summary>Vendor this profile applies to.</summary>
        public int? VendorId { get; set; }

        /// <summary>Display name of the profile.</summary>
        public string ProfileName { get; set; }

        /// <summary>Is this profile currently in use?</summary>
        public bool IsActive { get; set; }

        /// <summary>Layout type of the receipt.</summary>
        public string LayoutType { get; set; }

        /// <summary>Name zone X start.</summary>
        public decimal? NameZoneStart { get; set; }

        /// <summary>Name zone X end.</summary>
        public decimal? NameZoneEnd { get; set; }

        /// <summary>Qty zone X start.</summary>
        public decimal? QtyZoneStart { get; set; }

        /// <summary>Qty zone X end.</summary>
        public decimal? QtyZoneEnd { get; set; }

        /// <summary>Price zone X start.</summary>
        public decimal? PriceZoneStart { get; set; }

        /// <summary>Price zone X end.</summary>
        public decimal? PriceZoneEnd { get; set; }

        /// <summary>Clustering tolerance in pixels for grouping OCR words into rows.</summary>
        public int LineGroupTolerancePx { get; set; }

        /// <summary>JSON array of patterns to filter out noise lines.</summary>
        public string IgnorePatternsJson { get; set; }

        /// <summary>Marker text that indicates end of header section.</summary>
        public string HeaderEndMarker { get; set; }

        /// <summary>Marker text that indicates start of footer section.</summary>
        public string FooterStartMarker { get; set; }

        /// <summary>Notes for this profile.</summary>
        public string Notes { get; set; }

        /// <summary>
        /// Both timestamps are UTC.
        /// </summary>
        public DateTime CreatedUtc { get; set; }
        /// <summary>
        /// VendorName below is filled on read for display only and is not saved.
        /// </summary>
        public DateTime UpdatedUtc { get; set; }

        // Populated by repository (not persisted)
        public string VendorName { get; set; }
    }
}
