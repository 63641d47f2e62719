/*
 * Declares material planning that builds a raw shopping plan for a date range, and a second step
 * that takes a plan and returns an optimized ShoppingPlan.
 */
using System;
using ValleLin.Core.Models;

namespace ValleLin.Core.Interfaces.Services
{
    public interface IMrpService
    {
        ShoppingPlan GetRawShoppingList(DateTime fromDate, DateTime toDate);
        ShoppingPlan OptimizeShoppingList(ShoppingPlan currentPlan);
    }
}
