/*
 * Holds the combined material-supply picture for one production order: demand, the base-unit
 * amounts allocated from on-hand and scheduled supply, and the shortage. Nothing here computes or
 * checks these totals against each other.
 */
using System;
using System.Collections.Generic;

namespace ValleLin.Core.Models;

public sealed class ProductionMaterialProcurementOrderImpact
{
    public int ProductionOrderId { get; set; }
    public int DocNum { get; set; }
    public DateTime FirstSupplyRequiredDate { get; set; }
    public DateTime? FirstShortageDate { get; set; }
    public decimal DemandQuantityBase { get; set; }
    public decimal OnHandAllocatedBase { get; set; }
    public decimal ScheduledAllocatedBase { get; set; }
    public decimal ShortageBase { get; set; }
    /// <summary>
    /// Both lists start empty, not null, so callers can add to them or loop over them without a
    /// null check.
    /// </summary>
    public List<int> LineNumbers { get; set; } = new();
    public List<int> ProductionZoneLocationIds { get; set; } = new();
    public string DemandClass { get; set; } = string.Empty;
    public string BaseUomCode { get; set; } = string.Empty;
}
