/*
 * Defines two sync API payloads: approval totals with an earliest date and name for each category,
 * and the result of a BO refresh.
 */
using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    public class DataSyncApprovalDTO
    {
        public double TotalApprovalsForEdit { get; set; }
        public double TotalApprovalsForAuth { get; set; }
        public double TotalApprovalsForPrint { get; set; }
        /// <summary>
        /// Each category's minimum date is nullable and paired with a name string, so null means no
        /// earliest date was supplied.
        /// </summary>
        public DateTime? MinTransactionDateForTotalApprovalsForEdit { get; set; }
        public string MinDateNameForTotalApprovalsForEdit { get; set; }
        public DateTime? MinDateForTotalApprovalsForAuth { get; set; }
        public string MinDateNameForTotalApprovalsForAuth { get; set; }
        public DateTime? MinDateForTotalApprovalsForPrint { get; set; }
        public string MinDateNameForTotalApprovalsForPrint { get; set; }
    }

    public class DataSyncBORefreshDTO
    {
        /// <summary>
        /// Success and ErrorMessage report the outcome; the config, list and counts stay null
        /// unless set.
        /// </summary>
        public bool Success { get; set; }
        public string ErrorMessage { get; set; }
        public BranchHOConfigDTO HOConfiguration { get; set; }
        public bool TriggerLedgerItemDetailsSync { get; set; }
        public List<RejectedRowDTO> RejectedRows { get; set; }
        public RemoteReceiveCountsDTO RemoteCounts { get; set; }
    }
}
