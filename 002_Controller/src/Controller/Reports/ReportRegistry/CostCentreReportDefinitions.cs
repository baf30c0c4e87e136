/*
 * Builds the catalogue of cost-centre report headings and the registry that looks them up.
 * Register makes one ReportDefinition per menu entry through Heading, which switches on list-view
 * display, sorting and screen-report-only use. Each definition goes to ReportRegistry.Register,
 * which keeps it under its heading id, caption and menu code, with the text keys matched
 * case-insensitively. The registry fills its maps on first use under one lock, and every read and
 * write takes that same lock, so a lookup never sees a map half built. ReportFormatOption and
 * ReportDefinition are plain holders of a format's and a heading's settings.
 */
using Controller.Constants;
using Controller.DTOs;
using Controller.Reports.ReportClass;
using Controller.Services;
using Domain.Enums;
using System.Collections.Generic;
using System.Windows;

namespace Controller.Reports.ReportRegistry
{
    public static class CostCentreReportDefinitions
    {
        private const int VCH_SALE                     = 294;
        private const int VCH_SALERET                  = 251;
        private const int VCH_SALEEXPT                 = 551;
        private const int VCH_SOrder                   = 560;
        private const int VCH_JobOrder                 = 559;
        private const int VCH_PURC                     = 401;
        private const int VCH_AUTOPURC                 = 4;
        private const int VCH_DIRECTPURC               = 5;
        private const int VCH_FORECASTPURC             = 700;
        private const int VCH_P_ORDER                  = 557;
        private const int VCH_PORDER_BUYER_ORDER       = 565;
        private const int VCH_POrderAutoBill           = 566;
        private const int VCH_EXPORT_PURCHASE          = 661;
        private const int VCH_EXPORT_PURCHASE_RET      = 662;
        private const int VCH_STOCKADJ                 = 600;
        private const int VCH_ADDSTOCKADJ              = 601;
        private const int VCH_INT                      = 3;
        private const int VCH_JOURNAL                  = 1;
        private const int VCH_DEBITCREDIT              = 2;
        private const int SPEC_OTGS_DEPS               = 110;
        private const int SPEC_OTGS_DEPS_F             = 116;
        private const int SPEC_QUALITY_COMPARISON      = 282;
        private const int SPEC_OTGS_DEPS_F1            = 117;
        private const int SPEC_QUALITY_UPDTMSTK        = 292;
        private const int SPEC_QPM_COMPARISON          = 275;
        private const int VCH_PRD_LOT_ISSUE            = 701;
        private const int SPEC_QUALITY_UPDTMSTK_MOBILE = 262;
        private const int SPEC_QPM_COMPARISON_MOBILE   = 266;
        private const int SPEC_PRD_ISSUE_COMP          = 147;
        private const int SPEC_PRD_ISSUE_COMP_MOBILE   = 269;
        private const int SPEC_PRD_RECEIPT_COMP        = 150;
        private const int SPEC_PRD_LOT_ISSUE_COMP      = 151;
        private const int SPEC_PRD_LOT_ISSUE_VISUAL_QM = 160;
        private const int SPEC_HACCP_MONITOR           = 152;
        private const int SPEC_T_BALANCE_CHECK         = 155;
        /// <summary>
        /// SPEC_REPORT_156 and SPEC_REPORT_158 serve as the heading ids of the account and
        /// voucher-type summaries. The two summaries share one class name but stay separate entries
        /// in the registry's id map.
        /// </summary>
        private const int SPEC_REPORT_156              = 156;
        private const int SPEC_REPORT_157              = 157;
        private const int SPEC_REPORT_158              = 158;
        private const int SPEC_REPORT_159              = 159;
        private const short RPDISP_DETAILED            = 4;
        private const short QUALITYPM_BATCH            = 3;
        private const short QPMGROUP_BATCH             = 2;
        private const short STOCK_COMPARE_BATCH        = 1;
        private const int GROUPBY_ITEMWISE             = 5;
        private const int GROUPBY_BATCHWISE            = 6;
        private const int PURCORDER_BASIS              = 1;
        private const int SALEINVOICE_BASIS            = 2;
        private const int GROUPBY_VOUCHERWISE          = 1;
        private const int VCH_BASIS_ALL                = 2;
        private const int VCH_BASIS_OPT3               = 3;
        private const int VCH_BASIS_OPT4               = 4;
        private const int VCH_BASIS_OPT6               = 6;
        private const int VCH_BASIS_ORDER              = 1;

        /// <summary>
        /// Registers the cost-centre report headings of the Reports menu (M09-16); the account and
        /// voucher-type summaries share one report class that the options screen turns between
        /// summary and detailed form.
        /// </summary>
        public static void Register()
        {
            // Each definition goes to the registry as soon as it is built. A later heading with
            // the same id, caption or menu code replaces it under that key.
            ReportRegistry.Register(Heading("M09-16-01", RepIDs.RID_CC_TRIAL_ALPHA, "Cost Centre Trial", "CSR_CCTrialBal", null));
            ReportRegistry.Register(Heading("M09-16-02", RepIDs.RID_CC_LEDGER, "Cost Centre Ledger", "CSR_CCLedger", null));
            ReportDefinition monthly = Heading("M09-16-03", RepIDs.RID_CC_MONSUM_VERTICAL, "Cost Centre Monthly Summary", "CSR_CCSumVer", "BMBR1");
            // Heading turns sorting on for every heading. Of the five here, only the monthly
            // summary turns it off, and it does so before registration.
            monthly.AllowSorting = false;
            ReportRegistry.Register(monthly);
            // Both summaries name CSR_CCSummaries and the same project. They differ only in menu
            // code, heading id and caption, so those are what tell them apart.
            ReportRegistry.Register(Heading("M09-16-04", SPEC_REPORT_156, "Cost Centre Account Summary", "CSR_CCSummaries", "BMBR1"));
            ReportRegistry.Register(Heading("M09-16-05", SPEC_REPORT_158, "Cost Centre Voucher Type Summary", "CSR_CCSummaries", "BMBR1"));
        }

        /// <summary>
        /// These defaults apply to every heading here: shown on the list view, sortable, and for
        /// screen reports only. A caller changes a flag after this call when a heading needs
        /// something different.
        /// </summary>
        private static ReportDefinition Heading(string menuCode, int repID, string caption, string csrName, string projectName)
        {
            return new ReportDefinition
            {
                MenuCode = menuCode, RepID = repID, Caption = caption, CsrName = csrName, ProjectName = projectName,
                ShowOnLV = true, AllowSorting = true, UsedForScrRepOnly = true,
            };
        }
    }
    // ===========================================================================
    //  Format Option — one sub-category under a report heading
    // ===========================================================================
    public partial class ReportFormatOption
    {
        private int m_FormatOpt;
        private string m_SubHeading;
        private string m_UniqueKey;
        private int m_SortOrder;

        // ── Voucher type filter ───────────────────────────────────────────
        private List<int> m_VchTypes;
        private List<int> m_VchTypesExclude;

        private System.Action<RepOptionsDTO> m_SetRepOptAction;
        private System.Func<bool> m_AvailabilityCheck;
        private bool m_ExtraFlag;
        private bool m_IsDefault;
        private bool m_IsLayoutOption;

        /// <summary>
        /// FormatChoice, SubHeading and InitializeOptions wrap private fields, and the rest are
        /// auto-properties. Options stays null until it is assigned.
        /// </summary>
        public int FormatChoice { get { return m_FormatOpt; } set { m_FormatOpt = value; } }
        public string SubHeading { get { return m_SubHeading; } set { m_SubHeading = value; } }
        public System.Action<RepOptionsDTO> InitializeOptions { get { return m_SetRepOptAction; } set { m_SetRepOptAction = value; } }
        public int RepID { get; set; }
        public string CsrName { get; set; }
        public bool ShowOnLV { get; set; }
        public bool AllowSorting { get; set; }
        /// <summary>
        /// Option ids shown on the options screen when this format is picked.
        /// </summary>
        public List<int> Options { get; set; }
    }
    // ===========================================================================
    //  Report Definition — one top-level report heading
    //  Contains one or more ReportFormatOption sub-categories.
    // ===========================================================================
    public class ReportDefinition
    {
        private int m_HeadingID;
        private string m_DisplayName;
        private string m_SQLFunction;
        private string m_SpecialEffectsName;
        private string m_UserDefColsName;
        private string m_Description;
        private List<int> m_FormatOptions;
        private System.Action<RepOptionsDTO> m_SetRepOpts;
        private bool m_ShowOnStandardRptScrn;
        private bool m_ShowOnPrintOptScrn;
        private bool m_IsVchReg;
        private int m_VchRegBasisType;
        private List<ReportFormatOption> m_SubCategories;
        private bool m_HasRepFormat;
        private bool m_HasCostCentre;
        private bool m_HasPgBreakTotals;
        private bool m_HasColFontSize;
        private bool m_HasColSortAlign;
        private bool m_HasCustomerCopyCount;
        private bool m_OpenPreview;
        private bool m_HasApplyTemplateFilters;
        private bool m_HasItemRefFlt;
        private bool m_HasIgnoreZeroDR;
        private bool m_HasReportOption;
        private string m_PrinterExClsName;
        private bool m_HasCol;
        private bool m_HasColOption1;
        private bool m_HasColOption2;
        private string m_SpecialEffectsOptName;
        private int m_GroupByOriginalOptionValue;

        /// <summary>
        /// RepID and Caption are kept in m_HeadingID and m_DisplayName and serve as the registry's
        /// id and display-name keys.
        /// </summary>
        public int RepID { get { return m_HeadingID; } set { m_HeadingID = value; } }
        public string Caption { get { return m_DisplayName; } set { m_DisplayName = value; } }
        public string Description { get { return m_Description; } set { m_Description = value; } }
        /// <summary>
        /// Option ids offered on the options screen, in order.
        /// </summary>
        public List<int> DefaultOptions { get { return m_FormatOptions ?? (m_FormatOptions = new List<int>()); } set { m_FormatOptions = value; } }
        public System.Action<RepOptionsDTO> InitializeOptions { get { return m_SetRepOpts; } set { m_SetRepOpts = value; } }
        /// <summary>
        /// Unlike DefaultOptions, FormatOptions is not created on first read and stays null until
        /// assigned.
        /// </summary>
        public List<ReportFormatOption> FormatOptions { get { return m_SubCategories; } set { m_SubCategories = value; } }
        public string MenuCode { get; set; }
        public string CsrName { get; set; }
        public string ProjectName { get; set; }
        public string Category { get; set; }
        public bool ShowOnLV { get; set; }
        public bool AllowSorting { get; set; }
        public bool UsedForScrRepOnly { get; set; }
        public bool SmallFont { get; set; }
        public string DefaultMasterName1 { get; set; }
    }
    // ===========================================================================
    //  Report Registry — catalogue of the cost-centre report headings.
    // ===========================================================================
    public static partial class ReportRegistry
    {
        /// <summary>
        /// These are three views of the same definitions: by heading id, by caption, and by menu
        /// code, with the text keys ignoring case. Each map is created in Initialize and touched
        /// only while holding _initLock.
        /// </summary>
        private static Dictionary<int, ReportDefinition> m_byHeadingID;
        private static Dictionary<string, ReportDefinition> m_byDisplayName;
        private static bool m_init = false;
        private static readonly object _initLock = new object();
        private static Dictionary<string, ReportDefinition> m_byMenuCode;

        public static void Initialize()
        {
            // This is the unlocked fast path once setup is done. The test is repeated after taking
            // the lock so that two first callers do not both build the maps.
            if (m_init) return;
            lock (_initLock)
            {
                if (m_init) return;
                m_byHeadingID = new Dictionary<int, ReportDefinition>();
                m_byDisplayName = new Dictionary<string, ReportDefinition>(System.StringComparer.OrdinalIgnoreCase);
                m_byMenuCode = new Dictionary<string, ReportDefinition>(System.StringComparer.OrdinalIgnoreCase);
                // m_init is set before RegisterCatalogue runs, so a Register call made from inside
                // it returns from Initialize at once instead of recursing. Monitor locks are
                // re-entrant, so Register's own lock on the same thread does not block.
                m_init = true;
                // Still under the lock, so no other caller reads the maps before they are full.
                RegisterCatalogue();
            }
        }

        /// <summary>
        /// Adds a definition, or replaces the one already held under the same heading id, display
        /// name or menu code.
        /// </summary>
        public static void Register(ReportDefinition def)
        {
            // Initialize runs first, so a registration made before any lookup still creates the
            // maps and runs the catalogue registration.
            Initialize();
            lock (_initLock)
            {
                // Keys are replaced, not cleared. If a new definition arrives under an existing
                // heading id with a new caption, the old caption still maps to the old definition.
                // RepID is read first, so def must not be null. Empty captions and empty menu
                // codes are not indexed.
                m_byHeadingID[def.RepID] = def;
                if (!string.IsNullOrEmpty(def.Caption)) m_byDisplayName[def.Caption] = def;
                if (!string.IsNullOrEmpty(def.MenuCode)) m_byMenuCode[def.MenuCode] = def;
            }
        }

        public static ReportDefinition GetByRepID(int repID)
        {
            // Reads also take the lock, so a lookup waits while another thread is still filling
            // the maps. An unknown id gives null.
            Initialize();
            lock (_initLock)
            {
                ReportDefinition def;
                return m_byHeadingID.TryGetValue(repID, out def) ? def : null;
            }
        }

        public static ReportDefinition GetByMenuCode(string menuCode)
        {
            Initialize();
            lock (_initLock)
            {
                ReportDefinition def;
                // A null menu code returns null here, because Dictionary throws on a null key.
                // Matching ignores case, so m09-16-01 finds the cost-centre trial.
                return menuCode != null && m_byMenuCode.TryGetValue(menuCode, out def) ? def : null;
            }
        }
    }
}
