/*
 * Declares storage of UserControlEntity rows by node key: save, delete, caption update and listing
 * all, with out error messages.
 */
using System.Collections.Generic;
using Domain.Entities;

namespace Controller.Interfaces
{
    public interface IUserControlRepository
    {
        bool Save(UserControlEntity entity, out string errorMessage);

        bool Delete(string nodeKey, out string errorMessage);

        bool UpdateCaption(string nodeKey, string newCaption, out string errorMessage);

        List<UserControlEntity> GetAll(); 
    }
}
