/*
 * Header of a posted goods movement that carries its source, linked orders, vendor, totals and its
 * transactions.
 */
namespace ValleLin.Core.Models;

public sealed class InventoryMovementDocument
{
    public long MovementDocumentId { get; set; }

    public string DocumentType { get; set; } = ""; // e.g. "GoodsReceipt"
    public DateTime PostedUtc { get; set; }
    public int? PostedByUserId { get; set; }
    public string PostedByUsername { get; set; } = "";

    public string SourceType { get; set; } = ""; // e.g. "PurchaseOrder"
    public string SourceId { get; set; } = "";   // e.g. "28"

    public int? PurchaseOrderId { get; set; }
    public int? PurchaseOrderNumber { get; set; }
    public int? ProductionOrderId { get; set; }
    public int? ProductionOrderDocNum { get; set; }

    public int? VendorId { get; set; }
    public string? VendorName { get; set; } = "";

    public string? Notes { get; set; } = "";
    public string Status { get; set; } = "Posted";

    /// <summary>
    /// These counts and the total are stored values and are not computed from Transactions.
    /// </summary>
    public int TransactionCount { get; set; }
    public int ItemCount { get; set; }
    public decimal TotalQuantity { get; set; }

    /// <summary>
    /// Any type other than GoodsReceipt, including an empty one, shows as a goods issue. The id is
    /// zero-padded to six digits, so receipt 28 reads GR-000028.
    /// </summary>
    public string DocumentNumber =>
        $"{(DocumentType == "GoodsReceipt" ? "GR" : "GI")}-{MovementDocumentId:000000}";

    public string DocumentTypeDisplay =>
        DocumentType == "GoodsReceipt" ? "Goods Receipt" : "Goods Issue";

    public List<InventoryTransaction> Transactions { get; set; } = new();
}
