/*
 * Drives the report options panel. It holds the report's options DTO and its filter controls, and
 * before a report proceeds it runs a business-rule check chosen by the DTO's custom action type.
 * ExecuteCustomAction is the entry point: it returns true to let the report continue and false to
 * stop it. Along the way a check may prompt the user, navigate to another screen or launch a
 * sub-report. The checks all work on the DTO in m_Repopt and write their results back into it
 * (source choice in Chs1, file lists, month range and names, flags), so later readers of RepOpt
 * see those values. Filter-visibility flags are derived from OptionControls and are re-announced
 * when the collection is replaced or when NotifyFilterVisibilityChanged is called.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Presentation.ViewModels;
using Controller.DTOs;
using Controller.Reports.ReportClass;
using Controller.Constants;
using Controller.Helpers;
using Controller.Registry;
using Controller.Interfaces;
using Controller.Services;

namespace Presentation.ViewModels.Reports
{
    /// <summary>
    /// ViewModel backing the report parameter/filter panel.
    ///
    /// Responsibilities:
    ///   - Holds <see cref="RepOptionsDTO"/> and the <see cref="OptionControls"/> for the filter panel
    ///   - Executes <c>CustomAction</c> business‑rule validations (GST, E‑Invoice, E‑WayBill, columnar format)
    ///   - Exposes lifecycle callbacks:
    ///       PostProceedAction, PostCloseAction, OnProcessingComplete, OnStageChanged
    /// </summary>
    public partial class RepOptionsViewModel : ViewModelBase
    {
        public const int REP_TYPE_SCREEN = 1;
        public const int REP_TYPE_PRINT = 2;
        public const int JOB_ID_NOT_REQD = 0;
        /// <summary>
        /// TransType for CRM Enquiry Management.
        /// </summary>
        public const int TRAN_TYPE_CRM_ENQUIRY_MGMT = 1;
        /// <summary>
        /// TransType for CRM Support Management.
        /// </summary>
        public const int TRAN_TYPE_CRM_SUPPORT_MGMT = 2;

        List<int> m_Options;
        /// <summary>
        /// The view model's own report ID. RepID returns it only while the DTO is null or carries a
        /// negative RepID. Some checks below compare against this field directly instead of the
        /// DTO's ID.
        /// </summary>
        int m_RepID;
        /// <summary>
        /// Options DTO shared by every custom-action check, which mutate it in place. The private
        /// checks dereference it directly, so they must only be reached through
        /// ExecuteCustomAction, which returns early when it is null.
        /// </summary>
        Controller.DTOs.RepOptionsDTO m_Repopt;

        List<string> _generalListDropdownItems;

        string m_FormatName;

        ObservableCollection<RepOptionControlInfo> m_OptionControls;
        bool m_ScrRep;
        bool m_DivideIntoSections;
        int m_SectionCount;

        public Controller.DTOs.RepOptionsDTO RepOpt
        {
            get { return m_Repopt; }
            set { SetProperty(ref m_Repopt, value); }
        }

        public Func<bool> IsComRequestStillValid { get; set; }

        public Action<string, int> OnStageChanged { get; set; }

        /// <summary>
            /// When true, the ViewModel skips its own initial data loading
            /// because the View has already loaded the data.
            /// </summary>
        public bool SkipInitialDataLoad { get; set; }

        public int RepID
        {
            // Example: with m_RepID = 100, a null DTO or a DTO RepID of -1 yields 100, while a DTO
            // RepID of 4022 yields 4022.
            get
            {
                //The DTO's RepID, when set, overrides the Model's own RepID
                if (m_Repopt == null || m_Repopt.RepID < 0)
                {
                    return m_RepID;
                }
                else
                {
                    return m_Repopt.RepID;
                }
            }
            // The setter writes only m_RepID. While the DTO holds a non-negative RepID, the
            // assigned value is not what the getter returns.
            set { SetProperty(ref m_RepID, value); }
        }

        /// <summary>
        /// Reads m_RepID directly, ignoring any override from the DTO.
        /// </summary>
        internal int OriginalRepID => m_RepID;

        public List<int> Options
        {
            get { return m_Options; }
            set { SetProperty(ref m_Options, value); }
        }

        public bool ExternalDataLoading { get; set; }
        public bool WasDialogShown { get; set; } = false;

        public ObservableCollection<RepOptionControlInfo> OptionControls
        {
            get => m_OptionControls;
            set
            {
                // SetProperty returns true only when the reference changes, so the derived
                // visibility flags are re-raised on replacement. Adding or removing items in the
                // existing collection raises nothing here; callers use
                // NotifyFilterVisibilityChanged for those edits.
                if (SetProperty(ref m_OptionControls, value))
                {
                    OnPropertyChanged(nameof(HasBooleanOptions));
                    OnPropertyChanged(nameof(HasNonBooleanOptions));
                    OnPropertyChanged(nameof(HasVisibleFilters));
                }
            }
        }

        /// <summary>
        /// True if any visible filter option is a Boolean checkbox.
        /// </summary>
        public bool HasBooleanOptions
            => OptionControls?.Any(c =>
                c.IsVisible &&
                c.ControlType == RepOptionControlType.Boolean) == true;

        /// <summary>
        /// True if any visible filter option is non-Boolean (ComboBox, TextBox, Date).
        /// </summary>
        public bool HasNonBooleanOptions
            => OptionControls?.Any(c =>
                c.IsVisible &&
                c.ControlType != RepOptionControlType.Boolean &&
                (c.ControlType != RepOptionControlType.Date || c.ForceShowInFilter)) == true;

        /// <summary>True when at least one filter option is visible (either type).</summary>
        public bool HasVisibleFilters => HasNonBooleanOptions || HasBooleanOptions;

        public bool FixesPanelHeightForCurString { get; private set; }

        /// <summary>
        /// Call after inserting new Boolean checkboxes into an existing OptionControls
        /// collection so MVVM bindings pick up the change.
        /// </summary>
        public void NotifyFilterVisibilityChanged()
        {
            OnPropertyChanged(nameof(HasBooleanOptions));
            OnPropertyChanged(nameof(HasNonBooleanOptions));
            OnPropertyChanged(nameof(HasVisibleFilters));
        }

        public bool ScrRep
		{
            get { return m_ScrRep; }
            set { SetProperty(ref m_ScrRep, value); }
        }

		public string FormCaption => ScrRep ? "Report Options !" : "Printing Options !";

		public bool EWBErrorGridShown { get; set; }

		public bool SubFlowErrorGridActive { get; set; } = false;

		/* ---------------- Lifecycle callbacks ---------------- */

        public Func<string, DateTime, Task> PostProceedAction { get; set; }

		public Action PostCloseAction { get; set; }

		public Action OnProcessingComplete { get; set; }

        /* ---------------- CustomAction dispatcher ---------------- */

        public async Task<bool> ExecuteCustomAction()
        {
            // With no DTO, or with CustomAction off, there is nothing to validate and the report
            // proceeds.
            if (m_Repopt == null || !m_Repopt.CustomAction)
                return true;

            // Skip CustomAction for mode‑specific report IDs
            if (m_Repopt.RepID == 201 || m_Repopt.RepID == 203 ||
                m_Repopt.RepID == 216 || m_Repopt.RepID == 217 ||
                m_Repopt.RepID == 209 || m_Repopt.RepID == 210)
                return true;

            // Each case returns the chosen check's verdict. GSTErrorCheck and EInvoiceErrorCheck
            // share one checker, passing false and true respectively for its isEWayBill parameter.
            switch (m_Repopt.CustomActionType)
            {
                case (int)EnmCustomActionType.GSTErrorCheck:
                    return await customAction_GSTErrorCheck(false);

                case (int)EnmCustomActionType.EInvoiceErrorCheck:
                    return await customAction_GSTErrorCheck(true);

                case (int)EnmCustomActionType.GSTR2Reconcile:
                    return customAction_GSTR2Reconcile();

                case (int)EnmCustomActionType.ReconBooks3B:
                    return customAction_ReconBooks3B();

                case (int)EnmCustomActionType.GSTR1Reconcile:
                    return await customAction_GSTR1Reconcile();

                case (int)EnmCustomActionType.GSTR1_3B_Reconcile:
                    return await customAction_GSTR1_3B_Reconcile();

                case (int)EnmCustomActionType.GSTR6EReturn:
                    return customAction_GSTR6EReturn();

                case (int)EnmCustomActionType.GSTR3BReconcile:
                    return await customAction_GSTR3BReconcile();

                case (int)EnmCustomActionType.GSTSummary:
                    return customAction_GSTSummary();

                case (int)EnmCustomActionType.GSTR2A2BReconcilePartyWise:
                    return customAction_GSTR2A2BReconcilePartyWise();

                case (int)EnmCustomActionType.S01AEReturn:
                    return customAction_S01AEReturn();

                case (int)EnmCustomActionType.S05EReturn:
                    return customAction_S05EReturn();
                
                case (int)EnmCustomActionType.S05BEReturn:
                    return customAction_S05BEReturn();
                  
                case (int)EnmCustomActionType.GSTITCTagging:
                    return customAction_GSTITCTagging();

                case (int)EnmCustomActionType.PurchaseRegisterEReturn:
                    return customAction_PurchaseRegisterEReturn();

                case (int)EnmCustomActionType.ProfitLoss:
                    return customAction_ProfitLoss();

                case (int)EnmCustomActionType.BalanceSheet:
                    return customAction_BalanceSheet();

                default:
                    // An unrecognised action type clears CustomAction on the DTO, so later calls
                    // return at the first check without reaching this switch.
                    m_Repopt.CustomAction = false;
                    return true;
            }
        }

        /// <summary>
        /// Returns true when at least one column format is configured for the voucher type's print
        /// report and format name. Otherwise it offers the column configuration screen and returns
        /// false whether or not the user accepts, so the report stops either way.
        /// </summary>
        private bool customAction_ColumnarFormatCheck()
        {
            if (m_Repopt == null)
                return true;

            int prID = columnarVchTypeToPRID(m_Repopt.tmpVchType);
            // A missing or empty DocFormatName falls back to the STANDARD format.
            string formatName = !string.IsNullOrEmpty(m_Repopt.DocFormatName)
                ? m_Repopt.DocFormatName
                : "STANDARD";

            try
            {
                var repo = Controller.Registry.ServiceRegistry.Resolve<IPrintRepository>();
                // The repository is resolved on each call and read with the mapped print report ID
                // and the format name. Any non-empty result counts as configured.
                var formats = repo.readPrFormat(prID, 3, formatName, false);
                if (formats != null && formats.Count > 0)
                    return true;

                bool configNow = Presentation.Services.PopupService.Instance.AskYesNo(
                    $"No columns have been configured for this format.\nWould you like to configure columns now?",
                    "No Columns Defined!");
                if (configNow)
                {
                    // The flag passed to the configuration screen depends on m_RepID, not the
                    // DTO's RepID: 9 when it is 1010, and 5 otherwise.
                    int bsPLFlag = (m_RepID == 1010) ? 9 : 5;
                    Presentation.Services.NavigationService.Instance.NavigateTo(
                        new Presentation.Views.frmConfigPRRep(bsPLFlag));
                }
                return false;
            }
            catch
            {
                // Any exception from resolving the repository or reading formats lets the report
                // proceed instead of stopping it.
                return true;
            }
        }

        /// <summary>
        /// Maps a voucher type constant to the print report ID used to look up its column formats;
        /// for example, PURCHASE gives 227. Any type not listed falls back to 226, the same ID as
        /// SALE.
        /// </summary>
        private static int columnarVchTypeToPRID(int vchType)
        {
            switch (vchType)
            {
                case VoucherConstants.SALE: return 226;
                case VoucherConstants.PURCHASE: return 227;
                case VoucherConstants.SALE_RETURN: return 228;
                case VoucherConstants.PURCHASE_RETURN: return 229;
                case VoucherConstants.SALE_ORDER: return 230;
                case VoucherConstants.PURCHASE_ORDER: return 231;
                case VoucherConstants.STOCK_TRANSFER: return 234;
                case VoucherConstants.MATERIAL_ISSUE: return 232;
                case VoucherConstants.MATERIAL_RECEIPT: return 233;
                case VoucherConstants.PAYMENT: return 235;
                case VoucherConstants.RECEIPT: return 236;
                case VoucherConstants.JOURNAL: return 253;
                case VoucherConstants.CONTRA: return 254;
                case VoucherConstants.DR_NOTE: return 255;
                case VoucherConstants.CR_NOTE: return 256;
                case VoucherConstants.PURCHASE_INDENT: return 403;
                case VoucherConstants.SALE_QUOTATION: return 401;
                case VoucherConstants.PURCHASE_QUOTATION: return 402;
                default: return 226;
            }
        }

        /// <summary>
        /// Runs the E-Way Bill check when isEWayBill is true and the E-Invoice check otherwise,
        /// then turns the result tuple into a verdict. Item1 says whether to continue, Item2
        /// carries a message and Item3 carries error codes.
        /// </summary>
        private async Task<bool> customAction_GSTErrorCheck(bool isEWayBill)
        {
            // The shared active workflow, when one exists, is moved to ErrorDisplayed before the
            // check runs, whatever the outcome.
            var wf = GlobalVars.ActiveEWBWorkflow;
            if (wf != null) wf.State = EWBWorkflowState.ErrorDisplayed;

            // Positional argument list for the checker: the first selected voucher (0 when none is
            // selected), an empty string, the voucher number (empty when null) and the series
            // (Main when null).
            var vutility = new List<object>
            {
                m_Repopt.SelectedVchCol?.Count > 0 ? m_Repopt.SelectedVchCol[0] : 0,
                "",
                m_Repopt.VchNo ?? "",
                m_Repopt.VchSeries ?? "Main",
            };

            var result = isEWayBill
                ? await ScrReps.CheckEWayBillErrorsExists(m_Repopt, vutility)
                : await ScrReps.CheckEInvoiceErrorsExists(m_Repopt, vutility);

            bool keepGoing = result.Item1;

            // Case 1: failed with a message but no error codes → show the message
            if (!keepGoing && string.IsNullOrWhiteSpace(result.Item3)
                && !string.IsNullOrWhiteSpace(result.Item2))
            {
                string label = isEWayBill ? "E-Way Bill" : "E-Invoice";
                Presentation.Services.PopupService.Instance.ShowError(label + " Error", result.Item2);
                return false;
            }

            // Case 2: no errors → proceed
            if (keepGoing)
            {
                // On the E-Way Bill path with Bool6 set, a clean result is only reported and the
                // report stops. When m_RepID is 3753 this stop is skipped and the steps below run.
                if (isEWayBill && m_RepID != 3753 && m_Repopt.Bool6)
                {
                    Presentation.Services.PopupService.Instance.ShowInfo(
                        "Validation", "No Errors Found.");
                    return false;
                }

                // From here the run continues: UnloadAfterPrinting is set on the DTO before true
                // is returned.
                m_Repopt.UnloadAfterPrinting = true;
                string supplierGSTIN = CompSettings.GSTNo ?? "";

                // The sandbox notice is limited to a fixed set of company GSTINs, and the set
                // differs between the two paths. A null company GSTIN compares as empty and
                // matches none of them.
                if (isEWayBill
                    ? supplierGSTIN == "29AAACW3775F000" || supplierGSTIN == "09AAFCP0535R003"
                    : supplierGSTIN == "29AAACW3775F000" || supplierGSTIN == "23AAFCP0535R004" || supplierGSTIN == "06AAFCP0535R009" || supplierGSTIN == "09AAFCP0535R003")
                {
                    // Within that set the notice appears unless Int3 is 3, 4 or 100 and Bool7 is
                    // set with Bool6 clear. For example, Int3 = 3, Bool7 = true and Bool6 = false
                    // skip it, while Int3 = 2 always shows it.
                    if ((m_Repopt.Int3 != 3 && m_Repopt.Int3 != 4 && m_Repopt.Int3 != 100) ||
                        (!m_Repopt.Bool7 || m_Repopt.Bool6))
                    {
                        string label = isEWayBill ? "E-Way Bill" : "E-Invoice";
                        Presentation.Services.PopupService.Instance.ShowInfo(
                            label + " !!",
                            "As SandBox Credentials are used, " + label + " will be generated for Testing purpose.");
                    }
                }
            }
            else
            {
                // Case 3: error with error codes → show error grid dialog
                showGSTErrorList(result.Item3, result.Item2, isEWayBill);
            }

            // True only on the no-error path. Message-only failures return earlier, and the
            // error-code case reaches here with false after showGSTErrorList has run.
            return keepGoing;
        }

        /* ====================================================================
         * CustomAction: GSTR2 Reconcile (first step)
         * ==================================================================== */

        private bool customAction_GSTR2Reconcile()
        {
            // These report IDs, and a RepSubID of 4028, bypass JSON source selection entirely and
            // proceed.
            if (m_Repopt.RepID == 4022 || m_Repopt.RepID == 4028 || m_Repopt.RepSubID == 4028 ||
                m_Repopt.RepID == 4057 || m_Repopt.RepID == 4030 || m_Repopt.RepID == 4029)
            {
                return true;
            }

            // Dealer type 1 selects the quarterly flow with GSTR-4A captions under report 144;
            // every other type uses the monthly GSTR-2A flow under report 135.
            bool isQuarterlyFlow = CompSettings.TypeOfDealer == 1;
            int repID = isQuarterlyFlow ? 144 : 135;

            // Set before any early return, so the DTO keeps this flag even when the check later
            // stops.
            m_Repopt.GenListIncludesCol = true;

            var svc = ServiceRegistry.Resolve<IGSTRepository>();
            // Without a GST repository nothing can be loaded, so the report stops.
            if (svc == null)
                return false;

            int sMonth, eMonth;

            if (isQuarterlyFlow)
            {
                DateTime sdt, edt, tmp;

                // Quarterly ranges are widened to whole months. The start of StartQuarter and the
                // end of EndQuarter are taken (tmp discards the other bound each time), converted
                // to financial-year months, and written over StartMonth and EndMonth, so the loads
                // below work in months for both flows.
                CommonFnc.GetQuarterStartDateEndDate(
                    m_Repopt.StartQuarter, CompSettings.CurFY, out sdt, out tmp);
                CommonFnc.GetQuarterStartDateEndDate(
                    m_Repopt.EndQuarter, CompSettings.CurFY, out tmp, out edt);

                m_Repopt.StartMonth = CommonFnc.Actual2FinMonth(sdt.Month, CompSettings.CurFY);
                m_Repopt.EndMonth = CommonFnc.Actual2FinMonth(edt.Month, CompSettings.CurFY);
            }

            var otherServices = new OtherServices();
            // Month names are derived by mapping the financial months back to calendar months
            // using the company's beginning date, and are stored on the DTO.
            m_Repopt.StartMonthName = otherServices.GetFullMonthStr(
                CommonFnc.Fin2ActualMonth(m_Repopt.StartMonth, CompSettings.BegDate));
            m_Repopt.EndMonthName = otherServices.GetFullMonthStr(
                CommonFnc.Fin2ActualMonth(m_Repopt.EndMonth, CompSettings.BegDate));

            sMonth = m_Repopt.StartMonth;
            eMonth = m_Repopt.EndMonth;

            // The third argument picks the source. The rest of the method treats 0 as
            // auto-downloaded (Chs1 A, type Automatic) and 1 as manually downloaded (Chs1 M, type
            // Manual).
            List<Controller.DTOs.GeneralDTO> autoFiles = svc.loadGSTR2AFileNew(sMonth, eMonth, 0, repID, isQuarterlyFlow);
            List<Controller.DTOs.GeneralDTO> manualFiles = svc.loadGSTR2AFileNew(sMonth, eMonth, 1, repID, isQuarterlyFlow);

            // When both sources have files the user picks one. Answer 1 stores the auto list,
            // answer 2 the manual list, and any other answer stops the report.
            if (autoFiles.Count > 0 && manualFiles.Count > 0)
            {
                var lst = new List<string> { "Auto Downloaded", "Manually-Downloaded" };
                string caption = isQuarterlyFlow ? "GSTR-4A" : "GSTR-2A";
                int resAns = Presentation.Services.PopupService.Instance.showOptionsGST(0,
                    "Do you want to use 'Auto-Downloaded' or 'Manually-Downloaded' JSON File ?", lst, caption + " JSON File !");
                if (resAns == 1)
                {
                    m_Repopt.Chs1 = "A";
                    // GeneralListCol receives the file DTOs as objects, and this is the list the
                    // existence check at the end validates.
                    m_Repopt.GeneralListCol = autoFiles.Cast<object>().ToList();
                }
                else if (resAns == 2)
                {
                    m_Repopt.Chs1 = "M";
                    m_Repopt.GeneralListCol = manualFiles.Cast<object>().ToList();
                }
                else
                    return false;
            }
            else if (autoFiles.Count > 0)
            {
                m_Repopt.Chs1 = "A";
                m_Repopt.GeneralListCol = autoFiles.Cast<object>().ToList();
            }
            else if (manualFiles.Count > 0)
            {
                m_Repopt.Chs1 = "M";
                m_Repopt.GeneralListCol = manualFiles.Cast<object>().ToList();
            }
            else
            {
                // Neither source has new-format files for the range. Every branch below either
                // sets Chs1 again or returns false.
                m_Repopt.Chs1 = "";
                string caption = isQuarterlyFlow ? "GSTR-4A" : "GSTR-2A";
                // The quarterly flow has no fallback to older files. It can only offer the
                // download screen, and it stops whether or not the user accepts.
                if (isQuarterlyFlow)
                {
                    if (Presentation.Services.PopupService.Instance.AskYesNo(
                            $"{caption} JSON files not found for the specified period. Do you want to download/save now?", "JSON Files Not Found!!"))
                    {
                        navigateToSaveGSTR2AFormSync(repID, "Automatic");
                    }
                    return false;
                }

                // Month-wise flow for 3B
                List<Controller.DTOs.GeneralDTO> autoList = svc.loadGSTR2AFile(0, repID, false)
                    .Where(x => x.I1 >= m_Repopt.StartMonth && x.I1 <= m_Repopt.EndMonth).ToList();
                List<Controller.DTOs.GeneralDTO> manualList = svc.loadGSTR2AFile(1, repID, false)
                    .Where(x => x.I1 >= m_Repopt.StartMonth && x.I1 <= m_Repopt.EndMonth).ToList();

                // Older saved files, filtered to the month range by their I1 month, can be
                // converted. Saving them through saveGSTR2AFilesViaFi1 and reloading with
                // loadGSTR2AFileNew puts the chosen source's new-format list into GeneralListCol.
                // Here answer 3 (None) or any other answer stops.
                if (autoList.Count > 0 && manualList.Count > 0)
                {
                    var lst = new List<string> { "Auto Downloaded", "Manually-Downloaded", "None" };
                    int resAns = Presentation.Services.PopupService.Instance.showOptionsGST(0,
                        "Do you want to save 'Auto-Downloaded' or 'Manually-Downloaded' JSON File ?", lst, caption + " JSON File !");
                    if (resAns == 1)
                    {
                        saveGSTR2AFilesViaFi1(autoList, repID, true);
                        m_Repopt.Chs1 = "A";
                        List<Controller.DTOs.GeneralDTO> loadedList = svc.loadGSTR2AFileNew(sMonth, eMonth, 0, repID, isQuarterlyFlow);
                        m_Repopt.GeneralListCol = loadedList.Cast<object>().ToList();
                    }
                    else if (resAns == 2)
                    {
                        saveGSTR2AFilesViaFi1(manualList, repID, false);
                        m_Repopt.Chs1 = "M";
                        List<Controller.DTOs.GeneralDTO> loadedList = svc.loadGSTR2AFileNew(sMonth, eMonth, 1, repID, isQuarterlyFlow);
                        m_Repopt.GeneralListCol = loadedList.Cast<object>().ToList();
                    }
                    else
                        return false;
                }
                else if (autoList.Count > 0)
                {
                    // With only one older source, the user only confirms the conversion; declining
                    // stops the report.
                    bool doSave = Presentation.Services.PopupService.Instance.AskYesNo(
                        $"{caption} JSON files not saved as per new format. Do you want to save now?",
                        "JSON Files Not Found!!");
                    if (doSave)
                    {
                        saveGSTR2AFilesViaFi1(autoList, repID, true);
                        m_Repopt.Chs1 = "A";
                        List<Controller.DTOs.GeneralDTO> loadedList = svc.loadGSTR2AFileNew(sMonth, eMonth, 0, repID, isQuarterlyFlow);
                        m_Repopt.GeneralListCol = loadedList.Cast<object>().ToList();
                    }
                    else
                        return false;
                }
                else if (manualList.Count > 0)
                {
                    bool doSave = Presentation.Services.PopupService.Instance.AskYesNo(
                        $"{caption} JSON files not saved as per new format. Do you want to save now?",
                        "JSON Files Not Found!!");
                    if (doSave)
                    {
                        saveGSTR2AFilesViaFi1(manualList, repID, false);
                        m_Repopt.Chs1 = "M";
                        List<Controller.DTOs.GeneralDTO> loadedList = svc.loadGSTR2AFileNew(sMonth, eMonth, 1, repID, isQuarterlyFlow);
                        m_Repopt.GeneralListCol = loadedList.Cast<object>().ToList();
                    }
                    else
                        return false;
                }
                else
                {
                    // No files of either kind: offer the download screen and stop regardless of
                    // the answer.
                    bool doSave = Presentation.Services.PopupService.Instance.AskYesNo(
                        $"{caption} JSON files not found for the specified period. Do you want to download/save now?",
                        "JSON Files Not Found!!");
                    if (doSave)
                    {
                        navigateToSaveGSTR2AFormSync(repID, "Automatic");
                    }
                    return false;
                }
            }

            // After JSON source is determined, check file existence
            string gstrCaption = isQuarterlyFlow ? "GSTR-4A" : "GSTR-2A";
            // Every path reaching here has set Chs1 to A or M, so jsonType is Manual only for M.
            string jsonType = (m_Repopt.Chs1 == "M") ? "Manual" : "Automatic";
            if (isQuarterlyFlow)
            {
                // Quarterly runs are checked against the quarter bounds and monthly runs against
                // the month range. Both must pass for the report to continue.
                if (!checkQuarterWiseFileExists(m_Repopt.GeneralListCol, m_Repopt.StartQuarter, m_Repopt.EndQuarter, gstrCaption, repID, jsonType))
                    return false;
            }
            else
            {
                if (!checkMonthWiseFileExists(m_Repopt.GeneralListCol, m_Repopt.StartMonth, m_Repopt.EndMonth, gstrCaption, repID, jsonType))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Same source-selection and conversion flow as the GSTR2 reconcile, but always monthly
        /// under report 135. It stores the non-empty S1 strings of the chosen files in OtherInfoCol
        /// instead of the file DTOs.
        /// </summary>
        private bool customAction_GSTITCTagging()
        {
            int sMonth, eMonth;
            if (m_Repopt.RepID == 4025 || m_Repopt.RepID == 4026) return true;
            // Reads the period option by a 1-based position into GeneralList2Col. A position of 0,
            // or one past the end, gives an empty option and the DTO's month range is used. For
            // example, position 2 of [Monthly, As Per Books] selects months 1 to 12.
            string periodOption = (m_Repopt.tmpGeneralList2Pos >= 1 && m_Repopt.tmpGeneralList2Pos <= m_Repopt.GeneralList2Col.Count) ? m_Repopt.GeneralList2Col[m_Repopt.tmpGeneralList2Pos - 1] : "";
            if (periodOption == "As Per Books")
            {
                sMonth = 1; eMonth = 12;
            }
            else
            {
                sMonth = m_Repopt.StartMonth; eMonth = m_Repopt.EndMonth;
            }

            var svc = ServiceRegistry.Resolve<IGSTRepository>();
            if (svc == null)
                return false;

            // Both new-format lists are loaded before the Bool1 test. When Bool1 is off, the
            // method returns true without prompting, but a missing repository still stops the
            // report.
            List<Controller.DTOs.GeneralDTO> Sall = svc.loadGSTR2AFileNew(sMonth, eMonth, 0, 135, false);
            List<Controller.DTOs.GeneralDTO> Mall = svc.loadGSTR2AFileNew(sMonth, eMonth, 1, 135, false);

            if (!m_Repopt.Bool1)
                return true;

            if (Sall.Count > 0 && Mall.Count > 0)
            {
                var lst = new List<string> { "Auto Downloaded", "Manually-Downloaded" };
                int resAns = Presentation.Services.PopupService.Instance.showOptionsGST(0,
                        "Do you want to use 'Auto-Downloaded' or 'Manually-Downloaded' JSON File ?", lst, "GSTR-2A JSON File !");
                if (resAns == 1)
                {
                    m_Repopt.Chs1 = "A";
                    // Null S1 values become empty and are then dropped, so OtherInfoCol holds only
                    // non-empty entries.
                    m_Repopt.OtherInfoCol = Sall.Select(x => x.S1 ?? "").Where(s => !string.IsNullOrEmpty(s)).ToList();
                }
                else if (resAns == 2)
                {
                    m_Repopt.Chs1 = "M";
                    m_Repopt.OtherInfoCol = Mall.Select(x => x.S1 ?? "").Where(s => !string.IsNullOrEmpty(s)).ToList();
                }
                else
                    return false;
            }
            else if (Sall.Count > 0)
            {
                m_Repopt.Chs1 = "A";
                m_Repopt.OtherInfoCol = Sall.Select(x => x.S1 ?? "").Where(s => !string.IsNullOrEmpty(s)).ToList();
            }
            else if (Mall.Count > 0)
            {
                m_Repopt.Chs1 = "M";
                m_Repopt.OtherInfoCol = Mall.Select(x => x.S1 ?? "").Where(s => !string.IsNullOrEmpty(s)).ToList();
            }
            else
            {
                // Chs1 is cleared; each branch below either sets it again or returns false.
                m_Repopt.Chs1 = "";
                // Old logic: check range-based loadGSTR2AFile
                List<Controller.DTOs.GeneralDTO> autoList = svc.loadGSTR2AFile(0, 135, false)
                    .Where(x => x.I1 >= sMonth && x.I1 <= eMonth).ToList();
                List<Controller.DTOs.GeneralDTO> manualList = svc.loadGSTR2AFile(1, 135, false)
                    .Where(x => x.I1 >= sMonth && x.I1 <= eMonth).ToList();
                // The same conversion rules as in the reconcile check apply, using sMonth and
                // eMonth chosen above rather than the DTO's months.
                if (autoList.Count > 0 && manualList.Count > 0)
                {
                    var lst = new List<string> { "Auto Downloaded", "Manually-Downloaded", "None" };
                    int resAns = Presentation.Services.PopupService.Instance.showOptionsGST(0,
                                    "Do you want to save 'Auto-Downloaded' or 'Manually-Downloaded' JSON File ?", lst, "GSTR-2A JSON File !");
                    if (resAns == 1)
                    {
                        saveGSTR2AFilesViaFi1(autoList, 135, true);
                        m_Repopt.Chs1 = "A";
                        List<Controller.DTOs.GeneralDTO> loadedList = svc.loadGSTR2AFileNew(sMonth, eMonth, 0, 135, false);
                        m_Repopt.OtherInfoCol = loadedList.Select(x => x.S1 ?? "").Where(s => !string.IsNullOrEmpty(s)).ToList();
                    }
                    else if (resAns == 2)
                    {
                        saveGSTR2AFilesViaFi1(manualList, 135, false);
                        m_Repopt.Chs1 = "M";
                        List<Controller.DTOs.GeneralDTO> loadedList = svc.loadGSTR2AFileNew(sMonth, eMonth, 1, 135, false);
                        m_Repopt.OtherInfoCol = loadedList.Select(x => x.S1 ?? "").Where(s => !string.IsNullOrEmpty(s)).ToList();
                    }
                    else
                        return false;
                }
                else if (autoList.Count > 0)
                {
                    bool doSave = Presentation.Services.PopupService.Instance.AskYesNo(
                        "GSTR-2A JSON files not saved as per new format. Do you want to save now?", "JSON Files Not Found!!");
                    if (doSave)
                    {
                        saveGSTR2AFilesViaFi1(autoList, 135, true);
                        m_Repopt.Chs1 = "A";
                        List<Controller.DTOs.GeneralDTO> loadedList = svc.loadGSTR2AFileNew(sMonth, eMonth, 0, 135, false);
                        m_Repopt.OtherInfoCol = loadedList.Select(x => x.S1 ?? "").Where(s => !string.IsNullOrEmpty(s)).ToList();
                    }
                    else
                        return false;
                }
                else if (manualList.Count > 0)
                {
                    bool doSave = Presentation.Services.PopupService.Instance.AskYesNo(
                                    "GSTR-2A JSON files not saved as per new format. Do you want to save now?", "JSON Files Not Found!!");
                    if (doSave)
                    {
                        saveGSTR2AFilesViaFi1(manualList, 135, false);
                        m_Repopt.Chs1 = "M";
                        List<Controller.DTOs.GeneralDTO> loadedList = svc.loadGSTR2AFileNew(sMonth, eMonth, 1, 135, false);
                        m_Repopt.OtherInfoCol = loadedList.Select(x => x.S1 ?? "").Where(s => !string.IsNullOrEmpty(s)).ToList();
                    }
                    else
                        return false;
                }
                else
                {
                    bool doSave = Presentation.Services.PopupService.Instance.AskYesNo(
                                    "GSTR-2A JSON files not found for the specified period. Do you want to download/save now?", "JSON Files Not Found!!");
                    if (doSave)
                    {
                        navigateToSaveGSTR2AFormSync(135, "Automatic");
                    }
                    return false;
                }
            }
            // After JSON source is determined, check file existence
            List<Controller.DTOs.GeneralDTO> gstListForCheck = svc.loadGSTR2AFileNew(sMonth, eMonth,
                                                                                           m_Repopt.Chs1 == "M" ? 1 : 0, 135, false);
            // The existence check reloads the new-format list for the chosen source rather than
            // reading OtherInfoCol, which holds only S1 strings.
            var gstTypeForCheck = m_Repopt.Chs1 == "M" ? "Manual" : "Automatic";
            if (!checkMonthWiseFileExists(gstListForCheck, sMonth, eMonth, "GSTR-2A", 135, gstTypeForCheck))
                return false;

            return true;
        }

        /// <summary>
        /// Loops on a three-way prompt until an answer ends it. Answer 0 stops the report; answers
        /// 1 and 2 launch an error-listing sub-report and then ask again; any other answer proceeds
        /// with the chosen template.
        /// </summary>
        private bool customAction_GSTR6EReturn()
        {
            string sTemplate;
            // Int1 picks the template label: 1 gives Govt. Template, 2 gives Plain Excel, and
            // anything else gives JSON. Only the prompt text uses the label.
            if (m_Repopt.Int1 == 1)
                sTemplate = "Govt. Template";
            else if (m_Repopt.Int1 == 2)
                sTemplate = "Plain Excel";
            else if (m_Repopt.Int1 == 3)
                sTemplate = "JSON";
            else
                sTemplate = "JSON";

            while (true)
            {
                // Clears any application-wide cursor override before each prompt, so the dialog
                // shows the normal pointer.
                System.Windows.Input.Mouse.OverrideCursor = null;
                var lstInner = new List<string>
                {
                    "Check Errors in ITC Recieved for Distribution",
                    "Check Errors in Debit Note/Credit Note Recieved",
                    "Proceed with " + sTemplate,
                };
                int tmpAns2 = Presentation.Services.PopupService.Instance.showOptionsGST(3769,
                    "Do you want to proceed with " + sTemplate + " creation or check possible errors ?", lstInner, sTemplate + " Creation !");
                if (tmpAns2 == 0) return false;
                else if (tmpAns2 == 1 || tmpAns2 == 2) // "Check Errors in ..."
                {
                    // The settings below go on the object Clone returns, not on m_Repopt directly.
                    // With CustomAction cleared, ExecuteCustomAction returns true at its first
                    // check for it, and Int1 and CustomAction1Value carry the chosen error type (1
                    // or 2).
                    var repopt3 = m_Repopt.Clone();
                    repopt3.CustomAction = false;
                    repopt3.RepID = 3769;
                    repopt3.CsrName = "CSR_GST_R6";
                    repopt3.ProjectName = "BMBS1";
                    repopt3.UseEReturn = false;
                    repopt3.UnloadScreenAfterPrinting = false;
                    repopt3.Bool1 = true;
                    repopt3.lvwAllowSorting = true;
                    repopt3.ShowOnLV = true;
                    repopt3.UsedForScrRepOnly = true;
                    repopt3.Int1 = tmpAns2;
                    repopt3.CustomAction1Value = tmpAns2;
                    // Once the launch call returns, continue shows the prompt again, so errors can
                    // be checked repeatedly before proceeding.
                    Presentation.Services.EReturnLauncher.LaunchReportBlocking(3769, repopt3);
                    continue;
                }
                else // chosen format
                {
                    // Answer 3, or any other answer besides 0, 1 and 2, proceeds with the chosen
                    // template.
                    return true;
                }
            }
        }
    }
}
