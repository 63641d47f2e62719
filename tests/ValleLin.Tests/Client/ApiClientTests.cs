/*
 * Exercises the HTTP clients against the in-memory FakeServer. Each test registers replies by
 * "VERB path", calls the clients, then checks the returned models and, through BodyOf, the exact
 * body each request sent. Later tests force one status and body with FakeServer.Always to cover
 * how failures become exceptions, how lenient reads log and return nothing, and how synchronous
 * calls avoid deadlock on a UI context. xUnit runs tests of one named collection one at a time,
 * which matters because one test replaces the static ApiClientBase.Logger.
 */
using System.Globalization;
using System.Net;
using System.Text;
using ValleLin.Client;
using ValleLin.Client.Workflows;
using ValleLin.Core.Enums;
using ValleLin.Core.Models;
using ValleLin.Core.Services;

namespace ValleLin.Tests.Client;

/// <summary>
/// Each group of clients sends its route and body and reads the reply back as the model; then the
/// error mapping every client shares.
/// </summary>
[Collection("ApiClientLogger")]
public class ApiClientTests
{
    /// <summary>Answers "VERB path" from the table; anything else is a 404.</summary>
    private static FakeServer Serve(params (string Request, string Reply)[] routes) =>
        new((method, path, _) => routes.FirstOrDefault(r => r.Request == $"{method} {path}") is { Request: not null } hit
            ? (HttpStatusCode.OK, hit.Reply)
            : (HttpStatusCode.NotFound, """{"detail":"no route"}"""));

    /// <summary>
    /// Single throws unless the request was sent exactly once, so every route checked here must be
    /// hit once and only once.
    /// </summary>
    private static string BodyOf(FakeServer server, string request) =>
        server.Requests.Single(r => $"{r.Method} {r.Path}" == request).Body;

    /// <summary>Runs the calls under a culture that writes decimals with a comma.</summary>
    private static void WithDecimalComma(Action calls)
    {
        // de-DE writes 2.5 as 2,5. A route registered with 2.5 matches only if the client formats
        // numbers with the invariant culture, and finally restores the culture even when an assert
        // fails.
        var culture = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = CultureInfo.GetCultureInfo("de-DE");
        try { calls(); }
        finally { CultureInfo.CurrentCulture = culture; }
    }

    [Fact]
    public void Master_data_clients()
    {
        // The routes hold escaped paths: A/1 must arrive as A%2F1 and "12 34" as 12%2034. The
        // bag-to-lb factor reply is empty.
        var server = Serve(
            ("GET api/items/by-code/A%2F1", """{"itemId":5,"itemCode":"A/1","name":"Flour"}"""),
            ("GET api/vendors", """[{"vendorId":3,"name":"Mill","isActive":true}]"""),
            ("POST api/vendors", ""),
            ("GET api/vendor-contacts?vendorId=3&includeInactive=true", "[{},{}]"),
            ("DELETE api/barcodes/12%2034", ""),
            ("GET api/unit-conversions?itemId=5", """[{"conversionId":1,"itemId":5,"fromUom":"bag","toUom":"kg","factor":25}]"""),
            ("GET api/unit-conversions/factor?from=bag&to=kg&itemId=5", "25"),
            ("GET api/unit-conversions/factor?from=bag&to=lb", ""),
            ("POST api/unit-conversions/convert", "50"));
        var http = server.Client();
        var conversions = new UnitConversionServiceApiClient(http);

        var item = new ItemApiClient(http).GetByItemCode("A/1");
        Assert.Equal((5, "Flour"), (item.ItemId, item.Name));
        Assert.Equal("Mill", new VendorApiClient(http).GetAll().Single().Name);
        new VendorApiClient(http).Save(new Vendor { VendorId = 3, Name = "Mill 2" });
        Assert.Equal(2, new VendorContactApiClient(http).GetByVendor(3, includeInactive: true).Count);
        new BarcodesApiClient(http).Delete("12 34");
        Assert.Equal(25m, new UnitConversionApiClient(http).GetForItem(5).Single().Factor);
        // bag to kg with item 5 reads 25. bag to lb without an item uses a route with no itemId
        // part, and its empty reply makes CanConvert false.
        Assert.Equal((25m, false), (conversions.GetFactor("bag", "kg", 5), conversions.CanConvert("bag", "lb")));
        // The server's reply, 50, is returned as given; it matches 2 bags times a factor of 25.
        Assert.Equal(50m, conversions.Convert(2m, "bag", "kg", 5));

        Assert.Contains("\"vendorId\":3,", BodyOf(server, "POST api/vendors"));
        Assert.Contains("\"name\":\"Mill 2\"", BodyOf(server, "POST api/vendors"));
        // The anonymous body keeps property order and camelCase, and 2m is written as 2.
        Assert.Equal("""{"quantity":2,"fromUom":"bag","toUom":"kg","itemId":5}""", BodyOf(server, "POST api/unit-conversions/convert"));
    }

    [Fact]
    public async Task Production_and_recipe_clients()
    {
        var server = Serve(
            ("POST api/recipes", """{"recipeId":12,"recipeNumber":1012}"""),
            ("POST api/production", """{"productionOrderId":40,"docNum":7,"version":2,"warnings":null}"""),
            ("GET api/production/40", """{"productionOrderId":40,"status":"Released"}"""),
            ("GET api/production/template?code=BREAD&qty=2.5", """{"itemCode":"BREAD"}"""),
            ("POST api/inventory-workflows/production-runs/start", """{"wasReplay":true,"idempotencyKey":"run-0001"}"""),
            ("POST api/inventory-workflows/production-completions", """{"outputLotId":77,"completedQuantity":10}"""));
        var http = server.Client();
        var recipe = new Recipe { Name = "Bread", YieldQty = 1m };
        var order = new ProductionOrder { ItemCode = "BREAD", Warnings = ["old"] };
        IProductionWorkflowApiClient runs = new InventoryWorkflowApiClient(http);

        // Save writes the reply back into the object passed in, so recipe gets RecipeId 12 and
        // RecipeNumber 1012.
        new RecipeApiClient(http).Save(recipe);
        new ProductionApiClient(http).Save(order);
        var started = await runs.StartProductionRunAsync(new() { ProductionOrderId = 40, ExpectedOrderVersion = 2, IdempotencyKey = "run-0001" });
        var completed = await runs.CompleteProductionAsync(new() { ProductionOrderId = 40, ProducedQuantity = 10m });

        Assert.Equal((12, 1012), (recipe.RecipeId, recipe.RecipeNumber));
        // The reply's null warnings leave an empty list, not the old entry, so Count is 0.
        Assert.Equal((40, 7, 2, 0), (order.ProductionOrderId, order.DocNum, order.Version, order.Warnings.Count));
        Assert.Equal("Released", new ProductionApiClient(http).GetById(40)!.Status);
        // Under de-DE the quantity must still be sent as qty=2.5, or the route would not match and
        // the call would fail.
        WithDecimalComma(() => Assert.Equal("BREAD", new ProductionApiClient(http).CreateTemplateFromRecipe("BREAD", 2.5m)!.ItemCode));
        Assert.Equal((true, "run-0001"), (started.WasReplay, started.IdempotencyKey));
        Assert.Equal(77, completed.OutputLotId);
        // The start command is sent as camelCase JSON with its ids and expected version.
        Assert.Contains("\"productionOrderId\":40", BodyOf(server, "POST api/inventory-workflows/production-runs/start"));
        Assert.Contains("\"expectedOrderVersion\":2", BodyOf(server, "POST api/inventory-workflows/production-runs/start"));
    }

    [Fact]
    public void Inventory_and_inventory_workflow_clients()
    {
        var server = Serve(
            ("POST api/inventory/receive", "31"),
            ("POST api/inventory/transactions", """[{},{}]"""),
            ("GET api/commitments/total/5?asOf=2024-03-01", "12.5"),
            ("GET api/inventory/availability/5?needDate=2024-03-01", """{"itemId":5,"qtyOnHand":40}"""),
            ("POST api/inventory-workflows/manual-transfers", """{"idempotencyKey":"move-0001","lines":[{"lineNumber":1,"transferredQuantity":2}]}"""));
        var http = server.Client();
        var commitments = new InventoryCommitmentApiClient(http);

        // The receive call returns the number in the reply, 31.
        Assert.Equal(31, new InventoryApiClient(http).ReceiveIntoLot(new ItemLot { ItemId = 5, QtyOnHand = 3m }, TransactionReason.Purchase, referenceId: "PO-9"));
        Assert.Equal(2, new InventoryApiClient(http).GetTransactions(new TransactionQuery()).Count);
        // The time of day is dropped: the afternoon timestamp still matches the route that carries
        // only the date in asOf.
        Assert.Equal(12.5m, commitments.GetTotalCommitted(5, new DateTime(2024, 3, 1, 15, 0, 0)));
        Assert.Equal(40m, commitments.GetAvailability(5, new DateTime(2024, 3, 1)).QtyOnHand);
        // This client refuses order commitments locally with NotSupportedException.
        Assert.Throws<NotSupportedException>(() => commitments.CreateForOrder(1, []));
        var moved = new InventoryWorkflowApiClient(http).TransferManualInventory(new() { IdempotencyKey = "move-0001" });
        Assert.Equal(2m, moved.Lines.Single().TransferredQuantity);

        var receipt = BodyOf(server, "POST api/inventory/receive");
        // The receipt body wraps the lot, with lotId 0 for a new lot, beside a reference of type
        // Receive, the given reference id and a ctx object.
        Assert.Contains("\"lot\":{\"lotId\":0,\"itemId\":5,", receipt);
        Assert.Contains("\"referenceType\":\"Receive\",\"referenceId\":\"PO-9\"", receipt);
        Assert.Contains("\"ctx\":{", receipt);
    }

    [Fact]
    public void Purchasing_clients()
    {
        var server = Serve(
            ("POST api/purchase-orders/9/submit?expectedVersion=3&changedBy=ann%20b", """{"poId":9,"version":4}"""),
            ("POST api/purchase-orders/9/attachments", """{"documentRecordId":2,"fileName":"a.pdf"}"""),
            ("GET api/purchase-orders/9/attachments/2/content", "PDF"),
            ("DELETE api/purchase-orders/9/attachments/2", ""),
            ("PUT api/purchase-orders/lines/5/received?qty=0.5", ""),
            ("PUT api/purchase-orders/lines/5/received?qty=2.5&actualCost=1.25", ""));
        var http = server.Client();
        var attachments = new PurchaseOrderAttachmentApiClient(http);
        // Both calls run under de-DE, so 0.5, 2.5 and 1.25 must keep their dots. The blank last
        // argument of the second call adds nothing to the route.
        WithDecimalComma(() =>
        {
            new PurchaseOrderApiClient(http).UpdateLineReceived(5, 0.5m);
            new PurchaseOrderApiClient(http).UpdateLineReceived(5, 2.5m, 1.25m, " ");
        });

        // "ann b" is escaped as ann%20b in changedBy; the submit reply returns version 4.
        Assert.Equal(4, new PurchaseOrderApiClient(http).Submit(9, 3, "ann b").Version);
        Assert.Equal(2, attachments.Upload(9, Encoding.UTF8.GetBytes("%PDF"), "a.pdf", "application/pdf", null, " ").DocumentRecordId);
        Assert.Equal("PDF", Encoding.UTF8.GetString(attachments.Download(9, 2)));
        attachments.DeleteAttachment(9, 2);

        // Submit sends everything in the query, so its body is empty.
        Assert.Equal("", BodyOf(server, "POST api/purchase-orders/9/submit?expectedVersion=3&changedBy=ann%20b"));
        var form = BodyOf(server, "POST api/purchase-orders/9/attachments");
        // The multipart form carries the file name and vendor_document, and the blank last
        // argument of the first upload adds no notes field.
        Assert.Contains("filename=a.pdf", form);
        Assert.Contains("vendor_document", form);
        Assert.DoesNotContain("name=notes", form);
        // Order 8 has no route, so the 404 reply with detail "no route" becomes an
        // InvalidOperationException carrying that text.
        Assert.Equal("no route", Assert.Throws<InvalidOperationException>(() =>
            attachments.Upload(8, [1], "b.pdf", "application/pdf", "invoice", null)).Message);
    }

    [Fact]
    public void Sales_clients()
    {
        var server = Serve(
            ("POST api/salesorders", """{"soId":14,"soNumber":500}"""),
            ("POST api/salesorders/14/confirm?by=ann", ""),
            ("GET api/salesorders/search?q=x%20y&status=Open", """[{"soId":14,"status":"Open"}]"""),
            ("GET api/customers/active", "[{}]"));
        var http = server.Client();
        var orders = new SalesOrderApiClient(http);
        var order = new SalesOrder { CustomerName = "Cafe" };

        orders.Save(order);
        orders.Confirm(14, "ann");

        // Only SoId comes back from the save reply; SoNumber stays 0 even though the reply carries
        // 500.
        Assert.Equal((14, 0), (order.SoId, order.SoNumber));
        // The search text is escaped, so x y travels as x%20y.
        Assert.Equal("Open", orders.Search("x y", "Open").Single().Status);
        Assert.Single(new CustomerApiClient(http).GetAllActive());
        Assert.Contains("\"customerName\":\"Cafe\"", BodyOf(server, "POST api/salesorders"));
        Assert.Equal("", BodyOf(server, "POST api/salesorders/14/confirm?by=ann"));
    }

    [Fact]
    public void Label_and_printing_clients()
    {
        var server = Serve(
            ("POST api/labelbatches", """{"labelBatchId":5,"batchCode":"LB-5"}"""),
            ("POST api/labelbatches/validate-consume", "{}"),
            ("POST api/printjobs", """{"printJobId":6}"""),
            ("GET api/printjobs/status/Queued", """[{"printJobId":6}]"""));
        var http = server.Client();
        var batch = new LabelBatch();

        // Create returns the new id and also copies BatchCode from the reply into the batch.
        Assert.Equal(5, new LabelBatchApiClient(http).Create(batch));
        Assert.Equal("LB-5", batch.BatchCode);
        Assert.NotNull(new LabelBatchApiClient(http).ValidateForConsume("LB-5", 2));
        Assert.Equal(6, new PrintJobApiClient(http).Create(new PrintJob()));
        Assert.Equal(6, new PrintJobApiClient(http).GetByStatus("Queued").Single().PrintJobId);
        // ValidateForConsume sends the batch code and revision 2, with the BOM revision as an
        // empty string.
        Assert.Equal("""{"batchCode":"LB-5","currentTemplateRevision":2,"currentBomRevision":""}""",
            BodyOf(server, "POST api/labelbatches/validate-consume"));
    }

    [Fact]
    public async Task User_access_settings_and_notification_clients()
    {
        var server = Serve(
            ("GET api/users/4", """{"userId":4,"username":"ann"}"""),
            ("PUT api/access/users/4/roles", ""),
            ("GET api/access/users/4/has-permission?code=inventory.view", "true"),
            ("PUT api/settings/ui/grid%20theme", ""),
            ("GET api/settings/ui/grid%20theme", "\"dark\""),
            ("GET api/notifications/inbox?unreadOnly=true&limit=1", """{"unreadCount":3,"notifications":[{"title":"PO late"}]}"""),
            ("POST api/notifications/read-all", "3"),
            ("GET api/profile", """{"username":"ann","profileVersion":2}"""),
            ("POST api/profile/pin", ""),
            ("GET api/upc-lookup/0123?provider=ALL", "{}"),
            ("GET api/admin/export?mode=schema", "CREATE TABLE x;"));
        var http = server.Client();
        var access = new AccessApiClient(http);
        var settings = new UiSettingsApiClient(http);
        var inbox = new UserNotificationApiClient(http);

        Assert.Equal("ann", new UserApiClient(http).GetById(4).Username);
        access.SetUserRoles(4, [1, 2], 9);
        Assert.True(access.HasPermission(4, "inventory.view"));
        Assert.False(access.IsUserActive(4));
        settings.Save("grid theme", "dark");
        // The saved setting reads back as dark; the unregistered key gets the 404 reply and reads
        // as an empty string.
        Assert.Equal(("dark", ""), (settings.Get("grid theme"), settings.GetSetting("missing")));
        // Asks for one unread notification; the reply still reports 3 unread in total.
        var unread = inbox.GetInbox(unreadOnly: true, 1);
        Assert.Equal((3, "PO late"), (unread.UnreadCount, unread.Notifications.Single().Title));
        Assert.Equal(3, inbox.MarkAllRead());
        Assert.Equal(2, new UserProfileApiClient(http).GetCurrent().ProfileVersion);
        new UserProfileApiClient(http).ChangeCurrentPin(new() { CurrentPin = "1111", NewPin = "2222" });
        Assert.NotNull(await new UpcLookupApiClient(http).LookupBarcodeAsync("0123"));
        // The export comes back as raw bytes of the reply text.
        Assert.Equal("CREATE TABLE x;", Encoding.UTF8.GetString(new AdminApiClient(http).ExportSql("schema")));

        // The role ids and the assigning user go out as one JSON object.
        Assert.Equal("""{"roleIds":[1,2],"assignedByUserId":9}""", BodyOf(server, "PUT api/access/users/4/roles"));
        // A string setting is sent as a JSON string, quotes included.
        Assert.Equal("\"dark\"", BodyOf(server, "PUT api/settings/ui/grid%20theme"));
        Assert.Equal("""{"currentPin":"1111","newPin":"2222"}""", BodyOf(server, "POST api/profile/pin"));
    }

    /// <summary>
    /// A 403 becomes ApiPermissionDeniedException. Its message is the reply's detail, and its
    /// RequiredPermissions drop blank entries, so the blank second permission disappears.
    /// </summary>
    [Fact]
    public async Task Refused_write_carries_the_server_text_and_required_permissions()
    {
        var http = FakeServer.Always(HttpStatusCode.Forbidden,
            """{"detail":"Cold-chain move needs approval.","requiredPermissions":["inventory.cold-chain.override"," "]}""").Client();

        var error = await Assert.ThrowsAsync<ApiPermissionDeniedException>(() =>
            new InventoryWorkflowApiClient(http).TransferManualInventoryAsync(new() { IdempotencyKey = "move-0001" }));

        Assert.Equal("Cold-chain move needs approval.", error.Message);
        Assert.Equal(["inventory.cold-chain.override"], error.RequiredPermissions);
    }

    /// <summary>
    /// Each row maps a status to an exception type: 401 to UnauthorizedAccessException with the
    /// detail, 409 reading an error field, a 500 with a plain-text body trimmed, and an empty 502
    /// getting a generated message with the code and its name.
    /// </summary>
    [Theory]
    [InlineData(HttpStatusCode.Unauthorized, """{"title":"Unauthorized","detail":"Session expired."}""", typeof(UnauthorizedAccessException), "Session expired.")]
    [InlineData(HttpStatusCode.Conflict, """{"error":"Order version changed."}""", typeof(InvalidOperationException), "Order version changed.")]
    [InlineData(HttpStatusCode.InternalServerError, "  Database offline  ", typeof(HttpRequestException), "Database offline")]
    [InlineData(HttpStatusCode.BadGateway, "", typeof(HttpRequestException), "The server answered 502 (BadGateway).")]
    public async Task Failed_writes_map_the_status_and_carry_the_server_detail(HttpStatusCode status, string body, Type expected, string message)
    {
        var http = FakeServer.Always(status, body).Client();

        var error = await Record.ExceptionAsync(() => new InventoryWorkflowApiClient(http).StartProductionRunAsync(new()));

        Assert.IsType(expected, error);
        Assert.Equal(message, error!.Message);
    }

    [Fact]
    public void Failed_lenient_read_is_logged_and_reads_as_nothing()
    {
        var lines = new List<(string Level, string Message)>();
        // The logger swap is global. Lines are added under a lock, and the assert below keeps only
        // customer messages, since other calls may log too.
        ApiClientBase.Logger = (level, message) => { lock (lines) lines.Add((level, message)); };
        var customers = new CustomerApiClient(FakeServer.Always(HttpStatusCode.InternalServerError, """{"detail":"Database offline."}""").Client());

        // A failed list read returns an empty list and a failed single read returns null; neither
        // throws.
        Assert.Empty(customers.GetAll());
        Assert.Null(customers.GetById(1));

        // Each failure logs once at Error as "GET path failed: detail", in call order.
        Assert.Equal(
            [("Error", "GET api/customers failed: Database offline."), ("Error", "GET api/customers/1 failed: Database offline.")],
            lines.Where(l => l.Message.Contains("api/customers")));
    }

    [Fact]
    public void Sync_calls_finish_under_a_ui_context_and_rethrow_the_original_exception()
    {
        List<Vendor>? vendors = null;
        Exception? error = null;
        var ui = new Thread(() =>
        {
            // A UI context that never gets to run posted work: anything resuming on it would hang.
            SynchronizationContext.SetSynchronizationContext(new BlockedUiContext());
            // The client call blocks this thread; it can only finish if no continuation needs the
            // blocked context.
            vendors = new VendorApiClient(Serve(("GET api/vendors", "[{\"vendorId\":1}]")).Client()).GetAll();
            // A 403 from a synchronous call must surface as ApiPermissionDeniedException itself,
            // not wrapped in AggregateException.
            error = Record.Exception(() => new TemporaryRoleApiClient(FakeServer.Always(HttpStatusCode.Forbidden, "{}").Client()).GetMyOverview());
        });
        ui.Start();

        // A Join that times out means a call hung waiting on the blocked context.
        Assert.True(ui.Join(TimeSpan.FromSeconds(10)));
        Assert.Single(vendors!);
        Assert.IsType<ApiPermissionDeniedException>(error);
    }

    /// <summary>
    /// Post silently drops the callback, so any continuation sent to this context never runs.
    /// </summary>
    private sealed class BlockedUiContext : SynchronizationContext
    {
        public override void Post(SendOrPostCallback d, object? state) { }
    }
}
