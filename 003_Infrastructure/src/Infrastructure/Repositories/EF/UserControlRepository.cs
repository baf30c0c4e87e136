using System;
using System.Collections.Generic;
using System.Linq;
using Controller.Constants;
using Controller.Interfaces;
using Domain.Entities;
using Infrastructure.Database.DatabaseContext;

namespace Infrastructure.Repositories.EF
{
    /// <summary>
    /// Favourite menu entries of the user control table. A row is found by its node key, kept in
    /// Name, and its user, kept in UserCode (the signed-in user's rows, as GetFavorites lists them);
    /// its caption is kept in Description.
    /// </summary>
    public class UserControlRepository : IUserControlRepository
    {
        private readonly IMasterDbContext oDbcontext;

        public UserControlRepository(IMasterDbContext dbContext)
        {
            oDbcontext = dbContext;
        }

        public bool Save(UserControlEntity entity, out string errorMessage)
        {
            errorMessage = string.Empty;
            try
            {
                if (entity == null || string.IsNullOrEmpty(entity.Name))
                {
                    errorMessage = "Node key is required.";
                    return false;
                }
                if (rowsOf(entity.Name, entity.UserCode).Count > 0)
                {
                    errorMessage = "Already exists.";
                    return false;
                }
                oDbcontext.UserControlSet.Add(entity);
                oDbcontext.SaveChanges();
                return true;
            }
            catch (Exception ex)
            {
                errorMessage = ex.Message;
                return false;
            }
        }

        public bool Delete(string nodeKey, out string errorMessage)
        {
            errorMessage = string.Empty;
            try
            {
                var rows = rowsOf(nodeKey, GlobalVars.currUser);
                if (rows.Count == 0)
                {
                    errorMessage = "Not found.";
                    return false;
                }
                foreach (var row in rows) oDbcontext.UserControlSet.Remove(row);
                oDbcontext.SaveChanges();
                return true;
            }
            catch (Exception ex)
            {
                errorMessage = ex.Message;
                return false;
            }
        }

        public bool UpdateCaption(string nodeKey, string newCaption, out string errorMessage)
        {
            errorMessage = string.Empty;
            try
            {
                var row = rowsOf(nodeKey, GlobalVars.currUser).FirstOrDefault();
                if (row == null)
                {
                    errorMessage = "Not found.";
                    return false;
                }
                row.Description = newCaption;
                oDbcontext.SaveChanges();
                return true;
            }
            catch (Exception ex)
            {
                errorMessage = ex.Message;
                return false;
            }
        }

        public List<UserControlEntity> GetAll() => oDbcontext.UserControlSet.ToList();

        /// <summary>The rows of the node key kept for the user (every user's when none is named).</summary>
        private List<UserControlEntity> rowsOf(string nodeKey, string user)
            => oDbcontext.UserControlSet.Where(u => u.Name == nodeKey).ToList()
                .Where(u => string.IsNullOrEmpty(user) || string.Equals(u.UserCode, user, StringComparison.OrdinalIgnoreCase)).ToList();
    }
}
