using System;

namespace Controller.Services
{
    // The receivables and payables ageing the graph dashboard reads in one call.
    public partial class DashboardService
    {
        /// <summary>
        /// Pending bills as at toDate bucketed by the ageing limits (days past due), receivable and payable
        /// sides both filled. Bills with a zero balance add nothing to a bucket, so includeZeroBalance does not
        /// change the sums; every bucket is returned, empty ones as 0.
        /// </summary>
        public Domain.DTOs.ReceivablesAgeingDTO getReceivablesPayablesAgeing(DateTime toDate, int[] ageingLimits, bool includeZeroBalance = true)
        {
            var result = Repo.getReceivablesPayablesAgeing(toDate, ageingLimits, true) ?? new Domain.DTOs.ReceivablesAgeingDTO();
            var payables = Repo.getReceivablesPayablesAgeing(toDate, ageingLimits, false);
            int buckets = (ageingLimits?.Length ?? 0) + 1;
            result.receivable = result.receivable ?? new double[buckets];
            result.payable = payables?.payable ?? new double[buckets];
            return result;
        }
    }
}
