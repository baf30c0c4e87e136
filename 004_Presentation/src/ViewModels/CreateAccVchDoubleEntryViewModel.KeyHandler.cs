/*
 * Partial view-model logic for the double-entry accounting voucher screen, answering the
 * IKeyHandler toolbar and keyboard commands. Modes are keyed on _inputMode, where 2 is Modify mode
 * and anything else is treated as entry mode 1. The commands for save, quit, copy, print, delete,
 * cancel, previous/next record and changing the voucher type all work on the same fields:
 * _vchType, _vchCode, _vchSeriesCode and the Entries grid. A _repeatData snapshot of the last
 * voucher feeds grid cell repetition and the next voucher number. After a save, a queue of print,
 * e-mail and SMS steps is built and handed out one step at a time through
 * AfterSaveActionRequested.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Interfaces;
using Controller.Registry;
using Controller.Services;
using Domain.Entities;
using Domain.Enums;
using Domain.Users.Core;
using Domain.Users.Policies;
using Newtonsoft.Json;
using Presentation.Helpers;
using Presentation.Services;
using Presentation.Views;

namespace Presentation.ViewModels
{
    public partial class CreateAccVchDoubleEntryViewModel : INotifyPropertyChanged, IKeyHandler
    {
        #region HELPER METHOD

        /// <summary>
        /// Copies the voucher now on screen into _repeatData, so repeatGridData and incrementVchNo
        /// work from it. Only two narration lines are kept. For example, "a\r\nb\nc" gives
        /// Narration1 "a" and Narration2 "b", and "c" is dropped. "\r\n" is listed first among the
        /// separators, so a CRLF counts as one break and not two. A null Date leaves the stored
        /// date as it was.
        /// </summary>
        private void updateRepeatVars()
        {
            _repeatData.VchSeriesName = SeriesName ?? "";
            _repeatData.VchNo = InvoiceNumber ?? "";
            _repeatData.STPTName = Type ?? "";

            if (_repeatData.VchOtherInfoDetails == null) _repeatData.VchOtherInfoDetails = new VchOtherInfoDTO();
            string[] n = (Narration ?? "").Split(new[] { "\r\n", "\r", "\n" }, StringSplitOptions.None);
            _repeatData.VchOtherInfoDetails.Narration1 = n.Length > 0 ? n[0] : "";
            _repeatData.VchOtherInfoDetails.Narration2 = n.Length > 1 ? n[1] : "";

            // The entry list is rebuilt from scratch rather than merged, so rows deleted from the
            // grid also leave the snapshot.
            _repeatData.AccEntries = new List<AccDetail>();
            foreach (var e in Entries)
            {
                _repeatData.AccEntries.Add(new AccDetail
                {
                    AccountName = e.AccountName ?? "",
                    ShortNar = e.ShortNarration ?? "",
                    InstrumentType = CommonFnc.instrumentStr2Type(e.InstType),
                    InstrumentNo = e.InstNo ?? ""
                });
            }

            if (Date.HasValue) _repeatData.Date = Date.Value;
        }

        /// <summary>
        /// Fills one empty cell of grid row `row` from the same row of the snapshot. It does
        /// nothing when either list is shorter than the row, or when the cell already holds
        /// non-blank text. Column indexes are fixed: 2 is the account, and 5 and 6 are the
        /// instrument type and number when instrument columns are shown.
        /// </summary>
        public void repeatGridData(int row, int col)
        {
            if (_repeatData.AccEntries == null || row < 0 || row >= Entries.Count) return;
            if (row >= _repeatData.AccEntries.Count) return;

            var src = _repeatData.AccEntries[row];
            var e = Entries[row];

            if (col == 2 && string.IsNullOrWhiteSpace(e.AccountName))
                e.AccountName = src.AccountName;

            if (ShowInstrumentColumns)
            {
                if (col == 5 && string.IsNullOrWhiteSpace(e.InstType))
                    e.InstType = CommonFnc.instrumentType2Str(src.InstrumentType, false);
                if (col == 6 && string.IsNullOrWhiteSpace(e.InstNo))
                    e.InstNo = src.InstrumentNo;
            }

            // Short narration moves left by two columns when the instrument columns are hidden.
            // For example, with ShowInstrumentColumns false, col 5 repeats the short narration
            // rather than the instrument type.
            int shortNarCol = ShowInstrumentColumns ? 7 : 5;
            if (col == shortNarCol && string.IsNullOrWhiteSpace(e.ShortNarration))
                e.ShortNarration = src.ShortNar;
        }

        /// <summary>
        /// Seeds _repeatData from the last saved voucher of this type. It is skipped in Modify
        /// mode.
        /// </summary>
        private void loadRepeatDataByVchType()
        {
            if (_inputMode == 2) return;
            try
            {
                InvoiceDTO result = null;
                bool found = false;
                List<long> seriesCodes = getSeriesForUserProfile(_vchType);
                if (seriesCodes != null && seriesCodes.Count > 0)
                {
                    // With series codes, the last voucher is searched across those series.
                    // Otherwise it is searched by voucher type alone.
                    result = _vchSeriesConfigService.getLastVchForFixSeriesCol(seriesCodes, true, false);
                    found = result != null;
                }
                else
                {
                    result = _vchSeriesConfigService.getLastVch(_vchType, true, false);
                    found = result != null;
                }
                if (found && result != null)
                {
                    _repeatData.VchSeriesName = result.VchSeriesName ?? "";
                    _repeatData.VchNo = result.VchNo ?? "";
                    _repeatData.STPTName = result.STPTName ?? "";
                    _repeatData.TranType = result.TranType;
                    _repeatData.tmpVchSeriesCode = result.tmpVchSeriesCode;
                    _repeatData.Date = result.Date;

                    // Other-info and entries are replaced only when the fetched voucher has them,
                    // so an empty result keeps the snapshot's earlier values.
                    if (result.VchOtherInfoDetails != null)
                        _repeatData.VchOtherInfoDetails = result.VchOtherInfoDetails;

                    if (result.AccEntries != null && result.AccEntries.Count > 0)
                        _repeatData.AccEntries = result.AccEntries;
                }
            }
            catch (Exception) { }
        }

        private List<long> getSeriesForUserProfile(short vchType)
        {
            return new List<long>();
        }

        /// <summary>
        /// Puts the number after the snapshot's VchNo into InvoiceNumber. It does nothing without a
        /// numbering config, and does nothing when NumberingType is 1, which is the automatic
        /// numbering handled by VchHelper.GenerateAutoVchNumber in changeVchType. An empty result
        /// leaves InvoiceNumber unchanged.
        /// </summary>
        public void incrementVchNo()
        {
            if (_vchNumbering == null) return;
            if (_vchNumbering.NumberingType == 1) return;
            string currVchNo = _repeatData.VchNo ?? "";

            string nextVchNo = getNextRG23DSrNo(currVchNo);
            if(!String.IsNullOrEmpty(nextVchNo))
                InvoiceNumber = nextVchNo;
        }
        /// <summary>
        /// Increments the leading run of digits and keeps any text after it. The whole string must
        /// first pass isNumeric, so "12A" or "-5" gives "". A worked case: "0012.5" has the run
        /// "0012" (length 4), which parses to 12, and the next value is "13". Two zeros are padded,
        /// then ".5" is appended, giving "0013.5". Any exception returns "".
        /// </summary>
        private string getNextRG23DSrNo(string p_LastRG23DSrNo)
        {
            try
            {
                string lastRG23CNumberPart = "";
                long lastRG23CNumberPartVal = 0;
                string nextRG23CNumberFullStr = "";
                int lastRG23CNumberPartLen = 0;
                if (!CommonFunctions.BlankStr(p_LastRG23DSrNo) && this.isNumeric(p_LastRG23DSrNo))
                {
                    for (int i = 0; i < p_LastRG23DSrNo.Length; i++)
                    {
                        // Scanning stops at the first non-digit, so a leading sign or space leaves
                        // the run empty and the result is "".
                        if (!Char.IsDigit(p_LastRG23DSrNo[i])) break;
                        lastRG23CNumberPart = lastRG23CNumberPart + Convert.ToString(p_LastRG23DSrNo[i]);
                        lastRG23CNumberPartLen = lastRG23CNumberPartLen + 1;
                    }
                }
                if (!CommonFunctions.BlankStr(lastRG23CNumberPart))
                    long.TryParse(lastRG23CNumberPart, out lastRG23CNumberPartVal);
                string lastRG23CNumberPartStr = Convert.ToString(lastRG23CNumberPartVal + 1).Trim();
                // This re-adds the zeros that parsing dropped. The count comes from the length of
                // the next number. For example, "0999" has run length 4 and the next number is
                // "1000", so no zero is added and the result is "1000", the same length as the
                // input.
                if (lastRG23CNumberPartLen != lastRG23CNumberPartStr.Length)
                {
                    // When the new value is longer than the run, for example "999" becoming
                    // "1000", the loop count is negative and nothing is padded.
                    for (int i = 0; i < (lastRG23CNumberPartLen - lastRG23CNumberPartStr.Length); i++)
                        nextRG23CNumberFullStr = nextRG23CNumberFullStr + "0";
                }
                if (!CommonFunctions.BlankStr(lastRG23CNumberPart))
                {
                    string p_NonNumericValuesTillEnd = "";
                    if (lastRG23CNumberPartLen < p_LastRG23DSrNo.Length)
                        p_NonNumericValuesTillEnd = p_LastRG23DSrNo.Substring(lastRG23CNumberPartLen);
                    nextRG23CNumberFullStr = nextRG23CNumberFullStr + Convert.ToString(lastRG23CNumberPartVal + 1) + p_NonNumericValuesTillEnd;
                }
                return nextRG23CNumberFullStr;
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// Uses double.TryParse, so decimals and exponents pass. The digit scan in getNextRG23DSrNo
        /// then treats everything after the first non-digit as a suffix.
        /// </summary>
        private bool isNumeric(string value)
        {
            if (CommonFunctions.BlankStr(value)) return false;
            double result;
            return double.TryParse(value, out result);
        }

        #endregion HELPER METHOD

        #region IKEYHANDLER_INTERFACE

        public string FormTag => "VOUCHER";
        public int FormState => 0;

        /// <summary>
        /// Every mode other than Modify is reported to the key handler as 1.
        /// </summary>
        int IKeyHandler.InputMode => (_inputMode == 2) ? 2 : 1;

        public bool KeyPressed
        {
            get { return _keyPressed; }
            set { _keyPressed = value; }
        }

        public bool AllowCopyRec => _inputMode == 2;
        public bool AllowPrevRec => true;
        public bool AllowNextRec => true;
        public bool AllowPrintRec => _inputMode == 2;

        /// <summary>
        /// Saving is refused in a previous-financial-year view and while a popup is open.
        /// </summary>
        public void saveRec()
        {
            if (blockedInPrevFyView(false)) return;
            if (IsPopupOpen) return;
            save();
        }

        /// <summary>
        /// Decides whether closing needs a confirmation. A previous-year view never asks. Entry
        /// mode asks once any row has an account name. Otherwise it asks only if a key was pressed.
        /// </summary>
        public void quitRec()
        {
            bool shouldPrompt = false;
            if (_isPrevFyView)
            {
                shouldPrompt = false;
            }
            else if (_inputMode == 1 && hasEntryData())
            {
                shouldPrompt = true;
            }
            else if (KeyPressed)
            {
                shouldPrompt = true;
            }

            if (shouldPrompt)
            {
                if (!PopupService.Instance.ToQuitRec("Do you want to quit?", "Confirmation"))
                    return;
                // Called only after the user confirms, and before RequestClose is raised, so the
                // navigation layer is told to skip its next quit prompt.
                NavigationService.Instance.SuppressNextQuitPrompt();
            }
            RequestClose?.Invoke(this, EventArgs.Empty);
        }

        public void escapeKeyHandler()
        {
            quitRec();
        }

        private bool hasEntryData()
        {
            if (Entries != null)
                return Entries.Any(e => !string.IsNullOrWhiteSpace(e.AccountName));
            return false;
        }

        /// <summary>
        /// Lets the user pick another voucher type, then re-applies labels, dropdowns, visibility
        /// and series for that type. It returns early when the list is empty, when the dialog is
        /// cancelled, or when the choice is 0 or the same type.
        /// </summary>
        public void changeVchType()
        {
            var selector = new FrmGetVchType1(_vchType);
            if (selector._vm.VoucherTypeList.Count == 0)
            {
                PopupService.Instance.ShowWarning("No Voucher Types Available", "No other voucher types are available for switching.");
                return;
            }
            selector._vm.RequestClose += (s, e) => ClosePopup();
            this.OpenPopupModal(selector, () => selector.DialogResult);

            if (!selector.DialogResult) return;

            short newVchType = selector.Result;
            if (newVchType == 0 || newVchType == _vchType) return;

            // A Debit or Credit Note needs a party account first. This blocks only when the first
            // row has a name and a resolved master with a non-zero code that is not in a party
            // group. Blank or unresolved rows pass.
            if (newVchType == VoucherConstants.DR_NOTE || newVchType == VoucherConstants.CR_NOTE)
            {
                var firstEntry = Entries != null && Entries.Count > 0 ? Entries[0] : null;
                if (firstEntry != null && !string.IsNullOrWhiteSpace(firstEntry.AccountName) && firstEntry.tmpAccMast != null
                    && firstEntry.tmpAccMast.tmpCode != 0 && !Controller.Helpers.MasterHelper.ifParty(firstEntry.tmpAccMast.tmpParentGrpCode))
                {
                    PopupService.Instance.ShowWarning("Can't Change !", "First entry should be a Party Account.");
                    return;
                }
            }

            // The old type is kept so that the swap test below can compare both sides.
            short oldVchType = _vchType;
            _vchType = newVchType;

            // Interchangeable voucher types: flip Dr/Cr and swap the column values.
            if ((_vchType == VoucherConstants.PAYMENT && (oldVchType == VoucherConstants.RECEIPT || oldVchType == VoucherConstants.CR_NOTE)) ||
                (_vchType == VoucherConstants.RECEIPT && (oldVchType == VoucherConstants.PAYMENT || oldVchType == VoucherConstants.DR_NOTE)) ||
                (oldVchType == VoucherConstants.DR_NOTE && _vchType == VoucherConstants.CR_NOTE) ||
                (oldVchType == VoucherConstants.CR_NOTE && _vchType == VoucherConstants.DR_NOTE))
            {
                // Only named rows are flipped. For example, a "D" row with Debit 500 becomes a "C"
                // row with Credit 500. Totals are recalculated and OnDataLoaded is raised so the
                // grid refreshes.
                if (Entries != null)
                {
                    foreach (var e in Entries)
                    {
                        if (e == null || string.IsNullOrWhiteSpace(e.AccountName)) continue;
                        double oldDebit = e.Debit;
                        double oldCredit = e.Credit;
                        if (string.Equals(e.DC, "D", StringComparison.OrdinalIgnoreCase))
                        {
                            e.DC = "C";
                            e.Credit = oldDebit;
                        }
                        else if (string.Equals(e.DC, "C", StringComparison.OrdinalIgnoreCase))
                        {
                            e.DC = "D";
                            e.Debit = oldCredit;
                        }
                    }
                    calculateTotals();
                    OnDataLoaded?.Invoke(this, EventArgs.Empty);
                }
            }

            applyLabels(_vchType, _inputMode);
            loadDropDownData();
            OnPropertyChanged("SeriesOptions");
            OnPropertyChanged("GSTNatureOptions");
            updateVisibility();

            // Keeps the series only if a master with that name exists for the new voucher type.
            string capturedSeries = SeriesName;
            if (!String.IsNullOrEmpty(capturedSeries))
            {
                string seriesMasterName = Controller.Helpers.MasterHelper.series2MasterName((int)_vchType, capturedSeries);
                long seriesMasterCode = Controller.Helpers.MasterHelper.masterName2CodeIfExist(seriesMasterName, MasterConstants.SERIES_MAST);
                if (seriesMasterCode != 0)
                {
                    // The backing field is cleared first, so the SeriesName setter sees a change
                    // from null even when the name is the same.
                    _seriesName = null;
                    SeriesName = capturedSeries;
                    if (_vchNumbering != null && _vchNumbering.NumberingType == 1)
                    {
                        string newVchNo = "";
                        // With automatic numbering, a fresh number is generated for the voucher
                        // date, or for today when no date is set.
                        _autoVchNo = VchHelper.GenerateAutoVchNumber(_vchNumbering, ref newVchNo, Date ?? DateTime.Today, 0L);
                        InvoiceNumber = newVchNo;
                    }
                }
                else
                {
                    // The series is unknown for the new type, so it is cleared and focus is sent
                    // to the Series field.
                    SeriesName = "";
                    FocusRequested?.Invoke(this, "Series");
                }
            }
        }

        /// <summary>
        /// Checks run in this order: previous-year view, cancelled voucher, Modify mode, then
        /// create rights. Only when all pass is DuplicateVoucherRequested raised with the current
        /// type and code.
        /// </summary>
        public void copyRec()
        {
            if (blockedInPrevFyView(false)) return;
            if (IsCancelledVoucher)
            {
                PopupService.Instance.ShowWarning("Could not copy !", "Cancelled voucher could not be copied.");
                return;
            }

            if (_inputMode != 2)
            {
                PopupService.Instance.ShowWarning("Duplicate Voucher", "Duplicate is only available in Modify mode.");
                return;
            }

            // canCreate returns a delegate, which is invoked at once to get the rights check.
            if (!VoucherPolicy.canCreate((int)_vchType)())
            {
                PopupService.Instance.ShowError("Access Denied", "You don't have the rights to create this voucher.");
                return;
            }
            DuplicateVoucherRequested?.Invoke(_vchType, _vchCode);
        }

        public event Action PrintRequested;

        /// <summary>
        /// Printing is raised only in Modify mode, that is, for a voucher that is already saved.
        /// </summary>
        public void printRec()
        {
            if (blockedInPrevFyView(false)) return;
            if (_inputMode != 2) return;
            PrintRequested?.Invoke();
        }

        public event Action<short, long> ShowEmailRequested;
        public event Action<short, long> DuplicateVoucherRequested;

        /// <summary>
        /// Journal and Contra vouchers cannot be e-mailed. The listener gets the type and code of
        /// the loaded voucher.
        /// </summary>
        public void showEmail()
        {
            if (_inputMode != 2) return;
            if (_vchType == VoucherConstants.JOURNAL || _vchType == VoucherConstants.CONTRA)
            {
                PopupService.Instance.ShowWarning("Can't Send E-mail", "Email is not available for Journal/Contra vouchers.");
                return;
            }
            ShowEmailRequested?.Invoke(_vchType, _vchCode);
        }

        public event Action<short, long> ShowSMSRequested;

        /// <summary>
        /// Uses the same Modify-mode and Journal/Contra rules as showEmail.
        /// </summary>
        public void sendSMS()
        {
            if (_inputMode != 2) return;
            if (_vchType == VoucherConstants.JOURNAL || _vchType == VoucherConstants.CONTRA)
            {
                PopupService.Instance.ShowWarning("Can't Send SMS !", "SMS is not available for this voucher type.");
                return;
            }
            ShowSMSRequested?.Invoke(_vchType, _vchCode);
        }

        public event Action<AfterSaveActionType, long> AfterSaveActionRequested;

        /// <summary>
        /// Callers can call dispatchNextPendingAction repeatedly while this is true to run the
        /// after-save steps one by one.
        /// </summary>
        public bool HasPendingActions => _pendingSteps.Count > 0;

        /// <summary>
        /// Raises AfterSaveActionRequested for the first queued step the user accepts, using the
        /// voucher code stored by buildPendingSteps. Declined steps are discarded on the way.
        /// </summary>
        public void dispatchNextPendingAction()
        {
            var step = runNextPendingStep();
            if (step.HasValue)
                AfterSaveActionRequested?.Invoke(step.Value, _pendingVchCode);
        }

        /// <summary>
        /// Dequeues steps until promptForStep agrees. If none agree, the queue ends up empty and
        /// null is returned.
        /// </summary>
        private AfterSaveActionType? runNextPendingStep()
        {
            while (_pendingSteps.Count > 0)
            {
                var s = _pendingSteps.Dequeue();
                if (promptForStep(s)) return s;
            }
            return null;
        }

        /// <summary>
        /// True means the step should run. When the matching prompt flag is off, or its array is
        /// shorter than two entries, the step runs without asking. Without a config, every step is
        /// refused. Slot 1 of each flag and format-name array is the one read.
        /// </summary>
        private bool promptForStep(AfterSaveActionType step)
        {
            if (_vchConfig == null) return false;
            switch (step)
            {
                case AfterSaveActionType.PrintDocument:
                {
                    const int dfn = 1;
                    if (!(_vchConfig.PromptToPrintDoc != null && dfn < _vchConfig.PromptToPrintDoc.Length && _vchConfig.PromptToPrintDoc[dfn]))
                        return true;
                    var docName = getDocNameForPrompt();
                    var fmt = _vchConfig.DocFormatNames != null && dfn < _vchConfig.DocFormatNames.Length ? _vchConfig.DocFormatNames[dfn] : "";
                    var fmtSuffix = string.IsNullOrWhiteSpace(fmt) ? "" : $" ({fmt})";
                    // The format name, when set, is shown in brackets. For example, a format named
                    // "A4" gives "Print Receipt (A4) ?".
                    return PopupService.Instance.AskYesNo($"Print {docName}{fmtSuffix} ?",
                        $"{docName} Printing !");
                }
                case AfterSaveActionType.PrintAccVch:
                {
                    if (!_vchConfig.PromptToPrintFaVch) return true;
                    var fmt = _vchConfig.FaVchFormatName ?? "";
                    var fmtSuffix = string.IsNullOrWhiteSpace(fmt) ? "" : $" ({fmt})";
                    return PopupService.Instance.AskYesNo($"Print Accounts Voucher{fmtSuffix} ?",
                        "Accounts Voucher Printing !");
                }
                case AfterSaveActionType.Email:
                {
                    const int emailFn = 1;
                    if (!(_vchConfig.PromptToPrintEmail != null && emailFn < _vchConfig.PromptToPrintEmail.Length && _vchConfig.PromptToPrintEmail[emailFn]))
                        return true;
                    var fmt = _vchConfig.EmailFormatName != null && emailFn < _vchConfig.EmailFormatName.Length
                        ? _vchConfig.EmailFormatName[emailFn] : "";
                    var fmtSuffix = string.IsNullOrWhiteSpace(fmt) ? "" : $" ({fmt})";
                    return PopupService.Instance.AskYesNo($"Send E-Mail{fmtSuffix} ?",
                        "E-Mail Sending !");
                }
                case AfterSaveActionType.SMS:
                {
                    const int smsFn = 1;
                    if (!(_vchConfig.PromptToPrintSms != null && smsFn < _vchConfig.PromptToPrintSms.Length && _vchConfig.PromptToPrintSms[smsFn]))
                        return true;
                    var fmt = _vchConfig.SmsFormatName != null && smsFn < _vchConfig.SmsFormatName.Length
                        ? _vchConfig.SmsFormatName[smsFn] : "";
                    var fmtSuffix = string.IsNullOrWhiteSpace(fmt) ? "" : $" ({fmt})";
                    return PopupService.Instance.AskYesNo($"Send SMS{fmtSuffix} ?",
                        "SMS Sending !");
                }
                default:
                    return false;
            }
        }

        /// <summary>
        /// Rebuilds the after-save queue for the saved voucher. The order is PrintDocument,
        /// PrintAccVch, Email, then SMS, each added only when its config flag is set. An existing
        /// queue is always cleared first.
        /// </summary>
        private void buildPendingSteps(long vchCode)
        {
            _pendingSteps.Clear();
            _pendingVchCode = vchCode;
            if (_vchConfig == null) return;

            bool approved = true;
            try
            {
                var masterService = ServiceRegistry.Resolve<IMasterServiceRepository>();
                if (masterService != null)
                {
                    // The approver name comes from the user session when it has been initialised,
                    // otherwise from GlobalVars.currUser.
                    string curUser = Domain.Users.Core.UserSession.isInitialized
                        ? Domain.Users.Core.UserSession.userContext?.profile?.userName ?? ""
                        : Controller.Constants.GlobalVars.currUser ?? "";
                    var res = masterService.resolveVoucherApproval(vchCode, _vchType, _vchSeriesCode, curUser,
                        (title, msg) => PopupService.Instance.ShowError(title, msg));
                    approved = res.Item2;
                }
            }
            catch { approved = true; }

            // An unapproved voucher gets no after-save steps.
            if (!approved) return;

            if (_vchConfig.PrintDocument) _pendingSteps.Enqueue(AfterSaveActionType.PrintDocument);
            if (_vchConfig.PrintFaVch) _pendingSteps.Enqueue(AfterSaveActionType.PrintAccVch);
            // Email and SMS are left out for Journal and Contra, matching showEmail and sendSMS.
            bool emailSmsAllowed = _vchType != VoucherConstants.JOURNAL && _vchType != VoucherConstants.CONTRA;
            if (emailSmsAllowed && _vchConfig.PrintEmail) _pendingSteps.Enqueue(AfterSaveActionType.Email);
            if (emailSmsAllowed && _vchConfig.PrintSms) _pendingSteps.Enqueue(AfterSaveActionType.SMS);
        }

        private string getDocNameForPrompt()
        {
            switch (_vchType)
            {
                case VoucherConstants.DR_NOTE:  return "Debit Note";
                case VoucherConstants.CR_NOTE: return "Credit Note";
                case VoucherConstants.JOURNAL:  return "Journal Voucher";
                case VoucherConstants.CONTRA:   return "Contra Voucher";
                case VoucherConstants.RECEIPT:  return "Receipt";
                case VoucherConstants.PAYMENT:  return "Payment";
                default: return "Voucher";
            }
        }

        /// <summary>
        /// Asks the service for the voucher before the current one, by code, series, date (now when
        /// unset) and number. A null or non-positive result means there are no more records.
        /// </summary>
        public void prevRec()
        {
            if (blockedInPrevFyView(false))
                return;

            var dt = Date ?? DateTime.Now;
            long? prevVch = _invoiceService.getPrevVch(_vchCode, _vchSeriesCode, dt, InvoiceNumber ?? "");
            if (prevVch.HasValue && prevVch.Value > 0)
            {
                loadVoucherForNextPrevRec(prevVch.Value);
                return;
            }
            PopupService.Instance.ShowWarning("Previous Voucher", "No more records found.");
        }

        /// <summary>
        /// The mirror of prevRec, in the forward direction.
        /// </summary>
        public void nextRec()
        {
            if (blockedInPrevFyView(false))
                return;

            var dt = Date ?? DateTime.Now;
            long? nextVch = _invoiceService.getNextVch(_vchCode, _vchSeriesCode, dt, InvoiceNumber ?? "");
            if (nextVch.HasValue && nextVch.Value > 0)
            {
                loadVoucherForNextPrevRec(nextVch.Value);
                return;
            }
            PopupService.Instance.ShowWarning("Next Voucher", "No more records found.");
        }

        /// <summary>Resets the per-voucher UI flags (Series-can't-change message,
        /// mobile-app flag) before each next/previous load.</summary>
        private void initControls4NextPrevRec()
        {
            _loadDataFromCSMobileApp = false;
            _seriesCantChangeMsg = "";
        }

        /// <summary>
        /// Loads a neighbouring voucher only after checking that it can be fetched. The loading
        /// flag is set inside try/finally, so the wait cursor is cleared even if loadVoucher
        /// throws. Any non-zero clearing status marks the voucher as reconciled before the
        /// post-load checks run.
        /// </summary>
        private void loadVoucherForNextPrevRec(long vchCode)
        {
            var invDTO = _invoiceService.getInvoiceByCode(vchCode, _vchType);
            if (invDTO != null)
            {
                _vchCode = vchCode;
                initControls4NextPrevRec();
                _isLoadingData = true;
                try
                {
                    loadVoucher(vchCode);
                }
                finally
                {
                    _isLoadingData = false;
                }
                int p_ClearingStatus = _invoiceService.getVchClearingStatus(_vchCode);
                _isReconciled = (p_ClearingStatus != 0);
                applyPostLoadConditions();
                return;
            }
            PopupService.Instance.ShowWarning("Load Error", "Could not load voucher data.");
        }

        /// <summary>
        /// Recomputes the Modify-mode locks for the voucher just loaded. The save lock is reset
        /// first, so a lock from the previous voucher does not carry over. The later checks can
        /// overwrite _seriesCantChangeMsg set by earlier ones. SaveCommand is re-announced so
        /// bindings pick up the new state.
        /// </summary>
        private void applyPostLoadConditions()
        {
            if (_inputMode != 2) return;

            _saveDisabled = false;
            _saveDisabledReason = "";
            checkVchAuditStatus();
            updateControls4AutomaticVchNum();
            updateControls4CSUser();

            OnPropertyChanged(nameof(SaveCommand));
        }

        /// <summary>
        /// Audit status 1 disables save, but only when voucher audit is on for the company.
        /// </summary>
        private void checkVchAuditStatus()
        {
            if (!CompSettings.EnableVchAudit) return;

            int auditStatus = _invoiceService.getAuditStatus(_vchCode);
            if (auditStatus == 1)
            {
                _saveDisabled = true;
                _saveDisabledReason = "This voucher cannot be modified as it has been Audited.";
            }
        }

        /// <summary>
        /// Applies only to automatic numbering. It sets the series lock message when the service
        /// reports a last voucher in the series whose code differs from the loaded one.
        /// </summary>
        private void updateControls4AutomaticVchNum()
        {
            if (_vchNumbering == null) return;
            if (_vchNumbering.NumberingType != 1) return;

            bool isLastVchInSeries = _invoiceService.getLastVchInSeries4AutomaticNum(
                _vchSeriesCode, _vchNumbering.ReNumFrequency, Date ?? DateTime.Today,
                out long p_LastVchCode);

            if (isLastVchInSeries && p_LastVchCode != _vchCode)
            {
                _seriesCantChangeMsg = "In case of automatic voucher numbering, modifying series will disturb the voucher numbering sequence, " +
                                       "hence only the last voucher feeded in that series can be modified.";
            }
        }

        /// <summary>
        /// For a series tagged to a mobile-app user, the message depends on where the voucher came
        /// from: one text for vouchers loaded from the app, and another naming the tagged user for
        /// vouchers in Modify mode.
        /// </summary>
        private void updateControls4CSUser()
        {
            if (_vchSeriesCode <= 0) return;

            var numberingService = new VoucherNumberingService();
            string p_UserName = "";
            if (numberingService.CheckCSUserTagging(_vchSeriesCode, ref p_UserName, false))
            {
                if (_loadDataFromCSMobileApp)
                {
                    _seriesCantChangeMsg = "Series cannot be modified as its numbering is 'Automatic' and the voucher has been feeded through Mobile App.";
                    return;
                }
                else if (_inputMode == 2)
                {
                    _seriesCantChangeMsg = $"Series cannot be modified as series is tagged with Mobile App User '{p_UserName}'";
                }
            }
        }

        #endregion IKEYHANDLER_INTERFACE

        /// <summary>
        /// initControls4NextPrevRec resets this flag on every previous/next load.
        /// </summary>
        public bool LoadDataFromCSMobileApp
        {
            get { return _loadDataFromCSMobileApp; }
            set { _loadDataFromCSMobileApp = value; }
        }

        /// <summary>
        /// Gates run in order, and any failure stops the delete: previous-year view, Modify mode, a
        /// loaded voucher, data-sync rights, audit status (superusers may confirm past it),
        /// canBeDeleted, the bank-reconciliation and ITC warnings, confirmation, and finally the
        /// frozen-date check.
        /// </summary>
        public void deleteRec()
        {
            if (blockedInPrevFyView(false)) return;
            if (_inputMode != 2)
            {
                PopupService.Instance.ShowError("Cannot Delete", "Delete is only available in Modify mode.");
                return;
            }
            if (_vchCode <= 0)
            {
                PopupService.Instance.ShowError("Cannot Delete", "No voucher loaded to delete.");
                return;
            }

            string errMsg = "";

            if (CompSettings.EnableDataSyncToHO || CompSettings.EnableDataSyncToBO)
            {
                var syncSvc = new VoucherSyncEntitlementService();
                if (!syncSvc.UserHasAccessToVoucherSyncAction(_vchType, SyncAction.Delete, _vchSeriesCode, _vchCode, _originalVchSeriesCode, out string syncErr))
                {
                    PopupService.Instance.ShowError("Can't Delete!", string.IsNullOrEmpty(syncErr) ? "You don't have the rights to delete this voucher in Data Sync. configuration." : syncErr);
                    return;
                }
            }

            if (CompSettings.EnableVchAudit)
            {
                int auditStatus = _invoiceService.getAuditStatus(_vchCode);
                if (auditStatus == 1)
                {
                    bool? isSuper = UserSession.userContext?.profile?.isSuperUser;
                    if (isSuper == true)
                    {
                        if (!PopupService.Instance.AskYesNo("Audited Voucher!", "This voucher has been Audited. Do you still want to delete?")) return;
                    }
                    else
                    {
                        PopupService.Instance.ShowError("Can't Delete!", "This voucher cannot be deleted as it has been Audited.");
                        return;
                    }
                }
            }

            bool confirmedAutoWarn = false;
            if (!_invoiceService.canBeDeleted(_vchCode, _vchType, ref errMsg))
            {
                // This marker in errMsg means an automatic-numbering warning rather than a
                // refusal. Accepting it stands in for the later delete confirmation.
                if (errMsg == "__AUTO_VCH_NUM_WARN_DELETE__")
                {
                    if (!PopupService.Instance.AskYesNo("In case of automatic voucher numbering, it is suggested to cancel this voucher to maintain voucher numbering sequence. Are you sure you want to delete ?", "Delete Voucher !"))
                        return;
                    confirmedAutoWarn = true;
                }
                else
                {
                    PopupService.Instance.ShowError("Cannot Delete", errMsg);
                    return;
                }
            }

            if (!askForBankRecoWarning()) return;
            if (!askForITCStatusWarning()) return;

            if (confirmedAutoWarn || PopupService.Instance.ToDeleteMaster("Do you want to delete this voucher?", "Delete Voucher"))
            {
                if (Date.HasValue)
                {
                    if (FreezingService.IsDateFrozen(_vchType, 0, Date.Value, out string freezeMsg))
                    {
                        PopupService.Instance.ShowWarning("Can Not Delete !", freezeMsg);
                        return;
                    }
                }

                // The code is captured before the delete so the voucher image can be removed with
                // it afterwards.
                long capturedVchCode = _vchCode;
                if (_invoiceService.delete(_vchCode, _vchType, ref errMsg))
                {
                    cascadeDeleteVoucherImage(capturedVchCode);
                    string vchTypeName = GetVchTypeName();
                    PopupService.Instance.ShowSuccess("Deleted", $"{vchTypeName} deleted successfully.");
                    RequestClose?.Invoke(this, EventArgs.Empty);
                }
                else
                {
                    PopupService.Instance.ShowError("Delete Failed", errMsg);
                }
            }
        }

        /// <summary>
        /// Setting this also sets the global mouse cursor, a wait cursor for true and the default
        /// for null. Callers must therefore reset it in finally.
        /// </summary>
        private bool _isLoadingData
        {
            get { return _isLoadingDataBacking; }
            set
            {
                _isLoadingDataBacking = value;
                System.Windows.Input.Mouse.OverrideCursor = value ? Cursors.Wait : null;
            }
        }

        public bool QuitAfterSaving { get; set; } = false;
        public bool UsedForDuplicateVch { get; set; } = false;

        /// <summary>
        /// Fills the screen from a given voucher DTO, then applies numbering. A null DTO is
        /// ignored.
        /// </summary>
        public void loadPreDefinedVchData(InvoiceDTO dto)
        {
            if (dto == null) return;
            _isLoadingData = true;
            try
            {
                populateFromDTO(dto);
                applyVchNumberingLogic();
            }
            finally
            {
                _isLoadingData = false;
            }
        }

        /// <summary>
        /// Toggles a saved voucher between cancelled and active. It refuses when the series, date
        /// or number differ from the values loaded, because those edits would be saved along with
        /// the cancellation.
        /// </summary>
        public void cancelVoucher()
        {
            if (blockedInPrevFyView(false)) return;
            if (_inputMode != 2) return;

            // With cloud sync on, a temporary same-series voucher cannot be cancelled. Activating
            // one is not blocked here.
            if (CompSettings.EnableCloudSync && !_cancelledVoucher && VchOtherInfoDetails.SameSeriesTempVchFlag)
            {
                PopupService.Instance.ShowWarning("Can't Cancel !", "Temporary Voucher cannot be cancelled.");
                return;
            }

            bool seriesChanged = CommonFunctions.CompareStr(SeriesName ?? "", _originalSeriesName ?? "", false) != 0;
            // A missing date is compared as DateTime.MinValue, so it counts as changed unless the
            // original date is also MinValue.
            bool dateChanged = (Date ?? DateTime.MinValue).Date != _originalDate.Date;
            bool vchNoChanged = CommonFunctions.CompareStr(InvoiceNumber ?? "", _originalVchNo ?? "", false) != 0;

            if (seriesChanged || dateChanged || vchNoChanged)
            {
                string action = _cancelledVoucher ? "activate" : "cancel";
                PopupService.Instance.ShowWarning("Can't Cancel !",
                    $"You can not {action} voucher after changing Series/Date/VchNo.");
                return;
            }

            // Cancelling checks sync rights (tested with SyncAction.Delete), the audit lock, and
            // the bank and ITC warnings, then asks for confirmation. The narration comes from
            // getCancelledNarration, and a false narrationOk aborts.
            if (!_cancelledVoucher)
            {
                if (CompSettings.EnableDataSyncToHO || CompSettings.EnableDataSyncToBO)
                {
                    var syncSvc = new VoucherSyncEntitlementService();
                    if (!syncSvc.UserHasAccessToVoucherSyncAction(_vchType, SyncAction.Delete,
                            _vchSeriesCode, _vchCode, _originalVchSeriesCode, out string syncErr))
                    {
                        PopupService.Instance.ShowWarning("Can't Cancel !", syncErr);
                        return;
                    }
                }

                bool isSuper = UserSession.userContext?.profile?.isSuperUser == true;
                if (CompSettings.EnableVchAudit)
                {
                    int auditStatus = _invoiceService.getAuditStatus(_vchCode);
                    if (auditStatus == 1)
                    {
                        if (isSuper)
                        {
                            if (!PopupService.Instance.AskYesNo("Warning for Audited Voucher!!", "This voucher has been Audited. Do you still want to cancel this voucher?"))
                                return;
                        }
                        else
                        {
                            PopupService.Instance.ShowWarning("Could not Cancel !", "You don't have rights to Cancel this Voucher as it has been Audited.");
                            return;
                        }
                    }
                }

                if (!askForBankRecoWarning()) return;
                if (!askForITCStatusWarning()) return;

                if (!PopupService.Instance.AskYesNo("Voucher Cancellation !", "Do you want to Cancel this voucher ?")) return;

                bool narrationOk = true;
                string cancelledDate = getCancelledNarration(ref narrationOk);
                if (!narrationOk) return;

                // Narration is replaced before flushForCancelled and save run, so the cancellation
                // text is what gets stored.
                Narration = cancelledDate;
                flushForCancelled();
                IsCancelledVoucher = true;
                OnPropertyChanged(nameof(IsGridEnabled));
                OnPropertyChanged(nameof(ShowCancelledLabel));
                save();
            }
            else
            {
                // Activating checks only the sync rights and asks for confirmation before clearing
                // the cancelled flag.
                if (CompSettings.EnableDataSyncToHO || CompSettings.EnableDataSyncToBO)
                {
                    var syncSvc = new VoucherSyncEntitlementService();
                    if (!syncSvc.UserHasAccessToVoucherSyncAction(_vchType, SyncAction.Delete,
                            _vchSeriesCode, _vchCode, _originalVchSeriesCode, out string syncErr))
                    {
                        PopupService.Instance.ShowWarning("Can't Activate !", syncErr);
                        return;
                    }
                }

                if (!PopupService.Instance.AskYesNo("Voucher Activation !", "Do you want to Activate this voucher ?")) return;
                IsCancelledVoucher = false;
                OnPropertyChanged(nameof(IsGridEnabled));
                OnPropertyChanged(nameof(ShowCancelledLabel));
            }
        }
    }
}
