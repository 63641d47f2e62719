/*
 * Declares an asynchronous barcode lookup. The provider argument defaults to the string "ALL".
 */
using ValleLin.Core.Models;
using System.Threading.Tasks;

namespace ValleLin.Core.Interfaces.Services
{
    public interface IUpcLookupService
    {
        Task<UpcItemData> LookupBarcodeAsync(string barcode, string provider = "ALL");
    }
}
