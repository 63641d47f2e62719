/*
 * Declares one call that returns a cost estimate for an item id.
 */
using ValleLin.Core.Models;

namespace ValleLin.Core.Interfaces.Services
{
    public interface ICostingService
    {
        CostEstimate GetEstimate(int itemId);
    }
}
