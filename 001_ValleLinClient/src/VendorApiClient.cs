/*
 * Lists, reads, saves and deletes vendors through the vendors routes; Save posts the whole vendor,
 * id included.
 */
using ValleLin.Core.Interfaces.Repositories;
using ValleLin.Core.Models;

namespace ValleLin.Client;

public class VendorApiClient : ApiClientBase, IVendorRepository
{
    public VendorApiClient(HttpClient http) : base(http) { }

    public List<Vendor> GetAll() => GetList<Vendor>("api/vendors");
    public Vendor GetById(int id) => Get<Vendor>($"api/vendors/{id}");
    public void Save(Vendor vendor) => Post("api/vendors", vendor);
    /// <summary>
    /// The string argument selects the base class Delete, so this call does not recurse.
    /// </summary>
    public void Delete(int vendorId) => Delete($"api/vendors/{vendorId}");
}
