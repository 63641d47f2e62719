/*
 * Maps unit-conversion records and unit-code lookups onto server routes, one request per call
 * through the base class helpers: reads go to GET routes, saves to POST and deletes to DELETE with
 * the id in the path.
 */
using ValleLin.Core.Interfaces.Repositories;
using ValleLin.Core.Models;

namespace ValleLin.Client;

public class UnitConversionApiClient : ApiClientBase, IUnitConversionRepository
{
    public UnitConversionApiClient(HttpClient http) : base(http) { }

    public List<UnitConversion> GetAll() => GetList<UnitConversion>("api/unit-conversions");
    public List<UnitConversion> GetForItem(int itemId) => GetList<UnitConversion>($"api/unit-conversions?itemId={itemId}");

    /// <summary>
    /// A unit the server cannot map is returned as entered.
    /// </summary>
    public string ResolveUomCode(string uom) =>
        Get<string>($"api/unit-conversions/resolve-uom?uom={Uri.EscapeDataString(uom)}") ?? uom;

    public void Save(UnitConversion conversion) => Post("api/unit-conversions", conversion);
    /// <summary>
    /// This int overload only builds the route and calls the base class Delete(string), which sends
    /// the request; it does not call itself.
    /// </summary>
    public void Delete(int id) => Delete($"api/unit-conversions/{id}");
}
