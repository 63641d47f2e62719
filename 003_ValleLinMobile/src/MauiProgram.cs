using Microsoft.AspNetCore.Components.WebView.Maui;
using ValleLin.Mobile.Pages;
using ValleLin.Mobile.Services;

namespace ValleLin.Mobile;

public static class MauiProgram
{
    public static MauiApp CreateMauiApp()
    {
        var builder = MauiApp.CreateBuilder(useDefaults: true);
        builder
            .UseMauiApp<App>()
            .ConfigureFonts(_ => { });

        // Registers the services BlazorWebView needs; without it the hosted components cannot
        // render.
        builder.Services.AddMauiBlazorWebView();
        // Every service here is a singleton, so session state and clients are shared across the
        // whole app lifetime; only the page is made anew for each window.
        builder.Services.AddTransient<MainPage>();
        builder.Services.AddSingleton<MobileSession>();
        builder.Services.AddSingleton<MobileConnectionProfileStore>();
        builder.Services.AddSingleton<MobileAuthService>();
        builder.Services.AddSingleton<MobileAuthenticatedHttpClientFactory>();
        builder.Services.AddSingleton<MobileApiService>();
        builder.Services.AddSingleton<MobileProductionWorkflowClient>();
        builder.Services.AddSingleton<MobileInventoryWorkflowClient>();
        builder.Services.AddSingleton<MobileBackNavigationService>();
        builder.Services.AddSingleton<IProductionOverviewService, ApiProductionOverviewService>();

        return builder.Build();
    }
}
