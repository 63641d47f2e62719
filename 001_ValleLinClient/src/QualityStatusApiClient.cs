/*
 * Maps the quality-status repository interface onto HTTP routes. GetAll reads "/all", GetAllActive
 * reads the bare collection route, and Save posts the whole status object.
 */
using ValleLin.Core.Interfaces.Repositories;
using ValleLin.Core.Models;

namespace ValleLin.Client;

public class QualityStatusApiClient : ApiClientBase, IQualityStatusRepository
{
    public QualityStatusApiClient(HttpClient http) : base(http) { }

    public List<QualityStatus> GetAll()
        => GetList<QualityStatus>("api/quality-statuses/all");

    public List<QualityStatus> GetAllActive()
        => GetList<QualityStatus>("api/quality-statuses");

    public QualityStatus? GetById(int id)
        => Get<QualityStatus>($"api/quality-statuses/{id}");

    public void Save(QualityStatus qs)
        => Post("api/quality-statuses", qs);

    public void Delete(int id)
        => Delete($"api/quality-statuses/{id}");
}
