/*
 * Exercises the static client helpers that turn screen input into inventory and production
 * commands: workflow references built from idempotency keys, manual-issue lines checked against
 * their lot allocations, ordered lot filling, material-issue suggestions, order save preparation,
 * planned-quantity edit rules, grid column defaults, unit-of-measure scaling and run-action gates.
 * Each test calls one helper with literal inputs, so tests share no state and need no call order.
 * Where a helper takes a conversion delegate, the test passes a small in-memory lookup in its
 * place.
 */
using ValleLin.Client.Workflows;
using ValleLin.Core.Enums;
using ValleLin.Core.Models;

namespace ValleLin.Tests.Client;

/// <summary>
/// The draft and rule helpers the inventory and production screens build commands with.
/// </summary>
public class WorkflowHelperTests
{
    [Fact]
    public void Workflow_reference_names_the_command_type_and_its_key()
    {
        // The key is trimmed before it is joined, and the expected prefix is the command type name
        // without its Command suffix; a whitespace-only key is refused with ArgumentException.
        Assert.Equal("ManualInventoryTransfer:key-0001",
            InventoryWorkflowReference.Create(new ManualInventoryTransferCommand { IdempotencyKey = "  key-0001 " }));
        Assert.Throws<ArgumentException>(() => InventoryWorkflowReference.Create(new StartProductionRunCommand { IdempotencyKey = " " }));
    }

    [Fact]
    public void Manual_issue_draft_totals_allocations_and_builds_a_covered_line()
    {
        // The allocation total replaces the typed quantity, so 4 + 3 = 7 wins over 3, while an
        // empty allocation list leaves the typed 3 unchanged.
        Assert.Equal(7m, ManualInventoryIssueDraft.ApplyAllocationTotal(3m, [4m, 3m]));
        Assert.Equal(3m, ManualInventoryIssueDraft.ApplyAllocationTotal(3m, []));

        var lots = new[] { new ManualIssueLotAllocationCommand { LotId = 1, LocationId = 2, Quantity = 4m, ExpectedLotVersion = 1 } };
        // The 6 kg line is larger than its single 4 kg lot allocation and still builds, because
        // automatic source location 9 is supplied; the null-location case below shows the same
        // line refused without it.
        var line = ManualInventoryIssueDraft.BuildLine(1, 5, 6m, "kg", TransactionReason.Consume, "trial", 9, lots);
        Assert.Equal((1, 5, 6m, "kg", "trial", 9, 1), (line.LineNumber, line.ItemId, line.Quantity, line.UomCode, line.ReasonDetail, line.AutomaticLocationId, line.Allocations.Count));
    }

    /// <summary>
    /// Each row breaks one rule: line number 0 is incomplete, quantity 3 is below the 4 already
    /// allocated to lots, and quantity 6 over a 4 allocation with no automatic location leaves 2
    /// uncovered.
    /// </summary>
    [Theory]
    [InlineData(0, 6, 9, "incomplete")]
    [InlineData(1, 3, 9, "exceed")]
    [InlineData(1, 6, null, "automatic source location")]
    public void Manual_issue_draft_refuses_incomplete_or_uncovered_lines(int lineNumber, int quantity, int? location, string message)
    {
        var lots = new[] { new ManualIssueLotAllocationCommand { LotId = 1, LocationId = 2, Quantity = 4m, ExpectedLotVersion = 1 } };
        var error = Assert.Throws<InvalidOperationException>(() =>
            ManualInventoryIssueDraft.BuildLine(lineNumber, 5, quantity, "kg", TransactionReason.Consume, null, location, lots));
        Assert.Contains(message, error.Message);
    }

    [Fact]
    public void Lot_assignment_fills_lots_in_order()
    {
        // Lots are filled in the given order: the target of 10 takes all 4 from the first lot and
        // the remaining 6 from the second, whose capacity is 8, so every later lot gets 0. A
        // negative target allocates nothing at all.
        Assert.Equal([4m, 6m, 0m, 0m], LotAssignmentDraft.AllocateTargetAcrossOrderedLots(10m, [4m, 8m, -1m, 3m]));
        Assert.Equal([0m, 0m], LotAssignmentDraft.AllocateTargetAcrossOrderedLots(-2m, [1m, 1m]));
    }

    /// <summary>
    /// Without tolerance the target here works out to 20, so 5 already issued leaves 15; a 10%
    /// tolerance lowers the target to 18, leaving 13; 30 already issued is past the target and the
    /// suggestion stops at 0 rather than going negative.
    /// </summary>
    [Theory]
    [InlineData(null, 5, 15)]
    [InlineData(10, 5, 13)]
    [InlineData(null, 30, 0)]
    public void Material_issue_suggestion_follows_reported_output(int? tolerancePct, int alreadyIssued, int expected) =>
        Assert.Equal(expected, ProductionMaterialIssueDraft.CalculateSuggestedQuantity(100m, 30m, 10m, 40m, 10m, alreadyIssued, tolerancePct));

    [Fact]
    public void Production_order_draft_sets_statuses_and_author_before_saving()
    {
        // A new order has whatever statuses the caller set replaced by Planned and Idle, and it
        // gets a creator but no modifier.
        var created = new ProductionOrder { Status = "Released", ExecutionStatus = "Started" };
        ProductionOrderDraft.PrepareForSave(created, isNew: true, "ann");
        Assert.Equal(("Planned", "Idle", "ann", null), (created.Status, created.ExecutionStatus, created.CreatedBy, created.ModifiedBy));

        // On update the padded Released status is replaced by Finished to match the finished run,
        // and only the modifier is stamped.
        var finished = new ProductionOrder { Status = " Released ", ExecutionStatus = "finished" };
        ProductionOrderDraft.PrepareForSave(finished, isNew: false, "bob");
        Assert.Equal(("Finished", "bob"), (finished.Status, finished.ModifiedBy));
    }

    /// <summary>
    /// New mode allows editing even for a closed order; otherwise only view mode, matched without
    /// regard to case, with the order loaded and its trimmed status not canceled, allows it, and
    /// edit mode does not.
    /// </summary>
    [Theory]
    [InlineData("New", "Closed", false, true)]
    [InlineData("view", "Released", true, true)]
    [InlineData("View", " canceled ", true, false)]
    [InlineData("View", "Released", false, false)]
    [InlineData("Edit", "Planned", true, false)]
    public void Planned_quantity_is_editable_only_on_new_or_open_orders(string mode, string status, bool loaded, bool expected) =>
        Assert.Equal(expected, ProductionOrderEditing.CanEditPlannedQuantity(mode, status, loaded));

    [Fact]
    public void Order_line_grid_hides_the_detail_columns_by_default()
    {
        Assert.True(ProductionOrderLineGridDefaults.IsHiddenByDefault("route"));
        Assert.False(ProductionOrderLineGridDefaults.IsHiddenByDefault("Qty"));
    }

    /// <summary>
    /// Sizes are expressed in teaspoons, so Factor returns the from size divided by the to size,
    /// for example 1/48 from tsp to cup, and null for any unknown code; the item id is ignored.
    /// </summary>
    private static readonly Dictionary<string, decimal> Teaspoons = new() { ["tsp"] = 1m, ["tbsp"] = 3m, ["cup"] = 48m, ["gal"] = 768m };

    private static decimal? Factor(string from, string to, int? itemId) =>
        Teaspoons.TryGetValue(from, out var f) && Teaspoons.TryGetValue(to, out var t) ? f / t : null;

    /// <summary>
    /// 96 tsp is 2 cups but only 1/8 gal, so cup is chosen together with item 5, whose default it
    /// is; 24 tsp is half a cup, so the source unit stays with no item; a unit the factor cannot
    /// convert stays unchanged. The upper-case TSP still matches.
    /// </summary>
    [Theory]
    [InlineData("TSP", 96, "cup", 5)]
    [InlineData("tsp", 24, "tsp", null)]
    [InlineData("ea", 96, "ea", null)]
    public void Uom_scaling_picks_the_largest_unit_that_fits_the_package(string source, int total, string uom, int? itemId)
    {
        var items = new[] { new Item { ItemId = 5, DefaultUomCode = "cup" }, new Item { ItemId = 0, DefaultUomCode = "gal" } };
        Assert.Equal(new ProductionOrderUomSelection(uom, itemId),
            ProductionOrderUomScaling.SelectAutomaticUom(source, total, items, ["tsp", "tbsp", "cup", "gal"], Factor));
    }

    [Fact]
    public void Uom_scaling_converts_every_line_quantity()
    {
        var line = new ProductionOrderLine { BaseQty = 2m, PlannedQty = 4m, IssuedQty = 1m, AdditionalQty = 0.5m, UomCode = "tsp" };
        // Every quantity is multiplied by 0.5 (2 becomes 1, 4 becomes 2), the null weigh-batch
        // quantity stays null, and the unit code is trimmed and lower-cased.
        ProductionOrderUomScaling.ConvertLine(line, " Cup ", 0.5m);

        Assert.Equal((1m, 2m, 0.5m, 0.25m, null, "cup"), (line.BaseQty, line.PlannedQty, line.IssuedQty, line.AdditionalQty, line.WeighBatchQty, line.UomCode));
        // A zero factor is refused before it could wipe every quantity; availability across child
        // rows takes the largest value, and null yields 0.
        Assert.Throws<ArgumentOutOfRangeException>(() => ProductionOrderUomScaling.ConvertLine(line, "cup", 0m));
        Assert.Equal(5m, ProductionOrderUomScaling.SelectSingleChildAvailability([2m, 5m, 3m]));
        Assert.Equal(0m, ProductionOrderUomScaling.SelectSingleChildAvailability(null));
    }

    /// <summary>
    /// Each expected string lists the six gates in the order of the array below: start, post
    /// inventory, hold, resume, close, material context. Values are trimmed and matched without
    /// regard to case, and only a released order enables anything: idle can only start, started can
    /// do everything but start and resume, and on hold can resume or close.
    /// </summary>
    [Theory]
    [InlineData("Released", "Idle", "100000")]
    [InlineData(" released ", " started ", "011011")]
    [InlineData("Released", "On Hold", "000111")]
    [InlineData("Planned", "Idle", "000000")]
    [InlineData(null, null, "000000")]
    public void Run_actions_follow_release_and_execution_state(string? status, string? execution, string expected)
    {
        var actual = new[]
        {
            ProductionRunActionRules.CanStart(status, execution), ProductionRunActionRules.CanPostInventory(status, execution),
            ProductionRunActionRules.CanHold(status, execution), ProductionRunActionRules.CanResume(status, execution),
            ProductionRunActionRules.CanClose(status, execution), ProductionRunActionRules.HasMaterialContext(status, execution)
        };
        Assert.Equal(expected, string.Concat(actual.Select(a => a ? '1' : '0')));
    }
}
