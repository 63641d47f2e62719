/*
 * Declares shelf-life rules as a day count per category string. Single lookups return a nullable
 * int, and GetAll returns the whole category-to-days map.
 */
using System.Collections.Generic;

namespace ValleLin.Core.Interfaces.Repositories
{
    public interface IShelfLifeRulesRepository
    {
        int? GetByCategory(string category);
        int? GetDaysForCategory(string category);
        void SaveRule(string category, int days);
        Dictionary<string, int> GetAll();
    }
}
