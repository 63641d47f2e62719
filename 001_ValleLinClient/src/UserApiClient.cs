/*
 * Reads, saves and deletes users through the users routes, one request per call; Save posts the
 * whole object.
 */
using ValleLin.Core.Interfaces.Repositories;
using ValleLin.Core.Models;

namespace ValleLin.Client;

public class UserApiClient : ApiClientBase, IUserRepository
{
    public UserApiClient(HttpClient http) : base(http) { }

    public List<User> GetAll() => GetList<User>("api/users");
    public User GetById(int id) => Get<User>($"api/users/{id}");
    public void Save(User user) => Post("api/users", user);
    public void Delete(int id) => Delete($"api/users/{id}");
}
