/*
 * Describes a shopping plan as a list of items to buy plus plan-level totals and route steps. Each
 * item carries its gross need, on-hand and net quantity, and its LineTotal is computed as
 * NetQtyToBuy times UnitPrice, so 3 units at 4.00 give 12.00. The plan's totals are plain settable
 * values and are not summed from Items here.
 */
using System.Collections.Generic;

namespace ValleLin.Core.Models
{
    public class ShoppingItem
    {
        public int ItemId { get; set; }
        public string? ItemCode { get; set; }
        public string? ItemName { get; set; }
        public string? BaseUom { get; set; }
        public string? Category { get; set; }
        public string? ResolutionMethod { get; set; }
        public int? GenericMasterId { get; set; }
        public List<string> DemandSources { get; set; } = new();
        public decimal GrossQtyRequired { get; set; }
        public decimal QtyOnHand { get; set; }
        public decimal NetQtyToBuy { get; set; }
        public int? VendorId { get; set; }
        public string? VendorName { get; set; }
        public string? VendorSku { get; set; }
        public decimal UnitPrice { get; set; }
        public decimal LineTotal => NetQtyToBuy * UnitPrice;
        public bool IsOptimized { get; set; }
    }
    public class ShoppingPlan
    {
        public List<ShoppingItem> Items { get; set; } = new();
        public decimal TotalGoodsCost { get; set; }
        public decimal TotalTripCost { get; set; }
        public List<string> RouteSteps { get; set; } = new();
    }
}
