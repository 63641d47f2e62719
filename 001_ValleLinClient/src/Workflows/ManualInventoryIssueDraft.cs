/*
 * Helps draft a manual inventory issue line. One method lets lot allocations override the entered
 * quantity, and the other validates a line and packs it into a command. Allocations may cover less
 * than the line quantity only when an automatic source location is given for the rest; they may
 * never exceed it.
 */
using ValleLin.Core.Enums;
using ValleLin.Core.Models;

namespace ValleLin.Client.Workflows;

public static class ManualInventoryIssueDraft
{
    public static decimal ApplyAllocationTotal(decimal currentQuantity, IEnumerable<decimal> allocationQuantities)
    {
        var allocationTotal = allocationQuantities.Sum();
        // Example: allocations 2 and 3 give 5 whatever the current quantity, while no allocations
        // or a zero sum keep the current quantity.
        return allocationTotal > 0m ? allocationTotal : currentQuantity;
    }

    public static ManualInventoryIssueLineCommand BuildLine(
        int lineNumber,
        int itemId,
        decimal quantity,
        string uomCode,
        TransactionReason reason,
        string? reasonDetail,
        int? automaticLocationId,
        IEnumerable<ManualIssueLotAllocationCommand> allocations)
    {
        // Materialized once so both sums below and the stored Allocations use the same sequence.
        var allocationList = allocations.ToList();
        if (lineNumber <= 0 || itemId <= 0 || quantity <= 0m || string.IsNullOrWhiteSpace(uomCode))
            throw new InvalidOperationException("The manual issue line is incomplete.");
        if (allocationList.Sum(x => x.Quantity) > quantity)
            throw new InvalidOperationException("Lot allocations exceed the manual issue quantity.");
        if (allocationList.Sum(x => x.Quantity) < quantity && automaticLocationId is null)
            throw new InvalidOperationException("An automatic source location is required for the unallocated quantity.");

        return new ManualInventoryIssueLineCommand
        {
            LineNumber = lineNumber,
            ItemId = itemId,
            Quantity = quantity,
            UomCode = uomCode,
            Reason = reason,
            ReasonDetail = reasonDetail,
            AutomaticLocationId = automaticLocationId,
            Allocations = allocationList
        };
    }
}
