/*
 * Declares storage for location types: list all or active only, save, and delete by id.
 */
using System.Collections.Generic;
using ValleLin.Core.Models;

namespace ValleLin.Core.Interfaces.Repositories
{
    public interface ILocationTypeRepository
    {
        List<LocationType> GetAll();
        List<LocationType> GetAllActive();
        void Save(LocationType locType);
        void Delete(int id);
    }
}
