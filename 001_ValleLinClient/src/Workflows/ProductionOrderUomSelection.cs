/*
 * Holds a chosen unit-of-measure code and an optional conversion item id.
 */
namespace ValleLin.Client.Workflows;

public sealed record ProductionOrderUomSelection(
    string UomCode,
    int? ConversionItemId);
