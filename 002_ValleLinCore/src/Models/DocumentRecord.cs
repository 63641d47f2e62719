/*
 * Links one stored blob to its document kind and source, optionally to a purchase order, receipt
 * import, item or parent record, with uploader and notes.
 */
namespace ValleLin.Core.Models;

public class DocumentRecord
{
    public int DocumentRecordId { get; set; }
    public int DocumentBlobId { get; set; }
    public int? ParentDocumentRecordId { get; set; }

    public string DocumentKind { get; set; } = null!;
    public string SourceType { get; set; } = null!;
    public int? PurchaseOrderId { get; set; }
    public int? ReceiptImportId { get; set; }
    public int? ItemId { get; set; }

    public int? UploadedByUserId { get; set; }
    public string? Notes { get; set; }
    public DateTime CreatedUtc { get; set; } = DateTime.UtcNow;
}
