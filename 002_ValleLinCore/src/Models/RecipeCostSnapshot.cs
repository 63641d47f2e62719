/*
 * Records a recipe's batch cost and unit cost at one moment, along with the yield and line count
 * used and who created it.
 */
using System;

namespace ValleLin.Core.Models;

public class RecipeCostSnapshot
{
    public int SnapshotId { get; set; }
    public int RecipeId { get; set; }
    public decimal BatchCost { get; set; }
    public decimal UnitCost { get; set; }
    public decimal YieldQty { get; set; }
    public int LineCount { get; set; }
    public DateTime SnapshotUtc { get; set; }
    public string? CreatedBy { get; set; }
}
