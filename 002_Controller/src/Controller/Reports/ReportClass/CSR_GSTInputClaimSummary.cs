using Controller.DTOs;
using Domain;
using Heimdall;
using System.Collections.Generic;

namespace Controller.Reports.ReportClass
{
    /// <summary>
    /// Screen report for the input credit claim summary, keeping running totals across all rows.
    /// </summary>
    public class CSR_GSTInputClaimSummary : IScreenReport
    {
        private RepOptionsDTO _repOptions;
        private List<SRFieldInfoDTO> _fieldInfos;
        
        /// <summary>
        /// Holds the same four values as the named constants below, so a change here must be
        /// matched there.
        /// </summary>
        static readonly int[] gstType = new int[] { 3, 5, 6, 10 };
        private const int GstTypeA = 3;
        private const int GstTypeB = 5;
        private const int GstTypeC = 6;
        private const int GstTypeD = 10;

        /// <summary>
        /// Running totals for taxable value, each tax head, and the eligible, ineligible, reversed,
        /// claimed and balance amounts.
        /// </summary>
        private double _totalTaxable, _totalIgst, _totalCgst, _totalSgst, _totalCess, _totalEligible, _totalIneligible, _totalReversed, _totalClaimed, _totalBalance;
        private int _numOfRecords;
    }
}
