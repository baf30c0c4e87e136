using Controller.Interfaces;
using Domain.Constants;
using Domain;
using Domain.Entities;
using System.Data.Common;
using System.Data.Entity;
using ADODB;
using Infrastructure.Database.DatabaseContext;
using Domain.DTO;

namespace Infrastructure.Repositories.Common
{
    /// <summary>
    /// Static state shares one ADODB connection and one company, master and serial context across
    /// every instance; touch it only under lockObj.
    /// </summary>
    public class CommonRepository : ICommonRepository
    {
        private static ADODB.Connection oAccessConn = null;
        /// <summary>
        /// Company whose Access connection is cached in oAccessConn; a different code means the
        /// connection belongs to another company.
        /// </summary>
        private static string fCompCode = null;
        private static int fMasterCode = 0;
        private static int fSerialNo = 0;
        private static readonly object lockObj = new object();
    }
}
