/*
 * Implements the commitment repository over HTTP for reads: commitments for a production order or
 * an item, and an item's committed total. The three write methods throw NotSupportedException
 * whatever their arguments, so code running against this client must not call them. Its
 * availability lookups use the same routes as InventoryApiClient but send the need date without
 * its time.
 */
using System.Collections.Generic;
using System.Net.Http;
using ValleLin.Core.Interfaces.Repositories;
using ValleLin.Core.Models;

namespace ValleLin.Client;

/// <summary>
/// Client-side proxy for <see cref="IInventoryCommitmentRepository"/>.
/// All operations are read-only from the client's perspective — commitment
/// writes are always performed server-side by InventoryService or
/// ServerProductionRepository.
/// </summary>
public class InventoryCommitmentApiClient : ApiClientBase, IInventoryCommitmentRepository
{
    public InventoryCommitmentApiClient(HttpClient http) : base(http) { }

    public List<InventoryCommitment> GetByProductionOrderId(int productionOrderId) =>
        GetList<InventoryCommitment>($"api/commitments/for-order/{productionOrderId}");

    public List<InventoryCommitment> GetByItemId(int itemId) =>
        GetList<InventoryCommitment>($"api/commitments/for-item/{itemId}");

    public decimal GetTotalCommitted(int itemId, DateTime? asOfDate = null)
    {
        var url = $"api/commitments/total/{itemId}";
        // Only the calendar date is sent; for example, 14:30 on a given day becomes just that day.
        // The time of day does not affect the total.
        if (asOfDate.HasValue)
            url += $"?asOf={asOfDate.Value:yyyy-MM-dd}";
        return Get<decimal>(url);
    }

    // Write methods — not exposed to the thin client.
    // The server manages the commitment lifecycle.
    public void CreateForOrder(int productionOrderId,
        List<InventoryCommitment> commitments) =>
        throw new NotSupportedException(
            "CreateForOrder is managed server-side by ServerProductionRepository.Save().");

    /// <summary>
    /// Always throws, before any request is made.
    /// </summary>
    public void ReduceCommitment(int productionOrderLineId, decimal qtyIssued) =>
        throw new NotSupportedException(
            "ReduceCommitment is managed server-side by ServerInventoryService.");

    public void DeleteForOrder(int productionOrderId) =>
        throw new NotSupportedException(
            "DeleteForOrder is managed server-side by ServerProductionRepository.Delete().");

    public ItemAvailability GetAvailability(int itemId, System.DateTime? needDate = null)
    {
        var url = $"api/inventory/availability/{itemId}";
        // The yyyy-MM-dd form drops the time, so two need dates on the same day give the same
        // request. The result contains only digits and hyphens, so it is not escaped.
        if (needDate.HasValue)
            url += $"?needDate={needDate.Value:yyyy-MM-dd}";
        return Get<ItemAvailability>(url);
    }

    public List<ItemAvailability> GetAllAvailability(System.DateTime? needDate = null)
    {
        var url = "api/inventory/availability";
        if (needDate.HasValue)
            url += $"?needDate={needDate.Value:yyyy-MM-dd}";
        return GetList<ItemAvailability>(url);
    }
}
