/*
 * Declares storage for labor entries, queried by production order, or by employee or cost center
 * with optional date bounds.
 */
using System;
using System.Collections.Generic;
using ValleLin.Core.Models;

namespace ValleLin.Core.Interfaces.Repositories
{
    public interface ILaborEntryRepository
    {
        List<LaborEntry> GetByProductionOrder(int productionOrderId);
        List<LaborEntry> GetByEmployee(int employeeId, DateTime? from = null, DateTime? to = null);
        List<LaborEntry> GetByCostCenter(int costCenterId, DateTime? from = null, DateTime? to = null);
        /// <summary>
        /// Combines all of those filters in one call, and every parameter defaults to null.
        /// </summary>
        List<LaborEntry> Search(DateTime? from = null, DateTime? to = null, int? employeeId = null, int? costCenterId = null, int? productionOrderId = null);
        void Save(LaborEntry entry);
        void Delete(int entryId);
    }
}
