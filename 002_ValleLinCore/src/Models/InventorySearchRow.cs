namespace ValleLin.Core.Models;

public class InventorySearchRow
{
    public int LotId { get; set; }
    public int ItemId { get; set; }
    public string? ItemName { get; set; }
    public string? ItemCode { get; set; }
    public int LocationId { get; set; }
    public string? LocationName { get; set; }
    public int? BinId { get; set; }
    public string? BinCode { get; set; }
    public string? VendorName { get; set; }
    public decimal QtyOnHand { get; set; }
    public decimal UnitCost { get; set; }
    /// <summary>UOM code the QtyOnHand is denominated in.</summary>
    public string? UomCode { get; set; }
    public DateTime? ExpirationDateUtc { get; set; }
    public DateTime? DateAddedUtc { get; set; }
    public string? Notes { get; set; }
    public string? BatchNumber { get; set; }
    public Guid? LotGuid { get; set; }
    public Guid? ParentLotGuid { get; set; }
    public Guid? OriginLotGuid { get; set; }

    /// <summary>
    /// Both values are per QtyOnHand's UOM: 12.5 × 2.00 = 25.00.
    /// </summary>
    public decimal TotalValue => QtyOnHand * UnitCost;

    /// <summary>
    /// Defaults to 1 for new rows.
    /// </summary>
    public int Version { get; set; } = 1;
    /// <summary>Whether this lot should count toward availability calculations.</summary>
    public bool CountsAsAvailable { get; set; } = true;
    /// <summary>Whether this lot can be issued to production orders.</summary>
    public bool CanBeUsedInProduction { get; set; } = true;

    // Freeze tracking
    public bool IsFrozen { get; set; } = false;
    public DateTime? OriginalExpirationDateUtc { get; set; }
    public DateTime? FreezerEntryDateUtc { get; set; }
    public DateTime? LastThawDateUtc { get; set; }

    // Days until expiration (negative = already expired)
    public int? DaysLeft => ExpirationDateUtc.HasValue
        ? (int)(ExpirationDateUtc.Value.Date - DateTime.UtcNow.Date).TotalDays
        : null;

    // Location classification — populated by queries that surface inventory across
    // different location types. Null when the source query doesn't carry the concept.
    public string? LocationType { get; set; }

    // Quality status (QUAR / HOLD / CALIBRATE / etc.) — lets callers show why a lot
    // may not be shippable. Null when the query doesn't carry it.
    public int? QualityStatusId { get; set; }
    /// <summary>
    /// Like QualityStatusId, null when the source query doesn't carry it.
    /// </summary>
    public string? QualityStatusName { get; set; }

    // Site / sublocation that scopes this inventory.
    public string? SiteName { get; set; }
}

/// <summary>A lot found by the inventory search; the same row as InventorySearchRow.</summary>
public class LotSearchResult : InventorySearchRow { }
