using ValleLin.Core.Models;

namespace ValleLin.Core.Interfaces.Repositories
{
    /// <summary>Data access for item nutrition data.</summary>
    public interface IItemNutritionRepository
    {
        /// <summary>
        /// Returns null when the item has no nutrition data.
        /// </summary>
        ItemNutrition? GetByItemId(int itemId);
        void Save(ItemNutrition nutrition);
        void Delete(int itemId);
    }
}
