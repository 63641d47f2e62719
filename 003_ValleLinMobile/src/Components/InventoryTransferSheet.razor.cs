/*
 * Renders a modal sheet for moving one item's lots to another location and optional bin, then
 * sends the move as a single manual transfer command. On start it seeds each lot's quantity with
 * its full on-hand amount and loads active locations; choosing a location then loads that
 * location's active bins. The submit button is enabled only while CanSubmit holds, and a submit
 * builds one command line whose allocations cover every lot, using an idempotency key created once
 * per component instance. If the server denies the cold-chain override permission, a delegated
 * authorization sheet opens, and a successful authorization resends the same command with the
 * override flag and the returned token. Success is reported through OnTransferred and dismissal
 * through OnCancel.
 */
using System.Globalization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using ValleLin.Client;
using ValleLin.Core.Helpers;
using ValleLin.Core.Models;
using ValleLin.Mobile.Services;

namespace ValleLin.Mobile.Components;

public class InventoryTransferSheet : ComponentBase
{
    /// <summary>
    /// Supplies the ItemId sent in the command and the code, name and quantity precision used for
    /// display and input formatting.
    /// </summary>
    [Parameter, EditorRequired] public Item Item { get; set; } = new();
    /// <summary>
    /// Each row becomes one allocation; quantities are seeded from these rows in
    /// OnInitializedAsync, and BuildCommand indexes _quantities by the same LotIds.
    /// </summary>
    [Parameter, EditorRequired] public IReadOnlyList<InventorySearchRow> Lots { get; set; } = Array.Empty<InventorySearchRow>();
    [Parameter] public EventCallback OnCancel { get; set; }
    [Parameter] public EventCallback<ManualInventoryTransferResult> OnTransferred { get; set; }

    [Inject] private MobileSession Session { get; set; } = null!;
    [Inject] private MobileInventoryWorkflowClient Workflows { get; set; } = null!;
    [Inject] private MobileApiService Api { get; set; } = null!;

    private IReadOnlyList<Location> _locations = Array.Empty<Location>();
    private IReadOnlyList<LocationBin> _bins = Array.Empty<LocationBin>();
    /// <summary>
    /// Keyed by LotId, holding the rounded quantity entered for each lot, or 0 when the input could
    /// not be parsed.
    /// </summary>
    private readonly Dictionary<int, decimal> _quantities = new();
    private int? _destinationLocationId;
    private int? _destinationBinId;
    private string _reason = string.Empty;
    /// <summary>
    /// Created once in OnInitializedAsync, so the first submit and any cold-chain retry from this
    /// sheet carry the same key.
    /// </summary>
    private string _idempotencyKey = string.Empty;
    /// <summary>
    /// A non-empty message makes BuildRenderTree show the authorization sheet;
    /// CancelColdChainAuthorization clears it to hide the sheet again.
    /// </summary>
    private string? _coldChainViolation;
    private string? _error;
    private bool _submitting;
    /// <summary>
    /// Starts true so the first render shows the loading state before the locations call returns.
    /// </summary>
    private bool _loading = true;

    /// <summary>
    /// Example: a single lot with 40 on hand and 45 entered fails the quantity &lt;= QtyOnHand test
    /// and disables submit; an empty Lots list also disables it.
    /// </summary>
    private bool CanSubmit => !_loading && !_submitting && _destinationLocationId.HasValue && !string.IsNullOrWhiteSpace(_reason)
        && Lots.Count > 0 && Lots.All(lot => _quantities.TryGetValue(lot.LotId, out var quantity) && quantity > 0 && quantity <= lot.QtyOnHand);

    /// <summary>
    /// Sequence numbers are fixed per source position, and loop bodies reuse the same numbers on
    /// every pass, which is what the Blazor diff expects when matching frames between renders.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Clicking the backdrop outside the dialog cancels, subject to the same submitting check
        // as the other cancel controls.
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "inventory-action-backdrop");
        builder.AddAttribute(2, "role", "presentation");
        builder.AddAttribute(3, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));

        builder.OpenElement(4, "section");
        builder.AddAttribute(5, "class", "inventory-action-sheet");
        builder.AddAttribute(6, "role", "dialog");
        builder.AddAttribute(7, "aria-modal", "true");
        builder.AddAttribute(8, "aria-labelledby", "inventory-transfer-title");
        // Stops clicks inside the dialog from bubbling to the backdrop, where they would trigger
        // Cancel.
        builder.AddEventStopPropagationAttribute(9, "onclick", true);

        builder.OpenElement(10, "header");
        builder.OpenElement(11, "div");
        builder.AddMarkupContent(12, "<span class=\"kicker\">Inventory transfer</span>");
        builder.OpenElement(13, "h2");
        builder.AddAttribute(14, "id", "inventory-transfer-title");
        builder.AddContent(15, "Move ");
        builder.AddContent(16, Lots.Count);
        builder.AddContent(17, " lot");
        // Pluralizes the heading, giving "Move 1 lot" or "Move 3 lots".
        builder.AddContent(18, Lots.Count == 1 ? string.Empty : "s");
        builder.CloseElement();
        builder.OpenElement(20, "p");
        builder.AddContent(21, Item.ItemCode);
        builder.AddMarkupContent(22, " · ");
        builder.AddContent(23, Item.Name);
        builder.CloseElement();
        builder.CloseElement();
        builder.OpenElement(25, "button");
        builder.AddAttribute(26, "type", "button");
        builder.AddAttribute(27, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
        builder.AddAttribute(28, "aria-label", "Close transfer");
        builder.AddMarkupContent(29, "×");
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(31, "div");
        builder.AddAttribute(32, "class", "inventory-action-body");
        // The error block and form fields appear only after loading ends, so a failed location
        // load shows its error above an empty location list.
        if (_loading)
        {
            builder.AddMarkupContent(33, "<div class=\"loading-state compact\"><span class=\"spinner\"></span><span>Loading destinations…</span></div>");
        }
        else
        {
            if (!string.IsNullOrWhiteSpace(_error))
            {
                builder.OpenElement(34, "div");
                builder.AddAttribute(35, "class", "screen-error");
                builder.AddAttribute(36, "role", "alert");
                builder.AddMarkupContent(37, "<strong>Transfer could not be completed</strong>");
                builder.OpenElement(38, "span");
                builder.AddContent(39, _error);
                builder.CloseElement();
                builder.CloseElement();
            }

            builder.OpenElement(40, "label");
            builder.AddAttribute(41, "class", "mobile-form-field");
            builder.AddMarkupContent(42, "<span>Destination location</span>");
            builder.OpenElement(43, "select");
            // This select has no binder; DestinationChanged sets the id itself because a change
            // must also reload the bin list.
            builder.AddAttribute(44, "value", _destinationLocationId?.ToString() ?? string.Empty);
            builder.AddAttribute(45, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, DestinationChanged));
            builder.AddAttribute(46, "disabled", _submitting);
            builder.OpenElement(47, "option");
            // The empty value fails int.TryParse in DestinationChanged, which clears the
            // destination and hides the bin select.
            builder.AddAttribute(48, "value");
            builder.AddContent(49, "Choose a location");
            builder.CloseElement();
            foreach (var location in _locations)
            {
                builder.OpenElement(50, "option");
                builder.AddAttribute(51, "value", location.LocationId);
                builder.AddContent(52, location.Name);
                builder.AddMarkupContent(53, " · ");
                builder.AddContent(54, location.EffectiveStorageClass);
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();

            // The bin select exists only once a location is chosen, because bins are loaded per
            // location.
            if (_destinationLocationId.HasValue)
            {
                builder.OpenElement(55, "label");
                builder.AddAttribute(56, "class", "mobile-form-field");
                builder.AddMarkupContent(57, "<span>Destination bin</span>");
                builder.OpenElement(58, "select");
                builder.AddAttribute(59, "disabled", _submitting);
                builder.AddAttribute(60, "value", BindConverter.FormatValue(_destinationBinId));
                // The binder converts the chosen value to int?; the empty first option yields
                // null, so the command is sent without a bin id.
                builder.AddAttribute(61, "onchange", EventCallback.Factory.CreateBinder(this, value => _destinationBinId = value, _destinationBinId));
                builder.SetUpdatesAttributeName("value");
                builder.OpenElement(62, "option");
                builder.AddAttribute(63, "value");
                builder.AddContent(64, "Default / unbinned");
                builder.CloseElement();
                foreach (var bin in _bins)
                {
                    builder.OpenElement(65, "option");
                    builder.AddAttribute(66, "value", bin.BinId);
                    builder.AddContent(67, bin.BinCode);
                    builder.AddContent(68, bin.IsDefault ? " · Default" : string.Empty);
                    builder.CloseElement();
                }
                builder.CloseElement();
                builder.CloseElement();
            }

            builder.OpenElement(69, "div");
            builder.AddAttribute(70, "class", "inventory-transfer-lots");
            builder.AddMarkupContent(71, "<span class=\"mobile-field-label\">Quantities to move</span>");
            foreach (var lot in Lots)
            {
                builder.OpenElement(72, "label");
                builder.OpenElement(73, "span");
                builder.OpenElement(74, "strong");
                builder.AddContent(75, "Lot ");
                builder.AddContent(76, lot.LotId);
                builder.CloseElement();
                builder.OpenElement(78, "small");
                builder.AddContent(79, lot.LocationName);
                builder.AddMarkupContent(80, " · ");
                builder.AddContent(81, string.IsNullOrWhiteSpace(lot.BinCode) ? "Unbinned" : lot.BinCode);
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(83, "span");
                builder.AddAttribute(84, "class", "inventory-transfer-quantity");
                builder.OpenElement(85, "input");
                builder.AddAttribute(86, "type", "number");
                // min and step are both one precision step, but these limits only guide the
                // browser; CanSubmit enforces the real range of above zero and at most on hand.
                builder.AddAttribute(87, "min", QuantityPrecisionHelper.Step(Item.QuantityPrecision));
                builder.AddAttribute(88, "max", QuantityPrecisionHelper.FormatForInput(lot.QtyOnHand, Item.QuantityPrecision));
                builder.AddAttribute(89, "step", QuantityPrecisionHelper.Step(Item.QuantityPrecision));
                builder.AddAttribute(90, "value", QuantityPrecisionHelper.FormatForInput(_quantities.GetValueOrDefault(lot.LotId), Item.QuantityPrecision));
                // The lambda captures this iteration's lot, so each input updates its own entry in
                // _quantities.
                builder.AddAttribute(91, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, args => QuantityChanged(lot, args)));
                builder.AddAttribute(92, "disabled", _submitting);
                builder.CloseElement();
                builder.OpenElement(94, "small");
                builder.AddContent(95, "of ");
                builder.AddContent(96, QuantityPrecisionHelper.FormatForInput(lot.QtyOnHand, Item.QuantityPrecision));
                builder.AddContent(97, " ");
                builder.AddContent(98, lot.UomCode);
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();

            builder.OpenElement(99, "label");
            builder.AddAttribute(100, "class", "mobile-form-field");
            builder.AddMarkupContent(101, "<span>Reason / note</span>");
            builder.OpenElement(102, "textarea");
            // The length limit is applied by the browser only; the reason is trimmed but not
            // truncated when the command is built.
            builder.AddAttribute(103, "maxlength", "1000");
            builder.AddAttribute(104, "placeholder", "Why are these goods being moved?");
            builder.AddAttribute(105, "disabled", _submitting);
            builder.AddAttribute(106, "value", BindConverter.FormatValue(_reason));
            builder.AddAttribute(107, "onchange", EventCallback.Factory.CreateBinder(this, value => _reason = value, _reason));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.CloseElement();
        }
        builder.CloseElement();

        builder.OpenElement(109, "footer");
        builder.OpenElement(110, "button");
        builder.AddAttribute(111, "class", "inventory-action-cancel");
        builder.AddAttribute(112, "type", "button");
        builder.AddAttribute(113, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
        builder.AddAttribute(114, "disabled", _submitting);
        builder.AddContent(115, "Cancel");
        builder.CloseElement();
        builder.OpenElement(117, "button");
        builder.AddAttribute(118, "class", "inventory-action-submit");
        builder.AddAttribute(119, "type", "button");
        builder.AddAttribute(120, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SubmitAsync));
        // Recomputed on every render, so the button toggles as quantities, destination, reason or
        // submitting state change.
        builder.AddAttribute(121, "disabled", !CanSubmit);
        if (_submitting)
            builder.AddMarkupContent(122, "<span class=\"spinner compact\"></span>");
        builder.AddMarkupContent(123, "<span>Transfer inventory</span>");
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();

        // The authorization sheet is rendered after the backdrop closes, as a sibling rather than
        // inside the transfer dialog.
        if (!string.IsNullOrWhiteSpace(_coldChainViolation))
        {
            builder.OpenComponent<MobileDelegatedAuthorizationSheet>(124);
            builder.AddComponentParameter(125, "Violation", _coldChainViolation);
            builder.AddComponentParameter(126, "ActionSummary", TransferSummary);
            builder.AddComponentParameter(127, "AuthorizeAsync", (Func<MobileDelegatedAuthorizationSheet.Request, Task>)AuthorizeColdChainTransferAsync);
            builder.AddComponentParameter(128, "OnCancel", EventCallback.Factory.Create(this, CancelColdChainAuthorization));
            builder.CloseComponent();
        }
    }

    protected override async Task OnInitializedAsync()
    {
        _idempotencyKey = $"mobile-manual-transfer-{Guid.NewGuid():N}";
        // Every lot starts at its full on-hand amount; for example, a lot with 40 on hand begins
        // at 40, so submitting unchanged moves everything.
        foreach (var lot in Lots) _quantities[lot.LotId] = lot.QtyOnHand;
        try
        {
            var locations = await Api.GetActiveLocationsAsync();
            // Only active locations are kept and they are sorted by name ignoring case, so "annex"
            // and "Annex" sort together.
            _locations = locations.Where(location => location.IsActive).OrderBy(location => location.Name, StringComparer.OrdinalIgnoreCase).ToArray();
        }
        catch (Exception ex)
        {
            _error = FriendlyMessage(ex);
        }
        finally
        {
            // Cleared in finally so the form renders even when the lookup throws.
            _loading = false;
        }
    }

    private async Task DestinationChanged(ChangeEventArgs args)
    {
        // Bin state is reset before the value is parsed, so bins from the previous location never
        // remain in the list.
        _destinationBinId = null;
        _bins = Array.Empty<LocationBin>();
        if (!int.TryParse(args.Value?.ToString(), out var locationId))
        {
            _destinationLocationId = null;
            return;
        }
        _destinationLocationId = locationId;
        try
        {
            var bins = await Api.GetLocationBinsAsync(locationId);
            // A location chosen while the lookup ran wins; this late answer is dropped.
            if (_destinationLocationId != locationId) return;
            // Default bins come first, then SortOrder, then code; for example, a default bin with
            // SortOrder 5 still precedes a non-default bin with SortOrder 1.
            _bins = bins.Where(bin => bin.IsActive).OrderByDescending(bin => bin.IsDefault).ThenBy(bin => bin.SortOrder)
                .ThenBy(bin => bin.BinCode, StringComparer.OrdinalIgnoreCase).ToArray();
            // Preselects the default bin when there is one; otherwise the selection stays null.
            _destinationBinId = _bins.FirstOrDefault(bin => bin.IsDefault)?.BinId;
        }
        catch (Exception ex)
        {
            // The destination stays set after a failed bin lookup, with an empty bin list and the
            // error shown.
            _error = FriendlyMessage(ex);
        }
    }

    private void QuantityChanged(InventorySearchRow lot, ChangeEventArgs args)
    {
        // Parsing with the invariant culture means "2.5" reads as two and a half whatever the
        // device's culture, and the value is then rounded to the item's precision.
        if (decimal.TryParse(args.Value?.ToString(), NumberStyles.Number, CultureInfo.InvariantCulture, out var quantity))
            _quantities[lot.LotId] = QuantityPrecisionHelper.RoundForInput(quantity, Item.QuantityPrecision);
        else
            _quantities[lot.LotId] = 0;
    }

    private async Task SubmitAsync()
    {
        // Repeats the rules behind the button's disabled state so this handler never sends a
        // command that fails them, and narrows the destination to non-null.
        if (!CanSubmit || _destinationLocationId is null) return;
        _submitting = true;
        _error = null;
        try
        {
            // The first attempt never requests the cold-chain override.
            var command = BuildCommand(false, null);
            var result = await Workflows.TransferAsync(command);
            // The callback runs inside the try, so an exception it throws is also shown as a
            // transfer error.
            await OnTransferred.InvokeAsync(result);
        }
        catch (ApiPermissionDeniedException ex) when (ex.RequiredPermissions.Contains("inventory.cold-chain.override", StringComparer.OrdinalIgnoreCase))
        {
            // Only a denial naming the cold-chain override permission, matched ignoring case,
            // opens the authorization sheet; other denials fall through to the general handler.
            _coldChainViolation = ex.Message;
        }
        catch (Exception ex) { _error = FriendlyMessage(ex); }
        finally { _submitting = false; }
    }

    /// <summary>
    /// Override comment is trimmed and sent only when the override is requested, otherwise null;
    /// the quantity lookup needs a _quantities entry for every current lot.
    /// </summary>
    private ManualInventoryTransferCommand BuildCommand(bool allowColdChainOverride, string? coldChainOverrideComment) => new()
    {
        IdempotencyKey = _idempotencyKey,
        AllowColdChainOverride = allowColdChainOverride,
        ColdChainOverrideComment = allowColdChainOverride ? coldChainOverrideComment?.Trim() : null,
        Lines = [
            new()
            {
                // All lots go on one line for the single item, each as an allocation carrying the
                // lot's Version as ExpectedLotVersion.
                LineNumber = 1,
                ItemId = Item.ItemId,
                ToLocationId = _destinationLocationId ?? throw new InvalidOperationException("Choose a destination location."),
                ToBinId = _destinationBinId,
                ReasonDetail = _reason.Trim(),
                Allocations = Lots.Select(lot => new ManualTransferLotAllocationCommand
                {
                    LotId = lot.LotId,
                    Quantity = _quantities[lot.LotId],
                    ExpectedLotVersion = lot.Version
                }).ToList()
            }
        ]
    };

    /// <summary>
    /// Produces text such as "2 lots of ABC-1 to Cold Room", falling back to "the selected
    /// destination" when no loaded location matches the id.
    /// </summary>
    private string TransferSummary =>
        $"{Lots.Count} lot{(Lots.Count == 1 ? string.Empty : "s")} of {Item.ItemCode} to {_locations.FirstOrDefault(location => location.LocationId == _destinationLocationId)?.Name ?? "the selected destination"}";

    /// <summary>
    /// Exceptions are not caught here and pass to the caller; the resend reuses the same
    /// idempotency key and adds the token from the authorization step.
    /// </summary>
    private async Task AuthorizeColdChainTransferAsync(MobileDelegatedAuthorizationSheet.Request request)
    {
        var authorization = await Workflows.AuthorizeColdChainTransferAsync(request.Username, request.Pin);
        var command = BuildCommand(true, request.Comment);
        var result = await Workflows.TransferAsync(command, authorization.Token);
        await OnTransferred.InvokeAsync(result);
    }

    /// <summary>
    /// Clearing the message removes the authorization sheet and leaves the transfer form as it was.
    /// </summary>
    private void CancelColdChainAuthorization() => _coldChainViolation = null;

    /// <summary>
    /// Cancel is ignored while a submit is in flight, so the sheet cannot be dismissed mid-request.
    /// </summary>
    private Task Cancel() => _submitting ? Task.CompletedTask : OnCancel.InvokeAsync();

    /// <summary>
    /// Access, authorization and HTTP failures show their own message, a cancelled task is reported
    /// as a timeout, and anything else gets a generic retry message.
    /// </summary>
    private static string FriendlyMessage(Exception ex) => ex switch
    {
        MobileAccessDeniedException or UnauthorizedAccessException or HttpRequestException => ex.Message,
        TaskCanceledException => "The transfer request timed out. Retry with the same selections.",
        _ => "STORM could not complete this transfer. Refresh the inventory and try again."
    };
}
