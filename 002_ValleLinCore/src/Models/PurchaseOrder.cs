/*
 * Models a purchase order, its lines, its dispatch and supplier response records, and the data
 * linking purchasing sites to users. Order totals are worked out from the lines on each read. Each
 * line derives its discounted price, totals and cost variance from its quantities, unit price,
 * discount percent and actual cost. Status checks compare the Status string without regard to
 * case, and string constant classes list the allowed communication methods and response statuses.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ValleLin.Core.Models;

public class PurchaseOrder
{
    public int Version { get; set; } = 1;

    public int PoId { get; set; }

    public int PoNumber { get; set; }

    public int? VendorId { get; set; }

    public string? VendorName { get; set; }

    public string? VendorReference { get; set; }

    public string? InvoiceNumber { get; set; }

    public int? VendorContactId { get; set; }

    public string? VendorContactName { get; set; }

    public string? VendorContactRole { get; set; }

    public string? VendorContactEmail { get; set; }

    public string? VendorContactPhone { get; set; }

    public int? DestinationSiteId { get; set; }

    public string? DestinationSiteName { get; set; }

    /// <summary>
    /// New orders start as "Draft". The Is* properties below match this text ignoring case, so any
    /// other value makes all four of them false.
    /// </summary>
    public string Status { get; set; } = "Draft";

    public DateTime? OrderDate { get; set; }

    public DateTime? ExpectedDate { get; set; }

    public DateTime? SubmittedDate { get; set; }

    public DateTime? ClosedDate { get; set; }

    public string? Notes { get; set; }

    public string? CreatedBy { get; set; }

    /// <summary>
    /// Both timestamps default to the UTC time at construction. CreatedUtc also supplies the year
    /// for PoDisplayNumber when OrderDate is empty.
    /// </summary>
    public DateTime CreatedUtc { get; set; } = DateTime.UtcNow;

    public DateTime UpdatedUtc { get; set; } = DateTime.UtcNow;

    public List<PurchaseOrderLine> Lines { get; set; } = [];

    /// <summary>
    /// Each total is recalculated from the lines on every read and is 0 when Lines is null.
    /// GrossTotal minus DiscountTotal equals TotalOrdered, because each line's discount amount is
    /// its gross total minus its discounted total.
    /// </summary>
    public decimal GrossTotal => Lines?.Sum(line => line.GrossLineTotal) ?? 0m;
    public decimal DiscountTotal => Lines?.Sum(line => line.LineDiscountAmount) ?? 0m;
    public decimal TotalOrdered => Lines?.Sum(l => l.LineTotal) ?? 0m;
    /// <summary>
    /// Values received quantities at the discounted order price and ignores ActualUnitCost, so it
    /// can differ from TotalActualCost once actual costs are entered.
    /// </summary>
    public decimal TotalReceived => Lines?.Sum(l => l.QtyReceived * l.DiscountedUnitPrice) ?? 0m;

    public decimal TotalActualCost =>
        Lines?.Sum(l => l.ActualLineTotal) ?? 0m;

    /// <summary>
    /// An order with no lines, or with a null list, never counts as fully received. Otherwise every
    /// line must have received at least its ordered quantity, and receiving more than ordered also
    /// counts.
    /// </summary>
    public bool IsFullyReceived
    {
        get
        {
            if (Lines == null || Lines.Count == 0)
                return false;

            return Lines.All(l => l.QtyReceived >= l.QtyOrdered);
        }
    }

    public bool HasReceivedGoods
    {
        get
        {
            if (Lines == null)
                return false;

            return Lines.Any(l => l.QtyReceived > 0);
        }
    }

    public bool IsDraft => string.Equals(
        Status,
        "Draft",
        StringComparison.OrdinalIgnoreCase);

    public bool IsSubmitted => string.Equals(
        Status,
        "Submitted",
        StringComparison.OrdinalIgnoreCase);

    public bool IsCancelled => string.Equals(
        Status,
        "Cancelled",
        StringComparison.OrdinalIgnoreCase);

    public bool IsClosed => string.Equals(
        Status,
        "Closed",
        StringComparison.OrdinalIgnoreCase);

    /// <summary>
    /// True only for Closed or Cancelled; Draft and Submitted orders are not terminal.
    /// </summary>
    public bool IsTerminal => IsClosed || IsCancelled;

    public bool HasDestinationSite =>
        DestinationSiteId.HasValue && DestinationSiteId.Value > 0;

    /// <summary>
    /// Only submitted orders can be overdue. The expected date's day must be before the local
    /// current date and the time of day is ignored, so an order due today is not yet overdue.
    /// </summary>
    public bool IsOverdue =>
        IsSubmitted
        && ExpectedDate.HasValue
        && ExpectedDate.Value.Date < DateTime.Today;

    public string PoDisplayNumber
    {
        get
        {
            // The year comes from OrderDate when it is set, otherwise from CreatedUtc. D4 pads the
            // number to four digits, so PoNumber 42 shows as 0042, while numbers above 9999 keep
            // all their digits.
            int year = OrderDate?.Year ?? CreatedUtc.Year;
            return $"PO-{year}-{PoNumber:D4}";
        }
    }
}
/// <summary>
/// One record of sending the order to a vendor contact, tied to both the order and the order
/// version sent. Method defaults to Email.
/// </summary>
public sealed class PurchaseOrderDispatch
{
    public long DispatchId { get; set; }

    public int PoId { get; set; }

    public int PoVersion { get; set; }

    public int? VendorContactId { get; set; }

    public string Method { get; set; } = PurchaseOrderCommunicationMethods.Email;

    public string ContactName { get; set; } = string.Empty;

    public string ContactRole { get; set; } = string.Empty;

    public string Recipient { get; set; } = string.Empty;

    public string DispatchedBy { get; set; } = string.Empty;

    public string Subject { get; set; } = string.Empty;

    public string ExternalMessageId { get; set; } = string.Empty;

    public string Notes { get; set; } = string.Empty;

    public DateTime DispatchedUtc { get; set; }
}

public sealed class RecordPurchaseOrderDispatchCommand
{
    public int ExpectedVersion { get; set; }

    public DateTime? DispatchedUtc { get; set; }

    public string Method { get; set; } = PurchaseOrderCommunicationMethods.Email;

    public string Subject { get; set; } = string.Empty;

    public string ExternalMessageId { get; set; } = string.Empty;

    public string Notes { get; set; } = string.Empty;
}

/// <summary>
/// A supplier's answer to a given order version, defaulting to Confirmed by Email, with an optional
/// promised date and an optional linked document id.
/// </summary>
public sealed class PurchaseOrderSupplierResponse
{
    public long SupplierResponseId { get; set; }

    public int PoId { get; set; }

    public int PoVersion { get; set; }

    public string ResponseStatus { get; set; } =
        PurchaseOrderSupplierResponseStatuses.Confirmed;

    public string Method { get; set; } = PurchaseOrderCommunicationMethods.Email;

    public string SupplierReference { get; set; } = string.Empty;

    public string RecordedBy { get; set; } = string.Empty;

    public string Notes { get; set; } = string.Empty;

    public DateTime ReceivedUtc { get; set; }

    public DateTime? PromisedDate { get; set; }

    public int? DocumentRecordId { get; set; }
}

public sealed class RecordPurchaseOrderSupplierResponseCommand
{
    public int ExpectedVersion { get; set; }

    public DateTime? ReceivedUtc { get; set; }

    public string ResponseStatus { get; set; } =
        PurchaseOrderSupplierResponseStatuses.Confirmed;

    public string Method { get; set; } = PurchaseOrderCommunicationMethods.Email;

    public string SupplierReference { get; set; } = string.Empty;

    public string Notes { get; set; } = string.Empty;

    public DateTime? PromisedDate { get; set; }

    public int? DocumentRecordId { get; set; }
}

public sealed class PurchaseOrderCommunicationHistory
{
    public List<PurchaseOrderDispatch> Dispatches { get; set; } = [];

    public List<PurchaseOrderSupplierResponse> SupplierResponses { get; set; } = [];
}

public static class PurchaseOrderCommunicationMethods
{
    public const string Email = "Email";
    public const string Phone = "Phone";
    public const string Portal = "Portal";
    public const string Edi = "EDI";
    public const string Other = "Other";

    public static readonly string[] All =
    [
        Email,
        Phone,
        Portal,
        Edi,
        Other
    ];
}

public static class PurchaseOrderSupplierResponseStatuses
{
    public const string Confirmed = "Confirmed";
    public const string ChangesProposed = "Changes Proposed";
    public const string Rejected = "Rejected";

    public static readonly string[] All =
    [
        Confirmed,
        ChangesProposed,
        Rejected
    ];
}
/// <summary>
/// Every money value on a line is derived from UnitPrice, DiscountPercent, the two quantities and
/// ActualUnitCost, and a missing UnitPrice counts as 0.
/// </summary>
public class PurchaseOrderLine
{
    public int LineId { get; set; }
    public int PoId { get; set; }
    public int LineNum { get; set; }

    public int? ItemId { get; set; }
    public string? ItemCode { get; set; }
    public string? ItemName { get; set; }

    public decimal QtyOrdered { get; set; }
    public decimal QtyReceived { get; set; }
    public string? UomCode { get; set; }

    public int? ItemVendorId { get; set; }
    public string? VendorSku { get; set; }
    public string? BaseUomCode { get; set; }
    public decimal BaseQtyPerPurchaseUom { get; set; } = 1m;
    public decimal? MinimumOrderQty { get; set; }
    public decimal? MaximumOrderQty { get; set; }
    public int? OrderLimitWindowDays { get; set; }
    public decimal? UnitPrice { get; set; }
    public decimal DiscountPercent { get; set; }
    public DateTime? ExpectedDeliveryDate { get; set; }
    public int? ExpectedQualityStatusId { get; set; }
    public string? ExpectedQualityStatusName { get; set; }
    public int? MinShelfLifeDaysOnReceive { get; set; }
    public decimal? ActualUnitCost { get; set; }
    public string? Notes { get; set; }

    /// <summary>
    /// Never negative: receiving more than ordered gives 0 outstanding.
    /// </summary>
    public decimal QtyOutstanding =>
        Math.Max(0m, QtyOrdered - QtyReceived);

    /// <summary>
    /// The discount is clamped to the range 0 to 100 percent before use. UnitPrice 10 with 15
    /// percent off gives 10 × 0.85 = 8.5. A discount of 150 clamps to 100 and gives 0, and a
    /// negative discount clamps to 0 and gives the full price.
    /// </summary>
    public decimal DiscountedUnitPrice =>
        (UnitPrice ?? 0m) *
        (1m - Math.Clamp(DiscountPercent, 0m, 100m) / 100m);

    public decimal GrossLineTotal =>
        QtyOrdered * (UnitPrice ?? 0m);

    /// <summary>
    /// With QtyOrdered 4, UnitPrice 10 and a 15 percent discount, the gross is 40, LineTotal is 34
    /// and the discount amount is 6.
    /// </summary>
    public decimal LineDiscountAmount =>
        GrossLineTotal - LineTotal;

    public decimal LineTotal =>
        QtyOrdered * DiscountedUnitPrice;

    /// <summary>
    /// Uses the received quantity, not the ordered one, and falls back to the discounted price when
    /// no actual cost is set.
    /// </summary>
    public decimal ActualLineTotal =>
        QtyReceived * (ActualUnitCost ?? DiscountedUnitPrice);
    /// <summary>
    /// The per-unit gap from the discounted price, or 0 when ActualUnitCost is not set. An actual
    /// cost of 9 against a discounted price of 8.5 gives 0.5.
    /// </summary>
    public decimal PriceVariance =>
        (ActualUnitCost ?? DiscountedUnitPrice) - DiscountedUnitPrice;

    /// <summary>
    /// Needs both an actual cost and a unit price, and a gap larger than PriceVarianceTolerance; a
    /// gap of 0.0001 or less does not count.
    /// </summary>
    public bool HasPriceVariance =>
        ActualUnitCost.HasValue &&
        UnitPrice.HasValue &&
        Math.Abs(ActualUnitCost.Value - DiscountedUnitPrice) > PriceVarianceTolerance;

    public bool IsFullyReceived =>
        QtyReceived >= QtyOrdered;

    private const decimal PriceVarianceTolerance = 0.0001m;
}
public sealed class PurchasingResponsibilitySite
{
    public int SiteId { get; set; }

    public string SiteName { get; set; } = string.Empty;
}

public sealed class PurchasingEligibleUser
{
    public int UserId { get; set; }

    public string Username { get; set; } = string.Empty;

    public string FullName { get; set; } = string.Empty;
}

/// <summary>
/// Pairs a site with a user, with the active and eligibility flags of each and who created the
/// pairing and when; the command below carries only the two ids.
/// </summary>
public sealed class PurchasingSiteResponsibility
{
    public int SiteId { get; set; }

    public string SiteName { get; set; } = string.Empty;

    public int UserId { get; set; }

    public string Username { get; set; } = string.Empty;

    public string FullName { get; set; } = string.Empty;

    public bool IsSiteActive { get; set; }

    public bool IsUserActive { get; set; }

    public bool IsEligible { get; set; }

    public DateTime CreatedUtc { get; set; }

    public int? CreatedByUserId { get; set; }

    public string CreatedByUsername { get; set; } = string.Empty;
}

public sealed class PurchasingSiteResponsibilityCommand
{
    public int SiteId { get; set; }

    public int UserId { get; set; }
}
