/*
 * Shows a short list of choices for a report row and carries out the one the user picks. The host
 * fills the list through one of the SetData overloads or SetOnEnterChoices, which also record the
 * report ID, action, report options and row info that select reads later. select turns the picked
 * name into a 1-based Choice and runs Action first, which for an external BMBS1 report rewrites
 * the report options in place. It then hands the result to a callback, a user-choice master or
 * sub-report, a report-ID specific handler, or the host. Closing depends on hosting: RequestClose
 * for an overlay, DialogResult for a PopupWindow, otherwise deferred navigation back.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using System.Windows;
using System.Windows.Controls;
using Presentation.Helpers;
using Presentation.Services;
using Presentation.Commands;
using Presentation.Views;
using Controller.DTOs;
using Controller.Reports;
using Controller.Reports.OnEnterHandlers;
using Controller.Reports.OnEnterHandlers.Handlers;
using Controller.Helpers;
using Controller.Constants;
using VchType = Domain.Enums.VchType;
using Application = System.Windows.Application;

namespace Presentation.ViewModels
{
    public class frmOnEnterChsViewModel : ViewModelBase
    {
        private bool _isShowingMessage;
        /// <summary>
        /// m_Action holds one of these; SetData titles any value other than LV_ACTION_MODIFY as a
        /// delete.
        /// </summary>
        public const int LV_ACTION_MODIFY = 1;
        public const int LV_ACTION_DELETE = 2;
        private int m_RepID;
        private int m_Action;
        /// <summary>
        /// Non-null only after SetOnEnterChoices; while set, Action routes straight to
        /// actionDefault and select stops after that.
        /// </summary>
        private List<OnEnterUserChoice> m_UserChoices;
        private SROnEnterInfoDTO m_SROnEnterInfo;
        private RepOptionsDTO m_Repopt;
        /// <summary>
        /// Filled only by the five-argument SetData; the RCM paths use it when m_SROnEnterInfo is
        /// null.
        /// </summary>
        private SROnEnterInfoDTO m_OnEnterInfo;
        private string _selectedName;
        /// <summary>
        /// Snapshot taken by the first SetData overload; ActionOnEnterChs copies its fields back
        /// into m_Repopt before each choice so every choice starts from the same base.
        /// </summary>
        private RepOptionsDTO m_OriginalRepopt;
        private List<string> m_Options;

        /// <summary>
        /// 1-based position of the accepted choice in ChoiceList; 0 after clearFields.
        /// </summary>
        public int Choice { get; set; }
        public bool EntryDone { get; set; }
        public long ControlCode { get; set; }
        public int DeletionType { get; set; }
        public RepOptionsDTO RepOpt { get; set; }
        public SROnEnterInfoDTO OnEnterInfo { get; set; }
        /// <summary>
        /// Receives the new report ID and options from actionGSTR2Reconcile before the form closes.
        /// </summary>
        public Action<int, RepOptionsDTO> OnSubReportReady { get; set; }
        public Action<int> OnChoiceReady { get; set; }
        public Window PopupWindow { get; set; }
        /// <summary>
        /// When true, every close goes through RequestClose: true after a choice is carried out,
        /// false on quit.
        /// </summary>
        public bool IsPopupOverlay { get; set; }
        public event EventHandler<bool> RequestClose;
        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }
        public ObservableCollection<string> ChoiceList { get; set; }
        public event EventHandler<string> FocusRequested;
        /// <summary>
        /// When set, select hands it Choice and m_Repopt and stops, skipping every handler after
        /// Action.
        /// </summary>
        public Action<int, RepOptionsDTO> OnChoiceSelected { get; set; }
        public string SelectedName
        {
            get => _selectedName;
            set => SetProperty(ref _selectedName, value);
        }
        public int RepID { get; set; }
        public ICommand SelectCommand { get; set; }
        public ICommand QuitCommand { get; set; }

        public frmOnEnterChsViewModel()
        {
            SelectCommand = new RelayCommand(select);
            QuitCommand = new RelayCommand(quitForm);
            ChoiceList = new ObservableCollection<string>();
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText = "View Options",
                    UsedForListing = false,
                    StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    BackCommand = new RelayCommand(quitForm)
                }
            };
            clearFields();
        }

        /// <summary>
        /// Set data with SROnEnterInfoDTO parameter
        /// </summary>
        public void SetData(List<string> options, SROnEnterInfoDTO srOnEnterInfo, RepOptionsDTO repOpt, int action)
        {
            // m_RepID is taken from the RepID property here, so the host sets RepID before
            // calling. The options list is kept for the external-report path, and the clone of
            // repOpt is the base that later choices restore from.
            m_Options = options;
            m_SROnEnterInfo = srOnEnterInfo;
            m_Action = action;
            m_Repopt = repOpt;
            m_OriginalRepopt = repOpt?.Clone();
            m_RepID = RepID;

            if (m_Action == LV_ACTION_MODIFY)
                TopMenu[0].TitleText = "View !";
            else
                TopMenu[0].TitleText = "Delete !";

            ChoiceList.Clear();
            if (options != null)
            {
                foreach (var option in options)
                    ChoiceList.Add(option);
            }

            if (ChoiceList.Count > 0)
                SelectedName = ChoiceList[0];
        }

        /// <summary>
        /// Set data with repId and action (no SROnEnterInfo needed)
        /// </summary>
        public void SetData(List<string> options, int repId, int action)
        {
            // Sets both the field and the public RepID and leaves the stored report options
            // untouched, which the five-argument overload relies on.
            m_RepID = repId;
            RepID = repId;
            m_Action = action;

            string title = (m_Action == LV_ACTION_MODIFY) ? "View" : "Delete";
            if (TopMenu.Count > 0)
                TopMenu[0].TitleText = title;

            ChoiceList.Clear();
            if (options != null)
            {
                foreach (var option in options)
                    ChoiceList.Add(option);
            }
            if (ChoiceList.Count > 0)
                SelectedName = ChoiceList[0];
        }

        /// <summary>
        /// Set data with repId, action, and repOpt (for certain reports)
        /// </summary>
        public void SetData(List<string> options, int repId, int action, RepOptionsDTO repOpt, SROnEnterInfoDTO onEnterInfo)
        {
            // Stores the options and row info first, since the delegated call below doesn't touch
            // them; m_OriginalRepopt is not refreshed on this path.
            m_Repopt = repOpt;
            m_OnEnterInfo = onEnterInfo;
            SetData(options, repId, action);
        }

        public void SetOnEnterChoices(List<OnEnterUserChoice> choices, int repId = 0,
            SROnEnterInfoDTO srInfo = null, RepOptionsDTO repOpt = null,
            int action = LV_ACTION_MODIFY, string title = "View Options")
        {
            // Labels are added in order, so index i of ChoiceList matches m_UserChoices[i];
            // actionDefault relies on this when it reads entry chs - 1.
            m_UserChoices = choices;
            m_RepID = repId;
            m_SROnEnterInfo = srInfo;
            m_Repopt = repOpt;
            m_Action = action;

            if (TopMenu.Count > 0)
                TopMenu[0].TitleText = title;

            ChoiceList.Clear();
            if (choices != null)
            {
                foreach (var c in choices)
                    ChoiceList.Add(c.Label);
            }
            if (ChoiceList.Count > 0)
                SelectedName = ChoiceList[0];
        }

        /// <summary>
        /// Returns the row info from the first SetData overload or SetOnEnterChoices; null if
        /// neither set it.
        /// </summary>
        public SROnEnterInfoDTO GetData()
        {
            return m_SROnEnterInfo;
        }

        private void select(object obj)
        {
            if (string.IsNullOrWhiteSpace(SelectedName))
            {
                showMessage("Please select a choice.");
                return;
            }

            // IndexOf gives -1 for a name not in the list, which becomes 0 and is rejected.
            // Example: list B2B, IMPG, SEZ with IMPG selected gives 2. With repeated labels the
            // first match wins.
            int selectedInt = ChoiceList.IndexOf(SelectedName) + 1;
            if (selectedInt <= 0)
            {
                showMessage("Invalid choice. Please select a valid option.");
                return;
            }

            // Action runs before any branch below, so the external-report rewrite and the
            // user-choice handling happen even when OnChoiceSelected takes over.
            Choice = selectedInt;
            Action(selectedInt);
            if (OnChoiceSelected != null)
            {
                OnChoiceSelected.Invoke(Choice, m_Repopt);
                return;
            }
            if (m_UserChoices != null)
                return;
            if (m_Action == LV_ACTION_DELETE)
            {
                RequestClose?.Invoke(this, true);
                return;
            }
            // For a BMBS1 external report in an overlay, Action has already applied the choice to
            // m_Repopt through ActionOnEnterChs, so the host only needs the close signal.
            if (m_Repopt != null && m_Repopt.ExternalReport && m_Repopt.DLLName == "BMBS1" && IsPopupOverlay)
            {
                RequestClose?.Invoke(this, true);
                return;
            }

            // Report-ID handlers; IDs not listed take actionDefault.
            switch (m_RepID)
            {
                case 3778:
                case 3779:
                case 3780:
                    actionDefault(selectedInt);
                    break;
                case 3752:
                    // 3752 only records the choice: OnChoiceReady receives it if set, otherwise
                    // the form closes and the host reads Choice and EntryDone.
                    if (ChoiceList.Count > 0) Choice = selectedInt; else Choice = 0;
                    EntryDone = true;
                    if (OnChoiceReady != null)
                    {
                        OnChoiceReady.Invoke(Choice);
                        break;
                    }
                    quitForm(obj);
                    break;
                case 3743:
                case 4038:
                    actionGSTR2Reconcile(selectedInt);
                    break;
                default:
                    actionDefault(selectedInt);
                    break;
            }
        }

        private void Action(int chs)
        {
            bool quitForm = true;
            bool entryDone = false;
            string tmpMessage = "";

            // On the external path EntryDone ends true; on the user-choice path actionDefault does
            // the work and sets EntryDone itself; otherwise EntryDone is reset to false and the
            // handler that select runs next sets it.
            if (m_Repopt != null && m_Repopt.ExternalReport && m_Repopt.DLLName == "BMBS1" && m_UserChoices == null)
            {
                // ControlCode and DeletionType are properties and can't be passed by ref, so they
                // travel through locals and are written back after the call.
                long tmpControlCode = ControlCode;
                int tmpDeletionType = DeletionType;
                ShowOnEnterChsExternal(chs, RepID, m_Repopt, m_Action, m_SROnEnterInfo, m_Options, ref tmpControlCode, ref tmpDeletionType);
                ControlCode = tmpControlCode;
                DeletionType = tmpDeletionType;
                entryDone = true;
                quitForm = false;
            }
            else if (m_UserChoices != null)
            {
                actionDefault(chs);
                return;
            }

            EntryDone = entryDone;
            if (m_Action == LV_ACTION_DELETE && !string.IsNullOrEmpty(tmpMessage))
                showMessage("Could not delete: " + tmpMessage);
        }

        /// <summary>
        /// Handle the on enter choice for external reports (BMBS1)
        /// </summary>
        private void ShowOnEnterChsExternal(int chs, int repID, RepOptionsDTO repOpt, int action, SROnEnterInfoDTO srInfo, List<string> options, ref long controlCode, ref int deletionType)
        {
            // Passes straight through to ActionOnEnterChs with the same arguments.
            ActionOnEnterChs(chs, repID, repOpt, action, srInfo, options, ref controlCode, ref deletionType);
        }

        /// <summary>
        /// Fallback handler for when no specific case is matched
        /// </summary>
        private void actionDefault(int chs)
        {
            // A choice outside 1..m_UserChoices.Count is ignored with no message.
            if (m_UserChoices != null)
            {
                if (chs < 1 || chs > m_UserChoices.Count)
                    return;
            }

            // For 3855, choice 1 opens the RCM detail report and 2 the RCM liability handling;
            // other numbers only record the choice.
            if (m_RepID == 3855)
            {
                int selectedChs = 0;
                // The options and row info are captured in locals so the deferred call uses the
                // values from this moment.
                var RepOpt = m_Repopt;
                EntryDone = true;
                Choice = chs;
                var onEnterInfo = m_SROnEnterInfo ?? m_OnEnterInfo;
                if (IsPopupOverlay)
                {
                    // The overlay is asked to close first, and the report opens later at
                    // Background priority, after the close has been processed.
                    RequestClose?.Invoke(this, true);
                    selectedChs = chs;
                    System.Windows.Application.Current.Dispatcher.InvokeAsync(() =>
                    {
                        switch (selectedChs)
                        {
                            case 1:
                                showRCMDet(RepOpt);
                                break;
                            case 2:
                                rcmLiabilityOnEnter(onEnterInfo?.VchCode ?? 0, RepOpt);
                                break;
                        }
                    }, System.Windows.Threading.DispatcherPriority.Background);
                    return;
                }

                switch (chs)
                {
                    case 1:
                        showRCMDet(RepOpt);
                        break;
                    case 2:
                        rcmLiabilityOnEnter(onEnterInfo?.VchCode ?? 0, RepOpt);
                        break;
                }
                return;
            }

            EntryDone = true;
            Choice = chs;

            // Handle OnEnter user choice menu actions
            if (m_UserChoices != null)
            {
                // Example: the second label selected gives chs 2 and reads m_UserChoices[1]. A
                // result with MasterType above 0 opens that master after the popup closes; others
                // fall through.
                int selectedChoice = chs - 1;
                var chosenResult = m_UserChoices[selectedChoice].Result;
                if (chosenResult != null && chosenResult.MasterType > 0)
                {
                    long masterCode = chosenResult.MasterCode;
                    int masterType = chosenResult.MasterType;

                    if (IsPopupOverlay)
                    {
                        RequestClose?.Invoke(this, true);
                    }

                    // Defer master action so popup closes first
                    System.Windows.Application.Current.Dispatcher.InvokeAsync(() =>
                    {
                        executeMasterAction(masterCode, masterType);
                    }, System.Windows.Threading.DispatcherPriority.Background);
                    return;
                }
            }

            // Because overlay and window hosts return here, the sub-report launch below runs only
            // when the view is hosted in neither.
            if (IsPopupOverlay)
            {
                RequestClose?.Invoke(this, true);
                return;
            }
            if (PopupWindow != null)
            {
                // A DialogResult of true tells the ShowDialog caller the choice was accepted.
                PopupWindow.DialogResult = true;
                PopupWindow.Close();
                return;
            }

            // For OnEnterChoice items with SubReportRepID >= 0, show the sub-report
            if (m_UserChoices != null)
            {
                int selectedChoice = chs - 1;
                var chosenResult = m_UserChoices[selectedChoice].Result;
                // A SubReportRepID of 0 still launches; only a negative ID or missing options skip
                // the launch and close the form.
                if (chosenResult != null && chosenResult.SubReportRepID >= 0 && chosenResult.SubReportOptions != null)
                {
                    // Defer sub-report launch
                    System.Windows.Application.Current.Dispatcher.InvokeAsync(() =>
                    {
                        ReportLauncher.LaunchSubReport(chosenResult.SubReportRepID, chosenResult.SubReportOptions);
                    }, System.Windows.Threading.DispatcherPriority.Background);
                    return;
                }
            }

            quitForm(null);
        }

        /// <summary>
        /// Action handler for GSTR2 Reconcile (3743) and GSTR2 Reconcile 2 (4038)
        /// </summary>
        private void actionGSTR2Reconcile(int chs)
        {
            // Reads the public RepOpt and OnEnterInfo, which the host sets directly, and returns
            // with nothing recorded if either is null. Builds the detail options on
            // RepOpt.Clone().
            if (RepOpt == null || OnEnterInfo == null)
                return;

            RepOptionsDTO newRepOpt = RepOpt.Clone();

            // Map choice to Int2 (Type of Supply)
            string choice = ChoiceList[chs - 1];
            // chs is 1-based, hence the - 1 above; any label other than the three named ones gets
            // Int2 = 2.
            if (choice == "B2B")
                newRepOpt.Int2 = 1;
            else if (choice == "IMPG")
                newRepOpt.Int2 = 3;
            else if (choice == "SEZ")
                newRepOpt.Int2 = 4;
            else
                newRepOpt.Int2 = 2; // Default

            // Example: from 4038 with Bool8 true, IncludeMaster1 false and Int1 6 from the row,
            // the Int1 test fails and RepID becomes 4040; with Int1 5 it becomes 4039. From 3743
            // the same two cases give 3745 and 4012.
            bool atReconcile2Level2 = m_RepID == 4038;

            // Build the detail report RepOptions
            newRepOpt.Int1 = OnEnterInfo.Int1;
            newRepOpt.RepTitle = OnEnterInfo.Str1;

            if (newRepOpt.Bool8 && !newRepOpt.IncludeMaster1 && newRepOpt.Int1 != 6 && newRepOpt.Int1 != 7)
                newRepOpt.RepID = atReconcile2Level2 ? 4039 : 4012;
            else
                newRepOpt.RepID = atReconcile2Level2 ? 4040 : 3745;

            newRepOpt.ShowOnLV = true;
            newRepOpt.lvwAllowSorting = true;
            newRepOpt.UsedForScrRepOnly = true;
            newRepOpt.DoNotLoadSavedRepopt = true;
            newRepOpt.Caption = newRepOpt.RepTitle;

            Choice = chs;
            EntryDone = true;
            // The host receives the new options before the form closes.
            OnSubReportReady?.Invoke(newRepOpt.RepID, newRepOpt);
            if (IsPopupOverlay)
            {
                RequestClose?.Invoke(this, true);
                return;
            }
            quitForm(null);
        }

        /// <summary>
        /// Shows RCM detail report
        /// </summary>
        private void showRCMDet(RepOptionsDTO p_Repopt)
        {
            // Row info prefers m_SROnEnterInfo and falls back to m_OnEnterInfo; the built options
            // go to report 3854.
            if (p_Repopt == null) return;
            var newRepOpt = GSTOnEnterHandler.buildRCMDetRepOptions(p_Repopt, m_SROnEnterInfo ?? m_OnEnterInfo);
            ReportLauncher.LaunchSubReport(3854, newRepOpt);
        }

        /// <summary>
        /// Handles RCM Liability on-enter from service voucher
        /// </summary>
        private void rcmLiabilityOnEnter(long p_VchCode, RepOptionsDTO p_Repopt)
        {
            if (p_Repopt == null) return;

            var newRepOpt = p_Repopt.Clone();

            // When VchHelper counts exactly one consolidated RCM voucher for StartDate, that
            // voucher opens for modification, provided a nonzero code was passed. Otherwise a
            // journal register opens on a clone of the options narrowed to the single day
            // StartDate.
            if (VchHelper.getNoOfConsolidatedRCMVch(newRepOpt.StartDate) == 1)
            {
                if (p_VchCode != 0)
                    modifyVoucherByCode(p_VchCode);
            }
            else
            {
                newRepOpt.tmpGeneralList = CommonFnc.gstRecTypeNum2Str(61);
                newRepOpt.tmpVchType = VoucherConstants.JOURNAL;
                newRepOpt.EndDate = newRepOpt.StartDate;
                newRepOpt.AnyStartDate = newRepOpt.StartDate;
                newRepOpt.AnyEndDate = newRepOpt.EndDate;
                showJournalRegister(newRepOpt);
            }
        }

        /// <summary>
        /// Process the on enter choice in external report.
        /// </summary>
        private void ActionOnEnterChs(int chs, int repID, RepOptionsDTO repOpt, int action, SROnEnterInfoDTO srInfo, List<string> options, ref long controlCode, ref int deletionType)
        {
            // Restore original RepOpt before applying the choice
            if (m_OriginalRepopt != null)
            {
                // Each field a choice can change is restored, so a second choice doesn't build on
                // the first. Without this, a choice that set Int3 to 17 would make
                // ProcessGSTR3BChoice skip its Int1 3 / Int3 9 branch next time.
                repOpt.Int1 = m_OriginalRepopt.Int1;
                repOpt.Int2 = m_OriginalRepopt.Int2;
                repOpt.Int3 = m_OriginalRepopt.Int3;
                repOpt.Caption = m_OriginalRepopt.Caption;
                repOpt.RepID = m_OriginalRepopt.RepID;
                repOpt.RepTitle = m_OriginalRepopt.RepTitle;
                repOpt.tmpOrgRepID = m_OriginalRepopt.tmpOrgRepID;
                repOpt.ParentRepID = m_OriginalRepopt.ParentRepID;
                repOpt.EntryStatus = m_OriginalRepopt.EntryStatus;
                repOpt.RegionType = m_OriginalRepopt.RegionType;
                repOpt.ProportionalFont = m_OriginalRepopt.ProportionalFont;
                repOpt.Bool2 = m_OriginalRepopt.Bool2;
                repOpt.tmpVchType = m_OriginalRepopt.tmpVchType;
                repOpt.tmpRecType = m_OriginalRepopt.tmpRecType;
                if (m_OriginalRepopt.tmpGeneralCol != null)
                {
                    // Copied into a new List so the Clear and Add in ProcessGSTR3BChoice act on
                    // repOpt's own list, not the snapshot's; when the snapshot has no list, repOpt
                    // keeps the one it had.
                    repOpt.tmpGeneralCol = new System.Collections.Generic.List<object>(m_OriginalRepopt.tmpGeneralCol);
                }
            }

            // Only these two report IDs have choice mapping here; for others the restore above is
            // the only effect.
            if (repID == 3729 || repID == 4048)
            {
                ProcessGSTR3BChoice(chs, repOpt);
            }
        }

        /// <summary>
        /// Process GSTR3B choice mapping for different choice selections
        /// </summary>
        private void ProcessGSTR3BChoice(int chs, RepOptionsDTO repOpt)
        {
            // Example: Int1 3, Int3 9 and chs 4 give RepID 3731, ParentRepID 3729, EntryStatus 3,
            // the advance caption as title and Bool2 true. Int1 1 with Int3 2 keeps Int3 and
            // changes only the text and, for choice 2, the general column list. Any other pair
            // sets Int3 by choice: 2, 16, 19 or 18.
            ResetRepIDIfNeeded(repOpt);

            if (repOpt.Int1 == 3 && repOpt.Int3 == 9)
            {
                switch (chs)
                {
                    case 1:
                        repOpt.Int3 = 9;
                        repOpt.Caption = "Outward Taxable Supplies (Sales/Sales Return)";
                        break;
                    case 2:
                        repOpt.Int3 = 17;
                        repOpt.Caption = "Outward Taxable Supplies (Dr. Note/Cr. Note)";
                        break;
                    case 3:
                        SetAdvanceReportProperties(repOpt, 3730, "Outward Supplies (Advance)");
                        break;
                    case 4:
                        SetAdvanceReportProperties(repOpt, 3731, "Outward Supplies (Advance Adjusted)");
                        repOpt.Bool2 = true;
                        break;
                }
                return;
            }

            if (repOpt.Int1 == 1 && repOpt.Int3 == 2)
            {
                switch (chs)
                {
                    case 1:
                        repOpt.Caption = "Inward Supplies (Exempted/Nil-Rated/Zero-rated/Composite Dealer)";
                        break;
                    case 2:
                        repOpt.Caption = "Dates Not Liable to RCM (Daily Limit)";
                        repOpt.RepTitle = repOpt.Caption;
                        // Requires tmpGeneralCol to be non-null on this path.
                        repOpt.tmpGeneralCol.Clear();
                        repOpt.tmpGeneralCol.Add("DATE_NOT_LIABLE_TO_RCM");
                        repOpt.tmpGeneralList = "Dates not liable to RCM";
                        break;
                }
                return;
            }

            switch (chs)
            {
                case 1:
                    repOpt.Int3 = 2;
                    repOpt.Caption = "ITC Available (Purc./ Purc. Return)";
                    break;
                case 2:
                    // Only choice 2 records the current RepID in tmpOrgRepID.
                    repOpt.tmpOrgRepID = repOpt.RepID;
                    repOpt.Int3 = 16;
                    repOpt.Caption = "ITC Available (Regd. Dealer Expenses)";
                    break;
                case 3:
                    repOpt.Int3 = 19;
                    repOpt.Caption = "ITC Available (Regd. Dealer Expenses)";
                    break;
                case 4:
                    repOpt.Int3 = 18;
                    repOpt.Caption = "ITC Available (Dr. Note/Cr. Note)";
                    break;
            }
        }

        /// <summary>
        /// Open voucher for modification by vch code
        /// </summary>
        private void modifyVoucherByCode(long p_VchCode)
        {
            // If the lookup leaves the voucher type at 0, there is nothing to open and the method
            // returns.
            int chkVchType = 0;
            string chkVchNo = "";
            DateTime chkVchDate = DateTime.MinValue;
            VchHelper.getVchTypeNoDateFromVchCode(p_VchCode, ref chkVchType, ref chkVchNo, ref chkVchDate);
            if (chkVchType == 0) return;

            Page page;
            // Journal and every unlisted type open in the double-entry form; Indent and SaleQuot
            // follow CompSettings.DoubleEntry.
            if (chkVchType == (int)VchType.Journal)
            {
                page = new CreateAccVchDoubleEntry((short)chkVchType, FormOpenType.MODIFY, p_VchCode);
            }
            else if (chkVchType == (int)VchType.Indent || chkVchType == (int)VchType.SaleQuot)
            {
                if (CompSettings.DoubleEntry)
                    page = new CreateAccVchDoubleEntry((short)chkVchType, FormOpenType.MODIFY, p_VchCode);
                else
                    page = new CreateAccVchSingleEntry((short)chkVchType, FormOpenType.MODIFY, p_VchCode);
            }
            else
            {
                page = new CreateAccVchDoubleEntry((short)chkVchType, FormOpenType.MODIFY, p_VchCode);
            }

            NavigationService.Instance.NavigateTo(page);
        }

        /// <summary>
        /// Shows journal register for Outward Supplies under Reverse Charge
        /// </summary>
        private void showJournalRegister(RepOptionsDTO p_Repopt)
        {
            // Launches report 253 with the narrowed options built by rcmLiabilityOnEnter.
            ReportLauncher.LaunchSubReport(253, p_Repopt);
        }

        /// <summary>
        /// Reset RepID to 4048 if opened as an advance report
        /// </summary>
        private void ResetRepIDIfNeeded(RepOptionsDTO repOpt)
        {
            // Undoes an advance-report ID left by an earlier choice, so the Int1/Int3 tests that
            // follow start from 4048.
            if (repOpt.RepID == 3730 || repOpt.RepID == 3731)
                repOpt.RepID = 4048;
        }

        /// <summary>
        /// Set properties for advance report navigation
        /// </summary>
        private void SetAdvanceReportProperties(RepOptionsDTO repOpt, int advanceRepID, string caption)
        {
            // RegionType becomes 2 when Int2 is -1 and 1 for any other value.
            repOpt.ParentRepID = 3729;
            repOpt.RepID = advanceRepID;
            repOpt.EntryStatus = 3;
            repOpt.Caption = caption;
            repOpt.RepTitle = caption;
            repOpt.RegionType = repOpt.Int2 == -1 ? 2 : 1;
            repOpt.ProportionalFont = false;
        }

        /// <summary>
        /// SCHEME_MAST opens frmComCodeDesc whatever the code. Otherwise a positive code is
        /// resolved to a name and its modify form opened; a name not found, or a code of 0 or
        /// below, shows a warning.
        /// </summary>
        private void executeMasterAction(long masterCode, int masterType)
        {
            if (masterType == MasterConstants.SCHEME_MAST)
            {
                var page = new frmComCodeDesc();
                NavigationService.Instance.NavigateTo(page);
                return;
            }
            if (masterCode > 0)
            {
                string tmpName = MasterHelper.masterCode2NameIfExist(masterCode);
                if (!string.IsNullOrEmpty(tmpName))
                {
                    MasterFormHelper.OpenModifyMasterForm(masterType, tmpName);
                    return;
                }
                showMessage("Could not find master record. Please try again.");
            }
            else
            {
                showMessage("No valid master selected. Please try again.");
            }
        }

        /// <summary>
        /// Quit never marks the choice as accepted: overlays get false and dialog windows a false
        /// DialogResult.
        /// </summary>
        private void quitForm(object obj)
        {
            if (IsPopupOverlay)
            {
                RequestClose?.Invoke(this, false);
                return;
            }
            if (PopupWindow != null)
            {
                PopupWindow.DialogResult = false;
                PopupWindow.Close();
                return;
            }

            // Defer navigation to avoid "Navigation is not allowed during reentrant operations"
            System.Windows.Application.Current.Dispatcher.InvokeAsync(() =>
            {
                // Tried in order: close the element's own window if it isn't the main window, step
                // back in the main window's MainFrame, step back in the element's navigation
                // service, and last ask the host to close. With obj null only the MainFrame and
                // host steps apply.
                if (obj is System.Windows.DependencyObject dobj)
                {
                    var ownerWindow = System.Windows.Window.GetWindow(dobj);
                    if (ownerWindow != null && ownerWindow != System.Windows.Application.Current.MainWindow)
                    {
                        ownerWindow.Close();
                        return;
                    }
                }
                var mainWindow = System.Windows.Application.Current.MainWindow;
                if (mainWindow != null)
                {
                    var frame = mainWindow.FindName("MainFrame") as System.Windows.Controls.Frame;
                    if (frame != null && frame.NavigationService != null && frame.NavigationService.CanGoBack)
                    {
                        frame.NavigationService.GoBack();
                        return;
                    }
                }
                if (obj is System.Windows.DependencyObject depObj)
                {
                    var navService = System.Windows.Navigation.NavigationService.GetNavigationService(depObj);
                    if (navService != null && navService.CanGoBack)
                    {
                        navService.GoBack();
                        return;
                    }
                }
                RequestClose?.Invoke(this, false);
            }, System.Windows.Threading.DispatcherPriority.Background);
        }

        /// <summary>
        /// Steps back in MainFrame when it can; otherwise does nothing.
        /// </summary>
        private void goBack()
        {
            var mainWindow = Application.Current.MainWindow;
            if (mainWindow != null)
            {
                var frame = mainWindow.FindName("MainFrame") as Frame;
                if (frame != null && frame.NavigationService != null)
                {
                    if (frame.NavigationService.CanGoBack)
                    {
                        frame.NavigationService.GoBack();
                    }
                }
            }
        }

        /// <summary>
        /// A message raised while a popup is open is dropped along with its callback; the flag
        /// clears when the user dismisses the popup.
        /// </summary>
        private void showMessage(string message, Action onClose = null)
        {
            if (!_isShowingMessage)
            {
                _isShowingMessage = true;
                PopupService.Instance.ShowWarning("Validation Error", message, () =>
                {
                    _isShowingMessage = false;
                    onClose?.Invoke();
                });
            }
        }

        /// <summary>
        /// Returns the selection and result properties to their defaults: no name, Choice 0,
        /// EntryDone false and zero codes.
        /// </summary>
        private void clearFields()
        {
            SelectedName = string.Empty;
            Choice = 0;
            EntryDone = false;
            ControlCode = 0;
            DeletionType = 0;
        }
    }
}
