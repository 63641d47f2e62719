/*
 * Declares how recipes are stored and found: listing, text search, lookup by item code or by an
 * item the recipe uses, saving and deleting, replacing a recipe's lines, and recording cost
 * snapshots whose history is read back per recipe.
 */
using System.Collections.Generic;
using ValleLin.Core.Models;

namespace ValleLin.Core.Interfaces.Repositories
{
    public interface IRecipeRepository
    {
        List<Recipe> GetAll();
        List<Recipe> SearchRecipes(string query);
        List<Recipe> GetRecipesUsingItemId(int itemId);
        Recipe GetByItemCode(string itemCode);
        void Save(Recipe recipe);
        void Delete(int recipeId);
        List<RecipeLine> GetLines(int recipeId);
        void SaveLines(int recipeId, List<RecipeLine> lines);
        void SaveCostSnapshot(RecipeCostSnapshot snapshot);
        List<RecipeCostSnapshot> GetCostHistory(int recipeId);
    }
}
