/*
 * Reads and writes shelf-life days per category under api/shelf-life.
 */
using ValleLin.Core.Interfaces.Repositories;
using System.Net.Http.Json;

namespace ValleLin.Client;

public class ShelfLifeApiClient : ApiClientBase, IShelfLifeRulesRepository
{
    public ShelfLifeApiClient(HttpClient http) : base(http) { }
    /// <summary>
    /// A null result from Get is replaced with an empty dictionary, so this method never returns
    /// null.
    /// </summary>
    public Dictionary<string, int> GetAll()
        => Get<Dictionary<string, int>>("api/shelf-life") ?? [];
    public void SaveRule(string cat, int days)
    {
        // Category and days both go in the query string, and an empty object is posted as the
        // body.
        var url = $"api/shelf-life?category={Uri.EscapeDataString(cat)}&days={days}";
        Post(url, new { });
    }
    // interface-driven name
    public int? GetByCategory(string cat)
        => string.IsNullOrWhiteSpace(cat) ? null : Get<int?>($"api/shelf-life/{Uri.EscapeDataString(cat)}");

    // Alternate name that wraps the interface method so both work
    public int? GetDaysForCategory(string cat) => GetByCategory(cat);
}
