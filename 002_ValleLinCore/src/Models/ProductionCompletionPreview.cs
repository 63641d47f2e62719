using System;

namespace ValleLin.Core.Models;

/// <summary>
/// Immutable point-in-time context for reporting or revising a finished-good
/// completion. The ViewModel may derive safe form ranges from this projection,
/// but these values are not an authorization token:
/// services re-read current sanctioned facts inside their write transaction.
/// This also makes completion work truthful when the order row was changed by
/// material issue/usage and therefore cannot optimistically advance production
/// lifecycle metadata.
/// </summary>
public sealed class ProductionCompletionPreview
{
    public DateTime GeneratedUtc { get; set; }
    public int ProductionOrderId { get; set; }
    public int DocNum { get; set; }
    /// <summary>
    /// This records the order row version the preview was built from.
    /// </summary>
    public int OrderVersion { get; set; }
    public string ExecutionStatus { get; set; } = string.Empty;
    public int OutputItemId { get; set; }
    public string OutputItemCode { get; set; } = string.Empty;
    public string OutputItemName { get; set; } = string.Empty;
    public string OutputUomCode { get; set; } = string.Empty;
    /// <summary>
    /// Unlike the readiness line, this has no default of two. An unset preview therefore reports
    /// zero decimal places.
    /// </summary>
    public int QuantityPrecision { get; set; }
    public int? DefaultShelfLifeDays { get; set; }
    public int OutputLocationId { get; set; }
    public string OutputLocationName { get; set; } = string.Empty;
    public int? OutputBinId { get; set; }
    public string OutputBinCode { get; set; } = string.Empty;
    public decimal PlannedQuantity { get; set; }
    public decimal CompletedQuantity { get; set; }
    public decimal RejectedQuantity { get; set; }
    /// <summary>
    /// This bounds the form only; the write path re-reads its own limit.
    /// </summary>
    public decimal MaximumReportableQuantity { get; set; }
    public bool HasRequiredMaterialLines { get; set; }
}
