/*
 * Spreads a target quantity greedily over lots in the order given, returning one assigned amount
 * per lot.
 */
namespace ValleLin.Client.Workflows;

public static class LotAssignmentDraft
{
    public static List<decimal> AllocateTargetAcrossOrderedLots(
        decimal targetQuantity,
        IEnumerable<decimal> availableTargetQuantities)
    {
        var remainingTarget = Math.Max(0m, targetQuantity);
        var assignments = new List<decimal>();

        foreach (var availableQuantity in availableTargetQuantities)
        {
            // Negative target or lot amounts count as zero. Example: target 10 over lots 4, 8, 3
            // gives 4, 6, 0.
            var available = Math.Max(0m, availableQuantity);
            var appliedQuantity = Math.Min(remainingTarget, available);

            assignments.Add(appliedQuantity);
            remainingTarget = Math.Max(0m, remainingTarget - appliedQuantity);
        }

        return assignments;
    }
}
