/*
 * Suggests how much more material to issue for a production order. It takes the consumption target
 * for the reported output from ProductionOutputCapacity, subtracts what is already issued, and
 * floors the result at zero.
 */
using ValleLin.Core.Services;

namespace ValleLin.Client.Workflows;

public static class ProductionMaterialIssueDraft
{
    public static decimal CalculateSuggestedQuantity(
        decimal plannedOutputQuantity,
        decimal completedOutputQuantity,
        decimal rejectedOutputQuantity,
        decimal plannedMaterialQuantity,
        decimal additionalMaterialQuantity,
        decimal alreadyIssuedQuantity,
        decimal? tolerancePct)
    {
        // Completed and rejected output both count as reported.
        var reportedOutput = Math.Max(0m, completedOutputQuantity + rejectedOutputQuantity);
        var consumptionTarget = ProductionOutputCapacity.ReportedConsumptionTarget(
            plannedOutputQuantity, reportedOutput, plannedMaterialQuantity + additionalMaterialQuantity,
            tolerancePct);
        return Math.Max(0m, consumptionTarget - alreadyIssuedQuantity);
    }
}
