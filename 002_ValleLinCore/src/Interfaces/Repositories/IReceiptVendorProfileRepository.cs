using System.Collections.Generic;
using ValleLin.Core.Models.Receipt;

namespace ValleLin.Core.Interfaces.Repositories
{
    /// <summary>
    /// CRUD for receipt vendor layout profiles.
    /// </summary>
    public interface IReceiptVendorProfileRepository
    {
        /// <summary>Get all vendor profiles.</summary>
        List<ReceiptVendorProfile> GetAll();

        /// <summary>Get all active profiles.</summary>
        List<ReceiptVendorProfile> GetActive();

        /// <summary>Get a profile by ID.</summary>
        ReceiptVendorProfile? GetById(int profileId);

        /// <summary>Get the profile for a specific vendor.</summary>
        ReceiptVendorProfile? GetByVendor(int vendorId);

        /// <summary>Insert or update a vendor profile.</summary>
        void Save(ReceiptVendorProfile profile);

        /// <summary>Delete a vendor profile.</summary>
        void Delete(int profileId);
    }
}
