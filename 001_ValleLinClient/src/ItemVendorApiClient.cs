/*
 * Lists, saves and deletes item-vendor links over HTTP.
 */
using ValleLin.Core.Interfaces.Repositories;
using ValleLin.Core.Models;
using System.Collections.Generic;

namespace ValleLin.Client;

public class ItemVendorApiClient : ApiClientBase, IItemVendorRepository
{
    public ItemVendorApiClient(HttpClient http) : base(http) { }

    public List<ItemVendor> GetAll() => GetList<ItemVendor>("api/item-vendors");
    public List<ItemVendor> GetByItemId(int itemId) => GetList<ItemVendor>($"api/item-vendors/by-item/{itemId}");

    public void Save(ItemVendor iv)
    {
        // The server's saved copy is read only for its ItemVendorId, which is written onto the
        // caller's object. After Save, the caller's instance carries the server-assigned id.
        var saved = PostReturn<ItemVendor, ItemVendor>("api/item-vendors", iv);
        iv.ItemVendorId = saved.ItemVendorId;
    }

    public void Delete(int id) => Delete($"api/item-vendors/{id}");
}
