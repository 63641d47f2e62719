/*
 * Describes a named quality status with usage flags, a colour, a sort order and an active state.
 * Validation rejects an empty Name, and the four usage flags default to true, so a new status
 * restricts nothing until they are cleared.
 */
using System.ComponentModel.DataAnnotations;

namespace ValleLin.Core.Models;

public class QualityStatus
{
    public int QualityStatusId { get; set; }

    [Required(AllowEmptyStrings = false, ErrorMessage = "Quality status name is required.")]
    public string Name { get; set; } = null!;

    public string? Description { get; set; }
    public string? ColorHex { get; set; }

    public bool CanBeUsedInProduction { get; set; } = true;
    public bool CanBeShipped { get; set; } = true;
    public bool CanBeTransferred { get; set; } = true;
    public bool CountsAsAvailable { get; set; } = true;
    public bool IsDefault { get; set; }

    public int SortOrder { get; set; }
    public bool IsActive { get; set; } = true;
}
