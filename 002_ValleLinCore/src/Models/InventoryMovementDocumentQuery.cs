/*
 * Search criteria for listing movement documents by text, type, linked order and UTC date range,
 * capped by MaxResults.
 */
namespace ValleLin.Core.Models;

public sealed class InventoryMovementDocumentQuery
{
    public string? SearchText { get; set; }
    public string? DocumentType { get; set; }
    public int? PurchaseOrderId { get; set; }
    public int? ProductionOrderId { get; set; }
    public DateTime? FromUtc { get; set; }
    public DateTime? ToUtc { get; set; }
    public int MaxResults { get; set; } = 500;
}
