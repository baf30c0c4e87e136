/*
 * Gives services a unit of work, built at construction from an injected factory. It also offers a
 * helper that validates a list in parallel and reports every failure together in one
 * DataValidationException.
 */
using Domain.Exceptions;
using Domain.Extenstions;
using Domain.Interface.Services;
using Domain.Services;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;

namespace Infrastructure.Implementation.Services
{

    /// <summary>
    /// Base service for common code processes,
    /// </summary>
    public class BaseServices : BaseService
    {

        public BaseServices(IDapperWrapper dapper, IDbConnection dbConnection, Func<IDbConnection, IDapperWrapper, IUnitOfWork> repo)
        {
            // The factory receives the connection and Dapper wrapper, and its result is stored in
            // the inherited DB member.
            DB = repo(dbConnection, dapper);
        }

        /// <returns>True if the input list passed all the validators</returns>
        protected bool ApplyAllValidators<T>(List<T> inputList)
        {
            List<AppException> exceptions = new List<AppException>();

            // Items are validated concurrently, so the shared exceptions list is only changed
            // under a lock, because List<T> is not thread-safe.
            Parallel.ForEach(inputList, (input) =>
            {
                try
                {
                    if (input == null)
                    {
                        lock (exceptions)
                        {
                            exceptions.Add(new BadInputFormatException("Was not provided correctly"));
                        }
                    }
                    else
                    {
                        // Only AppException failures are collected; any other exception escapes
                        // Parallel.ForEach wrapped in an AggregateException.
                        input.Validate();
                    }
                }
                catch (AppException applicationException)
                {
                    lock (exceptions)
                    {
                        exceptions.Add(applicationException);
                    }

                }
            });

            // Null items count as failures: for [valid, null] this throws with one
            // BadInputFormatException, and an empty list returns true.
            if (exceptions.Any())
            {
                throw new DataValidationException("One or more inputs failed validation", exceptions);
            }

            return true;
        }
    }
}
