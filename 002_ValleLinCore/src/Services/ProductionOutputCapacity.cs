/*
 * Works out how many units of a production order's output its material can support. Calculate
 * keeps only the required material lines and sizes each against the planned quantity twice: once
 * using issued material alone and once using issued plus available stock. The line with the lowest
 * value limits the order, and the result class derives remaining quantities and shortage flags
 * from those maxima. The static helpers apply a line's tolerance percentage:
 * EffectiveRequiredQuantity lowers the requirement, MaximumExpectedConsumption raises it, and
 * ReportedConsumptionTarget scales the lowered requirement to the output reported so far.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValleLin.Core.Models;

namespace ValleLin.Core.Services;

public static class ProductionOutputCapacity
{
    /// <summary>
    /// availableQuantity is called once per qualifying line, and a negative return counts as zero.
    /// Per-line figures go into new ProductionOutputLineCapacity objects, not back onto the order's
    /// lines.
    /// </summary>
    public static ProductionOutputCapacityResult Calculate(
        ProductionOrder order,
        Func<ProductionOrderLine, decimal> availableQuantity)
    {
        // A line counts only if it is material, not optional, and its planned plus additional
        // quantity is above zero; a null Lines list behaves as empty.
        var requiredLines = (order.Lines ?? new List<ProductionOrderLine>())
            .Where(line => line.IsMaterial && !line.IsOptional && line.PlannedQty + line.AdditionalQty > 0m)
            .Select(line => new ProductionOutputLineCapacity
            {
                LineNum = line.LineNum,
                ItemCode = line.ItemCode ?? string.Empty,
                UomCode = line.UomCode ?? string.Empty,
                IssueType = ProductionIssueTypes.Normalize(line.IssueType),
                RequiredQuantity = EffectiveRequiredQuantity(line.PlannedQty + line.AdditionalQty, line.QtyTolerancePct),
                IssuedQuantity = Math.Max(0m, line.IssuedQty),
                AvailableQuantity = Math.Max(0m, availableQuantity(line))
            })
            .ToList();

        // With no required material nothing limits output, so every maximum is decimal.MaxValue,
        // and IsStockShort, NeedsMoreIssuedMaterial and IsManualIssueLimited all come out false.
        if (requiredLines.Count == 0)
        {
            return new ProductionOutputCapacityResult
            {
                PlannedQuantity = Math.Max(0m, order.PlannedQty),
                AlreadyReportedQuantity = Math.Max(0m, order.CompletedQty + order.RejectedQty),
                MaxFullUnitsFromStock = decimal.MaxValue,
                MaxFullUnitsFromIssuedMaterial = decimal.MaxValue,
                MaxFullUnitsReportable = decimal.MaxValue,
                HasRequiredMaterialLines = false
            };
        }

        // Once material lines exist, a zero or negative plan is an error here rather than a
        // capacity of zero.
        if (order.PlannedQty <= 0m)
            throw new InvalidOperationException("Production output capacity requires a positive planned quantity when material lines exist.");

        foreach (var line in requiredLines)
        {
            // Example: plan 10, effective requirement 20, issued 5 and available 3 give 10 × 5 /
            // 20 = 2.5 units from issued material and 10 × 8 / 20 = 4 from stock, because the
            // stock figure includes what is already issued.
            line.FullUnitsFromIssuedMaterial = CalculateLineFullUnits(order.PlannedQty, line.RequiredQuantity, line.IssuedQuantity, 0m);
            line.FullUnitsFromStock = CalculateLineFullUnits(order.PlannedQty, line.RequiredQuantity, line.IssuedQuantity, line.AvailableQuantity);
            // Reportable capacity is set equal to the stock figure for each line.
            line.FullUnitsReportable = line.FullUnitsFromStock;
        }

        // The limiting line has the smallest full-unit value, and ties go to the lowest LineNum.
        // First cannot fail here because the list is known to be non-empty.
        var stockLimitingLine = requiredLines
            .OrderBy(line => line.FullUnitsFromStock)
            .ThenBy(line => line.LineNum)
            .First();
        var issuedLimitingLine = requiredLines
            .OrderBy(line => line.FullUnitsFromIssuedMaterial)
            .ThenBy(line => line.LineNum)
            .First();
        var reportLimitingLine = stockLimitingLine;

        return new ProductionOutputCapacityResult
        {
            PlannedQuantity = order.PlannedQty,
            AlreadyReportedQuantity = Math.Max(0m, order.CompletedQty + order.RejectedQty),
            MaxFullUnitsFromStock = stockLimitingLine.FullUnitsFromStock,
            MaxFullUnitsFromIssuedMaterial = issuedLimitingLine.FullUnitsFromIssuedMaterial,
            MaxFullUnitsReportable = reportLimitingLine.FullUnitsReportable,
            StockLimitingLine = stockLimitingLine,
            IssuedLimitingLine = issuedLimitingLine,
            ReportLimitingLine = reportLimitingLine,
            HasRequiredMaterialLines = true,
            HasOnReportLines = requiredLines.Any(line => line.IssueType == "OnReport"),
            HasOnCloseLines = requiredLines.Any(line => line.IssueType == "OnClose"),
            Lines = requiredLines
        };
    }

    /// <summary>
    /// Returns plan × (issued + available) / requirement, counting negative supplies as zero. The
    /// result is fractional and not capped at the plan. A non-positive plan or requirement returns
    /// the plan clamped at zero, which also avoids dividing by zero.
    /// </summary>
    public static decimal CalculateLineFullUnits(
        decimal plannedOutput,
        decimal effectiveRequiredQuantity,
        decimal issuedQuantity,
        decimal availableQuantity)
    {
        if (plannedOutput <= 0m || effectiveRequiredQuantity <= 0m)
            return Math.Max(0m, plannedOutput);

        var suppliedQuantity = Math.Max(0m, issuedQuantity) + Math.Max(0m, availableQuantity);
        return plannedOutput * suppliedQuantity / effectiveRequiredQuantity;
    }

    /// <summary>
    /// The tolerance lowers the requirement: 100 at 5% gives 95. A null tolerance means none.
    /// Clamping to 0–99.999 keeps a positive requirement above zero, so CalculateLineFullUnits
    /// never divides by zero for it.
    /// </summary>
    public static decimal EffectiveRequiredQuantity(decimal requiredQuantity, decimal? tolerancePct)
    {
        var pct = Math.Clamp(tolerancePct ?? 0m, 0m, 99.999m) / 100m;
        return Math.Max(0m, requiredQuantity) * (1m - pct);
    }

    /// <summary>
    /// Works the other way: 100 at 5% gives 105. The tolerance has a floor of zero but no upper
    /// bound here.
    /// </summary>
    public static decimal MaximumExpectedConsumption(decimal requiredQuantity, decimal? tolerancePct)
    {
        var pct = Math.Max(0m, tolerancePct ?? 0m) / 100m;
        return Math.Max(0m, requiredQuantity) * (1m + pct);
    }

    /// <summary>
    /// Material expected for the output reported so far: plan 10, reported 4, and material 100 at
    /// 5% tolerance give 95 × 4 / 10 = 38. A zero or negative plan or reported output returns 0.
    /// </summary>
    public static decimal ReportedConsumptionTarget(
        decimal plannedOutputQuantity,
        decimal reportedOutputQuantity,
        decimal plannedMaterialQuantity,
        decimal? tolerancePct)
    {
        if (plannedOutputQuantity <= 0m || reportedOutputQuantity <= 0m)
            return 0m;

        var effectivePlannedMaterial = EffectiveRequiredQuantity(plannedMaterialQuantity, tolerancePct);
        var reportedOutput = Math.Max(0m, reportedOutputQuantity);
        return effectivePlannedMaterial * reportedOutput / plannedOutputQuantity;
    }
}

/// <summary>
/// Maxima are absolute counts of output units; the Remaining properties subtract what is already
/// completed or rejected and never go below zero.
/// </summary>
public sealed class ProductionOutputCapacityResult
{
    public decimal PlannedQuantity { get; set; }
    public decimal AlreadyReportedQuantity { get; set; }
    public decimal MaxFullUnitsFromStock { get; set; }
    public decimal MaxFullUnitsFromIssuedMaterial { get; set; }
    public decimal MaxFullUnitsReportable { get; set; }
    public ProductionOutputLineCapacity? StockLimitingLine { get; set; }
    public ProductionOutputLineCapacity? IssuedLimitingLine { get; set; }
    public ProductionOutputLineCapacity? ReportLimitingLine { get; set; }
    public bool HasRequiredMaterialLines { get; set; }
    public bool HasOnReportLines { get; set; }
    public bool HasOnCloseLines { get; set; }
    public List<ProductionOutputLineCapacity> Lines { get; set; } = new();

    public decimal RemainingPlannedQuantity => Math.Max(0m, PlannedQuantity - AlreadyReportedQuantity);
    public decimal RemainingStockSupportedQuantity => Math.Max(0m, MaxFullUnitsFromStock - AlreadyReportedQuantity);
    public decimal RemainingReportableQuantity => Math.Max(0m, MaxFullUnitsReportable - AlreadyReportedQuantity);
    /// <summary>
    /// IsStockShort compares stock support with the whole plan; NeedsMoreIssuedMaterial checks
    /// whether issued material alone falls below the lesser of the plan and the stock support.
    /// </summary>
    public bool IsStockShort => MaxFullUnitsFromStock < PlannedQuantity;
    public bool NeedsMoreIssuedMaterial => MaxFullUnitsFromIssuedMaterial < Math.Min(PlannedQuantity, MaxFullUnitsFromStock);
    /// <summary>
    /// True only when a limiting line exists, its issue type is exactly "Manual", and reportable
    /// units fall short of the plan.
    /// </summary>
    public bool IsManualIssueLimited => ReportLimitingLine?.IssueType == "Manual" && MaxFullUnitsReportable < PlannedQuantity;
}

public sealed class ProductionOutputLineCapacity
{
    public int LineNum { get; set; }
    public string ItemCode { get; set; } = string.Empty;
    public string UomCode { get; set; } = string.Empty;
    /// <summary>
    /// Defaults to "Manual", but Calculate overwrites it with the normalized issue type of the
    /// order line.
    /// </summary>
    public string IssueType { get; set; } = "Manual";
    public decimal RequiredQuantity { get; set; }
    public decimal IssuedQuantity { get; set; }
    public decimal AvailableQuantity { get; set; }
    public decimal FullUnitsFromStock { get; set; }
    public decimal FullUnitsFromIssuedMaterial { get; set; }
    public decimal FullUnitsReportable { get; set; }
}
