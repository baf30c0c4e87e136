/*
 * Adds no members of its own; the constructor only passes the Dapper wrapper, connection and
 * unit-of-work factory to BaseServices, which builds DB.
 */
using Domain.DTO;
using Domain.Exceptions;
using Domain.Interface.Services;
using Domain.ViewModels;
using System;
using System.Data;

namespace Infrastructure.Implementation.Services
{
    public class AppCoreServices : BaseServices, IAppCoreServices
    {
        public AppCoreServices(IDapperWrapper dapper, IDbConnection dbConnection, Func<IDbConnection, IDapperWrapper, IUnitOfWork> repo) : base(dapper, dbConnection, repo)
        {
        }


    }
}
