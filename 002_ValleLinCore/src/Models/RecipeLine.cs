/*
 * Describes one recipe line, which may be a material, labor or overhead entry, with its quantity,
 * costing, routing, weighing and issue settings. The type checks compare LineType without regard
 * to case.
 */
using System;

namespace ValleLin.Core.Models
{
    public class RecipeLine
    {
        public int LineId { get; set; }
        public int RecipeId { get; set; }
        public int ItemId { get; set; }
        public string? ResourceName { get; set; }
        public string LineType { get; set; } = "Material"; // Material | Labor | Overhead

        /// <summary>
        /// Not stored on its own: it reads and writes SourcePreference. Setting it to false writes
        /// "Preferred", so the default "Any" reads as false but cannot be set again through this
        /// property. It has no link to IsOptional.
        /// </summary>
        public bool IsRequired
        {
            get => SourcePreference == "Required";
            set => SourcePreference = value ? "Required" : "Preferred";
        }
        public bool IsOptional { get; set; } = false;
        public decimal AdditionalQty { get; set; } = 0m;
        public int? CostCenterId { get; set; }
        public string? CostCenterName { get; set; }
        public decimal? QtyTolerancePct { get; set; }
        public int? RouteSequence { get; set; }
        public bool WeighingRequired { get; set; } = false;
        public decimal? WeighBatchQty { get; set; }
        public string? LineNotes { get; set; }

        /// <summary>
        /// A null or empty LineType counts as material, so only Labor and Overhead lines count as
        /// resources.
        /// </summary>
        public bool IsMaterial => string.Equals(LineType, "Material", StringComparison.OrdinalIgnoreCase) || string.IsNullOrEmpty(LineType);
        public bool IsLabor => string.Equals(LineType, "Labor", StringComparison.OrdinalIgnoreCase);
        public bool IsOverhead => string.Equals(LineType, "Overhead", StringComparison.OrdinalIgnoreCase);
        public bool IsResource => IsLabor || IsOverhead;

        public string? WipAccountCode { get; set; }

        public string? ItemCode { get; set; }
        public string? ItemName { get; set; }
        public decimal Quantity { get; set; }
        public string? UomCode { get; set; }
        public decimal StandardCost { get; set; }
        public decimal TotalCost { get; set; }

        public string SourcePreference { get; set; } = "Any";
        public string IssueType { get; set; } = "Manual";
    }
}
