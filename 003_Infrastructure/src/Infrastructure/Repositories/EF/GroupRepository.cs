using Controller.Interfaces;
using Domain.Entities;
using Domain.ViewModels;
using Domain;
using Domain.Extensions;
using System.Data.Entity;
using Domain.Constants;
using Domain.FunctionClasses.Vouchers.BackEndCalc;
using Infrastructure.Database.DatabaseContext;

namespace Infrastructure.Repositories.EF
{
    public class GroupRepository : IGroupRepository
    {
        /// <summary>
        /// Readonly and initialized to null, so with no constructor assignment it stays null for
        /// the life of the instance.
        /// </summary>
        private readonly object oTrans = null;
        private object oLocalClsMast = null;
    }
}
