/*
 * Backs a dialog that sets or removes a bank clearing date for one voucher entry or for a batch of
 * selected entries. A caller first fills it through SetData or SetDataMultiple. These decide from
 * the incoming clearing date whether the entry is already cleared, pre-fill the date and
 * checkboxes, apply any data-freeze lock and then recompute which controls are shown. The
 * ClearEntry and ClearAllEntriesOnVchDate setters keep the visibility flags in step as the user
 * edits. OkCommand validates the chosen date, writes it per entry through a reflective
 * UpdateClearingDate call, forwards each change to the data-sync routines, and raises RequestClose
 * with true on success.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Presentation.Commands;
using Presentation.Helpers;
using Presentation.Services;
using Controller.BusyObjects;
using Controller.Constants;

namespace Presentation.ViewModels
{
    public class FrmClrDateViewModel : INotifyPropertyChanged
    {
        // Multiple items lists for processing
        private List<long> _multiVchCodes;
        /// <summary>
        /// These lists are parallel: position i in each describes the same selected entry.
        /// okExecute walks them by the count of _multiVchCodes, and any other list that is null or
        /// shorter falls back to a single-entry property or zero for that position. They hold the
        /// caller's list instances as passed, not copies.
        /// </summary>
        private List<long> _multiAccCodes;
        private List<long> _multiSrNos;
        private List<int> _multiTypes;
        private List<DateTime> _multiVchDates;
        private List<string> _multiVchNos;
        private List<int> _multiVmTypes;
        private List<long> _multiVchSeriesCodes;

        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        #region RequestClose
        /// <summary>
        /// Raised with true after the clearing date has been written, and with false from the back
        /// button, so the host can tell a save from a cancel.
        /// </summary>
        public event EventHandler<bool> RequestClose;
        #endregion

        #region TopMenu
        public System.Collections.ObjectModel.ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }
        #endregion

        #region Voucher Data Properties
        public long VchCode { get; set; }
        public long AccCode { get; set; }
        public long SrNo { get; set; }
        public int Type { get; set; }
        public long BankCode { get; set; }
        public int VMType { get; set; }
        public long VchSeriesCode { get; set; }
        public string VchNo { get; set; }
        public long OldVchCode { get; set; }
        public DateTime EntryDate { get; set; }
        /// <summary>
        /// The clearing date the entry arrived with. okExecute starts from this value, so when the
        /// date is locked by a freeze the stored date is written back unchanged.
        /// </summary>
        public DateTime OrigClearingDate { get; set; }
        /// <summary>
        /// Reset to false by initializeDefaults and by a failed date check, and set to true only
        /// after the database update loop or single update has run.
        /// </summary>
        public bool EntryDone { get; set; }
        #endregion

        #region Multiple Selection Properties
        public bool IsMultipleSelection { get; set; }
        #endregion

        #region Clearing Entry Properties
        private bool _clearEntry;
        /// <summary>
        /// The setter recomputes visibility only when the value actually changes. SetData and
        /// SetDataMultiple therefore call updateVisibility themselves, because ClearEntry is
        /// already true from the defaults.
        /// </summary>
        public bool ClearEntry
        {
            get => _clearEntry;
            set
            {
                if (_clearEntry != value)
                {
                    _clearEntry = value;
                    OnPropertyChanged();
                    updateVisibility();
                }
            }
        }

        private bool _clearAllEntriesOnVchDate;
        /// <summary>
        /// Checking this hides the single clearing date, since each entry is then cleared on its
        /// own voucher date. Unchecking shows it again, but only while the option itself is
        /// visible.
        /// </summary>
        public bool ClearAllEntriesOnVchDate
        {
            get => _clearAllEntriesOnVchDate;
            set
            {
                if (_clearAllEntriesOnVchDate != value)
                {
                    _clearAllEntriesOnVchDate = value;
                    OnPropertyChanged();
                    updateClearOnVchDateVisibility();
                }
            }
        }

        private DateTime _clearingDate;
        public DateTime ClearingDate
        {
            get => _clearingDate;
            set { _clearingDate = value; OnPropertyChanged(); }
        }

        private bool _clearFullVoucher;
        public bool ClearFullVoucher
        {
            get => _clearFullVoucher;
            set { _clearFullVoucher = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// Also raises a change for ClearFullVoucherCaption, because that caption is computed from
        /// this flag and has no setter of its own to notify the view.
        /// </summary>
        private bool _isVoucherReconciled;
        public bool IsVoucherReconciled
        {
            get => _isVoucherReconciled;
            set
            {
                _isVoucherReconciled = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(ClearFullVoucherCaption));
            }
        }

        public string ClearFullVoucherCaption
        {
            get
            {
                return _isVoucherReconciled ? "Unclear Full Voucher" : "Clear Full Voucher";
            }
        }
        #endregion

        #region Visibility Properties
        /// <summary>
        /// All visibility and edit flags start true. SetData, SetDataMultiple and updateVisibility
        /// narrow them once the entry's state is known.
        /// </summary>
        private bool _showClearEntry = true;
        public bool ShowClearEntry
        {
            get => _showClearEntry;
            set { _showClearEntry = value; OnPropertyChanged(); }
        }

        private bool _showClearAllOnVchDate = true;
        public bool ShowClearAllOnVchDate
        {
            get => _showClearAllOnVchDate;
            set { _showClearAllOnVchDate = value; OnPropertyChanged(); }
        }

        private bool _showClearingDate = true;
        public bool ShowClearingDate
        {
            get => _showClearingDate;
            set { _showClearingDate = value; OnPropertyChanged(); }
        }

        private bool _showClearFullVoucher = true;
        public bool ShowClearFullVoucher
        {
            get => _showClearFullVoucher;
            set { _showClearFullVoucher = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// Set false only when an existing clearing date falls on or before the freeze date.
        /// okExecute then skips its entry-date and freeze checks and keeps OrigClearingDate as the
        /// date to write.
        /// </summary>
        private bool _clearingDateCanBeChanged = true;
        public bool ClearingDateCanBeChanged
        {
            get => _clearingDateCanBeChanged;
            set { _clearingDateCanBeChanged = value; OnPropertyChanged(); }
        }

        private bool _clearEntryCanBeChanged = true;
        public bool ClearEntryCanBeChanged
        {
            get => _clearEntryCanBeChanged;
            set { _clearEntryCanBeChanged = value; OnPropertyChanged(); }
        }

        private string _freezeMessage;
        public string FreezeMessage
        {
            get => _freezeMessage;
            set { _freezeMessage = value; OnPropertyChanged(); }
        }
        #endregion

        #region Commands
        public bool IsPopupMode { get; set; }
        public ICommand OkCommand { get; }
        #endregion

        /// <summary>
        /// OkCommand must exist before the view binds, and initializeDefaults runs last. Its
        /// ClearEntry assignment fires updateVisibility while IsVoucherReconciled is still false.
        /// </summary>
        public FrmClrDateViewModel()
        {
            OkCommand = new RelayCommand(okExecute);
            initializeTopMenu();
            initializeDefaults();
        }

        #region Set Data Methods

        /// <summary>
        /// Loads one entry into the dialog and derives its starting state. A clearing date equal to
        /// DateTime.MinValue marks the entry as uncleared. In that case the Clear Entry checkbox is
        /// hidden, the date is pre-filled and ClearFullVoucher defaults from the voucher type.
        /// Otherwise the existing date is shown and may be locked by the data freeze. The optional
        /// oldVchCode is passed on unchanged to UpdateClearingDate in the single-entry save.
        /// </summary>
        public void SetData(long vchCode, long accCode, long srNo, int type, long bankCode, int vmType,
                           long vchSeriesCode, string vchNo, DateTime entryDate, DateTime clearingDate,
                           long oldVchCode = 0)
        {
            VchCode = vchCode;
            AccCode = accCode;
            SrNo = srNo;
            Type = type;
            BankCode = bankCode;
            VMType = vmType;
            VchSeriesCode = vchSeriesCode;
            OldVchCode = oldVchCode;
            VchNo = vchNo ?? "";
            EntryDate = entryDate;
            OrigClearingDate = clearingDate;
            ShowClearAllOnVchDate = false; // No multiple items in single selection

            // Determine state based on clearing date
            bool isNotCleared = clearingDate == DateTime.MinValue || clearingDate == default(DateTime);
            IsVoucherReconciled = !isNotCleared;

            if (isNotCleared)
            {
                // Not cleared: "Clear Entry" checked, clearing date pre-selected, "Clear Full Voucher"
                ClearEntry = true;
                ShowClearEntry = false; // Hide "Clear Entry" checkbox for uncleared
                // Set clearing date - use entry date, but not before the beginning date
                DateTime clearingDateToUse = (EntryDate < CompSettings.BegDate) ? CompSettings.BegDate : EntryDate;
                ClearingDate = clearingDateToUse;
                // Clear Full Voucher checked by default for invoice vouchers
                ClearFullVoucher = isInvoiceVoucher(vmType);
            }
            else
            {
                // Cleared: "Clear Entry" checked, existing clearing date, "Unclear Full Voucher"
                ClearEntry = true;
                ShowClearEntry = true;
                ClearingDate = clearingDate;
                ClearFullVoucher = isInvoiceVoucher(vmType);
                
                // Check if data has been freezed upto clearDate
                try
                {
                    // The freeze settings are read through dynamic binding. Any failure while
                    // reading them is swallowed, which leaves the date and checkbox editable.
                    dynamic comp = BusyObj.comp;
                    bool dataFreezed = (bool)comp.FreezConfig.DataFreezed;
                    if (dataFreezed)
                    {
                        DateTime freezeDate = (DateTime)comp.FreezConfig.FreezeDate;
                        
                        // Only an existing date on or before the freeze date locks both the date
                        // and the checkbox.
                        if (clearingDate <= freezeDate)
                        {
                            // The freeze date is shown as day-month-year in the message the view
                            // displays beside the locked fields.
                            string msg = "Can't change this field as data has been freezed upto " + freezeDate.ToString("dd-MM-yyyy");
                            ClearingDateCanBeChanged = false;
                            ClearEntryCanBeChanged = false;
                            FreezeMessage = msg;
                        }
                    }
                }
                catch { }
            }

            // Needed because the ClearEntry assignment above does not change the value and so does
            // not refresh visibility for the newly set IsVoucherReconciled.
            updateVisibility();
        }

        /// <summary>
        /// Loads a batch of entries that share one bank and one incoming clearing date. The first
        /// entry's values fill the single-entry properties used for the date check in okExecute,
        /// and the first voucher type alone decides the ClearFullVoucher default.
        /// ShowClearAllOnVchDate is not forced off here, unlike in SetData, so the per-voucher-date
        /// option stays available.
        /// </summary>
        public void SetDataMultiple(
            List<long> vchCodes, List<long> accCodes, List<long> srNos, List<int> types,
            List<DateTime> vchDates, List<string> vchNos, List<int> vmTypes, List<long> vchSeriesCodes,
            long bankCode, DateTime clearingDate)
        {
            // Store multiple voucher data
            _multiVchCodes = vchCodes;
            _multiAccCodes = accCodes;
            _multiSrNos = srNos;
            _multiTypes = types;
            _multiVchDates = vchDates;
            _multiVchNos = vchNos;
            _multiVmTypes = vmTypes;
            _multiVchSeriesCodes = vchSeriesCodes;

            // Must be set before updateVisibility runs below, because that method only shows the
            // clear-all-on-voucher-date option in multiple-selection mode.
            IsMultipleSelection = true;
            BankCode = bankCode;
            OrigClearingDate = clearingDate; // Keep for reference, but use ClearingDate property for actual value

            // Set first values for backward compatibility
            if (vchCodes != null && vchCodes.Count > 0)
            {
                VchCode = vchCodes[0];
                AccCode = accCodes != null && accCodes.Count > 0 ? accCodes[0] : 0;
                SrNo = srNos != null && srNos.Count > 0 ? srNos[0] : 0;
                Type = types != null && types.Count > 0 ? types[0] : 0;
                EntryDate = vchDates != null && vchDates.Count > 0 ? vchDates[0] : DateTime.MinValue;
                VchNo = vchNos != null && vchNos.Count > 0 ? (vchNos[0] ?? "") : "";
            }

            // Determine state based on clearing date
            bool isNotCleared = clearingDate == DateTime.MinValue || clearingDate == default(DateTime);
            IsVoucherReconciled = !isNotCleared;

            // An empty or null type list gives zero, and zero is not one of the codes
            // isInvoiceVoucher accepts, so ClearFullVoucher then starts unchecked.
            int vmType = vmTypes != null && vmTypes.Count > 0 ? vmTypes[0] : 0;

            if (isNotCleared)
            {
                // Not cleared: "Clear Entry" checked, clearing date pre-selected, "Clear Full Voucher"
                ClearEntry = true;
                ShowClearEntry = false; // Hide "Clear Entry" checkbox for uncleared
                // Set clearing date - use entry date, but not before the beginning date
                DateTime clearingDateToUse = (EntryDate < CompSettings.BegDate) ? CompSettings.BegDate : EntryDate;
                ClearingDate = clearingDateToUse;
                // Clear Full Voucher checked by default for invoice vouchers
                ClearFullVoucher = isInvoiceVoucher(vmType);
            }
            else
            {
                // Cleared: "Clear Entry" checked, existing clearing date, "Unclear Full Voucher"
                ClearEntry = true;
                ShowClearEntry = true;
                ClearingDate = clearingDate;
                ClearFullVoucher = isInvoiceVoucher(vmType);

                // Check if data has been freezed upto clearDate
                try
                {
                    dynamic comp = BusyObj.comp;
                    bool dataFreezed = (bool)comp.FreezConfig.DataFreezed;
                    if (dataFreezed)
                    {
                        DateTime freezeDate = (DateTime)comp.FreezConfig.FreezeDate;
                        if (clearingDate <= freezeDate)
                        {
                            string msg = "Can't change this field as data has been freezed upto " + freezeDate.ToString("dd-MM-yyyy");
                            ClearingDateCanBeChanged = false;
                            ClearEntryCanBeChanged = false;
                            FreezeMessage = msg;
                        }
                    }
                }
                catch { }
            }

            updateVisibility();
        }
        #endregion

        #region Helper Methods
        /// <summary>
        /// Returns true for voucher type codes 2 through 13 and for 26, 27 and 31. The result only
        /// sets the starting value of ClearFullVoucher.
        /// </summary>
        private bool isInvoiceVoucher(int vmType)
        {
            // Check if voucher type is an invoice type
            return vmType == 9 || vmType == 2 || vmType == 3 ||
                   vmType == 10 || vmType == 11 || vmType == 4 ||
                   vmType == 6 || vmType == 5 || vmType == 12 ||
                   vmType == 13 || vmType == 7 || vmType == 8 ||
                   vmType == 26 || vmType == 27 || vmType == 31;
        }

        /// <summary>
        /// Checks, before anything is written, every voucher date that the
        /// clear-all-on-voucher-date loop would actually use. It skips the same unset or
        /// pre-beginning dates that the loop skips. The first date outside the current financial
        /// year, or on or before the freeze date, shows a message and returns false. A null list
        /// passes.
        /// </summary>
        private bool vchDatesValidForClearing()
        {
            if (_multiVchDates == null)
                return true;
            foreach (DateTime d in _multiVchDates)
            {
                if (d == DateTime.MinValue || d < CompSettings.BegDate)
                    continue;
                string msg;
                if (!CommonFunctions.ValidDateInCurFY(d, "Clearing Date", out msg))
                {
                    PopupService.Instance.ShowInfo("Invalid Date", msg);
                    return false;
                }
                // As elsewhere, a failure while reading the freeze settings is ignored, so only
                // the financial-year check applies to that date.
                try
                {
                    dynamic comp = BusyObj.comp;
                    if ((bool)comp.FreezConfig.DataFreezed && d <= (DateTime)comp.FreezConfig.FreezeDate)
                    {
                        PopupService.Instance.ShowInfo("Invalid Clearing Date !", "Clearing date can not be same or before the freezing date.");
                        return false;
                    }
                }
                catch { }
            }
            return true;
        }

        /// <summary>
        /// Builds the single top-bar entry whose back button closes the dialog without saving.
        /// </summary>
        private void initializeTopMenu()
        {
            TopMenu = new System.Collections.ObjectModel.ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText = "Feed Clearing Date",
                    UsedForListing = false,
                    ShowStarButton = false,
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(backCommandExecute)
                }
            };
        }

        private void backCommandExecute(object obj)
        {
            // Close modal when back button is clicked
            RequestClose?.Invoke(this, false);
        }

        /// <summary>
        /// Assigning ClearEntry true here is the first change from the field's false default, so it
        /// triggers updateVisibility. ClearingDate starts unset until SetData or SetDataMultiple
        /// supplies one.
        /// </summary>
        private void initializeDefaults()
        {
            ClearEntry = true;
            ClearAllEntriesOnVchDate = false;
            ClearingDate = DateTime.MinValue; // Will be set when data is set
            ClearFullVoucher = false;
            EntryDone = false;
        }

        /// <summary>
        /// Chooses the shown controls from three states. An uncleared entry shows the date and
        /// full-voucher option. A cleared entry being re-cleared shows the date and hides the
        /// full-voucher option. A cleared entry being uncleared hides the date and shows the
        /// full-voucher option. The clear-all-on-voucher-date option is touched only in
        /// multiple-selection mode.
        /// </summary>
        private void updateVisibility()
        {
            if (!IsVoucherReconciled)
            {
                // Not cleared - show clearing date and clear full voucher
                ShowClearingDate = true;
                ShowClearFullVoucher = true;
                if (IsMultipleSelection)
                {
                    ShowClearAllOnVchDate = true;
                }
                return;
            }

            // Cleared items
            if (ClearEntry)
            {
                ShowClearingDate = true;
                ShowClearFullVoucher = false; // Hide when clearing entry again
                if (IsMultipleSelection)
                {
                    ShowClearAllOnVchDate = true;
                }
            }
            else
            {
                // Unclear entry - hide clearing date, show Clear Full Voucher
                ShowClearingDate = false;
                ShowClearFullVoucher = true;
                if (IsMultipleSelection)
                {
                    ShowClearAllOnVchDate = false;
                }
            }
        }

        /// <summary>
        /// Acts only while the clear-all option is visible, so toggling it in single-entry mode,
        /// where SetData hides it, leaves the date field alone.
        /// </summary>
        private void updateClearOnVchDateVisibility()
        {
            if (!ShowClearAllOnVchDate)
                return;

            // If "Clear All Entries on Vch Date" is checked, each voucher date is used and the clearing date is hidden
            if (ClearAllEntriesOnVchDate)
            {
                ShowClearingDate = false;
                // Don't clear ClearingDate value - keep it in case user unchecks later
            }
            else
            {
                ShowClearingDate = true;
            }
        }
        #endregion

        #region Command Handlers
        /// <summary>
        /// Validates and saves. clearDate starts as OrigClearingDate and is replaced by the edited
        /// date only when every check passes. An uncleared choice writes 0d to the database instead
        /// of a date. In multiple-selection mode each entry is written in turn and the method
        /// returns early, while in single mode one write is made. Sync failures are ignored per
        /// entry. An exception from UpdateClearingDate reaches the outer catch, which shows an
        /// error and leaves the dialog open, possibly with earlier batch entries already written.
        /// </summary>
        private void okExecute(object obj)
        {
            DateTime clearDate = OrigClearingDate;
            bool isValidEntry = true;
            bool isUncleared;

            // Validate clearing date if ClearEntry is checked or not shown
            if ((ShowClearEntry && ClearEntry) || !ShowClearEntry)
            {
                DateTime clearingDateToUse = ClearingDate;
                // Returns at once, without touching EntryDone, when no date has been chosen.
                if (clearingDateToUse == DateTime.MinValue || clearingDateToUse == default(DateTime))
                {
                    PopupService.Instance.ShowInfo("Invalid Date", "Please enter a valid clearing date.");
                    return;
                }

                string msg;
                // ValidDateInCurFY supplies the message text. A failure here is only recorded, so
                // the later checks are skipped and the method returns before any write.
                if (!CommonFunctions.ValidDateInCurFY(clearingDateToUse, "Clearing Date", out msg))
                {
                    PopupService.Instance.ShowInfo("Invalid Date", msg);
                    isValidEntry = false;
                }

                // Check clearing date can be changed and validate all date constraints
                // This check runs regardless of ClearAllEntriesOnVchDate checkbox
                if (isValidEntry && ClearingDateCanBeChanged)
                {
                    // Check if clearing date is before entry date
                    if (clearingDateToUse < EntryDate)
                    {
                        PopupService.Instance.ShowInfo("Invalid Clearing Date !", "Clearing date can not be before the entry date.");
                        isValidEntry = false;
                        EntryDone = false;
                    }
                    else
                    {
                        // Check if clearing date is same or before freezing date
                        try
                        {
                            dynamic comp = BusyObj.comp;
                            bool dataFreezed = (bool)comp.FreezConfig.DataFreezed;
                            if (dataFreezed)
                            {
                                DateTime freezeDate = (DateTime)comp.FreezConfig.FreezeDate;
                                
                                // Equality is rejected as well, so a date that matches the freeze
                                // date is refused.
                                if (clearingDateToUse <= freezeDate)
                                {
                                    PopupService.Instance.ShowInfo("Invalid Clearing Date !", "Clearing date can not be same or before the freezing date.");
                                    isValidEntry = false;
                                    EntryDone = false;
                                }
                            }
                        }
                        catch { }
                        
                        if (isValidEntry)
                        {
                            clearDate = clearingDateToUse;
                        }
                    }
                }
            }
            else if (ShowClearEntry && !ClearEntry)
            {
                // Unclear case - set clear date to 30-Dec-1899
                clearDate = new DateTime(1899, 12, 30);
            }

            // True only when the checkbox is visible and unchecked, which happens only for an
            // entry that was already cleared.
            isUncleared = (ShowClearEntry && !ClearEntry);

            if (!isValidEntry)
                return;

            // Update clearing date in database for all items
            try
            {
                // UpdateClearingDate is called by name through reflection, so its argument order
                // and types must match what the invoked method takes. Codes are narrowed to int
                // and the type to short before the call.
                object ms = BusyObj.fi1;
                object dateToUpdate;

                // Handle multiple items if IsMultipleSelection is true
                if (IsMultipleSelection && _multiVchCodes != null && _multiVchCodes.Count > 0)
                {
                    // Running the date check before the loop means a single bad voucher date stops
                    // the whole batch before anything is written.
                    if (!isUncleared && ClearAllEntriesOnVchDate && !vchDatesValidForClearing())
                        return;
                    for (int i = 0; i < _multiVchCodes.Count; i++)
                    {
                        // Determine date to update based on ClearAllEntriesOnVchDate
                        object dateToUpdateForItem;
                        if (isUncleared)
                        {
                            // 0d is the value written to remove a clearing date, and the same
                            // value goes to the sync routines for a batch entry.
                            dateToUpdateForItem = 0d;
                        }
                        else if (ClearAllEntriesOnVchDate)
                        {
                            // Clear all entries on selected vch date - use the voucher date for this item
                            DateTime vchDate = _multiVchDates != null && i < _multiVchDates.Count ? _multiVchDates[i] : DateTime.MinValue;
                            if (vchDate == DateTime.MinValue || vchDate < CompSettings.BegDate)
                            {
                                // An entry with no usable voucher date is left unchanged, yet the
                                // batch still reports success and closes.
                                continue; // Skip if no valid date
                            }
                            dateToUpdateForItem = vchDate;
                        }
                        else
                        {
                            dateToUpdateForItem = clearDate;
                        }

                        long vchCode = _multiVchCodes[i];
                        // Missing list positions fall back to the first entry's account and type
                        // but to zero for serial number, voucher type and series. A zero series
                        // code skips the branch-sync path below.
                        long accCode = _multiAccCodes != null && i < _multiAccCodes.Count ? _multiAccCodes[i] : AccCode;
                        long srNo = _multiSrNos != null && i < _multiSrNos.Count ? _multiSrNos[i] : 0;
                        int type = _multiTypes != null && i < _multiTypes.Count ? _multiTypes[i] : Type;
                        string vchNo = _multiVchNos != null && i < _multiVchNos.Count ? (_multiVchNos[i] ?? "") : "";
                        int vmType = _multiVmTypes != null && i < _multiVmTypes.Count ? _multiVmTypes[i] : 0;
                        long vchSeriesCode = _multiVchSeriesCodes != null && i < _multiVchSeriesCodes.Count ? _multiVchSeriesCodes[i] : 0;
                        DateTime entryDateForItem = _multiVchDates != null && i < _multiVchDates.Count ? _multiVchDates[i] : EntryDate;

                        // Batch entries pass 0 where the single-entry call passes OldVchCode.
                        object[] parametersHL = { dateToUpdateForItem, (int)vchCode, (int)accCode, (int)srNo, (short)type, (int)BankCode, ClearFullVoucher, 0, vchNo };
                        ms.GetType().InvokeMember("UpdateClearingDate", System.Reflection.BindingFlags.InvokeMethod, null, ms, parametersHL, null);

                        // Handle DataSync updates (HO to BO or BO to HO)
                        try
                        {
                            // The sync routines are reached through dynamic binding, and every
                            // failure in them is swallowed so the database update for this entry
                            // still counts.
                            dynamic fi = BusyObj.fi1;
                            if (CompSettings.EnableDataSyncToHO)
                            {
                                // HO System - save to SyncedDataLog for BO to process
                                if ((bool)fi.CheckFromBOControlsForBankRecoInHOFlag)
                                {
                                    // Called only when the HO sync flag is on and the BO control
                                    // flag read from the same object is true. The date passed is
                                    // the one just written, so 0d for an uncleared entry.
                                    fi.SaveBankRecoEntriesInDataSync((short)8, (short)vmType, (short)type, (int)vchSeriesCode, entryDateForItem, vchNo, (int)srNo, (int)accCode, (int)BankCode, ClearFullVoucher, dateToUpdateForItem);
                                }
                            }
                            else if (CompSettings.EnableDataSyncToBO && vchSeriesCode != 0)
                            {
                                // BO System - push changes immediately to HO
                                int brCode = (int)(long)fi.GetBranchForVSCode((int)vchSeriesCode);
                                // A zero branch code means the series maps to no branch and
                                // nothing is sent.
                                if (brCode != 0)
                                {
                                    dynamic boObj = ((dynamic)BusyObj.ms).GetBranchMastData(brCode);
                                    bool dbPluginAccessSuccess = false;
                                    try { dbPluginAccessSuccess = (bool)boObj.UpdateBankRecoInBO; }
                                    catch { }

                                    // Sends when the branch data's UpdateBankRecoInBO flag is true
                                    // or when the voucher type code is 1. If reading that flag
                                    // fails, only the type code decides.
                                    if (dbPluginAccessSuccess || vmType == 1)
                                    {
                                        int tmpCode = 0;
                                        // TmpCode defaults to 0 when the branch data cannot supply
                                        // it.
                                        try { tmpCode = (int)(long)boObj.TmpCode; }
                                        catch { }
                                        fi.SendBankRecoEntries2BO((short)7, (short)vmType, (short)type, (int)vchSeriesCode, entryDateForItem, vchNo, (int)srNo, (int)accCode, (int)BankCode, ClearFullVoucher, dateToUpdateForItem, tmpCode);
                                    }
                                }
                            }
                        }
                        catch { }
                    }
                    
                    // Set EntryDone = true after successful update
                    EntryDone = true;
                    
                    // Close modal after successful update
                    RequestClose?.Invoke(this, true);
                    return;
                }

                // Single item processing (backward compatible)
                dateToUpdate = isUncleared ? (object)0d : (object)clearDate;

                object[] parameters = { dateToUpdate, (int)VchCode, (int)AccCode, (int)SrNo, (short)Type, (int)BankCode, ClearFullVoucher, (int)OldVchCode, VchNo };
                ms.GetType().InvokeMember("UpdateClearingDate", System.Reflection.BindingFlags.InvokeMethod, null, ms, parameters, null);
                
                // Handle DataSync updates for single item
                try
                {
                    dynamic fi = BusyObj.fi1;
                    if (CompSettings.EnableDataSyncToHO)
                    {
                        // HO System - save to SyncedDataLog for BO to process
                        if ((bool)fi.CheckFromBOControlsForBankRecoInHOFlag)
                        {
                            // Unlike the batch path, this passes clearDate rather than the value
                            // written, so an uncleared entry sends the fixed date assigned above
                            // instead of 0d.
                            fi.SaveBankRecoEntriesInDataSync((short)8, (short)VMType, (short)Type, (int)VchSeriesCode, EntryDate, VchNo, (int)SrNo, (int)AccCode, (int)BankCode, ClearFullVoucher, clearDate);
                        }
                    }
                    else if (CompSettings.EnableDataSyncToBO && VchSeriesCode != 0)
                    {
                        // BO System - push changes immediately to HO
                        int brCode = (int)(long)fi.GetBranchForVSCode((int)VchSeriesCode);
                        if (brCode != 0)
                        {
                            // The branch master data is read through BusyObj.ms, while the update
                            // and sync calls go through BusyObj.fi1.
                            dynamic boObj = ((dynamic)BusyObj.ms).GetBranchMastData(brCode);
                            bool dbPluginAccessSuccess = false;
                            try { dbPluginAccessSuccess = (bool)boObj.UpdateBankRecoInBO; }
                            catch { }

                            if (dbPluginAccessSuccess || VMType == 1)
                            {
                                int tmpCode = 0;
                                try { tmpCode = (int)(long)boObj.TmpCode; }
                                catch { }
                                fi.SendBankRecoEntries2BO((short)7, (short)VMType, (short)Type, (int)VchSeriesCode, EntryDate, VchNo, (int)SrNo, (int)AccCode, (int)BankCode, ClearFullVoucher, clearDate, tmpCode);
                            }
                        }
                    }
                }
                catch { }
                
                // Set EntryDone = true after successful update
                EntryDone = true;
                
                // Close modal after successful update
                RequestClose?.Invoke(this, true);
            }
            catch (Exception ex)
            {
                // Reached for failures in the reflective UpdateClearingDate call or in reading
                // BusyObj.fi1. The dialog stays open and EntryDone is not set.
                PopupService.Instance.ShowError("Error", "Error saving clearing date: " + ex.Message);
            }
        }
        #endregion
    }
}
