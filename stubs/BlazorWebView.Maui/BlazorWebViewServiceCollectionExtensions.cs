// Stands in for the package Microsoft.AspNetCore.Components.WebView.Maui, which is not served here:
// registers the services a BlazorWebView's components run on.
using Microsoft.Extensions.DependencyInjection;

namespace Microsoft.AspNetCore.Components.WebView.Maui;

public static class BlazorWebViewServiceCollectionExtensions
{
    /// <summary>Adds the Blazor WebView services (renderer, JS interop, navigation) to the app's services.</summary>
    public static IServiceCollection AddMauiBlazorWebView(this IServiceCollection services) =>
        services.AddBlazorWebView();
}
