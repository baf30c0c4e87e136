/*
 * Runs the item master form's keyboard-driven record actions and checks the HSN/SAC code before it
 * is used or browsed. The host calls these through IKeyHandler. Most actions first check _mode (2
 * is modify, other values act as add) and _code, so they do nothing on a new, unsaved item. Popups
 * share CurrentPopupPage and IsPopupOverlayOpen; while a popup is open, delete is ignored so the
 * popup can handle the key. Deletion is a two-step flow: deleteRec asks the user, and
 * OnDeleteConfirmed performs the delete and closes the form.
 */
using System;
using System.Windows.Input;
using Controller.DTOs;
using Controller.Services;
using Domain.Users.Policies;
using Presentation.Commands;
using Presentation.Helpers;
using Presentation.Services;
using Controller.Constants;

namespace Presentation.ViewModels
{
    /// <summary>
    /// ViewModel for Item Master form
    /// </summary>
    public partial class ItemMastViewModel : ViewModelBase, Presentation.Services.IKeyHandler
    {
        /// <summary>
        /// Returns true for an empty or whitespace code. Otherwise the checks run in order: digits
        /// only, then a length of 2 to 8. Only when silent is false do the setting-based warnings
        /// follow; each of them fails only if the user answers No. Example: "12a" fails at once,
        /// "1" fails on length, and "8471" with MinHSNCodeDigits 6 passes both checks and then
        /// prompts.
        /// </summary>
        public bool txtItemHSNNo_ValidateEntry(bool silent = false)
        {
            // Validate if HSN/SAC contains only digits
            if (string.IsNullOrWhiteSpace(ItemHSN))
                return true;

            if (!System.Text.RegularExpressions.Regex.IsMatch(ItemHSN, @"^\d+$"))
            {
                if (!silent) PopupService.Instance.ShowError("Can't proceed !!", "The specified HSN/SAC code must consist of numeric values only.");
                return false; // validation failed
            }

            // Validate HSN/SAC code length (minimum 2 and maximum 8 digits)
            if (ItemHSN.Length < 2 || ItemHSN.Length > 8)
            {
                if (!silent) PopupService.Instance.ShowError("Can't proceed !!", "The specified HSN/SAC code must contain a minimum of 2 digits and a maximum of 8 digits.");
                return false; // validation failed
            }

            // When called on LostFocus, we just want to silently validate items and skip blocking dialogs.
            if (silent)
                return true;

            // Codes starting with "99" never get this prompt. Example: with a minimum of 6, "9954"
            // goes straight on while "8471" asks whether to continue.
            if (ItemHSN.Length < Controller.Constants.CompSettings.MinHSNCodeDigits && !ItemHSN.StartsWith("99"))
            {

                string message = $"The specified HSN/SAC code must have {Controller.Constants.CompSettings.MinHSNCodeDigits} digits, as per the 'Minimum Digits for HSN' setting defined in the GST configuration. Would you like to Continue?";
                if(!PopupService.Instance.AskYesNo($"{message}", "Warning !"))
                    return false;
            }

            // The goods/services match is checked only when e-way bills or e-invoices are
            // required. Together with the block below, a prompt appears when _gsType is nonzero
            // and the code does not start with "99", or when _gsType is 0 and it does. The other
            // two combinations pass without a prompt.
            if (Controller.Constants.CompSettings.EWayBillReqd || Controller.Constants.CompSettings.EInvoiceReq)
            {
                // Goods
                if (_gsType != 0 && !ItemHSN.StartsWith("99"))
                {
                    string message = "The specified HSN/SAC code belongs to 'Goods', but the selected Tax Category is belongs to 'Services'. Please update either the HSN/SAC code or the Tax Category accordingly. Would you like to Continue?";
                    if(!PopupService.Instance.AskYesNoDefaultNo($"{message}", "Warning !"))
                        return false;
                }
            }

            if (Controller.Constants.CompSettings.EWayBillReqd || Controller.Constants.CompSettings.EInvoiceReq)
            {
                // Services
                if (_gsType == 0 && ItemHSN.StartsWith("99"))
                {
                    string message = "The specified HSN/SAC code belongs to 'Services', but the selected Tax Category is belongs to 'Goods'. Please update either the HSN/SAC code or the Tax Category accordingly. Would you like to Continue?";
                    if (!PopupService.Instance.AskYesNoDefaultNo($"{message}", "Warning !"))
                        return false;
                }
            }

            return true; // validation passed
        }

        #region methods
       
        /// <summary>
        /// Validates the name, then validates the HSN silently so no dialog appears before the
        /// popup opens. The popup receives _dateWiseHSN, the HSN code and Name, with null text
        /// passed as empty strings. On close, a confirmed popup whose data fails validateData stays
        /// open, because the handler returns before ClosePopup. A confirmed, valid popup replaces
        /// _dateWiseHSN. A cancelled popup closes and leaves _dateWiseHSN unchanged.
        /// </summary>
        private void HSNBrowse()
        {
            if (!ValidateAccName())
                return;

            // check for valid hsn code
            if (!txtItemHSNNo_ValidateEntry(true))
                return;

            // Pass _dateWiseHSN to the date-wise HSN form, with the HSN code and item name
            var dateWiseHSNForm = new Presentation.Views.frmDateWiseHSN();
            CurrentPopupPage = dateWiseHSNForm;
            var dateWiseHSNVM = dateWiseHSNForm.DataContext as frmDateWiseHSNViewModel;
            if (dateWiseHSNVM != null)
            {
                dateWiseHSNVM.IsPopupMode = true;

                // Setup Data into View via Code-Behind methods 
                dateWiseHSNForm.setData(_dateWiseHSN, ItemHSN ?? "", Name ?? "", 1);

                // Subscribe to Save/Close Event from 
                dateWiseHSNVM.RequestClose += (s, e) =>
                {
                    if (dateWiseHSNVM.IsConfirmed)
                    {
                        // Validate Data
                        if (!dateWiseHSNForm.validateData())
                            return;
                    }

                    // Update the Retrieved Children UI Data
                    if (dateWiseHSNVM.IsConfirmed)
                    {
                        _dateWiseHSN = dateWiseHSNForm.getData();
                    }

                    // Close the Child View Pop Up 
                    ClosePopup();
                };
            }
            IsPopupOverlayOpen = true;
        }

        /// <summary>
        /// onClose runs at once when there is no config or it has zero fields, when no view is
        /// built, or when anything throws. Otherwise it runs from the popup's CloseRequested
        /// handler after ClosePopup, so the caller continues only once the popup is gone.
        /// </summary>
        public void OpenOptionalFields(System.Action onClose = null)
        {
            try
            {
                var cfgService = new MastConfigService();
                var config = cfgService.Load(MasterConstants.ITEM_MAST);
                if (config == null || config.NoOfFld == 0)
                {
                    onClose?.Invoke();
                    return;
                }

                // The fields view needs an address object to edit. Edits come back through the
                // callback, which replaces _addressDTO with the updated one.
                if (_addressDTO == null)
                    _addressDTO = new Controller.DTOs.AddressDTO();

                // The same value 6 is passed to HasOptionalFields, so both read the same
                // optional-field setup.
                var optView = Presentation.ViewModels.OptionalFieldsViewModel.getMastOFInfo(
                    6, 
                    config, 
                    _addressDTO, 
                    this.Name, 
                    (updatedAddress) => {
                        _addressDTO = updatedAddress;
                    }
                );

                if (optView != null)
                {
                    var vm = optView.DataContext as Presentation.ViewModels.OptionalFieldsViewModel;
                    if (vm != null)
                    {
                        vm.CloseRequested += (s, e) => 
                        {
                            ClosePopup();
                            onClose?.Invoke();
                        };
                    }

                    CurrentPopupPage = optView;
                    IsPopupOverlayOpen = true;
                }
                else
                {
                    onClose?.Invoke();
                }
            }
            catch (System.Exception)
            {
                // Any failure while loading the config or building the popup is swallowed, and the
                // caller continues as if the popup had been closed.
                onClose?.Invoke();
            }
        }

        public bool HasOptionalFields()
        {
            var cfgService = new MastConfigService();
            return cfgService.HasOptionalFields(6);
        }

        private void RaiseCanExecuteChanged()
        {
            if (SaveCommand != null) SaveCommand.RaiseCanExecuteChanged();
        }

        #region Handlers

        private void backCmdExectute(object obj)
        {
             // Does nothing when there is no navigation history.
             if (NavigationService.Instance.CanGoBack) { NavigationService.Instance.GoBack(); return; }
        }

        #endregion Handlers


        /// <summary>
        /// Rebuilds the two conversion-factor choices, "Alt/Main" and "Main/Alt", whenever both
        /// units are set. It keeps the user's orientation: if the old choice began with the main
        /// unit or was the old "Main/Alt" entry, the new "Main/Alt" entry is selected. Example:
        /// with units "Box" and "Pcs", a selection "Pcs/Box" stays "Pcs/Box" after Pcs is
        /// renamed. Anything else falls back to "Alt/Main".
        /// </summary>
        private void UpdateConFactTypes()
        {
            if (!string.IsNullOrEmpty(SelectedUnit) && !string.IsNullOrEmpty(SelectedAltUnit))
            {
                bool isSelecteFristValue = false;

                // Capture the currently selected value and trim extra spaces
                if (!string.IsNullOrEmpty(SelectedConFactType) && SelectedConFactType.Contains("/"))
                {
                    string firstPart = SelectedConFactType.Split('/')[0].Trim();
                    // ConFactTypes[1] still holds the old "Main/Alt" entry here. It must be
                    // compared before the list is cleared, or a rename of the main unit would lose
                    // the orientation.
                    if (string.Equals(firstPart, SelectedUnit?.Trim(), StringComparison.OrdinalIgnoreCase)
                        || (ConFactTypes.Count > 1 && string.Equals(SelectedConFactType, ConFactTypes[1], StringComparison.OrdinalIgnoreCase)))
                    {
                        isSelecteFristValue = true;
                    }
                }

                // Update the ComboBox source dynamically
                ConFactTypes.Clear();
                // Index 0 is always Alt/Main and index 1 is Main/Alt; the check above relies on
                // this order on the next call.
                ConFactTypes.Add(SelectedAltUnit + "/" + SelectedUnit);
                ConFactTypes.Add(SelectedUnit + "/" + SelectedAltUnit);

                // Restore the selection based on the initial value stored
                if (isSelecteFristValue)
                {
                    SelectedConFactType = SelectedUnit + "/" + SelectedAltUnit;
                }
                else
                {
                    SelectedConFactType = SelectedAltUnit + "/" + SelectedUnit;
                }

            }
        }

        // These methods will be called by the UserControl
        public string FormTag { get { return "MASTER"; } }

        /// <summary>
        /// Modify mode reports 2; every other _mode value reports 1.
        /// </summary>
        int IKeyHandler.InputMode { get { return (_mode == 2 ? 2 : 1); } }
        public int FormState { get { return 0; } }
        public bool KeyPressed { get => _keyPressed; set => _keyPressed = value; }
        public bool AllowCopyRec { get { return _mode == 2; } }               // only in modify mode
        public bool AllowPrevRec { get { return _mode == 2; } }
        public bool AllowNextRec { get { return _mode == 2; } }
        public bool AllowPrintRec { get { return false; } }

        // Popup open logic - use IsPopupOverlayOpen from existing popup system
        public bool IsPopupOpen => IsPopupOverlayOpen;



        public void saveRec()
        {
            Save(null);
        }

        public void deleteRec()
        {
            // F8 pressed in a popup of this page (serial-number type, serial numbers, ...) is that popup's key, never a delete of the item.
            if (IsPopupOpen) return;
            // canDelete returns a delegate, which is invoked here straight away.
            if (MasterPolicy.canDelete(MasterConstants.ITEM_MAST)())
            {
                if (!HoBoMasterRights.canDelete(MasterConstants.ITEM_MAST, _oldAccName)) return;

                // In add mode, or with no saved code, the key does nothing and shows no message.
                if (_mode == 2 && _code > 0)
                {
                    if (_tranExist)
                    {
                        PopupService.Instance.ShowError("Cannot Delete", !string.IsNullOrEmpty(_invalidMsg) ? _invalidMsg : "Transactions exist for this item.");
                        return;
                    }

                    // Check opening balance
                    decimal.TryParse(OpStockMainUnit, out decimal mainStock);
                    decimal.TryParse(OpStockAltUnit, out decimal altStock);

                    bool hasOB = mainStock != 0 || altStock != 0;

                    string msg = hasOB ? "This item has some opening balance. Would you still like to delete it ?" : "Delete this master ?";
                    
                    // The delete itself happens later, in OnDeleteConfirmed, once the user picks a
                    // button.
                    PopupService.Instance.ShowMessageWithResult(
                        MessageBoxType.Attention, 
                        hasOB ? "Please Note !" : "Delete ?", 
                        msg, 
                        "Yes", 
                        "No", 
                        OnDeleteConfirmed
                    );
                }
            }
            else
            {
                PopupService.Instance.ShowError("Can't Proceed !!", "You are not allowed to delete this master.");
            }
        }

        public void quitRec()
        {
            RequestClose?.Invoke(this, System.EventArgs.Empty);
        }

        public void copyRec()
        {
            // The item is reloaded by its saved name _oldAccName, so on-screen edits that have not
            // been saved are not carried into the copy.
            if (_mode == 2 && !string.IsNullOrEmpty(_oldAccName))
            {
                // Codes 1 to 999 are refused with the pre-defined-master message. Code 0 or 1000
                // and above may be copied.
                if (_code > 0 && _code < 1000)
                {
                    PopupService.Instance.ShowError("Can't Duplicate !", "Pre-defined masters can not be copied.");
                    return;
                }

                var dto = _itemService.getItemByName(_oldAccName);
                if (dto != null)
                {
                    var newItemMast = new Views.ItemMast(1, "");
                    var newVM = (ItemMastViewModel)newItemMast.DataContext;
                    
                    // Reset opening balance fields for the duplicate
                    dto.OPStockInMainUnit = "0";
                    dto.OPStockInAltUnit = "0";
                    dto.OPAmount = 0.0;
                    
                    newVM.loadFieldsFromDTO(dto);
                    
                    NavigationService.Instance.NavigateTo(newItemMast);
                }
            }
        }


        /// <summary>
        /// Resets only the mode, identity fields, ItemCatEntryDone, opening values and title. Other
        /// entered fields keep their values, which lets the form serve as a new entry based on the
        /// current one. The first top-menu entry, when there is one, gets the same title.
        /// </summary>
        public void resetToAddMode()
        {
            _mode = 1;
            _code = 0;
            _oldAccName = "";
            _modifyName = "";

            // Reset flags for a completely new entry session
            ItemCatEntryDone = false;

            OpStockMainUnit = "0";
            OpStockAltUnit = "0";
            OpAmount = "0";
            TitleText = "Create Item";
            if (TopMenu != null && TopMenu.Count > 0) TopMenu[0].TitleText = TitleText;
        }

        public void prevRec()
        {
            if (_mode == 2 && _code > 0)
            {
                // Looks up the neighbour of the saved name, not of any edited name; 0 means there
                // is no neighbour. The code is cast to int for masterCode2Name. An empty name
                // keeps the current record and shows no message.
                long prevCode = _masterService.getPrevMaster(_oldAccName, MasterConstants.ITEM_MAST);
                if (prevCode != 0)
                {
                    string name = Controller.Helpers.CommonFnc.masterCode2Name((int)prevCode);
                    if (!string.IsNullOrEmpty(name)) LoadExistingItem(name);
                }
                else PopupService.Instance.ShowWarning("Navigation", "No more previous records.");
            }
        }

        public void nextRec()
        {
            if (_mode == 2 && _code > 0)
            {
                // Mirrors prevRec in the forward direction, with the same 0 and empty-name
                // handling.
                long nextCode = _masterService.getNextMaster(_oldAccName, MasterConstants.ITEM_MAST);
                if (nextCode != 0)
                {
                    string name = Controller.Helpers.CommonFnc.masterCode2Name((int)nextCode);
                    if (!string.IsNullOrEmpty(name)) LoadExistingItem(name);
                }
                else PopupService.Instance.ShowWarning("Navigation", "No more next records.");
            }
        }

        #region UserCreationAndApprovalLogic

        // Bindable properties for the CreateDate-Label at bottom
        public string UserDetailsText
        {
            get { return _userDetailsText; }
            set { _userDetailsText = value; OnPropertyChanged(nameof(UserDetailsText)); }
        }


        public bool IsUserDetailsVisible
        {
            get { return _isUserDetailsVisible; }
            set { _isUserDetailsVisible = value; OnPropertyChanged(nameof(IsUserDetailsVisible)); }
        }

        // Main updater function ---
        private void updateUserDetailsLabel(Controller.DTOs.ItemDTO dto)
        {
            // _mode matches legacy Mast_Index values (1=add, 2=modify) here directly
            string details = (_mode == 2) ? StdModule.getCheckListAndApprovalInLabelCaption(dto?.ApprovalDetails, true) : "";

            // In add mode the text is always empty, so the label is hidden. A null dto is passed
            // on as null approval details.
            UserDetailsText = details;
            IsUserDetailsVisible = !string.IsNullOrEmpty(details);
        }

        #endregion

        /// <summary>
        /// Empty body; AllowPrintRec returns false for this form.
        /// </summary>
        public void printRec() { }

        #endregion methods

        #region Callback methods

        private void CloseAfterMessage()
        {
            // The flag is cleared before closing so the next message is not blocked by a stale
            // value.
            _isShowingMessage = false;
            RequestClose?.Invoke(this, System.EventArgs.Empty);
        }

        private void GoBackAfterMessage()
        {
            _isShowingMessage = false;
            NavigationService.Instance.GoBack();
        }

        private void ResetAfterSave()
        {
            // Fields are cleared before SaveCompleted is raised, so handlers see an empty form.
            clearFields();
            SaveCompleted?.Invoke(this, System.EventArgs.Empty);
        }

        // Callback for Delete confirmation popup
        private void OnDeleteConfirmed(int result)
        {
            // Only result 1 deletes; any other result leaves the item untouched.
            if (result == 1) // Yes - Delete
            {
                string errorMsg = "";
                // The service fills errorMsg through ref, and that text is shown on failure. On
                // success, the form closes only after the success message is acknowledged.
                if (_masterService.deleteMasterByCode(_code, ref errorMsg))
                {
                    PopupService.Instance.ShowSuccess("Deleted", "Item deleted successfully.", () =>
                    {
                        RequestClose?.Invoke(this, System.EventArgs.Empty);
                    });
                }
                else
                {
                    PopupService.Instance.ShowError("Delete Failed", errorMsg);
                }
            }
        }

        private void CloseForm()
        {
            RequestClose?.Invoke(this, System.EventArgs.Empty);
        }

        #endregion


    }
}
