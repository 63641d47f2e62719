/*
 * Declares plain storage for users: list, get by id, save, and delete by id.
 */
using ValleLin.Core.Models;
using System.Collections.Generic;

namespace ValleLin.Core.Interfaces.Repositories
{
    public interface IUserRepository
    {
        List<User> GetAll();
        User GetById(int id);
        void Save(User user);
        void Delete(int id);
    }
}
