using SR = Controller.Reports.ReportClass.ScreenReportData;
using System;
using System.Collections.Generic;
using Heimdall;
using Controller.DTOs;

namespace Controller.Reports.ReportClass
{
    /// <summary>
    /// Item history report for one item. The opening and closing quantities are kept for the header
    /// and footer.
    /// </summary>
    public class CSR_ItemBCNHistory : IScreenReport
    {
        bool showDetails;
        double openingQty;
        double closingQty;
        string itemName;
        RepOptionsDTO repOptions;
        int repMode;
        List<SRFieldInfoDTO> fieldInfos;

        public RepOptionsDTO RepOpt { get { return repOptions; } set { repOptions = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }
        public void init(RepOptionsDTO p_RepOpt) { repOptions = p_RepOpt; fieldInfos = null; if (p_RepOpt != null) reset(); }
        public bool generateReport() { return repOptions != null; }
        public List<ReportColumnInfo> getColumns() { return SR.Columns(getFieldsInfo()); }

        /// <summary>
        /// Recordset columns: I1 = 0 the opening line (D1 quantity); other lines Date1 date, C1
        /// voucher type, C2 voucher no., C3 barcode, D1 quantity in, D2 quantity out, L1 voucher
        /// code.
        /// </summary>
        static readonly string[] SRC = { "Date1", "C1", "C2", "C3", "D1", "D2" };

        void reset() { openingQty = closingQty = 0; itemName = repOptions.ItemName; showDetails = repOptions.FullDet; }

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            return fieldInfos ?? (fieldInfos = SR.Layout("@Date", "Vch. Type", "Vch. No.", "Barcode", "%In", "%Out", "%Balance"));
        }

        /// <summary>
        /// The balance runs from the opening quantity through each movement.
        /// </summary>
        public SRRepDataDTO getSRRepData(object recordset)
        {
            List<object> v = SR.Values(recordset, getFieldsInfo(), SRC);
            if (SR.Lng(recordset, "I1") == 0)
            {
                openingQty = closingQty = (double)v[4];
                return SR.Row(new List<object> { null, "", "", "Opening" + (string.IsNullOrEmpty(itemName) ? "" : " - " + itemName), null, null, openingQty }, SpecialEffectsConstants.SPECIAL_EFFECTS_STATIC_DETAILS);
            }
            closingQty = Math.Round(closingQty + (double)v[4] - (double)v[5], 3);
            v[6] = closingQty;
            return SR.VchRow(recordset, "L1", v);
        }
	}
}
