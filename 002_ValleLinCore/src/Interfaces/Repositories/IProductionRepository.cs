using System;
using System.Collections.Generic;
using ValleLin.Core.Models;

namespace ValleLin.Core.Interfaces.Repositories
{
    /// <summary>
    /// Repository interface for production order data access.
    /// </summary>
    public interface IProductionRepository
    {
        /// <summary>Get the next available DocNum.</summary>
        int GetNextDocNum();

        /// <summary>
        /// Reports the next DocNum without advancing the counter — for display only.
        /// Use <see cref="GetNextDocNum"/> when the doc number must be consumed.
        /// </summary>
        int PeekNextDocNum();

        /// <summary>Get a production order by primary key ID.</summary>
        ProductionOrder GetById(int id);

        /// <summary>Get a production order by its DocNum.</summary>
        ProductionOrder GetByDocNum(int docNum);

        /// <summary>
        /// qtyToMake scales the recipe into a new order template.
        /// </summary>
        ProductionOrder CreateTemplateFromRecipe(string recipeItemCode, decimal qtyToMake);

        /// <summary>
        /// Resolves generic items in the order to matching child items.
        /// </summary>
        ProductionOrder ResolveGenerics(ProductionOrder order);

        /// <summary>Search orders by a free-text query and optional date range.</summary>
        List<ProductionOrder> SearchOrders(string query, DateTime? fromDate = null, DateTime? toDate = null);

        /// <summary>
        /// Search orders with filters for item code, doc number, and date range.
        /// </summary>
        List<ProductionOrder> SearchAdvanced(string itemCode, int? docNum, DateTime? minDate, DateTime? maxDate);

        /// <summary>
        /// Search orders with filters on a selected date field and optional status.
        /// </summary>
        List<ProductionOrder> SearchAdvanced(string? itemCode, int? docNum, DateTime? minDate, DateTime? maxDate,
            string? dateField, string? status = null);

        /// <summary>Insert or update a production order.</summary>
        void Save(ProductionOrder order);

        /// <summary>Delete a production order.</summary>
        void Delete(int productionOrderId);

        /// <summary>Get all DocNums.</summary>
        List<int> GetAllDocNums();
    }
}
