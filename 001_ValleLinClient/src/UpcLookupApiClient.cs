/*
 * Fetches product data for a barcode from the server's lookup route, asynchronously and straight
 * through the shared HttpClient rather than the base helpers.
 */
using System.Net.Http.Json;
using ValleLin.Core.Interfaces.Services;
using ValleLin.Core.Models;

namespace ValleLin.Client;

/// <summary>
/// Barcode lookup with outside providers, done by the server.
/// </summary>
public class UpcLookupApiClient : ApiClientBase, IUpcLookupService
{
    public UpcLookupApiClient(HttpClient http) : base(http) { }

    /// <summary>
    /// Provider defaults to ALL, giving ?provider=ALL. A JSON null reply becomes an
    /// InvalidOperationException, and ConfigureAwait(false) keeps the continuation off the caller's
    /// context.
    /// </summary>
    public async Task<UpcItemData> LookupBarcodeAsync(string barcode, string provider = "ALL") =>
        await _http.GetFromJsonAsync<UpcItemData>(
            $"api/upc-lookup/{Uri.EscapeDataString(barcode)}?provider={Uri.EscapeDataString(provider)}").ConfigureAwait(false)
        ?? throw new InvalidOperationException("The barcode lookup returned no data.");
}
