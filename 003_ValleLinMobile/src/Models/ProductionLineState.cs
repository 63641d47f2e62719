namespace ValleLin.Mobile.Models;

/// <summary>
/// What a line is doing now. Configured means the line exists but has no run or released order.
/// </summary>
public enum ProductionLineState
{
    Running,
    Changeover,
    Attention,
    Idle,
    Configured
}
