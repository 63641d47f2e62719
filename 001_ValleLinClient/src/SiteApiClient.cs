/*
 * Maps the site repository onto api/sites, with one inherited helper call per method.
 */
using ValleLin.Core.Models;
using ValleLin.Core.Interfaces.Repositories;

namespace ValleLin.Client
{
    public class SiteApiClient : ApiClientBase, ISiteRepository
    {
        public SiteApiClient(HttpClient http) : base(http) { }

        public Site GetById(int id) => Get<Site>($"api/sites/{id}");
        public List<Site> GetAll() => GetList<Site>("api/sites/all");          // includes inactive sites
        public List<Site> GetAllActive() => GetList<Site>("api/sites");              // active sites only
        public void Save(Site site) => Post("api/sites", site);           // insert or update, based on SiteId
        /// <summary>
        /// Passing a string argument selects the inherited Delete(string) helper, so this int
        /// overload only builds the route and does not call itself.
        /// </summary>
        public void Delete(int id) => Delete($"api/sites/{id}");
    }
}
