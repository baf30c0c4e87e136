/*
 * Shows the fields changed by one logged operation: field name, old value, new value, and a word
 * for the kind of change. Unchanged fields show no word in the plain style, and changed ones use
 * the sub-details style.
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
using Heimdall.DBContext;
using Controller.Helpers;
using Controller.DTOs;
using Controller.Interfaces;

namespace Controller.Reports.ReportClass
{
    public class CSR_AuditTrailDet : IScreenReport
    {
        private RepOptionsDTO repOptions;
        private List<SRFieldInfoDTO> srFields;

        public RepOptionsDTO RepOpt { get { return repOptions; } set { repOptions = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }
        public void init(RepOptionsDTO p_RepOpt) { repOptions = p_RepOpt; srFields = null; }
        public bool generateReport() { return repOptions != null; }
        public List<ReportColumnInfo> getColumns() { return SR.Columns(getFieldsInfo()); }

        /// <summary>
        /// Recordset columns of a changed field: C1 field, C2 value before, C3 value after.
        /// </summary>
        private static readonly string[] SRC = { "C1", "C2", "C3", null };

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            return srFields ?? (srFields = SR.Layout("Field", "Old Value", "New Value", "Change"));
        }

        public SRRepDataDTO getSRRepData(object recordset)
        {
            List<object> v = SR.Values(recordset, getFieldsInfo(), SRC);
            // The casts expect text for both values; the null source leaves the fourth slot free
            // for the change word.
            string before = (string)v[1], after = (string)v[2];
            // An empty old value means Added and an empty new value means Removed; any other
            // difference, such as "5" to "7", is Changed.
            v[3] = before == after ? "" : before.Length == 0 ? "Added" : after.Length == 0 ? "Removed" : "Changed";
            return SR.Row(v, before == after ? 0 : SpecialEffectsConstants.SPECIAL_EFFECTS_SUB_DETAILS);
        }
    }
}
