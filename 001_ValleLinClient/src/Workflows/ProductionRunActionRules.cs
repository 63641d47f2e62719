/*
 * Gates production run actions on a Released order status plus the run's execution status, both
 * compared trimmed and case-insensitively. An Idle run can start, and a Started run can post
 * inventory or hold. An On Hold run can resume, and Started or On Hold runs can close.
 */
namespace ValleLin.Client.Workflows;

/// <summary>
/// Production release is an explicit event, not a side effect of the editable
/// Planned status. Keep every run-action predicate tied to that boundary.
/// </summary>
public static class ProductionRunActionRules
{
    public static bool CanStart(string? orderStatus, string? executionStatus) =>
        IsReleased(orderStatus) && IsExecution(executionStatus, "Idle");

    public static bool CanPostInventory(string? orderStatus, string? executionStatus) =>
        IsReleased(orderStatus) && IsExecution(executionStatus, "Started");

    public static bool CanHold(string? orderStatus, string? executionStatus) =>
        CanPostInventory(orderStatus, executionStatus);

    public static bool CanResume(string? orderStatus, string? executionStatus) =>
        IsReleased(orderStatus) && IsExecution(executionStatus, "On Hold");

    public static bool CanClose(string? orderStatus, string? executionStatus) =>
        IsReleased(orderStatus) &&
        (IsExecution(executionStatus, "Started") || IsExecution(executionStatus, "On Hold"));

    /// <summary>
    /// Material context exists exactly when closing is allowed, so any change to CanClose changes
    /// it too.
    /// </summary>
    public static bool HasMaterialContext(string? orderStatus, string? executionStatus) =>
        CanClose(orderStatus, executionStatus);

    /// <summary>
    /// A null status trims to null and never matches, so a missing status denies every action.
    /// </summary>
    private static bool IsReleased(string? orderStatus) =>
        string.Equals(orderStatus?.Trim(), "Released", StringComparison.OrdinalIgnoreCase);

    private static bool IsExecution(string? executionStatus, string expected) =>
        string.Equals(executionStatus?.Trim(), expected, StringComparison.OrdinalIgnoreCase);
}
