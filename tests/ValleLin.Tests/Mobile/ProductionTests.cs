/*
 * Covers the production overview and floor pages: which orders appear, which actions each order
 * offers under which permissions, and the commands those actions post. Serve answers the
 * staging-workbench route by calling the supplied factory on every request, so a later POST
 * handler can change captured state and the next reload follows it. Floor opens the execution
 * page, filters the queue and selects the first card. Actions flattens the action buttons into
 * "title:on|off:hint" text so a whole button grid compares as one string. Failure cases check the
 * message each route and status produces.
 */
using Bunit;
using ValleLin.Mobile.Components;

namespace ValleLin.Tests.Mobile;

public sealed class ProductionTests : MobileTest
{
    private const string Workbench = "POST api/production/staging-workbench";

    /// <summary>
    /// Every order has version 3, 40 of 100 completed and doc number 1000 plus its id; a null line
    /// also blanks the line name.
    /// </summary>
    private static object Order(int id, string status, string execution, int? line = 1, bool canUndo = false) => new
    {
        productionOrderId = id, docNum = 1000 + id, version = 3, itemCode = $"FG-{id}", itemName = $"Soup {id}",
        status, executionStatus = execution, productionLineId = line, productionLineName = line is null ? "" : $"Line {line}",
        plannedQuantity = 100, completedQuantity = 40, canUndoStart = canUndo, startDate = DateTime.Today
    };

    /// <summary>
    /// The factory runs on each workbench call, not once, which lets the start and undo case flip
    /// the execution status between loads.
    /// </summary>
    private void Serve(Func<object[]> orders) => Api
        .On(Workbench, _ => (200, new { orders = orders(), generatedUtc = DateTime.UtcNow }))
        .On("GET api/production-lines/active", new object[]
        {
            new { productionLineId = 1, name = "Line 1", parentLocationId = 5, parentLocationName = "Kitchen" },
            new { productionLineId = 2, name = "Line 2" },
            new { productionLineId = 3, name = "Line 3" }
        });

    /// <summary>Opens the floor, picks a queue filter and selects its first order.</summary>
    private IRenderedComponent<ProductionExecutionPage> Floor(string filter)
    {
        var cut = Render<ProductionExecutionPage>();
        Click(cut, ".filter-chip", filter);
        Click(cut, ".production-order-card");
        cut.WaitForElement(".production-order-heading");
        return cut;
    }

    /// <summary>
    /// Buttons are read in grid order and joined by " | ", so an empty grid yields an empty string,
    /// as in the Planned case.
    /// </summary>
    private static string Actions(IRenderedComponent<ProductionExecutionPage> cut) => string.Join(" | ",
        cut.FindAll(".execution-button-grid button").Select(button =>
            $"{button.QuerySelector("strong")!.TextContent}:{(button.HasAttribute("disabled") ? "off" : "on")}:{button.QuerySelector("small")!.TextContent}"));

    [Fact]
    public void Overview_shows_one_card_per_line_with_its_current_order()
    {
        SignIn("production.orders.view");
        Serve(() => [Order(1, "Released", "Started"), Order(2, "Released", "Idle", line: 2), Order(3, "Planned", "Idle", line: 3)]);
        var opened = false;
        var cut = Render<OverviewPage>(p => p.Add(x => x.OnOpenLines, () => opened = true));

        cut.WaitForAssertion(() => Assert.Equal(
            "line-card running/Line 1/Soup 1/Running/40 of 100 reported | line-card idle/Line 2/Soup 2/Idle/40 of 100 reported | line-card unknown/Line 3//Configured/No released production order",
            string.Join(" | ", cut.FindAll(".line-card").Select(card => string.Join("/",
                new[] { card.ClassName! }.Concat(card.QuerySelectorAll("strong, small, .state-label, .line-note").Select(e => e.TextContent)))))));
        // The button raises OnOpenLines for the host to act on.
        Click(cut, "button", "Open production floor");
        Assert.True(opened);
    }

    [Fact]
    public void Floor_loads_the_workbench_window_and_lists_running_orders_by_area()
    {
        SignIn("production.orders.view");
        // Of the two released orders only the Started one is listed on opening, so the initial
        // view shows running orders only.
        Serve(() => [Order(1, "Released", "Started"), Order(2, "Released", "Idle")]);
        var cut = Render<ProductionExecutionPage>();

        cut.WaitForAssertion(() => Assert.Equal("FG-1 · Soup 1", cut.Find(".production-order-card .order-product").TextContent));
        Assert.Single(cut.FindAll(".production-order-card"));
        Assert.Equal("Kitchen", cut.Find(".production-area-orders-heading strong").TextContent);
        var request = Api.To(Workbench).Single().Json;
        // The workbench is asked for a window from 90 days before to 90 days after today.
        Assert.Equal((DateTime.Today.AddDays(-90), DateTime.Today.AddDays(90)),
            (request.GetProperty("fromDate").GetDateTime(), request.GetProperty("toDate").GetDateTime()));
    }

    /// <summary>
    /// Start moves the order from the Ready filter to Running, and undo moves it back while sending
    /// a fixed reason. Both post the order's version 3 and a route-specific idempotency prefix.
    /// </summary>
    [Theory]
    [InlineData(false, "Ready", "Start run", "Start run", "start", "PO #1001 is Started on Line 1.", "Running")]
    [InlineData(true, "Running", "Undo start", "Return to idle", "undo-start", "PO #1001 is Idle. Line 1 is available for another released run.", "Ready")]
    public void Run_start_and_undo_post_the_order_version_and_follow_the_order(bool undo, string from, string action, string confirm, string route, string success, string to)
    {
        SignIn("production.runs.execute", "production.orders.issue", "inventory.transfer");
        var started = undo;
        Serve(() => [Order(1, "Released", started ? "Started" : "Idle", canUndo: started)]);
        Api.On($"POST api/inventory-workflows/production-runs/{route}", _ =>
        {
            // Flipping the captured flag makes the next workbench reload return the new execution
            // status, which the active filter chip then follows.
            started = !undo;
            return (200, new { productionOrderId = 1, executionStatus = started ? "Started" : "Idle" });
        });
        var cut = Floor(from);

        Click(cut, ".execution-button-grid button", action);
        Click(cut, ".completion-submit", confirm);

        cut.WaitForAssertion(() => Assert.Equal(success, cut.Find(".completion-success span").TextContent));
        cut.WaitForAssertion(() => Assert.Equal(to, cut.Find(".filter-chip.active").TextContent));
        Assert.Single(cut.FindAll(".production-order-card"));
        var command = Api.To($"POST api/inventory-workflows/production-runs/{route}").Single().Json;
        Assert.Equal((1, 3), (command.GetProperty("productionOrderId").GetInt32(), command.GetProperty("expectedOrderVersion").GetInt32()));
        Assert.StartsWith($"mobile-production-{route}-", command.GetProperty("idempotencyKey").GetString());
        // Start sends no reason property at all, which TryGetProperty turns into null here.
        Assert.Equal(undo ? "Run was started by mistake" : null, command.TryGetProperty("reason", out var reason) ? reason.GetString() : null);
    }

    [Fact]
    public void Report_finished_goods_posts_the_capped_quantity_into_the_preview_lot()
    {
        SignIn("production.orders.complete");
        Serve(() => [Order(1, "Released", "Started")]);
        // The preview's orderVersion 9 differs from the order's 3, and the command must use the
        // preview's value. The preview's maximumReportableQuantity of 120 pre-fills the good
        // quantity.
        Api.On("GET api/production/1/completion-preview", new
        {
            productionOrderId = 1, docNum = 1001, orderVersion = 9, outputItemId = 55, outputItemCode = "FG-1", outputUomCode = "EA",
            outputLocationId = 12, outputLocationName = "FG store", outputBinId = 4, outputBinCode = "B-4",
            plannedQuantity = 500, completedQuantity = 320, rejectedQuantity = 30, maximumReportableQuantity = 120, hasRequiredMaterialLines = true
        }).On("POST api/inventory-workflows/production-completions", new { productionOrderId = 1, outputLotId = 77 });
        var cut = Floor("Running");

        Click(cut, ".execution-button-grid button", "Report finished goods");
        cut.WaitForAssertion(() => Assert.Equal("120", Field(cut, "Good quantity").GetAttribute("value")));
        Field(cut, "Good quantity").Type("100");
        Field(cut, "Rejected / waste").Type("20");
        Click(cut, ".completion-submit", "Post receipt");

        // The quantity shows with two decimals, and the receipt lot id 77 comes from the
        // completion reply.
        cut.WaitForAssertion(() => Assert.Equal("Posted 100.00 EA from PO #1001. Receipt lot 77.", cut.Find(".completion-success span").TextContent));
        var command = Api.To("POST api/inventory-workflows/production-completions").Single().Json;
        var lot = command.GetProperty("outputLot");
        Assert.Equal((9, 100m, 20m), (command.GetProperty("expectedOrderVersion").GetInt32(), command.GetProperty("producedQuantity").GetDecimal(), command.GetProperty("rejectedQuantity").GetDecimal()));
        // The output lot goes to the preview's item, location and bin. Its batch number is today's
        // date as yyMMdd, a dash and the doc number, so doc 1001 ends in "-1001".
        Assert.Equal((55, 12, 4, $"{DateTime.Now:yyMMdd}-1001"),
            (lot.GetProperty("itemId").GetInt32(), lot.GetProperty("locationId").GetInt32(), lot.GetProperty("binId").GetInt32(), lot.GetProperty("batchNumber").GetString()));
    }

    /// <summary>
    /// Start needs production.runs.execute or production.orders.manage plus an assigned line, and a
    /// Planned order offers no actions. Undo appears only when canUndoStart is set and needs run,
    /// issue and transfer permissions together. Reporting needs production.orders.complete.
    /// </summary>
    [Theory]
    [InlineData("Released", "Idle", 1, false, "production.runs.execute", "Start run:on:Claim this line and begin")]
    [InlineData("Released", "Idle", 1, false, "production.orders.manage", "Start run:on:Claim this line and begin")]
    [InlineData("Released", "Idle", 1, false, "production.orders.view", "Start run:off:Run management permission required")]
    [InlineData("Released", "Idle", null, false, "*", "Start run:off:Claim this line and begin")]
    [InlineData("Planned", "Idle", 1, false, "*", "")]
    [InlineData("Released", "Started", 1, true, "production.orders.complete,production.runs.execute,production.orders.issue,inventory.transfer",
        "Report finished goods:on:Post good output and waste | Undo start:on:Return to Idle and release the line")]
    [InlineData("Released", "Started", 1, true, "production.orders.complete,production.runs.execute",
        "Report finished goods:on:Post good output and waste | Undo start:off:Run, issue, and transfer permissions required")]
    [InlineData("Released", "Started", 1, false, "production.orders.view", "Report finished goods:off:Completion permission required")]
    public void Floor_offers_actions_by_order_status_and_permission(string status, string execution, int? line, bool canUndo, string permissions, string expected)
    {
        // The comma list becomes the set of signed-in permissions.
        SignIn(permissions.Split(','));
        Serve(() => [Order(1, status, execution, line, canUndo)]);
        var cut = Floor("All");
        Assert.Equal(expected, Actions(cut));
    }

    /// <summary>
    /// The floor shows raw codes for 401 and 403, a connection message for 500, and a timeout
    /// message for 0.
    /// </summary>
    [Theory]
    [InlineData(401, "Server refused (401)")]
    [InlineData(403, "Server refused (403)")]
    [InlineData(500, "The app could not reach the production workbench. Check the server and network, then try again.")]
    [InlineData(0, "The production request timed out. Check the network and try again.")]
    public void Floor_load_failures_show_their_reason(int status, string message)
    {
        SignIn("production.orders.view");
        Serve(() => []);
        // The failure is set after Serve, so the workbench route fails while the line list is
        // still served.
        Api.Fail(Workbench, status);
        var cut = Render<ProductionExecutionPage>();
        cut.WaitForAssertion(() => Assert.Equal(message, cut.Find(".screen-error span").TextContent));
    }

    /// <summary>
    /// Failures appear inside the run transition sheet, so the user stays on the confirmation; even
    /// 409 shows its raw code.
    /// </summary>
    [Theory]
    [InlineData(401, "Server refused (401)")]
    [InlineData(403, "Server refused (403)")]
    [InlineData(409, "Server refused (409)")]
    [InlineData(500, "Server refused (500)")]
    [InlineData(0, "The run request timed out. Refresh the production floor before trying again.")]
    public void Run_start_failures_keep_the_sheet_open_with_their_reason(int status, string message)
    {
        SignIn("production.runs.execute");
        Serve(() => [Order(1, "Released", "Idle")]);
        Api.Fail("POST api/inventory-workflows/production-runs/start", status);
        var cut = Floor("Ready");
        Click(cut, ".execution-button-grid button", "Start run");
        Click(cut, ".completion-submit", "Start run");
        cut.WaitForAssertion(() => Assert.Equal(message, cut.Find(".run-transition-sheet .completion-inline-error span").TextContent));
    }

    [Theory]
    [InlineData(401, "Server refused (401)")]
    [InlineData(403, "Server refused (403)")]
    [InlineData(500, "Server refused (500)")]
    [InlineData(0, "The report request timed out. Check the network and try again with the same values.")]
    public void Report_preview_failures_show_their_reason(int status, string message)
    {
        SignIn("production.orders.complete");
        Serve(() => [Order(1, "Released", "Started")]);
        // Only the preview fails, so the report form shows its error instead of quantities.
        Api.Fail("GET api/production/1/completion-preview", status);
        var cut = Floor("Running");
        Click(cut, ".execution-button-grid button", "Report finished goods");
        cut.WaitForAssertion(() => Assert.Equal(message, cut.Find(".completion-report-error span").TextContent));
    }

    /// <summary>
    /// The overview has its own wording: 500 says the production endpoints could not be reached,
    /// and 0 gives a shorter timeout message.
    /// </summary>
    [Theory]
    [InlineData(401, "Server refused (401)")]
    [InlineData(500, "The app could not reach the production endpoints. Check the server connection and try again.")]
    [InlineData(0, "The production request timed out.")]
    public void Overview_failures_show_their_reason(int status, string message)
    {
        SignIn("production.orders.view");
        Serve(() => []);
        Api.Fail(Workbench, status);
        var cut = Render<OverviewPage>();
        cut.WaitForAssertion(() => Assert.Equal(message, cut.Find(".screen-error span").TextContent));
    }
}
