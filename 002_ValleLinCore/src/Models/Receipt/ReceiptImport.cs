/*
 * Holds one receipt's import record as plain settable properties: optional links to a vendor,
 * uploader, source documents and a purchase order, plus OCR and parse progress. Both status
 * strings start as "pending", and UploadedUtc and CreatedUtc default to the moment the object is
 * constructed. Raw, normalized and parsed results are kept as three separate JSON strings.
 */
using System;

namespace ValleLin.Core.Models.Receipt
{
    /// <summary>
    /// One STORM receipt OCR/import record.
    /// </summary>
    public class ReceiptImport
    {
        public int ReceiptImportId { get; set; }

        public int? VendorId      { get; set; }
        public string? VendorName { get; set; }

        public string? SourceClientType { get; set; }
        public int? UploadedByUserId    { get; set; }

        public int? OriginalDocumentRecordId    { get; set; }
        public int? OcrWorkingDocumentRecordId  { get; set; }

        public string? OriginalFilename { get; set; }

        public DateTime UploadedUtc { get; set; } = DateTime.UtcNow;

        public string OcrStatus   { get; set; } = "pending";
        public string ParseStatus { get; set; } = "pending";
        public string? OcrProvider { get; set; }

        public string? RawOcrJson        { get; set; }
        public string? NormalizedOcrJson { get; set; }
        public string? ParsedReceiptJson { get; set; }

        public string? Notes { get; set; }

        public int? LinkedPurchaseOrderId { get; set; }

        public DateTime CreatedUtc { get; set; } = DateTime.UtcNow;
    }
}
