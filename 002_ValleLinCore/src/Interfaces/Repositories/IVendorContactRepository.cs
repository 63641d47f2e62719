/*
 * Declares storage for vendor contacts. Reads by vendor leave out inactive contacts unless
 * includeInactive is true, and Save returns a VendorContact instead of void.
 */
using System.Collections.Generic;
using ValleLin.Core.Models;

namespace ValleLin.Core.Interfaces.Repositories
{
    public interface IVendorContactRepository
    {
        List<VendorContact> GetByVendor(int vendorId, bool includeInactive = false);
        VendorContact GetById(int vendorContactId);
        VendorContact Save(VendorContact contact);
        void Delete(int vendorContactId);
    }
}
