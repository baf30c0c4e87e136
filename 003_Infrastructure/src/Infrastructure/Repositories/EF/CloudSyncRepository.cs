using Controller.Interfaces;
using Domain.Entities;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using Utility.IO;
using Newtonsoft.Json;
using Domain.DTO;
using Domain.Extensions;
using Infrastructure.Database.DatabaseContext;
using Infrastructure.Constants;
using Utility;
using Domain;
using Domain.ViewModels;
using System.Data.SqlClient;
using System.Data.Common;

namespace Infrastructure.Repositories.EF
{
    public class CloudSyncRepository : ICloudSyncRepository
    {
        /// <summary>
        /// Upper limit on vouchers sent per sync batch; larger sets are split so that each request
        /// stays bounded.
        /// </summary>
        private const int MAX_VCH_PER_BATCH = 63000;
    }
}
