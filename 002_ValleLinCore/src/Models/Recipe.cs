/*
 * Holds a recipe header with its number, name, yield, BOM type, audit fields and current standard
 * cost. Under DataAnnotations validation, Name must not be empty and YieldQty must be at least
 * 0.0001, so a zero or negative yield is rejected. BomType defaults to "Production".
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ValleLin.Core.Models;

public class Recipe
{
    public int RecipeId { get; set; }
    public int RecipeNumber { get; set; }
    public string? ItemCode { get; set; }
    [Required(AllowEmptyStrings = false, ErrorMessage = "Recipe name is required.")]
    public string Name { get; set; } = null!;
    [Range(0.0001, (double)decimal.MaxValue, ErrorMessage = "YieldQty must be greater than zero.")]
    public decimal YieldQty { get; set; }
    public string BomType { get; set; } = "Production";
    public string? Notes { get; set; }
    public DateTime? CreatedDate { get; set; }
    public string? CreatedBy { get; set; }
    public DateTime? UpdatedDate { get; set; }
    public string? UpdatedBy { get; set; }

    public decimal CurrentStdCost { get; set; }
}
