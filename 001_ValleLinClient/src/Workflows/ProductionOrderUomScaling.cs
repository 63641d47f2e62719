/*
 * Picks a larger display unit for production order quantities and rescales line quantities into
 * it. The unit must come from the source unit's ordered family, be registered, and not exceed the
 * largest package offered by the acceptable items. The caller's getFactor callback supplies every
 * conversion, trying the item-specific factor first and then the generic one.
 */
using ValleLin.Core.Models;

namespace ValleLin.Client.Workflows;

public static class ProductionOrderUomScaling
{
    /// <summary>
    /// Each family runs from smallest to largest unit, with lowercase codes to match Normalize; a
    /// source unit outside these families is never scaled.
    /// </summary>
    private static readonly string[][] OrderedFamilies =
    [
        ["tsp", "tbsp", "fl_oz", "cup", "pt", "qt", "gal"],
        ["ml", "l"],
        ["oz", "lb"],
        ["mg", "g", "kg"]
    ];

    public static ProductionOrderUomSelection SelectAutomaticUom(
        string? sourceUom,
        decimal totalQuantity,
        IReadOnlyCollection<Item> acceptableItems,
        IReadOnlyCollection<string> registeredUoms,
        Func<string, string, int?, decimal?> getFactor)
    {
        sourceUom = Normalize(sourceUom);
        // Every rejection returns this value, which keeps the source UoM and has no capacity item.
        var noChange = new ProductionOrderUomSelection(sourceUom, null);
        if (string.IsNullOrWhiteSpace(sourceUom) || totalQuantity <= 0m)
            return noChange;

        var family = OrderedFamilies.FirstOrDefault(codes =>
            codes.Contains(sourceUom, StringComparer.OrdinalIgnoreCase));
        if (family is null)
            return noChange;

        // Registered codes are normalized so they compare with the lowercase family codes.
        var registered = registeredUoms.Select(Normalize).ToHashSet(StringComparer.OrdinalIgnoreCase);
        var capacityItems = acceptableItems.Where(item => item is not null && item.ItemId > 0).ToList();
        if (capacityItems.Count == 0)
            return noChange;

        var packageCapacityInSource = 0m;
        int? capacityItemId = null;
        // Each item offers two package sizes, one default unit and DefaultUnitSize of its
        // unit-size UoM. The local function keeps the largest, in source units, together with the
        // item that gave it.
        foreach (var item in capacityItems)
        {
            AddExactPackageCapacity(item.DefaultUomCode, 1m, item);
            AddExactPackageCapacity(item.DefaultUnitSizeUom, item.DefaultUnitSize ?? 0m, item);
        }

        if (packageCapacityInSource <= 0m)
            return noChange;

        var targetUom = sourceUom;
        // Seeds the bar each candidate must beat, so units smaller than the source never qualify;
        // a missing identity factor counts as 1.
        var targetFactor = getFactor(sourceUom, sourceUom, null) ?? 1m;
        // Example: with factors of 3 tsp per tbsp, 48 per cup and 96 per pt and a capacity of 48
        // tsp, a tsp source ends on cup, and pt is skipped. The tolerance absorbs rounding at the
        // capacity limit.
        foreach (var candidate in family)
        {
            if (!registered.Contains(candidate))
                continue;

            var candidateFactor = getFactor(candidate, sourceUom, capacityItemId)
                                  ?? getFactor(candidate, sourceUom, null);
            if (candidateFactor is null || candidateFactor <= 0m ||
                candidateFactor > packageCapacityInSource + 0.000001m ||
                candidateFactor <= targetFactor)
            {
                continue;
            }

            targetUom = candidate;
            targetFactor = candidateFactor.Value;
        }

        if (string.Equals(targetUom, sourceUom, StringComparison.OrdinalIgnoreCase))
            return noChange;

        // The only displayable value is an exact rational conversion. If it is
        // unavailable or below quantity scale one, retain the source quantity
        // and UoM without mutating order data.
        var selectedFactor = getFactor(sourceUom, targetUom, capacityItemId)
                             ?? getFactor(sourceUom, targetUom, null);
        // Example: at 1/48 cup per tsp, 96 tsp becomes 2 cups, but 24 tsp would be 0.5 and stays
        // in tsp.
        if (selectedFactor is null || selectedFactor <= 0m || totalQuantity * selectedFactor.Value < 1m)
            return noChange;

        return new ProductionOrderUomSelection(targetUom, capacityItemId);

        void AddExactPackageCapacity(string? unit, decimal multiplier, Item item)
        {
            unit = Normalize(unit);
            if (string.IsNullOrWhiteSpace(unit) || multiplier <= 0m)
                return;

            var factor = getFactor(unit, sourceUom, item.ItemId);
            if (factor is null || factor <= 0m)
                return;

            // Keep the largest exact subdivision present in the product set.
            var capacity = multiplier * factor.Value;
            // On a tie the earlier item is kept, because only a strictly larger capacity replaces
            // it.
            if (capacity <= packageCapacityInSource)
                return;

            packageCapacityInSource = capacity;
            capacityItemId = item.ItemId;
        }
    }

    public static void ConvertLine(ProductionOrderLine line, string targetUom, decimal factor)
    {
        ArgumentNullException.ThrowIfNull(line);
        targetUom = Normalize(targetUom);
        if (string.IsNullOrWhiteSpace(targetUom))
            throw new ArgumentException("A target UoM is required.", nameof(targetUom));
        if (factor <= 0m)
            throw new ArgumentOutOfRangeException(nameof(factor), "The UoM conversion factor must be greater than zero.");

        // The same factor multiplies every quantity, and UomCode changes only after all
        // conversions; a null WeighBatchQty stays null.
        line.BaseQty = Convert(line.BaseQty, factor);
        line.PlannedQty = Convert(line.PlannedQty, factor);
        line.IssuedQty = Convert(line.IssuedQty, factor);
        line.AdditionalQty = Convert(line.AdditionalQty, factor);
        if (line.WeighBatchQty.HasValue)
            line.WeighBatchQty = Convert(line.WeighBatchQty.Value, factor);
        line.UomCode = targetUom;
    }

    /// <summary>
    /// One parent component has one aggregate source quantity, so its
    /// single-order availability is the largest ready child-UOM capacity.
    /// </summary>
    public static decimal SelectSingleChildAvailability(
        IEnumerable<decimal>? childQuantities) =>
        childQuantities?.DefaultIfEmpty(0m).Max() ?? 0m;

    private static decimal Convert(decimal value, decimal factor) => value * factor;

    /// <summary>
    /// Null becomes empty, so the blank checks cover missing units.
    /// </summary>
    private static string Normalize(string? value) => (value ?? string.Empty).Trim().ToLowerInvariant();
}
