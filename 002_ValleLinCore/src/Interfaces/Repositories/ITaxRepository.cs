/*
 * Declares the tax list and the links from items and vendors to tax ids. Each Save call takes the
 * whole set of ids for one item or vendor. The vendor save accepts any IEnumerable, while the item
 * save takes a List.
 */
using System.Collections.Generic;
using ValleLin.Core.Models;

namespace ValleLin.Core.Interfaces.Repositories
{
    public interface ITaxRepository
    {
        List<Tax> GetAll();
        void Insert(Tax tax);
        void Delete(int taxId);

        List<int> GetTaxIdsForItem(int itemId);
        void SaveItemTaxes(int itemId, List<int> taxIds);

        List<int> GetTaxIdsForVendor(int vendorId);
        void SaveVendorTaxes(int vendorId, IEnumerable<int> taxIds);
    }

    /// <summary>
    /// Tax is declared here with no members.
    /// </summary>
    public class Tax { }
}
