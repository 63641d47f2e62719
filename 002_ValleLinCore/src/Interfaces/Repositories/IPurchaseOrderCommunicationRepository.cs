/*
 * Declares purchase order communication tracking: reading a PO's history, and recording dispatches
 * and supplier responses from command objects, each with an optional recordedBy string.
 */
using ValleLin.Core.Models;

namespace ValleLin.Core.Interfaces.Repositories
{
    public interface IPurchaseOrderCommunicationRepository
    {
        PurchaseOrderCommunicationHistory GetHistory(int poId);

        PurchaseOrderDispatch RecordDispatch(
            int poId,
            RecordPurchaseOrderDispatchCommand command,
            string? recordedBy = null);

        PurchaseOrderSupplierResponse RecordSupplierResponse(
            int poId,
            RecordPurchaseOrderSupplierResponseCommand command,
            string? recordedBy = null);
    }
}
