/*
 * Checks, gathers and saves the customer-account form's data, and runs the popup sub-forms that
 * collect extra details before a save. validateMultiAliasDuplication rejects secondary aliases
 * that clash with this form or with other accounts, and populateDTO turns the bound string and
 * flag properties into one AccountDTO with nested address, tax and balance data. Each Open… method
 * either shows a popup page through CurrentPopupPage and IsPopupOpen, or skips it by calling
 * ProcessNextValidationPopup when the setting, group or ledger type does not apply. Popup save
 * handlers copy the result back into view-model state, and ClosePopup advances the validation
 * chain while _isProcessingValidationPopups is set. clearFields resets all of this state for a new
 * record.
 */
using Controller.Constants;
using Controller.Helpers;
using Controller.Services;
using Controller.DTOs;
using Presentation.Commands;
using Presentation.Helpers;
using Presentation.Services;
using Presentation.Views;
using CommonFnc = Controller.Helpers.CommonFnc;
using System;
using System.Windows;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Threading;

namespace Presentation.ViewModels
{
    internal partial class CustomerMastViewModel : ViewModelBase, IKeyHandler
    {
        #region Validations

        /// <summary>
        /// Returns true only when no secondary alias conflicts. It is skipped entirely when the
        /// multiple-alias setting is off or the list is empty. Blank aliases are ignored, and each
        /// alias is trimmed before it is compared. The first conflict found shows one error popup
        /// and returns false, so later passes are not run.
        /// </summary>
        private bool validateMultiAliasDuplication()
        {
            if (!CompSettings.MaintainAccMultipleAlias)
                return true;

            if (MultiAliasCol == null || MultiAliasCol.Count == 0)
                return true;

            // Lookups that resolve to this same account code are not conflicts, so editing an
            // account does not clash with its own saved aliases. A cleared form has code 0, and
            // since a lookup that finds nothing also returns 0, any real match counts against a
            // new account.
            long currentMasterCode = _accountCode;

            foreach (var item in MultiAliasCol)
            {
                string aliasName = item?.AliasName?.Trim();
                if (string.IsNullOrWhiteSpace(aliasName))
                    continue;

                // Pass 1 compares each alias with this form's own Alias and AccName, ignoring
                // case. For example, Alias "ABC" and a secondary alias " abc " fail here after
                // trimming.
                if (string.Equals(Alias ?? "", aliasName, StringComparison.OrdinalIgnoreCase))
                {
                    PopupService.Instance.ShowError("Can Not Save !", $" Account Alias Already exist.", null);
                    return false;
                }
                if (string.Equals(AccName ?? "", aliasName, StringComparison.OrdinalIgnoreCase))
                {
                    PopupService.Instance.ShowError("Can Not Save !", $"Account Alias and MasterName cannot be same.", null);
                    return false;
                }
            }

            // 2. Check if any alias is already used as Base Alias of another Account
            foreach (var item in MultiAliasCol)
            {
                string aliasName = item?.AliasName?.Trim();
                if (string.IsNullOrWhiteSpace(aliasName))
                    continue;

                // Pass 2 compares against other accounts' base aliases. A nonzero code that is not
                // the current account means another account already owns this text.
                long code = Controller.Helpers.MasterHelper.masterAlias2Code(aliasName, MasterConstants.ACC_MAST);

                if (code != 0 && currentMasterCode != code)
                {
                    string masterName = Controller.Helpers.MasterHelper.masterCode2NameIfExist(code) ?? "";
                    PopupService.Instance.ShowError("Can Not Save !", $"Account Alias ({aliasName}) already exist in Account ({masterName}).", null);
                    return false;
                }
            }

            // 3. Check if any alias is already used as Main Account Name of another Account
            foreach (var item in MultiAliasCol)
            {
                string aliasName = item?.AliasName?.Trim();
                if (string.IsNullOrWhiteSpace(aliasName))
                    continue;

                bool created = false;
                // Pass 3 compares against other accounts' main names. The created flag is only
                // passed through by ref and is not read afterwards.
                long code = Controller.Helpers.MasterHelper.masterName2CodeIfExist(aliasName, MasterConstants.ACC_MAST, ref created);

                if (code != 0 && currentMasterCode != code)
                {
                    string masterName = Controller.Helpers.MasterHelper.masterCode2NameIfExist(code) ?? "";
                    PopupService.Instance.ShowError("Can Not Save !", $"Account Multiple Alias ({aliasName}) already exist in '{masterName}'.", null);
                    return false;
                }
            }

            // 4. Check if any alias is already used as Secondary Alias of another Account
            foreach (var item in MultiAliasCol)
            {
                string aliasName = item?.AliasName?.Trim();
                if (string.IsNullOrWhiteSpace(aliasName))
                    continue;


                // Pass 4 compares against secondary aliases already stored on other accounts.
                long code = Controller.Helpers.MasterHelper.masterMultipleAlias2CodeIfExist(aliasName, MasterConstants.ACC_MAST, out _);

                if (code != 0 && currentMasterCode != code)
                {
                    string masterName = Controller.Helpers.MasterHelper.masterCode2NameIfExist(code) ?? "";
                    PopupService.Instance.ShowError("Can Not Save !", $"Account Alias ({aliasName}) already exist in Account ({masterName}).", null);
                    return false;
                }
            }


            return true;
        }


        #endregion

        #region Save

        /// <summary>
        /// Refreshes the Save button's enabled state. Only a SaveCommand that is a RelayCommand is
        /// notified; any other command type gets no refresh from here.
        /// </summary>
        private void raiseCanExecuteChanged()
        {
            if (SaveCommand is RelayCommand relay)
            {
                relay.RaiseCanExecuteChanged();
            }
        }


        /// <summary>
        /// Builds the AccountDTO handed to the save layer from the current form state. Numeric text
        /// that fails to parse becomes 0 instead of throwing, and several values are both derived
        /// and stored, as traced below. Calling it also changes _bbDetailsData, because each
        /// bill-by-bill entry's BranchName is overwritten in place.
        /// </summary>
        private Controller.DTOs.AccountDTO populateDTO()
        {
            // Transforming BranchCode into BranchName
            if (_bbDetailsData != null)
            {
                foreach (var dto in _bbDetailsData)
                {
                    // Each bill-by-bill entry's BranchName is filled by looking up its
                    // tmpBranchCode, so entries gathered from the popup carry names rather than
                    // bare codes.
                    dto.BranchName = Controller.Helpers.MasterHelper.masterCode2NameIfExist(dto.tmpBranchCode);
                }
            }

            // The free-text address is split into parts of up to 40 characters, with 4 parts
            // requested. The indexing below assumes at least four entries come back.
            string[] address = Controller.Helpers.CommonFnc.splitAddress(this.Address, 40, 4);
            var addressDto = new Controller.DTOs.AddressDTO
            {
                Address1 = address[0],
                Address2 = address[1],
                Address3 = address[2],
                Address4 = address[3],
                CountryName = this.SelectedCountry,
                StateName = this.SelectedState,
                StateCode = CommonFnc.stateName2Code(this.SelectedState),
                GSTNo = this.Gstin_Pan,
                Station = this.Station,
                Transport = this.Transport,
                Mobile = this.Mobile,
                WhatsAppNo = this.Whatsapp,
                Email = this.Email,
                PINCode = this.PinCode,
                Distance = Controller.Helpers.ConvertHelper.string2Double(this.Distance),
                AccNo = this.AccountNo,
                AadharNo = this.AadhaarNo,
                C3 = this.AadhaarNo,
                C4 = this.BankName,
                C5 = this.IFSCCode,
                C8 = this.SwiftCode,
                C6 = this.FSSAILicNo,
                C7 = this.UdyamNo,
                ITWard = this.Ward,
                CST = this.CSTNo,
                C1 = this.CSTNo,
                LST = this.LSTNo,
                C2 = this.LSTNo,
                IECode = this.IECode,
                ST37 = this.IECode,
                DLNo = this.DLNo1,
                C9 = this.DLNo1,
                DLNo2 = this.DLNo2,
                C10 = this.DLNo2,
                TINNo = this.TIN,
                TelNo = this.TelNo,
                Fax = this.Fax,
                ITPAN = this.ITPAN,
                Contact = this.ContactPerson,
                OF = _addressDTO.OF,
            };

            // Several values are duplicated into numbered C fields, for example AadhaarNo into
            // both AadharNo and C3, so both fields receive the same text.
            return new Controller.DTOs.AccountDTO
            {
                MasterType = MasterConstants.ACC_MAST,
                Name = this.AccName,
                Alias = this.Alias,
                PrintName = this.PrintName,
                ParentGroup = SelectedGroup,
                CreditDaysForPurc = int.TryParse(CreditDaysPurc, out var cdp) ? cdp : 0,
                CreditDaysForSale = int.TryParse(CreditDaysSale, out var cds) ? cds : 0,

                DefineCreditLimit = WantToSetCreditLimit,
                MaxCrdtLmt = double.TryParse(MaximumCreditAllowed, out var mcl) ? mcl : 0,
                AccCatCol = AccCatCol,

                MasterSeriesGroup = MasterSeriesGroupCol,
                BillByBillBalancing = !string.IsNullOrWhiteSpace(SelectedBillByBill) ? CommonFunctions.toBool(SelectedBillByBill) : false,
                BranchwiseBalReq = BranchwiseBalReq == "Y",
                OpBalsBranchwise = BranchwiseBalReq == "Y" ? _opBalsBranchwise : new List<AccOpBalMultiCurrDTO>(),

                TypeOfDealer = !string.IsNullOrWhiteSpace(SelectedDealerType) ? accountService.getTypeOfDealer(SelectedDealerType) : accountService.getTypeOfDealer(""),
                TypeOfDealerGST = SelectedDealerType,
                GSTReturnFilingPeriod = SelectedFillingFreq switch
                {
                    "Monthly" => 1,
                    "Quarterly" => 2,
                    _ => 0
                },
                RegDealer = accountService.getTypeOfDealer(SelectedDealerType) == (int)Controller.Enums.GridEnums.TypeOfDealer.RegisteredDealer,
                TypeOfLedger = SelectedLedgerType == Controller.Helpers.MasterHelper.getLedgerTypeStr((int)Controller.Enums.GridEnums.LedgerType.General) ? (int)Controller.Enums.GridEnums.LedgerType.General : (int)Controller.Enums.GridEnums.LedgerType.Statutory,
                GLName = SelectedLedgerType == Controller.Helpers.MasterHelper.getLedgerTypeStr((int)Controller.Enums.GridEnums.LedgerType.General) ? SelectedLedgerName : "",
                Address = addressDto,
                OPBal = (DrCr == "D" ? -1.0 : 1.0) * (double.TryParse(OpBal, out var ob) ? ob : 0),
                PYBal = (DrCr == "D" ? -1.0 : 1.0) * (double.TryParse(OpBal, out var pb) ? pb : 0),

                BrokerAssigned = BrokerSpecifyDefault,
                BrokerName = BrokerName,
                FreezeBroker = BrokerFreeze,


                DefaultBrokerage = BrokerSpecifyComm,
                BrokerageMode = (BrokerMode == "Amount" ? BrokerageMode.Amount : BrokerageMode.Percentage),
                Brokerage = double.TryParse(BrokerComm, out var bc) ? bc : 0,

                MultipleAccAlias = ConvertToMultipleAliasList(MultiAliasCol),

                FreezeBrokerage = BrokerFreezeComm,
                CostCenterApplicable = CostCenterApplicable,

                ModifyRemarks = _modifyRemarks ?? "",
                BSScheduleIIIAc = this._balanceSheetTaggingValue,
                PLScheduleIIIAc = this._profitLossTaggingValue,
                BillByBillDetail = this._bbDetailsData,
                BDEPID = this.BdepId,
                DebitInterestRate = double.TryParse(InterestReceivable, out var ir) ? ir : 0,
                CreditInterestRate = double.TryParse(InterestPayable, out var ip) ? ip : 0,
                PriceLevel = string.IsNullOrEmpty(PriceCategorySale) ? "@" : PriceCategorySale,
                PriceLevelForPurc = string.IsNullOrEmpty(PriceCategoryPurc) ? "@" : PriceCategoryPurc,
                MasterNotes = AccountNotes,

                SpecifyDefST = this.DefaultSaleTypeEnabled,
                FreezeDefST = this.FreezeSaleType,
                DefaultSTName = this.DefaultSaleTypeName,
                SpecifyDefPT = this.DefaultPurcTypeEnabled,
                FreezeDefPT = this.FreezePurcType,
                DefaultPTName = this.DefaultPurcTypeName,
                MSMEType = CommonFnc.getMSMETypeStr2Int(this.SelectedMSMEType),
                TDSApplicable = MasterHelper.ifExpense(this._grpCode) ? 
                                        (this._tdsInfoExpenseAccData?.TDSOnExpense == "Y")
                                      : (this._tdsInfoData?.TDSOnExpenseBooking == "Y"),
                TDSCatName = this._tdsInfoExpenseAccData?.TDSCategory ?? "",
                MaintainZeroAmtTDSRef = this._tdsInfoData?.ZeroAmtTDSReferences == "Y",
                TDSDeducteeCatCode = tdsDeducteeCatName2Code(this._tdsInfoData?.PayeeCategory),
                ITReturnNotFiled = this._tdsInfoData?.IncomeTaxReturnNotFiled == "Y",
                TxnApplicable115BAC = this._tdsInfoData?.TaxationApplicable115BAC == "Y",
                MasterBlocked = this._masterBlocked,
                MasterDeactive = this._masterDeactive,                
            };
        }
        /// <summary>
        /// Turns a TDS deductee category name into its number through a new TDSService. It is used
        /// by populateDTO with the possibly null PayeeCategory.
        /// </summary>
        private static int tdsDeducteeCatName2Code(string name) {
            var tdsService = new TDSService();
            return tdsService.tdsDeducteeCatName2No(name);
        }        
        /// <summary>
        /// Reverse of tdsDeducteeCatName2Code. The int code is narrowed to short for the service
        /// call.
        /// </summary>
        private static string tdsDeducteeCatCode2Name(int code) {
            var tdsService = new TDSService();
            return tdsService.tdsDeducteeCatNo2Name((short)code);
        }
        

        /// <summary>
        /// Builds the single default entry offered by the multiple-alias popup, pre-filled from the
        /// main form. Alias, address, state, GST, contact, Station (as Place), PrintName (as both
        /// AccName and C7) and AadhaarNo (as C5) are copied in. Unlike populateDTO, each address
        /// part is assigned only if splitAddress returned that many entries.
        /// </summary>
        private List<AddressDTO> getMultiAliasDefaultData()
        {
            var dto = new AddressDTO();

            List<AddressDTO> list = new List<AddressDTO>();
            dto.AliasName = Alias;
            if (!string.IsNullOrEmpty(this.Address))
            {
                string[] address = Controller.Helpers.CommonFnc.splitAddress(this.Address, 40, 4);
                if (address.Length > 0)
                    dto.Address1 = address[0];
                if (address.Length > 1)
                    dto.Address2 = address[1];
                if (address.Length > 2)
                    dto.Address3 = address[2];
                if (address.Length > 3)
                    dto.Address4 = address[3];
            }
            dto.StateName = this.SelectedState;
            dto.GSTNo = this.Gstin_Pan;
            dto.Email = this.Email;
            dto.Mobile = this.Mobile;
            dto.ITPAN = this.ITPAN;
            dto.Contact = this.ContactPerson;
            dto.Place = this.Station;
            dto.AccName = this.PrintName;
            dto.C5 = this.AadhaarNo;
            dto.C7 = PrintName;

            list.Add(dto);
            return list;
        }

        #endregion
        /// <summary>
        /// Resets every bound field and the private state behind it so the form is ready for a new
        /// account. It also resets the popup confirmation flags so the save chain asks again, then
        /// refreshes visibility and the Save command, and moves focus to the name box.
        /// </summary>
        private void clearFields()
        {
            // Kept true for the whole reset and lowered before UpdateControlsVisibility, so the
            // many property assignments below run with the flag set.
            _suppressValidation = true;

            AccName = "";
            Alias = "";
            PrintName = "";
            MasterSeriesGroupCol = "";
            ImagePath = "";
            Gstin_Pan = "";
            Mobile = "";
            Whatsapp = "";
            Email = "";
            Address = "";
            PinCode = "";
            Station = "";
            Transport = "";
            Distance = "";
            AccountNo = "";
            BankName = "";
            IFSCCode = "";
            SwiftCode = "";
            FSSAILicNo = "";
            UdyamNo = "";
            Ward = "";
            ITPAN = "";
            AadhaarNo = "";
            CSTNo = "";
            LSTNo = "";
            TIN = "";
            ContactPerson = "";
            TelNo = "";
            Fax = "";
            IECode = "";
            DLNo1 = "";
            DLNo2 = "";
            BdepId = "";
            // Opening balance resets to "0.00" with debit side "D". DrCr "D" makes populateDTO
            // store the balance as negative.
            OpBal = "0.00";
            DrCr = "D";
            CreditDaysSale = "";
            CreditDaysPurc = "";
            WantToSetCreditLimit = false;
            MaximumCreditAllowed = "";
            SelectedMSMEType = "None";
            SelectedDealerType = null;
            SelectedFillingFreq = "Not Known";
            // Ledger type falls back to Statutory; populateDTO then sends an empty GLName.
            SelectedLedgerType = Controller.Helpers.MasterHelper.getLedgerTypeStr((int)Controller.Enums.GridEnums.LedgerType.Statutory);
            SelectedLedgerName = "";
            DefaultSaleTypeEnabled = false;
            DefaultSaleTypeName = "";
            FreezeSaleType = false;
            DefaultPurcTypeEnabled = false;
            DefaultPurcTypeName = "";
            FreezePurcType = false;
            SelectedBillByBill = "";
            BranchwiseBalReq = "N";
            CostCenterApplicable = false;
            SelectedCountry = "";
            SelectedState = "";
            Region = "";
            StateCode = "";
            ChequePrintName = "";
            
            PriceCategorySale = "";
            PriceCategoryPurc = "";

            TagBalanceSheet = null;
            TagProfitLoss = null;
            BBDetails = new ObservableCollection<BBDetailItem>();
            BBTotalAmount = "0.00";
            BBTotalDC = "D";

            CautionMsg = "";

            // Code 0 marks a new account, so every alias match found in
            // validateMultiAliasDuplication is treated as another account's.
            _accountCode = 0;
            _lastValidatedAccName = "";
            _lastValidatedGstin_State = "";
            _addressDTO = new AddressDTO();
            _bbDetailsData = new List<Controller.DTOs.BillByBillDetDto>();
            _balanceSheetTaggingValue = null;
            _profitLossTaggingValue = null;
            AccountNotes = "";
            _modifyRemarks = "";
            MultiAliasCol = new List<Controller.DTOs.AddressDTO>();
            AccCatCol = "";
            BrokerSpecifyDefault = false;
            BrokerName = "";
            BrokerFreeze = false;
            BrokerSpecifyComm = false;
            BrokerMode = "";
            BrokerComm = "";
            BrokerFreezeComm = false;
            InterestReceivable = "0.00";
            InterestPayable = "0.00";
            // The parent group is kept across the clear: when ParentGrpCode is set, SelectedGroup
            // is restored from it instead of being blanked.
            if (this.ParentGrpCode != null)
            {
                SelectedGroup = Controller.Helpers.CommonFnc.masterCode2Name((long)this.ParentGrpCode);
            }

            // These flags are set by the popup save or close handlers (for example
            // _creditLimitConfirmed). Clearing them makes those popups count as not yet done for
            // the next record.
            _optionalFieldsConfirmed = false;
            _notesConfirmed = false;
            _bbDetailsConfirmed = false;
            _costCenterConfirmed = false;
            _brokerDetailsConfirmed = false;
            _scheduleIIITaggingConfirmed = false;
            _tagSeriesConfirmed = false;
            _creditLimitConfirmed = false;

            _suppressValidation = false;

            UpdateControlsVisibility();
            raiseCanExecuteChanged();

            FocusRequested?.Invoke(this, "AccName");
        }
        /// <summary>
        /// Command wrapper that runs checkDistanceAsync. Being async void, the command's caller
        /// does not wait for the check to finish.
        /// </summary>
        private async void checkDistance(object obj)
        {
            await checkDistanceAsync();
        }
        private void moreDet(object obj)
        {
            // Show work in progress popup
            PopupService.Instance.ShowInfo("Info", "Work in progress.", null);
        }

        /// <summary>
        /// Copies each AddressDTO into a new MultipleAlias by reflection, property by property. A
        /// null source gives an empty list.
        /// </summary>
        private List<MultipleAlias> ConvertToMultipleAliasList(List<AddressDTO> source)
        {
            if (source == null)
                return new List<MultipleAlias>();

            List<MultipleAlias> result = new List<MultipleAlias>();

            foreach (var item in source)
            {
                var newAlias = new MultipleAlias();

                // PropertyInfo objects are taken from AddressDTO, so SetValue on newAlias works
                // only while MultipleAlias is an AddressDTO or derives from it. Read-only or
                // write-only properties are skipped.
                var properties = typeof(AddressDTO).GetProperties();
                foreach (var prop in properties)
                {
                    if (prop.CanRead && prop.CanWrite)
                    {
                        var value = prop.GetValue(item);
                        prop.SetValue(newAlias, value);
                    }
                }

                result.Add(newAlias);
            }

            return result;
        }

        private void regulatory(object obj)
        {
            // Show work in progress popup
            PopupService.Instance.ShowInfo("Info", "Work in progress.", null);
        }

        #region MultiAlias
        /// <summary>
        /// Opens the alias editor only when the multiple-alias setting is on. Otherwise it asks
        /// whether to configure the setting and returns without opening the editor.
        /// </summary>
        private void openMultiAlias()
        {
            if (!CompSettings.MaintainAccMultipleAlias)
            {
                PopupService.Instance.ShowMessageWithResult(
                    MessageBoxType.Information,
                    "Multiple Alias",
                    $"This Option is disabled in Feature and Options. Do you want to Configure it now?",
                    "Yes",
                    "No",
                    (result) =>
                    {
                        // Result 1 is the first button ("Yes"), which navigates to the accounts
                        // configuration page. Any other answer does nothing.
                        if (result == 1)
                        {
                            NavigationService.Instance.NavigateTo(new CompConfigAccounts());
                        }
                    });
                return;
            }
            OpenMultiAliasForm();
        }
        /// <summary>
        /// Creates a new alias form each time and hands it the current alias list plus the default
        /// entry from getMultiAliasDefaultData. The handlers are attached only when the form's
        /// DataContext is the expected view model; the page is shown either way.
        /// </summary>
        public void OpenMultiAliasForm()
        {
            var frm = new FrmAccMultipleAddress();
            if (frm.DataContext is FrmAccMultipleAddressViewModel viewModel)
            {
                viewModel.setData(MultiAliasCol, getMultiAliasDefaultData());
                viewModel.AccName = AccName;
                viewModel.Alias = Alias;
                viewModel.SaveAddressesRequested += multiAliasViewModel_SaveAddressesRequested;
                viewModel.CloseRequested += multiAliasViewModel_CloseRequested;
            }
            CurrentPopupPage = frm;
            IsPopupOpen = true;
        }
        /// <summary>
        /// Raised when the multiple alias popup has been closed.
        /// </summary>
        public event EventHandler MultiAliasPopupClosed;

        /// <summary>
        /// Save clicked in Address popup - update the multiple alias data and close the popup
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void multiAliasViewModel_SaveAddressesRequested(object sender, List<AddressDTO> e)
        {
            // A null list is ignored and the popup stays open. Otherwise the returned list
            // replaces MultiAliasCol as a whole, and that list is later checked by
            // validateMultiAliasDuplication and converted in populateDTO.
            if (e != null)
            {
                MultiAliasCol = e;
                // Close popup
                ClosePopup();

                // Notify that the multiple alias popup was closed.
                MultiAliasPopupClosed?.Invoke(this, EventArgs.Empty);
            }
        }
        /// <summary>
        /// Cancelling keeps the previous MultiAliasCol but still raises MultiAliasPopupClosed, so
        /// listeners see the same signal as on save.
        /// </summary>
        private void multiAliasViewModel_CloseRequested(object sender, EventArgs e)
        {
            ClosePopup();

            // Notify that the multiple alias popup was closed.
            MultiAliasPopupClosed?.Invoke(this, EventArgs.Empty);
        }
        #endregion

        #region Popup Management

        /// <summary>
        /// Hides the current popup, runs any one-shot callback registered by OpenPopup, then moves
        /// the validation chain forward. Every popup save or close handler in this file ends here.
        /// </summary>
        public void ClosePopup()
        {
            IsPopupOpen = false;
            CurrentPopupPage = null;

            // Invoke callback after popup is closed
            var callback = _onPopupClosed;
            // The callback is taken and the field cleared before it runs, so a callback that opens
            // another popup with its own onClose does not have the new callback wiped.
            _onPopupClosed = null;
            callback?.Invoke();

            // Process next validation popup if we're in the validation chain
            if (_isProcessingValidationPopups)
            {
                // While the save-time chain is active, closing one popup is what opens the next
                // one.
                ProcessNextValidationPopup();
            }
        }
        /// <summary>
        /// Shows a page and registers an action to run once when ClosePopup is next called. It
        /// replaces any earlier pending action.
        /// </summary>
        public void OpenPopup(object page, Action onClose = null)
        {
            _onPopupClosed = onClose;
            CurrentPopupPage = page;
            IsPopupOpen = true;
        }

        /// <summary>
        /// Blocks the caller until the popup closes, then returns what getResult reports at close
        /// time. If the popup never closes, the call never returns.
        /// </summary>
        public TResult OpenPopupModal<TResult>(object page, Func<TResult> getResult)
        {
            TResult result = default(TResult);

            DispatcherFrame frame = new DispatcherFrame();

            // The close callback reads the result and stops the nested frame; this is the only
            // place that ends PushFrame.
            OpenPopup(page, onClose: () =>
            {
                result = getResult();
                frame.Continue = false;
            });

            // An empty Invoke at Render priority lets pending work at that priority or higher run
            // first, so the popup is drawn before the nested loop starts.
            Dispatcher.CurrentDispatcher.Invoke(DispatcherPriority.Render, new Action(() => { }));

            // Runs a nested dispatcher loop, so the UI stays responsive while this method waits
            // for ClosePopup.
            Dispatcher.PushFrame(frame);

            return result;
        }
        #endregion

        #region Credit Limit

        private bool _wantToSetCreditLimit;
        public bool WantToSetCreditLimit
        {
            get => _wantToSetCreditLimit;
            set => SetProperty(ref _wantToSetCreditLimit, value);
        }

        public string MaximumCreditAllowed
        {
            get => _maximumCreditAllowed;
            set => SetProperty(ref _maximumCreditAllowed, value);
        }
        /// <summary>
        /// Shows the credit-limit popup only when credit limits are enabled, the group is a party
        /// or bank OD account, and the ledger is saved as a general ledger. Otherwise the limit is
        /// forced to "0" with no limit set, and the chain moves on directly, because no popup will
        /// close to trigger it.
        /// </summary>
        public void OpenCreditLimitPopup()
        {
            bool isPartyAccount = MasterHelper.ifParty(_grpCode);
            bool isBankODAccount = MasterHelper.ifBankOD(_grpCode);
            bool ledgerIsTypeOfGL = SavingAsGeneralLedger();
            if (CompSettings.CreditLimits && (isPartyAccount || isBankODAccount) && ledgerIsTypeOfGL)
            {
                _creditLimitsPage = new FrmCreditLimits();
                var viewModel = _creditLimitsPage.ViewModel;
                viewModel.SetData(WantToSetCreditLimit ? "Y" : "N", MaximumCreditAllowed);
                viewModel.SaveRequested += CreditLimitsViewModel_SaveRequested;
                viewModel.CloseRequested += CreditLimitsViewModel_CloseRequested;
                CurrentPopupPage = _creditLimitsPage;
                IsPopupOpen = true;
            }
            else
            {
                MaximumCreditAllowed = "0";
                WantToSetCreditLimit = false;
                
                // Continue processing next validation popup
                ProcessNextValidationPopup();
            }
        }

        private void CreditLimitsViewModel_SaveRequested(object sender, CreditLimitData e)
        {
            if (e != null)
            {
                // The popup reports its choice as "Y"/"N" text; only "Y" turns the flag on.
                this.WantToSetCreditLimit = e.WantToSetCreditLimit == "Y";
                this.MaximumCreditAllowed = e.MaximumCreditAllowed;
                _creditLimitConfirmed = true;
                ClosePopup();
            }
        }

        private void CreditLimitsViewModel_CloseRequested(object sender, EventArgs e)
        {
            // Closing without saving also marks the credit limit as confirmed, so the chain does
            // not ask again for this record.
            _creditLimitConfirmed = true;
            ClosePopup();
        }

        #endregion

        #region Bill by Bill Details

        public ObservableCollection<BBDetailItem> BBDetails
        {
            get => _bbDetails;
            set => SetProperty(ref _bbDetails, value);
        }

        public string BBTotalAmount
        {
            get => _bbTotalAmount;
            set => SetProperty(ref _bbTotalAmount, value);
        }

        public string BBTotalDC
        {
            get => _bbTotalDC;
            set => SetProperty(ref _bbTotalDC, value);
        }

        /// <summary>
        /// Opens the bill-by-bill breakup of the opening balance. There is no skip branch here; the
        /// chain moves on only when the popup closes through ClosePopup.
        /// </summary>
        public void OpenBBDetOfOpBal()
        {
            int CreditDays = 0;
            // A debit balance uses the sale credit days and a credit balance the purchase credit
            // days. TryParse leaves 0 for empty or non-numeric text.
            if (this.DrCr == "D")
                int.TryParse(CreditDaysSale, out CreditDays);
            else
                int.TryParse(CreditDaysPurc, out CreditDays);
            string configI30Name = GetConfigI30Name();
            _bbDetOfOpBalPage = new FrmBBDetOfOpBal(null, configI30Name, CreditDays);
            var viewModel = _bbDetOfOpBalPage.DataContext as FrmBBDetOfOpBalViewModel;
            viewModel.SetData(BBDetails, BBTotalAmount, BBTotalDC);
            // The header gets the same signed balance as populateDTO, for example OpBal "1500"
            // with DrCr "D" gives -1500, plus the branch-wise flag and account code 0.
            viewModel.setHeaderInfo(AccName, ((DrCr == "D" ? -1.0 : 1.0) * (double.TryParse(OpBal, out double ob) ? ob : 0)), BranchwiseBalReq == "Y", (long)0);
            viewModel.SaveRequested += BBDetOfOpBalViewModel_SaveRequested;
            viewModel.CloseRequested += BBDetOfOpBalViewModel_CloseRequested;
            CurrentPopupPage = _bbDetOfOpBalPage;
            IsPopupOpen = true;
        }
        private void BBDetOfOpBalViewModel_SaveRequested(object sender, BBDetailsData e)
        {
            if (e != null)
            {
                // The popup's lines and totals replace the form's. Only saving sets
                // _bbDetailsConfirmed; closing leaves it unchanged.
                this.BBDetails = e.BBDetails;
                this.BBTotalAmount = e.TotalAmount;
                this.BBTotalDC = e.TotalDC;
                _bbDetailsConfirmed = true;
                ClosePopup();
            }
        }

        private void BBDetOfOpBalViewModel_CloseRequested(object sender, EventArgs e)
        {
            ClosePopup();
        }

        #endregion

        #region Master Notes
        /// <summary>
        /// Master notes
        /// </summary>
        public string AccountNotes
        {
            get => _accountNotes;
            set => SetProperty(ref _accountNotes, value);
        }
        /// <summary>
        /// Opens the notes editor with the line width from company settings. It is always shown,
        /// with no skip condition.
        /// </summary>
        public void OpenNotesPopup()
        {
            _notesPage = new FrmNotes();
            var viewModel = _notesPage.DataContext as FrmNotesViewModel;
            viewModel.MaxCharPerLine = CompSettings.MaxCharForAccMastNotes;
            viewModel.SetData(AccountNotes);
            viewModel.SaveRequested += NotesViewModel_SaveRequested;
            viewModel.CloseRequested += NotesViewModel_CloseRequested;
            CurrentPopupPage = _notesPage;
            IsPopupOpen = true;
        }

        /// <summary>
        /// A null result is ignored and the popup stays open; otherwise the notes text is replaced.
        /// </summary>
        private void NotesViewModel_SaveRequested(object sender, NotesData e)
        {
            if (e != null)
            {
                this.AccountNotes = e.Notes;
                ClosePopup();
            }
        }

        private void NotesViewModel_CloseRequested(object sender, EventArgs e)
        {
            ClosePopup();
        }

        #endregion

        #region Tag Schedule III Account
        public string TagBalanceSheet
        {
            get => _tagBalanceSheet;
            set => SetProperty(ref _tagBalanceSheet, value);
        }

        public string TagProfitLoss
        {
            get => _tagProfitLoss;
            set => SetProperty(ref _tagProfitLoss, value);
        }

        /// <summary>
        /// Opens the Schedule III tagging popup, seeded from the private tagging values rather than
        /// the displayed TagBalanceSheet/TagProfitLoss.
        /// </summary>
        public void OpenTagSch3AccPopup()
        {
            _tagSch3AccPage = new FrmTagSch3Acc();
            var viewModel = _tagSch3AccPage.ViewModel;
            viewModel.SetData(_balanceSheetTaggingValue, _profitLossTaggingValue);
            viewModel.SaveRequested += TagSch3AccViewModel_SaveRequested;
            viewModel.CloseRequested += TagSch3AccViewModel_CloseRequested;
            CurrentPopupPage = _tagSch3AccPage;
            IsPopupOpen = true;
        }

        private void TagSch3AccViewModel_SaveRequested(object sender, TagSch3AccData e)
        {
            if (e != null)
            {
                // Both the displayed properties and the private values are updated; populateDTO
                // reads the private ones.
                TagBalanceSheet = e.TagBalanceSheet;
                TagProfitLoss = e.TagProfitLoss;
                _balanceSheetTaggingValue = e.TagBalanceSheet;
                _profitLossTaggingValue = e.TagProfitLoss;
                ClosePopup();
            }
        }

        private void TagSch3AccViewModel_CloseRequested(object sender, EventArgs e)
        {
            ClosePopup();
        }

        #endregion

        #region Budget Target
        public BudgetTargetData BudgetTargetData
        {
            get => _budgetTargetData;
            set => SetProperty(ref _budgetTargetData, value);
        }

        /// <summary>
        /// Has three outcomes. With budgets enabled, a general ledger and a budget-applicable
        /// group, the popup opens and the chain waits for it to close. With budgets enabled and a
        /// general ledger but a group that is not applicable, the existing BudgetTargetData is kept
        /// and the chain moves on. In any other case BudgetTargetData is reset to a new empty
        /// instance and the chain moves on.
        /// </summary>
        public void OpenBudgetTarget()
        {
            long grpCode = MasterHelper.masterName2CodeIfExist(SelectedGroup);
            bool ledgerIsTypeOfGL = SavingAsGeneralLedger();
            if (CompSettings.Budgets && ledgerIsTypeOfGL)
            {
                if (MasterHelper.ifBudgetsApplicable(grpCode))
                {
                    _budgetTargetPage = new FrmBudgetTarget();
                    var viewModel = _budgetTargetPage.ViewModel;
                    viewModel.SetData(this.BudgetTargetData);
                    viewModel.SaveRequested += BudgetTargetViewModel_SaveRequested;
                    viewModel.CloseRequested += BudgetTargetViewModel_CloseRequested;
                    CurrentPopupPage = _budgetTargetPage;
                    IsPopupOpen = true;
                    return;
                }
            }
            else
            {
                this.BudgetTargetData = new BudgetTargetData();
            }
            // Continue processing next validation popup
            ProcessNextValidationPopup();
        }
        private void BudgetTargetViewModel_SaveRequested(object sender, BudgetTargetData e)
        {
            if (e != null)
            {
                this.BudgetTargetData = e;
                ClosePopup();
            }
        }

        private void BudgetTargetViewModel_CloseRequested(object sender, EventArgs e)
        {
            ClosePopup();
        }

        #endregion

        #region Depreciation
        public DepreciationData DepreciationData
        {
            get => _depreciationData;
            set => SetProperty(ref _depreciationData, value);
        }
        /// <summary>
        /// Opens the depreciation popup only for a general ledger whose group is a child of group
        /// code 104; otherwise the existing data is kept and the chain moves on.
        /// </summary>
        public void OpenDepreciation()
        {
            long grpCode = MasterHelper.masterName2CodeIfExist(SelectedGroup);
            bool isChildOfFA = MasterHelper.ifChild(grpCode, 104);
            bool ledgerIsTypeOfGL = SavingAsGeneralLedger();
            if (isChildOfFA && ledgerIsTypeOfGL)
            {
                _depreciationPage = new FrmDepreciation();
                var viewModel = _depreciationPage.ViewModel;
                viewModel.SetData(this.DepreciationData);
                viewModel.SaveRequested += DepreciationViewModel_SaveRequested;
                viewModel.CloseRequested += DepreciationViewModel_CloseRequested;
                CurrentPopupPage = _depreciationPage;
                IsPopupOpen = true;
            }
            else
            {
                // Continue processing next validation popup
                ProcessNextValidationPopup();
            }
        }
        private void DepreciationViewModel_SaveRequested(object sender, DepreciationData e)
        {
            if (e != null)
            {
                this.DepreciationData = e;
                ClosePopup();
            }
        }

        private void DepreciationViewModel_CloseRequested(object sender, EventArgs e)
        {
            ClosePopup();
        }

        #endregion
        #region TDS Information
        public TDSInfoData TDSInfoData
        {
            get => _tdsInfoData;
            set => SetProperty(ref _tdsInfoData, value);
        }

        /// <summary>
        /// Skipped unless TDS or TCS reports are enabled and the ledger is a general ledger. It is
        /// also skipped unless the group is a party, a child of group code 128, or a loan group.
        /// Skipping advances the chain immediately.
        /// </summary>
        public void OpenTDSInfo()
        {
            long grpCode = Controller.Helpers.MasterHelper.masterName2CodeIfExist(SelectedGroup);            
            if (!(CompSettings.TDSReports || CompSettings.TCSReports) || !SavingAsGeneralLedger())
            {
                ProcessNextValidationPopup();
                return;
            }
            bool matchFound = MasterHelper.ifParty(grpCode) ||
                              MasterHelper.ifChild(grpCode, 128) ||
                              MasterHelper.ifLoan(grpCode);
            if (!matchFound)
            {
                ProcessNextValidationPopup();
                return;
            }
            // The TDS page is created in popup mode and seeded with the account name and any
            // earlier TDS data, so reopening keeps previous answers.
            _tdsInfoPage = new FrmTDSInfo(isPopupMode: true);
            var viewModel = _tdsInfoPage.ViewModel;
            viewModel.SetAccountName(AccName);
            viewModel.SetData(_tdsInfoData);
            viewModel.SaveRequested += TDSInfoViewModel_SaveRequested;
            viewModel.CloseRequested += TDSInfoViewModel_CloseRequested;

            CurrentPopupPage = _tdsInfoPage;
            IsPopupOpen = true;
        }

        private void TDSInfoViewModel_SaveRequested(object sender, TDSInfoData e)
        {
            if (e != null)
            {
                // Besides storing the new TDS data, the expense-account TDS category is cleared,
                // so TDSCatName in populateDTO becomes empty after this popup is saved.
                this.TDSInfoData = e;
                _tdsInfoExpenseAccData.TDSCategory = "";
                ClosePopup();
            }
        }

        private void TDSInfoViewModel_CloseRequested(object sender, EventArgs e)
        {
            ClosePopup();
        }

        #endregion

        #region TDS Information for Expense Account
        public TDSInfoExpenseAccData TDSInfoExpenseAccData
        {
            get => _tdsInfoExpenseAccData;
            set => SetProperty(ref _tdsInfoExpenseAccData, value);
        }
        #endregion
    }
}
