namespace ValleLin.Core.Interfaces.Services
{
    /// <summary>
    /// Recalculates rollup costs for BOM-driven items.
    /// When an item's cost changes (e.g., vendor's Quote Plus % was updated), call
    /// RecalculateUpstreamFromItem to propagate the change to every recipe that consumes it.
    /// </summary>
    public interface IBomCostRollupService
    {
        /// <summary>
        /// Find every recipe (at any depth) that consumes the given base item, and recalc
        /// those BOM-driven finished goods' RollupCost, MarginPct, and UnitPrice.
        /// </summary>
        void RecalculateUpstreamFromItem(int baseItemId);

        /// <summary>
        /// Recalculate a single FG item's rollup from its current recipe. No-op if the item
        /// isn't BOM-driven. Returns the new rollup cost (or 0 if no recipe).
        /// </summary>
        decimal RecalculateFinishedGood(int finishedGoodItemId);
    }
}
