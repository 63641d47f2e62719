/*
 * Sealed model types for procurement-exception work items, events, reconcile results, draft
 * previews and the commands that act on them. None declares members, and none can be subclassed.
 */
namespace ValleLin.Core.Models;

public sealed class ProcurementExceptionWorkItem { }

public sealed class ProcurementExceptionEvent { }

public sealed class ProcurementExceptionReconcileResult { }

public sealed class ProcurementExceptionDraftPreviewRequest { }

public sealed class ProcurementExceptionDraftPreview { }

public sealed class ProcurementExceptionDraftCreateCommand { }

public sealed class ProcurementExceptionDraftCreateResult { }

public sealed class ProcurementExceptionAssignCommand { }

public sealed class ProcurementExceptionAcknowledgeCommand { }

public sealed class ProcurementExceptionResolveCommand { }
