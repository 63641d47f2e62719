/*
 * Asks the server to convert quantities between units, to give the factor between two units, and
 * to list the units a unit converts to, optionally for one item. Unit codes are escaped into the
 * query, and ItemQuery adds the item filter only when an id is given.
 */
using System.Globalization;
using ValleLin.Core.Interfaces.Services;
using ValleLin.Core.Models;

namespace ValleLin.Client;

/// <summary>
/// Unit conversion done by the server; a pair with no known factor reads as null.
/// </summary>
public class UnitConversionServiceApiClient : ApiClientBase, IUnitConversionService
{
    public UnitConversionServiceApiClient(HttpClient http) : base(http) { }

    public decimal Convert(decimal quantity, string fromUom, string toUom, int? itemId = null) =>
        PostReturn<object, decimal>("api/unit-conversions/convert", new { quantity, fromUom, toUom, itemId });

    public decimal? GetFactor(string fromUom, string toUom, int? itemId = null) =>
        Get<decimal?>($"api/unit-conversions/factor?from={Uri.EscapeDataString(fromUom)}&to={Uri.EscapeDataString(toUom)}{ItemQuery(itemId)}");

    /// <summary>
    /// Costs one factor request. A pair the server cannot relate answers empty, as bag to lb does
    /// in the tests, so this returns false.
    /// </summary>
    public bool CanConvert(string fromUom, string toUom, int? itemId = null) => GetFactor(fromUom, toUom, itemId).HasValue;

    public List<UnitOfMeasure> GetConvertibleUoms(string fromUom, int? itemId = null) =>
        GetList<UnitOfMeasure>($"api/unit-conversions/convertible-uoms?from={Uri.EscapeDataString(fromUom)}{ItemQuery(itemId)}");

    /// <summary>
    /// With no item the suffix is empty and the route ends at the from or to parameter; with item 5
    /// it adds &amp;itemId=5, written the same under every culture.
    /// </summary>
    private static string ItemQuery(int? itemId) =>
        itemId.HasValue ? "&itemId=" + itemId.Value.ToString(CultureInfo.InvariantCulture) : "";
}
