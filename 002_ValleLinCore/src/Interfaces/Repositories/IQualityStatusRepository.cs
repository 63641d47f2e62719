/*
 * Declares storage for quality statuses: list all or active only, fetch, save and delete by id.
 */
using System.Collections.Generic;
using ValleLin.Core.Models;

namespace ValleLin.Core.Interfaces.Repositories
{
    public interface IQualityStatusRepository
    {
        List<QualityStatus> GetAll();
        List<QualityStatus> GetAllActive();
        QualityStatus GetById(int id);
        void Save(QualityStatus qs);
        void Delete(int id);
    }
}
