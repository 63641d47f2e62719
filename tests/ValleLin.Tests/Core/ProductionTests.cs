/*
 * Covers production calculations: how an order's mandatory material lines limit output from stock
 * and from material already issued, how tolerance lowers required and consumed quantities, and the
 * rules that normalize issue types and run statuses, judge line shortages and pick the default
 * finished-goods zone. ProductionOutputCapacity.Calculate takes the order plus a delegate giving
 * available stock per line, so each test supplies its own stock figures.
 */
using ValleLin.Core.Models;
using ValleLin.Core.Services;

namespace ValleLin.Tests.Core;

public class ProductionOutputCapacityTests
{
    /// <summary>
    /// Builds a mandatory material line coded M plus its number, with a manual issue type unless
    /// one is given.
    /// </summary>
    private static ProductionOrderLine Material(int lineNum, decimal planned, decimal issued, string issueType = "Manual") =>
        new() { LineNum = lineNum, ItemCode = $"M{lineNum}", PlannedQty = planned, IssuedQty = issued, IssueType = issueType };

    [Fact]
    public void The_scarcest_mandatory_material_line_limits_output()
    {
        var order = new ProductionOrder
        {
            PlannedQty = 100m,
            CompletedQty = 8m,
            RejectedQty = 2m,
            Lines =
            {
                Material(1, 50m, 20m),
                Material(2, 10m, 10m, " onreport "),
                new ProductionOrderLine { LineNum = 3, PlannedQty = 1m, IsOptional = true },
                new ProductionOrderLine { LineNum = 4, PlannedQty = 5m, LineType = "Labor" },
            }
        };
        var available = new Dictionary<int, decimal> { [1] = 10m, [2] = 100m, [3] = 0m, [4] = 0m };

        var result = ProductionOutputCapacity.Calculate(order, line => available[line.LineNum]);

        Assert.Equal([1, 2], result.Lines.Select(l => l.LineNum));
        Assert.Equal(60m, result.MaxFullUnitsFromStock);          // 100 * (20 + 10) / 50
        Assert.Equal(40m, result.MaxFullUnitsFromIssuedMaterial); // 100 * 20 / 50
        Assert.Equal(1, result.StockLimitingLine!.LineNum);
        // Remaining planned is 100 − 8 completed − 2 rejected = 90, and the stock-supported
        // remainder is 60 − 10 = 50, below 90, hence the stock shortage.
        Assert.Equal((90m, 50m, 50m), (result.RemainingPlannedQuantity, result.RemainingStockSupportedQuantity, result.RemainingReportableQuantity));
        Assert.True(result.IsStockShort);
        Assert.True(result.NeedsMoreIssuedMaterial);
        Assert.True(result.IsManualIssueLimited);
        Assert.True(result.HasOnReportLines);
        Assert.False(result.HasOnCloseLines);
    }

    [Fact]
    public void Enough_issued_material_clears_every_shortage_flag_and_negative_stock_counts_as_zero()
    {
        var order = new ProductionOrder { PlannedQty = 10m, Lines = { Material(1, 5m, 6m, "OnClose") } };

        // Issued 6 against planned 5 supports 10 × 6 / 5 = 12 units even with no stock, because
        // negative availability is counted as 0.
        var result = ProductionOutputCapacity.Calculate(order, _ => -3m);

        Assert.Equal(12m, result.MaxFullUnitsFromStock);
        Assert.False(result.IsStockShort || result.NeedsMoreIssuedMaterial || result.IsManualIssueLimited);
        Assert.Equal(0m, result.Lines[0].AvailableQuantity);
        Assert.Equal("OnClose", result.Lines[0].IssueType);
    }

    [Fact]
    public void An_order_without_limiting_material_is_unbounded_and_never_short()
    {
        var order = new ProductionOrder { PlannedQty = 0m, Lines = { Material(1, 0m, 0m) } };

        // A line planned at zero does not limit output, so with no required lines the stock limit
        // is decimal.MaxValue and no line limits reporting.
        var result = ProductionOutputCapacity.Calculate(order, _ => 0m);

        Assert.False(result.HasRequiredMaterialLines);
        Assert.Equal(decimal.MaxValue, result.MaxFullUnitsFromStock);
        Assert.False(result.IsStockShort);
        Assert.Null(result.ReportLimitingLine);
    }

    [Fact]
    public void Material_lines_on_an_order_without_a_positive_plan_are_rejected()
    {
        var order = new ProductionOrder { PlannedQty = 0m, Lines = { Material(1, 5m, 0m) } };

        // A positive material requirement on an order whose plan is 0 is refused with
        // InvalidOperationException.
        Assert.Throws<InvalidOperationException>(() => ProductionOutputCapacity.Calculate(order, _ => 1m));
    }

    /// <summary>
    /// Tolerance lowers the requirement by its percent, so 10 at 5% gives 9.5; a null or negative
    /// tolerance leaves it, 150% stops at 0.0001 so a positive need never vanishes, and a negative
    /// requirement becomes 0.
    /// </summary>
    [Theory]
    [InlineData(10, 5.0, 9.5)]
    [InlineData(10, null, 10)]
    [InlineData(10, -5.0, 10)]
    [InlineData(10, 150.0, 0.0001)]
    [InlineData(-4, 5.0, 0)]
    public void Tolerance_lowers_the_required_quantity_but_never_to_zero(double required, double? pct, double expected)
    {
        Assert.Equal((decimal)expected, ProductionOutputCapacity.EffectiveRequiredQuantity((decimal)required, (decimal?)pct));
    }

    [Fact]
    public void Consumption_bounds_follow_tolerance_and_reported_output()
    {
        // 10 plus 20% tolerance caps consumption at 12. The reported target scales 40 by 50/100 =
        // 20, 5% tolerance takes it to 19, and a zero first argument gives 0 rather than dividing
        // by it.
        Assert.Equal(12m, ProductionOutputCapacity.MaximumExpectedConsumption(10m, 20m));
        Assert.Equal(20m, ProductionOutputCapacity.ReportedConsumptionTarget(100m, 40m, 50m, null));
        Assert.Equal(19m, ProductionOutputCapacity.ReportedConsumptionTarget(100m, 40m, 50m, 5m));
        Assert.Equal(0m, ProductionOutputCapacity.ReportedConsumptionTarget(0m, 40m, 50m, null));
        Assert.Equal(100m, ProductionOutputCapacity.CalculateLineFullUnits(100m, 0m, 0m, 0m));
    }
}

public class ProductionRuleTests
{
    /// <summary>
    /// Values are trimmed and matched without regard to case; unknown and null types fall back to
    /// Manual, and only OnReport and OnClose issue automatically.
    /// </summary>
    [Theory]
    [InlineData(" onreport ", "OnReport", true)]
    [InlineData("ONCLOSE", "OnClose", true)]
    [InlineData("manual", "Manual", false)]
    [InlineData("Backflush", "Manual", false)]
    [InlineData(null, "Manual", false)]
    public void Issue_types_normalize_and_only_report_or_close_issue_automatically(string? value, string expected, bool automatic)
    {
        Assert.Equal(expected, ProductionIssueTypes.Normalize(value!));
        Assert.Equal(automatic, ProductionIssueTypes.IsAutomaticAtDisposition(value!));
    }

    /// <summary>
    /// Trimming and case do not matter, but the space inside On Hold does, since OnHold is rejected
    /// below with the allowed values listed.
    /// </summary>
    [Theory]
    [InlineData(" on hold ", "On Hold")]
    [InlineData("STARTED", "Started")]
    [InlineData("finished", "Finished")]
    public void Execution_statuses_normalize_to_their_stored_spelling(string value, string expected)
    {
        Assert.Equal(expected, ProductionExecutionStatuses.Normalize(value));
    }

    [Theory]
    [InlineData("Paused")]
    [InlineData("OnHold")]
    [InlineData("")]
    [InlineData(null)]
    public void An_unknown_execution_status_is_rejected(string? value)
    {
        var ex = Assert.Throws<ArgumentException>(() => ProductionExecutionStatuses.Normalize(value!));
        Assert.Contains("Idle, Started, On Hold, Finished", ex.Message);
    }

    /// <summary>
    /// Closed or finished orders always yield Finished, while planned or missing lifecycles yield
    /// Idle; a released order keeps its normalized run status, an empty one meaning Idle.
    /// </summary>
    [Theory]
    [InlineData("Closed", "Started", "Finished")]
    [InlineData(" finished ", null, "Finished")]
    [InlineData("Planned", "Started", "Idle")]
    [InlineData(null, "On Hold", "Idle")]
    [InlineData("released", " started ", "Started")]
    [InlineData("Released", "", "Idle")]
    public void Run_status_is_aligned_with_the_lifecycle(string? lifecycle, string? run, string expected)
    {
        Assert.Equal(expected, ProductionExecutionStatuses.AlignWithLifecycle(lifecycle!, run!));
    }

    [Fact]
    public void A_released_order_with_an_unknown_run_status_is_rejected()
    {
        Assert.Throws<ArgumentException>(() => ProductionExecutionStatuses.AlignWithLifecycle("Released", "Paused"));
    }

    /// <summary>
    /// The open quantity is planned plus additional minus issued, lowered by tolerance: 100 at 5%
    /// needs 95, so 94.99 is short; 100 + 2 − 40 = 62 is exactly covered; 10 + 2 − 15 needs
    /// nothing; optional lines are never short.
    /// </summary>
    [Theory]
    [InlineData(100, 0, 0, 5.0, false, 94.99, true)]
    [InlineData(100, 0, 0, 5.0, false, 95, false)]
    [InlineData(100, 0, 0, null, false, 99.99, true)]
    [InlineData(100, 2, 40, null, false, 62, false)]
    [InlineData(10, 2, 15, null, false, 0, false)]
    [InlineData(100, 0, 0, null, true, 0, false)]
    public void Line_shortage_uses_the_open_quantity_less_tolerance(
        double planned, double additional, double issued, double? pct, bool optional, double available, bool isShort)
    {
        var line = new ProductionOrderLine
        {
            PlannedQty = (decimal)planned,
            AdditionalQty = (decimal)additional,
            IssuedQty = (decimal)issued,
            QtyTolerancePct = (decimal?)pct,
            IsOptional = optional
        };

        Assert.Equal(isShort, line.IsShort((decimal)available));
    }

    [Fact]
    public void The_default_finished_goods_zone_is_active_default_lowest_priority_then_by_name()
    {
        static ProductionZoneLocationAssignment Zone(string name, string role, bool isDefault, int priority, bool active = true) =>
            new() { AssignedLocationName = name, Role = role, IsDefault = isDefault, Priority = priority, IsActive = active };
        var fg = ProductionZoneAssignmentRoles.FinishedGoodsOutput;
        var zones = new[]
        {
            Zone("Inactive", fg, true, 0, active: false),
            Zone("Input", ProductionZoneAssignmentRoles.MaterialInput, true, 0),
            Zone("Near", fg, false, 0),
            Zone("Beta", fg, true, 5),
            Zone("alpha", "finishedgoodsoutput", true, 5),
            Zone("Far", fg, true, 9),
        };

        // The inactive, input-role, non-default and priority 9 zones drop out, leaving Beta and
        // alpha tied at priority 5; alpha wins because the name order ignores case and the role
        // matches in lower case.
        Assert.Equal("alpha", ProductionZoneAssignmentRoles.SelectDefaultFinishedGoodsOutput(zones)?.AssignedLocationName);
        // With no active default finished-goods zone, or no list at all, the result is null.
        Assert.Null(ProductionZoneAssignmentRoles.SelectDefaultFinishedGoodsOutput(zones.Take(2)));
        Assert.Null(ProductionZoneAssignmentRoles.SelectDefaultFinishedGoodsOutput(null!));
    }
}
