using Controller.Interfaces;
using Domain.Entities;
using Infrastructure.Database.DatabaseContext;
using Domain.Extensions;
using ADODB;
using Domain.ViewModels;
using System.Data.Entity;
using Domain.Constants;

namespace Infrastructure.Repositories.EF
{
    public class CountryRepository : ICountryRepository
    {
        /// <summary>
        /// Context is fixed at construction; every query in this repository uses that one company
        /// database.
        /// </summary>
        private readonly IMasterDbContext oDbcontext;

    }
}
