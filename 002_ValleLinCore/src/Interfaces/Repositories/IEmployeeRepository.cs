/*
 * Declares storage for employees: list all or active only, fetch, save and delete by id.
 */
using System.Collections.Generic;
using ValleLin.Core.Models;

namespace ValleLin.Core.Interfaces.Repositories
{
    public interface IEmployeeRepository
    {
        List<Employee> GetAll();
        List<Employee> GetAllActive();
        Employee GetById(int id);
        void Save(Employee employee);
        void Delete(int id);
    }
}
