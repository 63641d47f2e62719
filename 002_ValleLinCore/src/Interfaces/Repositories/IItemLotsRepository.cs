using System.Collections.Generic;
using ValleLin.Core.Models;

namespace ValleLin.Core.Interfaces.Repositories
{
    /// <summary>
    /// Repository for managing item lots.
    /// </summary>
    public interface IItemLotsRepository
    {
        /// <summary>Get a single lot by ID.</summary>
        ItemLot GetById(int lotId);

        /// <summary>Get all lots.</summary>
        List<ItemLot> GetAll();

        /// <summary>
        /// Update a lot.
        /// </summary>
        void UpdateLot(ItemLot lot);

        /// <summary>
        /// Search for lots currently in inventory.
        /// </summary>
        List<LotSearchResult> SearchInventory(string query);
    }
}
