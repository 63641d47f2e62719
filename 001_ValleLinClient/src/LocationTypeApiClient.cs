/*
 * Maps the location-type repository interface onto HTTP routes through the ApiClientBase helpers.
 * GetAll reads the "/all" route, while GetAllActive reads the bare collection route.
 */
using ValleLin.Core.Interfaces.Repositories;
using ValleLin.Core.Models;

namespace ValleLin.Client;

public class LocationTypeApiClient : ApiClientBase, ILocationTypeRepository
{
    public LocationTypeApiClient(HttpClient http) : base(http) { }

    public List<LocationType> GetAll()
        => GetList<LocationType>("api/location-types/all");

    public List<LocationType> GetAllActive()
        => GetList<LocationType>("api/location-types");

    public void Save(LocationType lt)
        => Post("api/location-types", lt);

    public void Delete(int id)
        => Delete($"api/location-types/{id}");
}
