/*
 * Maps the production-line repository interface onto HTTP routes under api/production-lines. Here
 * GetAll reads the bare route and GetAllActive reads "/active", which is the reverse of the
 * location-type and quality-status clients.
 */
using ValleLin.Core.Interfaces.Repositories;
using ValleLin.Core.Models;

namespace ValleLin.Client;

public class ProductionLineApiClient : ApiClientBase, IProductionLineRepository
{
    public ProductionLineApiClient(HttpClient http) : base(http) { }

    public List<ProductionLine> GetAll()
        => GetList<ProductionLine>("api/production-lines");

    public List<ProductionLine> GetAllActive()
        => GetList<ProductionLine>("api/production-lines/active");

    public ProductionLine? GetById(int id)
        => Get<ProductionLine>($"api/production-lines/{id}");

    public void Save(ProductionLine line)
        => Post("api/production-lines", line);

    public void Delete(int id)
        => Delete($"api/production-lines/{id}");
}
