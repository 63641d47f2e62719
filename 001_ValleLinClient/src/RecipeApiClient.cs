/*
 * Implements the recipe repository by mapping each method to a route under api/recipes on the
 * injected HttpClient, with the HTTP work done by helpers inherited from ApiClientBase. Most
 * methods are single-call reads or writes. Save also copies server-assigned values back onto the
 * caller's object, so the same instance can be used after an insert.
 */
using ValleLin.Core.Models;
using ValleLin.Core.Interfaces.Repositories;

namespace ValleLin.Client
{
    /// <summary>HTTP client for the recipe endpoints on ValleLin.Server.</summary>
    public class RecipeApiClient : ApiClientBase, IRecipeRepository
    {
        public RecipeApiClient(System.Net.Http.HttpClient http) : base(http) { }

        public List<Recipe> GetAll() => GetList<Recipe>("api/recipes");
        /// <summary>
        /// A null query is sent as an empty q value rather than being left out. Escaping keeps
        /// spaces, ampersands or slashes in the term inside that one parameter.
        /// </summary>
        public List<Recipe> SearchRecipes(string q) => GetList<Recipe>("api/recipes/search?q=" + Uri.EscapeDataString(q ?? ""));
        public List<Recipe> GetRecipesUsingItemId(int itemId) => GetList<Recipe>($"api/recipes/using-item/{itemId}");

        public Recipe GetByItemCode(string code)
            => Get<Recipe>("api/recipes/by-code/" + Uri.EscapeDataString(code));

        public void Save(Recipe r)
        {
            // Server upsert handles both insert and update.
            var result = PostReturn<Recipe, Recipe>("api/recipes", r);
            if (result != null)
            {
                // Only the id and number are copied back. Any other fields the server changed are
                // not applied to r.
                r.RecipeId = result.RecipeId;
                r.RecipeNumber = result.RecipeNumber;
            }
        }

        public void Delete(int id) => Delete($"api/recipes/{id}");

        public List<RecipeLine> GetLines(int recipeId) => GetList<RecipeLine>($"api/recipes/{recipeId}/lines");

        public void SaveLines(int recipeId, List<RecipeLine> lines)
            => Post($"api/recipes/{recipeId}/lines", lines);

        public void SaveCostSnapshot(RecipeCostSnapshot snapshot)
            => Post($"api/recipes/{snapshot.RecipeId}/cost-snapshot", snapshot);

        public List<RecipeCostSnapshot> GetCostHistory(int recipeId)
            => GetList<RecipeCostSnapshot>($"api/recipes/{recipeId}/cost-history");
    }
}
