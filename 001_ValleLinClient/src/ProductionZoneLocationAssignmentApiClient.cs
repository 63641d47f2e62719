/*
 * Manages location assignments nested under a production zone. Every route carries the zone id,
 * and delete needs both the zone and the assignment id. Save posts the assignment and copies back
 * the server-assigned id and the display names the server resolves.
 */
using ValleLin.Core.Interfaces.Repositories;
using ValleLin.Core.Models;

namespace ValleLin.Client;

public class ProductionZoneLocationAssignmentApiClient : ApiClientBase, IProductionZoneLocationAssignmentRepository
{
    public ProductionZoneLocationAssignmentApiClient(HttpClient http) : base(http) { }

    public List<ProductionZoneLocationAssignment> GetByZone(int productionZoneLocationId)
        => GetList<ProductionZoneLocationAssignment>($"api/production-zones/{productionZoneLocationId}/assignments");

    public void Save(ProductionZoneLocationAssignment assignment)
    {
        // The zone id in the route is taken from the assignment itself, so
        // ProductionZoneLocationId must be set before calling Save.
        var saved = PostReturn<ProductionZoneLocationAssignment, ProductionZoneLocationAssignment>(
            $"api/production-zones/{assignment.ProductionZoneLocationId}/assignments",
            assignment);
        // There is no null check here, unlike the other Save methods. A null response raises
        // NullReferenceException at this line, before any field of assignment is changed.
        assignment.AssignmentId = saved!.AssignmentId;
        assignment.ProductionZoneName = saved.ProductionZoneName;
        assignment.AssignedLocationName = saved.AssignedLocationName;
        assignment.BinCode = saved.BinCode;
    }

    public void Delete(int productionZoneLocationId, int assignmentId) =>
        Delete($"api/production-zones/{productionZoneLocationId}/assignments/{assignmentId}");
}
