/*
 * Declares storage for location assignments under a production zone location. Deletion takes both
 * the zone location id and the assignment id.
 */
using System.Collections.Generic;
using ValleLin.Core.Models;

namespace ValleLin.Core.Interfaces.Repositories
{
    public interface IProductionZoneLocationAssignmentRepository
    {
        List<ProductionZoneLocationAssignment> GetByZone(int productionZoneLocationId);
        void Save(ProductionZoneLocationAssignment assignment);
        void Delete(int productionZoneLocationId, int assignmentId);
    }
}
