/*
 * Declares storage for stock reserved by production orders. Commitments are created and deleted
 * per order, reduced per order line by issued quantities, and totalled per item, optionally as of
 * a date.
 */
using System;
using System.Collections.Generic;
using ValleLin.Core.Models;

namespace ValleLin.Core.Interfaces.Repositories
{
    public interface IInventoryCommitmentRepository
    {
        List<InventoryCommitment> GetByProductionOrderId(int productionOrderId);
        List<InventoryCommitment> GetByItemId(int itemId);
        decimal GetTotalCommitted(int itemId, DateTime? asOfDate = null);
        void CreateForOrder(int productionOrderId, List<InventoryCommitment> commitments);
        void ReduceCommitment(int productionOrderLineId, decimal qtyIssued);
        void DeleteForOrder(int productionOrderId);
    }
}
