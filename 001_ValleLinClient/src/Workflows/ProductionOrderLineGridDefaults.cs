/*
 * Lists the production order line grid columns hidden by default and matches column names against
 * them case-insensitively.
 */
namespace ValleLin.Client.Workflows;

public static class ProductionOrderLineGridDefaults
{
    public static IReadOnlyCollection<string> DefaultHiddenColumns { get; } =
    [
        "Add'l", "Source Loc", "Source Bin", "Route", "Base", "Wait"
    ];

    public static bool IsHiddenByDefault(string columnName) =>
        DefaultHiddenColumns.Contains(columnName, StringComparer.OrdinalIgnoreCase);
}
