/*
 * Declares the sales order store: lookups by id or order number, filtered search, open orders per
 * customer and backorders. It also covers saving, deleting, status changes through separate verbs,
 * and reading each order's status history.
 */
using System;
using System.Collections.Generic;
using ValleLin.Core.Models;

namespace ValleLin.Core.Interfaces.Repositories
{
    public interface ISalesOrderRepository
    {
        /// <summary>Returns the next number that would be allocated, without consuming it. For preview.</summary>
        int PeekNextSoNumber();

        SalesOrder              GetById(int soId);
        SalesOrder              GetBySoNumber(int soNumber);
        /// <summary>
        /// Only the query text is required; status and the date range default to null.
        /// </summary>
        List<SalesOrder>        Search(string query, string status = null, DateTime? fromDate = null, DateTime? toDate = null);
        List<SalesOrder>        GetOpenByCustomer(int customerId);
        List<SalesOrder>        GetBackorders();

        void Save(SalesOrder so);

        /// <summary>
        /// Each status verb takes the order id and an optional changed-by name that defaults to
        /// null.
        /// </summary>
        void Confirm(int soId, string changedBy = null);
        void Ship(int soId, string changedBy = null);
        void Close(int soId, string changedBy = null);
        void Cancel(int soId, string changedBy = null);
        void Delete(int soId);
        List<SoStatusHistory> GetStatusHistory(int soId);
    }
}
