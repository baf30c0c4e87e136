using System;
using System.Collections.Generic;
using System.Linq;
using Controller.Constants;
using Controller.DTOs;
using Controller.Interfaces;
using Controller.Registry;
using Domain.Entities;

namespace Controller.Services
{
    /// <summary>
    /// Favourites of the signed-in user, kept through the user control repository: the node key
    /// in Name, the caption in Description, the user in UserCode, the record type in Value1.
    /// </summary>
    public partial class UserControlService
    {
        /// <summary>
        /// Each call uses the repository registered for the open company: the favourites holder keeps
        /// one service across company switches.
        /// </summary>
        public UserControlService()
        {
        }

        public UserControlService(IUserControlRepository repository)
        {
            userControlRepository = repository;
        }

        private IUserControlRepository repository() => userControlRepository ?? ServiceRegistry.Resolve<IUserControlRepository>();

        public bool AddToFavorites(UserControlDTO dto, out string message)
        {
            var entity = new UserControlEntity
            {
                UserCode = dto.UserName,
                Name = dto.NodeKey,
                Description = dto.NodeCaption,
                Value1 = dto.Rectype
            };
            return repository().Save(entity, out message);
        }

        public bool RemoveFromFavorites(string nodeKey, out string message)
        {
            return repository().Delete(nodeKey, out message);
        }

        public bool UpdateFavoriteCaption(string nodeKey, string newCaption, out string message)
        {
            return repository().UpdateCaption(nodeKey, newCaption, out message);
        }

        public List<UserControlDTO> GetFavorites()
        {
            string user = GlobalVars.currUser;
            return repository().GetAll()
                .Where(e => string.IsNullOrEmpty(user) || string.Equals(e.UserCode, user, StringComparison.OrdinalIgnoreCase))
                .Select(e => new UserControlDTO
                {
                    UserName = e.UserCode,
                    NodeKey = e.Name,
                    NodeCaption = e.Description,
                    Rectype = e.Value1
                })
                .ToList();
        }
    }
}
