/*
 * Normalizes a production order before saving and decides when its planned quantity is editable.
 * New orders always start as Planned with an execution status aligned from Idle. Edited orders
 * keep their trimmed status, or Planned when it is blank.
 */
using ValleLin.Core.Models;

namespace ValleLin.Client.Workflows;

public static class ProductionOrderDraft
{
    public static void PrepareForSave(ProductionOrder order, bool isNew, string? username)
    {
        ArgumentNullException.ThrowIfNull(order);
        order.Status = isNew ? "Planned" : string.IsNullOrWhiteSpace(order.Status) ? "Planned" : order.Status.Trim();
        order.ExecutionStatus = ProductionExecutionStatuses.AlignWithLifecycle(
            order.Status, isNew ? "Idle" : order.ExecutionStatus);
        // Runs after alignment, so it sees the execution status returned by AlignWithLifecycle
        // rather than the loaded one.
        if (string.Equals(order.Status, "Released", StringComparison.OrdinalIgnoreCase)
            && string.Equals(order.ExecutionStatus, "Finished", StringComparison.OrdinalIgnoreCase))
            order.Status = "Finished";

        // New orders set only CreatedBy and edits set only ModifiedBy; a null username is stored
        // as given.
        if (isNew)
            order.CreatedBy = username;
        else
            order.ModifiedBy = username;
    }
}

public static class ProductionOrderEditing
{
    public static bool CanEditPlannedQuantity(string mode, string? persistedStatus, bool hasLoadedOrder)
    {
        if (string.Equals(mode, "New", StringComparison.OrdinalIgnoreCase))
            return true;
        // Any other mode string disables editing, and View also needs a loaded order whose
        // persisted status is not terminal.
        if (!string.Equals(mode, "View", StringComparison.OrdinalIgnoreCase) || !hasLoadedOrder)
            return false;

        return !IsTerminal(persistedStatus);
    }

    private static bool IsTerminal(string? status) =>
        string.Equals(status?.Trim(), "Closed", StringComparison.OrdinalIgnoreCase) ||
        string.Equals(status?.Trim(), "Finished", StringComparison.OrdinalIgnoreCase) ||
        string.Equals(status?.Trim(), "Cancelled", StringComparison.OrdinalIgnoreCase) ||
        string.Equals(status?.Trim(), "Canceled", StringComparison.OrdinalIgnoreCase);
}
