/*
 * Declares read-only staging views: a queue workbench from a request, plus line inventory and a
 * completion preview for one production order id.
 */
using ValleLin.Core.Models;

namespace ValleLin.Core.Interfaces.Services
{
    public interface IProductionStagingService
    {
        ProductionStagingWorkbench GetWorkbench(ProductionStagingQueueRequest request);
        ProductionLineInventorySnapshot GetLineInventory(int productionOrderId);
        ProductionCompletionPreview GetCompletionPreview(int productionOrderId);
    }
}
