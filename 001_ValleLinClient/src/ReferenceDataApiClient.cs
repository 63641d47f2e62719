/*
 * Implements the reference data repository as thin calls under api/referencedata, covering units
 * of measure, container types and their definitions, count purchase units and categories. Each
 * method sends one request through the ApiClientBase helpers and adds no checks of its own. Names
 * that pick out an existing record travel as escaped query parameters rather than path segments.
 */
using ValleLin.Core.Models;
using ValleLin.Core.Interfaces.Repositories;

namespace ValleLin.Client
{
    /// <summary>
    /// HTTP client for reference data (UOMs + container types catalog).
    /// Normalization rules (count purchase UOMs, category enforcement) live on the server.
    /// </summary>
    public class ReferenceDataApiClient : ApiClientBase, IReferenceDataRepository
    {
        public ReferenceDataApiClient(HttpClient http) : base(http) { }

        public List<UnitOfMeasure> GetAllUoms() => GetList<UnitOfMeasure>("api/referencedata/uoms");
        public List<string> GetAllContainerTypes() => GetList<string>("api/referencedata/container-types");
        public List<ContainerTypeDefinition> GetContainerTypeDefinitions() => GetList<ContainerTypeDefinition>("api/referencedata/container-type-definitions");

        public void AddContainerType(ContainerTypeDefinition definition) => Post("api/referencedata/container-types", definition);

        /// <summary>
        /// originalName is sent in the query string, separate from the body, to identify which
        /// existing container type the request targets.
        /// </summary>
        public void UpdateContainerType(string originalName, ContainerTypeDefinition definition)
            => Put("api/referencedata/container-types?originalName=" + Uri.EscapeDataString(originalName), definition);

        public void DeleteContainerType(string name) => Delete("api/referencedata/container-types?name=" + Uri.EscapeDataString(name));

        public void AddCountPurchaseUom(CountPurchaseUomDefinition definition)
            => Post("api/referencedata/count-purchase-uoms", definition);

        public List<string> GetAllCategories() => GetList<string>("api/referencedata/categories");
        public void AddCategory(string name) => Post("api/referencedata/categories", name);

        /// <summary>
        /// Put is given only a URL here. Both names are escaped separately, so a name containing
        /// &amp; or = cannot split into extra parameters.
        /// </summary>
        public void RenameCategory(string oldName, string newName)
            => Put("api/referencedata/categories?oldName=" + Uri.EscapeDataString(oldName) + "&newName=" + Uri.EscapeDataString(newName));

        /// <summary>Server enforces category-in-use and last-category protection rules.</summary>
        public void DeleteCategory(string name) => Delete("api/referencedata/categories?name=" + Uri.EscapeDataString(name));
    }
}
