/*
 * Declares the core inventory verbs: receive into a lot, issue from a location or one lot,
 * transfer by quantity or whole lot, adjust a lot to a new quantity, change quality status, cycle
 * count, and void a transaction by its Guid. Issues return a ConsumptionResult and transfers
 * return a TransferResult, each measured in the given unit code. Receiving defaults to the
 * Purchase reason and the reference type "Receive". A transaction context is set and read through
 * its own pair of calls. Read calls cover transactions, movement documents, lot search and item
 * availability.
 */
using System;
using System.Collections.Generic;
using ValleLin.Core.Enums;
using ValleLin.Core.Models;

namespace ValleLin.Core.Services
{
    /// <summary>
    /// Transactions are keyed by Guid, movement documents by long, and lots, items and locations by
    /// int.
    /// </summary>
    public interface IInventoryService
    {
        /// <summary>
        /// Stores the user context that GetUserContext returns; the interface itself does not say
        /// how the verbs use it.
        /// </summary>
        void SetUserContext(TransactionContext context);
        /// <summary>
        /// Returns the context last given to SetUserContext.
        /// </summary>
        TransactionContext GetUserContext();

        // ── VERB 1: RECEIVE ──────────────────────────────────────────
        int ReceiveIntoLot(
            ItemLot lot,
            TransactionReason reason = TransactionReason.Purchase,
            string reasonDetail = null,
            string referenceType = "Receive",
            string referenceId = null);

        // ── VERB 2a: ISSUE FROM LOCATION ─────────────────────────────
        ConsumptionResult IssueFromLocation(
            int itemId,
            int fromLocationId,
            decimal qty,
            string uomCode,
            TransactionReason reason,
            string reasonDetail = null,
            string referenceType = null,
            string referenceId = null);

        // ── VERB 2b: ISSUE FROM SPECIFIC LOT ─────────────────────────
        ConsumptionResult IssueFromSpecificLot(
            int lotId,
            int itemId,
            int fromLocationId,
            decimal qty,
            string uomCode,
            TransactionReason reason,
            string reasonDetail = null,
            string referenceType = null,
            string referenceId = null);

        // ── VERB 3a: TRANSFER BETWEEN LOCATIONS (same item) ──────────
        TransferResult TransferBetweenLocations(
            int itemId,
            int fromLocationId,
            int toLocationId,
            decimal qty,
            string uomCode,
            string reasonDetail = null);

        // ── VERB 3b: TRANSFER LOT WHOLE (move one lot to new location) ──
        TransferResult TransferLot(
            int lotId,
            int toLocationId,
            string reasonDetail = null,
            int? toBinId = null);

        // ── VERB 3c: TRANSFER SPECIFIC QUANTITY FROM LOT ─────────────
        TransferResult TransferSpecificLotQuantity(
            int lotId,
            int toLocationId,
            decimal qty,
            string reasonDetail = null,
            int? toBinId = null,
            string referenceType = null,
            string referenceId = null);

        // ── VERB 4: ADJUST_QTY ───────────────────────────────────────
        void AdjustQuantity(
            int lotId,
            decimal newQty,
            TransactionReason reason,
            string reasonDetail);
        /// <summary>
        /// Unlike AdjustQuantity, which returns nothing, this returns the transaction that records
        /// the quality change.
        /// </summary>
        InventoryTransaction ChangeLotQualityStatus(int lotId, int qualityStatusId, string remark);

        // ── VERB 5: CYCLE_COUNT ──────────────────────────────────────
        void RecordCycleCount(
            int itemId,
            int locationId,
            decimal countedQty,
            string uomCode,
            string countReference);

        // ── VERB 6: VOID_TRANSACTION ─────────────────────────────────
        InventoryTransaction VoidTransaction(Guid originalTxnId, string voidReason);

        // ── READ ─────────────────────────────────────────────────────
        List<InventoryTransaction> GetTransactions(TransactionQuery query);
        /// <summary>
        /// Looks up one transaction by the same Guid that VoidTransaction takes.
        /// </summary>
        InventoryTransaction GetTransactionById(Guid txnId);
        /// <summary>
        /// Returns an IEnumerable, not a List, as GetPendingSyncTransactions also does.
        /// </summary>
        IEnumerable<InventoryTransaction> GetTransactionsForLot(int lotId);
        /// <summary>
        /// Returns transactions that are still waiting to sync.
        /// </summary>
        IEnumerable<InventoryTransaction> GetPendingSyncTransactions();
        /// <summary>
        /// Movement documents are filtered through their own query type, separate from
        /// TransactionQuery.
        /// </summary>
        List<InventoryMovementDocument> GetMovementDocuments(InventoryMovementDocumentQuery query);
        /// <summary>
        /// Movement document ids are long, while transaction ids are Guid.
        /// </summary>
        InventoryMovementDocument GetMovementDocumentById(long movementDocumentId);
        /// <summary>
        /// Searches lots by free text and returns display rows, not lot objects.
        /// </summary>
        List<InventorySearchRow> SearchInventoryLots(string query);

        // ── AVAILABILITY ──────────────────────────────────────────────
        ItemAvailability GetAvailability(int itemId, DateTime? needDate = null);
        /// <summary>
        /// The need date is optional for both availability calls and defaults to null; this call
        /// covers all items instead of one item id.
        /// </summary>
        List<ItemAvailability> GetAllAvailability(DateTime? needDate = null);
    }
}
