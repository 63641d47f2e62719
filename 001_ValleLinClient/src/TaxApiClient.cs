/*
 * Exposes tax data through the ITaxRepository contract by sending each call as an HTTP request
 * under api/taxes with the inherited GetList and Post helpers. Item and vendor tax links are read
 * and saved as lists of tax ids.
 */
using System.Linq;
using System.Net.Http;
using ValleLin.Core.Interfaces.Repositories;
using System.Net.Http.Json;
using System.Collections.Generic;

namespace ValleLin.Client
{
    public class TaxApiClient : ApiClientBase, ITaxRepository
    {
        public TaxApiClient(HttpClient http) : base(http) { }

        public List<Tax> GetAll() => GetList<Tax>("api/taxes");

        public void Insert(Tax t) => Post("api/taxes", t);

        /// <summary>
        /// The interpolated string argument binds to the inherited string-path Delete, not back to
        /// this int overload.
        /// </summary>
        public void Delete(int id) => Delete($"api/taxes/{id}");

        public List<int> GetTaxIdsForItem(int itemId) =>
            GetList<int>($"api/taxes/for-item/{itemId}");

        public void SaveItemTaxes(int itemId, List<int> taxIds) =>
            Post($"api/taxes/for-item/{itemId}", taxIds);

        public List<int> GetTaxIdsForVendor(int vendorId) =>
            GetList<int>($"api/taxes/for-vendor/{vendorId}");

        public void SaveVendorTaxes(int vendorId, IEnumerable<int> taxIds) =>
            Post($"api/taxes/for-vendor/{vendorId}", taxIds.ToList());
    }
}
