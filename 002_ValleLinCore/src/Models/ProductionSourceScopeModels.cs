using System;
using System.Collections.Generic;
using System.Linq;

namespace ValleLin.Core.Models;

/// <summary>
/// Resolves the locations/bins that may satisfy a planned production execution.
/// Resolution is deliberately separate from the write transaction so callers
/// can persist its result as an immutable run snapshot instead of silently
/// reinterpreting historical work when MDF configuration changes later.
/// </summary>
public sealed class ProductionSourceScopePreviewRequest
{
    /// <summary>
    /// Every identifier is nullable, so the request itself does not require any of them.
    /// </summary>
    public int? ProductionOrderId { get; set; }
    public int? ProductionLineId { get; set; }
    public int? PlanningSiteId { get; set; }
}

/// <summary>
/// Authoritative, read-only expansion of the plant's Production Zone
/// configuration. A missing <see cref="ProductionSourceScopeEntry.BinId"/> means the configured location
/// covers all current and future bins at that location; an explicit bin is a
/// closed constraint.
/// </summary>
public sealed class ProductionSourceScopePreview
{
    public int? ProductionOrderId { get; set; }
    public int? ProductionLineId { get; set; }
    public int? ProductionZoneLocationId { get; set; }
    public string ProductionZoneName { get; set; } = string.Empty;
    public int? SiteId { get; set; }
    /// <summary>
    /// The defaults describe a plant-wide pooled scope. ScopeMode and IsPlantWidePooled are
    /// separate fields, and this class does not keep them in step.
    /// </summary>
    public string ScopeMode { get; set; } = "PlantWidePooled";
    public bool IsPlantWidePooled { get; set; } = true;
    public bool IsSnapshot { get; set; }
    public Guid? SourceScopeToken { get; set; }
    public DateTime? SourceScopeCapturedUtc { get; set; }
    public List<ProductionSourceScopeEntry> Entries { get; set; } = new();
    public List<ProductionSourceScopeDiagnostic> Diagnostics { get; set; } = new();

    /// <summary>
    /// Only diagnostics whose severity is Error, in any letter case, make the preview invalid. An
    /// empty diagnostics list is valid.
    /// </summary>
    public bool IsValid => Diagnostics.All(diagnostic =>
        !string.Equals(diagnostic.Severity, "Error", StringComparison.OrdinalIgnoreCase));
}

public sealed class ProductionSourceScopeEntry
{
    public int LocationId { get; set; }
    public string LocationName { get; set; } = string.Empty;
    public int? BinId { get; set; }
    public string BinCode { get; set; } = string.Empty;
    public int? SiteId { get; set; }
    public int Priority { get; set; }
    public List<int> SourceAssignmentIds { get; set; } = new();
    /// <summary>
    /// A null BinId covers the whole location, including bins added later.
    /// </summary>
    public bool CoversWholeLocation => BinId is null;
}

public sealed class ProductionSourceScopeDiagnostic
{
    /// <summary>Info, Warning or Error (ProductionSourceScopeDiagnosticSeverities).</summary>
    public string Severity { get; set; } = string.Empty;
}
