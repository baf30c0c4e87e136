using Controller.Interfaces;
using Domain.Entities;
using Domain.ViewModels;
using Domain.Constants;
using Domain;
using Domain.Extensions;
using System.Data.Entity;
using System.Data.Entity.Validation;
using Infrastructure.Constants;
using Domain.FunctionClasses.Vouchers.BackEndCalc;
using Domain.FunctionClasses.DBMethods;
using Infrastructure.Database.DatabaseContext;
using System.Windows.Forms;
using Domain.Enums;

namespace Infrastructure.Repositories.EF
{
    public class DSMastRepository : IDSMastRepository
    {
        /// <summary>
        /// Untyped transaction and local master objects, shared by every method of the instance.
        /// </summary>
        private object oTrans = null;
        private object oLocalClsMast = null;
    }
}
