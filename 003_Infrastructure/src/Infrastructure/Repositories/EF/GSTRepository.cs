/*
 * Holds the master-service and account repositories the GST repository works with, both read-only
 * once it is constructed.
 */
using Controller.Interfaces;
using Domain.Common;
using Domain.Constants;
using Domain.Entities;
using Domain.Enums;
using Domain.Extensions;
using Domain.ViewModels;
using Infrastructure.Database.DatabaseContext;

namespace Infrastructure.Repositories.EF
{
    public partial class GSTRepository : IGSTRepository
    {
        private readonly IMasterServiceRepository oMastRepo;
        private readonly IAccountRepository oAccRepo;
    }
}
