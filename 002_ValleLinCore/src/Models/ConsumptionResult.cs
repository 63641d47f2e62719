namespace ValleLin.Core.Models;

/// <summary>
/// Describes the result of a lot-level consumption operation.
/// </summary>
public class ConsumptionResult
{
    /// <summary>The item that was consumed.</summary>
    public int ItemId { get; set; }

    /// <summary>The location that was consumed from.</summary>
    public int LocationId { get; set; }

    /// <summary>UOM code for quantities in this result.</summary>
    public string? UomCode { get; set; }

    /// <summary>How much was asked to be consumed.</summary>
    public decimal QtyRequested { get; set; }

    /// <summary>How much was actually taken (may be less than QtyRequested if insufficient stock).</summary>
    public decimal QtyTaken { get; set; }

    /// <summary>Shortage = QtyRequested - QtyTaken. Zero when request was fully satisfied.</summary>
    public decimal Shortage => Math.Max(0m, QtyRequested - QtyTaken);

    /// <summary>True if the full quantity was taken.</summary>
    public bool IsFullySatisfied => Shortage <= 0m;

    /// <summary>Lot-level breakdown showing which lots were consumed and by how much.</summary>
    public List<LotConsumption> Lots { get; set; } = new();

    /// <summary>Error message — populated when the operation could not proceed.</summary>
    public string? ErrorMessage { get; set; }
}

public class LotConsumption { }
