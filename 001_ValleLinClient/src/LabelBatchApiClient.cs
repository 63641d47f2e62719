/*
 * Manages label batches: lookup by id, code, status or recency, plus create, update, delete, and a
 * validate-consume post followed by a consume post. Create copies the server-assigned id and batch
 * code back onto the caller's object. Marking batches as superseded is not offered from this
 * client.
 */
using ValleLin.Core.Interfaces.Repositories;
using ValleLin.Core.Models;
using System.Collections.Generic;

namespace ValleLin.Client;

public sealed class LabelBatchApiClient : ApiClientBase, ILabelBatchRepository
{
    public LabelBatchApiClient(HttpClient http) : base(http) { }

    public List<LabelBatch> GetAll() => GetList<LabelBatch>("api/labelbatches");
    /// <summary>
    /// maxCount defaults to 100 and is sent as a query value.
    /// </summary>
    public List<LabelBatch> GetRecent(int maxCount = 100) => GetList<LabelBatch>($"api/labelbatches/recent?maxCount={maxCount}");
    public List<LabelBatch> GetByStatus(string status) => GetList<LabelBatch>($"api/labelbatches/status/{status}");

    public LabelBatch GetById(int batchId) => Get<LabelBatch>($"api/labelbatches/{batchId}");
    public LabelBatch GetByBatchCode(string batchCode) => Get<LabelBatch>($"api/labelbatches/code/{batchCode}");

    /// <summary>
    /// Returns the new id, or 0 when the server returns no object. In that case the caller's batch
    /// keeps its old id and code.
    /// </summary>
    public int Create(LabelBatch batch)
    {
        var result = PostReturn<LabelBatch, LabelBatch>("api/labelbatches", batch);
        if (result != null)
        {
            batch.LabelBatchId = result.LabelBatchId;
            batch.BatchCode = result.BatchCode;
            return result.LabelBatchId;
        }
        return 0;
    }

    public void Update(LabelBatch batch) => Put($"api/labelbatches/{batch.LabelBatchId}", batch);
    public void Delete(int batchId) => Delete($"api/labelbatches/{batchId}");

    /// <summary>
    /// This always throws NotSupportedException, so code that calls it through
    /// ILabelBatchRepository gets an exception. According to its message, superseding happens on
    /// the server when template revisions are saved.
    /// </summary>
    public void MarkSupersededForTemplate(int templateId, int newRevision, string? changedBy = null)
        => throw new System.NotSupportedException("Batch supersede is handled server-side when template revisions are saved.");

    public LabelBatchValidationResult ValidateForConsume(
        string batchCode,
        int currentTemplateRevision,
        string? currentBomRevision = null)
    {
        // An anonymous object forms the request body. A null BOM revision is sent as an empty
        // string, so the field is always present.
        var payload = new
        {
            batchCode,
            currentTemplateRevision,
            currentBomRevision = currentBomRevision ?? string.Empty,
        };
        return PostReturn<object, LabelBatchValidationResult>("api/labelbatches/validate-consume", payload);
    }

    public void Consume(
        int batchId,
        string consumedBy,
        string stagingLocation,
        string? overrideApprovedBy = null,
        string? overrideReason = null)
    {
        // Each optional text value is replaced with an empty string when null, so the body always
        // carries all four fields and none of them is null.
        Post(
            $"api/labelbatches/{batchId}/consume",
            new
            {
                consumedBy = consumedBy ?? string.Empty,
                stagingLocation = stagingLocation ?? string.Empty,
                overrideApprovedBy = overrideApprovedBy ?? string.Empty,
                overrideReason = overrideReason ?? string.Empty,
            });
    }
}
