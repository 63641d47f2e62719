using ValleLin.Core.Models;

namespace ValleLin.Client;

/// <summary>
/// What ApiHandshake.LoginAndCreate hands back: the wired container and the signed-in session.
/// </summary>
public sealed class ApiBootstrapResult
{
    public ServiceContainer ServiceContainer { get; init; } = null!;
    public User SessionUser { get; init; } = null!;
    public string AccessToken { get; init; } = "";
    public string[] Roles { get; init; } = [];
    public string[] Permissions { get; init; } = [];
}
