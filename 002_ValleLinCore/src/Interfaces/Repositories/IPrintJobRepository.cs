/*
 * Declares storage for print jobs: list all, recent (50 by default) or by status, create returning
 * an int, full update, and a status change with an optional error message.
 */
using System.Collections.Generic;
using ValleLin.Core.Models;

namespace ValleLin.Core.Interfaces.Repositories
{
    public interface IPrintJobRepository
    {
        List<PrintJob> GetAll();
        List<PrintJob> GetRecent(int maxCount = 50);
        List<PrintJob> GetByStatus(string status);
        PrintJob? GetById(int jobId);
        int Create(PrintJob job);
        void Update(PrintJob job);
        void Delete(int jobId);
        void UpdateStatus(int jobId, string status, string? errorMessage = null);
    }
}
