/*
 * Manages the bins of a location over HTTP: lookup, default-bin handling, single saves and
 * deletes, and whole-location generate and delete calls.
 */
using ValleLin.Core.Interfaces.Repositories;
using ValleLin.Core.Models;
using System.Collections.Generic;

namespace ValleLin.Client;

public class LocationBinApiClient : ApiClientBase, ILocationBinRepository
{
    public LocationBinApiClient(HttpClient http) : base(http) { }

    /// <summary>
    /// The bare locationbins/{id} route is keyed by location id, while a single bin is fetched from
    /// bin/{binId}.
    /// </summary>
    public List<LocationBin> GetByLocationId(int locationId) => GetList<LocationBin>($"api/locationbins/{locationId}");
    public LocationBin GetById(int binId) => Get<LocationBin>($"api/locationbins/bin/{binId}");
    public LocationBin GetDefaultBin(int locationId) => Get<LocationBin>($"api/locationbins/{locationId}/default");
    /// <summary>
    /// An empty object is posted as the body, so the location id in the path is the only data sent.
    /// </summary>
    public void EnsureDefaultBin(int locationId) => Post($"api/locationbins/{locationId}/ensuredefault", new { });
    public void Save(LocationBin bin) => Post("api/locationbins", bin);
    public void Delete(int binId) => Delete($"api/locationbins/{binId}");

    /// <summary>
    /// The location id and the full list of bin codes travel together in one body to the generate
    /// route.
    /// </summary>
    public void ReplaceAllForLocation(int locationId, List<string> binCodes) =>
        Post("api/locationbins/generate", new { locationId, binCodes });

    /// <summary>
    /// This uses the location/ route keyed by location id, unlike Delete, which removes a single
    /// bin by its bin id.
    /// </summary>
    public void DeleteAllForLocation(int locationId) => Delete($"api/locationbins/location/{locationId}");
}
