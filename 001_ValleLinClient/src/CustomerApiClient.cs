/*
 * Implements the customer repository over HTTP, sending each call to a route under api/customers
 * through the ApiClientBase helpers. Addresses are read and saved under their customer, but they
 * are deleted by address id alone.
 */
using System.Collections.Generic;
using System.Net.Http;
using ValleLin.Core.Interfaces.Repositories;
using ValleLin.Core.Models;

namespace ValleLin.Client;

public class CustomerApiClient : ApiClientBase, ICustomerRepository
{
    public CustomerApiClient(HttpClient http) : base(http) { }

    public List<Customer> GetAll() =>
        GetList<Customer>("api/customers");

    public List<Customer> GetAllActive() =>
        GetList<Customer>("api/customers/active");

    public Customer? GetById(int id) =>
        Get<Customer>($"api/customers/{id}");

    public void Save(Customer c) =>
        Post("api/customers", c);

    public void Delete(int id) =>
        Delete($"api/customers/{id}");

    public List<CustomerAddress> GetAddresses(int customerId) =>
        GetList<CustomerAddress>($"api/customers/{customerId}/addresses");

    /// <summary>
    /// The route uses a.CustomerId, so the address must carry its customer id before it is saved.
    /// </summary>
    public void SaveAddress(CustomerAddress a) =>
        Post($"api/customers/{a.CustomerId}/addresses", a);

    public void DeleteAddress(int addressId) =>
        Delete($"api/customers/addresses/{addressId}");
}
