using Controller.DTOs;
using Controller.Services;
using Domain.Issues;
using Domain.Masters;
using Domain.Reporting;
using Domain.Services;
using Domain.Utility;
using Heimdall;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using System.Collections.Generic;
using System.Data.SqlClient;

namespace Controller.Reports.ReportClass
{
    /// <summary>
    /// Error list for e-way bill and e-invoice records, with nested holders that wrap each item and
    /// its row.
    /// </summary>
    public class CSR_Ewb_Einv_ErrList : IScreenReport
    {
        RepOptionsDTO mRepOptions;
        private List<SRFieldInfoDTO> mFieldList;

        /// <summary>
        /// Wraps a single error item, kept as a plain object so items of any type can be held.
        /// </summary>
        private class ErrorItemHolder
        {
            private readonly object mItem;
        }

        /// <summary>
        /// Wraps an error row around a lookup of its named values.
        /// </summary>
        private class ErrorRowHolder
        {
            private readonly ErrorLookup mLookup;
        }

        /// <summary>
        /// Maps a field name to its value for a single error row.
        /// </summary>
        private class ErrorLookup
        {
            private readonly Dictionary<string, object> mValues;
        }
    } // end public class CSR_Ewb_Einv_ErrList 
} // end namespace Controller.Reports.ReportClass 
