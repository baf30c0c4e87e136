/*
 * Holds the company repository's static state, a company code and a lock object, shared by every
 * instance.
 */
using ADODB;
using Controller;
using Controller.Constants;
using Controller.Interfaces;
using Domain;
using Domain.DTO;
using Domain.Entities;
using Domain.ViewModels;
using Infrastructure.Constants;
using Infrastructure.Database.DatabaseContext;
using System.Data.OleDb;
using System.Drawing.Imaging;
using static System.Net.WebRequestMethods;
using System.Data.Common;
using Domain.Constants;
using System.Data.Entity;

namespace Infrastructure.Repositories.EF
{
    public partial class CompanyRepository : ICompanyRepository
    {
        private static string fCompCode = null;

        /// <summary>
        /// Static, so one lock object serves every instance.
        /// </summary>
        private static readonly object lockObj = new object();
    }
}
