/*
 * Code-behind for a Blazor card that turns a production line snapshot's state into a CSS class and
 * a display label for its markup.
 */
using Microsoft.AspNetCore.Components;
using ValleLin.Mobile.Models;

namespace ValleLin.Mobile.Components;

public partial class ProductionLineCard : ComponentBase
{
    /// <summary>
    /// Set by the parent; both state properties read it without a null check.
    /// </summary>
    [Parameter][EditorRequired] public ProductionLineSnapshot Line { get; set; } = null!;
    [Parameter] public bool Compact { get; set; }

    /// <summary>
    /// Any state not listed falls back to "unknown".
    /// </summary>
    private string StateClass => Line.State switch
    {
        ProductionLineState.Running => "running",
        ProductionLineState.Changeover => "warning",
        ProductionLineState.Attention => "danger",
        ProductionLineState.Idle => "idle",
        _ => "unknown"
    };

    /// <summary>
    /// An unlisted state shows as "Configured", not the "unknown" used for the class.
    /// </summary>
    private string StateLabel => Line.State switch
    {
        ProductionLineState.Running => "Running",
        ProductionLineState.Changeover => "Changeover",
        ProductionLineState.Attention => "Attention",
        ProductionLineState.Idle => "Idle",
        _ => "Configured"
    };
}
