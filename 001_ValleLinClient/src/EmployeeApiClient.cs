/*
 * Implements the employee repository over HTTP. Each call maps to a route under api/employees
 * through the ApiClientBase helpers, and Save posts the whole employee to the collection route.
 */
using System.Collections.Generic;
using System.Net.Http;
using ValleLin.Core.Interfaces.Repositories;
using ValleLin.Core.Models;

namespace ValleLin.Client;

public class EmployeeApiClient : ApiClientBase, IEmployeeRepository
{
    public EmployeeApiClient(HttpClient http) : base(http) { }

    public List<Employee> GetAll() =>
        GetList<Employee>("api/employees");

    public List<Employee> GetAllActive() =>
        GetList<Employee>("api/employees/active");

    public Employee? GetById(int id) =>
        Get<Employee>($"api/employees/{id}");

    public void Save(Employee emp) =>
        Post("api/employees", emp);

    public void Delete(int id) =>
        Delete($"api/employees/{id}");
}
