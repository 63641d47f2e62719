/*
 * Models a sales order header with its lines, where the money and shipping summaries are computed
 * on every read from the current Lines list rather than stored. Order values multiply each line's
 * quantity by its unit price and count a missing price as zero. The Status string is matched
 * case-insensitively against five fixed names. A line's SoId is a plain field and is not tied to
 * its header by this code.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ValleLin.Core.Models
{
    public class SalesOrder
    {
        public int           SoId             { get; set; }
        public int           SoNumber         { get; set; }
        public int?          CustomerId       { get; set; }
        public string?       CustomerName     { get; set; }
        public string        Status           { get; set; } = "Draft";
        public string?       CustomerPoNumber { get; set; }
        public int?          DeliveryAddressId { get; set; }
        public string?       DeliveryAddressLabel { get; set; }
        public DateTime?     OrderDate        { get; set; }
        public DateTime?     RequestedDate    { get; set; }
        public DateTime?     ShipDate         { get; set; }
        public DateTime?     ClosedDate       { get; set; }
        public string?       ShipMethod       { get; set; }
        public string?       TrackingNumber   { get; set; }
        public string?       Notes            { get; set; }
        public string?       CreatedBy        { get; set; }
        public DateTime      CreatedUtc       { get; set; } = DateTime.UtcNow;
        public DateTime      UpdatedUtc       { get; set; } = DateTime.UtcNow;
        public List<SalesOrderLine> Lines     { get; set; } = new();

        // ---- computed ----

        public decimal TotalOrdered => Lines?.Sum(l => l.QtyOrdered * (l.UnitPrice ?? 0m)) ?? 0m;
        /// <summary>
        /// Example: one line with 10 ordered and 4 shipped at 2.50 gives TotalOrdered 25 and
        /// TotalShipped 10, a line with no price adds 0 to both, and a null Lines list yields 0.
        /// </summary>
        public decimal TotalShipped => Lines?.Sum(l => l.QtyShipped  * (l.UnitPrice ?? 0m)) ?? 0m;
        /// <summary>
        /// An order with no lines is not fully shipped, even though All would return true on an
        /// empty list; a line shipped beyond its ordered quantity still counts as fully shipped.
        /// </summary>
        public bool    IsFullyShipped =>
            Lines != null && Lines.Count > 0 &&
            Lines.All(l => l.QtyShipped >= l.QtyOrdered);
        public bool    HasShippedGoods =>
            Lines?.Any(l => l.QtyShipped > 0m) == true;
        /// <summary>
        /// Backorder quantities are read from each line's own stored field, not derived from
        /// ordered minus shipped.
        /// </summary>
        public bool    HasBackorderLines =>
            Lines?.Any(l => l.QtyBackordered > 0m) == true;
        public decimal TotalBackorderValue =>
            Lines?.Sum(l => l.QtyBackordered * (l.UnitPrice ?? 0m)) ?? 0m;

        public bool IsDraft     => string.Equals(Status, "Draft",     StringComparison.OrdinalIgnoreCase);
        public bool IsConfirmed => string.Equals(Status, "Confirmed", StringComparison.OrdinalIgnoreCase);
        public bool IsShipped   => string.Equals(Status, "Shipped",   StringComparison.OrdinalIgnoreCase);
        public bool IsClosed    => string.Equals(Status, "Closed",    StringComparison.OrdinalIgnoreCase);
        public bool IsCancelled => string.Equals(Status, "Cancelled", StringComparison.OrdinalIgnoreCase);
        /// <summary>
        /// Only Closed and Cancelled are terminal; any other status text, including an unknown
        /// value, is not.
        /// </summary>
        public bool IsTerminal  => IsClosed || IsCancelled;
    }

    public class SalesOrderLine
    {
        public int      LineId          { get; set; }
        public int      SoId            { get; set; }
        public int      LineNum         { get; set; }
        public int?     ItemId          { get; set; }
        public string?  ItemCode        { get; set; }
        public string?  ItemName        { get; set; }
        public decimal  QtyOrdered      { get; set; }
        public decimal  QtyShipped      { get; set; }
        public decimal  QtyBackordered  { get; set; }
        public string?  UomCode         { get; set; }
        public decimal? UnitPrice       { get; set; }
        public string?  Notes           { get; set; }

        // ---- computed ----
        public decimal QtyOutstanding => Math.Max(0m, QtyOrdered - QtyShipped);
        /// <summary>
        /// Unlike QtyOutstanding, which clamps at zero so that 5 ordered and 7 shipped gives 0
        /// rather than -2, these totals use the raw quantities unclamped.
        /// </summary>
        public decimal LineTotal      => QtyOrdered * (UnitPrice ?? 0m);
        public decimal ShippedTotal   => QtyShipped * (UnitPrice ?? 0m);
        public bool    IsFullyShipped => QtyShipped >= QtyOrdered;
    }

}
