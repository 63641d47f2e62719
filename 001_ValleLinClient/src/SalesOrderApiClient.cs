/*
 * Maps the sales order repository onto routes under api/salesorders. It offers reads, a search
 * with optional filters, and an upsert Save that copies back the server's SoId. Four status
 * transitions (confirm, ship, close, cancel) each post with no body to a per-order route,
 * optionally naming the acting user in a by query parameter. GetStatusHistory reads the per-order
 * history route.
 */
using ValleLin.Core.Models;
using ValleLin.Core.Interfaces.Repositories;

namespace ValleLin.Client
{
    public class SalesOrderApiClient : ApiClientBase, ISalesOrderRepository
    {
        public SalesOrderApiClient(System.Net.Http.HttpClient http) : base(http) { }

        public int PeekNextSoNumber() => Get<int>("api/salesorders/peek-next");
        public SalesOrder GetById(int soId) => Get<SalesOrder>($"api/salesorders/{soId}");
        public SalesOrder GetBySoNumber(int soNumber) => Get<SalesOrder>($"api/salesorders/by-number/{soNumber}");

        /// <summary>
        /// Builds the query string step by step. q is always present and is empty when null, while
        /// status, from and to are added only when supplied. For example, query "acme" with status
        /// "Open" and no dates gives api/salesorders/search?q=acme&amp;status=Open.
        /// </summary>
        public List<SalesOrder> Search(string query, string status = null, DateTime? fromDate = null, DateTime? toDate = null)
        {
            var url = "api/salesorders/search?q=" + Uri.EscapeDataString(query ?? "");
            if (!string.IsNullOrWhiteSpace(status)) url += "&status=" + Uri.EscapeDataString(status);
            if (fromDate.HasValue) url += "&from=" + Uri.EscapeDataString(fromDate.Value.ToString("o"));   // round-trip (ISO 8601) kind is preserved
            if (toDate.HasValue) url += "&to=" + Uri.EscapeDataString(toDate.Value.ToString("o"));
            return GetList<SalesOrder>(url);
        }

        public List<SalesOrder> GetOpenByCustomer(int customerId) => GetList<SalesOrder>($"api/salesorders/open-by-customer/{customerId}");
        public List<SalesOrder> GetBackorders() => GetList<SalesOrder>("api/salesorders/backorders");

        public void Save(SalesOrder so)
        {
            // Server upsert handles both insert and update.
            var result = PostReturn<SalesOrder, SalesOrder>("api/salesorders", so);
            // Only the id is copied back. A new order gets its SoId here, so later Confirm or Ship
            // calls on it can address it.
            if (result != null) so.SoId = result.SoId;
        }

        /// <summary>
        /// A null, empty or whitespace changedBy leaves out the by parameter entirely rather than
        /// sending it empty.
        /// </summary>
        public void Confirm(int soId, string changedBy = null)
            => Post<object>($"api/salesorders/{soId}/confirm" + (string.IsNullOrWhiteSpace(changedBy) ? "" : "?by=" + Uri.EscapeDataString(changedBy)), null!);

        public void Ship(int soId, string changedBy = null)
            => Post<object>($"api/salesorders/{soId}/ship" + (string.IsNullOrWhiteSpace(changedBy) ? "" : "?by=" + Uri.EscapeDataString(changedBy)), null!);

        public void Close(int soId, string changedBy = null)
            => Post<object>($"api/salesorders/{soId}/close" + (string.IsNullOrWhiteSpace(changedBy) ? "" : "?by=" + Uri.EscapeDataString(changedBy)), null!);

        public void Cancel(int soId, string changedBy = null)
            => Post<object>($"api/salesorders/{soId}/cancel" + (string.IsNullOrWhiteSpace(changedBy) ? "" : "?by=" + Uri.EscapeDataString(changedBy)), null!);

        public void Delete(int soId) => Delete($"api/salesorders/{soId}");

        public List<SoStatusHistory> GetStatusHistory(int soId) => GetList<SoStatusHistory>($"api/salesorders/{soId}/history");
    }
}
