/*
 * Maps item repository calls onto item HTTP endpoints, each one a single GET, POST or DELETE
 * through the base class helpers, with no state kept between calls. Item codes and search text are
 * percent-encoded before they go into the URL.
 */
using ValleLin.Core.Interfaces.Repositories;
using ValleLin.Core.Models;
using System.Collections.Generic;

namespace ValleLin.Client;

public class ItemApiClient : ApiClientBase, IItemRepository
{
    public ItemApiClient(HttpClient http) : base(http) { }

    /// <summary>
    /// The /all route backs GetAll, while the bare api/items route backs GetAllActive.
    /// </summary>
    public List<Item> GetAll()          => GetList<Item>("api/items/all");
    public List<Item> GetAllActive()    => GetList<Item>("api/items");
    public Item GetById(int id)         => Get<Item>($"api/items/{id}");
    /// <summary>
    /// EscapeDataString throws ArgumentNullException on a null code, while Search maps a null query
    /// to an empty string first. A code such as AB/12 is sent as AB%2F12, so its slash stays inside
    /// one path segment.
    /// </summary>
    public Item GetByItemCode(string code) => Get<Item>($"api/items/by-code/{Uri.EscapeDataString(code)}");
    public List<Item> Search(string q)  => GetList<Item>($"api/items/search?q={Uri.EscapeDataString(q ?? "")}");
    public List<Item> SearchGenerics(string q) => GetList<Item>($"api/items/search-generics?q={Uri.EscapeDataString(q ?? "")}");
    public List<Item> GetChildrenOfGeneric(int id) => GetList<Item>($"api/items/{id}/children");

    /// <summary>Server resolves the effective cost.</summary>
    public decimal GetEffectiveCost(int id) => Get<decimal>($"api/items/{id}/effective-cost");

    /// <summary>Delegates to the id overload.</summary>
    public decimal GetEffectiveCost(Item item) => GetEffectiveCost(item.ItemId);

    /// <summary>Inventory summary for all items in one call.</summary>
    public Dictionary<int, decimal> GetInventorySummary() =>
        Get<Dictionary<int, decimal>>("api/items/inventory-summary") ?? new();

    /// <summary>
    /// Save posts the item and returns nothing, so no server-assigned id is copied back onto the
    /// caller's item.
    /// </summary>
    public void Save(Item item)         => Post("api/items", item);
    public void Delete(int id)          => Delete($"api/items/{id}");
    /// <summary>
    /// The whole list goes out in one request, and the server's BulkImportResult comes back.
    /// </summary>
    public BulkImportResult BulkImport(List<Item> items) =>
        PostReturn<List<Item>, BulkImportResult>("api/items/bulk", items);

    /// <summary>Item as resolved by the server.</summary>
    public Item GetResolvedById(int id) => Get<Item>($"api/items/{id}/resolved");
    /// <summary>
    /// The code is escaped here in the same way as in GetByItemCode before /resolved is appended.
    /// </summary>
    public Item GetResolvedByItemCode(string code) => Get<Item>(
        $"api/items/by-code/{Uri.EscapeDataString(code)}/resolved");
}
