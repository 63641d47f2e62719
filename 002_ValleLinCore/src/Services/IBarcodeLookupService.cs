/*
 * Declares a lookup that takes an already normalized barcode and returns a BarcodeLookupResult.
 */
using ValleLin.Core.Models;

namespace ValleLin.Core.Services
{
    public interface IBarcodeLookupService
    {
        BarcodeLookupResult Lookup(string normalizedBarcode);
    }
}
