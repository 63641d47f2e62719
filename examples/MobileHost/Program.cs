// The mobile app's host. On a phone, Android starts MauiProgram and shows MainPage's BlazorWebView; that
// host cannot run here, so this program does its part and no more: it installs the device stand-ins,
// starts the real MAUI app, reads the host page and root component from MainPage's BlazorWebView, and
// serves that component with the app's own wwwroot as an interactive Blazor Server page on
// http://127.0.0.1:5080, with the app's services taken from the MAUI app's container.
// Run: dotnet run --project examples/MobileHost
using System.Text.RegularExpressions;
using MauiDevice;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.WebView.Maui;
using ValleLin.Mobile;
using ValleLin.Mobile.Pages;

DeviceStandIns.Install();
var mauiApp = MauiProgram.CreateMauiApp();
// The real App and MainPage from the app's own services, as the phone's start takes them.
_ = (App)mauiApp.Services.GetRequiredService<IApplication>();
var webView = (BlazorWebView)mauiApp.Services.GetRequiredService<MainPage>().Content;
var root = webView.RootComponents[0];

// The host page's folder is the app's web root (wwwroot/ beside the app's project file).
var hostPage = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../../003_ValleLinMobile", webView.HostPage!));
var builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, WebRootPath = Path.GetDirectoryName(hostPage) });
builder.WebHost.UseUrls("http://127.0.0.1:5080").UseStaticWebAssets(); // _framework/blazor.server.js
builder.Services.AddServerSideBlazor(o => o.RootComponents.RegisterForJavaScript(root.ComponentType!, "root"));
// The same singletons as on the phone: each app type the MAUI container serves is forwarded to it.
var isMauiService = mauiApp.Services.GetRequiredService<IServiceProviderIsService>();
foreach (var type in typeof(MauiProgram).Assembly.GetTypes().Where(isMauiService.IsService))
    builder.Services.AddSingleton(type, _ => mauiApp.Services.GetRequiredService(type));

var web = builder.Build();
// The app's index.html loads the WebView's script; served here it loads the server's and adds the root.
var page = Regex.Replace(File.ReadAllText(hostPage), "<script src=\"_framework/blazor.webview.js\"[^>]*></script>",
    "<script src=\"_framework/blazor.server.js\" autostart=\"false\"></script><script>Blazor.start().then(() => "
    + $"Blazor.rootComponents.add(document.querySelector('{root.Selector}'), 'root', {{}}));</script>");
web.MapGet("/", () => Results.Content(page, "text/html"));
web.UseStaticFiles();
web.MapBlazorHub();
web.Run();
