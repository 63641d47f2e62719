/*
 * Immutable status record for one production line; its efficiency and unit counts are nullable, so
 * any of them may be absent.
 */
namespace ValleLin.Mobile.Models;

/// <summary>
/// The trailing location parameters are optional and default to false, null or empty strings when
/// callers omit them.
/// </summary>
public sealed record ProductionLineSnapshot(
    int Id,
    string Name,
    string Product,
    string WorkOrder,
    ProductionLineState State,
    int? EfficiencyPercent,
    int? ActualUnits,
    int? TargetUnits,
    string Shift,
    string Note,
    bool IsLocationBacked = false,
    int? ParentLocationId = null,
    string ParentLocationName = "",
    string ParentLocationPath = "",
    string LocationPath = "",
    string SiteName = "");
