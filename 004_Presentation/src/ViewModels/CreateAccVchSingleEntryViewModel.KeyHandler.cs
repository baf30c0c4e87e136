/*
 * Handles the keyboard record actions for the single-entry accounts voucher screen, and keeps the
 * "repeat data" that lets a new voucher reuse the previous voucher's header and rows. The view
 * model answers IKeyHandler calls such as save, quit, copy, print, previous/next, delete and
 * cancel. It runs permission, audit, sync and freeze checks through PopupService and the invoice
 * service, then either acts directly or raises an event for the hosting page. Repeat data is
 * loaded from the last saved voucher of the type and refreshed from the screen by
 * updateRepeatVars. repeatGridData and incrementVchNo read it back. After a save,
 * buildPendingSteps fills a queue of print, e-mail and SMS steps, and the page drains it one
 * confirmed step at a time through dispatchNextPendingAction.
 */
using System;
using System.Collections.Generic;
using Domain.Users.Policies;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Services;
using Presentation.Helpers;
using Presentation.Services;
using Presentation.Views;

namespace Presentation.ViewModels
{
    public partial class CreateAccVchSingleEntryViewModel : System.ComponentModel.INotifyPropertyChanged , Presentation.Services.IKeyHandler
    {
        /// <summary>
        /// Copies the screen's current header, narration and rows into _repeatData, so the next new
        /// voucher repeats what is on screen now. Null header fields become empty strings, so later
        /// reads need no null checks.
        /// </summary>
        private void updateRepeatVars()
        {
            _repeatData.VchSeriesName = SeriesName ?? "";
            _repeatData.VchNo = InvoiceNumber ?? "";
            _repeatData.STPTName = Type ?? "";
            _repeatData.MasterName1 = PaymentMode ?? "";

            if (_repeatData.VchOtherInfoDetails == null)
                _repeatData.VchOtherInfoDetails = new VchOtherInfoDTO();

            // Splitting on CRLF before CR and LF keeps a Windows line break from giving an empty
            // middle line. Split always returns at least one element, so "Rent paid" gives
            // Narration1 "Rent paid" and Narration2 "". A third line and any after it are not
            // kept.
            var narrLines = (Narration ?? "").Split(new[] { "\r\n", "\r", "\n" }, StringSplitOptions.None);
            _repeatData.VchOtherInfoDetails.Narration1 = narrLines.Length > 0 ? narrLines[0] : "";
            _repeatData.VchOtherInfoDetails.Narration2 = narrLines.Length > 1 ? narrLines[1] : "";

            // Rebuild AccEntries: first entry = payment mode, rest = grid entries
            _repeatData.AccEntries = new List<AccDetail>();
            _repeatData.AccEntries.Add(new AccDetail
            {
                AccountName = PaymentMode ?? "",
                ShortNar = ""
            });
            // Every grid row is copied, blank ones included, so AccEntries ends with Entries.Count
            // + 1 items and grid row n stays aligned with AccEntries[n + 1].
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

            // With no date on screen, the earlier repeat date is kept rather than cleared.
            if (Date.HasValue)
                _repeatData.Date = Date.Value;
        }

        // Autofill current row empty fields from repeat data (col index matches XAML column index)
        public void repeatGridData(int row, int col)
        {
            // Returns silently when repeat data was never loaded or the row is outside the grid.
            if (_repeatData.AccEntries == null || row < 0 || row >= Entries.Count)
                return;
            int repeatIdx = row + 1; // row 0 in grid = AccEntries[1]
            // Example: with 30 grid rows but a repeat voucher of 3 accounts (AccEntries count 4),
            // rows 0 to 2 can be filled and row 3 onward returns here.
            if (repeatIdx >= _repeatData.AccEntries.Count)
                return;

            var repeat = _repeatData.AccEntries[repeatIdx];
            var entry = Entries[row];

            // Col 1 = AccountName (same index in both modes)
            if (col == 1 && string.IsNullOrWhiteSpace(entry.AccountName))
                entry.AccountName = repeat.AccountName;

            // ShortNar col: 5 when instrument columns shown, else 3
            int shortNarCol = ShowInstrumentColumns ? 5 : 3;
            // A cell the user has already typed into is never overwritten; only empty or
            // whitespace cells take the repeat value. Example: with instrument columns shown, col
            // 5 fills ShortNarration and col 3 does nothing.
            if (col == shortNarCol && string.IsNullOrWhiteSpace(entry.ShortNarration))
                entry.ShortNarration = repeat.ShortNar;
        }

        /// <summary>
        /// Seeds _repeatData from the last saved voucher of the current type, looked up either in
        /// the user's assigned series or by voucher type alone.
        /// </summary>
        private void loadRepeatDataByVchType()
        {
            // Modify mode returns at once, so an existing voucher never overwrites the repeat
            // data.
            if (_inputMode == 2) return; // RepeatData is only for new vouchers
            try
            {
                InvoiceDTO dto = null;
                bool found = false;

                // Check if user has assigned voucher series (profile-level)
                var usrProfSeries = getSeriesForUserProfile(_vchType);

                // With a non-empty series list the last voucher is looked up across those series;
                // otherwise it is looked up by voucher type.
                if (usrProfSeries != null && usrProfSeries.Count > 0)
                {
                    dto = _vchSeriesConfigService.getLastVchForFixSeriesCol(
                        usrProfSeries, true, false);
                    found = dto != null;
                }
                else
                {
                    dto = _vchSeriesConfigService.getLastVch(_vchType, true, false);
                    found = dto != null;
                }

                // Header fields are overwritten only when a voucher was found; with none,
                // _repeatData keeps whatever it held.
                if (found && dto != null)
                {
                    _repeatData.VchSeriesName = dto.VchSeriesName ?? "";
                    _repeatData.VchNo = dto.VchNo ?? "";
                    _repeatData.STPTName = dto.STPTName ?? "";
                    _repeatData.MasterName1 = dto.MasterName1 ?? "";
                    _repeatData.TranType = dto.TranType;
                    _repeatData.tmpVchSeriesCode = dto.tmpVchSeriesCode;
                    _repeatData.Date = dto.Date;

                    // Other-info and account rows are replaced only when the found voucher has
                    // them, so an empty row list leaves the previous AccEntries in place.
                    if (dto.VchOtherInfoDetails != null)
                        _repeatData.VchOtherInfoDetails = dto.VchOtherInfoDetails;

                    if (dto.AccEntries != null && dto.AccEntries.Count > 0)
                        _repeatData.AccEntries = dto.AccEntries;
                }
            }
            catch (Exception)
            {
            }
        }

        private System.Collections.Generic.List<long> getSeriesForUserProfile(short vchType)
        {
            return new System.Collections.Generic.List<long>();
        }

        /// <summary>
        /// Increments the voucher number from the RepeatData vchno.
        /// Only applies when voucher numbering is not Automatic.
        /// </summary>
        public void incrementVchNo()
        {
            // Returns without a change when there is no numbering setup or NumberingType is 1, the
            // mode in which changeVchType generates the number through VchHelper instead.
            if (_vchNumbering == null || _vchNumbering.NumberingType == 1)
                return;

            // Works from the repeat voucher's number, so the result is one past the voucher held
            // in _repeatData, not past the number on screen.
            string lastVchNo = _repeatData.VchNo ?? "";
            string newVchNo = getNextRG23DSrNo(lastVchNo);
            // An empty result, such as for a non-numeric number, leaves InvoiceNumber as it is.
            if (!string.IsNullOrEmpty(newVchNo))
                InvoiceNumber = newVchNo;
        }

        /// <summary>
        /// Increments the leading digits of a numeric voucher number, preserving zero-padding.
        /// Returns an empty string when the number is not numeric.
        /// </summary>
        private string getNextRG23DSrNo(string p_LastRG23DSrNo)
        {
            // Any exception gives an empty string, which incrementVchNo treats as no change.
            try
            {
                string numStr = ""; long leadingNum = 0;
                string ret = "";
                int numLen = 0;

                // isNumeric must accept the whole string as a double before any digits are read.
                // So "0099" and "12.5" pass, but "12A" gives no digits and an empty result.
                if (!CommonFunctions.BlankStr(p_LastRG23DSrNo) && isNumeric(p_LastRG23DSrNo))
                {
                    for (int i = 0; i < p_LastRG23DSrNo.Length; i++)
                    {
                        // Collects only the leading run of digits; numLen counts them so the
                        // padding and suffix can be rebuilt.
                        if (!char.IsDigit(p_LastRG23DSrNo[i])) break;
                        numStr += p_LastRG23DSrNo[i].ToString();
                        numLen++;
                    }
                }
                if (!CommonFunctions.BlankStr(numStr))
                    long.TryParse(numStr, out leadingNum);

                // With no leading digits, leadingNum stays 0 and numLen 0, so nextStr is "1", no padding
                // is added and the empty numStr skips the suffix branch, giving an empty result.
                string nextStr = (leadingNum + 1).ToString().Trim();
                // Left-pads with zeros to keep the original width. Example: "0099" gives numStr
                // "0099", numLen 4, leadingNum 99, nextStr "100", one "0" of padding and the
                // result "0100". When the number grows longer, as "999" to "1000", numLen -
                // nextStr.Length is negative and no padding is added.
                if (numLen != nextStr.Length)
                    for (int i = 0; i < (numLen - nextStr.Length); i++)
                        ret += "0";

                if (!CommonFunctions.BlankStr(numStr))
                {
                    string endStr = "";
                    // Whatever follows the digits is kept unchanged. Example: "12.5" gives
                    // leadingNum 12, endStr ".5" and the result "13.5".
                    if (numLen < p_LastRG23DSrNo.Length)
                        endStr = p_LastRG23DSrNo.Substring(numLen);
                    ret += (leadingNum + 1).ToString() + endStr;
                }
                return ret;
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// Parses with double.TryParse under the current culture, so signs, decimal points and
        /// exponents count as numeric even though the caller only increments leading digits.
        /// Example: "-5" passes here but has no leading digit, so the caller returns an empty
        /// string.
        /// </summary>
        private bool isNumeric(string value)
        {
            if (CommonFunctions.BlankStr(value)) return false;
            double num;
            return double.TryParse(value, out num);
        }

        // === IKeyHandler ===

        public string FormTag { get { return "VOUCHER"; } }
        public int FormState { get { return 0; } }

        /// <summary>
        /// Any mode other than 2 is reported to the key handling service as 1.
        /// </summary>
        int IKeyHandler.InputMode => _inputMode == 2 ? 2 : 1;

        public bool KeyPressed { get { return _keyPressed; } set { _keyPressed = value; } }

        /// <summary>
        /// Copy and print are offered only in modify mode; previous and next are always offered.
        /// </summary>
        public bool AllowCopyRec { get { return _inputMode == 2; } }
        public bool AllowPrevRec { get { return true; } }
        public bool AllowNextRec { get { return true; } }
        public bool AllowPrintRec { get { return _inputMode == 2; } }

        /// <summary>
        /// The previous-year check runs first, and a save is ignored while a popup is open.
        /// </summary>
        public void saveRec() { if (blockedInPrevFyView()) return; if (IsPopupOpen) return; save(); }

        /// <summary>
        /// Closes the screen, asking first only when something would be lost.
        /// </summary>
        public void quitRec()
        {
            // Decide whether a confirmation popup is needed
            bool needsConfirmation;
            // The order matters. A previous-year view never asks, and in new mode any row with an
            // account name asks. Otherwise the prompt depends on KeyPressed. Example: a
            // modify-mode voucher opened and left untouched closes without a prompt.
            if (_isPrevFyView)
                needsConfirmation = false;
            else if (_inputMode == 1 && hasEntryData())
                needsConfirmation = true;
            else if (KeyPressed)
                needsConfirmation = true;
            else
                needsConfirmation = false;

            if (needsConfirmation)
            {
                if (!PopupService.Instance.ToQuitRec("Do you want to quit?", "Confirmation"))
                    return; // User said No — don't close
                // Skip the generic quit prompt in NavigationService
                NavigationService.Instance.SuppressNextQuitPrompt();
            }

            // Raised without a prompt when nothing needed confirming, or after the user answered
            // Yes.
            RequestClose?.Invoke(this, EventArgs.Empty);
        }

        public void escapeKeyHandler()
        {
            // Escape behaves like quit
            quitRec();
        }

        // Returns true if any account row has an account name
        private bool hasEntryData()
        {
            // A null grid counts as having no data.
            if (Entries != null)
                return Entries.Any(e => !string.IsNullOrWhiteSpace(e.AccountName));
            return false;
        }

        /// <summary>
        /// Lets the user switch the open voucher to another voucher type, then fits the amounts,
        /// labels, lists and series to the new type.
        /// </summary>
        public void changeVchType()
        {
            var vm = new FrmGetVchType1(_vchType);
            // When the picker has no types to offer, the user is warned and no popup is opened.
            if (vm._vm.VoucherTypeList.Count == 0)
            {
                PopupService.Instance.ShowWarning("No Voucher Types Available", "No other voucher types are available for switching.");
                return;
            }
            vm._vm.RequestClose += (s, e) => ClosePopup();
            OpenPopupModal(vm, () => vm.DialogResult);
            // The chosen type is read after OpenPopupModal returns. A cancelled dialog, a zero
            // result or the same type leave everything unchanged.
            if (!vm.DialogResult)
                return;
            short newVchType = vm.Result;
            if (newVchType == 0 || newVchType == _vchType)
                return;

            _vchType = newVchType;

            // Convert existing entry amounts to the AmountType implied by the new voucher type's semantics
            if (Entries != null)
            {
                foreach (var entry in Entries)
                {
                    // Blank rows are skipped, so only rows with an account get a new AmountType
                    // from getAmountType, based on the new type and their existing Amount.
                    if (entry != null && !string.IsNullOrWhiteSpace(entry.AccountName))
                    {
                        entry.AmountType = getAmountType(_vchType, entry.Amount);
                    }
                }
            }

            // Reapply labels, buttons, column visibility/headers for the new voucher type
            applyLabels(_vchType, _inputMode);

            // Refresh series + paymentmode lists for the new type and notify bindings
            loadDropDownData();
            OnPropertyChanged(nameof(SeriesOptions));

            // Re-validate current series with the new type — clears it and requests focus if invalid
            {
                // An empty series is left alone and no focus request is raised.
                string currentSeries = SeriesName;
                if (!string.IsNullOrEmpty(currentSeries))
                {
                    string masterName = MasterHelper.series2MasterName(_vchType, currentSeries);
                    // A non-zero code means the series name, mapped to its master name for the new
                    // type, exists in the series master.
                    if (MasterHelper.masterName2CodeIfExist(masterName, MasterConstants.SERIES_MAST) != 0)
                    {
                        // Setting the backing field to null before assigning the same name again
                        // makes the stored value differ from the incoming one, so the series is
                        // set afresh under the new type.
                        _seriesName = null;
                        SeriesName = currentSeries;
                        // Under NumberingType 1 the number is regenerated from the numbering setup
                        // and the voucher date, or today when no date is set.
                        if (_vchNumbering != null && _vchNumbering.NumberingType == 1)
                        {
                            string genVchNo = "";
                            _autoVchNo = VchHelper.GenerateAutoVchNumber(_vchNumbering, ref genVchNo, Date ?? DateTime.Today, 0);
                            InvoiceNumber = genVchNo;
                        }
                    }
                    else
                    {
                        // Clearing the series and asking the view to focus "Series" makes the user
                        // pick one that is valid for the new type.
                        SeriesName = "";
                        FocusRequested?.Invoke(this, "Series");
                    }
                }
            }
        }

        /// <summary>
        /// Carries the voucher type and code of the voucher to duplicate; the subscriber does the
        /// actual copy.
        /// </summary>
        public event Action<short, long> DuplicateVoucherRequested;

        /// <summary>
        /// Checks run in a fixed order, and the first to fail shows its message and stops:
        /// previous-year view, cancelled voucher, not in modify mode, then no create right for the
        /// type.
        /// </summary>
        public void copyRec()
        {
            if (blockedInPrevFyView()) return;
            // Cancelled vouchers cannot be copied
            if (IsCancelledVoucher)
            {
                PopupService.Instance.ShowWarning("Could not copy !", "Cancelled voucher could not be copied.");
                return;
            }
            // Copy only makes sense in modify mode
            if (_inputMode != 2)
            {
                PopupService.Instance.ShowWarning("Duplicate Voucher", "Duplicate is only available in Modify mode.");
                return;
            }
            // Per-voucher-type Create right gates duplication
            if (!Domain.Users.Policies.VoucherPolicy.canCreate(_vchType)())
            {
                PopupService.Instance.ShowError("Access Denied", "You don't have the rights to create this voucher.");
                return;
            }
            // canCreate(_vchType) returns a callable, and its result decides the right; the event
            // is raised only when that result is true.
            DuplicateVoucherRequested?.Invoke(_vchType, _vchCode);
        }

        /// <summary>Fired when printing is invoked in modify mode.</summary>
        public event Action PrintRequested;

        /// <summary>
        /// Printing itself is left to the PrintRequested subscriber; here only the previous-year
        /// and modify-mode gates apply.
        /// </summary>
        public void printRec()
        {
            if (blockedInPrevFyView()) return;
            if (_inputMode != 2) return;
            PrintRequested?.Invoke();
        }

        public event Action<short, long> ShowEmailRequested;

        /// <summary>
        /// Raises the request only in modify mode, where _vchCode names a saved voucher.
        /// </summary>
        public void showEmail()
        {
            if (_inputMode != 2) return;
            ShowEmailRequested?.Invoke(_vchType, _vchCode);
        }

        public event Action<short, long> ShowSMSRequested;

        /// <summary>
        /// Uses the same gate as showEmail: only modify mode raises the request.
        /// </summary>
        public void sendSMS()
        {
            if (_inputMode != 2) return;
            ShowSMSRequested?.Invoke(_vchType, _vchCode);
        }

        /// <summary>Fired when a post-save step is confirmed by the user.</summary>
        public event Action<AfterSaveActionType, long> AfterSaveActionRequested;

        /// <summary>Whether there is another post-save step queued.</summary>
        public bool HasPendingActions => _pendingSteps.Count > 0;

        /// <summary>Walks the queue until a step is confirmed or the queue is exhausted.</summary>
        public void dispatchNextPendingAction()
        {
            // Prompts for queued steps until one is confirmed, then raises it with the voucher
            // code stored by buildPendingSteps. Only one step is raised per call, so the page
            // calls again while HasPendingActions is true to reach the rest.
            var step = runNextPendingStep();
            if (step != null)
                AfterSaveActionRequested?.Invoke(step.Value, _pendingVchCode);
        }

        /// <summary>
        /// Walks post-save steps in config order, prompts for each configured step,
        /// returns the first confirmed step or null if all prompts were answered NO.
        /// </summary>
        private AfterSaveActionType? runNextPendingStep()
        {
            while (_pendingSteps.Count > 0)
            {
                // The step is dequeued before the prompt, so a declined step is dropped for good
                // and never asked again.
                var step = _pendingSteps.Dequeue();
                if (promptForStep(step))
                    return step;
            }
            return null;
        }

        /// <summary>
        /// Returns true without a prompt when prompting is off for a step, so an enabled step runs
        /// without asking. Returns false for a null config or an unlisted step.
        /// </summary>
        private bool promptForStep(AfterSaveActionType step)
        {
            if (_vchConfig == null) return false;
            switch (step)
            {
                case AfterSaveActionType.PrintDocument:
                    const int printerNo = 1;
                    // Flags and format names are read at index 1. A null array, an array of length
                    // 1 or a false flag all mean no prompt.
                    if (_vchConfig.PromptToPrintDoc == null || printerNo >= _vchConfig.PromptToPrintDoc.Length || !_vchConfig.PromptToPrintDoc[printerNo])
                        return true;
                    {
                        string docName = getDocNameForPrompt();
                        // Example: for a Receipt with DocFormatNames[1] "Format2", the question
                        // reads "Print Receipt (Format2) ?". With a blank name, the bracket part
                        // is left out.
                        string formatName = (_vchConfig.DocFormatNames != null && printerNo < _vchConfig.DocFormatNames.Length) ? _vchConfig.DocFormatNames[printerNo] : "";
                        string formatLabel = string.IsNullOrWhiteSpace(formatName) ? "" : " (" + formatName + ")";
                        return PopupService.Instance.AskYesNo($"Print {docName}{formatLabel} ?", $"{docName} Printing !");
                    }
                case AfterSaveActionType.PrintAccVch:
                    // Accounts voucher printing uses a single flag and format name rather than
                    // arrays.
                    if (!_vchConfig.PromptToPrintFaVch) return true;
                    {
                        string formatName = _vchConfig.FaVchFormatName ?? "";
                        string formatLabel = string.IsNullOrWhiteSpace(formatName) ? "" : " (" + formatName + ")";
                        return PopupService.Instance.AskYesNo($"Print Accounts Voucher{formatLabel} ?", "Accounts Voucher Printing !");
                    }
                case AfterSaveActionType.Email:
                    const int emailNo = 1;
                    // Follows the same index-1 rule as document printing, read from the e-mail
                    // arrays.
                    if (_vchConfig.PromptToPrintEmail == null || emailNo >= _vchConfig.PromptToPrintEmail.Length || !_vchConfig.PromptToPrintEmail[emailNo])
                        return true;
                    {
                        string formatName = (_vchConfig.EmailFormatName != null && emailNo < _vchConfig.EmailFormatName.Length) ? _vchConfig.EmailFormatName[emailNo] : "";
                        string formatLabel = string.IsNullOrWhiteSpace(formatName) ? "" : " (" + formatName + ")";
                        return PopupService.Instance.AskYesNo($"Send E-Mail{formatLabel} ?", "E-Mail Sending !");
                    }
                case AfterSaveActionType.SMS:
                    const int smsNo = 1;
                    // Follows the same index-1 rule, read from the SMS arrays.
                    if (_vchConfig.PromptToPrintSms == null || smsNo >= _vchConfig.PromptToPrintSms.Length || !_vchConfig.PromptToPrintSms[smsNo])
                        return true;
                    {
                        string formatName = (_vchConfig.SmsFormatName != null && smsNo < _vchConfig.SmsFormatName.Length) ? _vchConfig.SmsFormatName[smsNo] : "";
                        string formatLabel = string.IsNullOrWhiteSpace(formatName) ? "" : " (" + formatName + ")";
                        return PopupService.Instance.AskYesNo($"Send SMS{formatLabel} ?", "SMS Sending !");
                    }
            }
            return false;
        }

        /// <summary>
        /// Approval gate: only enqueues print/email/sms steps if resolveVoucherApproval reports
        /// the voucher as approved.
        /// </summary>
        private void buildPendingSteps(long vchCode)
        {
            // The queue is cleared and the voucher code stored before any early return. So a null
            // config or an unapproved voucher leaves an empty queue, and HasPendingActions is
            // false.
            _pendingSteps.Clear();
            _pendingVchCode = vchCode;
            if (_vchConfig == null) return;

            bool approved = true;
            try
            {
                // The approval lookup is resolved from the service registry; with no repository
                // registered, the voucher counts as approved.
                var masterSvcRepo = Controller.Registry.ServiceRegistry.Resolve<Controller.Interfaces.IMasterServiceRepository>();
                if (masterSvcRepo != null)
                {
                    // The user name comes from the user session when it is initialized, otherwise
                    // from GlobalVars.currUser. A missing value becomes an empty string.
                    string currUser = Domain.Users.Core.UserSession.isInitialized
                        ? (Domain.Users.Core.UserSession.userContext?.profile?.userName ?? "")
                        : (Controller.Constants.GlobalVars.currUser ?? "");
                    var approvalResult = masterSvcRepo.resolveVoucherApproval(
                        vchCode, _vchType, _vchSeriesCode, currUser,
                        (title, msg) => PopupService.Instance.ShowError(title, msg));
                    // Only the second item of the returned tuple decides approval; errors found
                    // during the check are shown through the passed callback.
                    approved = approvalResult.Item2;
                }
            }
            catch { approved = true; }

            // Any exception in the lookup leaves approved true, so only an explicit not-approved
            // result stops the queue.
            if (!approved) return;

            // Steps are queued in a fixed order, each only when its config flag is set: document
            // print, accounts voucher print, e-mail, then SMS.
            if (_vchConfig.PrintDocument) _pendingSteps.Enqueue(AfterSaveActionType.PrintDocument);
            if (_vchConfig.PrintFaVch) _pendingSteps.Enqueue(AfterSaveActionType.PrintAccVch);
            if (_vchConfig.PrintEmail) _pendingSteps.Enqueue(AfterSaveActionType.Email);
            if (_vchConfig.PrintSms) _pendingSteps.Enqueue(AfterSaveActionType.SMS);
        }

        /// <summary>
        /// Names the document in the print prompt; any type other than the four listed is called
        /// "Voucher".
        /// </summary>
        private string getDocNameForPrompt()
        {
            switch (_vchType)
            {
                case VoucherConstants.RECEIPT: return "Receipt";
                case VoucherConstants.PAYMENT: return "Payment";
                case VoucherConstants.DR_NOTE: return "Debit Note";
                case VoucherConstants.CR_NOTE: return "Credit Note";
                default: return "Voucher";
            }
        }

        #region Next / Prev Voucher Navigation

        public void prevRec()
        {
            if (blockedInPrevFyView()) return;

            // Navigation uses the current date, or now when none is set, and the number on screen,
            // together with the current code and series.
            DateTime currDate = Date ?? DateTime.Now;
            string currVchNo = InvoiceNumber ?? "";

            long? prevVchCode = _invoiceService.getPrevVch(_vchCode, _vchSeriesCode, currDate, currVchNo);
            // A null or non-positive code means there is no voucher in that direction.
            if (prevVchCode.HasValue && prevVchCode.Value > 0)
                loadVoucherForNextPrevRec(prevVchCode.Value);
            else
                PopupService.Instance.ShowWarning("Previous Voucher", "No more records found.");
        }

        public void nextRec()
        {
            if (blockedInPrevFyView()) return;

            DateTime currDate = Date ?? DateTime.Now;
            string currVchNo = InvoiceNumber ?? "";

            long? nextVchCode = _invoiceService.getNextVch(_vchCode, _vchSeriesCode, currDate, currVchNo);
            // Uses the same rule as prevRec, for the following voucher.
            if (nextVchCode.HasValue && nextVchCode.Value > 0)
                loadVoucherForNextPrevRec(nextVchCode.Value);
            else
                PopupService.Instance.ShowWarning("Next Voucher", "No more records found.");
        }

        /// <summary>
        /// Resets state tied to the previously loaded voucher, so a voucher reached by navigation
        /// is not treated as fed from the mobile app.
        /// </summary>
        private void initControls4NextPrevRec()
        {
            _loadDataFromCSMobileApp = false;
            _seriesCantChangeMsg = "";
        }

        private void loadVoucherForNextPrevRec(long vchCode)
        {
            // The DTO is fetched only to confirm the voucher can be loaded; loadVoucher then loads
            // it again by code.
            var dto = _invoiceService.getInvoiceByCode(vchCode, _vchType);
            if (dto == null)
            {
                PopupService.Instance.ShowWarning("Load Error", "Could not load voucher data.");
                return;
            }

            // _vchCode is set before loading, so the later clearing, audit and series checks read
            // the new voucher.
            _vchCode = vchCode;

            initControls4NextPrevRec();

            _isLoadingData = true;
            // The finally block resets the loading flag and wait cursor even if loadVoucher
            // throws.
            try { loadVoucher(vchCode); }
            finally { _isLoadingData = false; }

            int clrStatus = _invoiceService.getVchClearingStatus(_vchCode);
            // Any non-zero clearing status marks the voucher as reconciled.
            _isReconciled = clrStatus != 0;

            applyPostLoadConditions();
        }

        /// <summary>
        /// Applies audit/numbering/mobile-user conditions after loading via next/prev rec.
        /// Only runs in Modify mode.
        /// </summary>
        private void applyPostLoadConditions()
        {
            // Save is first re-enabled; then each check may disable it or set a series message for
            // the newly loaded voucher.
            if (_inputMode != 2) return;

            _saveDisabled = false;
            _saveDisabledReason = "";

            checkVchAuditStatus();
            updateControls4AutomaticVchNum();
            // Runs after the automatic-numbering check, so when both apply its series message
            // replaces that one.
            updateControls4CSUser();

            // Notifies bindings so the save command re-reads the disabled state.
            OnPropertyChanged(nameof(SaveCommand));
        }

        /// <summary>
        /// Disables saving when voucher audit is enabled and the voucher has been audited.
        /// </summary>
        private void checkVchAuditStatus()
        {
            if (!CompSettings.EnableVchAudit) return;
            // Only status 1 disables saving; any other status leaves it enabled.
            int auditStatus = _invoiceService.getAuditStatus(_vchCode);
            if (auditStatus == 1)
            {
                _saveDisabled = true;
                _saveDisabledReason = "This voucher cannot be modified as it has been Audited.";
            }
        }

        /// <summary>
        /// If automatic numbering, only the last voucher in the series can be modified
        /// (changing series would break the numbering sequence).
        /// Does NOT disable Save; only sets a warning message for the series combo.
        /// </summary>
        private void updateControls4AutomaticVchNum()
        {
            if (_vchNumbering == null) return;
            if (_vchNumbering.NumberingType != 1) return;

            // The message is set only when the lookup finds the last voucher in the series, for
            // the re-number frequency and date, and it is a different voucher.
            if (_invoiceService.getLastVchInSeries4AutomaticNum(
                    _vchSeriesCode,
                    _vchNumbering.ReNumFrequency,
                    Date ?? DateTime.Today,
                    out long lastVchCode) && lastVchCode != _vchCode)
            {
                _seriesCantChangeMsg = "In case of automatic voucher numbering, modifying series will disturb the voucher numbering sequence, hence only the last voucher feeded in that series can be modified.";
            }
        }

        /// <summary>
        /// If the series is tagged to a mobile app user, series selection is restricted.
        /// </summary>
        private void updateControls4CSUser()
        {
            // A voucher with no series code is skipped.
            if (_vchSeriesCode <= 0) return;
            var vchNumSvc = new VoucherNumberingService();
            string csUserName = "";
            // csUserName is filled by the service and shown in the message.
            if (vchNumSvc.CheckCSUserTagging(_vchSeriesCode, ref csUserName, false))
            {
                // The mobile-app message takes precedence; otherwise the tagged-user message
                // appears in modify mode only.
                if (_loadDataFromCSMobileApp)
                    _seriesCantChangeMsg = "Series cannot be modified as its numbering is 'Automatic' and the voucher has been feeded through Mobile App.";
                else if (_inputMode == 2)
                    _seriesCantChangeMsg = $"Series cannot be modified as series is tagged with Mobile App User '{csUserName}'";
            }
        }
        /// <summary>
        /// Set before loading a voucher fed through the mobile app; used to restrict series editing.
        /// </summary>
        public bool LoadDataFromCSMobileApp { get => _loadDataFromCSMobileApp; set => _loadDataFromCSMobileApp = value; }


        #endregion



        /// <summary>
        /// Deletes the loaded voucher after a chain of checks. Each failing check shows a message
        /// and stops, and the screen closes only after a successful delete.
        /// </summary>
        public void deleteRec()
        {
            if (blockedInPrevFyView()) return;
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

            string msg = "";
            bool askForAutoNumbering = false;

            // Data-Sync entitlement — blocks deletion if this user isn't allowed to delete the voucher
            if (CompSettings.EnableDataSyncToHO || CompSettings.EnableDataSyncToBO)
            {
                // Deletion rights under data sync are checked for the current and original series.
                // The service's message is used when it gives one.
                if (!(new VoucherSyncEntitlementService().UserHasAccessToVoucherSyncAction(
                        _vchType, Domain.Enums.SyncAction.Delete, _vchSeriesCode, _vchCode,
                        _originalVchSeriesCode, out string syncMsg)))
                {
                    PopupService.Instance.ShowError("Can't Delete!", string.IsNullOrEmpty(syncMsg) ? "You don't have the rights to delete this voucher in Data Sync. configuration." : syncMsg);
                    return;
                }
            }

            // Audit status — block if voucher is audited (super-user can override with confirm)
            if (CompSettings.EnableVchAudit)
            {
                int auditStatus = _invoiceService.getAuditStatus(_vchCode);
                if (auditStatus == 1)
                {
                    // A missing session or profile counts as not a super user, so the audited
                    // voucher cannot be deleted.
                    bool isSuperUser = Domain.Users.Core.UserSession.userContext?.profile?.isSuperUser ?? false;
                    if (isSuperUser)
                    {
                        if (!PopupService.Instance.AskYesNo("Audited Voucher!", "This voucher has been Audited. Do you still want to delete?"))
                            return;
                    }
                    else
                    {
                        PopupService.Instance.ShowError("Can't Delete!", "This voucher cannot be deleted as it has been Audited.");
                        return;
                    }
                }
            }

            // canBeDeleted — may report an automatic-numbering warning that the user can override
            if (!_invoiceService.canBeDeleted(_vchCode, _vchType, ref msg))
            {
                // This sentinel message marks a warning the user may override; any other message
                // blocks deletion.
                if (msg == "__AUTO_VCH_NUM_WARN_DELETE__")
                {
                    if (!PopupService.Instance.AskYesNo(
                        "In case of automatic voucher numbering, it is suggested to cancel this voucher to maintain voucher numbering sequence. Are you sure you want to delete ?",
                        "Delete Voucher !"))
                        return;
                    // The user has already confirmed here, so the generic delete prompt below is
                    // skipped.
                    askForAutoNumbering = true;
                }
                else
                {
                    PopupService.Instance.ShowError("Cannot Delete", msg);
                    return;
                }
            }

            // Bank reconciliation and ITC status warnings
            if (!askForBankRecoWarning()) return;
            // Bank reconciliation and then ITC warnings each get the chance to stop the delete;
            // false means the user declined.
            if (!askForITCStatusWarning()) return;

            // Confirmation
            if (askForAutoNumbering || PopupService.Instance.ToDeleteMaster("Do you want to delete this voucher?", "Delete Voucher"))
            {
                // Freeze-date check
                if (Date.HasValue)
                {
                    // The frozen-date check runs after confirmation, and only when the voucher has
                    // a date.
                    if (FreezingService.IsDateFrozen(_vchType, 0, Date.Value, out string frzMsg))
                    {
                        PopupService.Instance.ShowWarning("Can Not Delete !", frzMsg);
                        return;
                    }
                }

                // The code is kept before deleting, so the image cleanup gets the deleted
                // voucher's code.
                long deletedVchCode = _vchCode;
                if (_invoiceService.delete(_vchCode, _vchType, ref msg))
                {
                    // The image is removed only after the voucher delete succeeds. A failed delete
                    // shows the service's message and keeps the screen open.
                    cascadeDeleteVoucherImage(deletedVchCode);
                    string vchTypeName = GetVchTypeName();
                    PopupService.Instance.ShowSuccess("Deleted", $"{vchTypeName} deleted successfully.");
                    RequestClose?.Invoke(this, EventArgs.Empty);
                }
                else
                {
                    PopupService.Instance.ShowError("Delete Failed", msg);
                }
            }
        }

        /// <summary>
        /// Names the voucher in the success message; types other than receipt and payment are
        /// called "Voucher".
        /// </summary>
        private string GetVchTypeName()
        {
            switch (_vchType)
            {
                case VoucherConstants.RECEIPT: return "Receipt Voucher";
                case VoucherConstants.PAYMENT: return "Payment Voucher";
                default: return "Voucher";
            }
        }


        private bool _isLoadingData
        {
            get => _isLoadingDataBacking;
            // Each set also changes the mouse cursor for the whole application: Wait while true,
            // and null, which restores the normal cursor, when false.
            set
            {
                _isLoadingDataBacking = value;
                // Shows the wait cursor while loading
                System.Windows.Input.Mouse.OverrideCursor = value ? System.Windows.Input.Cursors.Wait : null;
            }
        }

        public bool QuitAfterSaving { get; set; }
        public bool UsedForDuplicateVch { get; set; }

        /// <summary>
        /// Loads a voucher from a pre-built InvoiceDTO — used by cross-screen callers.
        /// </summary>
        public void loadPreDefinedVchData(InvoiceDTO dto)
        {
            // Null input is ignored. Otherwise the DTO fields are applied first and the numbering
            // logic runs on top of them.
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

        #region Cancel / Activate Voucher

        /// <summary>
        /// Toggles cancelled-voucher state.
        /// If the voucher is currently cancelled, asks to Activate it.
        /// If not cancelled, asks to Cancel it, appends a standard cancellation note to
        /// the Narration, then saves the voucher.
        /// </summary>
        public void cancelVoucher()
        {
            // Cancel and activate run only in modify mode and outside a previous-year view.
            if (blockedInPrevFyView()) return;
            if (_inputMode != 2) return;

            // A temporary voucher cannot be cancelled when cloud sync is enabled
            if (CompSettings.EnableCloudSync && !_cancelledVoucher && VchOtherInfoDetails.SameSeriesTempVchFlag)
            {
                PopupService.Instance.ShowWarning("Can't Cancel !", "Temporary Voucher cannot be cancelled.");
                return;
            }

            // User changed series/date/vchno after loading — can't cancel/activate until they reload fresh.
            bool seriesChanged = CommonFunctions.CompareStr(SeriesName ?? "", _originalSeriesName ?? "") != 0;
            // Null texts compare as empty strings. A missing date becomes DateTime.MinValue, which
            // differs from any real original date.
            bool dateChanged = (Date ?? DateTime.MinValue).Date != _originalDate.Date; // date-only comparison, time ignored
            bool vchNoChanged = CommonFunctions.CompareStr(InvoiceNumber ?? "", _originalVchNo ?? "") != 0;

            // Example: if a loaded voucher's number is edited from "15" to "16", it cannot be
            // cancelled or activated until it is reloaded.
            if (seriesChanged || dateChanged || vchNoChanged)
            {
                string intent = _cancelledVoucher ? "activate" : "cancel";
                PopupService.Instance.ShowWarning("Can't Cancel !", $"You can not {intent} voucher after changing Series/Date/VchNo.");
                return;
            }

            if (!_cancelledVoucher)
            {
                // --- CANCEL path ---

                if (CompSettings.EnableDataSyncToHO || CompSettings.EnableDataSyncToBO)
                {
                    // Cancel is checked against the Delete sync action, with the same series
                    // arguments as deleteRec.
                    if (!(new VoucherSyncEntitlementService().UserHasAccessToVoucherSyncAction(
                            _vchType, Domain.Enums.SyncAction.Delete, _vchSeriesCode, _vchCode,
                            _originalVchSeriesCode, out string syncMsg)))
                    {
                        PopupService.Instance.ShowWarning("Can't Cancel !", syncMsg);
                        return;
                    }
                }

                // Audit rule comes BEFORE the bank-reco warning, so an audited voucher
                // gets this specific message (if non-super-user) rather than the generic warning.
                bool isSuperUser = Domain.Users.Core.UserSession.userContext?.profile?.isSuperUser ?? false;
                if (CompSettings.EnableVchAudit && _invoiceService.getAuditStatus(_vchCode) == 1)
                {
                    if (isSuperUser)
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

                // Bank reco warning BEFORE the generic Cancel? prompt
                if (!askForBankRecoWarning()) return;

                // ITC status warning
                if (!askForITCStatusWarning()) return;

                // The final confirmation comes last, after every rule and warning has passed.
                if (!PopupService.Instance.AskYesNo("Voucher Cancellation !", "Do you want to Cancel this Voucher ?"))
                    return;

                // getCancelledNarration reports through noteAppended whether the cancellation note
                // was produced; if not, nothing is changed and nothing is saved.
                bool noteAppended = true;
                string newNarration = getCancelledNarration(ref noteAppended);
                if (!noteAppended) return;

                Narration = newNarration;
                // The voucher data is flushed for cancellation before the flag is set and the
                // bindings notified.
                flushForCancelled();
                IsCancelledVoucher = true;
                OnPropertyChanged(nameof(IsGridEnabled));
                OnPropertyChanged(nameof(ShowCancelledLabel));
                // Saves immediately
                save();
            }
            else
            {
                // --- ACTIVATE path ---

                if (CompSettings.EnableDataSyncToHO || CompSettings.EnableDataSyncToBO)
                {
                    // Activation uses the same Delete sync check as cancellation.
                    if (!(new VoucherSyncEntitlementService().UserHasAccessToVoucherSyncAction(
                            _vchType, Domain.Enums.SyncAction.Delete, _vchSeriesCode, _vchCode,
                            _originalVchSeriesCode, out string syncMsg)))
                    {
                        PopupService.Instance.ShowWarning("Can't Activate !", syncMsg);
                        return;
                    }
                }

                if (!PopupService.Instance.AskYesNo("Voucher Activation !", "Do you want to Activate this Voucher ?"))
                    return;

                IsCancelledVoucher = false;
                OnPropertyChanged(nameof(IsGridEnabled));
                OnPropertyChanged(nameof(ShowCancelledLabel));
                // Note: activate path does NOT append narration and does NOT save here.
            }
        }

        #endregion



        public void clearFields()
        {
            // Resets the screen for a new voucher; _vchCode 0 means no saved voucher is loaded.
            _vchCode = 0;
            VoucherImagePath = "";
            PartyImagePath = "";
            InvoiceNumber = "";
            Narration = "";
            ModifyRemarks = "";
            CurrentRowAccountBalance = "";
            PaymentMode = "";
            // Type resets to "Regular" rather than to an empty value.
            Type = "Regular";
            GSTNature = null;
            PDCDate = null;

            // Compute new vch no after setting series
            applyVchNumberingLogic();
            // Reset config-driven defaults
            initializeDefaults();
            UpdateTranDateSetting();

            Entries.Clear();
            // The grid always restarts with 30 blank rows, each wired to Entry_PropertyChanged so
            // edits in any row reach this view model.
            for (int i = 0; i < 30; i++)
            {
                var entry = new AccEntryViewModel();
                entry.PropertyChanged += Entry_PropertyChanged;
                Entries.Add(entry);
            }

            VchOtherInfoDetails = new VchOtherInfoDTO();
            _vchGstSumAcc = new VchGstSumDTO();

            // Totals are recalculated over the blank rows.
            calculateTotals();

            OnPropertyChanged(nameof(Entries));
            OnPropertyChanged(nameof(VchOtherInfoDetails));
            // Cleared so that quitRec does not prompt for an untouched new voucher; the blank rows
            // also make hasEntryData false.
            _keyPressed = false;
            // Signal the page to reset code-behind tracking state (placed after clearing)
            RequestReset?.Invoke(this, EventArgs.Empty);

            // Runs after the reset signal, as the last step of clearing.
            triggerSameSeriesReconcileAfterClear();
        }
    }
}
