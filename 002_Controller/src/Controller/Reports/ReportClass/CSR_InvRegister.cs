using SR = Controller.Reports.ReportClass.ScreenReportData;
using System;
using System.Collections.Generic;
using Heimdall;
using Controller.DTOs;

namespace Controller.Reports.ReportClass
{
    /// <summary>
    /// Invoice register; showItems and showTax add item and tax lines.
    /// </summary>
    public class CSR_InvRegister : IScreenReport
    {
        RepOptionsDTO repOptions;
        int repMode;
        List<SRFieldInfoDTO> fieldInfos;
        bool showItems;
        bool showTax;

        public RepOptionsDTO RepOpt { get { return repOptions; } set { repOptions = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }
        public void init(RepOptionsDTO p_RepOpt) { repOptions = p_RepOpt; fieldInfos = null; if (p_RepOpt != null) reset(); }
        public bool generateReport() { return repOptions != null; }
        public List<ReportColumnInfo> getColumns() { return SR.Columns(getFieldsInfo()); }

        /// <summary>
        /// Recordset columns of a line: I1 kind (0 the voucher, 1 an item of it, 2 a tax of it),
        /// Date1 date, C1 voucher type, C2 voucher no., C3 party, item or tax, D1 quantity, D2
        /// rate, D3 amount, L1 voucher code.
        /// </summary>
        static readonly string[] SRC = { "Date1", "C1", "C2", "C3", "D1", "D2", "D3" };
        double total;

        void reset() { showItems = repOptions.ItemDetails; showTax = repOptions.TaxBifurcation; total = 0; }

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            return fieldInfos ?? (fieldInfos = SR.Layout("@Date", "Vch. Type", "Vch. No.", "Particulars", "%Qty", "%Rate", "#Amount", "%Item / Tax Amount"));
        }

        /// <summary>
        /// Item lines show with the items option and tax lines with the tax option, indented under
        /// their voucher with their amount in a column of their own, so only voucher amounts add
        /// up in the total.
        /// </summary>
        public SRRepDataDTO getSRRepData(object recordset)
        {
            int kind = (int)SR.Lng(recordset, "I1");
            if (kind == 1 && !showItems || kind == 2 && !showTax) return null;
            List<object> v = SR.Values(recordset, getFieldsInfo(), SRC);
            if (kind == 0) { total += (double)v[6]; return SR.VchRow(recordset, "L1", v); }
            v[7] = v[6];
            v[6] = null; v[0] = null; v[1] = ""; v[2] = "";
            v[3] = "   " + v[3];
            if (kind == 2) { v[4] = null; v[5] = null; }
            return SR.Row(v, SpecialEffectsConstants.SPECIAL_EFFECTS_SUB_DETAILS);
        }
	}
}
