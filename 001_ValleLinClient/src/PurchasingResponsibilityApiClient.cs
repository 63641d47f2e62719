using ValleLin.Core.Interfaces.Services;
using ValleLin.Core.Models;

namespace ValleLin.Client;

/// <summary>
/// Manages which users hold purchasing responsibility for which sites. It lists active sites,
/// eligible users and current assignments, and it adds or removes a site-user pairing. Lists are
/// read with GetListStrict, and removal is keyed by the site and user ids in the route.
/// </summary>
public sealed class PurchasingResponsibilityApiClient : ApiClientBase, IPurchasingResponsibilityService
{
    public PurchasingResponsibilityApiClient(HttpClient http) : base(http) { }

    public List<PurchasingResponsibilitySite> GetActiveSites() =>
        GetListStrict<PurchasingResponsibilitySite>("api/purchasing-responsibilities/sites");

    public List<PurchasingEligibleUser> GetEligibleUsers() =>
        GetListStrict<PurchasingEligibleUser>("api/purchasing-responsibilities/eligible-users");

    /// <summary>
    /// Without siteId, the bare route is called with no query string. With siteId 4, it becomes
    /// "api/purchasing-responsibilities?siteId=4".
    /// </summary>
    public List<PurchasingSiteResponsibility> GetResponsibilities(int? siteId = null) =>
        GetListStrict<PurchasingSiteResponsibility>(
            siteId.HasValue
                ? $"api/purchasing-responsibilities?siteId={siteId.Value}"
                : "api/purchasing-responsibilities");

    public PurchasingSiteResponsibility Assign(PurchasingSiteResponsibilityCommand command) =>
        PostReturn<PurchasingSiteResponsibilityCommand, PurchasingSiteResponsibility>(
            "api/purchasing-responsibilities",
            command)!;

    /// <summary>
    /// Removal needs no responsibility record id, only the site and user pair that Assign created.
    /// </summary>
    public void Remove(int siteId, int userId) =>
        Delete($"api/purchasing-responsibilities/sites/{siteId}/users/{userId}");
}
