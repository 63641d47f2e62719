using System.Collections.Generic;
using ValleLin.Core.Models;

namespace ValleLin.Core.Interfaces.Repositories
{
    /// <summary>
    /// Production-floor label batch transaction lifecycle.
    /// </summary>
    public interface ILabelBatchRepository
    {
        List<LabelBatch> GetAll();
        /// <summary>
        /// Returns at most maxCount batches, 100 by default.
        /// </summary>
        List<LabelBatch> GetRecent(int maxCount = 100);
        List<LabelBatch> GetByStatus(string status);
        /// <summary>
        /// GetById and GetByBatchCode return null when no batch is found.
        /// </summary>
        LabelBatch? GetById(int batchId);
        LabelBatch? GetByBatchCode(string batchCode);
        int Create(LabelBatch batch);
        void Update(LabelBatch batch);
        void Delete(int batchId);

        /// <summary>
        /// Mark batches that reference a template at an older revision as superseded.
        /// </summary>
        void MarkSupersededForTemplate(int templateId, int newRevision, string? changedBy = null);

        /// <summary>
        /// Run the consume-time checks against a batch code.
        /// </summary>
        LabelBatchValidationResult ValidateForConsume(string batchCode, int currentTemplateRevision, string? currentBomRevision = null);

        /// <summary>
        /// Mark a batch as consumed.
        /// </summary>
        void Consume(int batchId, string consumedBy, string? stagingLocation, string? overrideApprovedBy = null, string? overrideReason = null);
    }
}
