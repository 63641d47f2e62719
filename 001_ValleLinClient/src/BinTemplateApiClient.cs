/*
 * Implements the bin-template repository by mapping each operation onto an "api/bintemplates"
 * route.
 */
using ValleLin.Core.Interfaces.Repositories;
using ValleLin.Core.Models;
using System.Collections.Generic;

namespace ValleLin.Client;

public class BinTemplateApiClient : ApiClientBase, IBinTemplateRepository
{
    public BinTemplateApiClient(System.Net.Http.HttpClient http) : base(http) { }

    public List<BinTemplate> GetAll()
        => GetList<BinTemplate>("api/bintemplates");

    public BinTemplate? GetById(int id)
        => Get<BinTemplate>($"api/bintemplates/{id}");

    public void Save(BinTemplate template)
        => Post("api/bintemplates", template);

    /// <summary>
    /// The string argument resolves to the inherited Delete(string), not back to this Delete(int).
    /// </summary>
    public void Delete(int id)
        => Delete($"api/bintemplates/{id}");
}
