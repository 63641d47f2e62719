/*
 * Declares plain storage for vendors: list, get by id, save, and delete by id.
 */
using System.Collections.Generic;
using ValleLin.Core.Models;

namespace ValleLin.Core.Interfaces.Repositories
{
    public interface IVendorRepository
    {
        List<Vendor> GetAll();
        Vendor GetById(int id);
        void Save(Vendor vendor);
        void Delete(int vendorId);
    }
}
