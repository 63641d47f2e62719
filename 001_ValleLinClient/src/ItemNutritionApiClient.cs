/*
 * Reads, saves and deletes one nutrition record per item. Reads and deletes are addressed by the
 * item id, not by a separate nutrition id.
 */
using ValleLin.Core.Interfaces.Repositories;
using ValleLin.Core.Models;

namespace ValleLin.Client;

public class ItemNutritionApiClient : ApiClientBase, IItemNutritionRepository
{
    public ItemNutritionApiClient(HttpClient http) : base(http) { }

    public ItemNutrition GetByItemId(int itemId) => Get<ItemNutrition>($"api/nutrition/{itemId}");
    public void Save(ItemNutrition nutrition) => Post("api/nutrition", nutrition);
    public void Delete(int itemId) => Delete($"api/nutrition/{itemId}");
}
