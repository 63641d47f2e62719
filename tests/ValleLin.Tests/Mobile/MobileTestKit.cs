using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using IElement = AngleSharp.Dom.IElement;
using Bunit;
using MauiDevice;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Storage;
using ValleLin.Mobile;
using ValleLin.Mobile.Components;
using ValleLin.Mobile.Services;
using ValleLin.Tests.Client;

namespace ValleLin.Tests.Mobile;

/// <summary>
/// Mobile tests share MAUI's static Preferences/SecureStorage and QuantityPrecisionHelper, so they
/// run one at a time and apart from the other collections.
/// </summary>
[CollectionDefinition("Mobile", DisableParallelization = true)]
public sealed class MobileCollection;

/// <summary>
/// The app as MauiProgram.CreateMauiApp() joins it on a fresh device (the stand-ins installed
/// anew), its singletons handed to bunit, talking to a loopback API that each test sets up.
/// </summary>
[Collection("Mobile")]
public abstract class MobileTest : BunitContext
{
    protected readonly FakeApi Api = new();
    protected readonly MauiApp App;

    /// <summary>
    /// The Client's API classes block pool threads on their requests (SyncBridge), and this machine
    /// has two cores; more ready threads keep parallel loads from waiting on thread injection.
    /// </summary>
    static MobileTest() => ThreadPool.SetMinThreads(32, 32);

    protected MobileTest()
    {
        DeviceStandIns.Install();
        App = MauiProgram.CreateMauiApp();
        var isService = App.Services.GetRequiredService<IServiceProviderIsService>();
        foreach (var type in typeof(MauiProgram).Assembly.GetTypes().Where(isService.IsService))
            Services.AddSingleton(type, _ => App.Services.GetRequiredService(type));
        JSInterop.Mode = JSRuntimeMode.Loose;
        DefaultWaitTimeout = TimeSpan.FromSeconds(10);
    }

    protected T Get<T>() where T : notnull => App.Services.GetRequiredService<T>();
    protected MobileSession Session => Get<MobileSession>();

    /// <summary>Signs the session in as the app does after a sign-in or restore.</summary>
    protected void SignIn(params string[] permissions) =>
        Session.SignIn(7, "floor.lead", Api.BaseUrl, "session-token", ["Operator"], permissions);

    /// <summary>
    /// Starts the app on a device that holds a session token from an earlier sign-in: Main restores
    /// it against /me, which grants the given permissions.
    /// </summary>
    protected IRenderedComponent<Main> Launch(params string[] permissions)
    {
        Preferences.Default.Set("storm.mobile.server_url", Api.BaseUrl);
        SecureStorage.Default.SetAsync("storm.mobile.jwt", "session-token").Wait();
        Api.On("GET api/auth/me", call => call.Bearer == "session-token"
            ? (200, new { userId = 7, username = "floor.lead", roles = new[] { "Operator" }, permissions })
            : (401, new { detail = "Session expired" }));
        var cut = Render<Main>();
        cut.WaitForElement(".app-shell");
        return cut;
    }

    /// <summary>Waits for an element matching the selector and containing the text, then clicks it.</summary>
    protected static void Click<T>(IRenderedComponent<T> cut, string selector, string text = "") where T : IComponent
    {
        cut.WaitForAssertion(() => Assert.Contains(cut.FindAll(selector), e => e.TextContent.Contains(text)));
        cut.FindAll(selector).First(e => e.TextContent.Contains(text)).Tap();
    }

    /// <summary>The input, textarea or select inside the label whose caption is the given text.</summary>
    protected static IElement Field<T>(IRenderedComponent<T> cut, string caption) where T : IComponent =>
        cut.FindAll("label").First(label => label.QuerySelector("span")?.TextContent.Trim() == caption)
            .QuerySelector("input, textarea, select")!;

    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);
        Api.Dispose();
        App.Dispose();
    }
}

/// <summary>
/// bunit's plain event methods return before an async handler's render; these wait for it.
/// </summary>
public static class Ui
{
    public static void Tap(this IElement element) => element.ClickAsync(new()).GetAwaiter().GetResult();
    public static void Type(this IElement element, string value) => element.InputAsync(new() { Value = value }).GetAwaiter().GetResult();
    public static void Pick(this IElement element, object value) => element.ChangeAsync(new() { Value = value }).GetAwaiter().GetResult();
    public static void Send(this IElement element) => element.SubmitAsync(EventArgs.Empty).GetAwaiter().GetResult();
}

/// <summary>
/// A loopback HTTP API: each route ("METHOD path", no query) answers what the test set up, any
/// other 404; every request is recorded with its bearer token and body.
/// </summary>
public sealed class FakeApi : IDisposable
{
    public sealed record Call(string Method, string Path, string? Bearer, string Body)
    {
        public JsonElement Json => JsonDocument.Parse(Body).RootElement;
    }

    private static FakeApi? _current;
    private readonly HttpListener _listener = new();
    private readonly Dictionary<string, Func<Call, (int Status, object? Body)>> _routes = [];
    private readonly HashSet<string> _timeouts = [];

    static FakeApi() => DiagnosticListener.AllListeners.Subscribe(new Observer<DiagnosticListener>(listener =>
    {
        if (listener.Name == "HttpHandlerDiagnosticListener")
            listener.Subscribe(new Observer<KeyValuePair<string, object?>>(ThrowIfTimedOut));
    }));

    public FakeApi()
    {
        BaseUrl = $"http://127.0.0.1:{FreePort()}";
        _listener.Prefixes.Add(BaseUrl + "/");
        _listener.Start();
        _ = Task.Run(ServeAsync);
        _current = this;
    }

    public string BaseUrl { get; }
    public List<Call> Calls { get; } = [];

    public static int FreePort()
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        var port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return port;
    }

    public FakeApi On(string route, object? body, int status = 200) => On(route, _ => (status, body));

    public FakeApi On(string route, Func<Call, (int, object?)> reply)
    {
        _routes[route] = reply;
        return this;
    }

    /// <summary>
    /// The route fails as HttpClient fails when its 30 s timeout passes: the request's diagnostic
    /// hook throws the TaskCanceledException at once, so no test waits.
    /// </summary>
    public FakeApi TimeOut(string route)
    {
        _timeouts.Add(route);
        return this;
    }

    /// <summary>Answers the route with a 401/403/500 carrying <c>detail</c>, or times it out (status 0).</summary>
    public FakeApi Fail(string route, int status, params string[] requiredPermissions) => status == 0
        ? TimeOut(route)
        : On(route, new { detail = $"Server refused ({status})", requiredPermissions }, status);

    public List<Call> To(string route)
    {
        lock (Calls) return Calls.Where(call => $"{call.Method} {call.Path.Split('?')[0]}" == route).ToList();
    }

    private async Task ServeAsync()
    {
        while (_listener.IsListening)
        {
            HttpListenerContext context;
            try { context = await _listener.GetContextAsync(); } catch { return; }
            var request = context.Request;
            using var reader = new StreamReader(request.InputStream);
            var call = new Call(request.HttpMethod, request.Url!.PathAndQuery.TrimStart('/'),
                request.Headers["Authorization"]?.Replace("Bearer ", ""), await reader.ReadToEndAsync());
            lock (Calls) Calls.Add(call);
            var (status, body) = _routes.TryGetValue($"{call.Method} {call.Path.Split('?')[0]}", out var reply)
                ? reply(call) : (404, new { title = "Not Found" });
            var bytes = Encoding.UTF8.GetBytes(body as string ?? JsonSerializer.Serialize(body, JsonSerializerOptions.Web));
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json";
            await context.Response.OutputStream.WriteAsync(bytes);
            context.Response.Close();
        }
    }

    private static void ThrowIfTimedOut(KeyValuePair<string, object?> e)
    {
        if (e.Value?.GetType().GetProperty("Request")?.GetValue(e.Value) is HttpRequestMessage { RequestUri: { } uri } request
            && _current is { } api && uri.GetLeftPart(UriPartial.Authority) == api.BaseUrl
            && api._timeouts.Contains($"{request.Method} {uri.AbsolutePath.TrimStart('/')}"))
            throw new TaskCanceledException("The request was canceled due to the configured HttpClient.Timeout of 30 seconds elapsing.", new TimeoutException());
    }

    public void Dispose() => _listener.Close();

    private sealed class Observer<T>(Action<T> next) : IObserver<T>
    {
        public void OnNext(T value) => next(value);
        public void OnCompleted() { }
        public void OnError(Exception error) { }
    }
}
