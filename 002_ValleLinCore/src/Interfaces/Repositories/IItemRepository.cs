/*
 * Declares item access: lookup by id or item code, text search over items or generic items,
 * listing a generic's children, a per-item inventory summary keyed by item id, and effective cost.
 */
using System.Collections.Generic;
using ValleLin.Core.Models;

namespace ValleLin.Core.Interfaces.Repositories
{
    public interface IItemRepository
    {
        List<Item> GetAll();
        List<Item> GetAllActive();
        Item GetById(int id);
        Item GetByItemCode(string itemCode);
        List<Item> Search(string query);
        List<Item> SearchGenerics(string query);
        List<Item> GetChildrenOfGeneric(int genericItemId);
        Dictionary<int, decimal> GetInventorySummary();
        decimal GetEffectiveCost(int itemId);
        decimal GetEffectiveCost(Item item);
        void Save(Item item);
        void Delete(int itemId);
    }
}
