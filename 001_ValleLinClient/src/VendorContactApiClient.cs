/*
 * Reads, saves and deletes vendor contacts. Listing is per vendor and leaves inactive contacts out
 * unless asked.
 */
using ValleLin.Core.Interfaces.Repositories;
using ValleLin.Core.Models;

namespace ValleLin.Client;

public class VendorContactApiClient : ApiClientBase, IVendorContactRepository
{
    public VendorContactApiClient(HttpClient http) : base(http) { }

    /// <summary>
    /// The flag is written in lowercase, for example vendorId=3&amp;includeInactive=true.
    /// </summary>
    public List<VendorContact> GetByVendor(int vendorId, bool includeInactive = false) =>
        GetList<VendorContact>($"api/vendor-contacts?vendorId={vendorId}&includeInactive={(includeInactive ? "true" : "false")}");

    public VendorContact GetById(int vendorContactId) => Get<VendorContact>($"api/vendor-contacts/{vendorContactId}");

    /// <summary>
    /// Returns the contact as the server stored it, with its id.
    /// </summary>
    public VendorContact Save(VendorContact contact) =>
        PostReturn<VendorContact, VendorContact>("api/vendor-contacts", contact)
        ?? throw new InvalidOperationException("Saving the vendor contact returned no record.");

    /// <summary>
    /// Builds the route and hands it to the base class Delete(string).
    /// </summary>
    public void Delete(int vendorContactId) => Delete($"api/vendor-contacts/{vendorContactId}");
}
