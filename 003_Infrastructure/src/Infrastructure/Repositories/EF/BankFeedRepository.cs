using ADODB;
using Controller;
using Controller.Interfaces;
using controller.HelperClasses;
using Domain;
using Domain.ViewModels;
using Domain.Constants;
using Domain.Extensions;
using System.Data.Entity;
using Domain.Payroll.Entities;
using Domain.Entities;
using Infrastructure.Database.DatabaseContext;
using Infrastructure.Constants;

namespace Infrastructure.Repositories.EF
{
    public class BankFeedRepository : IBankFeedRepository
    {
        // Constants for default master codes (fallback values)
        private const short DEFAULT_DRCODE = 172;
        private const short DEFAULT_CRCODE = 37;
    }
}
