/*
 * Reads, saves and deletes locations over HTTP. Save copies server-held values back onto the
 * caller's object.
 */
using ValleLin.Core.Interfaces.Repositories;
using ValleLin.Core.Models;
using System.Collections.Generic;

namespace ValleLin.Client;

public class LocationApiClient : ApiClientBase, ILocationRepository
{
    public LocationApiClient(HttpClient http) : base(http) { }

    public Location GetById(int id) => Get<Location>($"api/locations/{id}");
    public List<Location> GetAll() => GetList<Location>("api/locations/all");
    public List<Location> GetAllActive() => GetList<Location>("api/locations");

    /// <summary>
    /// After posting, this copies the id, type, parent, environment inheritance, target
    /// temperature, tolerance and operational role from the server's saved copy. The caller's
    /// object then shows the values the server stored, while all other fields keep the caller's
    /// values.
    /// </summary>
    public void Save(Location loc)
    {
        var saved = PostReturn<Location, Location>("api/locations", loc);
        loc.LocationId = saved.LocationId;
        loc.LocationType = saved.LocationType;
        loc.ParentLocationId = saved.ParentLocationId;
        loc.InheritEnvironment = saved.InheritEnvironment;
        loc.TargetTempF = saved.TargetTempF;
        loc.TempToleranceF = saved.TempToleranceF;
        loc.OperationalRole = saved.OperationalRole;
    }

    public void Delete(int id) => Delete($"api/locations/{id}");
}
