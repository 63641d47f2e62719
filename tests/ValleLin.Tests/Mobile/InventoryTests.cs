/*
 * Exercises the manual inventory transfer by checking the command posted to the manual-transfers
 * route, both from the item browse page and through the transfer sheet on its own. The constructor
 * serves the location list and the bins of location 20 for every test. Fill chooses the
 * destination and reason, while each lot starts at its full on-hand quantity. A cold-chain refusal
 * leads into delegated authorization, whose token then carries a retry of the same command with
 * the same idempotency key.
 */
using Bunit;
using ValleLin.Core.Models;
using ValleLin.Mobile.Components;

namespace ValleLin.Tests.Mobile;

public sealed class InventoryTests : MobileTest
{
    private const string Transfer = "POST api/inventory-workflows/manual-transfers";
    /// <summary>
    /// Quantity precision 2 governs which typed quantities the sheet accepts.
    /// </summary>
    private static readonly Item Chicken = new() { ItemId = 5, ItemCode = "CHK-01", Name = "Chicken", QuantityPrecision = 2, DefaultUomCode = "KG" };
    /// <summary>
    /// Two lots of the same item; their Version values become each allocation's expectedLotVersion.
    /// </summary>
    private static readonly InventorySearchRow[] Lots =
    [
        new() { LotId = 31, ItemId = 5, LocationName = "Cooler A", BinCode = "A1", QtyOnHand = 12.5m, UomCode = "KG", Version = 2 },
        new() { LotId = 33, ItemId = 5, LocationName = "Cooler A", BinCode = "A2", QtyOnHand = 3m, UomCode = "KG", Version = 1 }
    ];

    /// <summary>
    /// Bin 7 is marked default even though bin 8 sorts first, so Fill's wait for "7" shows the
    /// default flag wins over sort order.
    /// </summary>
    public InventoryTests() => Api
        .On("GET api/locations", new object[]
        {
            new { locationId = 20, name = "Freezer B", effectiveStorageClass = "Frozen", isActive = true },
            new { locationId = 21, name = "Old dock", isActive = false }
        })
        .On("GET api/locationbins/20", new object[]
        {
            new { binId = 8, binCode = "F2", isActive = true, sortOrder = 1 },
            new { binId = 7, binCode = "F1", isDefault = true, isActive = true, sortOrder = 2 }
        });

    private IRenderedComponent<InventoryTransferSheet> Sheet(Action<ManualInventoryTransferResult>? transferred = null) =>
        Render<InventoryTransferSheet>(p => p.Add(x => x.Item, Chicken).Add(x => x.Lots, Lots)
            .Add(x => x.OnTransferred, result => transferred?.Invoke(result)));

    /// <summary>Chooses the destination (with its default bin) and the reason, leaving the quantities at full on-hand.</summary>
    private static void Fill<T>(IRenderedComponent<T> cut, string destination = "20", string reason = "Rotate stock") where T : Microsoft.AspNetCore.Components.IComponent
    {
        // Waits until the sheet's select is rendered before picking from it.
        cut.WaitForElement(".inventory-action-sheet select");
        // An empty destination skips both the pick and the bin wait, leaving the sheet without a
        // destination.
        if (destination != "")
        {
            cut.Find(".inventory-action-sheet select").Pick(destination);
            cut.WaitForAssertion(() => Assert.Equal("7", Field(cut, "Destination bin").GetAttribute("value")));
        }
        cut.Find(".inventory-action-sheet textarea").Pick(reason);
    }

    /// <summary>
    /// Reduces the submit button to "on" or "off" so Theory rows can state the expected state as
    /// text.
    /// </summary>
    private static string SubmitState(IRenderedComponent<InventoryTransferSheet> cut) =>
        cut.Find(".inventory-action-submit").HasAttribute("disabled") ? "off" : "on";

    [Fact]
    public void Item_browse_lists_lots_and_transfers_the_chosen_ones()
    {
        SignIn("master-data.items.view", "inventory.view", "inventory.transfer");
        // The lot search returns lot 31, lot 32 with no quantity, and lot 40 of another item. Only
        // one checkbox appears, so zero-quantity rows and rows for other items are left out.
        Api.On("GET api/items", new object[] { Chicken, new Item { ItemId = 6, ItemCode = "BEEF", Name = "Beef" } })
            .On("GET api/items/inventory-summary", new Dictionary<int, decimal> { [5] = 15.5m })
            .On("GET api/inventory/lots/search", new object[] { Lots[0], new InventorySearchRow { LotId = 32, ItemId = 5 }, new InventorySearchRow { LotId = 40, ItemId = 9, QtyOnHand = 4 } })
            .On(Transfer, new { idempotencyKey = "k", wasReplay = false });
        var cut = Render<ItemBrowsePage>();

        Click(cut, ".menu-row", "CHK-01");
        // The on-hand figure is the 15.5 from the inventory summary keyed by item id, not a sum of
        // the listed lots.
        Assert.Contains("On hand 15.5 KG", cut.Find(".menu-row.selected").TextContent);
        cut.WaitForElement(".inventory-transfer-lots input[type=checkbox]").Pick(true);
        Assert.Single(cut.FindAll(".inventory-transfer-lots input[type=checkbox]"));
        // The button text counts the lots that are checked.
        Click(cut, "button", "Transfer 1 lot");
        Fill(cut);
        Click(cut, ".inventory-action-submit");

        cut.WaitForAssertion(() => Assert.Equal("Transfer recorded.", cut.Find(".account-message").TextContent));
        // The sheet closes after a successful transfer.
        Assert.Empty(cut.FindAll(".inventory-action-sheet"));
        Assert.Equal("api/inventory/lots/search?q=CHK-01", Api.To("GET api/inventory/lots/search")[0].Path);
        var command = Api.To(Transfer).Single().Json;
        var line = command.GetProperty("lines")[0];
        var lot = line.GetProperty("allocations").EnumerateArray().Single();
        Assert.StartsWith("mobile-manual-transfer-", command.GetProperty("idempotencyKey").GetString());
        Assert.False(command.GetProperty("allowColdChainOverride").GetBoolean());
        // Item 5 goes to location 20 and its default bin 7, with the typed reason.
        Assert.Equal((5, 20, 7, "Rotate stock"), (line.GetProperty("itemId").GetInt32(), line.GetProperty("toLocationId").GetInt32(),
            line.GetProperty("toBinId").GetInt32(), line.GetProperty("reasonDetail").GetString()));
        // The allocation moves the whole 12.5 on hand of lot 31 and sends its version 2 as the
        // expected lot version.
        Assert.Equal((31, 12.5m, 2), (lot.GetProperty("lotId").GetInt32(), lot.GetProperty("quantity").GetDecimal(), lot.GetProperty("expectedLotVersion").GetInt32()));
    }

    [Fact]
    public void Cold_chain_refusal_opens_the_authorization_and_retries_with_the_delegated_token()
    {
        SignIn("inventory.transfer");
        // The transfer succeeds only under the delegated bearer, and the authorization route only
        // under the signed-in session token. The steps must therefore run in order: refuse,
        // authorize, retry.
        Api.On(Transfer, call => call.Bearer == "delegated-1"
                ? (200, new { idempotencyKey = "k" })
                : (403, new { detail = "Chicken must stay frozen.", requiredPermissions = new[] { "inventory.cold-chain.override" } }))
            .On("POST api/auth/delegated-authorizations", call => call.Bearer == "session-token" ? (200, new { token = "delegated-1" }) : (401, null));
        ManualInventoryTransferResult? result = null;
        var cut = Sheet(r => result = r);
        Fill(cut);
        Click(cut, ".inventory-action-submit");

        cut.WaitForAssertion(() => Assert.Equal("Chicken must stay frozen.", cut.Find(".cold-chain-violation span").TextContent));
        var sheet = ".delegated-authorization-sheet ";
        cut.Find(sheet + "input[type=text]").Pick("supervisor");
        cut.Find(sheet + "input[type=password]").Pick("2468");
        cut.Find(sheet + "textarea").Pick("Short move to blast freezer");
        Click(cut, sheet + ".inventory-action-submit");

        cut.WaitForAssertion(() => Assert.NotNull(result));
        // The authorization request names the permission listed in the refusal, plus the method
        // and path it is for.
        var approval = Api.To("POST api/auth/delegated-authorizations").Single().Json;
        Assert.Equal(("supervisor", "2468", "inventory.cold-chain.override", "POST", "/api/inventory-workflows/manual-transfers"),
            (approval.GetProperty("username").GetString(), approval.GetProperty("pin").GetString(), approval.GetProperty("permission").GetString(),
             approval.GetProperty("httpMethod").GetString(), approval.GetProperty("requestPath").GetString()));
        var (first, retry) = (Api.To(Transfer)[0], Api.To(Transfer)[1]);
        Assert.Equal(("session-token", false), (first.Bearer, first.Json.GetProperty("allowColdChainOverride").GetBoolean()));
        Assert.Equal(("delegated-1", true, "Short move to blast freezer"),
            (retry.Bearer, retry.Json.GetProperty("allowColdChainOverride").GetBoolean(), retry.Json.GetProperty("coldChainOverrideComment").GetString()));
        // The retry reuses the first attempt's idempotency key, so both attempts carry the same
        // key for one transfer.
        Assert.Equal(first.Json.GetProperty("idempotencyKey").GetString(), retry.Json.GetProperty("idempotencyKey").GetString());
    }

    /// <summary>
    /// Both lots start at full on hand (12.5 and 3), and 0.5 and 1 are also accepted. Submit is
    /// disabled for 0, for 12.51 (above on hand), for unparsable "x", and for a missing destination
    /// or a whitespace reason.
    /// </summary>
    [Theory]
    [InlineData("12.5", "3", "20", "Rotate stock", "on")]
    [InlineData("0.5", "1", "20", "Rotate stock", "on")]
    [InlineData("0", "3", "20", "Rotate stock", "off")]
    [InlineData("12.51", "3", "20", "Rotate stock", "off")]
    [InlineData("12.5", "x", "20", "Rotate stock", "off")]
    [InlineData("12.5", "3", "", "Rotate stock", "off")]
    [InlineData("12.5", "3", "20", " ", "off")]
    public void Transfer_submits_only_with_every_lot_within_on_hand_a_destination_and_a_reason(string first, string second, string destination, string reason, string submit)
    {
        SignIn("inventory.transfer");
        var cut = Sheet();
        Fill(cut, destination, reason);
        cut.FindAll(".inventory-transfer-quantity input")[0].Pick(first);
        cut.FindAll(".inventory-transfer-quantity input")[1].Pick(second);
        Assert.Equal(submit, SubmitState(cut));
    }

    /// <summary>
    /// Only 401 shows its raw code. For 403 a refresh message appears and no delegated sheet opens,
    /// and submit stays enabled for a retry.
    /// </summary>
    [Theory]
    [InlineData(401, "Server refused (401)")]
    [InlineData(403, "STORM could not complete this transfer. Refresh the inventory and try again.")]
    [InlineData(0, "The transfer request timed out. Retry with the same selections.")]
    public void Transfer_failures_keep_the_sheet_open_with_their_reason(int status, string message)
    {
        SignIn("inventory.transfer");
        Api.Fail(Transfer, status);
        var cut = Sheet();
        Fill(cut);
        Click(cut, ".inventory-action-submit");

        cut.WaitForAssertion(() => Assert.Equal(message, cut.Find(".inventory-action-sheet .screen-error span").TextContent));
        Assert.Empty(cut.FindAll(".delegated-authorization-sheet"));
        Assert.Equal("on", SubmitState(cut));
    }
}
