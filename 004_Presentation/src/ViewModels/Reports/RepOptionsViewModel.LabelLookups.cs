/*
 * Turns numeric report-option codes into display labels and back, builds financial-year month and
 * quarter lists, and keeps the cost-centre summary master selection in step with the chosen source
 * scope. Month helpers convert between financial month numbers (1 being the first month of the
 * financial year) and calendar month names through CommonFnc and the culture's month names, and
 * the quarter labels are built on top of them. Label helpers read only the RepOptionsDTO passed
 * in, while the sync and clear methods write the master fields of m_Repopt.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Controller;
using Controller.BusyObjects;
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Interfaces;

namespace Presentation.ViewModels.Reports
{
    public partial class RepOptionsViewModel : ViewModelBase
    {
        /// <summary>
        /// Static, so one value is shared by every RepOptionsViewModel instance for the life of the
        /// process.
        /// </summary>
        public static int SessionRetFillingFreq = 0;

        /// <summary>
        /// True only for report IDs 156 to 159 and false when no options are loaded; this checks
        /// RepID, whereas syncCCSummaryMaster checks tmpOrgRepID.
        /// </summary>
        private bool isCCCrossSummaryRepID()
        {
            if (m_Repopt == null) return false;

            return m_Repopt.RepID == 156 ||
                   m_Repopt.RepID == 157 ||
                   m_Repopt.RepID == 158 ||
                   m_Repopt.RepID == 159;
        }

        /// <summary>
        /// Int1 of 2 or 3 picks a specific label; any other value, including 0, falls back to
        /// Sales.
        /// </summary>
        private string getReconcileGSTReportTypeLabel(RepOptionsDTO repopt)
        {
            switch (repopt.Int1)
            {
                case 2: return "Purchase";
                case 3: return "Acc. Vouchers";
                default: return "Sales";
            }
        }

        /// <summary>
        /// ItemRange 2 or 3 narrows the filter; every other value reads as all items.
        /// </summary>
        private string getItemTaxChangeFilterLabel(RepOptionsDTO repopt)
        {
            switch (repopt.ItemRange)
            {
                case 2: return "Item Group";
                case 3: return "One Item";
                default: return "All Items";
            }
        }

        /// <summary>
        /// The account-voucher cursor returns before the voucher type and Int1 are read. Otherwise,
        /// for example, a PURCHASE voucher type with Int1 2 gives "Purchase - Central", and any
        /// non-purchase type counts as Sales.
        /// </summary>
        private string getTaxRateReportTypeLabel(RepOptionsDTO repopt)
        {
            if (repopt.CsrName == "CSR_InvalidTaxRateAccVch")
                return "Acc. Vouchers";

            string vchLabel = repopt.tmpVchType == VoucherConstants.PURCHASE ? "Purchase" : "Sales";
            string localCentralLabel;
            switch (repopt.Int1)
            {
                case 1: localCentralLabel = "Local"; break;
                case 2: localCentralLabel = "Central"; break;
                default: localCentralLabel = "Combined"; break;
            }
            return vchLabel + " - " + localCentralLabel;
        }

        /// <summary>
        /// Index k of this list pairs with value k+1 from getFinancialMonthValues, so the two lists
        /// can back one combo box.
        /// </summary>
        private List<string> getFinancialMonthList()
        {
            List<string> retList = new List<string>();
            for (int i = 1; i <= 12; i++)
            {
                retList.Add(getFinMonthName(i));
            }
            return retList;
        }

        private List<int> getFinancialMonthValues()
        {
            List<int> retList = new List<int>();
            for (int i = 1; i <= 12; i++)
            {
                retList.Add(i);
            }
            return retList;
        }

        /// <summary>
        /// Out-of-range numbers yield an empty string; the name comes from the current culture, so
        /// it is localized.
        /// </summary>
        private string getFinMonthName(int finMonthNo)
        {
            if (finMonthNo < 1 || finMonthNo > 12) return "";
            int actualMonth = Controller.Helpers.CommonFnc.Fin2ActualMonth(finMonthNo, Controller.Constants.CompSettings.CurFY, 0);
            return System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(actualMonth);
        }

        private List<string> getQuarterList()
        {
            List<string> retList = new List<string>();
            for (int i = 1; i <= 4; i++)
            {
                retList.Add(getQuarterName(i));
            }
            return retList;
        }

        /// <summary>
        /// Unknown numbers fall back to the first quarter, mirroring quarterName2No so names and
        /// numbers round-trip.
        /// </summary>
        private string getQuarterName(int quarterNo)
        {
            switch (quarterNo)
            {
                case 1: return "Ist";
                case 2: return "IInd";
                case 3: return "IIIrd";
                case 4: return "IVth";
                default: return "Ist";
            }
        }

        private int quarterName2No(string quarterName)
        {
            switch (quarterName)
            {
                case "Ist": return 1;
                case "IInd": return 2;
                case "IIIrd": return 3;
                case "IVth": return 4;
                default: return 1;
            }
        }

        /// <summary>
        /// Empty or unmatched names return 1. Matching is case-insensitive against current-culture
        /// names, and the conversion uses BegDate rather than the CurFY used by getFinMonthName.
        /// </summary>
        private int monthName2FinMonth(string monthName)
        {
            if (string.IsNullOrEmpty(monthName)) return 1;
            for (int i = 1; i <= 12; i++)
            {
                string mn = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(i);
                if (mn.Equals(monthName, System.StringComparison.OrdinalIgnoreCase))
                    return Controller.Helpers.CommonFnc.Actual2FinMonth(i, Controller.Constants.CompSettings.BegDate, 0);
            }
            return 1;
        }

        /// <summary>
        /// Rotates the calendar from the starting month of BegFY; with a start month of 4, i=0
        /// gives April, i=9 gives (3+9)%12+1 = 1 (January) and i=11 gives March. Invariant-culture
        /// names are used here, unlike the localized getFinancialMonthList.
        /// </summary>
        private List<string> getFinancialYearMonths()
        {
            List<string> retList = new List<string>();
            int startYM = Controller.Constants.CompSettings.BegFY.Month;
            for (int i = 0; i < 12; i++)
            {
                int monthOfYear = ((startYM - 1 + i) % 12) + 1;
                retList.Add(System.Globalization.CultureInfo.InvariantCulture.DateTimeFormat.GetMonthName(monthOfYear));
            }
            return retList;
        }

        private List<string> getFinancialQuarterList()
        {
            List<string> retList = new List<string>();
            for (int i = 1; i <= 4; i++)
            {
                retList.Add(getFinQuarterName(i));
            }
            return retList;
        }

        private List<int> getFinancialQuarterValues()
        {
            return new List<int> { 1, 2, 3, 4 };
        }

        /// <summary>
        /// Quarter q covers financial months 3q-2 to 3q; quarter 2 spans months 4 to 6, shown as
        /// "Jul-Sep" when financial month 1 maps to April.
        /// </summary>
        private string getFinQuarterName(int quarterNo)
        {
            if (quarterNo < 1 || quarterNo > 4) return "";
            int startFinMonth = (quarterNo - 1) * 3 + 1;
            int endFinMonth = quarterNo * 3;

            string startMonth = getFinMonthName(startFinMonth);
            string endMonth = getFinMonthName(endFinMonth);

            // Names are cut only when they are longer than three characters, so "May" stays whole
            // and an empty name stays empty.
            if (startMonth.Length > 3) startMonth = startMonth.Substring(0, 3);
            if (endMonth.Length > 3) endMonth = endMonth.Substring(0, 3);

            return startMonth + "-" + endMonth;
        }

        private string getLedgerTypeStr(int ledgerType)
        {
            return OtherServices.GetLedgerTypeStr(ledgerType);
        }

        private string getDayBookAccTypeStr(int accType)
        {
            switch (accType)
            {
                case 1: return "Single Account";
                default: return "All Accounts";
            }
        }

        private string getBalancingModeStr(int mode)
        {
            switch (mode)
            {
                case 1: return "Daily";
                case 2: return "Monthly";
                case 3: return "Final";
                case 4: return "Entry Wise";
                default: return "Daily";
            }
        }

        /// <summary>
        /// Runs only for original report IDs 156 to 159. CustomAction1Value 2 marks the transaction
        /// mode. A CustomAction2Value of zero or less defaults to scope 3, and scope 3 clears the
        /// master, as does the cost-centre-wise transaction mode. Scope 2 selects a group master;
        /// any other remaining scope selects an individual master.
        /// </summary>
        private void syncCCSummaryMasterFromScope()
        {
            if (m_Repopt == null) return;

            int reportId = m_Repopt.tmpOrgRepID;
            bool isAccountWise = reportId == 156 || reportId == 157;
            bool isCCWise = reportId == 158 || reportId == 159;
            if (!isAccountWise && !isCCWise) return;

            bool isTransaction = m_Repopt.CustomAction1Value == 2;

            if (isCCWise && isTransaction)
            {
                clearCCSummaryMaster();
                return;
            }

            int sourceScope = m_Repopt.CustomAction2Value > 0 ? m_Repopt.CustomAction2Value : 3;

            if (sourceScope == 3)
            {
                clearCCSummaryMaster();
                return;
            }

            bool masterIsGroup = sourceScope == 2;

            // Account-wise transaction reports pick cost-centre masters; every other remaining
            // case picks ledger masters.
            if (isAccountWise && isTransaction)
            {
                m_Repopt.tmpMasterType1 = masterIsGroup ? (int)DbMasterType.MasterTypeCC_Group : (int)DbMasterType.MasterTypeCC_Acc;
                m_Repopt.tmpRecType1 = masterIsGroup ? (int)OptMemberType.OptMemTypeCC_AccGrp : (int)OptMemberType.OptMemTypeCC_Acc;
                m_Repopt.strMasterName1 = masterIsGroup ? "Select Group" : "Select Account";
            }
            else
            {
                m_Repopt.tmpMasterType1 = masterIsGroup ? (int)DbMasterType.MasterTypeAcc_Group : (int)DbMasterType.MasterTypeAcc_Ledger;
                m_Repopt.tmpRecType1 = masterIsGroup ? (int)OptMemberType.OptMemTypeAccLg_Grp : (int)OptMemberType.OptMemTypeAccLg_Acc;
                m_Repopt.strMasterName1 = masterIsGroup ? "Select Group" : "Select Cost Centre";
            }

            // The type must be set first, because the name lookup uses tmpMasterType1. An existing
            // code is kept, and a blank name leaves the code at 0.
            if (m_Repopt.tmpMasterCode1 == 0 && !CommonFnc.BlankStr(m_Repopt.MasterName1))
                m_Repopt.tmpMasterCode1 = MasterHelper.MasterName2CodeIfExist(m_Repopt.MasterName1, m_Repopt.tmpMasterType1);
        }

        /// <summary>
        /// Resets code, name, master type and record type but leaves the strMasterName1 prompt
        /// unchanged; callers must ensure m_Repopt is not null.
        /// </summary>
        private void clearCCSummaryMaster()
        {
            m_Repopt.tmpMasterCode1 = 0;
            m_Repopt.MasterName1 = "";
            m_Repopt.tmpMasterType1 = 0;
            m_Repopt.tmpRecType1 = 0;
        }

        /// <summary>
        /// Uses the report's own SummaryTypeItems when the index falls inside it; a negative or
        /// out-of-range index, or a null list, falls through to OtherServices.
        /// </summary>
        private string getSummaryTypeStr(int summaryType)
        {
            if (m_Repopt.SummaryTypeItems != null && summaryType >= 0 && summaryType < m_Repopt.SummaryTypeItems.Count)
                return m_Repopt.SummaryTypeItems[summaryType];
            return OtherServices.getSummaryTypeNum2Str(summaryType);
        }

        /// <summary>
        /// Static, so entries keyed by the int are shared by all instances.
        /// </summary>
        private static readonly Dictionary<int, (long masterCode, string masterName)> s_cachedMasterInfo = new Dictionary<int, (long, string)>();
        /// <summary>
        /// Cursor names are matched case-insensitively because of the OrdinalIgnoreCase comparer.
        /// </summary>
        private static readonly System.Collections.Generic.HashSet<string> _sharedTempCsrNames = new System.Collections.Generic.HashSet<string>(System.StringComparer.OrdinalIgnoreCase)
        {
            "CSR_PANGrossReceipt", "CSR_TDSAudit", "CSR_TDSPendingRef", "CSR_Tds_26q", "CSR_TDS_26QDet"
        };
    }
}
