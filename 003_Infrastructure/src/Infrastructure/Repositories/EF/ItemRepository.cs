using Controller;
using Controller.Interfaces;
using Domain.Constants;
using Domain.Entities;
using Domain.ViewModels;
using System.Data.Entity;
using Domain;
using Domain.Enums;
using Domain.Extensions;
using Domain.FunctionClasses.Vouchers.BackEndCalc;
using Domain.FunctionClasses.DBMethods;
using Infrastructure.Database.DatabaseContext;
using Infrastructure.Constants;
using Domain.DTO;

namespace Infrastructure.Repositories.EF
{
    public class ItemRepository : IItemRepository
    {
        /// <summary>
        /// Untyped transaction and local master objects, shared by every method of the instance.
        /// </summary>
        private object oTrans = null;
        private object oLocalClsMast = null;
    }
}
