/*
 * Exposes print-job storage as HTTP calls under api/printjobs, implementing the repository
 * interface over ApiClientBase. Reads return lists or a nullable job. Create writes the
 * server-assigned id back onto the caller's object. Status changes go to a dedicated status
 * sub-route instead of a full Update.
 */
using ValleLin.Core.Interfaces.Repositories;
using ValleLin.Core.Models;

namespace ValleLin.Client;

public sealed class PrintJobApiClient : ApiClientBase, IPrintJobRepository
{
    public PrintJobApiClient(HttpClient http) : base(http) { }

    public List<PrintJob> GetAll() =>
        GetList<PrintJob>("api/printjobs");

    public List<PrintJob> GetRecent(int maxCount = 50) =>
        GetList<PrintJob>($"api/printjobs/recent?maxCount={maxCount}");

    public List<PrintJob> GetByStatus(string status) =>
        GetList<PrintJob>($"api/printjobs/status/{status}");

    public PrintJob? GetById(int jobId) =>
        Get<PrintJob>($"api/printjobs/{jobId}");

    public int Create(PrintJob job)
    {
        // The server's copy is the source of the new id. On a null response the caller's job keeps
        // its old PrintJobId and the method returns 0.
        var saved = PostReturn<PrintJob, PrintJob>("api/printjobs", job);
        if (saved is not null)
        {
            job.PrintJobId = saved.PrintJobId;
            return saved.PrintJobId;
        }
        return 0;
    }

    public void Update(PrintJob job) =>
        Put($"api/printjobs/{job.PrintJobId}", job);

    public void Delete(int jobId) =>
        Delete($"api/printjobs/{jobId}");

    /// <summary>
    /// The anonymous object is serialized with property names status and errorMessage, and
    /// errorMessage stays null unless supplied.
    /// </summary>
    public void UpdateStatus(int jobId, string status, string? errorMessage = null) =>
        Post($"api/printjobs/{jobId}/status", new { status, errorMessage });
}
