/*
 * Implements the cost-center repository over HTTP, sending each call to a route under
 * api/cost-centers through the ApiClientBase helpers. Overhead rates are read and saved under
 * their cost center, but they are deleted by rate id alone.
 */
using System.Collections.Generic;
using System.Net.Http;
using ValleLin.Core.Interfaces.Repositories;
using ValleLin.Core.Models;

namespace ValleLin.Client;

public class CostCenterApiClient : ApiClientBase, ICostCenterRepository
{
    public CostCenterApiClient(HttpClient http) : base(http) { }

    public List<CostCenter> GetAll() =>
        GetList<CostCenter>("api/cost-centers");

    public List<CostCenter> GetAllActive() =>
        GetList<CostCenter>("api/cost-centers/active");

    public CostCenter? GetById(int id) =>
        Get<CostCenter>($"api/cost-centers/{id}");

    public void Save(CostCenter cc) =>
        Post("api/cost-centers", cc);

    public void Delete(int id) =>
        Delete($"api/cost-centers/{id}");

    public List<OverheadRate> GetRates(int costCenterId) =>
        GetList<OverheadRate>($"api/cost-centers/{costCenterId}/rates");

    /// <summary>
    /// The route takes the cost center id from the rate itself, so rate.CostCenterId must be set
    /// before saving.
    /// </summary>
    public void SaveRate(OverheadRate rate) =>
        Post($"api/cost-centers/{rate.CostCenterId}/rates", rate);

    public void DeleteRate(int rateId) =>
        Delete($"api/cost-centers/rates/{rateId}");
}
