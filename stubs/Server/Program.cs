// Stands in for the ValleLin server, which is not in this code. It is a plain in-memory store,
// not the business server: it checks nothing but sign-in, and keeps nothing after it stops.
// Start: dotnet run --project stubs/Server   (listens on http://127.0.0.1:5215)
//
// Auth (users, passwords, PINs, roles, permissions come from users.json beside this file):
//   GET  api/auth/ready                     200 once started.
//   POST api/auth/login                     {username, password} -> {userId, token, username, role, roles,
//                                           permanentRoles, temporaryRoles, permissions, expiresUtc}; 401 when wrong.
//   GET  api/auth/me                        (Bearer) the signed-in user, as above without token.
//   GET  api/auth/system-info               {databaseEngine, databaseVersion, databaseVersionNumber} of this store.
//   POST api/auth/delegated-authorizations  (Bearer) {username, pin, permission, httpMethod, requestPath}: the named
//                                           user approves with their PIN and must hold the permission (or "*").
//                                           The token it answers is accepted once, for that method and path only.
//   Tokens are random; errors answer a problem body whose "detail" says why.
//
// Every other api/... route needs a valid Bearer token (401 without) and is one generic store.
// Paths are compared without the query, without case. A path whose last segment is a number is an
// "id path" (api/items/5: collection api/items, id 5).
//   POST   The body is stored as a record of the collection at the path (an array: each element),
//          and answered as stored: the body, each record with its id field set. If a value was PUT at
//          the path, POST answers that value instead (query-style POSTs, e.g.
//          api/production/staging-workbench). An empty body answers 204.
//   PUT    An object PUT at an id path replaces (or adds) that record of the collection; anything
//          else is kept as the path's value.
//   GET    A collection path lists its records; query values that name a field filter them (a
//          plain string/number record is kept when it equals a query value). Else an id path
//          answers its record; else what was last PUT at the path; else 404.
//   DELETE An id path removes its record; a collection path removes the records its query matches
//          (all without a query); a PUT value is removed. 404 when nothing was there.
// Id rule: a record's id field is the property ending in "Id" named after the collection's last
// segment (hyphens dropped, plural "s"/"es" allowed: api/location-types -> locationTypeId,
// .../assignments -> assignmentId); failing that, the first "...Id" property that is 0;
// failing that, "id" (added when absent). When that field is 0, null or "" the record gets the next
// id (highest in its collection + 1); otherwise it replaces the record with the same id.
// Field names match without case (clients send camelCase).
using System.Collections.Concurrent;
using System.Security.Cryptography;
using System.Text.Json;
using System.Text.Json.Nodes;

var builder = WebApplication.CreateBuilder(args);
builder.WebHost.UseUrls("http://127.0.0.1:5215");
var app = builder.Build();

var users = JsonSerializer.Deserialize<UsersFile>(
    File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "users.json")), JsonSerializerOptions.Web)!.Users;
var sessions = new ConcurrentDictionary<string, (User User, DateTime ExpiresUtc)>();
var grants = new ConcurrentDictionary<string, (string Method, string Path, DateTime ExpiresUtc)>();
var records = new Dictionary<string, List<Row>>();
var values = new Dictionary<string, JsonNode?>();
var nodeOptions = new JsonNodeOptions { PropertyNameCaseInsensitive = true };
const StringComparison NoCase = StringComparison.OrdinalIgnoreCase;

app.MapGet("api/auth/ready", () => Results.Ok());

app.MapPost("api/auth/login", (LoginRequest login) =>
{
    var user = users.FirstOrDefault(u => u.IsActive && string.Equals(u.Username, login.Username, NoCase) && u.Password == login.Password);
    if (user is null)
        return Fail(401, "Invalid username or password.");
    var token = NewToken();
    var expires = DateTime.UtcNow.AddHours(12);
    sessions[token] = (user, expires);
    return Results.Ok(new { user.UserId, token, user.Username, user.Role, user.Roles, user.PermanentRoles, user.TemporaryRoles, user.Permissions, expiresUtc = expires });
});

app.MapGet("api/auth/me", (HttpRequest request) => SessionUser(request) is { } u
    ? Results.Ok(new { u.UserId, u.Username, u.IsActive, u.Role, u.Roles, u.PermanentRoles, u.TemporaryRoles, u.Permissions })
    : Fail(401, "Sign in first."));

app.MapGet("api/auth/system-info", () => Results.Ok(new
{
    databaseEngine = "In-memory store",
    databaseVersion = Environment.Version.ToString(),
    databaseVersionNumber = Environment.Version.Major * 10000 + Environment.Version.Minor * 100
}));

app.MapPost("api/auth/delegated-authorizations", (HttpRequest request, DelegationRequest ask) =>
{
    if (SessionUser(request) is not { } requester)
        return Fail(401, "Sign in first.");
    if (string.IsNullOrWhiteSpace(ask.Permission) || string.IsNullOrWhiteSpace(ask.HttpMethod) || string.IsNullOrWhiteSpace(ask.RequestPath))
        return Fail(400, "Permission, HTTP method and request path are required.");
    var actor = users.FirstOrDefault(u => u.IsActive && string.Equals(u.Username, ask.Username, NoCase) && u.Pin != "" && u.Pin == ask.Pin);
    if (actor is null)
        return Fail(401, "Invalid approver username or PIN.");
    if (!actor.Permissions.Any(p => p == "*" || string.Equals(p, ask.Permission, NoCase)))
        return Fail(403, $"{actor.Username} does not hold the permission {ask.Permission}.");
    var token = NewToken();
    var expires = DateTime.UtcNow.AddMinutes(5);
    grants[token] = (ask.HttpMethod.ToUpperInvariant(), Normalize(ask.RequestPath), expires);
    return Results.Ok(new
    {
        delegationId = Guid.NewGuid(), token, actorUserId = actor.UserId, actorUsername = actor.Username,
        requesterUserId = requester.UserId, requesterUsername = requester.Username, permission = ask.Permission, expiresUtc = expires
    });
});

app.Map("api/{**rest}", async (HttpContext context) =>
{
    var request = context.Request;
    var path = Normalize(request.Path);
    var allowed = SessionUser(request) is not null;
    // A delegated token is spent on its first use, whether or not it fits the request.
    if (!allowed && Bearer(request) is { } token && grants.TryRemove(token, out var grant))
        allowed = grant.Method == request.Method && grant.Path == path && grant.ExpiresUtc > DateTime.UtcNow;
    if (!allowed)
        return Fail(401, "A valid bearer token is required.");

    JsonNode? body;
    try
    {
        var text = await new StreamReader(request.Body).ReadToEndAsync();
        body = string.IsNullOrWhiteSpace(text) ? null : JsonNode.Parse(text, nodeOptions);
    }
    catch (JsonException ex)
    {
        return Fail(400, "The body is not JSON: " + ex.Message);
    }
    lock (records)
        return Store(request.Method, path, request.Query, body);
});

app.Run();

IResult Store(string method, string path, IQueryCollection query, JsonNode? body)
{
    var cut = path.LastIndexOf('/');
    var parent = path[..Math.Max(cut, 0)];
    var id = long.TryParse(path[(cut + 1)..], out var n) ? n.ToString() : null;
    switch (method)
    {
        case "GET":
            if (records.TryGetValue(path, out var rows))
                return Json("[" + string.Join(",", rows.Where(r => Matches(r.Node, query)).Select(r => Text(r.Node, true))) + "]");
            if (id is not null && records.TryGetValue(parent, out var siblings) && siblings.Find(r => r.Id == id) is { } row)
                return Json(Text(row.Node, true));
            return values.TryGetValue(path, out var value) ? Json(Text(value, true)) : Fail(404, $"Nothing is stored at /{path}.");
        case "PUT":
            if (id is not null && body is JsonObject put)
                Add(parent, put, id);
            else
                values[path] = body;
            return Results.NoContent();
        case "POST":
            if (values.TryGetValue(path, out var answer))
                return Json(Text(answer, true));
            if (body is null)
                return Results.NoContent();
            foreach (var node in body is JsonArray array ? array.ToList() : [body])
                Add(path, node, null);
            return Json(Text(body, true));
        case "DELETE":
            var removed = id is not null && records.TryGetValue(parent, out var from) && from.RemoveAll(r => r.Id == id) > 0;
            if (records.TryGetValue(path, out var all))
                removed |= all.RemoveAll(r => Matches(r.Node, query)) > 0;
            removed |= values.Remove(path);
            return removed ? Results.NoContent() : Fail(404, $"Nothing is stored at /{path}.");
    }
    return Fail(405, $"{method} is not served.");
}

// Stores one record in a collection, giving it the next id when its id field is unset.
void Add(string collection, JsonNode? node, string? id)
{
    if (!records.TryGetValue(collection, out var rows))
        records[collection] = rows = [];
    if (node is not JsonObject record)
    {
        rows.Add(new Row(null, node));
        return;
    }
    var field = IdField(record, collection);
    if (id is not null)
        record[field] = long.Parse(id);
    else if (Text(record[field]) is "" or "0")
        record[field] = rows.Select(r => long.TryParse(r.Id, out var n) ? n : 0).DefaultIfEmpty().Max() + 1;
    var key = Text(record[field]);
    var at = rows.FindIndex(r => r.Id == key);
    if (at >= 0)
        rows[at] = new Row(key, record);
    else
        rows.Add(new Row(key, record));
}

string IdField(JsonObject record, string collection)
{
    var segment = collection[(collection.LastIndexOf('/') + 1)..].Replace("-", "");
    var idNames = record.Select(p => p.Key).Where(k => k.EndsWith("Id", NoCase)).ToList();
    return idNames
            .Where(k => k.Length > 2 && new[] { "", "s", "es" }.Any(end => segment.EndsWith(k[..^2].ToLowerInvariant() + end)))
            .OrderByDescending(k => k.Length).FirstOrDefault()
        ?? idNames.FirstOrDefault(k => Text(record[k]) == "0")
        ?? "id";
}

bool Matches(JsonNode? node, IQueryCollection query) => node is JsonObject record
    ? query.All(q => !record.TryGetPropertyValue(q.Key, out var field) || string.Equals(Text(field), q.Value.ToString(), NoCase))
    : query.Count == 0 || query.Any(q => string.Equals(Text(node), q.Value.ToString(), NoCase));

// A string value as its text (or as JSON when asJson), anything else as JSON; null is "" (or "null").
static string Text(JsonNode? node, bool asJson = false) =>
    node is null ? (asJson ? "null" : "")
    : !asJson && node is JsonValue v && v.TryGetValue<string>(out var s) ? s
    : node.ToJsonString();

User? SessionUser(HttpRequest request) =>
    Bearer(request) is { } token && sessions.TryGetValue(token, out var s) && s.ExpiresUtc > DateTime.UtcNow ? s.User : null;

static string? Bearer(HttpRequest request)
{
    var header = request.Headers.Authorization.ToString();
    return header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) ? header[7..].Trim() : null;
}

static string Normalize(string path) => path.Split('?')[0].Trim('/').ToLowerInvariant();
static string NewToken() => Convert.ToHexString(RandomNumberGenerator.GetBytes(32));
static IResult Json(string json) => Results.Content(json, "application/json");
static IResult Fail(int status, string detail) => Results.Problem(detail: detail, statusCode: status);

record Row(string? Id, JsonNode? Node);
record LoginRequest(string? Username, string? Password);
record DelegationRequest(string? Username, string? Pin, string? Permission, string? HttpMethod, string? RequestPath);

sealed class UsersFile
{
    public List<User> Users { get; set; } = [];
}

sealed class User
{
    public int UserId { get; set; }
    public string Username { get; set; } = "";
    public string Password { get; set; } = "";
    public string Pin { get; set; } = "";
    public bool IsActive { get; set; } = true;
    public string Role { get; set; } = "user";
    public string[] Roles { get; set; } = [];
    public string[] PermanentRoles { get; set; } = [];
    public string[] TemporaryRoles { get; set; } = [];
    public string[] Permissions { get; set; } = [];
}
