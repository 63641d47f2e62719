/*
 * Declares storage for bins within a location, including a per-location default bin and bulk calls
 * that replace a location's bins from a list of codes or delete them all.
 */
using System.Collections.Generic;
using ValleLin.Core.Models;

namespace ValleLin.Core.Interfaces.Repositories
{
    public interface ILocationBinRepository
    {
        List<LocationBin> GetByLocationId(int locationId);
        LocationBin GetById(int binId);
        LocationBin GetDefaultBin(int locationId);
        void EnsureDefaultBin(int locationId);
        void Save(LocationBin bin);
        void Delete(int binId);
        void ReplaceAllForLocation(int locationId, List<string> binCodes);
        void DeleteAllForLocation(int locationId);
    }
}
