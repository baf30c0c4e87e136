/*
 * Validates the customer and supplier account master form and runs its save sequence.
 * validateGroup checks the group and, when asked, queues follow-up popups that
 * ProcessNextValidationPopup runs one per call. validateInputs chains the mandatory checks, and
 * ProcessAtSaving adds freezing, dealer-type, station, broker, Schedule III, bill-by-bill,
 * branch-balance and master-series steps, stopping at the first failure. save checks permissions,
 * runs ProcessAtSaving and then creates or modifies the account through accountService. Fields
 * shared across calls include _mode (2 means modify), _oldGroupName, _accountCode and flags such
 * as _whatsAppContinueAck and _lastValidatedGstin_State, which stop repeated prompts.
 */
using System;
using System.Drawing.Imaging;
using System.Linq;
using Controller.BusyObjects;
using Controller.Constants;
using Controller.Helpers;
using Controller.Services;
using Domain.Common;
using Domain.Models;
using Microsoft.VisualBasic;
using Presentation.Helpers;
using Presentation.Services;
using Presentation.Views;
using System.Runtime.CompilerServices;
using System.Reflection;
using System.Windows;
using System.Windows.Input;

namespace Presentation.ViewModels
{
    /// <summary>
    /// ViewModel for the Customer/Supplier Master form.
    /// Handles creation and modification of customer and supplier master records.
    /// </summary>
    internal partial class CustomerMastViewModel : ViewModelBase, IKeyHandler
    {
        /// <summary>
        /// Builds a GSTIN lookup request from the form, passes it to
        /// GSTINValidationService.TryBuildAccountUpdateUdt, and raises RequestApplyGSTINUpdate with
        /// the filled result so the form can apply it. Returns true when the service succeeds and
        /// false when it fails or the edition check blocks it.
        /// </summary>
        private bool runAutoGSTINValidation(string gstin)
        {
            // Filled by the edition check below and shown as the warning text when that check
            // returns true; nothing else in the method runs in that case.
            string blsExpireMsg = "";
            if (CommonFnc.BLSExpired4BasicOnwardEditionInGSTIndia(ref blsExpireMsg))
            {
                Presentation.Services.PopupService.Instance.ShowWarning("Can't Proceed !", blsExpireMsg);
                return false;
            }

            Controller.Services.GSTINValidationService svc = new Controller.Services.GSTINValidationService();
            // Maps the selected filing frequency to the service's integer, ignoring case:
            // "Monthly" gives 1, "Quarterly" gives 2, and any other value, including null, stays
            // 0.
            int filingFreqInt = 0;
            if (string.Equals(SelectedFillingFreq, "Monthly", StringComparison.OrdinalIgnoreCase))
                filingFreqInt = 1;
            else if (string.Equals(SelectedFillingFreq, "Quarterly", StringComparison.OrdinalIgnoreCase))
                filingFreqInt = 2;

            // A null dealer type is passed as an empty string, so GetDealerType always receives a
            // non-null name.
            int dealerType = CommonFnc.GetDealerType(SelectedDealerType ?? "");

            // The entries are positional, as the index comments show, so their order must stay as
            // listed. Only the party name, GSTIN, country and contact fields carry form values.
            Microsoft.VisualBasic.Collection addnlData = new Microsoft.VisualBasic.Collection();
            addnlData.Add(AccName ?? ""); // 0 PartyName
            addnlData.Add(gstin); // 1 GSTIN_Pan
            // Slots 2 to 7 are sent as empty strings so that the later entries keep their
            // positions.
            addnlData.Add("");    // 2 Address_AddressingName
            addnlData.Add("");    // 3 Dist
            addnlData.Add("");    // 4 Station
            addnlData.Add("");    // 5 Pin
            addnlData.Add("");    // 6 State
            addnlData.Add("");    // 7 PanNo
            addnlData.Add(SelectedCountry ?? ""); // 8 Country
            addnlData.Add(Mobile ?? "");          // 9 MobileNo
            addnlData.Add(TelNo ?? "");           // 10 LandLineNo
            addnlData.Add(Email ?? "");           // 11 EmailId
            addnlData.Add(ContactPerson ?? "");   // 12 ContactPerson

            string err = "";
            // Starts as the default value and is filled by the service through the ref argument,
            // together with err on failure.
            Controller.DTOs.udtGeneral data = default;
            if (svc.TryBuildAccountUpdateUdt(gstin, filingFreqInt, dealerType, addnlData, ref data, ref err, true))
            {
                // A successful call that leaves data null raises no event but still reports
                // success to the caller.
                if (data != null)
                {
                    RequestApplyGSTINUpdate?.Invoke(data);
                }
                return true;
            }
            else
            {
                // A failure with a blank error message returns false without any popup.
                if (!string.IsNullOrWhiteSpace(err))
                {
                    Presentation.Services.PopupService.Instance.ShowWarning("GSTIN Validate !!", err);
                }
                return false;
            }
        }

        /// <summary>Validates the selected group, showing error if invalid. Returns true if valid.</summary>
        public bool validateGroup(bool showMessage = false, bool queueValidationPopups = true)
        {
            // While _suppressValidation is set, the group counts as valid and nothing else below
            // runs: no errors are cleared, no codes are looked up and no popups are queued.
            if (_suppressValidation)
            {
                return true;
            }

            // Clears any earlier error on SelectedGroup first, so a stale error does not remain
            // when this run passes or returns early.
            ClearErrors("SelectedGroup");
            // The group is not checked until an account name exists, so a blank form does not
            // raise group errors.
            if (string.IsNullOrWhiteSpace(AccName)) return true;

            if (string.IsNullOrWhiteSpace(SelectedGroup))
            {
                // _isShowingMessage stops a second message from opening while one is already
                // shown. It is reset right after the call, so later validations can show messages
                // again.
                if (showMessage && !_isShowingMessage)
                {
                    _isShowingMessage = true;
                    
                    PopupService.Instance.FieldInvalidMsg("Group Name can't be blank", "Invalid Data !!");

                    _isShowingMessage = false;
                }

                return false;
            }

            // The group must already exist as an account group master. Existence alone decides
            // validity here; the code is looked up only after this passes.
            bool valid = MasterHelper.MasterNameExist(SelectedGroup, MasterConstants.AGRP_MAST, false);
            if (!valid)
            {
                if (showMessage && !_isShowingMessage)
                {
                    _isShowingMessage = true;

                    PopupService.Instance.FieldInvalidMsg("Invalid Parent Group.", "Invalid Data !!");

                    _isShowingMessage = false;
                }

                return false;
            }

            // _grpCode is refreshed only for a group that passed the existence check, so a failed
            // run keeps the previous code.
            _grpCode = MasterHelper.masterName2CodeIfExist(SelectedGroup, MasterConstants.AGRP_MAST);
            // In modify mode, a change of group is checked against freezing rules. The comparison
            // is trimmed and case-insensitive, so " Debtors" and "debtors" count as the same
            // group.
            if (_mode == 2)
            {
                if (!string.Equals((SelectedGroup ?? "").Trim(), (_oldGroupName ?? "").Trim(), StringComparison.OrdinalIgnoreCase))
                {
                    // An unparsable OpBal parses as 0. Because && binds tighter than ||,
                    // opBalExist is true when the opening balance is non-zero, or when the account
                    // already has a code above 0 and the master service reports transactions for
                    // it. For example, OpBal "0" with _accountCode 0 gives false without querying
                    // transactions.
                    double.TryParse(OpBal, out double curOpBal);
                    string tranMsg = "";
                    bool opBalExist = curOpBal != 0 || _accountCode > 0 && _masterService.isTranExistForMaster(_accountCode, MasterConstants.ACC_MAST, ref tranMsg);
                    // FreezingService decides whether the group may change, given whether a
                    // balance or transactions exist, and supplies the message shown when it may
                    // not.
                    if (!FreezingService.CanChangeGroup(opBalExist, out string changeMsg))
                    {
                        if (showMessage && !_isShowingMessage)
                        {
                            _isShowingMessage = true;

                            PopupService.Instance.ShowError("Can't Change !", changeMsg);

                            _isShowingMessage = false;
                        }

                        // Revert selection on View Model without triggering validations again (since we are already inside validateGroup)
                        SelectedGroup = _oldGroupName;
                        return false;
                    }
                }
            }

            // Follow-up popups are queued only when messages are wanted and queuing is allowed.
            // validateInputs passes false for the latter, so a save does not restart the popup
            // chain.
            if (showMessage && queueValidationPopups)
            {
                // Clears the queue first so that leftover actions from an earlier chain do not run
                // in this one.
                _validationPopupQueue.Clear();

                // === QUEUE VALIDATION POPUPS ===
                var cfgSvc = new Controller.Services.MastConfigService();
                // Each *Confirmed flag leaves out a popup the user has already confirmed. Optional
                // fields are queued only when the master config reports optional fields for
                // setting 2.
                if (cfgSvc.HasOptionalFields(2) && !_optionalFieldsConfirmed)
                    _validationPopupQueue.Enqueue(() => OpenOptionalFields());

                // Budget target, depreciation and both TDS popups are always queued here; whether
                // each one actually shows anything is left to the method it calls.
                _validationPopupQueue.Enqueue(() => OpenBudgetTarget());
                if (!_creditLimitConfirmed)
                    _validationPopupQueue.Enqueue(() => OpenCreditLimitPopup());
                _validationPopupQueue.Enqueue(() => OpenDepreciation());
                _validationPopupQueue.Enqueue(() => OpenTDSInfo());
                _validationPopupQueue.Enqueue(() => OpenTDSInfoExpenseAcc());

                // The cost-centre popup is queued only when sub-ledgers are off and cost centres
                // are on.
                if (!CompSettings.MaintainSubLedger && CompSettings.CostCentres)
                {
                    long groupCode99 = MasterHelper.masterName2CodeIfExist(SelectedGroup, MasterConstants.AGRP_MAST);
                    // In create mode, a group under group code 109 switches CostCenterApplicable
                    // on. _ccApplicableDefaultVal is then set, so this default is applied only
                    // once and a later user choice is not overwritten.
                    if (_mode == 1 && MasterHelper.ifChild(groupCode99, 109L) && !_ccApplicableDefaultVal)
                        CostCenterApplicable = true;

                    _validationPopupQueue.Enqueue(() => ShowCostCentreInfo());
                    _ccApplicableDefaultVal = true;
                }
                // The notes popup runs through the RequestShowNotes event and is skipped once
                // notes are confirmed or when account master notes are disabled.
                if (CompSettings.EnableAccMastNotes && !_notesConfirmed)
                    _validationPopupQueue.Enqueue(() => RequestShowNotes?.Invoke());

                long groupCode100 = MasterHelper.masterName2CodeIfExist(SelectedGroup, MasterConstants.AGRP_MAST);
                // Tag master series is queued for groups under group code 116 or 117 until it has
                // been confirmed.
                if ((MasterHelper.ifChild(groupCode100, 116L) || MasterHelper.ifChild(groupCode100, 117L)) && !_tagSeriesConfirmed)
                    _validationPopupQueue.Enqueue(() => ShowTagMasterSeries());

                // Starts the chain by running the first queued popup; each later popup runs only
                // when ProcessNextValidationPopup is called again.
                ProcessNextValidationPopup();
            }

            return true;
        }

        /// <summary>
        /// Runs at most one queued action per call and sets _isProcessingValidationPopups while
        /// actions remain. A call on an empty queue clears the flag, so the chain ends only after
        /// one extra call past the last popup.
        /// </summary>
        public void ProcessNextValidationPopup()
        {
            if (_validationPopupQueue.Count > 0)
            {
                _isProcessingValidationPopups = true;
                var action = _validationPopupQueue.Dequeue();
                action?.Invoke();
            }
            else
            {
                _isProcessingValidationPopups = false;
            }
        }

        /// <summary>Validates all mandatory fields before save. Returns true if valid.</summary>
        public bool validateInputs()
        {
            // The && chain stops at the first failing check, so later checks and their popups do
            // not run. For example, a blank group means GSTIN duplicates are never looked up.
            return validateAccName(showMessage: true)
                && validateAlias(showMessage: true)
                && validateGroup(showMessage: true, queueValidationPopups: false)
                && validateDefaultSaleType()
                && validateGSTINField()
                && validateSubLedgerGenLedgerName();
        }

        /// <summary>Validates General Ledger Name for Sub-Ledger. Returns true if valid or not applicable.</summary>
        private bool validateSubLedgerGenLedgerName()
        {
            // Applies only when sub-ledgers are maintained and this account is a sub-ledger; in
            // every other case it passes.
            if (!CompSettings.MaintainSubLedger) return true;
            if (!IsSubLedger) return true;

            if (string.IsNullOrWhiteSpace(SelectedLedgerName))
            {
                PopupService.Instance.FieldInvalidMsg(
                    "Please specify General Ledger name of this Sub Ledger.",
                    "Invalid Data !");
                return false;
            }

            return true;
        }

        /// <summary>Validates Default Sale Type. Returns true if valid or not applicable.</summary>
        private bool validateDefaultSaleType()
        {
            // A blank sale type fails only while the default sale type option is enabled.
            if (DefaultSaleTypeEnabled && string.IsNullOrWhiteSpace(DefaultSaleTypeName))
            {
                PopupService.Instance.ShowWarning("Invalid Sale Type !", "Default Sale Type can not be blank.");
                return false;
            }

            return true;
        }

        /// <summary>Validates Default Purc. Type. Returns true if valid or not applicable.</summary>
        private bool validateDefaultPurcType()
        {
            // Same rule as the sale type check: a blank name fails only while the default purchase
            // type option is enabled.
            if (DefaultPurcTypeEnabled && string.IsNullOrWhiteSpace(DefaultPurcTypeName))
            {
                PopupService.Instance.ShowWarning("Invalid Purc. Type !", "Default Purc. Type can not be blank.");
                return false;
            }

            return true;
        }

        /// <summary>Validates IT PAN length (must be exactly 10 characters if specified). Returns true if valid.</summary>
        public bool validateITPAN(bool showMessage = false)
        {
            // A blank PAN passes, and so does any PAN when validation is suppressed or the company
            // country code is not 1.
            if (_suppressValidation) return true;
            if (string.IsNullOrWhiteSpace(ITPAN)) return true;

            if (CompSettings.Country != 1)
            {
                return true;
            }

            // The length is taken without trimming, so surrounding spaces count toward the
            // required 10 characters.
            if (ITPAN.Length != 10)
            {
                if (showMessage)
                {
                    PopupService.Instance.ShowWarning("Invalid PAN !", "IT PAN must be exactly 10 characters.");
                }

                return false;
            }

            return true;
        }

        /// <summary>Validates PIN Code when e-Way Bill / e-Invoice is required. Returns true if valid or not required.</summary>
        public bool validatePinCode()
        {
            if (_suppressValidation) return true;
            // Runs only when e-Way Bill or e-Invoice is required and the company country code is
            // 1; otherwise any PIN passes.
            if (!CompSettings.EWayBillReqd && !CompSettings.EInvoiceReq) return true;

            if (CompSettings.Country != 1) return true;

            if (!string.IsNullOrWhiteSpace(PinCode))
            {
                // The PIN is trimmed before both checks. For example, " 560001 " passes, while
                // "56001" (5 digits) or "56000A" fails with a warning.
                string trimmedPin = PinCode.Trim();
                bool isAllDigits = trimmedPin.All(char.IsDigit);

                if (trimmedPin.Length != 6 || !isAllDigits)
                {
                    PopupService.Instance.ShowMessageWithResultSync(MessageBoxType.Warning, "Can't proceed !",
                        "The entered PIN Code must be a 6-digit and numeric value only.",
                        "OK", "");
                    return false;
                }
            }
            else
            {
                // For a blank PIN, an empty group leaves groupCode at 0 before the party check.
                // Only party groups trigger the continue prompt; other groups pass with no PIN.
                int groupCode = 0;
                if (!string.IsNullOrEmpty(SelectedGroup))
                    groupCode = CommonFnc.masterName2Code(SelectedGroup, MasterConstants.AGRP_MAST);

                bool isParty = MasterHelper.ifParty(groupCode);

                if (isParty)
                {
                    int result = PopupService.Instance.ShowMessageWithResultSync(MessageBoxType.Warning, 
                        "PIN Code Missing",
                        "PIN Code is not specified. Would you like to Continue?",
                        "Yes", "No");
                    // A result of 1 (the first button, "Yes") lets validation continue, and any
                    // other result stops it.
                    return result == 1;
                }
            }

            return true;
        }

        /// <summary>Validates Aadhaar No. against duplicate records. Returns true if valid or not entered.</summary>
        public bool validateAadhaarNo()
        {
            if (_suppressValidation) return true;

            if (string.IsNullOrWhiteSpace(AadhaarNo)) return true;

            // When accountService is null, the ?. operator yields null and the check passes.
            // Otherwise the current _accountCode is passed along with the number to find another
            // party that already uses it.
            string existingParty = accountService?.IsAadhaarNoAlreadyExist(AadhaarNo, _accountCode);

            if (!string.IsNullOrEmpty(existingParty))
            {
                int result = PopupService.Instance.ShowMessageWithResultSync(MessageBoxType.Warning, 
                    "Duplicate Aadhaar",
                    $"Aadhaar No. is same as specified in Party '{existingParty}'. Would you like to Continue?",
                    "Yes", "No");
                // A duplicate only warns: answering "Yes" (result 1) continues anyway.
                return result == 1;
            }

            return true;
        }

        /// <summary>Validates WhatsApp No. format and continues with user acknowledgment if needed. Returns true if valid or acknowledged.</summary>
        public bool validateWhatsApp()
        {
            if (_suppressValidation) return true;
            if (string.IsNullOrWhiteSpace(Whatsapp)) return true;

            // The digits-only check applies for every country. Once the user accepts any of the
            // three warnings, _whatsAppContinueAck stays set and all later calls skip every
            // prompt.
            if (!Whatsapp.All(char.IsDigit) && !_whatsAppContinueAck)
            {
                int result = PopupService.Instance.ShowMessageWithResultSync(MessageBoxType.Warning, 
                    "Invalid WhatsApp No.",
                    "WhatsApp No. should be numeric starting with country code without '+' sign or '0'. (E.g. 9199XXXXXXXX). Do you want to continue ?",
                    "Yes", "No");
                if (result == 1)
                {
                    _whatsAppContinueAck = true;
                    return true;
                }

                return false;
            }

            // The length and leading-zero checks apply only for company country code 1.
            if (CompSettings.Country != 1) return true;

            // For example, "98765" (5 characters) prompts, while "9198765432" (10 characters) goes
            // on to the next check.
            if (Whatsapp.Length < 10 && !_whatsAppContinueAck)
            {
                int result = PopupService.Instance.ShowMessageWithResultSync(MessageBoxType.Warning,
                    "Invalid WhatsApp No.",
                    "WhatsApp No. cannot be less than 10 characters. Do you want to continue ?",
                    "Yes", "No");
                if (result == 1)
                {
                    _whatsAppContinueAck = true;
                    return true;
                }

                return false;
            }

            // Catches numbers longer than 10 that start with "0", such as "09198765432"; numbers
            // of exactly 10 digits starting with "0" are not prompted here.
            if (Whatsapp.Length > 10 && Whatsapp.StartsWith("0") && !_whatsAppContinueAck)
            {
                int result = PopupService.Instance.ShowMessageWithResultSync(MessageBoxType.Warning,
                    "Invalid WhatsApp No.",
                    "WhatsApp No. should be starting with country code without  '+' sign or '0'. (E.g. 9199XXXXXXXX). Do you want to continue ?",
                    "Yes", "No");
                if (result == 1)
                {
                    _whatsAppContinueAck = true;
                    return true;
                }

                return false;
            }

            return true;
        }

        /// <summary>Checks if account creation/modification is blocked due to group-level balance freezing. Returns true if frozen.</summary>
        public bool CheckGroupAccBalOnSpot()
        {
            // Returns true when the account is blocked, after showing the error. A false result
            // means no freezing applies or the group cannot be resolved.
            if (!CompSettings.DataFreezed4Account)
                return false;

            if (string.IsNullOrWhiteSpace(SelectedGroup))
                return false;

            bool ifExists = false;
            // A code of 0 or below means the group could not be resolved, and the account is then
            // not treated as frozen.
            int groupCode = MasterHelper.masterName2CodeIfExist(SelectedGroup, MasterConstants.AGRP_MAST, ref ifExists);
            if (groupCode <= 0)
                return false;

            string grpName;
            // Create path: a frozen group blocks a new account only when it carries an opening
            // balance.
            if (_mode != 2)
            {
                if (FreezingService.IsAccountBalanceFrozen(groupCode, DateTime.MinValue, out grpName))
                {
                    // An empty or unparsable OpBal gives 0, which allows the account. The sign
                    // flips for "D", so "500" with DrCr "D" gives -500, which is non-zero and
                    // blocks.
                    double.TryParse(OpBal ?? "0", out double openAmt);
                    if (string.Equals(DrCr, "D", StringComparison.OrdinalIgnoreCase))
                        openAmt = -openAmt;

                    if (openAmt == 0)
                        return false;

                    PopupService.Instance.ShowError("Invalid Data !",
                                    "Cannot create new account in this account group as Account level freezing is applied");
                    return true;
                }
            }
            else
            {
                // Modify path: if the group is unchanged, freezing is not checked here at all.
                int oldGroupCode = MasterHelper.masterName2CodeIfExist(_oldGroupName ?? string.Empty, MasterConstants.AGRP_MAST, ref ifExists);
                if (groupCode == oldGroupCode)
                    return false;

                // The old group is checked before the new one, so a frozen old group is reported
                // even when the new group is frozen too.
                if (oldGroupCode > 0 && FreezingService.IsAccountBalanceFrozen(oldGroupCode, DateTime.MinValue, out grpName))
                {
                    PopupService.Instance.ShowError("Invalid Data !",
                                    $"Cannot modify account in this account group as Account level freezing is applied in {_oldGroupName ?? string.Empty}.");
                    return true;
                }

                if (FreezingService.IsAccountBalanceFrozen(groupCode, DateTime.MinValue, out grpName))
                {
                    PopupService.Instance.ShowError("Invalid Data !",
                                    $"Cannot modify account in this account group as Account level freezing is applied in {SelectedGroup}.");
                    return true;
                }
            }

            return false;
        }

        /// <summary>Validates GSTIN format and duplicates. Returns true if valid.</summary>
        public bool validateGSTINField()
        {
            if (_suppressValidation) return true;
            if (string.IsNullOrWhiteSpace(Gstin_Pan)) return true;

            // The GSTIN is trimmed and uppercased and the state is trimmed to build the cache key.
            // For example, " ab12 " with state " X " gives "AB12|X".
            string gstinStr = Gstin_Pan.Trim().ToUpper();
            string stateStr = (SelectedState ?? "").Trim();
            string compositeKey = $"{gstinStr}|{stateStr}";

            // A GSTIN and state pair that already passed skips every check and prompt, including
            // the party and duplicate checks.
            if (compositeKey == _lastValidatedGstin_State)
                return true;

            // Party check
            int groupCode = 0;
            if (!string.IsNullOrEmpty(SelectedGroup))
                groupCode = CommonFnc.masterName2Code(SelectedGroup, MasterConstants.AGRP_MAST);
            // Non-party groups pass before the state and dealer type are looked up, and they are
            // not cached.
            if (!MasterHelper.ifParty(groupCode)) return true;

            long gstinState = CommonFnc.masterName2Code(SelectedState, MasterConstants.STATE_MAST);
            int typeOfDealerInt = accountService.getTypeOfDealer(SelectedDealerType);
            string msg = "";
            bool valid = true;

            // Dealer type 5 uses the separate GSTINValidation4GovtParty check; every other type
            // goes through GSTINValidation with that dealer type.
            if (typeOfDealerInt == 5)
                valid = MasterHelper.GSTINValidation4GovtParty(gstinStr, gstinState, ref msg);
            else
                valid = MasterHelper.GSTINValidation(gstinStr, gstinState, out msg, false, typeOfDealerInt);

            // Only a failed check that produces a message prompts. Answering anything but "Yes"
            // (1) rejects the GSTIN, and the key is then not cached.
            if (!valid && !string.IsNullOrEmpty(msg))
            {
                if (PopupService.Instance.ShowMessageWithResultSync(MessageBoxType.Warning, "GSTIN Validation", msg, "Yes", "No") != 1)
                    return false;
            }

            // The true argument marks this as a GSTIN lookup; validateTINField passes false for
            // TIN.
            string existingParty = accountService?.IsTin_GSTAlreadyExist(gstinStr, true, _accountCode);
            if (!string.IsNullOrEmpty(existingParty))
            {
                if (PopupService.Instance.ShowMessageWithResultSync(
                        MessageBoxType.Warning,
                        "Duplicate GSTIN",
                        $"GSTIN is same as specified in Party '{existingParty}'. Would you like to Continue?",
                        "Yes", "No") != 1)
                    return false;
            }

            // The key is cached only after both checks passed or were accepted. PAN auto-fill then
            // runs, so a rejected GSTIN never fills the PAN.
            _lastValidatedGstin_State = compositeKey;
            AutoFillPANFromGSTIN();
            return true;
        }

        /// <summary>Validates TIN No. for duplicates. Returns true if valid.</summary>
        public bool validateTINField()
        {
            // Same pattern as the GSTIN duplicate check, but without format checks or caching, so
            // the prompt repeats on each call.
            if (_suppressValidation) return true;
            if (string.IsNullOrWhiteSpace(TIN)) return true;

            int groupCode = 0;
            if (!string.IsNullOrEmpty(SelectedGroup))
                groupCode = CommonFnc.masterName2Code(SelectedGroup, MasterConstants.AGRP_MAST);
            if (!MasterHelper.ifParty(groupCode)) return true;

            string existingParty = accountService?.IsTin_GSTAlreadyExist(TIN, false, _accountCode);

            if (!string.IsNullOrEmpty(existingParty))
            {
                int result = PopupService.Instance.ShowMessageWithResultSync(
                    MessageBoxType.Warning,
                    "Duplicate TIN",
                    $"TIN No. is same as specified in Party '{existingParty}'. Would you like to Continue?",
                    "Yes", "No");
                return result == 1;
            }

            return true;
        }

        /// <summary>Validates Station field when e-Invoice is required. Returns true if valid or not required.</summary>
        public bool validateStation()
        {
            // Applies only when e-Invoice is required and GST India applies, and then only for
            // party groups.
            if (!CompSettings.EInvoiceReq || !CompanyConfig.applicableGSTIndia)
                return true;

            bool ifExists = false;
            long groupCode = MasterHelper.masterName2CodeIfExist(SelectedGroup, MasterConstants.AGRP_MAST, ref ifExists);
            if (!MasterHelper.ifParty(groupCode)) return true;

            // A blank station or one shorter than 3 characters after trimming only asks for
            // confirmation; the Yes/No answer becomes the result.
            if (string.IsNullOrWhiteSpace(Station))
                return PopupService.Instance.AskYesNo("The Station/Place is not specified. Would you like to Continue?", "Warning !");

            if (Station.Trim().Length < 3)
                return PopupService.Instance.AskYesNo("The Station/Place name must be at least 3 characters. Would you like to Continue?", "Warning !");

            return true;
        }

        /// <summary>Auto-fills IT PAN from GSTIN if PAN is empty and GSTIN is at least 12 chars.</summary>
        private void AutoFillPANFromGSTIN()
        {
            // Fills the PAN only when it is blank, taking 10 characters from index 2. For a
            // 15-character GSTIN this is characters 3 to 12. The length of at least 12 keeps
            // Substring(2, 10) within range.
            if (string.IsNullOrWhiteSpace(ITPAN) && Gstin_Pan.Length >= 12)
                ITPAN = Gstin_Pan.Substring(2, 10);
        }

        // ------- Helper Methods -------
        /// <summary>Returns true if ledger type is General (or Sub-Ledger Management disabled).</summary>
        private bool SavingAsGeneralLedger()
        {
            // Without sub-ledger management every account is saved as a general ledger; otherwise
            // only ledger type number 0 counts as general.
            if (!CompSettings.MaintainSubLedger)
                return true;

            if (MasterHelper.GetLedgerTypeNum(SelectedLedgerType) == 0)
                return true;

            return false;
        }

        // ------- Save Logic -------
        /// <summary>Executes all pre-save validations including GSTIN, Station, Brokers, ScheduleIII, BillByBill, Series. Returns true if all validations pass.</summary>
        public bool ProcessAtSaving()
        {
            // Filled by FreezingService.CanSaveAccountMaster with the reason a save is refused.
            string message = null;

            bool okToProcess = true;
            // Every later step is gated on okToProcess, so the first failure or refusal skips all
            // the steps after it.
            okToProcess = validateInputs();

            if (okToProcess && CompSettings.DataFreezed4Account)
            {
                // Signed opening amount passed to the freezing rule: "1000" with DrCr "D" becomes
                // -1000, and an empty OpBal becomes 0.
                double.TryParse(OpBal ?? "0", out double openAmt);
                if (string.Equals(DrCr, "D", StringComparison.OrdinalIgnoreCase))
                    openAmt = -openAmt;

                bool ifExists = false;
                int newGroupCode = MasterHelper.masterName2CodeIfExist(SelectedGroup ?? string.Empty, MasterConstants.AGRP_MAST, ref ifExists);
                // In create mode the old group code is 0, because there is no previous group.
                int oldGroupCode = _mode == 2 ? MasterHelper.masterName2CodeIfExist(_oldGroupName ?? string.Empty, MasterConstants.AGRP_MAST, ref ifExists) : 0;

                if (!FreezingService.CanSaveAccountMaster(_mode == 2, _accountCode, newGroupCode, oldGroupCode, openAmt, _oldOpBal, _oldGroupName, SelectedGroup, ref message))
                {
                    PopupService.Instance.ShowError("Can't Save", message);
                    okToProcess = false;
                }
            }

            // 1. General Validations
            if (okToProcess && CompSettings.Country == 1)
            {
                // Dealer type and GSTIN consistency is checked only for company country code 1 and
                // party, cash or bank groups.
                bool ifExists = false;
                var groupCodeLong = MasterHelper.masterName2CodeIfExist(SelectedGroup, MasterConstants.AGRP_MAST, ref ifExists);
                if (groupCodeLong > 0 && MasterHelper.ifPartyCashBank(groupCodeLong))
                {
                    var accSvc = new AccountService();
                    int intDealerType = accSvc.getTypeOfDealer(SelectedDealerType);

                    // A GSTIN entered with dealer type 0 is an error.
                    if (intDealerType == 0 && !string.IsNullOrWhiteSpace(Gstin_Pan))
                    {
                        PopupService.Instance.ShowError("Can't proceed !", $"You have specified GSTIN/UIN, but 'Type of Dealer' is {MasterHelper.getDealerStr4GST(0)}.");
                        okToProcess = false;
                    }
                    else if ((intDealerType == 1 || intDealerType == 2 || intDealerType == 3 || intDealerType == 5)
                             && string.IsNullOrWhiteSpace(Gstin_Pan))
                    {
                        if (PopupService.Instance.AskYesNo($"You have selected 'Type of Dealer' as {SelectedDealerType} but GSTIN/UIN is not specified. Do you want to set Type of Dealer as 'Un-Registered'?", "Warning !"))
                        {
                            SelectedDealerType = MasterHelper.getDealerStr4GST(0);
                        }
                        else
                        {
                            okToProcess = false;
                        }
                    }
                }
            }

            // The station prompt runs only after the dealer checks have passed.
            if (okToProcess) okToProcess = validateStation();

            // 2. Brokers Details (Optional: Requires Brokers Enabled && Party/Cash/Bank group)
            if (okToProcess)
            {
                bool ifExists = false;
                var groupCode = MasterHelper.masterName2CodeIfExist(SelectedGroup, MasterConstants.AGRP_MAST, ref ifExists);
                // Broker details are asked for only when brokers are enabled, BrokerageLevel is 0
                // and the group is party, cash or bank. Their popup result decides whether the
                // save goes on.
                if (CompSettings.Brokers && CompSettings.BrokerageLevel == 0 && MasterHelper.ifPartyCashBank(groupCode))
                {
                    okToProcess = showBrokerDetails();
                }
            }

            // 3. Schedule III Tagging (Optional: Requires India && Schedule III Accounts Enabled && Not Already Confirmed)
            if (okToProcess && CompSettings.Country == 1 && CompSettings.ScheduleIIIAccounts && !_scheduleIIITaggingConfirmed)
            {
                // Once Schedule III tagging succeeds, the confirmed flag skips it on later save
                // attempts of this form.
                okToProcess = showScheduleIIITagging();
                if (okToProcess) _scheduleIIITaggingConfirmed = true;
            }

            // 4. Branch-Wise Outstanding (Optional)
            if (okToProcess)
            {
                bool isBranchWiseEnabled = false;
                // In create mode for a user with a non-zero branch code, the setting is read
                // through a dynamic call on BusyObj.os1. Any exception counts as disabled.
                // Otherwise BranchwiseBalReq "Y" decides.
                if (this._mode == 1 && MasterHelper.getBranchCodeForCurUser() != 0)
                {
                    try {
                        isBranchWiseEnabled = ((dynamic)Controller.BusyObjects.BusyObj.os1).CheckIfBranchWiseIsEnabledInAccEntries();
                    } catch {
                        isBranchWiseEnabled = false;
                    }
                }
                else
                {
                    isBranchWiseEnabled = this.BranchwiseBalReq == "Y";
                }

                // Branch-wise bill-by-bill details are used only when bill-by-bill is on for both
                // the company and this account and the account saves as a general ledger.
                // Otherwise, the plain bill-by-bill path runs if it is enabled.
                if (isBranchWiseEnabled && CompSettings.BillByBill && CommonFunctions.toBool(this.SelectedBillByBill) && SavingAsGeneralLedger())
                {
                    okToProcess = showBBDetailsBranchwise();
                }
                else if (IsBillByBillEnabled())
                {
                    // Clear branch code on base data in legacy mode
                    if (_bbDetailsData != null)
                    {
                        // Resets every bill's branch code to 0 before the plain bill-by-bill
                        // popup, so no branch assignment is carried into this path.
                        foreach (var item in _bbDetailsData)
                            item.tmpBranchCode = 0;
                    }
                    okToProcess = showBBDetails();
                }
            }

            // 5. Validation for Branch-Wise Opening Balance Total
            if (okToProcess)
            {
                // The branch totals are checked only for a user with branch code 0 and with
                // branch-wise balances required.
                if (MasterHelper.getBranchCodeForCurUser() == 0 && this.BranchwiseBalReq == "Y")
                {
                    double totalBranchOpBal = 0;
                    foreach (var item in _opBalsBranchwise)
                    {
                        totalBranchOpBal += item.BaseCurOpBal;
                    }

                    // The opening balance gets the same sign rule as the branch totals. OpBal
                    // "1000" with DrCr "D" gives -1000, which matches branches summing to -1000. A
                    // mismatch only asks the user whether to continue.
                    double amt = ((DrCr == "D") ? -1 : 1) * (double.TryParse(OpBal, out double val) ? val : 0);

                    if (!CommonFnc.EqualNums(amt, totalBranchOpBal))
                    {
                        if (!PopupService.Instance.AskYesNo("Branch-Wise balances and opening balance are not equal. Would you like to continue ?", "Balances Mismatch"))
                        {
                            okToProcess = false;
                        }
                    }
                }
            }

            // 6. Master Series: Account Group Creation
            if (okToProcess)
            {
                // Master series for the group is the last step, and its result becomes the final
                // outcome.
                okToProcess = showMasterSeriesGroup();
            }

            return okToProcess;
        }

        /// <summary>Saves the account master. Handles both create and modify operations.</summary>
        private void save(object obj)
        {
            // === Permission: block save if creating/modifying a master the user can't touch ===
            if (_mode == 1 && !Domain.Users.Policies.MasterPolicy.canCreate(MasterConstants.ACC_MAST)())
            {
                PopupService.Instance.ShowError("Can't Proceed !!",  "You are not allowed to create this master.");
                return;
            }
            if (_mode == 2 && !Domain.Users.Policies.MasterPolicy.canModify(MasterConstants.ACC_MAST)())
            {
                PopupService.Instance.ShowError("Can't Proceed !!",  "You are not allowed to modify this master.");
                return;
            }
            // Returns without showing its own message when HoBoMasterRights refuses the
            // modification of this account name.
            if (_mode == 2 && !HoBoMasterRights.canSaveModify(MasterConstants.ACC_MAST, _oldAccName))
            {
                return;
            }

            // Close any open popup before saving
            if (IsPopupOpen)
            {
                // Closes any open popup so that the save's own popups can take the popup slot.
                ClosePopup();
            }

            // Clear stale validation popup queue and state before starting a new save session
            _validationPopupQueue.Clear();
            // Clears the queue and the processing flag so that a half-finished validateGroup chain
            // does not resume while the save runs.
            _isProcessingValidationPopups = false;

            if (!ProcessAtSaving())
            {
                return;  // don't save in UDT if user wish not to process
            }

            // In modify mode with a detailed checklist, a narration is collected before writing,
            // prefilled with the previous remarks.
            if (_mode == 2 && CompSettings.MaintainDetailedCheckList)
            {
                var getTxtForm = new frmGetText(GetTextFormType.ModificationNarration, true);
                if (getTxtForm.ViewModel is frmGetTextViewModel getTextVM)
                {
                    getTextVM.cancellationNarration = _modifyRemarks ?? "";

                    bool isComplete = false;
                    string narrationResult = null;

                    // The close handler keeps the text only when the popup reports success. In
                    // every case it closes the popup and ends the wait below.
                    getTextVM.RequestClose += (s, success) =>
                    {
                        if (success)
                        {
                            narrationResult = getTextVM.GetResultValue();
                        }
                        ClosePopup();
                        isComplete = true;
                    };

                    PopupForceClosed = false;
                    CurrentPopupPage = getTxtForm;
                    IsPopupOpen = true;

                    // Keeps the UI responsive while this method waits: each pass flushes the
                    // dispatcher queue at Background priority, until the handler sets isComplete
                    // or PopupForceClosed becomes true.
                    while (!isComplete && !PopupForceClosed)
                    {
                        System.Windows.Threading.Dispatcher.CurrentDispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background, new Action(() => { }));
                    }

                    // An empty or cancelled narration keeps the earlier _modifyRemarks.
                    if (!string.IsNullOrEmpty(narrationResult))
                    {
                        _modifyRemarks = narrationResult;
                    }
                }
            }

            // The multi-alias duplicate check runs after narration and before the wait cursor is
            // set, so returning here needs no cursor reset.
            if (!validateMultiAliasDuplication()) return;

            // Every path below resets the override cursor before it shows any popup or navigates
            // away.
            Mouse.OverrideCursor = Cursors.Wait;

            Controller.DTOs.AccountDTO udtData = populateDTO();
            string resultMsg = "";

            if (_mode == 2) // Modify
            {
                // The old account name is passed so that the existing record is found even when
                // the name was changed on the form.
                if (!accountService.modifyAccount(_oldAccName, udtData, ref resultMsg))
                {
                    Mouse.OverrideCursor = null;
                    PopupService.Instance.ShowError("Error", resultMsg);
                }
                else
                {
                    // EndBatch(true) runs only after a successful write. If no batch controller is
                    // registered, the ?. operator skips the call.
                    Controller.Registry.ServiceRegistry.Resolve<Controller.Interfaces.IDbContextBatchController>()?.EndBatch(true);

                    // === CLOUD SYNC AUTO-REVIEW: auto-bind back and close (no additional popups) ===
                    if (_isCloudSyncReview)
                    {
                        // In cloud sync review, the saved codes and index are passed back through
                        // OnCloudSyncMasterSaved, and the form closes after the success message
                        // without the image DB prompt.
                        OnCloudSyncMasterSaved?.Invoke(_cloudSyncAutoCode, _cloudSyncMasterCode, _cloudSyncSelectedIndex);
                        _isShowingMessage = true;
                        Mouse.OverrideCursor = null;
                        PopupService.Instance.ShowSuccess("Success", $"Account '{AccName}' saved successfully from Cloud Sync!",
                            () => { _isShowingMessage = false; RequestClose?.Invoke(this, EventArgs.Empty); });
                        return; // Skip IMAGE_DB prompt for intermediate saves in Cloud Sync
                    }

                    // The image DB prompt runs before the success message. _isShowingMessage stays
                    // true until that message is dismissed and the form closes.
                    runSaveTimeImageDbPromptSync();
                    _isShowingMessage = true;
                    Mouse.OverrideCursor = null;
                    PopupService.Instance.ShowSuccess("Success", $"Account modified successfully.", () =>
                    {
                        _isShowingMessage = false;
                        RequestClose?.Invoke(this, EventArgs.Empty);
                    });
                }
            }
            else // Create
            {
                if (!accountService.createAccount(udtData, ref resultMsg))
                {
                    Mouse.OverrideCursor = null;
                    PopupService.Instance.ShowError("Error", resultMsg);
                }
                else
                {
                    Controller.Registry.ServiceRegistry.Resolve<Controller.Interfaces.IDbContextBatchController>()?.EndBatch(true);

                    // === CLOUD SYNC AUTO-REVIEW: auto-bind back and close (no additional popups) ===
                    if (_isCloudSyncReview)
                    {
                        OnCloudSyncMasterSaved?.Invoke(_cloudSyncAutoCode, _cloudSyncMasterCode, _cloudSyncSelectedIndex);
                        _isShowingMessage = true;
                        Mouse.OverrideCursor = null;
                        PopupService.Instance.ShowSuccess("Success", $"Account '{AccName}' saved successfully from Cloud Sync!",
                            () => { _isShowingMessage = false; RequestClose?.Invoke(this, EventArgs.Empty); });
                        return; // Skip extra alerts for intermediate saves in Cloud Sync
                    }

                    runSaveTimeImageDbPromptSync();
                    // In create mode, _isShowingMessage is cleared before the callback check,
                    // because the go-back path below shows no message.
                    _isShowingMessage = false;

                    // When a calling form accepts the new account name through the callback, the
                    // form navigates back instead of showing success.
                    if (MasterFormHelper.InvokeMasterCreatedCallback(_masterReturn, AccName))
                    {
                        Mouse.OverrideCursor = null;
                        NavigationService.Instance.GoBack();
                    }
                    else
                    {
                        _isShowingMessage = true;
                        Mouse.OverrideCursor = null;
                        PopupService.Instance.ShowSuccess("Success", "Account saved successfully.", () =>
                        {
                            _isShowingMessage = false;
                            // After a plain create, the fields are cleared once the message is
                            // dismissed, ready for the next account.
                            clearFields();
                        });
                    }
                }
            }
        }

    }
}
