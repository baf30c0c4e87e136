/*
 * Handles the account form's key commands (save, delete, copy, previous/next, quit) for
 * IKeyHandler and opens its popup pages (TDS expense info, HSN details, optional fields). Each
 * popup is shown by putting a new page in CurrentPopupPage and setting IsPopupOpen. The page's
 * view model gets the current data and has its Save/Close events hooked here. A non-null save
 * result is copied back into a property and ClosePopup ends the popup. _mode 2 gates delete, copy
 * and record navigation, and the same field drives InputMode. checkDistanceAsync offers to fill
 * Distance from a pincode-to-pincode lookup.
 */
using System;
using Presentation.Services;
using Presentation.Views;
using Presentation.Helpers;
using Controller.Helpers;
using Controller.Constants;
using Controller.Services;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;


using Microsoft.VisualBasic;

using Domain.Services;
using Controller.DTOs;
using System.Threading.Tasks;

namespace Presentation.ViewModels
{
    internal partial class CustomerMastViewModel : ViewModelBase, IKeyHandler
    {
        /// <summary>
        /// Opens only when the selected group resolves to an expense group and TDS reports are on;
        /// otherwise it hands over to ProcessNextValidationPopup and returns, so the validation
        /// chain continues instead of stopping here.
        /// </summary>
        public void OpenTDSInfoExpenseAcc()
        {
            if (!MasterHelper.ifExpense(MasterHelper.masterName2CodeIfExist(SelectedGroup, MasterConstants.AGRP_MAST)) || !CompSettings.TDSReports)
            {
                ProcessNextValidationPopup();
                return;
            }

            // The default "Y" applies only in mode 1 and only when no value is set, so a value
            // already stored is never overwritten.
            if (_mode == 1 && string.IsNullOrEmpty(_tdsInfoExpenseAccData.TDSOnExpense))
            {
                _tdsInfoExpenseAccData.TDSOnExpense = "Y";
            }

            // A new page and view model are built on each call, so the handlers below attach to a
            // fresh instance each time.
            _tdsInfoExpenseAccPage = new FrmTDSInfoExpenseAcc(
                isPopupMode: true,
                accountName: this.AccName);

            FrmTDSInfoExpenseAccViewModel vm = _tdsInfoExpenseAccPage.ViewModel;
            vm.SetData(_tdsInfoExpenseAccData);

            vm.SaveRequested += TDSInfoExpenseAccViewModel_SaveRequested;
            vm.CloseRequested += TDSInfoExpenseAccViewModel_CloseRequested;

            CurrentPopupPage = _tdsInfoExpenseAccPage;
            IsPopupOpen = true;
        }

        /// <summary>
        /// A null payload is ignored and the popup stays open; only real data replaces
        /// TDSInfoExpenseAccData before closing.
        /// </summary>
        private void TDSInfoExpenseAccViewModel_SaveRequested(object sender, TDSInfoExpenseAccData e)
        {
            if (e != null)
            {
                this.TDSInfoExpenseAccData = e;

                ClosePopup();
            }
        }

        private void TDSInfoExpenseAccViewModel_CloseRequested(object sender, EventArgs e)
        {
            ClosePopup();
        }



           
            public SearchHSNData SearchHSNData
            {
                get { return _searchHSNData; }
                set
                {
                    SetProperty(ref _searchHSNData, value);
                }
            }

        public void OpenSearchHSN()
        {
        }

        /// <summary>
        /// Same pattern as the TDS handlers: a null result leaves the popup open, and any other
        /// result replaces SearchHSNData and closes it.
        /// </summary>
        private void SearchHSNViewModel_SaveRequested(object sender, SearchHSNData e)
        {
            if (e != null)
            {
                this.SearchHSNData = e;

                ClosePopup();
            }
        }

        private void SearchHSNViewModel_CloseRequested(object sender, EventArgs e)
        {
            ClosePopup();
        }


            
            public HSNDetData HSNDetData
            {
                get { return _hsnDetData; }
                set
                {
                    SetProperty(ref _hsnDetData, value);
                }
            }
        /// <summary>
        /// Passes the current HSNDetData to a fresh frmHSNDet page and shows it as the popup; the
        /// handlers below write the result back.
        /// </summary>
        public void OpenHSNDet()
        {
            
            _hsnDetPage = new frmHSNDet();
        

            frmHSNDetViewModel vm = _hsnDetPage.ViewModel;
            vm.SetData(HSNDetData);

            vm.SaveRequested += HSNDetViewModel_SaveRequested;
            vm.CloseRequested += HSNDetViewModel_CloseRequested;

            CurrentPopupPage = _hsnDetPage;
            IsPopupOpen = true;


        }

        /// <summary>
        /// A null result is ignored; otherwise HSNDetData is replaced and the popup closes.
        /// </summary>
        private void HSNDetViewModel_SaveRequested(object sender, HSNDetData e)
        {
            if (e != null)
            {
                this.HSNDetData = e;

                ClosePopup();
            }
        }

        private void HSNDetViewModel_CloseRequested(object sender, EventArgs e)
        {
            ClosePopup();
        }



        /// <summary>
        /// Loads the optional-field configuration for master code 2 and silently does nothing when
        /// there is no configuration or it defines zero fields. Both the save callback and the
        /// close event set _optionalFieldsConfirmed, so leaving the page either way marks the
        /// fields as confirmed. Any exception is shown as an error popup rather than propagated.
        /// </summary>
        private void OpenOptionalFields()
        {
            try
            {
                const int mcode = 2;

                MastConfigService mastConfigService = new MastConfigService();
                MastConfigDTO configDto = mastConfigService.Load(mcode);

                if (configDto == null || configDto.NoOfFld == 0)
                {
                    return;
                }

                // Guarantees a non-null address object is handed to the page, which edits and
                // returns it through the callback.
                if (_addressDTO == null)
                {
                    _addressDTO = new AddressDTO();
                }

                // The callback replaces _addressDTO with the updated object the page returns.
                var optionalFieldsPage = OptionalFieldsViewModel.getMastOFInfo(
                    mcode,
                    configDto,
                    _addressDTO,
                    AccName,
                    (updatedAddress) =>
                    {
                        _addressDTO = updatedAddress;
                        _optionalFieldsConfirmed = true;
                    });

                if (optionalFieldsPage != null)
                {
                    // The close hook is attached only when the page's DataContext really is an
                    // OptionalFieldsViewModel.
                    var optionalVm = optionalFieldsPage.DataContext as OptionalFieldsViewModel;
                    if (optionalVm != null)
                    {
                        optionalVm.CloseRequested += (s, e) =>
                        {
                            _optionalFieldsConfirmed = true;
                            ClosePopup();
                        };
                    }

                    CurrentPopupPage = optionalFieldsPage;
                    IsPopupOpen = true;
                }
            }
            catch (Exception ex)
            {
                PopupService.Instance.ShowError("Error", "Error opening Optional Fields: " + ex.Message);
            }
        }


        /// <summary>
        /// Asks GSTFunc for the distance from the company's e-way bill pincode to this account's
        /// PinCode. On a valid result it shows both places and pincodes and, if the user picks the
        /// first button, copies the distance into Distance (for example 245 becomes "245"). When
        /// the result is invalid, an error is shown only if the lookup was not assumed valid and
        /// returned a message; otherwise nothing is shown.
        /// </summary>
        private async Task checkDistanceAsync()
        {
            GSTFunc gstFunc = new GSTFunc();
            string fromPincode = CompSettings.EWayBillPinCode;

            var (isValid, distance, errMsg, assumedValid) = await gstFunc.CheckDistanceWithValidations(fromPincode, PinCode);

            if (isValid)
            {
                // Blank or whitespace place names become empty strings, so the message shows only
                // the pincode in brackets for a missing place.
                string fromPlace = !String.IsNullOrWhiteSpace(CompSettings.EWayBillFromPlace) ? CompSettings.EWayBillFromPlace : "";
                string toPlace = !String.IsNullOrWhiteSpace(Station) ? Station : "";

                string msg = string.Format(
                    "Approximate Distance\nfrom {0} ({1}) to {2} ({3})\n{4} Kms.",
                    fromPlace, fromPincode, toPlace, PinCode, distance);

                // The call waits for the user's choice; a return of 1 is the "Update Distance"
                // button.
                int result = PopupService.Instance.ShowMessageWithResultSync(
                    MessageBoxType.Information,
                    "Check and Update Distance!",
                    msg,
                    "Update Distance",
                    "Cancel",
                    false);

                if (result == 1)
                {
                    Distance = distance.ToString();
                }
            }
            else if (!assumedValid && !string.IsNullOrWhiteSpace(errMsg))
            {
                PopupService.Instance.ShowError("Check Distance!", errMsg);
            }
        }
        public string FormTag => "MASTER";

        public int FormState => 0;

        /// <summary>
        /// Mode 2 maps to 2 and every other mode value maps to 1.
        /// </summary>
        int IKeyHandler.InputMode => _mode == 2 ? 2 : 1;


        public bool KeyPressed
        {
            get => _keyPressed;
            set => _keyPressed = value;
        }

        /// <summary>
        /// Copy, previous and next are offered only in mode 2; printing is always disabled.
        /// </summary>
        public bool AllowCopyRec => _mode.Equals(2);
        public bool AllowPrevRec => _mode.Equals(2);
        public bool AllowNextRec => _mode.Equals(2);
        public bool AllowPrintRec => false;

        /// <summary>
        /// Runs the same save path as the form's save command, with a null argument.
        /// </summary>
        public void saveRec()
        {
            save(null);
        }

        public void printRec()
        {
            return;
        }

        /// <summary>
        /// Checks run in order, and each returns early on failure: open popup, delete policy, HO/BO
        /// rights, loaded account (mode 2 with a positive code), existing transactions, and
        /// freezing. Only a "Yes" on the final confirmation deletes anything.
        /// </summary>
        public void deleteRec()
        {
            // F8 pressed in a popup of this page (credit limits, ...) is that popup's key, never a delete of the account.
            if (IsPopupOpen) return;

            // canDelete returns a delegate, which is invoked at once to get the permission.
            if (!Domain.Users.Policies.MasterPolicy.canDelete(MasterConstants.ACC_MAST)())
            {
                PopupService.Instance.ShowError("Can't Proceed !!", "You are not allowed to delete this master.");
                return;
            }
            if (!Presentation.Services.HoBoMasterRights.canDelete(MasterConstants.ACC_MAST, _oldAccName)) return;

            if (_mode != 2 || _accountCode <= 0)
            {
                return;
            }

            string deleteRestrictionMessage = "";
            // The service fills deleteRestrictionMessage; a generic text is used when it leaves it
            // empty.
            if (_masterService.isTranExistForMaster(_accountCode, MasterConstants.ACC_MAST, ref deleteRestrictionMessage))
            {
                
                PopupService.Instance.ShowError("Cannot Delete", string.IsNullOrEmpty(deleteRestrictionMessage) ? "Transactions exist for this master." : deleteRestrictionMessage);
                return;
            }

            if (!FreezingService.CanDeleteAccountMaster(_accountCode, out string freezingMessage))
            {
                PopupService.Instance.ShowError("Can Not Delete !", freezingMessage);

                return;
            }

            decimal opBal;
            // A failed parse leaves opBal at 0, so an empty or unreadable OpBal gets the plain
            // prompt. "1500.00" parses to a non-zero value and gets the opening-balance warning.
            decimal.TryParse(OpBal, out opBal);
            bool showDebtorWarning = opBal != 0;
            string confirmMsg = showDebtorWarning
                ? "This account has some opening balance. Would you still like to delete it ?"
                : "Delete this master ?";
            string confirmTitle = showDebtorWarning ? "Please Note !" : "Delete ?";

            PopupService.Instance.ShowMessageWithResult(
                MessageBoxType.Attention,
                confirmTitle,
                confirmMsg,
                "Yes", "No",
                (result) =>
                {
                    if (result == 1) // Yes
                    {
                        string errMsg = "";
                        // errMsg is filled by the service on failure and shown as the error text.
                        if (_masterService.deleteMasterByCode(_accountCode, ref errMsg))
                        {
                            // The form closes only from the success popup's callback, after the
                            // user has acknowledged it.
                            PopupService.Instance.ShowSuccess("Deleted", "Account deleted successfully.",
                                () => RequestClose?.Invoke(this, EventArgs.Empty));
                        }
                        else
                        {
                            PopupService.Instance.ShowError("Delete Failed", errMsg);
                        }
                    }
                });
        }

        /// <summary>
        /// Raises RequestClose with no checks or prompt.
        /// </summary>
        public void quitRec()
        {
            RequestClose?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Only a loaded account in mode 2 with a positive code can be copied. The copy starts from
        /// the DTO the service returns for _oldAccName, not from the form's current fields. Opening
        /// balance, GST number and PAN are cleared before a new CustomerMast page is filled and
        /// navigated to.
        /// </summary>
        public void copyRec()
        {
            if (_mode == 2)
            {
                if (_accountCode <= 0) return;

                // Pre-defined masters cannot be copied
                if (_accountCode < 1000)
                {
                    PopupService.Instance.ShowError("Can't Duplicate !", "Pre-defined masters can not be copied.");
                    return;
                }

                Controller.DTOs.AccountDTO dto = accountService.getAccountByName(_oldAccName);
                if (dto == null) return;

                dto.OPBal = 0;
                // The Address may be null, in which case there is nothing to clear.
                if (dto.Address != null)
                {
                    dto.Address.GSTNo = "";
                    dto.Address.ITPAN= "";
                }

                
                CustomerMast master = new CustomerMast(_headTitle, 1);
                ((CustomerMastViewModel)master.DataContext).loadFieldsFromDTO(dto);

                NavigationService.Instance.NavigateTo(master);
            }
        }

        /// <summary>
        /// The service returns the code of the master before _oldAccName, with 0 meaning none. The
        /// code is turned into a name and set as _modifyAccName, and LoadFieldsFromDTO then reloads
        /// the form for that name. An empty name leaves the form unchanged.
        /// </summary>
        public void prevRec()
        {
            if (_mode != 2 || _accountCode <= 0) return;

            long prevCode = _masterService.getPrevMaster(_oldAccName, MasterConstants.ACC_MAST);
            if (prevCode != 0)
            {
                // The long code is narrowed to int for the name lookup.
                string prevName = CommonFnc.masterCode2Name((int)prevCode);
                if (!string.IsNullOrEmpty(prevName))
                {
                    _modifyAccName = prevName;
                    LoadFieldsFromDTO();
                }
            }
            else
            {
                PopupService.Instance.ShowWarning("Navigation", "No more previous records.");
            }
        }

        /// <summary>
        /// Mirror of prevRec: it moves to the master after _oldAccName and shows a warning when the
        /// service returns 0.
        /// </summary>
        public void nextRec()
        {
            if (_mode != 2 || _accountCode <= 0) return;

            long nextCode = _masterService.getNextMaster(_oldAccName, MasterConstants.ACC_MAST);
            if (nextCode != 0)
            {
                string nextName = CommonFnc.masterCode2Name((int)nextCode);
                if (!string.IsNullOrEmpty(nextName))
                {
                    _modifyAccName = nextName;
                    LoadFieldsFromDTO();
                }
            }
            else
            {
                PopupService.Instance.ShowWarning("Navigation", "No more next records.");
            }
        }

        #region Properties

        public string BlockedStatusText
        {
            get => _blockedStatusText;
            set
            {
                _blockedStatusText = value;
                OnPropertyChanged(nameof(BlockedStatusText));
            }
        }
        public bool IsBlockedStatusVisible
        {
            get => _isBlockedStatusVisible;
            set
            {
                _isBlockedStatusVisible = value;
                OnPropertyChanged(nameof(IsBlockedStatusVisible));
            }
        }

        /// <summary>
        /// Both flags give the combined text. Either flag alone gives its own text. Neither flag
        /// clears the text and hides the label.
        /// </summary>
        private void UpdateBlockedStatusLabel(bool masterBlocked, bool masterDeactive)
        {
            if (masterBlocked && masterDeactive)
            {
                BlockedStatusText = "[This master has been BLOCKED and DE-ACTIVATED.]";
                IsBlockedStatusVisible = true;
            }
            else if (masterBlocked)
            {
                BlockedStatusText = "[This master has been BLOCKED.]";
                IsBlockedStatusVisible = true;
            }
            else if (masterDeactive)
            {
                BlockedStatusText = "[This master has been DE-ACTIVATED.]";
                IsBlockedStatusVisible = true;
            }
            else
            {
                BlockedStatusText = string.Empty;
                IsBlockedStatusVisible = false;
            }
        }

        public string UserDetailsText
        {
            get => _userDetailsText;
            set
            {
                _userDetailsText = value;
                OnPropertyChanged(nameof(UserDetailsText));
            }
        }

        public bool IsUserDetailsVisible
        {
            get => _isUserDetailsVisible;
            set
            {
                _isUserDetailsVisible = value;
                OnPropertyChanged(nameof(IsUserDetailsVisible));
            }
        }

        /// <summary>
        /// The label is filled only in mode 2, from the approval details, and the null-conditional
        /// lets a null dto through to the caption helper. The label is shown only when the
        /// resulting text is non-empty.
        /// </summary>
        private void updateUserDetailsLabel(AccountDTO dto)
        {
            string label = _mode == 2
                ? StdModule.getCheckListAndApprovalInLabelCaption(dto?.ApprovalDetails, true)
                : "";
            UserDetailsText = label;
            IsUserDetailsVisible = !string.IsNullOrEmpty(label);
        }
        #endregion

        

        #region Button Actions
        /// <summary>
        /// Each button handler forwards to the matching open/show method, so the buttons and any
        /// other callers share one path.
        /// </summary>
        private void optionalFieldsButtonClick() { OpenOptionalFields(); }
        private void budgetButtonClick() { OpenBudgetTarget(); }
        private void creditLimitButtonClick() { OpenCreditLimitPopup(); }
        private void depreciationButtonClick() { OpenDepreciation(); }
        private void TDSInfoButtonClick() { OpenTDSInfo(); }
        private void TDSInfoExpenseAccButtonClick() { OpenTDSInfoExpenseAcc(); }
        private void CostCentreInfoButtonClick() { ShowCostCentreInfo(); }
        private void notesButtonClick() { this.RequestShowNotes?.Invoke(); }
        private void MasterSeriesButtonClick() { ShowTagMasterSeries(); }

        // ButtonActions for confirmation popup
        private void confirmYesClick()
        {
            // The message flag is reset before closing, so a later prompt is not blocked; Yes and
            // No both close the form.
            _isShowingMessage = false;
            RequestClose?.Invoke(this, EventArgs.Empty);
        }

        private void confirmNoClick()
        {
            _isShowingMessage = false;
            RequestClose?.Invoke(this, EventArgs.Empty);
        }

        private void editWarningYesClick()
        {
            _isShowingMessage = false;
            RequestClose?.Invoke(this, EventArgs.Empty);
        }

        private void editWarningNoClick()
        {
            // Unlike Yes, No keeps the form open and clears its fields.
            _isShowingMessage = false;
            clearFields();
        }

        #endregion
    }
}
