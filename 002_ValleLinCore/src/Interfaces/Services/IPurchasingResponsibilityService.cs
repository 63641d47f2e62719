/*
 * Declares who is responsible for purchasing at each site. It reads active sites and eligible
 * users, then lists, assigns or removes site and user pairs.
 */
using System.Collections.Generic;
using ValleLin.Core.Models;

namespace ValleLin.Core.Interfaces.Services
{
    public interface IPurchasingResponsibilityService
    {
        List<PurchasingResponsibilitySite> GetActiveSites();
        List<PurchasingEligibleUser> GetEligibleUsers();
        /// <summary>
        /// A null siteId, the default, asks for responsibilities without a site filter.
        /// </summary>
        List<PurchasingSiteResponsibility> GetResponsibilities(int? siteId = null);
        PurchasingSiteResponsibility Assign(PurchasingSiteResponsibilityCommand command);
        /// <summary>
        /// Removal is keyed by the site and user pair, not by a responsibility id.
        /// </summary>
        void Remove(int siteId, int userId);
    }
}
