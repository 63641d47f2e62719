using System;
using System.Collections.Generic;
using ValleLin.Core.Models;

namespace ValleLin.Core.Interfaces.Repositories
{
    /// <summary>
    /// Repository interface for purchase order data access.
    /// </summary>
    public interface IPurchaseOrderRepository
    {
        /// <summary>
        /// Get the next PO number and advance the counter.
        /// </summary>
        int GetNextPoNumber();

        /// <summary>
        /// Reports the next PO number without advancing the counter — for display only.
        /// Use <see cref="GetNextPoNumber"/> when the number must be consumed.
        /// </summary>
        int PeekNextPoNumber();

        /// <summary>Get a single purchase order by primary key ID.</summary>
        PurchaseOrder GetById(int poId);

        /// <summary>Get a single purchase order by business number (PONumber).</summary>
        PurchaseOrder GetByPoNumber(int poNumber);

        /// <summary>Filter on a free-text query, optional status and date range.</summary>
        List<PurchaseOrder> Search(string query, string? status = null, DateTime? fromDate = null, DateTime? toDate = null);

        /// <summary>
        /// Open purchase orders for a specific vendor, optionally filtered by need date.
        /// </summary>
        List<PurchaseOrder> GetOpenByVendor(int vendorId, DateTime? needDate = null);

        /// <summary>Create or update a purchase order and its lines.</summary>
        void Save(PurchaseOrder po);

        /// <summary>Record received quantity on a purchase order line.</summary>
        void UpdateLineReceived(int lineId, decimal qtyJustReceived);

        /// <summary>
        /// Record received quantity on a purchase order line, with an optional actual unit cost
        /// and the name of the user making the change.
        /// </summary>
        void UpdateLineReceived(int lineId, decimal qtyJustReceived, decimal? actualUnitCost, string? changedBy);

        /// <summary>
        /// Submits a PO, checked against the supplied <paramref name="expectedVersion"/>.
        /// </summary>
        PurchaseOrder Submit(int poId, int expectedVersion, string? changedBy = null, bool allowOrderLimitOverride = false, string? orderLimitOverrideReason = null);

        /// <summary>
        /// Cancels a PO, checked against the supplied <paramref name="expectedVersion"/>.
        /// </summary>
        PurchaseOrder Cancel(int poId, int expectedVersion, string? changedBy = null);

        /// <summary>
        /// Closes a PO, checked against the supplied <paramref name="expectedVersion"/>.
        /// </summary>
        PurchaseOrder Close(int poId, int expectedVersion, string? changedBy = null);

        /// <summary>
        /// Get the history of PO status changes for a given PO.
        /// </summary>
        List<PoStatusHistory> GetStatusHistory(int poId);
    }
}
