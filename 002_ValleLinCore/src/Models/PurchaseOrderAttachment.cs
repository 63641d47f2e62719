/*
 * Describes one file attached to a purchase order by its document record id, with kind, source,
 * file name, type, size and upload details. The kind defaults to vendor_document.
 */
namespace ValleLin.Core.Models;

public sealed class PurchaseOrderAttachment
{
    public int DocumentRecordId { get; set; }
    public int PurchaseOrderId { get; set; }

    public string DocumentKind { get; set; } = "vendor_document";
    public string SourceType { get; set; } = string.Empty;

    public string FileName { get; set; } = string.Empty;
    public string MimeType { get; set; } = string.Empty;
    public long FileSizeBytes { get; set; }

    public DateTime CreatedUtc { get; set; }
    public int? UploadedByUserId { get; set; }
    public string? Notes { get; set; }
}
