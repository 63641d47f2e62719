/*
 * Declares barcode storage keyed by the barcode string itself, with lookup, per-item listing,
 * upsert and delete.
 */
using System.Collections.Generic;
using ValleLin.Core.Models;

namespace ValleLin.Core.Interfaces.Repositories
{
    public interface IBarcodesRepository
    {
        Barcode GetByBarcode(string barcode);
        List<Barcode> GetForItem(int itemId);
        void Upsert(Barcode barcode);
        void Delete(string barcode);
    }
}
