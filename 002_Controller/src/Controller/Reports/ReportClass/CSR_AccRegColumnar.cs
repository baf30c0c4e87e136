/*
 * Builds a columnar register of vouchers: date, type, number, party and amount, then one amount
 * column per name in the options' GeneralList2Col. A final Others column holds what those columns
 * leave of the amount. At most 44 name columns are used, read from D2 onward. Each call also
 * caches every column's value in templateColXValCache and counts rows in recGrp.
 */
using SR = Controller.Reports.ReportClass.ScreenReportData;
using System;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Services;
using Domain.DTOs;
using Domain.Entities;
using Domain.Enums;
using Domain.Enums.Constants;
using Domain.Inx.Wheat.Constants;
using Domain.Inx.Wheat.Extensions;
using Heimdall.DBContext;
using System.Collections.Generic;
using System.Security.Cryptography;
using Controller.Interfaces;

namespace Controller.Reports.ReportClass
{
    public class CSR_AccRegColumnar : IScreenReport
    {
        private const int DEF_MAX_COLUMNS = 44;
        /// <summary>
        /// 74 is above 44, so DEF_MAX_COLUMNS is the cap that applies in init.
        /// </summary>
        private const int MAX_DYNAMIC_COLUMNS = 74;
        private const int JXL_MAX_STATIC_COLUMNS = 30;
        private const int MAX_STATIC_COLUMNS = 207;
        private static readonly HashSet<int> ADDITIONAL_PARAMS_FLDS;
        private RepOptionsDTO repOptions;
        private int recGrp;
        private List<SRFieldInfoDTO> srFields;
        private List<AccRegFldDTO> accRegFlds;
        private bool hasProTaxParam2;
        private int[] greenStaticIncols;
        private long addParamF19n21;
        private bool supportSlAmtSepDispField;
        private int modVchInvalidCols;
        private double amt;
        private double amtRnd;
        private double amtNet;
        private int dynamicColCount;
        private List<VchGSTSumItemWiseEntity> cachedHSN;
        private int cachedHsnNo;
        private double cachedIGSTAmt;
        private double cachedIGSTPer;
        private double cachedCGSTAmt;
        private Dictionary<int, double> templateColXValCache;
        private static readonly HashSet<string> AdjRefVchs;
        private static readonly HashSet<int> RateFields;
        private static readonly HashSet<int> QtyFields;
        private static readonly HashSet<int> ExtParamFields;
        private static readonly HashSet<int> GSTOfferFields;
        private static readonly HashSet<int> StockParamFields;
        private static readonly HashSet<int> ChequeFields;
        private static readonly HashSet<int> StockAsClosingOpCsFields;
        private static readonly HashSet<int> GSTAmtOffer;
        private static readonly HashSet<int> TaxParam1Fields;
        private static readonly HashSet<int> TaxParamFields;
        private static readonly HashSet<int> KitBOMFields;
        private static readonly HashSet<int> HSNQtyWsFields;
        private static readonly HashSet<int> MiscFields;
        private static readonly HashSet<int> MiscFields2;

        public RepOptionsDTO RepOpt { get { return repOptions; } set { repOptions = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }
        public bool generateReport() { return repOptions != null; }
        public List<ReportColumnInfo> getColumns() { return SR.Columns(getFieldsInfo()); }

        /// <summary>
        /// Recordset columns of a voucher: Date1 date, C1 voucher type, C2 voucher no., C3 party,
        /// D1 net amount, then D2 on: its amount under each column chosen (names in the options'
        /// GeneralList2Col, in order), L1 voucher code.
        /// </summary>
        private static readonly string[] SRC_VCH = { "Date1", "C1", "C2", "C3", "D1" };

        public void init(RepOptionsDTO p_RepOpt)
        {
            repOptions = p_RepOpt;
            srFields = null;
            dynamicColCount = 0;
            amt = amtRnd = amtNet = 0;
            // A fresh cache for each init, so values from another run never carry over.
            templateColXValCache = new Dictionary<int, double>();
            if (p_RepOpt != null && p_RepOpt.GeneralList2Col != null)
                dynamicColCount = Math.Min(MAX_DYNAMIC_COLUMNS, Math.Min(DEF_MAX_COLUMNS, p_RepOpt.GeneralList2Col.Count));
        }

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            if (srFields != null) return srFields;
            srFields = SR.Layout("@Date", "Vch. Type", "Vch. No.", "Party", "#Amount");
            for (int i = 0; i < dynamicColCount; i++)
                srFields.Add(SR.Amount(6 + i, Convert.ToString(repOptions.GeneralList2Col[i]), 1300));
            // Others always comes last, even when no names are chosen.
            srFields.Add(SR.Amount(6 + dynamicColCount, "Others", 1300));
            return srFields;
        }

        /// <summary>
        /// What the chosen columns do not account for of the voucher's amount goes to Others.
        /// </summary>
        public SRRepDataDTO getSRRepData(object recordset)
        {
            List<object> v = SR.Values(recordset, getFieldsInfo(), SRC_VCH);
            // v[4] holds the D1 amount read through the fifth source name.
            amt = (double)v[4];
            double inCols = 0;
            for (int i = 0; i < dynamicColCount; i++)
            {
                // Column i reads D(i+2): the first chosen column is D2 and the second is D3.
                double x = SR.Dbl(recordset, "D" + (2 + i));
                // Keyed by column index and overwritten on each row, so the cache holds the last
                // row's values.
                templateColXValCache[i] = x;
                inCols += x;
                v[5 + i] = x;
            }
            amtRnd = Math.Round(amt, 2);
            // Example: an amount of 1000 with columns of 600 and 250 leaves 150 in Others; a
            // negative result means the columns exceed the amount.
            amtNet = Math.Round(amt - inCols, 2);
            v[5 + dynamicColCount] = amtNet;
            recGrp++;
            return SR.VchRow(recordset, "L1", v);
        }
    }
}
