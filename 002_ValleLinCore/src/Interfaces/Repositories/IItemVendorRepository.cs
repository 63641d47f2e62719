/*
 * Declares storage for item-vendor links: list all or by item, save, and delete by link id.
 */
using System.Collections.Generic;
using ValleLin.Core.Models;

namespace ValleLin.Core.Interfaces.Repositories
{
    public interface IItemVendorRepository
    {
        List<ItemVendor> GetAll();
        List<ItemVendor> GetByItemId(int itemId);
        void Save(ItemVendor iv);
        void Delete(int itemVendorId);
    }
}
