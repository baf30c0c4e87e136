/*
 * Backs the entry popups and grid column hooks of a single-entry account voucher screen. The
 * screen covers GST advance reference adjustment, sub-ledger details, optional fields, voucher
 * notes and account notes, plus current-balance labels, favourites star state and repeating
 * last-entry values. The sub-ledger flow has three steps: HandleColEntryDone stores a proposed
 * amount in _pendingAmtToUpdate, ShowSubLedgerDetails records the row in _currentSubLedgerRow and
 * builds _subLedgerDetailsData, and OpenSubLedgerPopUp shows it. The save or close handler then
 * writes the amount back to that row, raises OnGridAmountUpdate and closes the popup. The GST
 * advance flow keeps its state in _vchGstSumAcc, which is updated only through the popup's save
 * callback.
 */
using System;
using System.Collections.Generic;

using System.Linq;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Collections.ObjectModel;

using Controller.Constants;
using Controller.Helpers;
using Controller.Services;
using Controller.DTOs;
using Presentation.Services;
using Presentation.Views;
using static Controller.Helpers.CommonFnc;
using static Controller.Helpers.MasterHelper;


using ClosedXML.Excel;
using PdfSharp.Pdf;
using PdfSharp.Drawing;
using System.Windows.Media.Animation;
using System.Numerics;


namespace Presentation.ViewModels
{
   public partial class CreateAccVchSingleEntryViewModel : INotifyPropertyChanged, IKeyHandler
   {
      #region Private Methods  ( Helper Methods )

      /// <summary>
      /// Finds the first party account among the entry rows and opens the GST advance reference
      /// popup for it. GSTNature is reset to the "none" nature, and _vchGstSumAcc is reinitialised,
      /// when no party is found, for PDC entries, or for rec types 67 and 68 with a dealer type
      /// other than 0. Returns false only when the user refuses the region-change prompt. Otherwise
      /// it returns true or the popup's result.
      /// </summary>
      private bool showGstAdvanceForm(double igstAmt, double cgstAmt, double sgstAmt, double cessAmt, int recType)
      {
         int locType;

         // partyRow is 1-based, so 0 means no party was found and is used as the sentinel by the
         // checks below.
         var partyRow = 0;
         var partyAmount = 0.0;
         var partyCode = 0L;
         var partyName = "";
         AccountDTO partyAccMast = null;

         // Scanning stops at the first row with a blank account name, so rows after a gap are
         // never considered.
         for (int i = 0; i < Entries.Count; i++)
         {
            var row = Entries[i];
            if (CommonFnc.BlankStr(row.AccountName))
               break;

            var accMast = getCachedAccMast(row);
            if (accMast != null && MasterHelper.ifParty(accMast.tmpParentGrpCode))
            {
               // A party is recorded only for the four sales-type rec types. For any other rec
               // type partyRow stays 0 and the method takes the no-party branch below, even when a
               // party account is present.
               if (recType == GSTRecSales || recType == GSTRecSalesReturn || recType == GSTRecExportSales || recType == GSTRecExportSalesReturn)
               {
                  partyRow = i + 1;
                  partyAmount = row.Amount;
                  partyCode = accMast.tmpCode;
                  partyName = accMast.Name;
                  partyAccMast = accMast;
                  break;
               }
            }
         }

         // if party is not found in entry or PDC enabled, set GST Nature based on purchase or sales & GST Summary is initialized
         bool pdcEntry = CompSettings.EnablePDC && (string.Equals(pdcType2Str(1), this.Type, StringComparison.OrdinalIgnoreCase));
         // Both operands are bool, so the non-short-circuit | gives the same result as ||. A PDC
         // entry resets the nature even when a party was found, but the information message only
         // appears when it is not PDC and no party was found.
         if ((partyRow == 0) | pdcEntry)
         {
            if (!pdcEntry && partyRow == 0)
            {
               var gstNature = CompSettings.ApplicableVATUAE ? "VAT" : "GST";
               var gstNatureValue = gstRecTypeNum2Str(GSTRecNone, this._vchType);
               PopupService.Instance.ShowInfo("No Party Selected !", $"Since no Party is selected, your {gstNature} Nature will be set as '{gstNatureValue}'.");
            }

            // Setting the nature to the "none" value and starting a fresh GST summary discards any
            // earlier advance items. Returning true lets the caller continue.
            GSTNature = gstRecTypeNum2Str(GSTRecNone, this._vchType);
            _vchGstSumAcc = _gstAdvanceService.initVchGSTSum();
            return true;
         }

         // if party is not unreg. set GST Nature as none & GST Summary is initialized
         if (recType == 67 || recType == 68)
         {
            // partyAccMast is set only when the loop above found a party, so the null check guards
            // rec types where no party was recorded. A TypeOfDealer other than 0 falls back to the
            // "none" nature with a fresh summary.
            if ((partyAccMast != null) && partyAccMast.TypeOfDealer != 0)
            {
               var gstRecTypeStr = gstRecTypeNum2Str(GSTRecNone, this._vchType);
               PopupService.Instance.ShowInfo("Party Not Unreg. !",
                  $"Since Party selected is not Unreg., your GST Nature will be set as '{gstRecTypeStr}'.");

               GSTNature = gstRecTypeStr;
               _vchGstSumAcc = _gstAdvanceService.initVchGSTSum();
               return true;
            }
         }

         // re-initialize the Vch GST Sum Data if LocType & PartyCode are different from the current GST Summary Data before showing the popup
         // get the LocType
         // if LocType is not matching with the current GST Summary Data, re-initialize the Vch GST Sum Data
         if (_vchGstSumAcc.ItemGstDet != null && _vchGstSumAcc.ItemGstDet.Count > 0)
         {
            // if LocType is not matching with the current GST Summary Data, re-initialize the Vch GST Sum Data
            var stateTinDigit = 0L;
            // The value returned through ref here is the one stored as PartyStateCode in the
            // blocks below, and it is what getStateLocType receives.
            _gstAdvanceService.getStateTinDigitFromPartyCode(partyCode, ref stateTinDigit);

            int newLocType;
            // Under UAE VAT the location type comes from the party's country rather than from an
            // Indian state code.
            if (CompSettings.ApplicableVATUAE)
            {
               var countryCode = _gstAdvanceService.getCountryCodeFromPartyCode(partyCode);
               newLocType = _gstAdvanceService.getStateLocTypeForOutsideIndia(countryCode);
            }
            else
               newLocType = _gstAdvanceService.getStateLocType(stateTinDigit);

            // A different location type or a different party makes the stored advance items stale.
            // After confirmation, the party and state fields are rewritten and the items cleared.
            // Declining returns false and leaves _vchGstSumAcc unchanged.
            if (_vchGstSumAcc.LocType != newLocType || partyCode != _vchGstSumAcc.PartyCode)
            {
               // ask confirmation before re-initializing the Vch GST Sum Data
               if (!PopupService.Instance.AskYesNo("Since Region has been changed, existing Advance References will be deleted. Do you want to continue ?", "Region Changed !"))
                  return false;

               // re-initialize the Vch GST Sum Data
               _vchGstSumAcc.PartyCode = partyCode;
               _vchGstSumAcc.PartyName = partyName;

               var code = 0L;
               // The return value is kept as the TIN digit and the ref output as the state code.
               // The BD fields mirror both party values.
               _vchGstSumAcc.PartyStateTinDigit = _gstAdvanceService.getStateTinDigitFromPartyCode(partyCode, ref code);
               _vchGstSumAcc.PartyStateCode = code;
               _vchGstSumAcc.BDStateCode = code;
               _vchGstSumAcc.BDStateTinDigit = _vchGstSumAcc.PartyStateTinDigit;

               _vchGstSumAcc.LocType = (short)newLocType;
               // After this Clear the item count is 0, so the next block re-fills the party fields
               // and recomputes locType from the new party.
               _vchGstSumAcc.ItemGstDet.Clear(); // clear the previous item GST details
            }
         }

         // if party is found, initialize the Vch GST Sum Data and show the popup
         if (partyRow > 0)
         {
            // re-initialize the Vch GST Sum Data if it is not containing data
            if (_vchGstSumAcc.ItemGstDet == null || _vchGstSumAcc.ItemGstDet.Count == 0)
            {
               // Runs when no advance items are held yet, including right after a region change.
               // The party and state fields are filled before locType is derived from them.
               _vchGstSumAcc.PartyCode = partyCode;
               _vchGstSumAcc.PartyName = partyName;

               var code = 0L;
               _vchGstSumAcc.PartyStateTinDigit = _gstAdvanceService.getStateTinDigitFromPartyCode(partyCode, ref code);
               _vchGstSumAcc.PartyStateCode = code;
               _vchGstSumAcc.BDStateCode = code;
               _vchGstSumAcc.BDStateTinDigit = _vchGstSumAcc.PartyStateTinDigit;

               if (CompSettings.ApplicableVATUAE)
               {
                  var countryCode = _gstAdvanceService.getCountryCodeFromPartyCode(partyCode);
                  locType = _gstAdvanceService.getStateLocTypeForOutsideIndia(countryCode);
               }
               else
                  locType = _gstAdvanceService.getStateLocType(_vchGstSumAcc.PartyStateCode);
            }
            else if (CompSettings.ApplicableVATUAE)
            {
               // When items exist and the region did not change, UAE VAT still recomputes from the
               // country, while the GST path reuses the stored LocType.
               var countryCode = _gstAdvanceService.getCountryCodeFromPartyCode(partyCode);
               locType = _gstAdvanceService.getStateLocTypeForOutsideIndia(countryCode);
            }
            else
               locType = _vchGstSumAcc.LocType;

            // show the popup
            _gstAdvanceRefAdjustData = new GSTAdvanceRefAdjustData
            {
               PartyCode = partyCode,
               VchCode = _vchCode,
               VchDate = Date ?? DateTime.Today,
               RecType = recType,
               LocType = locType,
               PartyAmount = partyAmount,
               PartyName = partyName,
               PartyStateTinDigit = _vchGstSumAcc.PartyStateTinDigit,
               PartyStateCode = _vchGstSumAcc.PartyStateCode,
               SummaryAmountToBeAdjusted = (decimal)partyAmount,  // Initialize balance from party amount
               SummaryTaxRate = locType == 0 ? "CGST+SGST" : "IGST",
               VchNo = (InvoiceNumber ?? "").Trim()
            };

            // Populate with existing items if available
            if (_vchGstSumAcc.ItemGstDet != null && _vchGstSumAcc.ItemGstDet.Count > 0)
            {
               // The popup data starts with the party row amount as the balance still to adjust.
               // Its tax label is "CGST+SGST" when locType is 0 and "IGST" otherwise. Existing
               // items are copied into popup rows numbered from 1.
               _gstAdvanceRefAdjustData.AdvanceRefItems = new ObservableCollection<GSTAdvanceRefAdjustViewModel.AdvanceRefItem>();
               int srNo = 1;
               foreach (var item in _vchGstSumAcc.ItemGstDet)
               {
                  // The displayed GST rate is the sum of both tax percentages, so 9 and 9 give 18.
                  // The amounts below go through Math.Abs, so stored negative values appear
                  // positive in the popup.
                  decimal taxRate = (decimal)(item.TaxPercent + item.TaxPercent1);
                  _gstAdvanceRefAdjustData.AdvanceRefItems.Add(new GSTAdvanceRefAdjustViewModel.AdvanceRefItem
                  {
                     SN = srNo++,
                     AdvRefNo = item.OrgVchNo,
                     AdvanceAmount = Math.Abs((decimal)item.AdvanceAmt),
                     GSTRate = taxRate,
                     CessRate = (decimal)item.SchgPercent,
                     AddCessRate = (decimal)item.AddSchgPercent,
                     TaxableAmount = Math.Abs((decimal)item.TaxableAmt),
                     TaxAmt = Math.Abs((decimal)item.TaxAmt),
                     TaxAmt1 = Math.Abs((decimal)item.TaxAmt1),
                     CessAmt = Math.Abs((decimal)item.SchgAmt),
                     AddCessAmt = Math.Abs((decimal)item.AddSchgAmt),
                     RefDate = item.OrgVchDate
                  });
               }
            }

            // The callback runs only on popup save. It replaces ItemGstDet only when
            // ValidatedItems is not null, but it always refreshes the header fields. The
            // place-of-supply state copies the party state, and the dealer type and GSTIN are
            // looked up again for the party. The method returns the modal result from
            // openGSTAdvanceRefAdjustPopup.
            return openGSTAdvanceRefAdjustPopup(_gstAdvanceRefAdjustData, savedData =>
            {
               // Update _vchGstSumAcc from saved data when popup saves
               if (savedData?.ValidatedItems != null)
               {
                  _vchGstSumAcc.ItemGstDet = savedData.ValidatedItems;
               }
               _vchGstSumAcc.VchType = _vchType;
               _vchGstSumAcc.RecType = (short)recType;
               _vchGstSumAcc.LocType = (short)locType;
               _vchGstSumAcc.VchDate = Date ?? DateTime.Today;
               _vchGstSumAcc.VchNo = InvoiceNumber;
               _vchGstSumAcc.PartyCode = partyCode;
               _vchGstSumAcc.PartyName = partyName;

               var code = 0L;
               _vchGstSumAcc.PartyStateTinDigit = _gstAdvanceService.getStateTinDigitFromPartyCode(partyCode, ref code);
               _vchGstSumAcc.PartyStateCode = code;
               _vchGstSumAcc.BDStateCode = code;
               _vchGstSumAcc.BDStateTinDigit = _vchGstSumAcc.PartyStateTinDigit;

               _vchGstSumAcc.POSStateTinDigit = _vchGstSumAcc.PartyStateTinDigit;
               _vchGstSumAcc.POSStateCode = code;
               _vchGstSumAcc.TypeOfDealer = (short)_gstAdvanceService.getTypeOfDealerGSTforPartyCode(partyCode);
               _vchGstSumAcc.GSTIN = _gstAdvanceService.getPartyGSTINfromPartyCode(partyCode);
            });
         }

         return true;
      }

      /// <summary>
      /// Replaced by the sub-ledger popup's save handler. SetField raises the change notification.
      /// </summary>
      public SubLedgerDetailsData SubLedgerDetailsData
      {
         get => _subLedgerDetailsData;
         set => SetField(ref _subLedgerDetailsData, value);
      }

      /// <summary>
      /// Called when a grid cell is committed. Column 1 is the account and column 2 the amount; any
      /// other column, or a row outside Entries, does nothing.
      /// </summary>
      public void HandleColEntryDone(int row, int col, string value)
      {
         if (row < 0 || row >= Entries.Count)
            return;

         var tmpData = Entries[row];
         double amtToUpdate = 0, amtDiff;

         switch (col)
         {
            case 1:  // Account Name col
               // With an adjustment of 0 the label shows the account's fetched balance as is.
               if (!string.IsNullOrEmpty(value))
                  UpdateAccCurBal(value, Date ?? DateTime.Today, 0);

               // The voucher's TotalAmount is offered as this row's amount. updateEntryAmount only
               // applies it when the row amount is still zero and the proposal is positive.
               amtToUpdate = TotalAmount;

               if (CompSettings.MaintainSubLedger)
               {
                  // When the account has sub-ledgers, applying the amount is deferred until the
                  // sub-ledger popup saves or closes, so the proposal is parked in
                  // _pendingAmtToUpdate. Amount type 1 is passed for payments and 2 for everything
                  // else. The 0 passed as accAmt is overwritten with the row amount inside
                  // ShowSubLedgerDetails.
                  var AccCode = _invoiceService.getAccountCode(value);
                  if (AccCode > 0 && _subLedgerService.IsSLExistUnderGL(AccCode))
                  {
                     _pendingAmtToUpdate = amtToUpdate;
                     int amtType = _vchType == VoucherConstants.PAYMENT ? 1 : 2;
                     ShowSubLedgerDetails(row, tmpData, 0, (Date ?? DateTime.Today), "", 1, amtType);
                  }
                  else
                  {
                     // An account without sub-ledgers drops any sub-ledger items left from a
                     // previously chosen account before the amount is proposed.
                     tmpData.FlushSubLedgerCol();
                     updateEntryAmount(tmpData, amtToUpdate, false);
                  }
               }
               else
               {
                  updateEntryAmount(tmpData, amtToUpdate, false);
               }
               break;

            case 2:  // Amount col
               // For payments the row amount is made negative before being added to the fetched
               // balance. For example, a balance of 500 with a payment row of 200 shows 300, while
               // a receipt of 200 shows 700.
               amtDiff = tmpData.Amount;
               if (this._vchType == VoucherConstants.PAYMENT)
                  amtDiff = CommonFnc.forceNegative(tmpData.Amount);

               UpdateAccCurBal(tmpData.AccountName, Date ?? DateTime.Today, amtDiff);

               tmpData.AmountType = getAmountType(this._vchType, tmpData.Amount);

               updatePartyWiseBrokerage(tmpData);

               // The GST India purchase check runs only in Add mode, and only when the row has a
               // cached account master.
               if (CompSettings.ApplicableGSTIndia && _inputMode == (int)IMode.Add && tmpData.tmpAccMast != null)
                  check4UpdationRegardingRegPurc(tmpData.tmpAccMast.TaxType, tmpData.tmpAccMast.tmpParentGrpCode);

               // With bill-by-bill enabled, the row's bill details are refreshed after the amount
               // changes.
               if (CompSettings.BillByBill)
                  UpdateBBDetAccWise(row, true);

               break;
         }
      }

      /// <summary>
      /// Fills the amount only when the row amount is zero or the update is forced, and only when
      /// the proposal is positive. For example, 1234.567 with CurDecimal 2 becomes 1234.57, and the
      /// totals are recalculated.
      /// </summary>
      private void updateEntryAmount(AccEntryViewModel entry, double amtToUpdate, bool forceUpdate)
      {
         if ((CommonFnc.ifZero(entry.Amount) || forceUpdate) && amtToUpdate > 0)
         {
            entry.Amount = Math.Round(amtToUpdate, CompSettings.CurDecimal);
            calculateTotals();
         }
      }

      /// <summary>
      /// Same rule as updateEntryAmount, but returns the changed grid column (2) or 0. Callers use
      /// the result to decide whether to raise OnGridAmountUpdate.
      /// </summary>
      private int updateEntryAmountAndGetColumn(AccEntryViewModel entry, double amtToUpdate, bool forceUpdate, int row)
      {
         if ((CommonFnc.ifZero(entry.Amount) || forceUpdate) && amtToUpdate > 0)
         {
            entry.Amount = Math.Round(amtToUpdate, CompSettings.CurDecimal);
            calculateTotals();
            return 2;  // Amount col
         }

         return 0;
      }

      /// <summary>
      /// Refreshes the balance label when the user moves onto a row. It applies only in Add mode,
      /// outside a previous-year view, with the setting on, and for a row that has an account name.
      /// </summary>
      public void showCurBalForRow(int row)
      {
         // Show current balance for the specified row (on navigation)
         if (_inputMode != (int)IMode.Add)
            return; // only applicable for Add mode

         if (_isPrevFyView)
            return;

         if (!CompSettings.ShowAccCurBal)
            return;

         if (row < 0 || row >= Entries.Count || string.IsNullOrEmpty(Entries[row].AccountName))
            return;

         var entry = Entries[row];
         // Uses the same sign rule as the amount column, so navigating to a row and editing its
         // amount show the same figure.
         double amtDiff = this._vchType == VoucherConstants.PAYMENT ? CommonFnc.forceNegative(entry.Amount) : entry.Amount;
         UpdateAccCurBal(entry.AccountName, Date ?? DateTime.Today, amtDiff);
      }

      /// <summary>
      /// Shows the account balance plus oldAmt, labelled " Cr" when positive, " Dr" when negative
      /// and with no suffix when zero. For example, -1500.5 with CurDecimal 2 shows the absolute
      /// value 1,500.50 followed by " Dr". A previous-year view blanks the label even when the
      /// setting is off, and any exception from the lookup also blanks it.
      /// </summary>
      private void UpdateAccCurBal(string accountName, DateTime date, double oldAmt)
      {
         if (_isPrevFyView)
         {
            CurrentRowAccountBalance = "";
            return;
         }

         if (!CompSettings.ShowAccCurBal)
            return;

         if (string.IsNullOrEmpty(accountName))
         {
            CurrentRowAccountBalance = "";
            return;
         }

         try
         {
            var balance = _invoiceService.getAccountBalance(accountName, date, _vchCode, false);
            balance += oldAmt;

            string txntype = balance == 0 ? "" : balance > 0 ? " Cr" : " Dr";
            var formattedBalance = Math.Abs(balance).ToString($"N{CompSettings.CurDecimal}");
            CurrentRowAccountBalance = $"( Cur. Bal. = {CompSettings.CurSymbol} {formattedBalance}{txntype} )";
         }
         catch (Exception)
         {
            CurrentRowAccountBalance = "";
         }
      }

      /// <summary>
      /// Builds the balance label for the payment-mode account. A code of 0 or less clears it, and
      /// nothing changes when the setting is off.
      /// </summary>
      public void updatePaymentModeCurBal(long accCode)
      {
         if (!CompSettings.ShowAccCurBal)
            return;

         if (accCode <= 0)
         {
            PaymentModeCurBal = "";
            return;
         }

         double curBal;
         var dblAltCurBal = 0.0;
         var altCurSym = CompSettings.CurSymbol;

         var AltCurSym = string.Empty;
         // This voucher has no currency of its own (its rows are saved with AltCurCode 0), so
         // AltCurSym stays empty and the balance is shown in the company currency, with its symbol.
         if (alternateCurrency(AltCurSym))
         {
            // This branch uses the closing balance in the alternate currency, resolved from the
            // symbol's currency master code.
            altCurSym = AltCurSym;
            var tmpAltCurConRate = 0.0;
            var tmpAltCurCode = MasterHelper.masterName2CodeIfExist(altCurSym, MasterEnum.M_Currencies);
            curBal = MasterHelper.getAccClosingBalForCur(accCode, tmpAltCurCode, Date ?? DateTime.Today, ref tmpAltCurConRate, _vchCode);
         }
         else
         {
            // The company-currency balance is read with the balance type appended. Both branches
            // are then formatted with width 16 and CurDecimal places under the chosen symbol.
            curBal = MasterHelper.getAccClosingBals(accCode, Date ?? DateTime.Today, ref dblAltCurBal, _vchCode, false, appendBalType: true);
         }

         PaymentModeCurBal = "( Cur. Bal. = " + altCurSym + " " + CommonFnc.formatAmountWithDC(curBal, 16, CompSettings.CurDecimal) + " )";
      }

      /// <summary>
      /// Records the row being edited and builds the popup payload before opening it. The parent GL
      /// code stays 0 when the entry has no account name. A conversion factor of 0 or less is
      /// replaced by 1.
      /// </summary>
      public void ShowSubLedgerDetails(int row, AccEntryViewModel entry, double accAmt, DateTime vchDate, string tranCurSymbol = "", double conFactorBasePerAlt = 1.0, int amountType = 1)
      {
         _currentSubLedgerRow = row;  // Store which row we're editing
         // Get the account code for the parent account name
         var parentGLCode = 0;
         if (!string.IsNullOrEmpty(entry?.AccountName))
         {
            parentGLCode = _invoiceService.getAccountCode(entry.AccountName);
         }

         _subLedgerDetailsData = new SubLedgerDetailsData
         {
            AccountName = entry?.AccountName ?? "",
            SubLedgerItems = entry?.SubLedgerCol ?? new ObservableCollection<SubLedgerItem>(),
            AccEntryData = null, // We'll manage this separately in Entries
            VchDate = vchDate,
            TranCurSymbol = tranCurSymbol ?? "",
            ConFactorBasePerAlt = conFactorBasePerAlt > 0 ? conFactorBasePerAlt : 1,
            AccAmount = accAmt,  // use param, then sync with entry
            ParentGLCode = parentGLCode,
            VchCode = _vchCode,
            VchType = _vchType,
            AmountType = amountType  // Explicitly pass amount type
         };

         // Ensure AccAmount is synchronized with entry's Amount
         if (entry != null)
         {
            // Whenever an entry is given, its current Amount replaces the accAmt argument, so
            // accAmt only matters when entry is null.
            _subLedgerDetailsData.AccAmount = entry.Amount;
         }

         // Open the subledger popup only using OpenSubLedgerPopUp method ( to avoid duplication ).
         OpenSubLedgerPopUp();
      }

      /// <summary>
      /// Depends on _subLedgerDetailsData being prepared first, as ShowSubLedgerDetails does. A new
      /// page is built on every call, its data set before the grid reloads, and the save and close
      /// handlers attached to that page's view model. The page is shown through CurrentPopupPage
      /// and IsPopupOpen.
      /// </summary>
      public void OpenSubLedgerPopUp()
      {
         _subLedgerDetPage = new SubLedgerDet();
         var popUpViewModel = _subLedgerDetPage.ViewModel;

         // Set the data in header and initialize grid
         popUpViewModel.SetData(_subLedgerDetailsData);
         _subLedgerDetPage.ReloadGrid();

         // Subscribe to events
         popUpViewModel.SaveRequested += SubLedgerDetViewModel_SaveRequested;
         popUpViewModel.CloseRequested += SubLedgerDetViewModel_CloseRequested;


         CurrentPopupPage = _subLedgerDetPage;
         IsPopupOpen = true;
      }

      /// <summary>
      /// A null payload is ignored and the popup stays open. Otherwise the row's sub-ledger items
      /// are replaced. A nonzero AccAmount from the popup overwrites the row amount, while a zero
      /// one falls back to the pending amount, which applies only to an empty row. For example,
      /// pending 1000 with popup 750 writes 750 even over an existing amount.
      /// </summary>
      private void SubLedgerDetViewModel_SaveRequested(object sender, SubLedgerDetailsData e)
      {
         if (e != null)
         {
            // store the data returned by the popup
            this.SubLedgerDetailsData = e;

            if (_currentSubLedgerRow >= 0 && _currentSubLedgerRow < Entries.Count)
            {
               var entry = Entries[_currentSubLedgerRow];

               // Update the sub-ledger items from the popup grid
               entry.SubLedgerCol = e.SubLedgerItems;

               double amountToApply = _pendingAmtToUpdate;
               bool forceUpdate = false;

               // If AccAmount is set explicitly in popup, use it and force update
               if (CommonFnc.ifNotZero(e.AccAmount))
               {
                  amountToApply = e.AccAmount;
                  forceUpdate = true;
               }

               // Update the main grid with the appropriate amount
               int updatedColumn = updateEntryAmountAndGetColumn(entry, amountToApply, forceUpdate, _currentSubLedgerRow);

               // Notify the view to refresh the row display
               if (updatedColumn > 0)
               {
                  // The grid is told about the change only when a column was actually updated,
                  // with the amount formatted to CurDecimal places.
                  string formattedAmount = Math.Round(amountToApply, CompSettings.CurDecimal).ToString($"N{CompSettings.CurDecimal}");
                  OnGridAmountUpdate?.Invoke(this, new GridAmountUpdateEventArgs
                  {
                     Row = _currentSubLedgerRow,
                     Col = updatedColumn,
                     FormattedAmount = formattedAmount
                  });
               }
            }

            // Close the popup
            ClosePopup();
         }
      }

      /// <summary>
      /// Closing without saving keeps the row's sub-ledger items. It still applies the pending
      /// proposal, but only when the row amount is zero.
      /// </summary>
      private void SubLedgerDetViewModel_CloseRequested(object sender, EventArgs e)
      {
         // Apply pending amount to row if not already
         if (_currentSubLedgerRow >= 0 && _currentSubLedgerRow < Entries.Count)
         {
            var entry = Entries[_currentSubLedgerRow];
            int updatedColumn = updateEntryAmountAndGetColumn(entry, _pendingAmtToUpdate, false, _currentSubLedgerRow);

            // Notify the view to refresh the row display
            if (updatedColumn > 0)
            {
               string formattedAmount = Math.Round(_pendingAmtToUpdate, CompSettings.CurDecimal).ToString($"N{CompSettings.CurDecimal}");
               OnGridAmountUpdate?.Invoke(this, new GridAmountUpdateEventArgs
               {
                  Row = _currentSubLedgerRow,
                  Col = updatedColumn,
                  FormattedAmount = formattedAmount
               });
            }
         }

         // Close the popup
         ClosePopup();
      }

      /// <summary>
      /// Converts popup rows into sub-account detail records. Rows with both a blank account and a
      /// zero amount are skipped, and SrNo counts only the kept rows. Parent amount type 2 makes
      /// every amount negative. For example, items A 100, blank 0 and B 50 with type 2 give SrNo 1
      /// A -100 and SrNo 2 B -50.
      /// </summary>
      private List<Controller.DTOs.SubAccDetail> mapSubLedgerItemsToSubAccDetails(ObservableCollection<SubLedgerItem> subLedgerItems, DateTime vchDate, string vchNo, int parentAmountType, int gridSrNo)
      {
         var result = new List<Controller.DTOs.SubAccDetail>();

         if (subLedgerItems == null || subLedgerItems.Count == 0)
            return result;

         var srNo = 1;
         foreach (var item in subLedgerItems)
         {
            if (!CommonFnc.blankStr(item.Account) || !CommonFnc.ifZero((double)item.Amount))
            {
               // The same value is stored for main and alternate currency. The conversion rate
               // comes from the current popup data, or 1 when that data is null.
               double itemAmt = (double)item.Amount;
               if (parentAmountType == 2)
                  itemAmt = CommonFnc.forceNegative(itemAmt);

               var subAccDetail = new Controller.DTOs.SubAccDetail
               {
                  SrNo = srNo++,
                  Date = vchDate,
                  VchNo = vchNo ?? "",
                  VchType = _vchType,
                  AccountName = item.Account ?? "",
                  ShortNar = item.Narration ?? "",
                  AmtMainCur = itemAmt,
                  AmtAltCur = itemAmt,
                  AmountType = parentAmountType,
                  AltCurConRate = _subLedgerDetailsData?.ConFactorBasePerAlt ?? 1,
                  GridSrNo = gridSrNo
               };

               result.Add(subAccDetail);
            }
         }

         return result;
      }

      // Helper to populate SubLedgerCol from loaded subaccdetail entries (for PaintView)
      private void mapSubAccEntriesToSubLedgerCol(
         List<Controller.DTOs.AccDetail> accEntries,
         List<Controller.DTOs.SubAccDetail> subAccEntries)
      {
         // accEntries is only null-checked here; rows are matched purely through GridSrNo.
         if (accEntries == null || subAccEntries == null || Entries == null)
            return;

         // Group subaccdetail entries by GridSrNo to match them with parent account rows
         var groupedBySubAcc = subAccEntries.GroupBy(s => s.GridSrNo);

         foreach (var subAccGroup in groupedBySubAcc)
         {
            // Entries[0] corresponds to GridSrNo 2, so subtract 2 to get the row index
            var gridRowIndex = subAccGroup.Key - 2;

            // Ensure the row index is valid
            if (gridRowIndex >= 0 && gridRowIndex < Entries.Count)
            {
               // For example, GridSrNo 2 maps to Entries[0] and GridSrNo 5 to Entries[3]. Groups
               // outside the grid are ignored, and each matched row gets a fresh collection whose
               // amounts are made positive with Math.Abs.
               var entry = Entries[gridRowIndex];

               // Initialize the sub-ledger collection
               entry.SubLedgerCol = new ObservableCollection<SubLedgerItem>();

               // Add sub-ledger items from this parent row
               foreach (var subAccDetail in subAccGroup)
               {
                  entry.SubLedgerCol.Add(new SubLedgerItem()
                  {
                     SN = subAccDetail.SrNo,
                     Account = subAccDetail.AccountName,
                     Amount = (decimal)Math.Abs(subAccDetail.AmtMainCur),
                     Narration = subAccDetail.ShortNar
                  });
               }
            }
         }
      }

      /// <summary>
      /// Replaced by the optional-fields popup's save handler. SetField raises the change
      /// notification.
      /// </summary>
      public OptionalFieldsData OptionalFieldsData
      {
         get => _optionalFieldsData;
         set => SetField(ref _optionalFieldsData, value);
      }

      /// <summary>
      /// Opens the optional fields page non-modally with the current data. Handlers are attached to
      /// the new page's view model on every call.
      /// </summary>
      public void OpenOptionalField()
      {
         _optionalFieldsPage = new OptionalFields();
         var vm = _optionalFieldsPage.ViewModel;

         // set the data
         vm.SetData(_optionalFieldsData);

         // Subscribe to save and close  events
         vm.SaveRequested += OptionalFieldsViewModel_SaveRequested;
         vm.CloseRequested += OptionalFieldsViewModel_CloseRequested;

         // Show the popup
         CurrentPopupPage = _optionalFieldsPage;
         IsPopupOpen = true;
      }

      /// <summary>
      /// A null payload keeps the popup open. Otherwise the returned data replaces the stored data
      /// before closing.
      /// </summary>
      private void OptionalFieldsViewModel_SaveRequested(object sender, OptionalFieldsData e)
      {
         if (e != null)
         {
            this.OptionalFieldsData = e;
            // Close the popup
            ClosePopup();
         }
      }

      private void OptionalFieldsViewModel_CloseRequested(object sender, EventArgs e)
      {
         // Close the popup
         ClosePopup();
      }

      /// <summary>
      /// Returns true without showing anything when no voucher series is set or the series defines
      /// no fields. Otherwise it shows the fields modally and returns whether the user saved.
      /// Values are written into VchOtherInfoDetails only on save.
      /// </summary>
      public bool ShowOptionalFields()
      {
         if (_vchSeriesCode <= 0)
            return true;

         var _vchConfigService = new VchConfigService();
         var vchConfig = _vchConfigService.Load(_vchSeriesCode);
         if (vchConfig == null || vchConfig.NoOfFld <= 0)
            return true;

         var optionalFieldsWindow = new OptionalFields(true);
         var ofVM = optionalFieldsWindow.ViewModel;

         // Use helper to setup fields
         ofVM.setupFieldsFromVchConfig(vchConfig, VchOtherInfoDetails, _vchType, _vchSeriesCode);

         bool saved = false;
         ofVM.SaveRequested += (sender, saveData) =>
         {
            ofVM.saveValuesToVchOtherInfo(VchOtherInfoDetails);
            saved = true;
            ClosePopup();
         };

         ofVM.CloseRequested += (sender, e) =>
         {
            ClosePopup();
         };

         // The delegate passed here reads the saved flag set by the save handler.
         OpenPopupModal(optionalFieldsWindow, () => saved);
         return saved;
      }

      /// <summary>
      /// Shows the voucher notes page modally and returns whether the user saved. Saved text goes
      /// straight into VchOtherInfoDetails.VchNotes.
      /// </summary>
      private bool showVchNotesPopup()
      {
         // Use page-based approach instead of Window for consistent theming
         var notesPage = new FrmNotes();
         var notesVM = notesPage.DataContext as FrmNotesViewModel;

         var existingNotes = VchOtherInfoDetails.VchNotes ?? "";
         // Outside Add mode, blank notes fall back to the repeat data's notes, and the
         // null-conditional chain yields an empty string when no repeat data exists.
         if (_inputMode != (int)IMode.Add && string.IsNullOrWhiteSpace(existingNotes))
            existingNotes = _repeatData?.VchOtherInfoDetails?.VchNotes ?? "";

         // set the data
         notesVM.SetData(existingNotes);

         bool saved = false;
         notesVM.SaveRequested += (sender, data) =>
         {
            VchOtherInfoDetails.VchNotes = data.Notes;
            saved = true;
            ClosePopup();
         };

         notesVM.CloseRequested += (sender, e) =>
         {
            ClosePopup();
         };

         // The result of OpenPopupModal is not used; the return value comes only from the saved
         // flag.
         OpenPopupModal(notesPage, () => !IsPopupOpen);
         return saved;
      }

      // Show account notes popup when account is saved (if option is enabled)
      // accountName: the name of the account whose notes to load and display
      public void showAccountNotesIfEnabled(string accountName)
      {
         // Check if both EnableAccMastNotes and EnableAccNotesInDataEntry are true
         if (!CompSettings.EnableAccMastNotes || !CompSettings.EnableAccNotesInDataEntry)
            return;

         // A blank account name skips the account lookup entirely.
         if (string.IsNullOrWhiteSpace(accountName))
            return;

         // Fetch account master to get notes
         var accountDTO = _accountService.getAccountByName(accountName);
         // Nothing is shown when the account cannot be found or has blank master notes.
         if (accountDTO == null || string.IsNullOrWhiteSpace(accountDTO.MasterNotes))
            return; // No notes to display

         // Create FrmNotes for the account
         var notesPage = new FrmNotes(_inputMode, accountName);
         var notesVM = notesPage.DataContext as FrmNotesViewModel;
         // Save and close both just close the popup, so edits to these notes are never written
         // back to the account.
         notesVM.SetData(accountDTO.MasterNotes);

         // Just close on save or action
         notesVM.SaveRequested += (sender, data) =>
         {
            ClosePopup();
         };

         notesVM.CloseRequested += (sender, e) =>
         {
            ClosePopup();
         };

         // The title is set before the non-modal OpenPopup call, so the popup opens with it.
         PopupTitle = $"Account Notes - {accountName}";
         OpenPopup(notesPage);
      }

      /// <summary>
      /// The save handler only forwards the saved data to onSave and does not close the popup. The
      /// close handler closes it. The return value is OpenPopupModal's result, with a delegate that
      /// reads the page's EntryDone flag.
      /// </summary>
      private bool openGSTAdvanceRefAdjustPopup(GSTAdvanceRefAdjustData data, Action<GSTAdvanceRefAdjustData> onSave = null)
      {
         var page = new GSTAdvanceRefAdjust(data, _gstAdvanceService);

         // Handle save - invoke callback with updated data
         page.ViewModel.SaveRequested += (s, savedData) =>
         {
            onSave?.Invoke(savedData);
         };

         // Handle close
         page.ViewModel.CloseRequested += (s, e) =>
         {
            ClosePopup();
         };

         // Use OpenPopupModal with page's EntryDone property
         return OpenPopupModal(page, () => page.EntryDone);
      }

      // Star / Favorite functionality  
      private void toggleStar()
      {
         // Does nothing when the page has no title, since the title is the favourites key.
         if (string.IsNullOrEmpty(Labels.PageTitle))
            return;

         // Flips the local flag and icon first, then asks the favourites service to toggle the
         // same title.
         _isStarred = !_isStarred;
         StarSource = _isStarred
            ? "/Assets/Icons/Black_Color_Icons/star-filled.png"
            : "/Assets/Icons/Black_Color_Icons/star-empty.png";

         FavoritesService.ToggleFavorite(Labels.PageTitle);
      }

      /// <summary>
      /// Re-reads the starred state from the favourites service so the icon and IsStarred match
      /// stored favourites.
      /// </summary>
      public void UpdateStarState()
      {
         if (!string.IsNullOrEmpty(Labels.PageTitle))
         {
            _isStarred = FavoritesService.IsFavoriteByOriginalTitle(Labels.PageTitle);
            StarSource = _isStarred
               ? "/Assets/Icons/Black_Color_Icons/star-filled.png"
               : "/Assets/Icons/Black_Color_Icons/star-empty.png";
            OnPropertyChanged(nameof(IsStarred));
         }
      }

      /// <summary>
      /// Reacts only to removals whose original title matches this page's title.
      /// </summary>
      private void onFavoriteRemoved(object sender, FavoriteItem item)
      {
         if (item.OriginalTitle == Labels.PageTitle)
         {
            _isStarred = false;
            StarSource = "/Assets/Icons/Black_Color_Icons/star-empty.png";
            OnPropertyChanged(nameof(IsStarred));
         }
      }

      /// <summary>
      /// Reacts only to additions whose original title matches this page's title.
      /// </summary>
      private void onFavoriteAdded(object sender, FavoriteItem item)
      {
         if (item.OriginalTitle == Labels.PageTitle)
         {
            _isStarred = true;
            StarSource = "/Assets/Icons/Black_Color_Icons/star-filled.png";
            OnPropertyChanged(nameof(IsStarred));
         }
      }


      // Repeat last entry data if field is empty 
      public void repeatData(string focusedControlName)
      {
         // Fills the focused field from the last saved entry, and only when that field is blank.
         // These cases dereference _repeatData directly, so it must be set before this runs.
         // Unknown control names do nothing.
         if (string.IsNullOrEmpty(focusedControlName))
            return;

         // Map control names to their respective fields and repeat data if empty
         switch (focusedControlName)
         {
            case "TxtSeriesName":
               if (string.IsNullOrWhiteSpace(SeriesName))
                  SeriesName = _repeatData.VchSeriesName;
               break;

            case "TxtVchNo":
               // Only repeat if not a flexible numbering type
               if (_vchNumbering != null && _vchNumbering.NumberingType != 1)
               {
                  // A number is also repeated only when numbering settings are loaded; a null
                  // _vchNumbering leaves the field alone.
                  if (string.IsNullOrWhiteSpace(InvoiceNumber))
                     InvoiceNumber = _repeatData.VchNo;
               }
               break;

            case "TxtType":
               if (string.IsNullOrWhiteSpace(Type))
                  Type = _repeatData.STPTName;
               break;

            case "TxtPaymentMode":
               if (string.IsNullOrWhiteSpace(PaymentMode))
                  PaymentMode = _repeatData.MasterName1;
               break;

            case "TxtGSTNature":
               // The GST nature field is deliberately not repeated.
               break;

            case "txtNarration":
               if (string.IsNullOrWhiteSpace(Narration))
               {
                  // The two stored narration lines are joined with a newline when the second is
                  // present. For example, "Paid" and "by cheque" become "Paid\nby cheque", while
                  // an empty second line leaves just "Paid".
                  string narration1 = _repeatData.VchOtherInfoDetails?.Narration1 ?? "";
                  string narration2 = _repeatData.VchOtherInfoDetails?.Narration2 ?? "";
                  Narration = string.IsNullOrEmpty(narration2) ? narration1 : narration1 + "\n" + narration2;
               }
               break;
         }
      }

      #endregion
   }

}
