/*
 * Declares storage for customers, listable whole or active-only, and for each customer's
 * addresses, which are fetched by customer id but saved and deleted individually.
 */
using System.Collections.Generic;
using ValleLin.Core.Models;

namespace ValleLin.Core.Interfaces.Repositories
{
    public interface ICustomerRepository
    {
        List<Customer> GetAll();
        List<Customer> GetAllActive();
        Customer GetById(int id);
        void Save(Customer customer);
        void Delete(int customerId);
        List<CustomerAddress> GetAddresses(int customerId);
        void SaveAddress(CustomerAddress address);
        void DeleteAddress(int addressId);
    }
}
