/*
 * Renders one inline SVG icon in a 24×24 view box, choosing its path data by matching Name against
 * a fixed set of keys. A Name that matches no key gets a plain square path, so an unknown or empty
 * name still renders something rather than failing. The svg is marked aria-hidden and not
 * focusable, so it is decorative only, and any accessible label must come from the surrounding
 * markup. CssClass sets the svg's class attribute, with "material-icon" as the default.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace ValleLin.Mobile.Components;

public class MaterialIcon : ComponentBase
{
    /// <summary>
    /// Evaluated on every render from the current Name, so a changed Name parameter shows the new
    /// icon on the next render; string switch matching is exact and case-sensitive, so "Home" gets
    /// the fallback square.
    /// </summary>
    private string Path => Name switch
    {
        "home" => "M3 11 12 3l9 8v10h-6v-6H9v6H3V11Z",
        "inventory" => "M20 2H4c-1.1 0-2 .9-2 2v3c0 .74.4 1.38 1 1.72V20c0 1.1.9 2 2 2h14c1.1 0 2-.9 2-2V8.72c.6-.35 1-.98 1-1.72V4c0-1.1-.9-2-2-2Zm-3 13H7v-2h10v2Zm3-8H4V4h16v3Z",
        "warehouse" => "M22 21V7L12 2 2 7v14h5v-9h10v9h5ZM9 19v-2h6v2H9Zm0-4v-2h6v2H9Z",
        "factory" => "M22 22H2V10l7-4v4l5-4v4l8-4v16ZM6 19h2v-3H6v3Zm5 0h2v-3h-2v3Zm5 0h2v-3h-2v3Z",
        "cart" => "M7 18c-1.1 0-1.99.9-1.99 2S5.9 22 7 22s2-.9 2-2-.9-2-2-2ZM1 2v2h2l3.6 7.59-1.35 2.45A2 2 0 0 0 7 17h12v-2H7.42a.25.25 0 0 1-.22-.37L8.1 13h7.45a2 2 0 0 0 1.75-1.03L20.88 5H5.21l-.94-2H1Zm16 16c-1.1 0-1.99.9-1.99 2S15.9 22 17 22s2-.9 2-2-.9-2-2-2Z",
        "notifications" => "M12 22a2.5 2.5 0 0 0 2.45-2h-4.9A2.5 2.5 0 0 0 12 22Zm7-6v-5a7 7 0 0 0-5-6.71V3a2 2 0 1 0-4 0v1.29A7 7 0 0 0 5 11v5l-2 2v1h18v-1l-2-2Z",
        "more" => "M5 10a2 2 0 1 0 0 4 2 2 0 0 0 0-4Zm7 0a2 2 0 1 0 0 4 2 2 0 0 0 0-4Zm7 0a2 2 0 1 0 0 4 2 2 0 0 0 0-4Z",
        "search" => "M9.5 3a6.5 6.5 0 1 0 3.98 11.64L19.85 21 21 19.85l-6.36-6.37A6.5 6.5 0 0 0 9.5 3Zm0 2a4.5 4.5 0 1 1 0 9 4.5 4.5 0 0 1 0-9Z",
        "back" => "M20 11H7.83l5.59-5.59L12 4l-8 8 8 8 1.42-1.41L7.83 13H20v-2Z",
        "chevron" => "m9.29 6.71 5.3 5.29-5.3 5.29 1.42 1.42L17.41 12l-6.7-6.71-1.42 1.42Z",
        "receive" => "M19 3H5c-1.1 0-2 .9-2 2v4c0 1.1.9 2 2 2h1v8c0 1.1.9 2 2 2h8c1.1 0 2-.9 2-2v-8h1c1.1 0 2-.9 2-2V5c0-1.1-.9-2-2-2Zm-7 15-4-4h3v-3h2v3h3l-4 4Zm7-9H5V5h14v4Z",
        "issue" => "M5 20h14v-2H5v2Zm7-18-5.5 9h4v5h3v-5h4L12 2Z",
        "transfer" => "m7 7 4-4v3h10v2H11v3L7 7Zm10 6v3H7v2h10v3l4-4-4-4Z",
        "receipt" => "M19 2H5a2 2 0 0 0-2 2v18l3-2 3 2 3-2 3 2 3-2 3 2V4a2 2 0 0 0-2-2Zm-2 13H7v-2h10v2Zm0-4H7V9h10v2Zm0-4H7V5h10v2Z",
        "warning" => "M1 21h22L12 2 1 21Zm12-3h-2v-2h2v2Zm0-4h-2v-4h2v4Z",
        "refresh" => "M17.65 6.35A7.95 7.95 0 0 0 12 4a8 8 0 1 0 7.75 10h-2.1A6 6 0 1 1 12 6c1.66 0 3.14.69 4.22 1.78L13 11h8V3l-3.35 3.35Z",
        "verified" => "M23 12 20.56 9.22l.34-3.67-3.61-.82L15.4 1.54 12 3 8.6 1.54 6.71 4.73l-3.61.81.34 3.68L1 12l2.44 2.78-.34 3.68 3.61.81L8.6 22.46 12 21l3.4 1.46 1.89-3.19 3.61-.81-.34-3.68L23 12Zm-12.91 4.72-3.8-3.81 1.48-1.48 2.32 2.33 5.85-5.87 1.48 1.48-7.33 7.35Z",
        "schedule" => "M12 2a10 10 0 1 0 0 20 10 10 0 0 0 0-20Zm1 11h-5V11h3V6h2v7Z",
        "touch" => "M9 11.24V7a3 3 0 0 1 6 0v4.24a4.5 4.5 0 0 1 2.5 4.03V20H8l-3.54-5.65a1.5 1.5 0 0 1 2.44-1.72L9 14.73v-3.49ZM12 2a5 5 0 0 0-5 5h2a3 3 0 0 1 6 0h2a5 5 0 0 0-5-5Z",
        "pause" => "M6 19h4V5H6v14Zm8-14v14h4V5h-4Z",
        "play" => "M8 5v14l11-7L8 5Z",
        "stop" => "M6 6h12v12H6V6Z",
        "account" => "M12 12a5 5 0 1 0 0-10 5 5 0 0 0 0 10Zm0 2c-5.52 0-10 2.24-10 5v3h20v-3c0-2.76-4.48-5-10-5Z",
        "password" => "M21 10h-8.35A6 6 0 1 0 13 14h2v2h2v2h2v2h3v-5l-2-2 2-2-1-1ZM7 12a2 2 0 1 1 0-4 2 2 0 0 1 0 4Z",
        "pin" => "M17 8V5a5 5 0 0 0-10 0v3H4v14h16V8h-3Zm-8-3a3 3 0 0 1 6 0v3H9V5Zm4 11.73V19h-2v-2.27a2 2 0 1 1 2 0Z",
        "save" => "M17 3H5a2 2 0 0 0-2 2v14a2 2 0 0 0 2 2h14a2 2 0 0 0 2-2V7l-4-4Zm-5 16a3 3 0 1 1 0-6 3 3 0 0 1 0 6Zm3-10H5V5h10v4Z",
        "camera" => "M9 3 7.17 5H4a2 2 0 0 0-2 2v12a2 2 0 0 0 2 2h16a2 2 0 0 0 2-2V7a2 2 0 0 0-2-2h-3.17L15 3H9Zm3 15a5 5 0 1 1 0-10 5 5 0 0 1 0 10Zm0-2.2a2.8 2.8 0 1 0 0-5.6 2.8 2.8 0 0 0 0 5.6Z",
        "delete" => "M6 19a2 2 0 0 0 2 2h8a2 2 0 0 0 2-2V7H6v12Zm3-9h2v8H9v-8Zm4 0h2v8h-2v-8Zm2.5-6-1-1h-5l-1 1H5v2h14V4h-3.5Z",
        "info" => "M11 17h2v-6h-2v6Zm1-15a10 10 0 1 0 0 20 10 10 0 0 0 0-20Zm0 18a8 8 0 1 1 0-16 8 8 0 0 1 0 16Zm-1-11h2V7h-2v2Z",
        "split" => "M14 4h6v6h-2V7.41l-5 5V20h-2v-8.41l5.59-5.59H14V4ZM4 4h6v2H7.41L11 9.59 9.59 11 6 7.41V10H4V4Z",
        "quality" => "m12 2 2.09 4.26L19 7l-3.5 3.41.83 4.82L12 13l-4.33 2.23.83-4.82L5 7l4.91-.74L12 2Zm-7 17h14v2H5v-2Z",
        "calendar" => "M19 4h-1V2h-2v2H8V2H6v2H5a3 3 0 0 0-3 3v12a3 3 0 0 0 3 3h14a3 3 0 0 0 3-3V7a3 3 0 0 0-3-3Zm1 15a1 1 0 0 1-1 1H5a1 1 0 0 1-1-1v-8h16v8Zm0-10H4V7a1 1 0 0 1 1-1h1v2h2V6h8v2h2V6h1a1 1 0 0 1 1 1v2Z",
        "check" => "m9 16.17-3.59-3.58L4 14l5 5L20 8l-1.41-1.41L9 16.17Z",
        _ => "M4 4h16v16H4V4Z"
    };

    /// <summary>
    /// EditorRequired only gives a build-time warning when a caller leaves Name out; at run time
    /// Name stays empty and gets the fallback square.
    /// </summary>
    [Parameter, EditorRequired]
    public string Name { get; set; } = string.Empty;

    /// <summary>
    /// A caller's value replaces the whole class attribute, so "material-icon" is dropped unless
    /// the caller includes it in the new value.
    /// </summary>
    [Parameter]
    public string CssClass { get; set; } = "material-icon";

    /// <summary>
    /// The element structure never changes; only the class and d attributes depend on parameters,
    /// so a re-render just updates those two attributes.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "svg");
        builder.AddAttribute(1, "class", CssClass);
        builder.AddAttribute(2, "viewBox", "0 0 24 24");
        builder.AddAttribute(3, "aria-hidden", "true");
        // Keeps the svg from becoming a keyboard tab stop in browsers that would otherwise give
        // SVG elements focus.
        builder.AddAttribute(4, "focusable", "false");
        builder.OpenElement(5, "path");
        builder.AddAttribute(6, "d", Path);
        builder.CloseElement();
        builder.CloseElement();
    }
}
