/*
 * Runs the secondary popups and field checks of an account master form. These cover filling fields
 * from fetched GSTIN details, cost centres, broker details, Schedule III tagging, master series,
 * bill-by-bill references and branch-wise opening balances, plus name and alias checks, command
 * wiring and GSTIN auto-validation. Some popups only raise Request events for the view to handle.
 * Others are shown in place by setting CurrentPopupPage and IsPopupOpen, then waiting in a nested
 * dispatcher loop until the popup's close event, or IsPopupOpen turning false, releases it.
 * Results go back into shared fields such as _bbDetailsData and _opBalsBranchwise, and opening
 * balances are signed with debit negative and credit positive.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Controller.BusyObjects;
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Presentation.Commands;
using Presentation.Helpers;
using Presentation.Services;
using Presentation.Views;

namespace Presentation.ViewModels
{
    /// <summary>
    /// Customer Master ViewModel
    /// </summary>
    internal partial class CustomerMastViewModel : ViewModelBase, Presentation.Services.IKeyHandler
    {
        /// <summary>
        /// Records that the notes step was accepted; like the other Confirm methods here, it only
        /// sets a flag and shows nothing.
        /// </summary>
        public void ConfirmNotes()
        {
            _notesConfirmed = true;
        }

        #region Cost Centre

        /// <summary>Raised when backend requires GSTIN update to be shown to user</summary>
        public event Action<udtGeneral> RequestApplyGSTINUpdate;

        /// <summary>
        /// Puts the GSTIN details fetched for the account into the form (the layout of the GSTIN
        /// details record: S1 name, S2-S5 address, S6 state, S7 station, S8 PIN, I2 type of dealer).
        /// A typed name is kept; blank details leave their fields as they are.
        /// </summary>
        public void ApplyGSTINUpdate(udtGeneral data)
        {
            // A null record changes nothing.
            if (data == null) return;
            // The fetched name is used only when AccName is blank, so a name the user already
            // typed is kept.
            if (string.IsNullOrWhiteSpace(AccName) && !string.IsNullOrWhiteSpace(data.S1)) AccName = data.S1;
            // The address is rebuilt only when S2 has text; S3 to S5 alone never touch it, and
            // when it runs the combined parts replace the whole Address.
            if (!string.IsNullOrWhiteSpace(data.S2)) Address = CommonFunctions.combineAddress(data.S2, data.S3, data.S4, data.S5);
            if (!string.IsNullOrWhiteSpace(data.S6)) SelectedState = data.S6;
            if (!string.IsNullOrWhiteSpace(data.S7)) Station = data.S7;
            if (!string.IsNullOrWhiteSpace(data.S8)) PinCode = data.S8;
            // A zero type code keeps the current dealer type; any other code is turned into its
            // display string first.
            if (data.I2 != 0) SelectedDealerType = CommonFnc.getDealerStr(data.I2);
        }

        /// <summary>
        /// Raises RequestShowCostCentreInfo with one title and the current CostCenterApplicable
        /// value, paired by list position; nothing happens if no handler is attached.
        /// </summary>
        public void ShowCostCentreInfo()
        {
            List<string> titles = new List<string> { "Allocate Amount to Cost Centres" };
            List<object> values = new List<object>() { CostCenterApplicable };

            RequestShowCostCentreInfo?.Invoke(titles, values);
        }
        /// <summary>
        /// The popup needs sub-ledgers maintained, cost centres enabled and a general-ledger save;
        /// if any of these fails the method returns without showing anything.
        /// </summary>
        public void ValidateLedgerType()
        {
            if (!CompSettings.MaintainSubLedger)
                return;

            // Only show popup for General Ledger saving
            if (!CompSettings.CostCentres || !SavingAsGeneralLedger())
            {
                return;
            }

            // Set default True ONLY if is creation and not already checked
            if (_mode == 1 && MasterHelper.ifChild(MasterHelper.masterName2CodeIfExist(SelectedGroup), 109) && !_ccApplicableDefaultVal)
            {
                // The default applies only in mode 1 when the selected group is a child of group
                // code 109, and only on the first pass, because _ccApplicableDefaultVal is set
                // right after; later calls leave the user's choice alone.
                CostCenterApplicable = true;
            }
            // Set even when the default was not applied, so a later call in the same session never
            // forces the value back to true.
            _ccApplicableDefaultVal = true;

            // Show popup
            ShowCostCentreInfo();
        }

        public void ConfirmCostCenter()
        {
            _costCenterConfirmed = true;
        }

        /// <summary>
        /// Takes the popup's answer and overwrites CostCenterApplicable, including any default set
        /// by ValidateLedgerType.
        /// </summary>
        public void UpdateCostCenterValue(bool value)
        {
            CostCenterApplicable = value;
        }

        #endregion
        #region Broker Details

        /// <summary>
        /// Only raises the event; the inline broker popup that copies results back is
        /// showBrokerDetails below.
        /// </summary>
        public void ShowBrokerDetails()
        {
            RequestShowBrokerDetails?.Invoke();
        }

        public void ConfirmBrokerDetails()
        {
            _brokerDetailsConfirmed = true;
        }

        #endregion

        #region Schedule III Tagging

        /// <summary>
        /// Request to show Schedule III tagging popup
        /// </summary>
        public void ShowScheduleIIITagging()
        {
            RequestShowScheduleIIITagging?.Invoke();
        }

        public void ConfirmScheduleIIITagging()
        {
            _scheduleIIITaggingConfirmed = true;
        }

        /// <summary>
        /// Stores both tagging strings as given; showScheduleIIITagging reads them back through
        /// GetScheduleIIITaggingValues to seed its popup.
        /// </summary>
        public void SetScheduleIIITaggingValues(string balanceSheetValue, string profitLossValue)
        {
            _balanceSheetTaggingValue = balanceSheetValue;
            _profitLossTaggingValue = profitLossValue;
        }

        public (string balanceSheet, string profitLoss) GetScheduleIIITaggingValues()
        {
            return (_balanceSheetTaggingValue, _profitLossTaggingValue);
        }
        #endregion

        #region Tag Master Series

        public string AccCatCol
        {
            get => _accCatCol;
            set => SetProperty(ref _accCatCol, value);
        }

        /// <summary>
        /// Event requesting Tag Master Series popup
        /// </summary>
        public event Action RequestShowTagMasterSeries;

        /// <summary>
        /// Request to show Tag Master Series popup
        /// </summary>
        public void ShowTagMasterSeries()
        {
            // Check if Account Category is maintained in settings
            if (!CompSettings.MaintainAccCategory)
            {
                // With account categories not maintained the popup is skipped and control passes
                // straight to ProcessNextValidationPopup; when the event is raised instead, moving
                // on is left to its handler.
                ProcessNextValidationPopup();
                return;
            }

            RequestShowTagMasterSeries?.Invoke();
        }

        public void ConfirmTagMasterSeries()
        {
            _tagSeriesConfirmed = true;
        }

        #endregion

        #region Master Series Group

        // Property for binding in the view (string for search box display)
        public string MasterSeriesGroupCol
        {
            // showMasterSeriesGroup seeds its popup from this text and writes a saved selection
            // back into it.
            get => _masterSeriesGroupCol;
            set => SetProperty(ref _masterSeriesGroupCol, value);
        }

        /// <summary>
        /// Shows the Master Series Group popup.
        /// Returns true when the popup is not needed.
        /// </summary>
        private bool showMasterSeriesGroup()
        {
            // A true result means nothing blocks the save here, so a disabled setting, a failed
            // lookup or an unusable popup all return true; false comes only from the popup closing
            // without a save.
            if (!CompSettings.EnableMasterSeriesGroup)
            {
                return true;
            }

            // Check whether master series tagging is enabled for this master type
            bool masterSeriesTaggingEnabled = false;
            try
            {
                // Both lookups use dynamic dispatch, so a missing member or any thrown error lands
                // in the catch and counts as tagging disabled here, or as no fixed group below.
                dynamic dynComp = Controller.BusyObjects.BusyObj.os;
                masterSeriesTaggingEnabled = dynComp.IfMasterSeriesTaggingEnableInMasterType((short)2);
            }
            catch { masterSeriesTaggingEnabled = false; }

            if (!masterSeriesTaggingEnabled)
            {
                return true;
            }

            // Series group fixed for the current user
            long masterSeriesGrpCode = 0;
            // A code of 0 means the user has no fixed group, which leads to the popup.
            try { dynamic dynUsr = Controller.BusyObjects.BusyObj.ms; masterSeriesGrpCode = dynUsr.GetMasterSeriesGrpCodeForCurUser(); }
            catch { masterSeriesGrpCode = 0; }

            // If user has a master-specific group, set it as both display and hidden code.
            if (masterSeriesGrpCode != 0)
            {
                // Outside mode 1 the existing value is left as it is, yet the method still returns
                // true without a popup; in mode 1 a code with no name found also leaves
                // MasterSeriesGroupCol unchanged.
                if (_mode == 1) // Create mode: pre-populate with user's fixed series group
                {
                    string sgName = MasterHelper.masterCode2NameIfExist(masterSeriesGrpCode);
                    if (!string.IsNullOrWhiteSpace(sgName))
                        MasterSeriesGroupCol = sgName;
                }
                return true;
            }

            // Otherwise using frmTagMasterSeries with type=3
            var isConfirmed = false;
            FrmTagMasterSeries page;
            // If the popup cannot be built, the step is treated as not needed instead of blocking.
            try { page = new FrmTagMasterSeries(3); }
            catch (System.Exception) { return true; }

            var pageVm = page.DataContext as Presentation.ViewModels.FrmTagMasterSeriesViewModel;
            if (pageVm == null)
            {
                return true;
            }

            // The popup is seeded with the current MasterSeriesGroupCol text, then its grid is
            // reloaded so it shows that selection.
            pageVm.populateFromAccCatCol(MasterSeriesGroupCol);
            page.reloadGridFromViewModel();

            // PushFrame below keeps pumping UI messages but does not return until one of the two
            // local handlers sets Continue to false.
            var masterSeriesWaitFrame = new DispatcherFrame();

            // There are two ways out: the popup's own RequestClose, or IsPopupOpen turning false
            // from anywhere else; the second leaves isConfirmed false, so that kind of close reads
            // as not confirmed.
            PropertyChanged += OnSeriesPopupParentPropertyChanged;
            pageVm.RequestClose      += OnSeriesPopupRequestClose;

            // The host bound to CurrentPopupPage and IsPopupOpen does the showing; this method
            // only sets the two properties.
            CurrentPopupPage      = page;
            IsPopupOpen = true;
            
            // The finally removes the parent PropertyChanged handler even if the loop throws, so a
            // later popup close does not reach this finished frame.
            try { System.Windows.Threading.Dispatcher.PushFrame(masterSeriesWaitFrame); }
            finally { PropertyChanged -= OnSeriesPopupParentPropertyChanged; }

            return isConfirmed;

            // ── Local helpers (capture local variables) ───────────────────────
            void OnSeriesPopupParentPropertyChanged(object sender, PropertyChangedEventArgs e)
            {
                // Only a change of IsPopupOpen to false matters; other property changes pass
                // through.
                if (e.PropertyName == nameof(IsPopupOpen) && !IsPopupOpen)
                {
                    masterSeriesWaitFrame.Continue = false;
                }
            }

            void OnSeriesPopupRequestClose(System.Object s, TagMasterSeriesResultEventArgs e)
            {
                // A save with a null name still counts as confirmed but keeps the old text.
                if (e.IsSaved && e.TagSeriesName != null)
                {
                    MasterSeriesGroupCol = e.TagSeriesName;
                }
                isConfirmed                    = e.IsSaved;
                masterSeriesWaitFrame.Continue  = false;
            }
        }
        #endregion

        public void ShowBBDetails()
        {
            RequestShowBBDetails?.Invoke();
        }

        public void ConfirmBBDetails()
        {
            _bbDetailsConfirmed = true;
        }
        /// <summary>
        /// Stores the list reference itself, and later code such as
        /// deleteBranchIfBranchDoesNotExist edits it in place, so the caller's list object changes
        /// too.
        /// </summary>
        public void SetBBDetailsData(List<BillByBillDetDto> bbDetails)
        {
            _bbDetailsData = bbDetails;
        }

        public List<BillByBillDetDto> GetBBDetailsData()
        {
            return _bbDetailsData;
        }
        /// <summary>
        /// Gets the configured Bill/Ref heading name from Settings.
        /// Returns an empty string if it cannot be read.
        /// </summary>
        public string GetConfigI30Name()
        {
            // Any exception while reading the setting or looking up the name yields an empty
            // string.
            try
            {
                return CommonFnc.bbRefGroupCode2Name(CompSettings.BillRefGroupWith);
            }
            catch (Exception)
            {
                return "";
            }
        }

        public bool IsBillByBillEnabled()
        {
            // A blank or unparsable OpBal parses as 0, which disables bill-by-bill. For example,
            // OpBal "1500" with the setting on, SelectedBillByBill true and a general-ledger save
            // gives true, while "" or "0.00" gives false.
            double.TryParse(OpBal, out double openingBal);
            var isOpeningBalZero = openingBal == 0;

            return CompSettings.BillByBill &&
                CommonFunctions.toBool(SelectedBillByBill) &&
                SavingAsGeneralLedger() &&
                !isOpeningBalZero;
        }

        private bool showBrokerDetails()
        {
            // isComplete ends the wait loop and isConfirmed is the result; the close handler sets
            // both to true.
            bool isComplete = false;
            bool isConfirmed = false;

            var page = new FrmBrokerDetails() { Title = "Broker Details" };

            // Form strings are mapped into the DTO the popup reads: BrokerMode "Amount" becomes 1
            // and any other text 0, and an unparsable BrokerComm becomes 0.
            AccountDTO accDto = new AccountDTO()
            {
                BrokerAssigned = BrokerSpecifyDefault,
                BrokerName = BrokerName,
                FreezeBroker = BrokerFreeze,
                DefaultBrokerage = BrokerSpecifyComm,
                BrokerageMode = BrokerMode == "Amount" ? 1 : 0, // 1 for Amount, 0 for Percentage
                Brokerage = double.TryParse(BrokerComm, out double brokerageValue) ? brokerageValue : 0,
                FreezeBrokerage = BrokerFreezeComm
            };

            page.setDataForAccMast(accDto, 0);
            var vm = page.DataContext as FrmBrokerDetailsViewModel;
            if (vm != null)
            {
                // On close, whatever the popup holds is copied back, with the mode mapped to
                // "Amount" or "Percentage" and the brokerage formatted to two decimals, so 2.5
                // becomes "2.50". No path here tells a cancel apart, so every close counts as
                // confirmed.
                vm.RequestClose += (s, e) =>
                {
                    AccountDTO resultDto = new AccountDTO();
                    page.getDataForAccMast(resultDto);
                    BrokerSpecifyDefault = resultDto.BrokerAssigned;
                    BrokerName = resultDto.BrokerName;
                    BrokerFreeze = resultDto.FreezeBroker;
                    BrokerSpecifyComm = resultDto.DefaultBrokerage;
                    BrokerMode = resultDto.BrokerageMode == 1 ? "Amount" : "Percentage";
                    BrokerComm = resultDto.Brokerage.ToString("F2");
                    BrokerFreezeComm = resultDto.FreezeBrokerage;

                    isConfirmed = true;

                    ClosePopup();
                    isComplete = true;
                };
            }

            CurrentPopupPage = page;
            IsPopupOpen = true;

            // This loop pumps the dispatcher while it waits. Each Invoke at Background priority on
            // the UI thread lets pending higher-priority work such as input and rendering run
            // first, so the popup stays usable until the close handler sets isComplete.
            while (!isComplete)
            {
                // Keep UI responsive
                System.Windows.Threading.Dispatcher.CurrentDispatcher.Invoke(
                System.Windows.Threading.DispatcherPriority.Background,
                new Action(() => { }));
            }

            // The loop ends only after the handler has run, so the value returned here is true.
            return isConfirmed;
        }

        private bool showScheduleIIITagging()
        {
            bool isComplete = false;
            bool isConfirmed = false;

            var page = new FrmTaggingScheduleIIIAccounts(0);
            var pageVm = page.DataContext as FrmTaggingScheduleIIIAccountsViewModel;

            if (pageVm != null)
            {
                var (balanceSheetValue, profitLossValue) = GetScheduleIIITaggingValues();
                // The popup is seeded only when at least one stored tagging value is non-empty;
                // otherwise it keeps its own starting values.
                if (!string.IsNullOrEmpty(balanceSheetValue) || !string.IsNullOrEmpty(profitLossValue))
                {
                    pageVm.SetInitialValues(balanceSheetValue, profitLossValue);
                }

                // Every close stores both tagging values and counts as confirmed; the wait uses
                // the same pumping loop as showBrokerDetails.
                pageVm.CloseRequested += (s, e) =>
                {
                    string scheduleIIITaggingResult = pageVm.GetBalanceSheetTaggingInt();
                    string scheduleIIITaggingYesNo1Result = pageVm.GetProfitLossTaggingInt();
                    SetScheduleIIITaggingValues(scheduleIIITaggingResult, scheduleIIITaggingYesNo1Result);
                    isConfirmed = true;
                    ClosePopup();
                    isComplete = true;
                };
            }

            CurrentPopupPage = page;
            IsPopupOpen = true;

            while (!isComplete)
            {
                System.Windows.Threading.Dispatcher.CurrentDispatcher.Invoke(
                System.Windows.Threading.DispatcherPriority.Background, new Action(() => { }));
            }

            return isConfirmed;
        }
        private bool showBBDetails()
        {
            bool isConfirmed = false;

            // Use stored BB details data, or pass null when there is none
            var existingData = GetBBDetailsData();

            // Get configured Bill/Ref heading name from Settings (BillRefGroupWith)
            string configI30Name = GetConfigI30Name();

            // Get credit days based on Dr/Cr nature: Debit -> Sale days, Credit -> Purchase days
            int creditDays = 0;
            // Any DrCr other than "D" takes the purchase days, and a blank or non-numeric value
            // leaves creditDays at 0.
            if (DrCr == "D")
            {
                int.TryParse(CreditDaysSale, out creditDays);
            }
            else
            {
                int.TryParse(CreditDaysPurc, out creditDays);
            }

            FrmBBDetOfOpBal page;
            try
            {
                // An empty stored list is passed as null, the same as having no data.
                if (existingData != null && existingData.Count > 0)
                {
                    page = new FrmBBDetOfOpBal(existingData, configI30Name, creditDays);
                }
                else
                {
                    page = new FrmBBDetOfOpBal(null, configI30Name, creditDays);
                }
            }
            catch (System.Exception)
            {
                return false;
            }

            // This is the same nested-frame wait as showMasterSeriesGroup. The parent handler is
            // attached before the view-model check, so the failure path detaches it again.
            var masterBBWaitFrame = new DispatcherFrame();
            PropertyChanged += OnParentPropertyChanged;
            FrmBBDetOfOpBalViewModel vm = page.DataContext as FrmBBDetOfOpBalViewModel;

            
            if (vm == null) { PropertyChanged -= OnParentPropertyChanged; return false; }

            // Initialize ViewModel
            vm.OriginalTotalAmount = OpBal ?? "0.00";
            // Any DrCr other than "D" is treated as credit.
            vm.OriginalTotalDC = DrCr == "D" ? "D" : "C";
            double.TryParse(OpBal, out double opBalValue);
            // The header amount is signed: OpBal "250" with DrCr "D" gives -250, and credit stays
            // positive. The last argument is 0L, in the position where getUpdatedBillReferences
            // passes its branch code.
            vm.setHeaderInfo(
                AccName,
                (DrCr == "D" ? -1 : 1) * opBalValue,
                // Branchwise option selected
                BranchwiseBalReq == "Y", 0L
            );
            vm.RequestClose += OnRequestClose;
            
            // Display the popup 
            CurrentPopupPage = page;
            IsPopupOpen = true;
            try { Dispatcher.PushFrame(masterBBWaitFrame); }
            finally { PropertyChanged -= OnParentPropertyChanged; }
            return isConfirmed;

            // Local helpers the method uses,
            // in the pattern of the series popup above.
            void OnParentPropertyChanged(object sender, PropertyChangedEventArgs e)
            {
                if (e.PropertyName == nameof(IsPopupOpen) && !IsPopupOpen)
                    masterBBWaitFrame.Continue = false;
            }

            void OnRequestClose(object s, BBDetailResultEventArgs e)
            {
                // Only a save replaces the stored references and sets the confirmed flag; either
                // way the popup is closed and the wait released.
                if (e.IsSaved)
                {
                    SetBBDetailsData(e.BBDetails);
                    ConfirmBBDetails();
                }
                isConfirmed = e.IsSaved;
                ClosePopup();
                masterBBWaitFrame.Continue = false;
            }
        }
        /// <summary>
        /// Validates whether branch-wise balances are enabled for this master.
        /// If BranchwiseBalReq == "Y", it reads the branch-wise balances and updates the opening balance.
        /// </summary>
        public void validateBranchwiseBalReq()
        {
            // Nothing happens unless branch-wise balances are required.
            if (BranchwiseBalReq != "Y")
                return;

            // m_LastBal is the total of the branch balances before the popup opens, and it is
            // compared with the popup's new total to tell whether anything changed.
            m_LastBal = 0;
            foreach (AccOpBalMultiCurrDTO col in _opBalsBranchwise)
            {
                m_LastBal += col.BaseCurOpBal;
            }

            if (getBranchwiseOpBal(out double opBalFromPopup))
            {
                // OpBal is rewritten when it is currently zero or unparsable, or when the branch
                // total changed, and only if CanChangeOpBal allows it; the error text is not used.
                if (CommonFnc.IfZero(double.TryParse(OpBal, out double openingBal) ? openingBal : 0) || !CommonFnc.EqualNums(m_LastBal, opBalFromPopup))
                {
                    if (CommonFnc.CanChangeOpBal(
                        MasterConstants.ACC_MAST,
                        out string errString
                    ))
                    {
                        // The signed total is split back into amount and side, with positive
                        // meaning credit and anything else debit. For example, -1200.5 gives OpBal
                        // "1200.50" with DrCr "D", and 0 gives "0.00" with "D".
                        OpBal = Math.Abs(opBalFromPopup).ToString("F2");
                        DrCr = opBalFromPopup > 0 ? "C" : "D";
                    }
                }
            }
        }
        /// <summary>
        /// Shows the branch-wise balance popup and waits for it. It returns true only when the
        /// popup reports EntryDone, with p_OpBal set to the new signed total; otherwise it returns
        /// false with p_OpBal at 0.
        /// </summary>
        private bool getBranchwiseOpBal(out double p_OpBal)
        {
            p_OpBal = 0;

            frmBranchwiseOpBal page;
            try
            {
                page = new frmBranchwiseOpBal(asPopup: true);
            }
            catch (System.Exception)
            {
                return false;
            }

            var pageVm = page.DataContext as frmBranchwiseOpBalViewModel;
            if (pageVm == null)
            {
                return false;
            }

            // The popup receives the current signed balance and the existing branch rows, so it
            // starts from what was already entered.
            pageVm.SetData(AccName, DrCr,
                           (DrCr == "D" ? -1 : 1) * (double.TryParse(OpBal, out double opBal) ? opBal : 0.0),
                           _opBalsBranchwise, SelectedGroup);
            

            var waitFrame = new DispatcherFrame();
            PropertyChanged += OnParentPropertyChanged;
            
            bool entryDone = false;
            double opBalFromPopup = 0;
            pageVm.CloseRequested += OnCloseRequested;
            

            // Display the popup
            CurrentPopupPage = page;
            IsPopupOpen = true;
            try { Dispatcher.PushFrame(waitFrame); }
            finally { PropertyChanged -= OnParentPropertyChanged; }

            p_OpBal = opBalFromPopup;
            return entryDone;

            // Local helpers (as above).
            void OnParentPropertyChanged(object sender, PropertyChangedEventArgs e)
            {
                if (e.PropertyName == nameof(IsPopupOpen) && !IsPopupOpen)
                    waitFrame.Continue = false;
            }

            void OnCloseRequested(object s, System.EventArgs e)
            {
                // A completed entry replaces the branch list with the popup's data and reads out
                // its total; a close without an entry keeps the old list.
                entryDone = pageVm.EntryDone;
                if (entryDone)
                    _opBalsBranchwise = pageVm.GetData(out opBalFromPopup);
                ClosePopup();
                waitFrame.Continue = false;
            }
        }
        /// <summary>
        /// Drops bill references tied to a branch that no longer has a branch-wise balance row,
        /// while references with branch code 0 are kept. For example, with rows for branches 2 and
        /// 5, references for 0, 2 and 5 stay and one for 7 is removed.
        /// </summary>
        private void deleteBranchIfBranchDoesNotExist()
        {
            if (_bbDetailsData == null)
                return;

            // Ensure all entries belong to branches returned by Branchwise Balances
            _bbDetailsData.RemoveAll(udtRef => udtRef.tmpBranchCode != 0 &&
                !_opBalsBranchwise.Exists(udtOpBal => udtOpBal.tmpBranchCode == udtRef.tmpBranchCode));
        }

        /// <summary>
        /// get the bill referneces for a particular branch (branchwise or bc0 balance)
        /// </summary>
        private bool getUpdatedBillReferences(List<BillByBillDetDto> p_Col, double refValue, long p_BranchCode)
        {
            // Here a debit balance uses the purchase credit days and any other side the sale days;
            // unparsable values leave 0.
            int creditDays = 0;
            if (DrCr == "D")
            {
                int.TryParse(CreditDaysPurc, out creditDays);
            }
            else
            {
                int.TryParse(CreditDaysSale, out creditDays);
            }

            // Only this branch's references are shown; a null collection or no match passes null
            // to the popup.
            var existingData = p_Col?.FindAll(udtRef => udtRef.tmpBranchCode == p_BranchCode);
            var hasExistingData = existingData != null && existingData.Count > 0;

            FrmBBDetOfOpBal page;
            try
            {
                page = new FrmBBDetOfOpBal(
                    hasExistingData ? existingData : null,
                    GetConfigI30Name(),
                    creditDays);
            }
            catch (System.Exception)
            {
                return false;
            }

            var vm = page.DataContext as FrmBBDetOfOpBalViewModel;
            if (vm == null)
            {
                return false;
            }
            // Initialize ViewModel
            vm.OriginalTotalAmount = Math.Abs(refValue).ToString("F2");
            vm.OriginalTotalDC = refValue < 0 ? "D" : "C";
            vm.OPBalBranchWise = BranchwiseBalReq == "Y";
            vm.InputBranchCode = (int)p_BranchCode;
            vm.setHeaderInfo(
                AccName,
                refValue,
                BranchwiseBalReq == "Y",
                p_BranchCode
            );
            // This validator returns an empty string whatever data it receives.
            vm.CrossBranchRefValidator = (testData) =>
            {
                return string.Empty;
            };

            var waitFrame = new DispatcherFrame();
            PropertyChanged += OnParentPropertyChanged;

            bool entryDone = false;
            vm.RequestClose += OnRequestClose;

            // Display the popup 
            CurrentPopupPage = page;
            IsPopupOpen = true;
            try { Dispatcher.PushFrame(waitFrame); }
            finally { PropertyChanged -= OnParentPropertyChanged; }
            return entryDone;

            // Local helpers (as above): a saved popup replaces this branch's references.
            void OnParentPropertyChanged(object sender, PropertyChangedEventArgs e)
            {
                if (e.PropertyName == nameof(IsPopupOpen) && !IsPopupOpen)
                    waitFrame.Continue = false;
            }

            void OnRequestClose(object s, BBDetailResultEventArgs e)
            {
                // A save removes every entry for this branch from p_Col and appends the popup's
                // list, changing the shared list in place. A cancel leaves p_Col untouched and
                // returns false.
                entryDone = e.IsSaved;
                if (e.IsSaved && p_Col != null)
                {
                    p_Col.RemoveAll(udtRef => udtRef.tmpBranchCode == p_BranchCode);
                    if (e.BBDetails != null) p_Col.AddRange(e.BBDetails);
                }
                ClosePopup();
                waitFrame.Continue = false;
            }
        }

        /// <summary>
        /// validate and update the bill reference for all branches
        /// </summary>
        private bool showBBDetailsBranchwise()
        {
            // Starts true and becomes false if any popup is not saved, but the later popups in the
            // same run are still shown.
            bool isConfirmed = true;  
            double refValue;
            refValue = (DrCr == "D" ? -1 : 1) * (double.TryParse(OpBal, out double opBal) ? opBal : 0.0);
            // A user branch of 0 takes the all-branches path below; any other value limits the
            // work to that one branch.
            long userBranch = MasterHelper.getBranchCodeForCurUser();

            if (_bbDetailsData == null)
            {
                // Makes sure a list exists so getUpdatedBillReferences can add to it in place.
                _bbDetailsData = new List<BillByBillDetDto>();
            }

            if (userBranch == 0)
            {
                if (_opBalsBranchwise.Count != 0)  // this should mean BranchwiseBalReq = "Y"
                {
                    // Stale branches are pruned first so no popup sees references of a removed
                    // branch.
                    deleteBranchIfBranchDoesNotExist();

                    double totalBranchRefValue = 0;
                    foreach (var branchLine in _opBalsBranchwise)
                    {
                        totalBranchRefValue += branchLine.BaseCurOpBal;

                        // Opens one popup per branch row, in list order, each with that branch's
                        // signed balance.
                        if (!getUpdatedBillReferences(_bbDetailsData, branchLine.BaseCurOpBal, branchLine.tmpBranchCode))
                        {
                            isConfirmed = false;
                        }
                    }
                    // What is left after the branch balances belongs to branch 0. A credit balance
                    // of 1000 with branch rows of 600 and 300 leaves 100 for branch 0; rows
                    // totalling exactly 1000 leave 0.
                    refValue -= totalBranchRefValue;

                    // A zero remainder still opens the branch 0 popup when branch 0 references
                    // already exist, so they can be changed.
                    bool isBc0AddedInBill = _bbDetailsData.Exists(r => r.tmpBranchCode == 0);

                    // run when refvalue is non-zero OR when bc0 is added when refvalue = 0
                    if ((refValue != 0 || isBc0AddedInBill) &&
                        !getUpdatedBillReferences(_bbDetailsData, refValue, 0))
                    {
                        isConfirmed = false;
                    }
                }
                else
                {
                    // Without branch rows, every reference is moved to branch 0 and edited in one
                    // popup. With a zero balance the popup opens only if references exist;
                    // otherwise nothing is shown and the result stays true.
                    if (!CommonFnc.IfZero(Math.Abs(refValue)))
                    {
                        // remove branchcode attached if user has reduced opbal after adding branch cde
                        foreach (var entryLine in _bbDetailsData)
                        {
                            entryLine.tmpBranchCode = 0;
                        }

                        if (!getUpdatedBillReferences(_bbDetailsData, refValue, 0))
                        {
                            isConfirmed = false;
                        }
                    }
                    else if (_bbDetailsData.Count > 0 && !getUpdatedBillReferences(_bbDetailsData, refValue, 0))
                    {
                        // user had entered bill refs before and opbal is now 0
                        isConfirmed = false;
                    }
                }
            }
            else
            {
                // A user tied to a branch edits only that branch's references; other branches'
                // entries in the list are not touched.
                if (!CommonFnc.IfZero(Math.Abs(refValue)))
                {
                    if (!getUpdatedBillReferences(_bbDetailsData, refValue, userBranch))
                    {
                        isConfirmed = false;
                    }
                }
                else
                {
                    // opening balance is zero: drop the references of the user's branch
                    _bbDetailsData.RemoveAll(r => r.tmpBranchCode == userBranch);
                }
            }

            return isConfirmed;
        }

        #region Collections
        /// <summary>
        /// Item sources for the form's choice lists. They are plain auto-properties with no change
        /// notification, so a binding keeps the old instance if a whole collection is replaced
        /// after binding instead of being edited in place.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<string> LedgerTypes { get; set; }
        public System.Collections.ObjectModel.ObservableCollection<string> Groups { get; set; }
        public System.Collections.ObjectModel.ObservableCollection<string> Categories { get; set; }
        public System.Collections.ObjectModel.ObservableCollection<string> CountryList { get; set; }
        public System.Collections.ObjectModel.ObservableCollection<string> States { get; set; }
        public System.Collections.ObjectModel.ObservableCollection<string> DealerTypes { get; set; }
        public System.Collections.ObjectModel.ObservableCollection<string> FillingFreq { get; set; }
        public System.Collections.ObjectModel.ObservableCollection<string> BillOptions { get; set; }
        public System.Collections.ObjectModel.ObservableCollection<string> MSMETypeItems { get; set; }
        public System.Collections.ObjectModel.ObservableCollection<string> DefaultTypeItems { get; set; }
        #endregion

        #region Shared Validation Methods

        /// <summary>
        /// Validates Account Name
        /// </summary>
        public bool validateAccName(bool showMessage = false)
        {
            // While validation is suppressed every name passes unchecked and PrintName is not
            // refreshed.
            if (_suppressValidation)
            {
                return true;
            }

            // Basic validation
            if (string.IsNullOrWhiteSpace(AccName))
            {
                // _isShowingMessage is set around each warning, so a validation reached again
                // while ShowWarning is still running returns its result without a second warning.
                if (showMessage && !_isShowingMessage)
                {
                    _isShowingMessage = true;
                    PopupService.Instance.ShowWarning("Validation", "Master name is blank", null);
                    _isShowingMessage = false;
                }
                return false;
            }

            // Validate against data source
            if (!validateAgainstDataSource(
                AccName,
                _oldAccName
            ))
            {
                if (showMessage && !_isShowingMessage)
                {
                    _isShowingMessage = true;
                    PopupService.Instance.ShowWarning("Validation", "Master name already exists", null);
                    _isShowingMessage = false;
                }
                return false;
            }

            // Name and alias are compared trimmed and case-insensitively, so "ABC " and "abc"
            // count as the same.
            if (!string.IsNullOrWhiteSpace(Alias))
            {
                if (string.Equals(AccName?.Trim(), Alias?.Trim(), StringComparison.OrdinalIgnoreCase))
                {
                    if (showMessage && !_isShowingMessage)
                    {
                        _isShowingMessage = true;
                        PopupService.Instance.ShowWarning("Validation", "Account Name and Alias cannot be the same.", null);
                        _isShowingMessage = false;
                    }
                    return false;
                }
            }

            // Auto-fill PrintName if changed
            if (AccName != _lastValidatedAccName)
            {
                PrintName = AccName;
                _lastValidatedAccName = AccName;
            }

            // Command availability is refreshed only on success.
            raiseCanExecuteChanged();
            return true;
        }

        /// <summary>
        /// Validates Alias
        /// </summary>
        public bool validateAlias(bool showMessage = false)
        {
            if (_suppressValidation)
            {
                return true;
            }

            // With no account name the alias is not checked at all and passes.
            if (string.IsNullOrWhiteSpace(AccName))
            {
                return true;
            }

            if (!string.IsNullOrWhiteSpace(Alias))
            {
                if (string.Equals(Alias?.Trim(), AccName?.Trim(), StringComparison.OrdinalIgnoreCase))
                {
                    if (showMessage && !_isShowingMessage)
                    {
                        _isShowingMessage = true;
                        PopupService.Instance.ShowWarning("Validation", "Account Name and Alias cannot be the same.", null);
                        _isShowingMessage = false;
                    }
                    // The clashing alias is cleared whether or not a message was shown.
                    Alias = "";
                    return false;
                }

                // Uses the same duplicate check as the name, with _oldAlias as the previous value.
                if (!validateAgainstDataSource(
                    Alias,
                    _oldAlias
                ))
                {
                    if (showMessage && !_isShowingMessage)
                    {
                        _isShowingMessage = true;
                        PopupService.Instance.ShowWarning("Validation", "Alias already exists", null);
                        _isShowingMessage = false;
                    }
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Validates a name against the data source (duplicate check)
        /// </summary>
        private bool validateAgainstDataSource(string name, string oldName)
        {
            // Shared validation: master name rules
            if (!_validatorService.validateMasterName(
                MasterConstants.ACC_MAST,
                name,
                oldName,
                _mode,
                0,
                out _,
                "Name"
            ))
            {
                // The shared rule check decides first, and its message is discarded because
                // callers show their own fixed text.
                return false;
            }

            // Customer-specific: duplicate check in database
            if (_masterService.nameOrAliasExists(
                name,
                MasterConstants.ACC_MAST,
                _accountCode
            ))
            {
                // The database check is given _accountCode along with the name and master type.
                return false;
            }

            return true;
        }
        #endregion

        private void SetupCommands()
        {
            SaveCommand = new RelayCommand(save);
            MoreDetCommand = new RelayCommand(moreDet);
            CheckDistanceCommand = new RelayCommand(checkDistance);
            RegulatoryCommand = new RelayCommand(regulatory);

            SaveImageCommand = new RelayCommand(saveImage);
            // The three image commands are enabled only while _isImageInDb is true at the time
            // CanExecute is queried.
            EnlargeImageCommand = new RelayCommand(
                execute: enlargeImage,
                canExecute: _ => _isImageInDb
            );
            ExtractImageCommand = new RelayCommand(
                 execute: extractImage,
                 canExecute: _ => _isImageInDb
            );

            DeleteImageCommand = new RelayCommand(
                 execute: deleteImage,
                 canExecute: _ => _isImageInDb
            );

            // The category command goes through ShowTagMasterSeries, so it also falls back to
            // ProcessNextValidationPopup when categories are not maintained.
            CheckGSTINCommand = new AsyncRelayCommand(validateGstNoAsync);
            OpenCategoryPopupCommand = new RelayCommand(() => ShowTagMasterSeries());
            OpenMultiAliasCommand = new RelayCommand(openMultiAlias);

        }


        private void showSuccessPopup(string title, string message)
        {
            PopupService.Instance.ShowMessageWithResult(
                type: MessageBoxType.Success,
                title: title,
                message: message,
                primaryButtonText: "Ok",
                secondaryButtonText: "Close",
                onResult: (result) =>
                {
                    // Only a result of 1 clears the form; any other result keeps the entered data.
                    if (result != 1)
                        return;
                    clearFields();
                }
            );
        }

        private void backCmdExecute(object? obj)
        {
            // Navigation is queued at Background priority so it runs after current input handling,
            // and it happens only when the command parameter is a DependencyObject.
            Application.Current.Dispatcher.InvokeAsync(() =>
            {
                if (obj is DependencyObject depObj)
                {
                    NavigationService.Instance.GoBack();
                }
            }, DispatcherPriority.Background);

        }

        #region Gstin Validation

        /// <summary>
        /// Validates GSTIN input.
        /// If valid:
        ///   - Normalizes to uppercase
        ///   - Returns True
        /// If invalid:
        ///   - Returns False
        /// </summary>
        public bool ValidateGSTIN()
        {
            // Blank input fails with no change. Any other text is uppercased in place and returns
            // true regardless of its length or format.
            if (string.IsNullOrWhiteSpace(Gstin_Pan))
            {
                return false;
            }

            Gstin_Pan = Gstin_Pan.ToUpper();
            return true;
        }

        /// <summary>
        /// The flag is read again on every get, so the value follows the feature gate's current
        /// state.
        /// </summary>
        public bool ShowGstinFetch => FeatureGate.IsEnabled("BMG_GSTIN_VALIDATION_SEARCH");

        /// <summary>
        /// Called when Gstin_Pan property changes.
        /// Validates the GSTIN once it has 15 characters.
        /// </summary>
        private void tryAutoValidateGSTIN()
        {
            // A check already queued or running, suppressed validation, or the fetch feature being
            // off each skip the check.
            if (_isAutoValidatingGSTIN) return;
            if (_suppressValidation) return;
            if (!FeatureGate.IsEnabled("BMG_FETCH_COMPANY_PARTY_GSTIN")) return;

            // Reads the backing field directly and normalises it, so lower-case input with
            // surrounding spaces still counts as 15 characters once trimmed.
            string trimmed = (gstin_pan ?? string.Empty).Trim().ToUpper();

            if (trimmed.Length != 15)
            {
                // Reset so re-entering same GSTIN re-triggers
                _lastAutoValidatedGstin = "";
                return;
            }

            // Skip if GSTIN hasn't changed since last validation
            if (trimmed == _lastAutoValidatedGstin) return;

            // The flag is raised before queuing, so changes that arrive before the queued check
            // runs are ignored; finally clears it either way.
            _isAutoValidatingGSTIN = true;
            var dispatcher = Application.Current?.Dispatcher;
            // Without an application dispatcher the check runs synchronously and without the wait
            // cursor.
            if (dispatcher == null)
            {
                try
                {
                    // The GSTIN is remembered only when the check succeeds, so a failed value is
                    // tried again on its next change.
                    if (runAutoGSTINValidation(trimmed))
                        _lastAutoValidatedGstin = trimmed;
                }
                finally
                {
                    _isAutoValidatingGSTIN = false;
                }
                return;
            }

            dispatcher.BeginInvoke(new Action(() =>
            {
                // The cursor goes back to whatever was set before, even if the check throws.
                var original = Mouse.OverrideCursor;
                Mouse.OverrideCursor = Cursors.Wait;
                try
                {
                    if (runAutoGSTINValidation(trimmed))
                        _lastAutoValidatedGstin = trimmed;
                }
                finally
                {
                    Mouse.OverrideCursor = original;
                    _isAutoValidatingGSTIN = false;
                }
            }), DispatcherPriority.Background);
        }

        #endregion
    }
}
