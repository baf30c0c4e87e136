/*
 * Summarises brokerage per broker: the voucher count, the amount, the brokerage, and their ratio
 * as the average rate. Each row is independent, and the layout is cached until init.
 */
using SR = Controller.Reports.ReportClass.ScreenReportData;
using System;
using Controller.DTOs;
using Controller.Services;
using Domain.Issues;
using Domain.Masters;
using Domain.Reporting;
using Domain.Services;
using Domain.Utility;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using System.Collections.Generic;
using System.Data.SqlClient;

namespace Controller.Reports.ReportClass
{
    public class CSR_BrokerageSum : IScreenReport
    {
        RepOptionsDTO mRepOptions;
        int mOptValue;
        private List<SRFieldInfoDTO> mFieldList;

        public RepOptionsDTO RepOpt { get { return mRepOptions; } set { mRepOptions = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }
        public void init(RepOptionsDTO p_RepOpt) { mRepOptions = p_RepOpt; mFieldList = null; }
        public bool generateReport() { return mRepOptions != null; }
        public List<ReportColumnInfo> getColumns() { return SR.Columns(getFieldsInfo()); }

        /// <summary>
        /// Recordset columns of a broker: C1 broker, L1 number of vouchers, D1 amount of the
        /// vouchers, D2 brokerage on them.
        /// </summary>
        const string SRC_BROKER = "C1", SRC_COUNT = "L1", SRC_AMT = "D1", SRC_BROKERAGE = "D2";

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            return mFieldList ?? (mFieldList = SR.Layout("Broker", "!Vouchers", "#Amount", "#Brokerage", "%Avg. Rate %"));
        }

        public SRRepDataDTO getSRRepData(object recordset)
        {
            double amt = SR.Dbl(recordset, SRC_AMT), brk = SR.Dbl(recordset, SRC_BROKERAGE);
            // The average rate is brokerage against amount, a rate weighted over all of the
            // broker's vouchers rather than the mean of their separate rates. For example,
            // brokerage 375 on an amount of 50000 is passed to Percent as 375 and 50000.
            return SR.Row(new List<object> { SR.Text(recordset, SRC_BROKER), SR.Lng(recordset, SRC_COUNT), amt, brk, SR.Percent(brk, amt) });
        }
    } // end public class CSR_BrokerageSum 
} // end namespace Controller.Reports.ReportClass 
