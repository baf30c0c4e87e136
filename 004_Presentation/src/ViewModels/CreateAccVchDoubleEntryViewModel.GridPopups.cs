/*
 * Implements the grid-side workflows of the double-entry voucher view model: writing amounts back
 * into rows, showing an account's current balance for the selected row, moving focus once the
 * voucher balances, and running the sub-ledger, optional-field, GST advance-adjustment and GST
 * info popups. Each popup is opened the same way: a fresh page is created, its view model gets the
 * stored data, save and close handlers are attached, and the page is set as CurrentPopupPage with
 * IsPopupOpen raised. Sub-ledger popups share _currentSubLedgerRow and _pendingAmtToUpdate with
 * their handlers, which write the amount into that row and raise OnGridAmountUpdate.
 * ShowGSTInfoForm works out the party, sale/purchase amount and location type, then parks the save
 * by setting _waitingForGstInfoPopup. GSTInfoViewModel_SaveRequested later resumes the save
 * through continueSaveAfterGstInfo.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Services;
using Domain.Entities;
using Presentation.Helpers;
using Presentation.Services;
using Presentation.Views;

namespace Presentation.ViewModels
{
    public partial class CreateAccVchDoubleEntryViewModel : System.ComponentModel.INotifyPropertyChanged, IKeyHandler
    {
        #region Grid Update Browse

        /// <summary>
        /// Update the Entry's Debit or Credit amount.
        /// For 2-column grid (Single Entry in Form, used here in DoubleEntry):
        /// - Column 3 is Debit Amt, Column 4 is Credit Amt.
        /// </summary>
        /// <returns>The column index of updated: 3 for Debit, 4 for Credit. 0 if not updated.</returns>
        private int updateEntryAmountAndGetColumn(AccEntryViewModel entry, double amtToUpdate, bool forceUpdate, int row)
        {
            // Column index reported to the caller; it stays 0 when neither side qualifies, and
            // callers then skip the grid refresh event.
            int col = 0;
            // A row counts as debit if it already has a positive debit or its DC flag is "D" in
            // any letter case. The credit test below works the same way, so a row can pass both
            // tests, and the debit branch is tried first.
            bool isDebit = entry.Debit > 0 || string.Equals(entry.DC, "D", StringComparison.OrdinalIgnoreCase);
            bool isCredit = entry.Credit > 0 || string.Equals(entry.DC, "C", StringComparison.OrdinalIgnoreCase);

            // Both the alternate-currency branch and the plain branch below apply the same rule
            // and the same rounding to CompSettings.CurDecimal.
            if (CommonFnc.alternateCurrency(_subLedgerDetailsData?.TranCurSymbol ?? ""))
            {
                // Because && binds tighter than ||, this reads (totals allow it and debit is zero)
                // or forceUpdate. Example: TotalDebit 500, TotalCredit 800, entry.Debit 0 gives a
                // write without force; with entry.Debit 200 the write happens only when
                // forceUpdate is true.
                if (isDebit && (TotalCredit >= TotalDebit && CommonFnc.ifZero(entry.Debit) || forceUpdate))
                {
                    entry.Debit = Math.Round(amtToUpdate, CompSettings.CurDecimal);
                    col = 3;
                }
                else if (isCredit && (TotalDebit >= TotalCredit && CommonFnc.ifZero(entry.Credit) || forceUpdate))
                {
                    entry.Credit = Math.Round(amtToUpdate, CompSettings.CurDecimal);
                    col = 4;
                }
            }
            else
            {
                if (isDebit && (TotalCredit >= TotalDebit && CommonFnc.ifZero(entry.Debit) || forceUpdate))
                {
                    entry.Debit = Math.Round(amtToUpdate, CompSettings.CurDecimal);
                    col = 3;
                }
                else if (isCredit && (TotalDebit >= TotalCredit && CommonFnc.ifZero(entry.Credit) || forceUpdate))
                {
                    entry.Credit = Math.Round(amtToUpdate, CompSettings.CurDecimal);
                    col = 4;
                }
            }

            // Totals are recomputed after every call, even when nothing was written, so TotalDebit
            // and TotalCredit stay current for the next balance check.
            calculateTotals();
            return col;
        }

        /// <summary>
        /// Subordinate current balance = closing balance + entered voucher amount of that row.
        /// Grid kept empty when acc context missing.
        /// </summary>
        private void UpdateSubAccCurBal(int accCode, DateTime date, double oldAmt)
        {
            // In a previous financial-year view the balance text is blanked rather than left from
            // an earlier row.
            if (_isPrevFyView)
            {
                CurrentRowAccountBalance = "";
                return;
            }
            // When the setting is off, CurrentRowAccountBalance is left as it was, not cleared.
            if (!Controller.Constants.CompSettings.ShowAccCurBal)
            {
                return;
            }
            if (accCode == 0)
            {
                CurrentRowAccountBalance = "";
                return;
            }

            try
            {
                double curBal = 0.0;
                // curBal is passed by ref and filled by the service, but only the returned closing
                // balance is used here. _vchCode is passed, presumably so the service can tell
                // this voucher's own amounts apart; only the call is shown.
                double closingBal = _subLedgerService.GetSubAccClosingBals(accCode, date, ref curBal, _vchCode, false);
                // The row's entered amount is added on top of the stored closing balance. Example:
                // closing -500 with oldAmt 0 stays -500.
                closingBal = closingBal + oldAmt;

                // A positive total is labelled Cr and a negative one Dr, and zero gets no suffix.
                // So -500 with CurDecimal 2 shows "( Cur. Bal. = <symbol> 500.00 Dr )".
                string drCr = closingBal == 0 ? "" : (closingBal > 0 ? " Cr" : " Dr");
                string absBal = Math.Abs(closingBal).ToString($"N{Controller.Constants.CompSettings.CurDecimal}");

                CurrentRowAccountBalance = $"( Cur. Bal. = {Controller.Constants.CompSettings.CurSymbol} {absBal}{drCr} )";
            }
            catch (Exception)
            {
                // Any failure in the lookup or formatting blanks the display instead of letting
                // the exception reach the grid.
                CurrentRowAccountBalance = "";
            }
        }

        /// <summary>
        /// Shows the running balance for a grid row, but only in input mode 2, outside
        /// previous-year views, with the setting on, and for an in-range row that has an account
        /// name. Otherwise it returns without touching the display.
        /// </summary>
        public void showCurBalForRow(int row)
        {
            if (_inputMode != 2 || _isPrevFyView)
            {
                return; 
            }
            if (!Controller.Constants.CompSettings.ShowAccCurBal)
            {
                return;
            }
            if (row < 0 || row >= Entries.Count || string.IsNullOrEmpty(Entries[row].AccountName))
            {
                return;
            }

            var entry = Entries[row];
            // A debit-side row passes its debit through CommonFnc.forceNegative, while any other
            // row passes its credit unchanged. UpdateAccCurBal then adds that amount to the
            // closing balance.
            double curAmt = (entry.Debit > 0 || string.Equals(entry.DC, "D", StringComparison.OrdinalIgnoreCase))
                ? Controller.Helpers.CommonFnc.forceNegative(entry.Debit)
                : entry.Credit;
            // A missing voucher date falls back to today's date for the balance lookup.
            UpdateAccCurBal(entry.AccountName, Date.GetValueOrDefault(DateTime.Today), curAmt);
        }

        /// <summary>
        /// Clears the Current Balance display if accountName is empty/null.
        /// </summary>
        private void UpdateAccCurBal(string accountName, DateTime date, double curAmt = 0.0)
        {
            if (!Controller.Constants.CompSettings.ShowAccCurBal)
            {
                return;
            }
            if (string.IsNullOrEmpty(accountName))
            {
                CurrentRowAccountBalance = "";
                return;
            }
            
            try
            {
                // The account is resolved from its display name on each call, so a renamed or
                // unknown name depends on what getAccountCode returns or throws. A throw lands in
                // the catch and blanks the text.
                long accCode = _invoiceService.getAccountCode(accountName);
                double curBal = 0.0;
                // Unlike UpdateSubAccCurBal, this goes through MasterHelper with an extra true
                // flag. The Dr/Cr wording is produced by formatAmountWithDC, not by a local sign
                // test.
                double closingBal = MasterHelper.getAccClosingBals(accCode, date, ref curBal, _vchCode, false, true);
                closingBal = closingBal + curAmt;

                // The amount is formatted at a width of 16 with the company's decimal places and
                // currency formatting, and the sign is kept, so the helper can choose the Dr/Cr
                // side.
                CurrentRowAccountBalance = $"( Cur. Bal. : {Controller.Constants.CompSettings.CurSymbol} {CommonFnc.formatAmountWithDC(closingBal, numWidth: 16, decimalPrecision: Controller.Constants.CompSettings.CurDecimal, forceNegative: false, formatInCurrency: true, onlyShowAbsAmt: false)} )";
            }
            catch (Exception)
            {
                // Lookup or formatting errors clear the display, so the grid never shows a partial
                // balance string.
                CurrentRowAccountBalance = "";
            }
        }

        /// <summary>
        /// Decides where focus goes after a short narration is entered. If the row is not the last
        /// one, the voucher totals are non-zero and equal, and the next row is blank,
        /// RequestFocusToNextRow is raised with -1. Otherwise the next row gets its default DC. On
        /// the last row the event is always raised with -1. The entry argument is not read.
        /// </summary>
        private void handleShortNarrationEntryDone(int row, AccEntryViewModel entry)
        {
            if (row < Entries.Count - 1)
            {
                if (!CommonFnc.ifZero(TotalDebit) && CommonFnc.equalNums(TotalDebit, TotalCredit, -1))
                {
                    if (isBlankEntry(Entries[row + 1]))
                    {
                        RequestFocusToNextRow?.Invoke(this, -1);
                        return;
                    }
                }

                setDefaultDCForRow(row + 1);
            }
            else
            {
                RequestFocusToNextRow?.Invoke(this, -1);
            }
        }

        /// <summary>
        /// Same decision as handleShortNarrationEntryDone. Example: TotalDebit 1000 and TotalCredit
        /// 1000 with an empty next row raises RequestFocusToNextRow(-1). With TotalCredit at 900,
        /// the next row gets a default DC instead.
        /// </summary>
        private void handleSkipToNextIfBalanced(int row)
        {
            if (row < Entries.Count - 1)
            {
                if (!CommonFnc.ifZero(TotalDebit) && CommonFnc.equalNums(TotalDebit, TotalCredit, -1))
                {
                    if (isBlankEntry(Entries[row + 1]))
                    {
                        RequestFocusToNextRow?.Invoke(this, -1);
                        return;
                    }
                }

                setDefaultDCForRow(row + 1);
            }
            else
            {
                RequestFocusToNextRow?.Invoke(this, -1);
            }
        }

        /// <summary>
        /// A null row counts as blank. Otherwise a row is blank only when its name is empty, both
        /// amounts are zero per CommonFnc.ifZero, and DC is empty.
        /// </summary>
        private bool isBlankEntry(AccEntryViewModel entry)
        {
            if (entry == null) return true;
            return (string.IsNullOrEmpty(entry.AccountName) && 
                    CommonFnc.ifZero(entry.Debit) && 
                    CommonFnc.ifZero(entry.Credit) && 
                    string.IsNullOrEmpty(entry.DC));
        }



        /// <summary>
        /// Event triggered when Enter key is pressed - used for double entry grid
        /// </summary>
        public event EventHandler<int>? RequestFocusToNextRow;

        /// <summary>
        /// Carries a pair of ints to the view; this file declares it but does not raise it.
        /// </summary>
        public event EventHandler<(int, int)>? RequestFocusToGridCell;

        public event EventHandler? RequestFocusToSave;

        #endregion

        #region subLedger - AccEntryViewModel

        /// <summary>
        /// Setting through SetField, unlike writing _subLedgerDetailsData directly as
        /// ShowSubLedgerDetails does, goes through the class's property-change path.
        /// </summary>
        public SubLedgerDetailsData? SubLedgerDetailsData
        {
            get => _subLedgerDetailsData;
            set => SetField(ref _subLedgerDetailsData, value);
        }

        /// <summary>
        /// Show SubLedger Details for the selected row
        /// </summary>
        /// <param name="row">The row index</param>
        /// <param name="entry">The account entry data</param>
        /// <param name="accAmt">Account amount from currency splitting</param>
        /// <param name="vchDate">Voucher date</param>
        public void ShowSubLedgerDetails(int row, AccEntryViewModel entry, double accAmt, DateTime vchDate,
            string tranCurSymbol = "",
            double conFactorBasePerAlt = 1.0)
        {
            // The row index is kept in a field because the popup's save and close handlers run
            // later and need to know which entry to update.
            _currentSubLedgerRow = row;

            // Get ParentGLCode from account name
            int parentGLCode = 0;
            // With no entry or account name, ParentGLCode stays 0 and the popup is still opened.
            if (entry != null && !string.IsNullOrEmpty(entry.AccountName))
            {
                parentGLCode = _invoiceService.getAccountCode(entry.AccountName);
            }

            // Determine amount type: 1 = Debit, 2 = Credit
            int amountType = 1; // Default Debit
            // The amount type is 2 (credit) only for a positive credit or a DC of "C". Debit rows,
            // rows with no side set, and a null entry all default to 1.
            if (entry != null)
            {
                if (entry.Credit > 0 || string.Equals(entry.DC, "C", StringComparison.OrdinalIgnoreCase))
                {
                    amountType = 2;
                }
            }

            // A conversion factor of zero or less is replaced by 1.0, and a null currency symbol
            // by "". The popup therefore never gets a non-positive factor.
            _subLedgerDetailsData = new SubLedgerDetailsData
            {
                AccountName = entry?.AccountName ?? "",
                SubLedgerItems = entry?.SubLedgerCol ?? new ObservableCollection<SubLedgerItem>(),
                AccEntryData = entry,
                VchDate = vchDate,
                TranCurSymbol = tranCurSymbol ?? "",
                ConFactorBasePerAlt = conFactorBasePerAlt > 0 ? conFactorBasePerAlt : 1.0,
                AccAmount = accAmt,
                ParentGLCode = parentGLCode,
                VchCode = _vchCode,
                VchType = _vchType,
                AmountType = amountType
            };

            OpenSubLedgerPopUp();
        }

        /// <summary>
        /// Open the SubLedger Details popup
        /// </summary>
        public void OpenSubLedgerPopUp()
        {
            // Create the SubLedgerDet page and get its ViewModel
            _subLedgerDetPage = new SubLedgerDet();
            // Each open builds a new SubLedgerDet page, so handlers are attached to that page's
            // own view model.
            var viewModel = _subLedgerDetPage.ViewModel;

            // Set data using the SetData method
            viewModel.SetData(_subLedgerDetailsData);
            // The grid is reloaded only after SetData, so it shows the items just passed in.
            _subLedgerDetPage.ReloadGrid();

            // Wire save and close events
            viewModel.SaveRequested += SubLedgerDetViewModel_SaveRequested;
            viewModel.CloseRequested += SubLedgerDetViewModel_CloseRequested;

            // The page is assigned before IsPopupOpen is raised, so the popup host has content
            // when it opens.
            CurrentPopupPage = _subLedgerDetPage;
            IsPopupOpen = true;
        }

        /// <summary>
        /// Handle save from SubLedgerDet
        /// </summary>
        private void SubLedgerDetViewModel_SaveRequested(object? sender, SubLedgerDetailsData e)
        {
            // A null payload is ignored entirely; nothing is written and the popup stays open.
            if (e != null)
            {
                // Assigned through the property, so the popup's returned data replaces the one
                // built in ShowSubLedgerDetails.
                SubLedgerDetailsData = e;

                // Update the AccEntryViewModel with sub-ledger items
                if (_currentSubLedgerRow >= 0 && _currentSubLedgerRow < Entries.Count)
                {
                    var entry = Entries[_currentSubLedgerRow];

                    // Update sub-ledger items
                    entry.SubLedgerCol = e.SubLedgerItems;

                    // The default is the amount queued before the popup opened, written only when
                    // the totals rule allows. A non-zero AccAmount from the popup wins and is
                    // forced onto the row.
                    double accAmount = _pendingAmtToUpdate;
                    bool forceUpdate = false;
                    if (CommonFnc.ifNotZero(e.AccAmount))
                    {
                        accAmount = e.AccAmount;
                        forceUpdate = true;
                    }
                    // Example: AccAmount 750 on a debit row writes 750 to Debit even if Debit
                    // already held 600, and column 3 is reported.
                    int col = updateEntryAmountAndGetColumn(entry, accAmount, forceUpdate, _currentSubLedgerRow);
                    if (col > 0)
                    {
                        // The text sent to the view is rounded and formatted with the same decimal
                        // count that updateEntryAmountAndGetColumn stored.
                        string accAmountStr = Math.Round(accAmount, CompSettings.CurDecimal).ToString($"N{CompSettings.CurDecimal}");

                        OnGridAmountUpdate?.Invoke(this, new GridAmountUpdateEventArgs
                        {
                            Row = _currentSubLedgerRow,
                            Col = col,
                            FormattedAmount = accAmountStr
                        });
                    }
                }

                // Closing happens whether or not the row index was valid, so a stale index still
                // dismisses the popup.
                ClosePopup();

            }
        }

        /// <summary>
        /// Handle close from SubLedgerDet
        /// </summary>
        private void SubLedgerDetViewModel_CloseRequested(object? sender, EventArgs e)
        {
            // Cancelling still tries to apply the queued amount to the row, but without forcing.
            // An existing non-zero amount on that side is therefore kept.
            if (_currentSubLedgerRow >= 0 && _currentSubLedgerRow < Entries.Count)
            {
                var entry = Entries[_currentSubLedgerRow];
                // Example: TotalCredit 400, TotalDebit 0 and a debit row with Debit 0 gets
                // _pendingAmtToUpdate. The grid is told to refresh column 3.
                int col = updateEntryAmountAndGetColumn(entry, _pendingAmtToUpdate, false, _currentSubLedgerRow);
                if (col > 0)
                {
                    string accAmountStr = Math.Round(_pendingAmtToUpdate, CompSettings.CurDecimal).ToString($"N{CompSettings.CurDecimal}");

                    OnGridAmountUpdate?.Invoke(this, new GridAmountUpdateEventArgs
                    {
                        Row = _currentSubLedgerRow,
                        Col = col,
                        FormattedAmount = accAmountStr
                    });
                }
            }

            ClosePopup();
        }

        #endregion

        #region Optional Fields Popup

        public OptionalFieldsData? OptionalFieldsData
        {
            get => _optionalFieldsData;
            set => SetField(ref _optionalFieldsData, value);
        }

        /// <summary>
        /// Opens the optional fields popup with the stored data. The returned data is kept only
        /// through the save handler.
        /// </summary>
        public void OpenOptionalField()
        {
            _optionalFieldsPage = new OptionalFields();
            var viewModel = _optionalFieldsPage.ViewModel;

            viewModel.SetData(_optionalFieldsData);
            viewModel.SaveRequested += OptionalFieldsViewModel_SaveRequested;
            viewModel.CloseRequested += OptionalFieldsViewModel_CloseRequested;

            CurrentPopupPage = _optionalFieldsPage;
            IsPopupOpen = true;
        }

        /// <summary>
        /// A null payload leaves both the stored data and the popup unchanged.
        /// </summary>
        private void OptionalFieldsViewModel_SaveRequested(object? sender, OptionalFieldsData e)
        {
            if (e != null)
            {
                OptionalFieldsData = e;
                ClosePopup();
            }
        }

        /// <summary>
        /// Closing discards any edits; _optionalFieldsData keeps its previous value.
        /// </summary>
        private void OptionalFieldsViewModel_CloseRequested(object? sender, EventArgs e)
        {
            ClosePopup();
        }

        #endregion

        #region GST Advance Adjustment Popup

        public GSTAdvanceRefAdjustData? GSTAdvanceRefAdjustData
        {
            get => _gstAdvanceRefAdjustData;
            set => SetField(ref _gstAdvanceRefAdjustData, value);
        }

        /// <summary>
        /// Open the GST Ref Adjustment Details popup
        /// </summary>
        public void OpenGstAdvanceRefAdjust()
        {
            // Follows the same open sequence as the other popups. Saved data replaces
            // GSTAdvanceRefAdjustData only when the payload is non-null.
            _gstAdvanceRefAdjustPage = new GSTAdvanceRefAdjust();
            var viewModel = _gstAdvanceRefAdjustPage.ViewModel;

            // Set data using the SetData method
            viewModel.SetData(_gstAdvanceRefAdjustData);

            // Wire save and close events
            viewModel.SaveRequested += GSTAdvanceRefAdjustViewModel_SaveRequested;
            viewModel.CloseRequested += GSTAdvanceRefAdjustViewModel_CloseRequested;

            CurrentPopupPage = _gstAdvanceRefAdjustPage;
            IsPopupOpen = true;
        }

        /// <summary>
        /// Handle save from GSTAdvanceRefAdjust Details
        /// </summary>
        private void GSTAdvanceRefAdjustViewModel_SaveRequested(object? sender, GSTAdvanceRefAdjustData e)
        {
            // A null payload leaves the popup open and the stored data unchanged.
            if (e != null)
            {
                GSTAdvanceRefAdjustData = e;
                ClosePopup();
            }
        }

        /// <summary>
        /// Handle close from GST Ref Adjustment
        /// </summary>
        private void GSTAdvanceRefAdjustViewModel_CloseRequested(object? sender, EventArgs e)
        {
            ClosePopup();
        }
        #endregion

        #region GST Info Popup
        /// <summary>
        /// Holds the data returned by the GST info popup's save handler.
        /// </summary>
        public GSTInfoData? GSTInfoData
        {
            get => _gstInfoData;
            set => SetField(ref _gstInfoData, value);
        }

        /// <summary>
        /// Holds the GST journal data read back from the GST info page on save. It is also read
        /// when reopening in edit mode.
        /// </summary>
        public GstJvDTO? GSTJVData
        {
            get => _gstJVData;
            set => SetField(ref _gstJVData, value);
        }

        /// <summary>
        /// Open the GST Info Popup
        /// </summary>
        public void OpenGstInfoPopup()
        {
            OpenGstInfoPopup(0); // Default RecType = 0 (Default Sale/Purc)
        }

        /// <summary>
        /// Open the GST Info Popup with specific RecType
        /// </summary>
        /// <param name="recType">GST Rec Type</param>
        public void OpenGstInfoPopup(int recType)
        {
            // Recorded before the page is built so that continueSaveAfterGstInfo writes this
            // RecType unless the edit-mode branch replaces it.
            _currentGstRecType = recType;
            _gstInfoPage = new FrmGSTInfo();
            var viewModel = _gstInfoPage.ViewModel;

            // Build the account entries list for GST calculations
            var accEntryList = buildAccEntriesWithMaster();

            // When invoked from Edit, initialize the form from the stored JV (GstJvDTO)
            if (_inputMode == 2 && GSTJVData != null && GSTJVData.RecType != 0)
            {
                // Load JV directly (GstJvDTO object)
                _gstInfoPage.setData(GSTJVData, accEntryList);
                // Also update RecType from JV (it provides new RecType if user changed it)
                recType = GSTJVData.RecType;
                // In edit mode with a stored JV whose RecType is non-zero, the JV's RecType
                // replaces the one passed in, and the field is kept in step.
                _currentGstRecType = recType;
            }
            else
            {
                // Otherwise the form is filled from the current grid rows, with today's date when
                // the voucher date is missing.
                viewModel.SetDataFromAccEntries(accEntryList, Date ?? DateTime.Today, _inputMode, recType);
                // If existing JV data has a Type, use it to override the default GST Payment Type
                if (GSTJVData != null && GSTJVData.RecType != 0)
                {
                    // A stored JV Type overrides the payment-type text only when the requested
                    // recType is 2 (adjustment mapping) or 1 (payment mapping) and the Type is
                    // non-zero.
                    if (recType == 2 && GSTJVData.Type != 0)
                    {
                        // For GST Adjustment (RecType=2), map from GST Adjustment Type number
                        viewModel.GSTPaymentType = viewModel.GSTAdjustmentTypeToString(GSTJVData.Type);
                    }
                    else if (recType == 1 && GSTJVData.Type != 0)
                    {
                        // For GST Sale/Purc (RecType=1), map from GST Payment Type number
                        viewModel.GSTPaymentType = viewModel.GSTPaymentTypeToString(GSTJVData.Type);
                    }
                }
            }
            // Refreshed after either branch so the list matches whichever data the page ended up
            // with.
            _gstInfoPage.RefreshGSTPaymentTypeList();

            // Wire save and close events
            viewModel.SaveRequested += GSTInfoViewModel_SaveRequested;
            viewModel.CloseRequested += GSTInfoViewModel_CloseRequested;

            CurrentPopupPage = _gstInfoPage;
            IsPopupOpen = true;
        }

        /// <summary>
        /// Returns true only when the India GST setting is on and the record type is one of the
        /// five listed types; every other combination returns false.
        /// </summary>
        private bool AskGSTRepBasisInForm(int p_RecType)
        {
            if (CompSettings.ApplicableGSTIndia && (p_RecType == (int)vchRecordType.gstRVC || p_RecType == (int)vchRecordType.gstITC ||
                p_RecType == (int)vchRecordType.gstGPC || p_RecType == (int)vchRecordType.gstINC || p_RecType == (int)vchRecordType.gstGBR))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Decides whether a save must first collect GST info, and opens that popup when it must. A
        /// true result means the save is parked and resumes in GSTInfoViewModel_SaveRequested. A
        /// false result means the popup was not opened; in some cases p_ErrStr and p_TitleStr
        /// explain why and GSTNature is reset to the type-0 name.
        /// </summary>
        private bool ShowGSTInfoForm(double p_SalePurc, double p_CGSTTaxAmt, double p_SGSTTaxAmt, double p_IGSTTaxAmt, double p_CessTaxAmt, double p_AddCessAmt, int p_RecType, ref string p_ErrStr, ref string p_TitleStr)
        {
            p_ErrStr = "";
            p_TitleStr = "";
            bool showGSTInfo = true;
            bool expOrFixedAssetSelected = false;

            // Find Party Details - check entries directly
            int partyRow = 0;
            long partyCode = 0;
            string partyName = "";
            double salePurc = 0;
            int locType = 0;
            int gstType = 0;

            // The party search runs for every type except GBR, and for GBR only when the summary
            // has no item-wise GST details.
            if (p_RecType != (int)vchRecordType.gstGBR ||
                (p_RecType == (int)vchRecordType.gstGBR && (_vchGSTSumAcc?.ItemGstDet == null || _vchGSTSumAcc.ItemGstDet.Count == 0)))
            {
                // First, search for Party from Cash/Bank accounts
                for (int i = 0; i < Entries.Count; i++)
                {
                    var entry = Entries[i];
                    if (CommonFnc.blankStr(entry.AccountName))
                        break;

                    var accMast = getCachedAccMast(entry);
                    if (accMast != null && MasterHelper.ifPartyCashBank(accMast.tmpParentGrpCode))
                    {
                        // partyRow is 1-based so that 0 means no party, cash or bank row was
                        // found. Scanning stops at the first row with a blank account name.
                        partyRow = i + 1;
                        partyCode = accMast.tmpCode;
                        partyName = accMast.Name;
                        salePurc = Math.Abs(entry.Debit > 0 ? entry.Debit : entry.Credit);

                        if (_vchGSTSumAcc == null)
                            _vchGSTSumAcc = new VchGstSumDTO();
                        _vchGSTSumAcc.PartyCode = partyCode;
                        _vchGSTSumAcc.PartyName = partyName;
                        break;
                    }
                }
            }

            // If a Party/Cash/Bank row was found, look for a Party in the SubLedgerCol of that SAME row
            // Party must be in the same row's SubLedgerCol, not from a different row
            if (partyRow > 0)
            {
                // A party found in that same row's sub-ledger replaces the row's account as the
                // party, and its amount replaces salePurc.
                var rowEntry = Entries[partyRow - 1];
                if (rowEntry.SubLedgerCol != null && rowEntry.SubLedgerCol.Count > 0)
                {
                    foreach (var item in rowEntry.SubLedgerCol)
                    {
                        // Each sub-ledger account name is resolved to a code; the first one
                        // MasterHelper.ifParty accepts wins.
                        int accCode = MasterHelper.MasterName2CodeIfExist(item.Account, (int)AccMaster.Account);
                        if (MasterHelper.ifParty(accCode))
                        {
                            partyCode = accCode;
                            partyName = item.Account;
                            salePurc = Math.Abs((double)item.Amount);

                            if (_vchGSTSumAcc == null)
                                _vchGSTSumAcc = new VchGstSumDTO();
                            _vchGSTSumAcc.PartyCode = partyCode;
                            _vchGSTSumAcc.PartyName = partyName;
                            break;
                        }
                    }
                }
            }

            // Check for Expense/Fixed Asset account and get amount
            if (p_RecType == (int)vchRecordType.gstGBR)
            {
                // For GBR, any party amount is dropped and salePurc is rebuilt from expense and
                // fixed-asset rows.
                salePurc = 0;
                for (int i = 0; i < Entries.Count; i++)
                {
                    var entry = Entries[i];
                    if (CommonFnc.blankStr(entry.AccountName))
                        break;

                    var accMast = getCachedAccMast(entry);

                    if (accMast != null)
                    {
                        if (MasterHelper.ifExpense(accMast.tmpParentGrpCode) || MasterHelper.ifFixedAsset(accMast.tmpParentGrpCode))
                        {
                            int amountType = entry.Debit > 0 ? 1 : 2; // 1=Debit, 2=Credit
                            gstType = accMast.GSTType; // 1 = Credit, 0 = Debit (from AccMast)

                            // A debit expense or fixed-asset row counts if it is the first row or
                            // its account's GSTType is 1. Example: row 0 debit 1000 (GSTType 0),
                            // row 1 debit 500 (GSTType 1) and row 2 debit 200 (GSTType 0) give
                            // salePurc 1500.
                            if ((amountType == 1 && i == 0) ||
                                (amountType == 1 && gstType == 1))
                            {
                                salePurc += entry.Debit;
                            }

                            // Set for any expense or fixed-asset row, even one whose amount was
                            // not counted. gstType ends with the last such row's value.
                            expOrFixedAssetSelected = true;
                        }
                    }
                }

                // If no Expense/Fixed Asset account is found, take the debit amount of the first row
                // when it is not a Duties/Taxes, Party/Cash/Bank or Fixed Asset account.
                if (!expOrFixedAssetSelected && CompSettings.ApplicableGSTIndia)
                {
                    // Fallback used with India GST when no expense or fixed-asset row exists.
                    // Because of the i == 0 test, only a debit on the first row can add to
                    // salePurc, and only if that account is not duties/taxes, party/cash/bank or
                    // fixed asset.
                    for (int i = 0; i < Entries.Count; i++)
                    {
                        var entry = Entries[i];
                        if (CommonFnc.blankStr(entry.AccountName))
                            break;

                        var accMast = getCachedAccMast(entry);

                        if (accMast != null && !MasterHelper.ifDutiesTaxes(accMast.tmpParentGrpCode)
                            && !MasterHelper.ifPartyCashBank(accMast.tmpParentGrpCode) && !MasterHelper.ifFixedAsset(accMast.tmpParentGrpCode))
                        {
                            int amountType = entry.Debit > 0 ? 1 : 2; // 1=Debit, 2=Credit
                            gstType = accMast.GSTType; // 1 = Credit, 0 = Debit (from AccMast)

                            if (amountType == 1 && i == 0)
                            {
                                salePurc += entry.Debit;
                                break;
                            }
                        }
                    }
                }
            }

            // Get Party Details if not already found
            if (p_RecType != (int)vchRecordType.gstGBR ||
                (p_RecType == (int)vchRecordType.gstGBR && (_vchGSTSumAcc?.ItemGstDet == null || _vchGSTSumAcc.ItemGstDet.Count == 0)))
            {
                // The same condition as the party search gates this block, so the state lookup
                // only uses a party found above.
                if (partyRow > 0)
                {
                    // Extract tin digit nd State code from party code
                    long stateCode = 0;
                    // The service fills stateCode by ref. That code and its tin digit are stored
                    // as both the party state and the BD state.
                    string partyStateTinDigit = _gstAdvanceService.getStateTinDigitFromPartyCode(partyCode, ref stateCode);

                    if (_vchGSTSumAcc == null)
                        _vchGSTSumAcc = new VchGstSumDTO();
                    _vchGSTSumAcc.PartyStateTinDigit = partyStateTinDigit;
                    _vchGSTSumAcc.PartyStateCode = stateCode;
                    _vchGSTSumAcc.BDStateCode = stateCode;
                    _vchGSTSumAcc.BDStateTinDigit = partyStateTinDigit;
                    locType = getStateLocType(stateCode);
                }
                else if (p_RecType != (int)vchRecordType.gstGBR)
                {
                    // For non-GBR types, no party means no GST popup. The nature falls back to the
                    // type-0 name, and the summary is reset so no stale party remains.
                    showGSTInfo = false;
                    p_ErrStr = "Since no Party is selected, your GST Nature will be set as '" + gstRecTypeNum2Str(0, (int)_vchType) + "'.";
                    p_TitleStr = "No Party Selected !";
                    GSTNature = gstRecTypeNum2Str(0, (int)_vchType);
                    if (_vchGSTSumAcc == null)
                        _vchGSTSumAcc = new VchGstSumDTO();
                    initVchGSTSumItemWiseUDT(_vchGSTSumAcc);
                    return false;
                }

                // With no item-wise details, the reason is set to the default constant.
                if (_vchGSTSumAcc != null && (_vchGSTSumAcc.ItemGstDet == null || _vchGSTSumAcc.ItemGstDet.Count == 0))
                {
                    _vchGSTSumAcc.Reason = (int)GstConstants.msgReasonItemWise.Default;
                }
            }

            if (p_RecType == (int)vchRecordType.gstGBR)
            {          
            
                // With India GST, the location type is taken from the party's state code whenever
                // salePurc is positive (0 when no summary exists). When salePurc is zero there is
                // no error, and the flow goes on to the tax check.
                if (CompSettings.ApplicableGSTIndia)
                {
                    if (salePurc > 0)
                    {
                        // Get State Code
                        locType = getStateLocType(_vchGSTSumAcc?.PartyStateCode ?? 0);
                    }
                }
                else if (expOrFixedAssetSelected && salePurc > 0)
                {
                     // Get State Code
                    locType = getStateLocType(_vchGSTSumAcc?.PartyStateCode ?? 0);
                }
                else
                {
                    // Without India GST, a GBR voucher needs a selected expense or fixed-asset row
                    // and a positive salePurc. Otherwise the message explains which condition
                    // failed.
                    showGSTInfo = false;
                    if (!expOrFixedAssetSelected)
                    {
                        p_ErrStr = "Since no Expense/Fixed Asset Account is selected, your GST Nature will be set as '" + gstRecTypeNum2Str(0, (int)_vchType) + "'.";
                        p_TitleStr = "No Expense Account Selected !";
                    }
                    else if (gstType == 1)
                    {
                        p_ErrStr = "Since Expense/Fixed Asset Account selected is credited, your GST Nature will be set as '" + gstRecTypeNum2Str(0, (int)_vchType) + "'.";
                        p_TitleStr = "Expense/Fixed Asset Account Credited !";
                    }
                    else
                    {
                        p_ErrStr = "Since Expense/Fixed Asset Account selected does not contain GST Details, your GST Nature will be set as '" + gstRecTypeNum2Str(0, (int)_vchType) + "'.";
                        p_TitleStr = "Invalid Expense/Fixed Asset Account !";
                    }
                    // As in the no-party case, the nature is set to the type-0 name and the
                    // summary is cleared before returning false.
                    GSTNature = gstRecTypeNum2Str(0, (int)_vchType);
                    if (_vchGSTSumAcc == null)
                        _vchGSTSumAcc = new VchGstSumDTO();
                    initVchGSTSumItemWiseUDT(_vchGSTSumAcc);
                    return false;
                }
            }

            // Tax Confirmation Message
            if (CompSettings.TypeOfDealer == (int)DealerType.Registered &&
                CommonFnc.ifZero(p_IGSTTaxAmt) && CommonFnc.ifZero(p_CGSTTaxAmt) && CommonFnc.ifZero(p_SGSTTaxAmt))
            {
                // A registered dealer with zero IGST, CGST and SGST must confirm; cess amounts are
                // not part of this check. Answering no ends the save path with false and empty
                // message strings.
                if (!PopupService.Instance.AskYesNo("No Tax account found. Do you want to Continue?", "No Tax Applied !"))
                {
                    showGSTInfo = false;
                    return false;
                }
            }

            // Open GSTInfo Form with defaults
            if (showGSTInfo)
            {
                // These fields carry the state over to the asynchronous save handler: the wait
                // flag, a reset completion flag, and the RecType, location type and party code
                // used later.
                _waitingForGstInfoPopup = true;
                _gstInfoCompleted = false;
                _currentGstRecType = p_RecType;
                _gstInfoLoctype = locType;
                _gstInfoPartyCode = partyCode;

                // Create GSTInfo page and set data inline
                _gstInfoPage = new FrmGSTInfo();
                var viewModel = _gstInfoPage.ViewModel;
                // GBR uses the salePurc computed from the grid; every other type uses the caller's
                // p_SalePurc.
                double SalePurc = p_RecType == (int)vchRecordType.gstGBR ? salePurc : p_SalePurc;

                // Set data from amounts
                viewModel.SetDataFromAmounts(SalePurc, p_CGSTTaxAmt, p_SGSTTaxAmt, p_IGSTTaxAmt, p_CessTaxAmt, p_AddCessAmt, Date ?? DateTime.Today, _inputMode, p_RecType);

                // Update VGST_Sum_Acc with RecType and LocType
                if (_vchGSTSumAcc == null)
                    _vchGSTSumAcc = new VchGstSumDTO();

                // RecType and LocType are written to the summary now and written again in
                // continueSaveAfterGstInfo from the stored fields.
                _vchGSTSumAcc.RecType = (short)p_RecType;
                _vchGSTSumAcc.LocType = (short)locType;

                // Refresh GST Payment Type list based on final state of _gstInfo
                _gstInfoPage.RefreshGSTPaymentTypeList();

                // Wire save and close events
                viewModel.SaveRequested += GSTInfoViewModel_SaveRequested;
                viewModel.CloseRequested += GSTInfoViewModel_CloseRequested;

                CurrentPopupPage = _gstInfoPage;
                IsPopupOpen = true;

                // Onwards handled in GSTInfoViewModel_SaveRequested
                return true;
            }

            return false;
        }

        /// <summary>
        /// Converts the state code passed by ref through MasterHelper and returns "" if that
        /// conversion throws.
        /// </summary>
        private string getStateTinDigitFromPartyCode(long partyCode, ref long stateCode)
        {
            try
            {
                return MasterHelper.stateCode2TinDigit(stateCode);
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// Thin wrapper over MasterHelper.GetStateLocType, used for every location-type lookup in
        /// this file.
        /// </summary>
        private int getStateLocType(long stateCode)
        {
            return MasterHelper.GetStateLocType(stateCode);
        }

        /// <summary>
        /// Resets the GST summary to no party: codes and types to 0, strings to "", and the
        /// item-wise list emptied. A null summary is a no-op.
        /// </summary>
        private void initVchGSTSumItemWiseUDT(VchGstSumDTO vchGSTSumAcc)
        {
            if (vchGSTSumAcc == null)
                return;

            vchGSTSumAcc.PartyCode = 0;
            vchGSTSumAcc.PartyName = "";
            vchGSTSumAcc.PartyStateCode = 0;
            vchGSTSumAcc.PartyStateTinDigit = "";
            vchGSTSumAcc.BDStateCode = 0;
            vchGSTSumAcc.BDStateTinDigit = "";
            vchGSTSumAcc.LocType = 0;
            vchGSTSumAcc.RecType = 0;
            vchGSTSumAcc.Reason = 0;

            // The existing list is cleared rather than replaced, so anything holding the same list
            // also sees it empty.
            if (vchGSTSumAcc.ItemGstDet != null)
                vchGSTSumAcc.ItemGstDet.Clear();
        }

        /// <summary>
        /// Builds the list of AccDetail from the current entries with full master data populated.
        /// </summary>
        private List<AccDetail> buildAccEntriesWithMaster()
        {
            // Builds the input for GST calculations from the grid rows, skipping rows with a blank
            // name and rows where both amounts are exactly zero.
            var result = new List<AccDetail>();
            foreach (var entry in Entries)
            {
                if (string.IsNullOrWhiteSpace(entry.AccountName))
                    continue;
                if (entry.Debit == 0 && entry.Credit == 0)
                    continue;

                var accDetail = new AccDetail
                {                  
                    AccountName = entry.AccountName,
                    Date = Date ?? DateTime.Today,
                    VchType = (int)_vchType,
                    ShortNar = entry.ShortNarration,
                    InstrumentNo = entry.InstNo
                };

                // Set debit/credit amounts based on amount type
                if (entry.Debit > 0)
                {
                    // A positive debit marks the row as debit (1). Any other row is treated as
                    // credit (2) with its Credit value.
                    accDetail.AmtMainCur = entry.Debit;
                    accDetail.AmountType = 1; // Debit
                }
                else
                {
                    accDetail.AmtMainCur = entry.Credit;
                    accDetail.AmountType = 2; // Credit
                }

                // Set the cached tmpAccMast from the app cache
                try
                {
                    // A cache lookup failure is swallowed, and the row is still added without
                    // tmpAccMast.
                    var accMast = getCachedAccMast(entry);
                    if (accMast != null)
                    {
                        accDetail.tmpAccMast = accMast;
                    }
                }
                catch { /* Not critical for GST calculation */ }

                result.Add(accDetail);
            }

            return result;
        }

        /// <summary>
        /// Handle save from FrmGSTInfo
        /// </summary>
        private void GSTInfoViewModel_SaveRequested(object? sender, GSTInfoData e)
        {
            // A null payload is ignored; the popup stays open and no save resumes.
            if (e != null)
            {
                GSTInfoData = e;

                // Extract GstJvDTO from frmGSTInfo page
                if (_gstInfoPage != null)
                {
                    // The JV data is read from the page before ClosePopup, while _gstInfoPage
                    // still refers to the popup just saved.
                    GSTJVData = _gstInfoPage.getData();
                }
                // Must be set before continueSaveAfterGstInfo, which returns immediately while
                // this flag is false.
                _gstInfoCompleted = true;
                ClosePopup();

                // If this was part of a save operation, continue with the save
                if (_waitingForGstInfoPopup)
                {
                    // In this file only ShowGSTInfoForm sets the wait flag, so a popup opened
                    // through OpenGstInfoPopup just stores data. The flag is cleared first so the
                    // save resumes at most once per wait.
                    _waitingForGstInfoPopup = false;
                    continueSaveAfterGstInfo();
                }
            }
        }

        /// <summary>
        /// Handle close from FrmGSTInfo
        /// </summary>
        private void GSTInfoViewModel_CloseRequested(object? sender, EventArgs e)
        {
            // Cancelling clears both flags, so the parked save never resumes and
            // continueSaveAfterGstInfo would refuse to run.
            _gstInfoCompleted = false;
            _waitingForGstInfoPopup = false;
            ClosePopup();
        }

        /// <summary>
        /// Continue save operation after GST info is filled
        /// </summary>
        private void continueSaveAfterGstInfo()
        {
            // Runs only after a completed GST info save; otherwise nothing is written and no save
            // happens.
            if (!_gstInfoCompleted)
                return;

            // Update VGST_Sum_Acc with the saved RecType
            if (_vchGSTSumAcc == null)
                _vchGSTSumAcc = new VchGstSumDTO();

            // The RecType and location type captured when the popup was opened are copied into the
            // summary. This replaces anything the popup changed in between.
            _vchGSTSumAcc.RecType = (short)_currentGstRecType;
            _vchGSTSumAcc.LocType = (short)_gstInfoLoctype;

            // Check if ITC status has changed
            if (_inputMode == 2)
            {
                // In input mode 2 an ITC status prompt runs first, and a false result stops the
                // save. The TDS hook below can stop it the same way before completeSaveOperation
                // is reached.
                if (!askForITCStatusWarning())
                    return;
            }
            if (!runResumeTimeTDSHook())
            {
                return;
            }

            // Proceed with the actual save/update operation
            completeSaveOperation();
        }

        #endregion


    }
}
