/*
 * Implements IApiRepository by holding the unit of work passed in at construction.
 */
using Controller.DTOs;
using Controller.Interfaces;
using System.Data.SqlClient;

namespace Infrastructure.Repositories
{
    internal class ApiRepository : IApiRepository
    {
        #region User

        /// <summary>
        /// Set only in the constructor and readonly, so it never changes afterwards.
        /// </summary>
        private readonly IUnitOfWork _uow;
        private object _data;

        public ApiRepository(IUnitOfWork unitOfWork)
        {
            _uow = unitOfWork;
        }

        #endregion
    }
}
