using System.Net;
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
