// Stands in for the package Microsoft.AspNetCore.Components.WebView.Maui, which is not served here:
// one component that a BlazorWebView renders into its host page.
namespace Microsoft.AspNetCore.Components.WebView.Maui;

public class RootComponent
{
    /// <summary>CSS selector of the host page element the component renders into (e.g. <c>#app</c>).</summary>
    public string? Selector { get; set; }

    /// <summary>The component type to render.</summary>
    public Type? ComponentType { get; set; }
}
