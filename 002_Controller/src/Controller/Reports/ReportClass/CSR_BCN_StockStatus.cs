/*
 * Shows stock status per barcode: item, quantity received and issued, the balance in stock, rate,
 * value and a status word. The null source slots are the columns worked out here from the values
 * read.
 */
using SR = Controller.Reports.ReportClass.ScreenReportData;
using System;
using System.Collections.Generic;
using Domain.Enums;
using Domain.Entities;
using Domain.Enums.Constants;
using Domain.Inx.Wheat.Constants;
using Domain.Inx.Wheat.Extensions;
using Domain.DTOs;
using Controller.Services;
using Controller.Helpers;
using ConstsR = Domain.Enums.Constants.Reports;
using System.Data.OleDb;
using ConstsA = Domain.Enums.Constants.Acc;
using Heimdall.DBContext;
using Controller.DTOs;
using Controller.Interfaces;

namespace Controller.Reports.ReportClass
{
    public class CSR_BCN_StockStatus : IScreenReport
    {
        private int lastRptID;
        private RepOptionsDTO rOpt;
        private int recGrp;
        private List<SRFieldInfoDTO> srFields;

        public RepOptionsDTO RepOpt { get { return rOpt; } set { rOpt = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }
        public void init(RepOptionsDTO p_RepOpt) { rOpt = p_RepOpt; srFields = null; if (p_RepOpt != null) reset(); }
        public bool generateReport() { return rOpt != null; }
        public List<ReportColumnInfo> getColumns() { return SR.Columns(getFieldsInfo()); }

        /// <summary>
        /// Recordset columns of a barcode: C1 barcode, C2 item, D1 quantity received, D2 quantity
        /// issued, D3 rate.
        /// </summary>
        private static readonly string[] SRC = { "C1", "C2", "D1", "D2", null, "D3", null, null };

        /// <summary>
        /// reset reads rOpt, so init calls it only when options are given.
        /// </summary>
        private void reset() { recGrp = 0; lastRptID = rOpt.RepID; }

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            return srFields ?? (srFields = SR.Layout("Barcode", "Item", "%Received", "%Issued", "%In Stock", "%Rate", "#Value", "Status"));
        }

        public SRRepDataDTO getSRRepData(object recordset)
        {
            List<object> v = SR.Values(recordset, getFieldsInfo(), SRC);
            // Quantities round to three places and the value to two; received 10 and issued 12.5
            // give -2.5, shown as Negative.
            double bal = Math.Round((double)v[2] - (double)v[3], 3);
            v[4] = bal;
            // The value uses the rounded balance, so a negative balance gives a negative value.
            v[6] = Math.Round(bal * (double)v[5], 2);
            // A zero balance reads Sold Out.
            v[7] = bal > 0 ? "In Stock" : bal < 0 ? "Negative" : "Sold Out";
            recGrp++;
            return SR.Row(v);
        }
    }
}
