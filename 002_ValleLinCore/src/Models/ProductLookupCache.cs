/*
 * Holds one cached barcode lookup: the provider queried, a status code, the raw JSON response and
 * the fetch time as text.
 */
namespace ValleLin.Core.Models
{
    public class ProductLookupCache
    {
        public string BarcodeValue { get; set; } = null!;
        public string Provider     { get; set; } = null!;
        public int    Status       { get; set; }
        public string RawJson      { get; set; } = null!;
        public string FetchedUtc   { get; set; } = null!;
    }
}
