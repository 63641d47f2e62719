/*
 * Declares the procurement exception workflow. A plant-wide reconcile call returns a reconcile
 * result. Work items are listed with filters, read by id with their event history, and moved on by
 * assign, acknowledge and resolve commands. A draft purchase order can be previewed before it is
 * created.
 */
using System.Collections.Generic;
using ValleLin.Core.Models;

namespace ValleLin.Core.Interfaces.Services
{
    public interface IProcurementExceptionWorkflowService
    {
        ProcurementExceptionReconcileResult ReconcilePlantWide();

        /// <summary>
        /// Every filter is optional: status, site and assignee default to null, resolved items are
        /// left out by default, and at most 250 rows are asked for unless the limit is set.
        /// </summary>
        List<ProcurementExceptionWorkItem> GetWorkItems(
            string status = null,
            int? siteId = null,
            int? assignedUserId = null,
            bool includeResolved = false,
            int limit = 250);

        /// <summary>
        /// Work items are keyed by long ids, unlike most int-keyed records elsewhere.
        /// </summary>
        ProcurementExceptionWorkItem GetById(long workItemId);
        List<ProcurementExceptionEvent> GetHistory(long workItemId);
        ProcurementExceptionDraftPreview PreviewDraftPurchaseOrder(long workItemId, ProcurementExceptionDraftPreviewRequest request);
        ProcurementExceptionDraftCreateResult CreateDraftPurchaseOrder(long workItemId, ProcurementExceptionDraftCreateCommand command);
        ProcurementExceptionWorkItem Assign(long workItemId, ProcurementExceptionAssignCommand command);
        ProcurementExceptionWorkItem Acknowledge(long workItemId, ProcurementExceptionAcknowledgeCommand command);
        ProcurementExceptionWorkItem Resolve(long workItemId, ProcurementExceptionResolveCommand command);
    }
}
