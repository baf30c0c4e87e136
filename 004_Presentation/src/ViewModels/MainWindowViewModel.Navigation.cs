/*
 * Turns menu actions into screens: most methods either navigate the shell to a page through
 * navigationService or launch a report through ReportLauncher, by menu code, by RepID, or from a
 * ReportDefinition built on the spot. Several report openers first collect a period, account or
 * view choice in a PopupService popup, wait by pumping the dispatcher until its close handler sets
 * a flag, then pass the choice on through an options callback. The IMS grid's actions call back
 * into methods here, and the upload and its error report share _imsErrorReportNavigated to decide
 * whether the grid reloads.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Interfaces;
using Controller.Registry;
using Controller.Reports;
using Controller.Services;
using Controller.Reports.ReportRegistry;
using Microsoft.Win32;
using MessageBox = System.Windows.MessageBox;
using Presentation.Authorization;
using Presentation.Helpers;
using Domain.Users.Policies;
using Presentation.Models;
using Presentation.Services;
using Presentation.ViewModels.Reports;
using Presentation.Views;
using Presentation.Views.Reports;
using Enums = Domain.Enums;

namespace Presentation.ViewModels
{
    /// <summary>
    /// MainWindowViewModel — Navigation and Open page methods
    /// </summary>
    public partial class MainWindowViewModel
    {
        /// <summary>
        /// Runs a fixed chain of gates before building the page. Each failing gate shows its own
        /// message or page and returns, so later checks never run once one fails. Activation is
        /// handled before disk space, authorization and the database checks.
        /// </summary>
        private void openCreateCompany()
        {
            // Does nothing when the create-company page is already showing and its view model
            // reports a creation in progress, so a repeated menu click cannot replace the page in
            // the middle of a creation.
            if (navigationService.CurrentContent is CreateCompany createCompanyPage &&
                createCompanyPage.DataContext is CreateCompanyViewModel createCompanyVM &&
                createCompanyVM.IsCreatingCompany)
                return;

            if (MainWindow.RequiresActivation())
            {
                // The flag is set before ShowActivationPage is called, so it already holds true
                // while the activation page starts.
                MainWindow.ActivationOpenedInApp = true;
                MainWindow.ShowActivationPage(new frmActivate());
                return;
            }

            // Stops here when checkDriveSpaceOrShutdown returns false; whatever that method shows
            // or does has already happened before this return.
            if (!checkDriveSpaceOrShutdown())
                return;

            if (!Presentation.Services.CompanyCreationGate.TryAuthorize())
                return;

            if (GlobalVars.securityFileBlocked)
            {
                // The wording depends on the provider: OleDbFile gets the data path title and
                // text, and any other provider gets the server wording.
                bool isFile = GlobalVars.provider == (int)Enums.DBProviderSupported.OleDbFile;
                // The popup's result is discarded because its only button is OK and the method
                // returns right after.
                _ = PopupService.Instance.ShowMessageWithResultSync(MessageBoxType.Attention,
                    isFile ? "Database Path Information !" : "Database Server Information !",
                    isFile ? "Data Path Information is not Available." : "Server Information is not Available.",
                    "OK", "", false);
                return;
            }

            // Pre-check: data source configuration before opening the page
            if (GlobalVars.productModel == "EM")
            {
                // For the EM product model the data folder must be set, must exist and must grant
                // full access. The three checks run in that order, so the message names the first
                // problem found.
                string dataPath = CommonFnc.getAccessDataPath();
                if (CommonFnc.blankStr(dataPath))
                {
                    PopupService.Instance.ShowError("Error", "Data path is not set");
                    return;
                }
                if (!System.IO.Directory.Exists(dataPath))
                {
                    PopupService.Instance.ShowError("Error !", "Invalid Data Directory!");
                    return;
                }
                if (!CommonFnc.hasFullAccessOnDataPath(dataPath))
                {
                    PopupService.Instance.ShowError("Access Denied !", "You do not have 'Full Access' on specified data directory.");
                    return;
                }
            }
            else if (GlobalVars.productModel == "EC")
            {
                // For the EC product model only the server name and the SQL user name are tested
                // for blanks; no other credential field is checked here.
                SqlDTO sqlCredminus = FileReader.getSqlCredentials();
                if (CommonFnc.blankStr(sqlCredminus.serverName) || CommonFnc.blankStr(sqlCredminus.sqlUserName))
                {
                    PopupService.Instance.ShowError("Error", "SQL server configuration not set");
                    return;
                }
            }

            // A new page is built on each call. The handlers below attach only when its
            // DataContext is a CreateCompanyViewModel; otherwise the page still opens, but with no
            // completion or cancel handling.
            var createCompanyPage2 = new CreateCompany();
            if (createCompanyPage2.DataContext is CreateCompanyViewModel createCompanyVM2)
            {
                createCompanyVM2.OnCompanySelectedCallback = () =>
                {
                    // isPostLogin is set first, so it already holds true when SetupSideBar and
                    // SetupTopBar run below.
                    isPostLogin = true;
                    
                    // Subscribe to settings save event to refresh menu after select company
                    CompanyService.CompSettingsSaved -= RefreshAfterUserSwitch;
                    // Removing the handler before adding it keeps exactly one subscription even
                    // when several companies are created in one session; with a plain +=
                    // RefreshAfterUserSwitch would run once for each creation.
                    CompanyService.CompSettingsSaved += RefreshAfterUserSwitch;

                    // Setup menu and top bar so background is properly styled
                    SetupSideBar();
                    SetupTopBar();

                    // Clear navigation history and content stack 
                    navigationService.ClearHistory();
                    // History and content are cleared before the company selection screen opens, so
                    // Back cannot return to the finished create page and the list stays shown.
                    navigationService.ClearContent();

                    // Navigate to the company selection screen; choosing the new company there runs
                    // the login pipeline (OnCompanySelected) as from any company list.
                    openSelectCompany();
                };
                // Cancel also clears the content stack before showing company selection, but
                // unlike completion it keeps the navigation history and does not rebuild the
                // sidebar or top bar.
                createCompanyVM2.RequestClose += () =>
                {
                    // Cancel create company - clear content and go back to company selection
                    navigationService.ClearContent();
                    openSelectCompany();
                };
            }
            // Navigation happens whether or not the two handlers above were attached.
            navigationService.NavigateTo(createCompanyPage2);
        }

        private void openDataManagement()
        {
            navigationService.NavigateTo(new DataMangement());
        }

        /// <summary>
        /// Public entry for the unlicensed shell; it reuses the same private navigation that the
        /// menu uses.
        /// </summary>
        public void OpenDataManagementFromUnlicensedShell()
        {
            openDataManagement();
        }

        /// <summary>
        /// The master type, mode and optional name go straight to the DiscountMaster page; an
        /// omitted name arrives there as an empty string.
        /// </summary>
        private void openDiscountMaster(short masterType, int mode, string name = "")
        {
            navigationService.NavigateTo(new DiscountMaster(masterType, mode, name));
        }

        private void openFrmCompConfigAccounts()
        {
            navigationService.NavigateTo(new CompConfigAccounts());
        }

        private void openFrmCompConfigInv()
        {
            navigationService.NavigateTo(new Config_CompInv());
        }

        /// <summary>
        /// isAutoAdjust is false unless the caller passes true, and both values go unchanged to the
        /// ClearBillRef page.
        /// </summary>
        private void openClearBillRef(int reftype, bool isAutoAdjust = false)
        {
            navigationService.NavigateTo(new ClearBillRef(reftype, isAutoAdjust));
        }




        private void openfrmCompConfigAccounts()
        {
            navigationService.NavigateTo(new CompConfigAccounts());
        }

        /// <summary>
        /// All three filters default to zero when the caller omits them.
        /// </summary>
        private void openPendingRef(int vchtype = 0, int reftype = 0, int trantype = 0)
        {
            navigationService.NavigateTo(new PendingRef(vchtype, reftype, trantype));
        }

        private void openfrmsearchhsn()
        {
            navigationService.NavigateTo(new frmSearchHSN(false));
        }

        private void openFrmComCodeDesc()
        {
            navigationService.NavigateTo(new frmComCodeDesc());
        }

        public void OpenEmailConfiguration()
        {
            navigationService.NavigateTo(new Config_Email());
        }




        private void OpenReports()
        {
            MessageBox.Show("Reports");
        }

        private void OpenLocationMaster()
        {
            MessageBox.Show("Location Master");
        }

        private void OpenPurchaseVoucher()
        {
            navigationService.NavigateTo(new CreateInvoice(2, 1, 0, false, false, 0, false, null));
        }

        public void openEmailConfiguration()
        {
            navigationService.NavigateTo(new Config_Email());
        }

        private void openReports()
        {
            MessageBox.Show("Reports");
        }

        /// <summary>
        /// Goes through OpenReport, so this report is found by menu code rather than by RepID.
        /// </summary>
        private void openInvalidGSTINParties()
        {
            OpenReport("M07-08-06");
        }

        private void openInvalidTaxRateReport()
        {
            ReportLauncher.LaunchByRepID(1480);
        }

        private void openReconcileGSTAndAccReport()
        {
            ReportLauncher.LaunchByRepID(3759);
        }

        /// <summary>
        /// Opens the GST-Purchase or GST-Sales Vs Acc Reconciliation report.
        /// Shows period selection (Month/Quarter) based on ReturnFillingMode.
        /// </summary>
        private void openReconcileReport(string menuCode)
        {
            // Read ReturnFillingMode: 0 = Undefined, 1 = Monthly, 2 = Quarterly
            int returnFillingMode = CompSettings.ReturnFillingMode;
            // A composition dealer is always treated as quarterly, whatever ReturnFillingMode
            // holds. This also switches off the forced months picker below, because
            // reports2A2BForce only counts when the dealer is not a composition dealer.
            bool isComposition = CompSettings.TypeOfDealer == (int)TaxDealerType.Composition;
            if (isComposition)
                returnFillingMode = (int)TaxFilingFreq.Quarterly;
            // isUndefined is taken after the composition override, so a composition dealer is
            // never undefined, even when the saved mode is 0.
            bool isUndefined = (returnFillingMode == (int)TaxFilingFreq.Undefined);

            // If Undefined, treat as Monthly by default
            int dateMode = isUndefined ? (int)TaxFilingFreq.Monthly : returnFillingMode;

            // These reports show the months picker unless the dealer is a composition dealer
            bool reports2A2BForce = (menuCode == "M07-11-03" ||
                                    menuCode == "M07-11-04" ||
                                    menuCode == "M07-11-05" ||
                                    menuCode == "M07-06-09");

            // These reports always show the months picker
            bool alwaysShowMonths = reports2A2BForce && !isComposition ||
                                    menuCode == "M07-11-06" ||
                                    menuCode == "M07-11-07" ||
                                    menuCode == "M07-11-08" ||
                                    menuCode == "M07-06-10" ||
                                    menuCode == "M07-06-12" ||
                                    menuCode == "M07-06-13" ||
                                    menuCode == "M07-06-19" ||
                                    menuCode == "M07-12-01" ||
                                    menuCode == "M07-12-02";

            // This report always uses the month picker
            bool forceMonthPeriod = (menuCode == "M07-11-01");

            // Because && binds tighter than ||, alwaysShowMonths is (reports2A2BForce and not
            // composition) or one of the listed codes. Example: M07-11-03 for a composition dealer
            // gives false and stays quarterly, while M07-11-06 gives true for any dealer. When it
            // is true the undefined state is dropped and monthly is forced, so the saved quarterly
            // choice checked below can no longer apply.
            if (alwaysShowMonths)
            {
                isUndefined = false;
                dateMode = (int)TaxFilingFreq.Monthly;
            }

            // Load previous period selection
            int defStartMonth = 0, defEndMonth = 0, defStartQtr = 0, defEndQtr = 0;
            int customAction1Val = 0;
            // Loads the report's saved options into a scratch RepOptionsDTO only to read the
            // previous period. Any failure is swallowed, so the defaults stay at zero and dateMode
            // keeps the value computed above.
            try
            {
                // Initialize runs before the lookup; a menu code without a definition leaves every
                // default at zero.
                ReportRegistry.Initialize();
                var reconDef = ReportRegistry.GetByMenuCode(menuCode);
                if (reconDef != null)
                {
                    // The scratch options get the same setup as a real launch: field init, RepID,
                    // the definition's own InitializeOptions, then the saved values. A copy of the
                    // definition's default option list is passed rather than the list itself.
                    var tmpOpt = new RepOptionsDTO();
                    CommonFnc.initRepOptFields(tmpOpt, false);
                    tmpOpt.RepID = reconDef.RepID;
                    tmpOpt.tmpOrgRepID = reconDef.RepID;
                    reconDef.InitializeOptions?.Invoke(tmpOpt);
                    string tmpEn;
                    var tmpDefaults = new List<int>(reconDef.DefaultOptions);
                    OtherServices.getRepOptValues(tmpOpt, reconDef.RepID, 1,
                        tmpDefaults,
                        out tmpEn);
                    defStartMonth = tmpOpt.StartMonth;
                    defEndMonth = tmpOpt.EndMonth;
                    defStartQtr = tmpOpt.StartQuarter;
                    defEndQtr = tmpOpt.EndQuarter;
                    customAction1Val = tmpOpt.CustomAction1Value; // 1 = Monthly, 2 = Quarterly

                    // If the filing mode is undefined and the user previously chose quarterly, respect it.
                    if (isUndefined && customAction1Val == (int)TaxFilingFreq.Quarterly)
                    {
                        // Only reached while isUndefined is still true, meaning not a composition
                        // dealer and not an always-months report; a saved quarterly choice then
                        // replaces the monthly default.
                        dateMode = (int)TaxFilingFreq.Quarterly;
                    }
                }
            }
            catch { }

            // The popup receives the undefined flag, the starting mode and the last saved month
            // and quarter ranges, plus whether the month period is forced.
            var periodModel = new SelectReportPeriodPopupViewModel(
                isUndefined, dateMode,
                defStartMonth, defEndMonth, defStartQtr, defEndQtr, forceMonthPeriod);

            var periodPage = new SelectReportPeriodPopup(periodModel);

            // Show as popup
            bool isComplete = false;
            // The close handler closes the overlay and sets isComplete, which ends the wait loop
            // below; EntryDone on the page then tells a confirm from a cancel.
            periodPage.RequestClose += (s, e) =>
            {
                PopupService.Instance.Close();
                isComplete = true;
            };

            PopupService.Instance.Show(periodPage);

            // Wait for completion (synchronous for now, matching the UI flow)
            while (!isComplete)
            {
                // Each pass queues an empty action at Background priority and blocks until it
                // runs, so input and rendering queued ahead of it get processed. The method
                // therefore stays in this loop, still on the UI thread, until the popup's close
                // handler sets isComplete.
                System.Windows.Threading.Dispatcher.CurrentDispatcher.Invoke(
                    System.Windows.Threading.DispatcherPriority.Background, new Action(() => { }));
            }

            // A cancelled popup launches nothing.
            if (!periodPage.EntryDone)
                return;

            bool isMonthly = periodPage.IsMonthly;
            int startIdx = periodPage.StartIndex;
            int endIdx = periodPage.EndIndex;
            // Months run from April to March and the popup's indices start at 1, so index 1 maps
            // to months[0], "April", and index 10 maps to months[9], "January".
            string[] months = { "April", "May", "June", "July", "August",
                                "September", "October", "November", "December",
                                "January", "February", "March" };

            // Now launch the report with the selected period options
            ReportLauncher.LaunchByMenuCode(
                menuCode,
                "",
                (repOpt) =>
                {
                    // The monthly branch is taken whenever the report forces months, even if the
                    // popup reported quarterly; only otherwise does IsMonthly decide. Example:
                    // start 1 and end 3 give StartMonthName April and EndMonthName June, with
                    // dates from GetMonthStartDate(1) to GetMonthLastDate(3). For M07-11-01 the
                    // popup's frequency also goes into Text10Len: 1 for monthly, 2 otherwise.
                    if (isMonthly || alwaysShowMonths || forceMonthPeriod)
                    {
                        repOpt.ReportDateMode = (int)Enums.ReportSalesPurDateType.Monthly;
                        repOpt.StartMonth = startIdx;
                        repOpt.EndMonth = endIdx;
                        repOpt.MonthName = months[startIdx - 1];
                        repOpt.StartMonthName = months[startIdx - 1];
                        repOpt.EndMonthName = months[endIdx - 1];
                        repOpt.StartDate = CommonFnc.GetMonthStartDate(startIdx);
                        repOpt.EndDate = CommonFnc.GetMonthLastDate(endIdx);

                        // Period type chosen in the popup
                        if (forceMonthPeriod)
                            repOpt.Text10Len = periodPage.IsFrequencyMonthly ? 1 : 2;
                    }
                    else
                    {
                        // In the quarterly branch QuarterNo takes only the start quarter, while
                        // the date range spans from the start quarter to the end quarter.
                        repOpt.ReportDateMode = (int)Enums.ReportSalesPurDateType.Quarterly;
                        repOpt.StartQuarter = startIdx;
                        repOpt.EndQuarter = endIdx;
                        // Set QuarterNo so the report uses the selected quarter
                        repOpt.QuarterNo = startIdx;

                        DateTime startDate, endDate, temp;
                        // Each call returns both dates of one quarter. The first call keeps the
                        // start date of the start quarter, the second keeps the end date of the
                        // end quarter, and temp takes the unused half each time. Both quarters are
                        // counted from CompSettings.BegDate.
                        CommonFnc.GetQuarterStartDateEndDate(startIdx,
                            CompSettings.BegDate, out startDate, out temp);
                        CommonFnc.GetQuarterStartDateEndDate(endIdx,
                            CompSettings.BegDate, out temp, out endDate);
                        repOpt.StartDate = startDate;
                        repOpt.EndDate = endDate;
                    }

                    // Forward user's Monthly/Quarterly choice to CustomAction1Value
                    // so GetDataTable can use the correct date range branch
                    if (repOpt.CustomAction1Items != null && repOpt.CustomAction1Items.Count == 2)
                    {
                        // Written only when the report offers exactly two CustomAction1 items,
                        // using 1 for monthly and 2 for quarterly. The value follows the popup's
                        // IsMonthly alone, regardless of which date branch was taken above.
                        repOpt.CustomAction1Value = isMonthly ? 1 : 2;
                    }
                });
        }

        /// <summary>
        /// Opens the report with RepID 1475 directly — no parameter popup.
        /// </summary>
        private void openChangeInItemTaxRatesReport()
        {
            ReportLauncher.LaunchByRepID(1475);
        }

        /// <summary>
        /// Opens the report with RepID 4046 directly — no parameter popup.
        /// </summary>
        private void openClause44TaxAuditReport()
        {
            ReportLauncher.LaunchByRepID(4046);
        }

        /// <summary>
        /// The ledger menu code without a preselected account goes through openLedgerReport, so the
        /// account is picked in its options popup first. When an account is already given, the
        /// launcher receives it directly and that popup is skipped.
        /// </summary>
        private void OpenReport(string menuCode, string preSelectedAccount = "")
        {
            if (menuCode == LEDGER_MENU_CODE && string.IsNullOrEmpty(preSelectedAccount))
            {
                openLedgerReport();
                return;
            }

            ReportLauncher.LaunchByMenuCode(menuCode, preSelectedAccount);
        }

        private bool openReportIfAllowed(string menuCode)
        {
            // IsNodeAccessible checks the menu code itself, while isNodeEnabled returns a check
            // for the child node with "-01" appended, which is invoked at once; for "M07-11-03" it
            // tests "M07-11-03-01". If either check fails, the warning is shown.
            if (!MenuService.IsNodeAccessible(menuCode) ||
                !MenuPolicy.isNodeEnabled(menuCode + "-01")())
            {
                PopupService.Instance.ShowWarning("No Rights to Report !", "You don't have the rights to view this report.");
                // The result is true on both paths, so callers get true whether the report opened
                // or the warning was shown.
                return true;
            }

            OpenReport(menuCode);
            return true;
        }

        /// <summary>
        /// Opens the Accounts Ledger report (M09-02-02) with options popup.
        /// Account/group selection happens BEFORE the report opens.
        /// </summary>
        private void openLedgerReport()
        {
            // Initialize report options for parameter capture
            var reportDef = ReportRegistry.GetByMenuCode(LEDGER_MENU_CODE);
            // Without a registry entry there is no RepID to load saved options for, so the report
            // opens through the plain launcher with no account popup.
            if (reportDef == null)
            {
                // Fallback to default launcher
                ReportLauncher.LaunchByMenuCode(LEDGER_MENU_CODE);
                return;
            }

            // Create RepOptions and initialize it
            var ledgerRepOpt = new RepOptionsDTO();
            // Prepares the options the popup starts from: field init, RepID, the definition's
            // InitializeOptions, then the saved values. A failure anywhere keeps whatever was set
            // up to that point, and the popup still opens.
            try
            {
                CommonFnc.initRepOptFields(ledgerRepOpt, false);
                ledgerRepOpt.RepID = reportDef.RepID;
                ledgerRepOpt.tmpOrgRepID = reportDef.RepID;
                reportDef.InitializeOptions?.Invoke(ledgerRepOpt);

                // Load any previously saved options
                string tmpEnable;
                OtherServices.getRepOptValues(ledgerRepOpt, reportDef.RepID, 1, 
                    new List<int>(reportDef.DefaultOptions), out tmpEnable);

                // When the saved range is Specified but no account name was saved,
                // DefaultMasterName1 from the definition fills it in, or an empty string if that
                // is null.
                if (string.IsNullOrEmpty(ledgerRepOpt.MasterName1) && ledgerRepOpt.AccRange == (int)FilterIndicatorType.Specified)
                {
                    ledgerRepOpt.MasterName1 = reportDef.DefaultMasterName1 ?? "";
                }
            }
            catch
            {
                // Continue with empty options if lookup fails
            }

            // Create and show the customization popup.
            var popup = new FrmAccLedgerOptions(ledgerRepOpt);

            // Close any open grid popups before showing the options dialog.
            if (NavigationService.Instance.CurrentContent is ReportGridView openGrid)
                openGrid.CloseAllPopups();

            // Show as popup
            bool isComplete = false;
            bool confirmed = false;
            
            // The popup's ok becomes confirmed. The handler also closes the overlay and ends the
            // wait loop below, which pumps the dispatcher in the same way as in
            // openReconcileReport.
            popup.RequestClose += (s, ok) =>
            {
                PopupService.Instance.Close();
                confirmed = ok;
                isComplete = true;
            };

            PopupService.Instance.Show(popup);

            // Wait for completion
            while (!isComplete)
            {
                System.Windows.Threading.Dispatcher.CurrentDispatcher.Invoke(
                    System.Windows.Threading.DispatcherPriority.Background, new Action(() => { }));
            }

            if (!confirmed)
                return;

            // Launch the report with user-selected parameters
            ReportLauncher.LaunchByMenuCode(LEDGER_MENU_CODE, "", (repOpt) =>
            {
                // The saved options first, then the account chosen above over them (the options
                // screen would otherwise load the saved account over the chosen one).
                OtherServices.getRepOptValues(repOpt, reportDef.RepID, 1, new List<int>(reportDef.DefaultOptions), out _);
                repOpt.DoNotLoadSavedRepopt = true;
                // The popup's range is written to both AccRange and MasterRange, and its master
                // name, code, type and record type replace the saved ones.
                repOpt.AccRange = popup.AccRange;
                repOpt.MasterRange = popup.AccRange;
                repOpt.MasterName1 = popup.MasterName;
                repOpt.tmpMasterCode1 = popup.MasterCode;
                repOpt.tmpMasterType1 = (int)popup.MasterType;
                repOpt.tmpRecType1 = popup.RecType;

                // Community stores the chosen code as a group code and clears the account code,
                // Specified does the reverse, and any other range clears both. This way no code
                // from the saved options carries into the report.
                if (popup.AccRange == (int)FilterIndicatorType.Community)
                {
                    repOpt.AGRPName = popup.MasterName;
                    repOpt.tmpAGRPCode = popup.MasterCode;
                    repOpt.tmpAccCode = 0;
                }
                else if (popup.AccRange == (int)FilterIndicatorType.Specified)
                {
                    repOpt.tmpAccCode = popup.MasterCode;
                    repOpt.tmpAGRPCode = 0;
                }
                else
                {
                    repOpt.tmpAccCode = 0;
                    repOpt.tmpAGRPCode = 0;
                }
            });
        }

        /// <summary>
        /// Opens the Cash/Bank Book report (M09-02-04) — no param popup required.
        /// </summary>
        private void openCashBankBookReport()
        {
            OpenReport("M09-02-04");
        }

        /// <summary>
        /// Opens the Day Book report (M09-02-01) — no param popup required.
        /// </summary>
        private void openDayBookReport()
        {
            OpenReport("M09-02-01");
        }

        /// <summary>
        /// Opens the RCM Paid vs Claimed report.
        /// Shows period selection popup first: Monthly vs Quarterly.
        /// </summary>
        private void openRCMPaidVsClaimed()
        {
            // ReturnFillingMode 0 is undefined, and only then is the user asked. A cancel returns
            // 0 and stops here; otherwise the choice number becomes the date mode. A non-zero
            // saved mode passes straight through without a popup.
            int returnFillingMode = CompSettings.ReturnFillingMode;

            // If ReturnFillingMode is 0 (Undefined), show popup to ask Monthly vs Quarterly
            if (returnFillingMode == 0)
            {
                int filingChoice = PopupService.Instance.GetOption2(
                    "Select Return Filling Frequency",
                    "Monthly", "Quarterly", "Return Filling !!");
                if (filingChoice == 0) return; // Cancelled
                returnFillingMode = filingChoice;
            }

            launchRCMPaidVsClaimedReport(returnFillingMode);
        }

        /// <summary>
        /// Launches CSR_Reconcile_RCM_PaidVsClaimed with the correct columns based on date mode.
        /// dateMode: 1 = Monthly, 2 = Quarterly
        /// </summary>
        private void launchRCMPaidVsClaimedReport(int dateMode)
        {
            // The definition is built here rather than fetched from ReportRegistry. The first
            // default option is fixed and the other two switch with dateMode; any dateMode other
            // than 1 takes the quarterly pair, and likewise the quarterly labels in
            // InitializeOptions.
            var repDef = new ReportDefinition
            {
                RepID = 4082,
                CsrName = "CSR_Reconcile_RCM_PaidVsClaimed",
                ProjectName = "BMBS1",
                Caption = "RCM Paid vs RCM ITC Claimed",
                Category = "GST Reports",
                DefaultOptions = new List<int> { 275, dateMode == 1 ? 262 : 298, dateMode == 1 ? 266 : 299 },
                InitializeOptions = (repOpt) =>
                {
                    // InitializeOptions runs on the options object at launch. It repeats the
                    // list-view flags there and adds the date mode, the parent RepID and the start
                    // and end labels for the chosen mode.
                    repOpt.ShowOnLV = true;
                    repOpt.lvwAllowSorting = true;
                    repOpt.UsedForScrRepOnly = true;
                    repOpt.DirectPrintFromGrid = true;
                    repOpt.Bool6 = true; // Excel Export enabled

                    repOpt.ReportDateMode = dateMode;
                    repOpt.ParentRepID = 4082;
                    if (dateMode == 1)
                    {
                        repOpt.strStartMonthName = "Start Month";
                        repOpt.strEndMonthName = "End Month";
                    }
                    else
                    {
                        repOpt.strStartQuarterName = "Start Quarter";
                        repOpt.strEndQuarterName = "End Quarter";
                    }
                },
                ShowOnLV = true,
                AllowSorting = true,
                UsedForScrRepOnly = true
            };

            // Launched with an empty preselected account and null for both remaining arguments.
            var launcher = new ReportLauncher(repDef);
            launcher.Launch("", null, null);
        }

        /// <summary>
        /// Opens the ITC Claimed vs ITC Utilization report.
        /// Shows period selection popup first: Monthly vs Quarterly.
        /// </summary>
        private void openITCClaimedVsUtilization()
        {
            // Same choice flow as openRCMPaidVsClaimed: a cancel returns before any report
            // definition is built.
            int returnFillingMode = CompSettings.ReturnFillingMode;

            // If ReturnFillingMode is 0 (Undefined), show popup to ask Monthly vs Quarterly
            if (returnFillingMode == 0)
            {
                int filingChoice = PopupService.Instance.GetOption2(
                    "Select Return Filling Frequency",
                    "Monthly", "Quarterly", "Return Filling !!");
                if (filingChoice == 0) return; // Cancelled
                returnFillingMode = filingChoice;
            }

            launchITCClaimedVsUtilizationReport(returnFillingMode);
        }

        private void launchITCClaimedVsUtilizationReport(int dateMode)
        {
            // Starts with the same three mode-dependent options as the RCM report plus one more
            // fixed option. A further option is added only when the company requires ITC tagging,
            // so the list holds four or five entries.
            var defaultOptions = new List<int> { 275,
                dateMode == 1 ? 262 : 298,
                dateMode == 1 ? 266 : 299,
                627
            };
            if (CompSettings.ITCTaggingReq)
                defaultOptions.Add(404);

            var repDef = new ReportDefinition
            {
                RepID = 4079,
                CsrName = "CSR_Recon_ITC_ClaimVsUtilized",
                ProjectName = "BMBS1",
                Caption = dateMode == 1 ? "ITC Claimed vs ITC Utilization (Month Wise)" : "ITC Claimed vs ITC Utilization (Quarter Wise)",
                Category = "GST Reports",
                DefaultOptions = defaultOptions,
                InitializeOptions = (repOpt) =>
                {
                    // Besides the flags shared with the RCM report, this one sets
                    // VchPurcBillDateChs to "V" and starts Bool5 as false, with its label asking
                    // whether to pick ITC from monthly tagging.
                    repOpt.ShowOnLV = true;
                    repOpt.lvwAllowSorting = true;
                    repOpt.UsedForScrRepOnly = true;
                    repOpt.DirectPrintFromGrid = true;
                    repOpt.Bool6 = true; // Excel Export enabled

                    repOpt.ReportDateMode = dateMode;
                    repOpt.ParentRepID = 4079;
                    repOpt.VchPurcBillDateChs = "V";
                    repOpt.Bool5 = false;
                    repOpt.strBool5 = "Pick Relevant ITC from 'Monthly ITC Tagging' ?";

                    if (dateMode == 1)
                    {
                        repOpt.strStartMonthName = "Start Month";
                        repOpt.strEndMonthName = "End Month";
                    }
                    else
                    {
                        repOpt.strStartQuarterName = "Start Quarter";
                        repOpt.strEndQuarterName = "End Quarter";
                    }
                },
                ShowOnLV = true,
                AllowSorting = true,
                UsedForScrRepOnly = true
            };

            var launcher = new ReportLauncher(repDef);
            launcher.Launch("", null, null);
        }

        /// <summary>
        /// Opens the Consolidated RCM Payable report.
        /// Shows a popup asking for Monthly or Daily basis, then opens the appropriate report.
        /// </summary>
        private void openConsolidatedRCMPayable()
        {
            // Show popup with Monthly Basis / Daily Basis options
            PopupService.Instance.ShowMessageWithResult(
                MessageBoxType.Information,
                "RCM Payable",
                "Check/Post Consolidated RCM Payable",
                "Monthly Basis",
                "Daily Basis",
                (result) =>
                {
                    // Only results 1 and 2 launch anything, and any other result closes the
                    // message with no report. The two bases open different RepIDs rather than one
                    // report with a mode.
                    if (result == 1) // Monthly Basis
                    {
                        ReportLauncher.LaunchByRepID(4027);
                    }
                    else if (result == 2) // Daily Basis
                    {
                        ReportLauncher.LaunchByRepID(3855);
                    }
                });
        }

        private void openTaxOnAdvanceReceipt()
        {
            // Shares CsrName CSR_GSTTaxOnAdvance with openTaxAdjustableAgainstAdvance. The two
            // differ in RepID, default options and the fields InitializeOptions sets; this one
            // labels its date as "Status as on" and sets RegionType 2.
            var repDef = new ReportDefinition
            {
                RepID = 3730,
                CsrName = "CSR_GSTTaxOnAdvance",
                ProjectName = "BMBS1",
                Caption = "Tax on Advance Receipt",
                Category = "GST Reports",
                DefaultOptions = new List<int> { 275, 1, 2, 3, 259 },
                InitializeOptions = (repOpt) =>
                {
                    repOpt.strRepDate = "Status as on";
                    repOpt.RegionType = 2;
                    repOpt.ParentRepID = 3730;
                },
                ShowOnLV = true,
                AllowSorting = true,
                UsedForScrRepOnly = true
            };
            var launcher = new ReportLauncher(repDef);
            launcher.Launch("", null, null);
        }

        private void openTaxAdjustableAgainstAdvance()
        {
            // Compared with the advance receipt report, this one sets EntryStatus 4 and turns
            // Bool2 on, with a label about including adjustment of the current tax period.
            var repDef = new ReportDefinition
            {
                RepID = 3731,
                CsrName = "CSR_GSTTaxOnAdvance",
                ProjectName = "BMBS1",
                Caption = "Tax Adjustable against Advance",
                Category = "GST Reports",
                DefaultOptions = new List<int> { 275, 1, 2, 401 },
                InitializeOptions = (repOpt) =>
                {
                    repOpt.EntryStatus = 4;
                    repOpt.RegionType = 2;
                    repOpt.strBool2 = "Include Adjustment of Curr. Tax Prd.?";
                    repOpt.Bool2 = true;
                    repOpt.ParentRepID = 3731;
                },
                ShowOnLV = true,
                AllowSorting = true,
                UsedForScrRepOnly = true
            };
            var launcher = new ReportLauncher(repDef);
            launcher.Launch("", null, null);
        }

        private bool gstGateBlocked()
        {
            // Returns false at once unless the company uses a single series. Otherwise it shows
            // the same-series reconcile form and then, while IsAnyVchToReconcile(0) still finds
            // vouchers, shows an error and returns true, which tells the caller to stop.
            if (CompSettings.SeriesType != (int)SeriesType.Single) return false;
            CloudSyncUIHelper.ShowSameSeriesReconcileForm(3);
            if (new OtherServicesExt().IsAnyVchToReconcile(0))
            {
                PopupService.Instance.ShowError("Can't Proceed !", "Some vouchers are still pending for review");
                return true;
            }
            return false;
        }

        private void openIMSReport()
        {
            // Popup for Party-Wise vs Date-Wise selection
            int report_mode = 0; // 0 = not set, 1 = Party-Wise, 2 = Date-Wise

            // Create popup model for party-wise vs date-wise selection
            var choicePopup = new frmOnEnterChs();
            var choiceOptions = new List<string> { "Party-Wise", "Date-Wise" };
            choicePopup.SetData(choiceOptions, 0, 1);
            
            // Open as popup overlay (same as other popups in the app)
            choicePopup.SetPopupOverlayMode("IMS Data to be shown as");

            var choiceModel = choicePopup.GetViewModel();
            // IsPopupOverlay is set on the view model as well as through SetPopupOverlayMode on
            // the view, before the popup is shown.
            choiceModel.IsPopupOverlay = true;

            bool viewChoiceComplete = false;
            // The close handler ignores success; EntryDone and Choice are read after the wait loop
            // instead. Choice is then taken as 1 for Party-Wise and 2 for Date-Wise.
            choiceModel.RequestClose += (sender, success) =>
            {
                PopupService.Instance.Close();
                viewChoiceComplete = true;
            };

            PopupService.Instance.Show(choicePopup);

            // Wait for user selection
            while (!viewChoiceComplete)
            {
                System.Windows.Threading.Dispatcher.CurrentDispatcher.Invoke(
                    System.Windows.Threading.DispatcherPriority.Background, new Action(() => { }));
            }

            // A cancel or a non-positive Choice stops here, before any registry or report work.
            if (!choiceModel.EntryDone || choiceModel.Choice <= 0)
                return;

            report_mode = choiceModel.Choice; // 1 = Party-Wise, 2 = Date-Wise

            // After selecting Party-Wise or Date-Wise, proceed with report definition
            {
                // Refresh ReportRegistry to ensure we have the latest report definitions
                ReportRegistry.Initialize();

                // The definition is fetched by RepID 4054 right after Initialize, and its default
                // option list is copied before use.
                var repDef = ReportRegistry.GetByRepID(4054);
                var repDefDefaultOptions = new List<int>(repDef.DefaultOptions);

                // Create RepOptions manually instead of relying on launcher (which clears repOpt)
                var repOpt2 = new RepOptionsDTO();
                // The options are filled by hand from the definition's fields. Caption and title
                // name the chosen view, and Int1 carries the view mode to the report.
                CommonFnc.initRepOptFields(repOpt2, false);
                repOpt2.ProjectName = repDef.ProjectName;
                repOpt2.CsrName = repDef.CsrName;
                repOpt2.Caption = report_mode == 1 ? "Invoice Management System (Party-Wise)" : "Invoice Management System (Date-Wise)";
                repOpt2.RepTitle = repOpt2.Caption;
                repOpt2.ShowOnLV = repDef.ShowOnLV;
                repOpt2.lvwAllowSorting = repDef.AllowSorting;
                repOpt2.UsedForScrRepOnly = repDef.UsedForScrRepOnly;
                repOpt2.SmallFont = repDef.SmallFont;
                repOpt2.RepID = 4054;
                repOpt2.tmpOrgRepID = 4054;
                repOpt2.Int1 = report_mode; // Store report mode (1=Party-Wise, 2=Date-Wise)

                // Call InitializeOptions to set up the RepOptions
                repDef.InitializeOptions?.Invoke(repOpt2);

                var repOptVMs = new RepOptionsViewModel();
                // showFormScrRep receives the copied default options and the prepared options.
                // CustomActionNew then decides whether to continue, and a false result ends the
                // method without opening a grid.
                repOptVMs.showFormScrRep(
                    repDefDefaultOptions,
                    repOpt2,
                    4054
                );

                if (!repOptVMs.CustomActionNew())
                    return;

                // The grid is built from the options view model's RepOpt, RepID and Options, and
                // keeps a reference to that view model, which uploadIMSData later uses to reload
                // the grid.
                var reportGridVMs4054 = new ReportGridViewModel(repOptVMs.RepOpt, repOptVMs.RepID, repOptVMs.Options);
                reportGridVMs4054.RepOptionsVM = repOptVMs;

                // Set filter dates from report options (IMS Summary date range)
                var fromDate = repOpt2.StartDate;
                var toDate = repOpt2.EndDate;
                // The filter range is read from repOpt2's StartDate and EndDate as they stand
                // after the options step.
                reportGridVMs4054.FilterFromDate = fromDate;
                reportGridVMs4054.FilterToDate = toDate;

                // IMS actions available from the report grid
                reportGridVMs4054.OnUploadIMS = () => { executeUploadIMS(reportGridVMs4054); };
                // Each grid action calls back into this class with the grid's own view model, so
                // upload, download and the other IMS actions work on this grid and can reload it.
                reportGridVMs4054.OnDownloadIMS = () => { executeDownloadIMS(reportGridVMs4054); };
                reportGridVMs4054.OnGenerateGSTR2B = () => { executeGenerateGSTR2B(reportGridVMs4054); };
                reportGridVMs4054.OnUpdateIMSStatus = () => { executeUpdateIMSStatus(reportGridVMs4054); };
                reportGridVMs4054.OnIMSSummary = () => { executeIMSSummary(reportGridVMs4054); };

                var reportPage = new ReportGridView(reportGridVMs4054);
                // The page is shown before LoadDataAsync starts, and the load is not awaited, so
                // the grid appears first and fills when its data arrives.
                navigationService.NavigateTo(reportPage);
                reportGridVMs4054.LoadDataAsync(repOptVMs);
            }
        }

        /// <summary>
        /// Being async void, this method catches exceptions itself: the try covers authorization,
        /// the confirmation and the awaited upload, and shows any failure as a popup. A denied
        /// authorization shows errMsg and asks nothing.
        /// </summary>
        private async void executeUploadIMS(ReportGridViewModel reportGridVM)
        {
            try
            {
                var (authorized, errMsg) = new GWSService().AuthorizeToUseGSTService();
                if (authorized)
                {
                    if (PopupService.Instance.AskYesNo("Do you want to upload the IMS Data?", "Upload IMS Data!!"))
                    {
                        int month = 3;
                        await uploadIMSData(month, reportGridVM);
                    }
                }
                else
                {
                    PopupService.Instance.ShowError("Can't Proceed!", errMsg);
                }
            }
            catch (Exception ex)
            {
                PopupService.Instance.ShowError("Upload IMS Error", $"Error: {ex.Message}");
            }
        }

        // Upload IMS data using GSTFunc.uploadIMSData()
        private async Task uploadIMSData(int month, ReportGridViewModel reportGridVM)
        {
            try
            {
                // The flag is cleared before each upload so that an error report from an earlier
                // run cannot block this run's refresh; showIMSUploadErrors sets it again if this
                // upload reports errors.
                _imsErrorReportNavigated = false;

                // Resolve repository
                var repo = ServiceRegistry.Resolve<IGSTRepository>();

                // A null GSTIN is passed as an empty string. The lambdas below adapt PopupService
                // for GSTFunc: the confirm callback receives title then message and hands them to
                // AskYesNo in message, title order. OTP entry, info messages, the error report and
                // the VAT/GST page opener are supplied from this class in the same way.
                string gstin = CompSettings.GSTNo ?? "";

                // Shared GSTFunc method for the whole upload flow
                await new GSTFunc().uploadIMSData(
                    month, gstin, repo,
                    (title, message) => PopupService.Instance.AskYesNo(message, title),
                    (title, message) =>
                    {
                        PopupService.Instance.ShowInfo(title, message);
                    },
                    (recType) => PopupService.Instance.GetGSTR2AOTP(recType, false),
                    (errorJson) =>
                    {
                        showIMSUploadErrors(errorJson);
                    },
                    () => openCreateVATGSTPage());

                // If no error report was opened, refresh the main report
                if (!_imsErrorReportNavigated && reportGridVM?.RepOptionsVM != null)
                {
                    // The reload is not awaited and reuses the options view model stored on the
                    // grid when the IMS report opened.
                    reportGridVM.LoadDataAsync(reportGridVM.RepOptionsVM);
                }
            }
            catch (Exception ex)
            {
                PopupService.Instance.ShowError("IMS Upload Error",
                    $"Error uploading IMS data: {ex.Message}");
            }
        }

        private async Task<string> getOTPFromUserAsync(int recType)
        {
            var (otp, ok) = PopupService.Instance.GetGSTR2AOTP(recType, false);
            return ok ? otp : "";
        }

        private void showIMSUploadErrors(string errorJson)
        {
            try
            {
                // The error JSON reaches the report through Text1, with null turned into an empty
                // string. The options are built by hand and given an empty default option list.
                var repOptErr = new RepOptionsDTO();
                CommonFnc.initRepOptFields(repOptErr, false);
                repOptErr.Text1 = errorJson ?? "";
                repOptErr.lvwAllowSorting = true;
                repOptErr.ShowOnLV = true;
                repOptErr.UsedForScrRepOnly = true;
                repOptErr.DirectPrintFromGrid = true;
                repOptErr.SmallFont = true;
                // Disable small-font toggle (Small Fonts) — error report always uses small font
                repOptErr.ForceSmallFont = true;
                repOptErr.Caption = "IMS Errors";
                repOptErr.RepTitle = "IMS Errors";
                repOptErr.RepID = 4037;
                repOptErr.CsrName = "CSR_IMS_Upload_Errors";

                var options = new System.Collections.Generic.List<int>();
                var repOptVMErr = new RepOptionsViewModel();
                repOptVMErr.showFormScrRep(options, repOptErr, repOptErr.RepID);

                var reportGridVMErr = new ReportGridViewModel(repOptVMErr.RepOpt, repOptVMErr.RepID, repOptVMErr.Options)
                {
                    RepOptionsVM = repOptVMErr
                };

                var errorReportPage = new ReportGridView(reportGridVMErr);
                navigationService.NavigateTo(errorReportPage);
                // The flag is set only after navigation, so uploadIMSData skips reloading the IMS
                // grid and the error report stays in view. An exception before this point leaves
                // the flag false, and the IMS grid reloads as usual.
                _imsErrorReportNavigated = true;
                ReportGridView.SetPendingIMSRefresh();
                reportGridVMErr.LoadDataAsync(repOptVMErr);
            }
            catch (Exception ex)
            {
                PopupService.Instance.ShowError("IMS Errors", $"Error showing error report: {ex.Message}");
            }
        }

        private void executeDownloadIMS(ReportGridViewModel reportGridVM)
        {
            try
            {
                // A null grid gives RepID 0, which falls through to the download below.
                int csrRepID = reportGridVM?.RepID ?? 0;

                // For RepIDs 4086 and 4096 only an information message is shown, and nothing is
                // saved.
                if (csrRepID == 4086 || csrRepID == 4096)
                {
                    PopupService.Instance.ShowInfo("Compare GSTR-1 With Summary",
                        "CompareGSTR1WithSummary functionality to be implemented.");
                    return;
                }

                saveGSTR2AData(176, reportGridVM);
            }
            catch (Exception ex)
            {
                PopupService.Instance.ShowError("Download IMS Error", $"Error: {ex.Message}");
            }
        }

        /// <summary>
        /// Save GSTR-2A/2B data after authorizing the GST service and confirming the company GSTIN.
        /// </summary>
        private void saveGSTR2AData(int recType, ReportGridViewModel reportGridVM = null)
        {
            // The title string for the record type is built first because it is passed to the
            // GSTIN check below.
            var csTypeStr = getGSTR2ATitleString(recType);

            var gwsforAuth = new GWSService();
            var (authorized, errMsg) = gwsforAuth.AuthorizeToUseGSTService();
            if (authorized)
            {
                // CheckForCompanyGSTIN receives the title, true, and a confirm callback that shows
                // its message through AskYesNo. Only a true result opens the save page, in
                // "Automatic" mode. A failed authorization shows errMsg and asks nothing.
                var isThisYourCompany = gwsforAuth.CheckForCompanyGSTIN(csTypeStr, true, (errorMessage, title) =>
                {
                    return PopupService.Instance.AskYesNo(errorMessage, title);
                });

                if (isThisYourCompany)
                {
                    OpenSaveGSTR2A(recType, "Automatic");
                }
            }
            else
            {
                PopupService.Instance.ShowError("Can't Proceed!", errMsg);
            }
        }
    }
}
