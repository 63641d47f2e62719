/*
 * Checks the computed properties of purchase orders, sales orders, inventory transactions and
 * availability, together with the item inheritance resolver, recurring consumption schedules, scan
 * codes and temporary role grants. Each test builds models with plain initializers and reads the
 * derived values back, so the expectations double as worked examples of discounting, received and
 * shipped totals, case-insensitive status flags, display numbers and next-run dates. Tests that
 * depend on the clock build their inputs relative to the current day or time, so the outcome does
 * not change with the day they run.
 */
using ValleLin.Core.Models;

namespace ValleLin.Tests.Core;

public class PurchaseAndSalesOrderTests
{
    /// <summary>
    /// Line one is 10 ordered at 10 with 15% off, netting 8.50, of which 3 are received; line two
    /// is 2 at 5, fully received, at an actual cost of 6.
    /// </summary>
    private static PurchaseOrder Po() => new()
    {
        Status = "Submitted",
        PoNumber = 42,
        OrderDate = new DateTime(2024, 3, 1),
        Lines =
        {
            new PurchaseOrderLine { QtyOrdered = 10m, QtyReceived = 3m, UnitPrice = 10m, DiscountPercent = 15m },
            new PurchaseOrderLine { QtyOrdered = 2m, QtyReceived = 2m, UnitPrice = 5m, ActualUnitCost = 6m },
        }
    };

    [Fact]
    public void Purchase_order_totals_apply_line_discounts_and_actual_costs()
    {
        var po = Po();

        // Gross is 10 × 10 + 2 × 5 = 110, the discount is 15% of the first line's 100 = 15, and
        // the ordered total is the difference, 95.
        Assert.Equal((110m, 15m, 95m), (po.GrossTotal, po.DiscountTotal, po.TotalOrdered));
        Assert.Equal(35.5m, po.TotalReceived);     // 3 × 8.50 + 2 × 5
        Assert.Equal(37.5m, po.TotalActualCost);   // 3 × 8.50 + 2 × 6
        Assert.Equal(7m, po.Lines[0].QtyOutstanding);
        // The second line's variance is actual 6 minus price 5 = 1, and the first line has no
        // actual cost, so it has no variance. The display number takes the order-date year and
        // pads the number to four digits.
        Assert.Equal((1m, true), (po.Lines[1].PriceVariance, po.Lines[1].HasPriceVariance));
        Assert.False(po.Lines[0].HasPriceVariance);
        Assert.True(po.HasReceivedGoods);
        Assert.False(po.IsFullyReceived);
        Assert.Equal("PO-2024-0042", po.PoDisplayNumber);
    }

    /// <summary>
    /// A discount over 100% clamps to a zero price and a negative one counts as none; an actual
    /// cost 0.00005 away from the price is not a variance, but one 0.0002 away is.
    /// </summary>
    [Theory]
    [InlineData(10, 120, null, 0, false)]
    [InlineData(10, -5, null, 10, false)]
    [InlineData(10, 0, 10.00005, 10, false)]
    [InlineData(10, 0, 10.0002, 10, true)]
    public void Purchase_line_discount_is_clamped_and_tiny_cost_differences_are_ignored(
        double price, double discount, double? actual, double discounted, bool variance)
    {
        var line = new PurchaseOrderLine { UnitPrice = (decimal)price, DiscountPercent = (decimal)discount, ActualUnitCost = (decimal?)actual };

        Assert.Equal(((decimal)discounted, variance), (line.DiscountedUnitPrice, line.HasPriceVariance));
    }

    /// <summary>
    /// Closed and cancelled are both terminal, but only closed sets IsClosed, and received sets
    /// none of these flags.
    /// </summary>
    [Theory]
    [InlineData("draft", true, false, false, false)]
    [InlineData("SUBMITTED", false, true, false, false)]
    [InlineData("Closed", false, false, true, true)]
    [InlineData("cancelled", false, false, true, false)]
    [InlineData("Received", false, false, false, false)]
    public void Purchase_order_status_flags_ignore_case(string status, bool draft, bool submitted, bool terminal, bool closed)
    {
        var po = new PurchaseOrder { Status = status };

        Assert.Equal((draft, submitted, terminal, closed), (po.IsDraft, po.IsSubmitted, po.IsTerminal, po.IsClosed));
    }

    [Theory]
    [InlineData("Submitted", -1, true)]
    [InlineData("Submitted", 0, false)]
    [InlineData("Draft", -1, false)]
    public void Only_a_submitted_order_past_its_expected_date_is_overdue(string status, int days, bool overdue)
    {
        // Overdue needs the Submitted status and an expected date strictly before today, so an
        // order due today is not yet overdue.
        var po = new PurchaseOrder { Status = status, ExpectedDate = DateTime.Today.AddDays(days) };

        Assert.Equal(overdue, po.IsOverdue);
    }

    [Fact]
    public void Purchase_order_edge_cases_number_by_creation_year_and_never_look_complete_when_empty()
    {
        // With no order date the year comes from CreatedUtc, and a number wider than four digits
        // is kept whole. A null line collection totals 0, destination site 0 counts as none, and
        // an order with no lines is never fully received.
        var po = new PurchaseOrder { PoNumber = 12345, CreatedUtc = new DateTime(2023, 5, 1), DestinationSiteId = 0, Lines = null! };

        Assert.Equal("PO-2023-12345", po.PoDisplayNumber);
        Assert.Equal(0m, po.TotalOrdered);
        Assert.False(po.IsFullyReceived || po.HasReceivedGoods || po.HasDestinationSite);
        Assert.False(new PurchaseOrder().IsFullyReceived);
    }

    [Fact]
    public void Sales_order_totals_and_flags_follow_shipped_and_backordered_quantities()
    {
        // Line one is 4 at 2.50 = 10 ordered, 3 shipped = 7.50 and 1 backordered = 2.50. Line two
        // has no price, so it adds nothing to the money totals; line one's outstanding 1 keeps the
        // order from being fully shipped.
        var so = new SalesOrder
        {
            Status = "shipped",
            Lines =
            {
                new SalesOrderLine { QtyOrdered = 4m, QtyShipped = 3m, QtyBackordered = 1m, UnitPrice = 2.5m },
                new SalesOrderLine { QtyOrdered = 2m, QtyShipped = 2m },
            }
        };

        Assert.Equal((10m, 7.5m, 2.5m), (so.TotalOrdered, so.TotalShipped, so.TotalBackorderValue));
        Assert.Equal((false, true, true), (so.IsFullyShipped, so.HasShippedGoods, so.HasBackorderLines));
        Assert.Equal((1m, 10m, 7.5m), (so.Lines[0].QtyOutstanding, so.Lines[0].LineTotal, so.Lines[0].ShippedTotal));
        Assert.Equal((true, false), (so.IsShipped, so.IsTerminal));
        Assert.True(new SalesOrder { Status = "CANCELLED" }.IsTerminal);
        Assert.False(new SalesOrder().IsFullyShipped);
    }
}

public class InventoryRecordTests
{
    [Theory]
    [InlineData(5, "IN")]
    [InlineData(0, "IN")]
    [InlineData(-2, "OUT")]
    public void Transaction_direction_follows_the_sign_of_the_delta(int delta, string direction)
    {
        var txn = new InventoryTransaction { QtyDelta = delta };

        // A zero delta counts as IN; AbsoluteQty drops the sign while DisplayQty keeps it.
        Assert.Equal((direction, (decimal)Math.Abs(delta), (decimal)delta), (txn.Direction, txn.AbsoluteQty, txn.DisplayQty));
    }

    /// <summary>
    /// Only the exact GoodsReceipt spelling gets GR, so the lower-case goodsreceipt gets GI like
    /// GoodsIssue. Ids are padded to six digits and longer ids are kept whole, a missing id gives
    /// an empty string, and the movement document's own number must agree.
    /// </summary>
    [Theory]
    [InlineData(42L, "GoodsReceipt", "GR-000042")]
    [InlineData(42L, "goodsreceipt", "GI-000042")]
    [InlineData(1234567L, "GoodsIssue", "GI-1234567")]
    [InlineData(null, "GoodsReceipt", "")]
    public void Movement_document_numbers_carry_the_type_and_a_padded_id(long? id, string type, string expected)
    {
        var txn = new InventoryTransaction { MovementDocumentId = id, MovementDocumentType = type };

        Assert.Equal(expected, txn.MovementDocumentNumber);
        if (id is long docId)
            Assert.Equal(expected, new InventoryMovementDocument { MovementDocumentId = docId, DocumentType = type }.DocumentNumber);
    }

    /// <summary>
    /// Blank names count as missing, and when both ends are known they are joined by an arrow.
    /// </summary>
    [Theory]
    [InlineData("Dock", "Freezer", "Dock → Freezer")]
    [InlineData("Dock", " ", "Dock")]
    [InlineData(null, "Freezer", "Freezer")]
    [InlineData(" ", null, "")]
    public void The_displayed_location_names_whichever_ends_are_known(string? from, string? to, string expected)
    {
        Assert.Equal(expected, new InventoryTransaction { FromLocationName = from, ToLocationName = to }.DisplayLocation);
    }

    /// <summary>
    /// Available is on hand minus committed, 10 − 12 = −2, which is short; ATP adds inbound, −2 + 5
    /// = 3, so the second row is short only before inbound counts.
    /// </summary>
    [Theory]
    [InlineData(10, 12, 0, -2, true, true)]
    [InlineData(10, 12, 5, -2, true, false)]
    [InlineData(10, 4, 0, 6, false, false)]
    public void Availability_subtracts_commitments_and_atp_adds_inbound(
        int onHand, int committed, int inbound, int available, bool isShort, bool atpShort)
    {
        var a = new ItemAvailability { QtyOnHand = onHand, QtyCommitted = committed, QtyInbound = inbound };

        Assert.Equal(((decimal)available, available + (decimal)inbound, isShort, atpShort), (a.QtyAvailable, a.QtyAtp, a.IsShort, a.IsAtpShort));
    }

    [Fact]
    public void A_child_item_inherits_unset_defaults_from_its_generic_parent_without_changing_either()
    {
        var parent = new Item
        {
            ItemCode = "GEN-1", Name = "Flour", IsGeneric = true, DefaultUomCode = "kg", DefaultUnitSizeUom = "g", StorageType = "Dry",
            Brand = "Mill", MinStockLevel = 5m, DefaultShelfLifeDays = 90, QuantityPrecision = 3
        };
        var child = new Item
        {
            ItemCode = "F-1", Name = "Flour 1kg", ParentItemCode = " gen-1 ", DefaultUomCode = " ", DefaultUnitSizeUom = "", StorageType = " ",
            Brand = "Own", DefaultShelfLifeDays = 30, MaxStockLevel = 8m
        };

        // Parent codes are matched after trimming and without regard to case, blank child values
        // count as unset, and the null entry is dropped from the result.
        var resolved = ItemInheritanceResolver.ResolveList([parent, null!, child]);

        Assert.Equal(2, resolved.Count);
        var r = resolved[1];
        Assert.NotSame(child, r);
        // Values the child sets, such as brand, shelf life and maximum stock, win, while the unset
        // ones come from the parent; the result is a new object, and the child keeps its own codes
        // and its blank unit.
        Assert.Equal(("kg", "g", "Dry", "Own", 5m, 8m, 30, 3), (r.DefaultUomCode, r.DefaultUnitSizeUom, r.StorageType, r.Brand, r.MinStockLevel, r.MaxStockLevel, r.DefaultShelfLifeDays, r.QuantityPrecision));
        Assert.Equal(("F-1", " gen-1 "), (r.ItemCode, r.ParentItemCode));
        Assert.Equal(" ", child.DefaultUomCode);
    }

    [Fact]
    public void A_missing_parent_is_looked_up_and_only_a_generic_parent_passes_anything_on()
    {
        var fetched = new List<string>();
        var outside = new Item { ItemCode = "GEN-X", Name = "Sugar", IsGeneric = true, DefaultUomCode = "lb" };
        var plain = new Item { ItemCode = "P", Name = "Plain", DefaultUomCode = "box" };
        var items = new[]
        {
            new Item { ItemCode = "A", Name = "A", ParentItemCode = " GEN-X " },
            new Item { ItemCode = "B", Name = "B", ParentItemCode = "P" },
            new Item { ItemCode = "C", Name = "C", ParentItemCode = "NONE" },
            plain,
        };

        // Only codes absent from the list reach the lookup, trimmed first, so P is never fetched.
        // A non-generic parent such as P passes nothing on, and an item with no unit from itself
        // or a parent ends with ea.
        var resolved = ItemInheritanceResolver.ResolveList(items, code => { fetched.Add(code); return code == "GEN-X" ? outside : null; });

        Assert.Equal(["lb", "ea", "ea", "box"], resolved.Select(i => i.DefaultUomCode));
        Assert.Equal(["GEN-X", "NONE"], fetched);
        Assert.Equal("ea", ItemInheritanceResolver.Resolve(new Item { ItemCode = "D", Name = "D" }, plain).DefaultUomCode);
        // A null list resolves to an empty one rather than throwing.
        Assert.Empty(ItemInheritanceResolver.ResolveList(null));
    }
}

public class ScheduleAndCodeTests
{
    /// <summary>
    /// The type is trimmed and matched without regard to case. Days add directly, weeks add seven
    /// days each, and months add calendar months, so a month-end start clamps to the shorter
    /// month's last day. Hourly is treated as one day, a zero interval leaves the date unchanged,
    /// and the description uses the plural unless the value is 1.
    /// </summary>
    [Theory]
    [InlineData("Daily", 2, "2024-01-31", "2024-02-02", "Every 2 Days")]
    [InlineData(" WEEKLY ", 1, "2024-01-31", "2024-02-07", "Every 1 Week")]
    [InlineData("Monthly", 1, "2024-01-31", "2024-02-29", "Every 1 Month")]
    [InlineData("monthly", 3, "2024-01-15", "2024-04-15", "Every 3 Months")]
    [InlineData("Hourly", 1, "2024-01-31", "2024-02-01", "Every 1 Day")]
    [InlineData("Daily", 0, "2024-01-31", "2024-01-31", "Every 0 Days")]
    public void Recurring_rules_compute_the_next_run_and_describe_their_interval(
        string type, int value, string from, string next, string description)
    {
        var rule = new RecurringConsumptionRule { IntervalType = type, IntervalValue = value };

        Assert.Equal(DateTime.Parse(next), rule.ComputeNextRunFrom(DateTime.Parse(from)));
        Assert.Equal(description, rule.IntervalDescription);
    }

    [Fact]
    public void A_scan_code_round_trips_through_build_and_parse()
    {
        // Build trims and upper-cases the type and joins the STORM prefix, the type and the id
        // with pipes. A parsed code upper-cases its type and trims its id, yet ToString returns
        // the trimmed raw text, while a code built from properties renders in the upper-case form.
        var payload = ScanCode.Build(" loc ", 29);

        Assert.Equal("STORM|LOC|29", payload);
        Assert.True(ScanCode.TryParse(" storm|item| 8 ", out var code));
        Assert.Equal(("ITEM", "8", "storm|item| 8"), (code!.Type, code.Id, code.ToString()));
        Assert.Equal("STORM|LOT|7", new ScanCode { Type = ScanCodeTypes.Lot, Id = "7" }.ToString());
    }

    /// <summary>
    /// Parsing needs exactly three parts, a non-empty type and id, and the STORM prefix;
    /// LooksLikeStormCode only checks for the prefix followed by a pipe, without regard to case, so
    /// it still accepts codes that TryParse rejects.
    /// </summary>
    [Theory]
    [InlineData(null, false)]
    [InlineData("   ", false)]
    [InlineData("STORM|LOC", true)]
    [InlineData("STORM|LOC|29|x", true)]
    [InlineData("STORM||29", true)]
    [InlineData("storm|LOC| ", true)]
    [InlineData("STORMX|LOC|29", false)]
    [InlineData("12345678", false)]
    public void A_malformed_scan_code_does_not_parse(string? raw, bool looksLikeStorm)
    {
        Assert.False(ScanCode.TryParse(raw, out var code));
        Assert.Null(code);
        Assert.Equal(looksLikeStorm, ScanCode.LooksLikeStormCode(raw));
    }

    /// <summary>
    /// Revocation wins over any window, and an elapsed expiry wins over a future start, so +1h to
    /// −1h reads Expired. Only a grant not yet expired can be Scheduled, as with +2h to +1h, and
    /// one between its start and expiry is Active.
    /// </summary>
    [Theory]
    [InlineData(true, -2, -1, "Revoked")]
    [InlineData(false, -2, -1, "Expired")]
    [InlineData(false, 1, 2, "Scheduled")]
    [InlineData(false, -1, 1, "Active")]
    [InlineData(false, 2, 1, "Scheduled")]
    [InlineData(false, 1, -1, "Expired")]
    public void A_temporary_role_grant_reports_its_effective_status(bool revoked, int fromHours, int toHours, string expected)
    {
        var now = DateTime.UtcNow;
        var grant = new TemporaryRoleAssignmentRecord
        {
            EffectiveFromUtc = now.AddHours(fromHours),
            ExpiresUtc = now.AddHours(toHours),
            RevokedUtc = revoked ? now : null
        };

        Assert.Equal(expected, grant.EffectiveStatus);
    }
}
