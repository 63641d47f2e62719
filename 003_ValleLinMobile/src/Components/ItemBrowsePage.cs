/*
 * Builds its markup by hand in BuildRenderTree. LoadAsync fills the item list and the on-hand
 * totals; the page then shows loading, an error, an empty state or the filtered rows. Tapping a
 * row runs SelectItemAsync, which loads that item's lots into the expanded row that BuildLots
 * draws. ChooseLot edits a set of chosen lot ids, and ChosenLots turns that set back into rows for
 * InventoryTransferSheet. When the sheet reports a transfer, TransferredAsync reloads the page and
 * reopens the same item. Each load clears its own error first and its loading flag in finally.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using ValleLin.Core.Helpers;
using ValleLin.Core.Models;
using ValleLin.Mobile.Services;

namespace ValleLin.Mobile.Components;

/// <summary>
/// Inventory overview: active items with their on-hand totals; tapping an item lists its lots by
/// location and bin. With transfer permission, chosen lots open the transfer sheet.
/// </summary>
public class ItemBrowsePage : ComponentBase
{
    [Parameter] public EventCallback OnBack { get; set; }
    [Inject] private MobileApiService Api { get; set; } = default!;
    [Inject] private MobileSession Session { get; set; } = default!;

    private IReadOnlyList<Item> _items = Array.Empty<Item>();
    /// <summary>
    /// Keyed by ItemId. An item with no entry reads as zero through GetValueOrDefault, so an item
    /// without stock still shows a row.
    /// </summary>
    private Dictionary<int, decimal> _totals = new();
    private string _search = string.Empty;
    /// <summary>
    /// Starts true so the first render, before OnInitializedAsync finishes, shows the spinner
    /// instead of the empty state.
    /// </summary>
    private bool _loading = true;
    private string? _error;
    /// <summary>
    /// At most one item is open at a time, and _lots always belongs to it.
    /// </summary>
    private Item? _selectedItem;
    private IReadOnlyList<InventorySearchRow> _lots = Array.Empty<InventorySearchRow>();
    /// <summary>
    /// Holds LotIds rather than rows, so the checkboxes survive re-renders. It is cleared whenever
    /// the selection changes, so choices never carry over to another item.
    /// </summary>
    private readonly HashSet<int> _chosenLotIds = new();
    private bool _lotsLoading;
    private string? _lotsError;
    private string? _message;
    /// <summary>
    /// The sheet renders only while this is true and an item is still selected.
    /// </summary>
    private bool _transferOpen;

    /// <summary>
    /// Read on every render. Without the permission no checkboxes or transfer button appear, so the
    /// set of chosen ids stays empty.
    /// </summary>
    private bool CanTransfer => Session.HasPermission("inventory.transfer");

    /// <summary>
    /// Matches the code or the name, ignoring case; an empty search shows every item.
    /// </summary>
    private IEnumerable<Item> FilteredItems => string.IsNullOrWhiteSpace(_search)
        ? _items
        : _items.Where(item => item.ItemCode.Contains(_search.Trim(), StringComparison.OrdinalIgnoreCase)
            || item.Name.Contains(_search.Trim(), StringComparison.OrdinalIgnoreCase));

    /// <summary>
    /// Rebuilt from _lots on each read, so the rows keep the list's location and bin order and an
    /// id no longer in _lots drops out.
    /// </summary>
    private IReadOnlyList<InventorySearchRow> ChosenLots => _lots.Where(lot => _chosenLotIds.Contains(lot.LotId)).ToList();

    /// <summary>
    /// Sequence numbers are constants tied to their place in the code, which lets the renderer
    /// match old and new trees. The loop reuses 38 to 59 for every row, so they must never be
    /// computed or shifted per item.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "section");
        builder.AddAttribute(1, "class", "page-stack");

        builder.OpenElement(2, "button");
        builder.AddAttribute(3, "class", "back-button");
        builder.AddAttribute(4, "type", "button");
        builder.AddAttribute(5, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnBack));
        builder.OpenComponent<MaterialIcon>(6);
        builder.AddComponentParameter(7, "Name", "back");
        builder.CloseComponent();
        builder.AddContent(8, " Inventory");
        builder.CloseElement();

        builder.AddMarkupContent(9, "<div class=\"page-intro\"><div><span class=\"kicker\">Inventory overview</span>\n            <h1>Items</h1></div>\n        <span class=\"live-pill\">Live API</span></div>");

        builder.OpenElement(10, "label");
        builder.AddAttribute(11, "class", "production-search");
        builder.OpenComponent<MaterialIcon>(12);
        builder.AddComponentParameter(13, "Name", "search");
        builder.CloseComponent();
        builder.OpenElement(14, "input");
        builder.AddAttribute(15, "type", "search");
        builder.AddAttribute(16, "placeholder", "Search item code or name");
        builder.AddAttribute(17, "aria-label", "Search items");
        // Binding value to _search through oninput re-filters on every keystroke.
        // SetUpdatesAttributeName tells the renderer that this event changes value, so the box is
        // not reset while typing.
        builder.AddAttribute(18, "value", BindConverter.FormatValue(_search));
        builder.AddAttribute(19, "oninput", EventCallback.Factory.CreateBinder(this, value => _search = value, _search));
        builder.SetUpdatesAttributeName("value");
        builder.CloseElement();
        builder.CloseElement();

        // Set only after a transfer and cleared when another item is tapped, so the success note
        // sits above the list until then.
        if (!string.IsNullOrWhiteSpace(_message))
        {
            builder.OpenElement(20, "div");
            builder.AddAttribute(21, "class", "account-message success");
            builder.AddAttribute(22, "role", "status");
            builder.AddContent(23, _message);
            builder.CloseElement();
        }

        // Only one branch renders. The empty state also covers a search that matches nothing:
        // typing zz hides every row whose code and name lack it.
        if (_loading)
        {
            builder.AddMarkupContent(24, "<div class=\"loading-state\"><span class=\"spinner\"></span><span>Loading items…</span></div>");
        }
        else if (!string.IsNullOrWhiteSpace(_error))
        {
            builder.OpenElement(25, "div");
            builder.AddAttribute(26, "class", "screen-error");
            builder.AddAttribute(27, "role", "alert");
            builder.AddMarkupContent(28, "<strong>Items could not be loaded</strong>\n            ");
            builder.OpenElement(29, "span");
            builder.AddContent(30, _error);
            builder.CloseElement();
            builder.OpenElement(31, "button");
            builder.AddAttribute(32, "type", "button");
            // Retry runs the same LoadAsync, which clears the error and shows the spinner again.
            builder.AddAttribute(33, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, LoadAsync));
            builder.AddContent(34, "Try again");
            builder.CloseElement();
            builder.CloseElement();
        }
        else if (!FilteredItems.Any())
        {
            builder.AddMarkupContent(35, "<div class=\"empty-state\"><strong>No matching items</strong>\n            <span>Active items from the server appear here.</span></div>");
        }
        else
        {
            builder.OpenElement(36, "div");
            builder.AddAttribute(37, "class", "menu-group");
            foreach (var item in FilteredItems)
            {
                // Compares ItemId rather than the reference, so the row stays open after a reload
                // hands over new Item objects.
                var selected = _selectedItem?.ItemId == item.ItemId;
                builder.OpenElement(38, "button");
                builder.AddAttribute(39, "class", selected ? "menu-row selected" : "menu-row");
                builder.AddAttribute(40, "type", "button");
                builder.AddAttribute(41, "aria-expanded", selected ? "true" : "false");
                // The lambda captures this row's item; tapping the row that is already open closes
                // it inside SelectItemAsync.
                builder.AddAttribute(42, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SelectItemAsync(item)));
                builder.OpenElement(43, "span");
                builder.AddAttribute(44, "class", "menu-icon");
                builder.OpenComponent<MaterialIcon>(45);
                builder.AddComponentParameter(46, "Name", "inventory");
                builder.CloseComponent();
                builder.CloseElement();
                builder.OpenElement(47, "span");
                builder.OpenElement(48, "strong");
                builder.AddContent(49, item.ItemCode);
                builder.AddMarkupContent(50, " · ");
                builder.AddContent(51, item.Name);
                builder.CloseElement();
                builder.OpenElement(52, "small");
                builder.AddContent(53, "On hand ");
                // Formats with the item's QuantityPrecision, and a missing total is passed as
                // zero.
                builder.AddContent(54, QuantityPrecisionHelper.FormatForInput(_totals.GetValueOrDefault(item.ItemId), item.QuantityPrecision));
                builder.AddContent(55, " ");
                builder.AddContent(56, item.DefaultUomCode);
                builder.CloseElement();
                builder.CloseElement();
                builder.OpenComponent<MaterialIcon>(57);
                builder.AddComponentParameter(58, "Name", "chevron");
                builder.AddComponentParameter(59, "CssClass", "row-chevron");
                builder.CloseComponent();
                builder.CloseElement();

                if (selected)
                {
                    // The region gives BuildLots its own sequence space, so its numbers starting
                    // at 0 cannot clash with this loop's numbers.
                    builder.OpenRegion(60);
                    BuildLots(builder, item);
                    builder.CloseRegion();
                }
            }
            builder.CloseElement();
        }

        builder.CloseElement();

        // Rendered after the section rather than inside the list, and handed ChosenLots as they
        // stand at this render.
        if (_transferOpen && _selectedItem is not null)
        {
            builder.OpenComponent<InventoryTransferSheet>(61);
            builder.AddComponentParameter(62, "Item", _selectedItem);
            builder.AddComponentParameter(63, "Lots", ChosenLots);
            // Cancel only hides the sheet; the chosen lots stay chosen for another try.
            builder.AddComponentParameter(64, "OnCancel", EventCallback.Factory.Create(this, () => _transferOpen = false));
            builder.AddComponentParameter(65, "OnTransferred", EventCallback.Factory.Create<ManualInventoryTransferResult>(this, TransferredAsync));
            builder.CloseComponent();
        }
    }

    /// <summary>
    /// The lots of the selected item, each with its location, bin and quantity; with transfer
    /// permission each can be chosen for the transfer sheet.
    /// </summary>
    private void BuildLots(RenderTreeBuilder builder, Item item)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "inventory-transfer-lots");
        // Loading, error, empty and the list are exclusive here too; the empty state also covers
        // lots that all hold zero, since SelectItemAsync filters them out.
        if (_lotsLoading)
        {
            builder.AddMarkupContent(2, "<div class=\"loading-state compact\"><span class=\"spinner\"></span><span>Loading lots…</span></div>");
        }
        else if (!string.IsNullOrWhiteSpace(_lotsError))
        {
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "screen-error");
            builder.AddAttribute(5, "role", "alert");
            builder.AddContent(6, _lotsError);
            builder.CloseElement();
        }
        else if (_lots.Count == 0)
        {
            builder.AddMarkupContent(7, "<div class=\"empty-state compact\"><span>No lots on hand</span></div>");
        }
        else
        {
            foreach (var lot in _lots)
            {
                builder.OpenElement(8, "label");
                if (CanTransfer)
                {
                    builder.OpenElement(9, "input");
                    builder.AddAttribute(10, "type", "checkbox");
                    // The checked state comes from the set, so a re-render keeps each box in step
                    // with what was chosen.
                    builder.AddAttribute(11, "checked", _chosenLotIds.Contains(lot.LotId));
                    // The lambda captures this lot, so each checkbox edits only its own id.
                    builder.AddAttribute(12, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, args => ChooseLot(lot, args)));
                    builder.CloseElement();
                }
                builder.OpenElement(13, "span");
                builder.OpenElement(14, "strong");
                builder.AddContent(15, "Lot ");
                builder.AddContent(16, lot.LotId);
                builder.AddContent(17, string.IsNullOrWhiteSpace(lot.BatchNumber) ? string.Empty : " · " + lot.BatchNumber);
                builder.CloseElement();
                builder.OpenElement(18, "small");
                builder.AddContent(19, lot.LocationName);
                builder.AddMarkupContent(20, " · ");
                builder.AddContent(21, string.IsNullOrWhiteSpace(lot.BinCode) ? "Unbinned" : lot.BinCode);
                // The UTC expiry is turned to the device's local time first, then written as short
                // month, day and four-digit year; a lot without an expiry adds nothing.
                builder.AddContent(22, lot.ExpirationDateUtc is { } expires ? " · expires " + expires.ToLocalTime().ToString("MMM d, yyyy") : string.Empty);
                builder.CloseElement();
                builder.CloseElement();
                builder.OpenElement(23, "span");
                builder.AddAttribute(24, "class", "inventory-transfer-quantity");
                // Lot quantities use the item's precision, so all rows of one item round alike.
                builder.AddContent(25, QuantityPrecisionHelper.FormatForInput(lot.QtyOnHand, item.QuantityPrecision));
                builder.AddContent(26, " ");
                builder.AddContent(27, lot.UomCode);
                builder.CloseElement();
                builder.CloseElement();
            }

            if (CanTransfer)
            {
                builder.OpenElement(28, "button");
                builder.AddAttribute(29, "class", "storm-button primary");
                builder.AddAttribute(30, "type", "button");
                // Disabled while nothing is chosen, so the sheet never opens with no lots.
                builder.AddAttribute(31, "disabled", _chosenLotIds.Count == 0);
                builder.AddAttribute(32, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => _transferOpen = true));
                builder.OpenComponent<MaterialIcon>(33);
                builder.AddComponentParameter(34, "Name", "transfer");
                builder.CloseComponent();
                builder.OpenElement(35, "span");
                // One chosen lot gives "Transfer 1 lot"; three give "Transfer 3 lots".
                builder.AddContent(36, _chosenLotIds.Count == 0 ? "Choose lots to transfer" : $"Transfer {_chosenLotIds.Count} lot{(_chosenLotIds.Count == 1 ? string.Empty : "s")}");
                builder.CloseElement();
                builder.CloseElement();
            }
        }
        builder.CloseElement();
    }

    /// <summary>
    /// Blazor renders once before this task finishes and again when it completes, which is when the
    /// loaded items first appear.
    /// </summary>
    protected override Task OnInitializedAsync()
    {
        return LoadAsync();
    }

    /// <summary>
    /// Items and totals load in parallel; on failure the previous values stay.
    /// </summary>
    private async Task LoadAsync()
    {
        _loading = true;
        _error = null;
        try
        {
            // Both requests start before any await, so they run concurrently. If either fails,
            // awaiting WhenAll throws and neither field is assigned.
            var itemsTask = Api.GetActiveItemsAsync();
            var totalsTask = Api.GetInventorySummaryAsync();
            await Task.WhenAll(itemsTask, totalsTask);
            // Sorted by code ignoring case, so a-2 comes before B-1.
            _items = (await itemsTask).OrderBy(item => item.ItemCode, StringComparer.OrdinalIgnoreCase).ToArray();
            _totals = await totalsTask;
        }
        catch (Exception ex)
        {
            // Access errors keep the server's text; the other failures get a fixed sentence from
            // FriendlyMessage.
            _error = FriendlyMessage(ex);
        }
        finally
        {
            // Runs on success and failure alike, so the spinner never stays after an error.
            _loading = false;
        }
    }

    /// <summary>
    /// Tapping the open item closes it. The lot search matches text, so its rows are narrowed to
    /// this item's lots that still hold stock.
    /// </summary>
    private async Task SelectItemAsync(Item item)
    {
        // The reset runs before the toggle check, so closing an item also drops its lots, choices,
        // lot error and message.
        _chosenLotIds.Clear();
        _lots = Array.Empty<InventorySearchRow>();
        _lotsError = null;
        _message = null;
        if (_selectedItem?.ItemId == item.ItemId)
        {
            _selectedItem = null;
            return;
        }

        _selectedItem = item;
        // Set before the await so the expanded row shows its spinner during the search.
        _lotsLoading = true;
        try
        {
            // The search runs on the item's code text, so its results need the filter below.
            var lots = await Api.SearchInventoryLotsAsync(item.ItemCode);
            // A response for an item that is no longer open is dropped.
            if (_selectedItem?.ItemId != item.ItemId)
            {
                return;
            }
            // Keeps only rows of this ItemId that still hold stock; a search for A1 that also
            // returns lots of A10 drops them. Rows sort by location, then bin, ignoring case; a
            // missing or empty bin sorts first within its location.
            _lots = lots.Where(lot => lot.ItemId == item.ItemId && lot.QtyOnHand > 0)
                .OrderBy(lot => lot.LocationName, StringComparer.OrdinalIgnoreCase)
                .ThenBy(lot => lot.BinCode, StringComparer.OrdinalIgnoreCase)
                .ToArray();
        }
        catch (Exception ex)
        {
            // Only the lot area shows this error; the item list stays usable.
            _lotsError = FriendlyMessage(ex);
        }
        finally
        {
            _lotsLoading = false;
        }
    }

    /// <summary>
    /// The change event carries the box's new bool. Anything but true removes the id, and the set
    /// makes a repeated add harmless.
    /// </summary>
    private void ChooseLot(InventorySearchRow lot, ChangeEventArgs args)
    {
        if (args.Value is true)
            _chosenLotIds.Add(lot.LotId);
        else
            _chosenLotIds.Remove(lot.LotId);
    }

    /// <summary>
    /// Closes the sheet, then reloads the totals and the item's lots so the moved stock shows at
    /// its new location.
    /// </summary>
    private async Task TransferredAsync(ManualInventoryTransferResult result)
    {
        // The selection is cleared before the reload so that the SelectItemAsync call below opens
        // the item again; if it still matched, that call would close the item.
        _transferOpen = false;
        var item = _selectedItem;
        _selectedItem = null;
        // Reloads the items and the totals, so the on-hand numbers reflect the move.
        await LoadAsync();
        if (item is not null)
        {
            await SelectItemAsync(item);
        }
        // Set last, because SelectItemAsync clears _message; set earlier, it would be wiped before
        // the next render.
        _message = result.WasReplay ? "This transfer was already recorded." : "Transfer recorded.";
    }

    /// <summary>
    /// TaskCanceledException, which HttpClient also throws on a timeout, maps to the timeout text;
    /// access exceptions keep their own message; anything unrecognized gets the generic sentence.
    /// </summary>
    private static string FriendlyMessage(Exception ex) => ex switch
    {
        MobileAccessDeniedException or UnauthorizedAccessException => ex.Message,
        TaskCanceledException => "The inventory request timed out. Check the network and try again.",
        HttpRequestException => "The app could not reach the inventory endpoints. Check the server connection and try again.",
        _ => "The server returned an unexpected response while loading inventory."
    };
}
