using Controller.Interfaces;
using Domain.Entities;
using Domain.ViewModels;
using Domain;
using Domain.Extensions;
using System.Data.Entity;
using Domain.Constants;
using Domain.FunctionClasses.Vouchers.BackEndCalc;
using Domain.FunctionClasses.DBMethods;
using Infrastructure.Database.DatabaseContext;
using Infrastructure.Constants;
using Domain.Enums;

namespace Infrastructure.Repositories.EF
{
    /// <summary>
    /// Holds untyped working objects for the current transaction and local master, shared by every
    /// method of the instance.
    /// </summary>
    public class BrokerMastRepository : IBrokerMastRepository
    {
        private object oTrans = null;
        private object oLocalClsMast = null;
    }
}
