using System.Collections.Generic;
using Domain.Enums;
using Domain.Enums.Constants;
using Domain.Inx.Wheat.Constants;
using Domain.Inx.Wheat.Extensions;
using Domain.DTOs;
using Domain.Entities;
using Controller.Helpers;
using Controller.Services;
using Heimdall.DBContext;
using Controller.DTOs;
using Controller.Interfaces;

namespace Controller.Reports.ReportClass
{
    /// <summary>
    /// Ledger report whose columns are added dynamically.
    /// </summary>
    public class CSR_AccLedgerColumnar : IScreenReport
    {
        /// <summary>
        /// No more than 50 dynamic columns can be added.
        /// </summary>
        public const int MAX_DYNAMIC_COLUMNS = 50;
        private RepOptionsDTO mRepOptions;
        private List<SRFieldInfoDTO> mSRFields;
        /// <summary>
        /// Each dynamic column is stored as its field number and its display name.
        /// </summary>
        private List<(int fieldNo, string name)> dynamicColumns;
    }
}
