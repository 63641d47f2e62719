/*
 * Reads, updates and searches inventory lots over HTTP through the base class helpers. Update uses
 * PUT on the collection route, with no lot id in the path.
 */
using ValleLin.Core.Interfaces.Repositories;
using ValleLin.Core.Models;
using ValleLin.Core.Interfaces.Services;
using System.Collections.Generic;

namespace ValleLin.Client;

public class ItemLotsApiClient : ApiClientBase, IItemLotsRepository
{
    public ItemLotsApiClient(HttpClient http) : base(http) { }

    public ItemLot GetById(int lotId) => Get<ItemLot>($"api/lots/{lotId}");
    public List<ItemLot> GetAll() => GetList<ItemLot>("api/lots");
    public void UpdateLot(ItemLot lot) => Put("api/lots", lot);
    /// <summary>
    /// A null query is sent as an empty q parameter rather than being passed to EscapeDataString as
    /// null.
    /// </summary>
    public List<LotSearchResult> SearchInventory(string query) => GetList<LotSearchResult>(
        $"api/lots/search?q={Uri.EscapeDataString(query ?? string.Empty)}");
}
