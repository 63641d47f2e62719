using System;
using System.Collections.Generic;

namespace ValleLin.Core.Models;

/// <summary>
/// Read-only request workbench for production staging. It is intentionally a
/// query projection over existing orders, lines, inventory, and configured
/// destinations; it never becomes another issue/transfer workflow.
/// </summary>
public sealed class ProductionStagingWorkbench
{
    public List<ProductionStagingOrder> Orders { get; set; } = new();
    /// <summary>
    /// This marks when the projection was built, so the orders may have changed since then.
    /// </summary>
    public DateTime GeneratedUtc { get; set; }
}
