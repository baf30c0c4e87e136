using Controller.Interfaces;
using Domain;
using Domain.Constants;
using Domain.Enums;
using Domain.Extensions;
using System.Dynamic;
using System.Windows.Forms;
using Cms.BusinessLayer.BusinessMaster;
using Domain.ViewModels;
using Infrastructure.Database.DatabaseContext;
using Infrastructure.Constants;

namespace Infrastructure.Repositories.EF
{
    /// <summary>
    /// Holds untyped working objects for the current transaction and local master, shared by every
    /// method of the instance.
    /// </summary>
    public class BSMastRepository : IBSMastRepository
    {
        private object oTrans = null;
        private object oLocalClsMast = null;
    }
}
