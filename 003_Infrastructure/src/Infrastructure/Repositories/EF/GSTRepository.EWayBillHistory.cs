using System;
using System.Linq;
using Infrastructure.Database.DatabaseContext;

namespace Infrastructure.Repositories.EF
{
    public partial class GSTRepository
    {
        /// <summary>
        /// The latest generation date of the e-way bills downloaded into the year's
        /// GetGeneratedEWayBillDet table (fyCode 0: the open year); DateTime.MinValue when none, or
        /// when the company has no data for that year.
        /// </summary>
        public DateTime getLastGeneratedEWayBillDate(int fyCode)
        {
            if (fyCode == 0 || fyCode == ContextFactory.fy)
                return oDbcontext.GetGeneratedEWayBillDetSet.Select(e => e.GeneratedDate).Max() ?? DateTime.MinValue;
            if (string.IsNullOrEmpty(ContextFactory.compCode) || !ContextFactory.FinancialYearAvailable(fyCode)) return DateTime.MinValue;
            using (var year = ContextFactory.CreateContext(ContextFactory.compCode, fyCode))
                return new GSTRepository(year).getLastGeneratedEWayBillDate(0);
        }
    }
}
