namespace ValleLin.Core.Models;

/// <summary>
/// A reservation of inventory against a production order so the
/// Inventory MRP planner stops double-promising the same lot to two consumers.
/// </summary>
public class InventoryCommitment
{
    public int       CommitmentId          { get; set; }
    public int       ProductionOrderId     { get; set; }
    /// <summary>Nullable — set when commitment came from a specific order line.</summary>
    public int?      ProductionOrderLineId { get; set; }
    public int       ItemId                { get; set; }
    public string?   ItemCode              { get; set; }
    public string?   ItemName              { get; set; }
    /// <summary>
    /// Expressed in UomCode.
    /// </summary>
    public decimal   QtyCommitted          { get; set; }
    public string?   UomCode               { get; set; }
    public DateTime? NeedDate              { get; set; }
    /// <summary>
    /// Stamped at construction, not at save.
    /// </summary>
    public DateTime  CreatedUtc            { get; set; } = DateTime.UtcNow;
}
