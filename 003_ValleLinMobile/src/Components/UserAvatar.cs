using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace ValleLin.Mobile.Components;

/// <summary>
/// Round avatar: the profile picture when the server has one, otherwise the user's initials.
/// </summary>
public class UserAvatar : ComponentBase
{
    /// <summary>
    /// A data URL from the server; empty means no picture.
    /// </summary>
    [Parameter] public string ProfilePictureDataUrl { get; set; } = string.Empty;
    [Parameter] public string Initials { get; set; } = string.Empty;
    [Parameter] public string AltText { get; set; } = string.Empty;
    /// <summary>
    /// Added to the base "user-avatar" class, e.g. "large-avatar".
    /// </summary>
    [Parameter] public string CssClass { get; set; } = string.Empty;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "span");
        builder.AddAttribute(1, "class", ("user-avatar " + CssClass).TrimEnd());
        if (!string.IsNullOrWhiteSpace(ProfilePictureDataUrl))
        {
            builder.OpenElement(2, "img");
            builder.AddAttribute(3, "src", ProfilePictureDataUrl);
            builder.AddAttribute(4, "alt", AltText);
            builder.CloseElement();
        }
        else
        {
            builder.AddAttribute(5, "role", "img");
            builder.AddAttribute(6, "aria-label", AltText);
            builder.AddContent(7, Initials);
        }
        builder.CloseElement();
    }
}
