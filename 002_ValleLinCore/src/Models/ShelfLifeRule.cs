namespace ValleLin.Core.Models
{
    /// <summary>
    /// Shelf life in days for one category.
    /// </summary>
    public class ShelfLifeRule
    {
        public string Category { get; set; }   // produce, dairy, frozen, meat
        public int Days { get; set; }
    }
}
