using SR = Controller.Reports.ReportClass.ScreenReportData;
using System;
using System.Collections.Generic;
using Heimdall;
using Controller.DTOs;

namespace Controller.Reports.ReportClass
{
    /// <summary>
    /// Pending order report arranged by document, using the same picture name.
    /// </summary>
    public class CSR_PenOrderDocWise : IScreenReport
    {
        const string redBulletPicture = "PIC_RED_BULLET";
        RepOptionsDTO repOptions;
        int repMode;
        List<SRFieldInfoDTO> fieldInfos;

        public RepOptionsDTO RepOpt { get { return repOptions; } set { repOptions = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }
        public void init(RepOptionsDTO p_RepOpt) { repOptions = p_RepOpt; fieldInfos = null; if (p_RepOpt != null) reset(); }
        public bool generateReport() { return repOptions != null; }
        public List<ReportColumnInfo> getColumns() { return SR.Columns(getFieldsInfo()); }

        /// <summary>
        /// Recordset columns of an order line, order by order: Date1 order date, C1 order no., C2
        /// party, C3 item, D1 quantity ordered, D2 quantity supplied, D3 rate, Date2 due date, L1
        /// voucher code.
        /// </summary>
        static readonly string[] SRC = { "Date1", "C1", "C2", "C3", "D1", "D2", null, "D3", null, "Date2" };
        string curOrder;

        void reset() { curOrder = null; }

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            return fieldInfos ?? (fieldInfos = SR.Layout("@Date", "Order No.", "Party", "Item", "%Ordered", "%Supplied", "%Pending", "%Rate", "#Pending Value", "@Due Date"));
        }

        /// <summary>
        /// The order's date, number and party show on its first line; a line past its due date on
        /// the report date is marked (the red bullet).
        /// </summary>
        public SRRepDataDTO getSRRepData(object recordset)
        {
            List<object> v = SR.Values(recordset, getFieldsInfo(), SRC);
            string order = (string)v[1];
            if (order == curOrder) { v[0] = null; v[1] = ""; v[2] = ""; } else curOrder = order;
            double pending = Math.Round((double)v[4] - (double)v[5], 3);
            v[6] = pending;
            v[8] = Math.Round(pending * (double)v[7], 2);
            DateTime? due = (DateTime?)v[9];
            bool late = pending > 0 && due.HasValue && due.Value.Date < SR.AsOn(repOptions).Date;
            SRRepDataDTO row = SR.VchRow(recordset, "L1", v, late ? SpecialEffectsConstants.SPECIAL_EFFECTS_SUB_DETAILS : 0);
            if (late) row.OnEnterInfo.Str1 = redBulletPicture;
            return row;
        }
	}
}
