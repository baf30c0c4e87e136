using Domain.Entities;
using Controller.Interfaces;
using Domain.Constants;
using Domain;
using Domain.Extensions;
using System.Data.Entity;
using System.Runtime.Remoting.Contexts;
using Domain.ViewModels;
using Infrastructure.Database.DatabaseContext;
using System.Data.Entity.Validation;

namespace Infrastructure.Repositories.EF
{
    public class AccountRepository : IAccountRepository
    {
        /// <summary>
        /// Untyped fields; their contents can only be known at the point of assignment.
        /// </summary>
        private object oVchSummary;
        private object oVchLedger;
    }
}
