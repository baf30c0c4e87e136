using System;
using System.Collections.Generic;
using Controller.DTOs;
using Controller.Interfaces;
using Infrastructure.Database.DatabaseContext;
using static Infrastructure.DBContext.DBGateway;

namespace Infrastructure.Repositories.EF
{
    /// <summary>
    /// Reads the dashboard cache table (see MasterDbContext.ensureDashboardTableExists): rows of
    /// one voucher group whose period lies within the asked range.
    /// </summary>
    public class DashboardCacheRepository : IDashboardCacheRepository
    {
        private readonly IMasterDbContext oDbcontext;

        public DashboardCacheRepository(IMasterDbContext dbContext)
        {
            oDbcontext = dbContext;
        }

        public List<DashboardCacheRowDTO> GetRows(DateTime fromDate, DateTime toDate, int dfsGrpCode)
        {
            oDbcontext.ensureDashboardTableExists();
            return SqlList<DashboardCacheRowDTO>(oDbcontext,
                "SELECT dimension_type, period_year, report_section, metric_value, refresh_date FROM " + MasterDbContext.DashboardCacheTable
                + " WHERE dfs_grp_code = " + Param(0) + " AND from_date >= " + Param(1) + " AND to_date <= " + Param(2),
                dfsGrpCode, fromDate, toDate);
        }

        public bool HasAnyRow(DateTime fromDate, DateTime toDate, int dfsGrpCode)
        {
            oDbcontext.ensureDashboardTableExists();
            return SqlScalar<int>(oDbcontext,
                "SELECT COUNT(*) FROM " + MasterDbContext.DashboardCacheTable
                + " WHERE dfs_grp_code = " + Param(0) + " AND from_date >= " + Param(1) + " AND to_date <= " + Param(2),
                dfsGrpCode, fromDate, toDate) > 0;
        }
    }
}
