// Stands in for the package Microsoft.AspNetCore.Components.WebView.Maui, which is not served here:
// the MAUI view that hosts the app's Razor components. On a phone the package's handler shows it in
// the platform WebView; here it only carries the host page and root components for whoever hosts them.
using System.Collections.ObjectModel;
using Microsoft.Maui.Controls;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/dotnet/2021/maui", "Microsoft.AspNetCore.Components.WebView.Maui")]

namespace Microsoft.AspNetCore.Components.WebView.Maui;

public class BlazorWebView : View
{
    /// <summary>Path of the host page, relative to the app's root (e.g. <c>wwwroot/index.html</c>).</summary>
    public string? HostPage { get; set; }

    /// <summary>Components rendered into the host page, each at its CSS selector.</summary>
    public ObservableCollection<RootComponent> RootComponents { get; } = new();
}
