/*
 * A shopping list header with an integer status and a text creation timestamp.
 */
namespace ValleLin.Core.Models
{
    public class ShoppingList
    {
        public int ShoppingListId { get; set; }
        public string? CreatedUtc { get; set; }
        public int Status { get; set; }
        public string? Notes { get; set; }
    }
}
