using System.Net;
using System.Net.Sockets;
using System.Text;

namespace ValleLin.Tests.Client;

/// <summary>
/// Stands for the server behind an HttpClient: records each request and answers from a function
/// of (method, path with query, body).
/// </summary>
internal sealed class FakeServer(Func<string, string, string, (HttpStatusCode Status, string Body)> reply) : HttpMessageHandler
{
    public List<(string Method, string Path, string Body)> Requests { get; } = [];

    public HttpClient Client() => new(this) { BaseAddress = new Uri("http://server/") };

    /// <summary>One reply for every request.</summary>
    public static FakeServer Always(HttpStatusCode status, string body) => new((_, _, _) => (status, body));

    protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
    {
        await Task.Yield();
        var body = request.Content is null ? "" : await request.Content.ReadAsStringAsync(cancellationToken);
        var path = request.RequestUri!.PathAndQuery.TrimStart('/');
        lock (Requests) Requests.Add((request.Method.Method, path, body));
        var (status, json) = reply(request.Method.Method, path, body);
        return new HttpResponseMessage(status) { Content = new StringContent(json, Encoding.UTF8, "application/json") };
    }
}

/// <summary>
/// A real HTTP listener on 127.0.0.1 for code that makes its own HttpClient.
/// </summary>
internal sealed class LoopbackServer : IDisposable
{
    private readonly HttpListener _listener = new();
    private readonly Func<string, string, (int Status, string Body)> _reply;

    public LoopbackServer(Func<string, string, (int Status, string Body)> reply)
    {
        _reply = reply;
        BaseUrl = $"http://127.0.0.1:{FreePort()}";
        _listener.Prefixes.Add(BaseUrl + "/");
        _listener.Start();
        _ = Task.Run(ServeAsync);
    }

    public string BaseUrl { get; }
    public List<(string Method, string Path, string? Authorization)> Requests { get; } = [];

    public static int FreePort()
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        var port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return port;
    }

    private async Task ServeAsync()
    {
        while (_listener.IsListening)
        {
            HttpListenerContext context;
            try { context = await _listener.GetContextAsync(); } catch { return; }
            var path = context.Request.Url!.PathAndQuery;
            lock (Requests) Requests.Add((context.Request.HttpMethod, path, context.Request.Headers["Authorization"]));
            var (status, body) = _reply(context.Request.HttpMethod, path);
            var bytes = Encoding.UTF8.GetBytes(body);
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json";
            context.Response.ContentLength64 = bytes.Length;
            await context.Response.OutputStream.WriteAsync(bytes);
            context.Response.Close();
        }
    }

    public void Dispose() => _listener.Close();
}
