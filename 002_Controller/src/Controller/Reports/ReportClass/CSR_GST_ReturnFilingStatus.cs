/*
 * Lists each party's returns with period, filing date and ARN, and marks each as filed or not.
 * getSRRepData maps six source columns and sets the seventh to the status. It then counts the row
 * and returns it, with a sub-detail effect when the return is not filed so that unfiled returns
 * stand apart. The counter restarts whenever init gets options.
 */
using SR = Controller.Reports.ReportClass.ScreenReportData;
using System;
using Controller.DTOs;
using Controller.Interfaces;
using Domain;
using Heimdall;
using System.Collections.Generic;

namespace Controller.Reports.ReportClass
{
    public class CSR_GST_ReturnFilingStatus : IScreenReport
    {
        private List<SRFieldInfoDTO> _fieldInfos;
        private RepOptionsDTO _repOptions;
        private int _numOfRecords;

        public RepOptionsDTO RepOpt { get { return _repOptions; } set { _repOptions = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }
        public void init(RepOptionsDTO p_RepOpt) { _repOptions = p_RepOpt; _fieldInfos = null; if (p_RepOpt != null) reset(); }
        public bool generateReport() { return _repOptions != null; }
        public List<ReportColumnInfo> getColumns() { return SR.Columns(getFieldsInfo()); }

        /// <summary>
        /// Recordset columns of a return of a party: C1 party, C2 GSTIN, C3 return, C4 period,
        /// Date1 date filed (empty when not filed), C5 ARN.
        /// </summary>
        private static readonly string[] SRC = { "C1", "C2", "C3", "C4", "Date1", "C5", null };

        private void reset() { _numOfRecords = 0; }

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            return _fieldInfos ?? (_fieldInfos = SR.Layout("Party", "GSTIN", "Return", "Period", "@Filed On", "ARN", "Status"));
        }

        public SRRepDataDTO getSRRepData(object recordset)
        {
            List<object> v = SR.Values(recordset, getFieldsInfo(), SRC);
            // Filed is decided solely by the date cell, so this relies on Values leaving null for
            // a missing date.
            bool filed = v[4] != null;
            v[6] = filed ? "Filed" : "Not Filed";
            _numOfRecords++;
            // Filed rows get effect 0.
            return SR.Row(v, filed ? 0 : SpecialEffectsConstants.SPECIAL_EFFECTS_SUB_DETAILS);
        }
    }
}
