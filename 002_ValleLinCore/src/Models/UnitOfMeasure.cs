using System;

namespace ValleLin.Core.Models
{
    /// <summary>
    /// A unit code together with an optional global definition.
    /// </summary>
    public class UnitOfMeasure
    {
        public string? UomCode { get; set; }
        public string? Name { get; set; }
        public string? Type { get; set; }           // Count, Weight, Volume, Length, Mixed/Container

        // Optional global definition fallback when an item-specific conversion
        // is not available. Example: EA => Count, DefinitionBaseUomCode = "Each",
        // DefinitionMultiplier = 1. This is generic from the UOM entity, not
        // any trade-specific container naming convention.
        public string? DefinitionBaseUomCode { get; set; }
        /// <summary>
        /// Multiplier relative to DefinitionBaseUomCode. Example: 1 for EA to Each. Null when there
        /// is no definition.
        /// </summary>
        public decimal? DefinitionMultiplier { get; set; }
    }
}
