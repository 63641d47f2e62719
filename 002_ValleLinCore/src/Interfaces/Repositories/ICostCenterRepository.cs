/*
 * Declares storage for cost centers, listable whole or active-only, and for the overhead rates
 * under each center, which are deleted by their own id.
 */
using System.Collections.Generic;
using ValleLin.Core.Models;

namespace ValleLin.Core.Interfaces.Repositories
{
    public interface ICostCenterRepository
    {
        List<CostCenter> GetAll();
        List<CostCenter> GetAllActive();
        CostCenter GetById(int id);
        void Save(CostCenter cc);
        void Delete(int id);
        List<OverheadRate> GetRates(int costCenterId);
        void SaveRate(OverheadRate rate);
        void DeleteRate(int rateId);
    }
}
