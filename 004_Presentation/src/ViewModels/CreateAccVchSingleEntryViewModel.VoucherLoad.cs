/*
 * Loads a single-entry accounting voucher into the editor and keeps the header, grid and image
 * state in step with it. loadDropDowns fills the series, type and GST nature lists.
 * initializeDefaults then picks the series, date and visibility flags from those lists, so those
 * steps have little effect until the lists exist. loadVoucher fetches an InvoiceDTO, records the
 * voucher stamp and hands the DTO to populateFromDTO. That method turns the first account entry
 * into the payment mode and the remaining entries into grid rows, with every row subscribed to
 * Entry_PropertyChanged. Grid edits, row deletions and image commands then update Entries, the
 * totals and the cached image state.
 */
using Controller;
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Interfaces;
using Controller.Registry;
using Controller.Services;
using Presentation.Commands;
using Presentation.Services;
using Presentation.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using Application = System.Windows.Application;

namespace Presentation.ViewModels
{
    public partial class CreateAccVchSingleEntryViewModel : INotifyPropertyChanged, IKeyHandler
    {
        /// <summary>
        /// Series choice: if the last series used for this voucher type is still in SeriesOptions
        /// (matched case-insensitively), the option's own spelling is used; otherwise the first
        /// option is used. For example, a last-used "main" with options ["Main","Cash"] gives
        /// "Main". When SeriesOptions is null or empty, SeriesName is left untouched.
        /// </summary>
        private void initializeDefaults()
        {
            if (SeriesOptions != null && SeriesOptions.Count > 0)
            {
                if (_lastUsedSeries.TryGetValue(_vchType, out string? lastSeries))
                {
                    string? matchedSeries = SeriesOptions.FirstOrDefault(s => string.Equals(s, lastSeries, StringComparison.OrdinalIgnoreCase));
                    SeriesName = matchedSeries ?? SeriesOptions[0];
                }
                else
                {
                    SeriesName = SeriesOptions[0];
                }
            }

            // The date is set before visibility because updateVisibility copies Date into an empty
            // PDCDate when the PDC date is shown.
            UpdateTranDateSetting();
            updateVisibility();

            // Only in input mode 1, and only when the GST nature field is visible, GSTNature is
            // reset to the text for record type 0.
            if (_inputMode == 1 && ShowGSTNature)
                GSTNature = gstRecTypeNum2Str(0, _vchType);
        }

        /// <summary>
        /// Date precedence: a DefaultDateType of 1 gives today. Otherwise a non-zero date from
        /// repeat data is used, and failing that the company's BegDate. With no voucher config,
        /// Date keeps its current value.
        /// </summary>
        private void UpdateTranDateSetting()
        {
            if (_vchConfig == null) return;

            if (_vchConfig.DefaultDateType == 1)
            {
                Date = DateTime.Today;
                return;
            }

            if (_repeatData != null && !CommonFnc.ifZeroDate(_repeatData.Date))
            {
                Date = _repeatData.Date;
                return;
            }

            Date = CompSettings.BegDate;
        }

        private void updateVisibility()
        {
            // The type selector appears only for payment and receipt vouchers with PDC enabled and
            // more than one type option; loadDropDowns supplies two options.
            ShowType = CompSettings.EnablePDC
                       && (_vchType == VoucherConstants.PAYMENT || _vchType == VoucherConstants.RECEIPT)
                       && TypeOptions != null
                       && TypeOptions.Count > 1;

            // GST nature needs sales-tax reports on and Country equal to 1. Receipts also depend
            // on GSTOnAdvanceReceipt. Debit notes, credit notes, journals and payments always
            // qualify, and every other voucher type never does.
            bool gstEnabled = CompSettings.SalesTaxReports && CompSettings.Country == 1;
            bool gstApplicable = false;
            if (_vchType == VoucherConstants.RECEIPT)
                gstApplicable = CompSettings.GSTOnAdvanceReceipt;
            else if (_vchType == VoucherConstants.DR_NOTE || _vchType == VoucherConstants.CR_NOTE || _vchType == VoucherConstants.JOURNAL || _vchType == VoucherConstants.PAYMENT)
                gstApplicable = true;

            if (gstEnabled)
            {
                ShowGSTNature = gstApplicable && GSTNatureOptions != null && GSTNatureOptions.Count > 1;
                // A PDC-type voucher hides GST nature even when all the other conditions allow it.
                if (ShowGSTNature && string.Equals(Type, "PDC", StringComparison.OrdinalIgnoreCase))
                    ShowGSTNature = false;
            }
            else
            {
                ShowGSTNature = false;
            }

            ShowPDCDate = ShowType && string.Equals(Type, "PDC", StringComparison.OrdinalIgnoreCase);
            // PDCDate is seeded from Date only when it is empty, so a loaded or user-entered PDC
            // date is kept.
            if (ShowPDCDate && !PDCDate.HasValue && Date.HasValue)
                PDCDate = Date;
        }

        /// <summary>
        /// Recomputes whether the payment mode account is a cash account, and raises the
        /// ShowInstrumentColumns notification only when that flag actually flips.
        /// </summary>
        private void updatePaymentModeCashStatus()
        {
            bool wasCash = _isPaymentModeCash;
            if (string.IsNullOrWhiteSpace(_paymentMode))
            {
                _isPaymentModeCash = false;
                // Only the blank-mode branch clears the balance text; a non-blank mode leaves
                // PaymentModeCurBal as it was.
                PaymentModeCurBal = "";
            }
            else
            {
                long accCode = _invoiceService.getAccountCode(_paymentMode);
                // An account name that resolves to a code of 0 or less counts as not cash.
                _isPaymentModeCash = accCode > 0 && MasterHelper.ifCash(accCode);
            }

            if (wasCash != _isPaymentModeCash)
                OnPropertyChanged(nameof(ShowInstrumentColumns));
        }

        /// <summary>
        /// Returns true when saving may go ahead. The check is skipped when there are no alarm
        /// settings or NegativeCash is 1, for non-payment vouchers, and when the payment mode is
        /// not a cash account.
        /// </summary>
        public bool checkNegativeCashOnPaymentMode()
        {
            if (_warningAlarms == null || _warningAlarms.NegativeCash == 1) return true;
            if (_vchType != VoucherConstants.PAYMENT) return true;

            long accCode = _invoiceService.getAccountCode(_paymentMode);
            if (accCode <= 0 || !MasterHelper.ifCash(accCode)) return true;

            // The balance is taken as of the voucher date, or today when no date is set, and this
            // voucher's code is passed along.
            double balance = _invoiceService.getAccountBalance(_paymentMode, Date ?? DateTime.Today, _vchCode, false);
            // Any balance above -1e-09 takes the warning path here; only a value below -1e-09
            // passes straight through. On that path, a NegativeCash of 2 lets the user decide, and
            // any other value blocks with an error.
            if (balance > 1e-09 || Math.Abs(balance) <= 1e-09)
            {
                if (_warningAlarms.NegativeCash == 2)
                    return PopupService.Instance.AskYesNo("Cash balance is going negative. Would you like to continue ?", "Negative Cash !");

                PopupService.Instance.ShowError("Negative Cash", "Cash balance is going negative. Can Not continue ( Negative Cash )", null);
                return false;
            }
            return true;
        }

        private void applyLabels(short vchType, int inputMode)
        {
            // A previous-year view is always titled "View" whatever the input mode. Otherwise mode
            // 2 gives "Modify" and any other mode gives "Create".
            string mode = _isPrevFyView ? "View" : inputMode == 2 ? "Modify" : "Create";

            Labels.Series = "Series";
            Labels.VchNo = "Voucher No.";
            Labels.Date = "Date";
            Labels.Type = "Type";
            Labels.GSTNature = "GST Nature";
            Labels.Narration = "Narration";

            // For example, a receipt in mode 2 gets "Modify Receipt" with the caption "Receipt
            // Mode:". Receipt is the only type whose caption differs.
            switch (vchType)
            {
                case VoucherConstants.CONTRA:
                    Labels.PageTitle = mode + " Contra";
                    Labels.PaymentModeCaption = "Payment Mode:";
                    break;
                case VoucherConstants.PAYMENT:
                    Labels.PageTitle = mode + " Payment";
                    Labels.PaymentModeCaption = "Payment Mode:";
                    break;
                case VoucherConstants.RECEIPT:
                    Labels.PageTitle = mode + " Receipt";
                    Labels.PaymentModeCaption = "Receipt Mode:";
                    break;
                case VoucherConstants.JOURNAL:
                    Labels.PageTitle = mode + " Journal";
                    Labels.PaymentModeCaption = "Payment Mode:";
                    break;
                case VoucherConstants.DR_NOTE:
                    Labels.PageTitle = mode + " Debit Note";
                    Labels.PaymentModeCaption = "Payment Mode:";
                    break;
                case VoucherConstants.CR_NOTE:
                    Labels.PageTitle = mode + " Credit Note";
                    Labels.PaymentModeCaption = "Payment Mode:";
                    break;
                default:
                    Labels.PageTitle = mode + " Accounting";
                    Labels.PaymentModeCaption = "Payment Mode:";
                    break;
            }
        }

        private void loadDropDowns()
        {
            List<string> seriesList = _invoiceService.GetSeriesList(_vchType);
            // A null or empty series list falls back to the single entry "Main", so
            // initializeDefaults always has a series to select.
            SeriesOptions = seriesList != null
                ? new ObservableCollection<string>(seriesList)
                : new ObservableCollection<string>();
            if (SeriesOptions.Count == 0)
                SeriesOptions.Add("Main");

            // Both lists are fixed, giving two type options and three GST nature options, so the
            // Count > 1 checks in updateVisibility pass once this has run.
            TypeOptions = new ObservableCollection<string> { "Regular", "PDC" };
            GSTNatureOptions = new ObservableCollection<string> { "Not Applicable", "Registered Expense (B2B)", "Advance Receipt" };
        }

        /// <summary>
        /// Returns true when a save must be stopped. The check applies only in input mode 2 and
        /// first tests that the voucher still exists.
        /// </summary>
        private bool blockIfConcurrentlyChanged()
        {
            if (_inputMode != 2) return false;

            if (!_invoiceService.vchCodeExist(_vchCode))
            {
                PopupService.Instance.FieldInvalidMsg("Voucher no longer exist.", "Invalid Data !!");
                return true;
            }

            // This compares against the stamp that loadVoucher captured. A stamp change is
            // reported as a cancellation or a modification, depending on the voucher's current
            // cancelled state.
            if (_invoiceService.getVchStamp(_vchCode) != _loadedStamp)
            {
                string message = _invoiceService.isVchCancelled(_vchCode)
                    ? "This voucher has already been cancelled."
                    : "This voucher has already been modified.";
                PopupService.Instance.FieldInvalidMsg(message, "Invalid Data !!");
                return true;
            }
            return false;
        }

        public void loadVoucher(long vchCode)
        {
            try
            {
                // For a previous-year view the year must be available. The message shows the year,
                // then (year+1) mod 100 padded to two digits, so a year ending in 99 shows 00
                // after the dash.
                if (_isPrevFyView && !DbContextLifecycle.financialYearAvailable(_prevFyYear))
                {
                    PopupService.Instance.ShowError("Can't View", string.Format("Data for financial year {0}-{1:00} is not available.", _prevFyYear, (_prevFyYear + 1) % 100), null);
                    return;
                }

                // A previous-year view reads the voucher from that year's data; any other load
                // reads the current data.
                InvoiceDTO? dto = _isPrevFyView
                    ? _invoiceService.getInvoiceFromOtherFY(vchCode, _vchType, _prevFyYear)
                    : _invoiceService.getInvoiceByCode(vchCode, _vchType);
                if (dto == null)
                {
                    PopupService.Instance.ShowError("Load Error", "Failed to load voucher data.", null);
                    return;
                }

                updateUserDetailsLabel(dto);
                // The stamp is recorded only for current-year loads, since
                // blockIfConcurrentlyChanged compares against it.
                if (!_isPrevFyView)
                    _loadedStamp = _invoiceService.getVchStamp(vchCode);

                // The images and the row-0 balance are loaded after populateFromDTO because they
                // read the Entries it rebuilds.
                populateFromDTO(dto);
                loadVoucherImage();
                loadPartyImage(Entries.Count > 0 ? Entries[0].AccountName : "");
                showCurBalForRow(0);
            }
            catch (Exception ex)
            {
                // Any exception during loading, including one from populateFromDTO, is reported
                // here and not rethrown.
                PopupService.Instance.ShowError("Load Error", "Error loading voucher: " + ex.Message, null);
            }
        }

        private void populateFromDTO(InvoiceDTO dto)
        {
            // When _vchCode is 0 or less, the cost-centre entries come from the DTO (or an empty
            // list). Otherwise they are reloaded from the service by the voucher's code.
            CCEntries = _vchCode <= 0
                ? dto?.CCEntries ?? new List<CCDataDTO>()
                : _invoiceService.getCCEntriesByVchCode(_vchCode);

            SeriesName = dto.VchSeriesName;
            InvoiceNumber = dto.VchNo ?? string.Empty;
            Date = dto.Date;
            GSTNature = gstRecTypeNum2Str(dto.GSTRectype, _vchType);
            _autoVchNo = dto.AutoVchNo;

            // The DTO's GST summary is used only if it has item rows. Otherwise a current-year
            // load fetches it by tmpVchCode, and a previous-year view keeps whatever summary was
            // already held.
            if (dto.VchGstSumAcc != null && dto.VchGstSumAcc.ItemGstDet != null && dto.VchGstSumAcc.ItemGstDet.Count > 0)
            {
                _vchGstSumAcc = dto.VchGstSumAcc;
            }
            else if (!_isPrevFyView)
            {
                VchGstSumDTO? gstSum = _invoiceService.getVchGSTSumItemWiseByVchCode(dto.tmpVchCode);
                if (gstSum != null)
                    _vchGstSumAcc = gstSum;
            }

            if (dto.VchOtherInfoDetails != null)
            {
                VchOtherInfoDetails = dto.VchOtherInfoDetails;
                string narration1 = dto.VchOtherInfoDetails.Narration1 ?? "";
                string narration2 = dto.VchOtherInfoDetails.Narration2 ?? "";
                // The second narration line is appended on a new line only when it is non-empty.
                // For example, "Rent" and "" give "Rent", while "Rent" and "June" give
                // "Rent\nJune".
                Narration = string.IsNullOrEmpty(narration2) ? narration1 : narration1 + "\n" + narration2;

                // E-invoice details are fetched only for saved current-year vouchers when
                // e-invoicing is required. Each field is overwritten only by a non-empty value or
                // a date other than MinValue. A failure shows an error, but the rest of the load
                // continues.
                if (!_isPrevFyView && _vchCode > 0 && CompSettings.EInvoiceReq)
                {
                    try
                    {
                        var gstRepo = ServiceRegistry.Resolve<IGSTRepository>();
                        if (gstRepo != null)
                        {
                            var eInvDetails = gstRepo.loadEInvDetails(_vchCode);
                            if (!string.IsNullOrEmpty(eInvDetails.Item1))
                                VchOtherInfoDetails.EInvoiceAckNo = eInvDetails.Item1;
                            if (eInvDetails.Item2.HasValue && eInvDetails.Item2.Value != DateTime.MinValue)
                                VchOtherInfoDetails.EInvoiceAckDate = eInvDetails.Item2.Value;
                            if (!string.IsNullOrEmpty(eInvDetails.Item3))
                                VchOtherInfoDetails.EInvoiceIrn = eInvDetails.Item3;
                        }
                    }
                    catch (Exception ex)
                    {
                        PopupService.Instance.ShowError("E-Invoice", "Error loading E-Invoice details: " + ex.Message, null);
                    }
                }
            }

            ModifyRemarks = dto.ModifyRemarks;
            // The _original* fields hold the header as loaded, separate from the editable
            // properties that the user may change afterwards.
            _originalSeriesName = dto.VchSeriesName ?? "";
            _originalDate = dto.Date;
            _originalVchNo = dto.VchNo ?? "";
            _originalAutoVchNo = dto.AutoVchNo;
            _originalVchSeriesCode = dto.tmpVchSeriesCode;
            IsCancelledVoucher = dto.Cancelled;
            _itcClaimedStatus = dto.ITCClaimedStatus;
            _externalVoucher = dto.External;
            _externalData = dto.ExternalData;
            _oldGSTRectype = dto.GSTRectype;

            // GST journal info is kept, and marked complete, only when its RecType is non-zero.
            if (dto.GSTInfo != null && dto.GSTInfo.RecType != 0)
            {
                _gstJVData = dto.GSTInfo;
                _gstInfoCompleted = true;
            }

            // Raised explicitly so that bindings re-read these values after the cancellation and
            // related fields above are assigned.
            OnPropertyChanged(nameof(IsGridEnabled));
            OnPropertyChanged(nameof(ShowCancelledLabel));

            // A TranType of 1 maps to the PDC type and brings in the PDC date; any other value
            // maps to the type for code 0, leaving PDCDate unchanged.
            if (dto.TranType == 1)
            {
                Type = pdcType2Str(1);
                PDCDate = dto.PDCDate;
            }
            else
            {
                Type = pdcType2Str(0);
            }

            Entries.Clear();

            // In a previous-year view the payment-mode entry may not come first. The expected
            // amount type is 2 for payments and 1 otherwise. If exactly one entry has that type,
            // it is moved to the front of dto.AccEntries. For example, a payment with types
            // [1,2,1] becomes [2,1,1]. With zero or several matches the order is left as it is.
            if (_isPrevFyView && dto.AccEntries != null && dto.AccEntries.Count > 1)
            {
                int pmType = _vchType == VoucherConstants.PAYMENT ? 2 : 1;
                if (dto.AccEntries[0].AmountType != pmType)
                {
                    List<AccDetail> pmEntries = dto.AccEntries.FindAll(d => d.AmountType == pmType);
                    if (pmEntries.Count == 1)
                    {
                        AccDetail pmEntry = pmEntries[0];
                        dto.AccEntries.Remove(pmEntry);
                        dto.AccEntries.Insert(0, pmEntry);
                    }
                }
            }

            if (dto.AccEntries != null && dto.AccEntries.Count > 0)
            {
                // The first account entry is treated as the payment mode rather than a grid row.
                // Its non-null bill references go into _paymentModeBillRefs, which is rebuilt as a
                // new list on every load.
                AccDetail paymentEntry = dto.AccEntries[0];
                _oldPaymentMode = paymentEntry.AccountName ?? string.Empty;
                PaymentMode = paymentEntry.AccountName;

                _paymentModeBillRefs = new List<ReferenceDTO>();
                if (paymentEntry.BillRefs != null && paymentEntry.BillRefs.Count > 0)
                {
                    foreach (ReferenceDTO billRef in paymentEntry.BillRefs)
                    {
                        if (billRef != null)
                            _paymentModeBillRefs.Add(billRef);
                    }
                }

                // Every entry from the second onwards becomes a grid row. Null bill references are
                // dropped, and BillRefs is assigned only when the source has at least one
                // reference.
                for (int i = 1; i < dto.AccEntries.Count; i++)
                {
                    AccDetail detail = dto.AccEntries[i];
                    var entry = new AccEntryViewModel
                    {
                        AccountName = detail.AccountName,
                        ShortNarration = detail.ShortNar,
                        InstNo = detail.InstrumentNo,
                        InstType = CommonFnc.instrumentType2Str(detail.InstrumentType, false),
                        Amount = detail.AmtMainCur,
                        BrokerInvolved = detail.BrokerInvolved,
                        Broker = detail.Broker,
                        BrokerageMode = CommonFnc.getBrokerageType2Str(detail.BrokerageMode),
                        Brokerage = detail.Brokerage,
                        BrokerageAmt = detail.BrokerageAmt,
                        AmountType = detail.AmountType
                    };

                    if (detail.BillRefs != null && detail.BillRefs.Count > 0)
                    {
                        entry.BillRefs = new List<ReferenceDTO>();
                        foreach (ReferenceDTO billRef in detail.BillRefs)
                        {
                            if (billRef != null)
                                entry.BillRefs.Add(billRef);
                        }
                    }

                    if (!string.IsNullOrWhiteSpace(entry.AccountName))
                    {
                        // The account master is resolved by name, and the cash/bank flag comes
                        // from its parent group. A name that does not resolve gives false.
                        entry.tmpAccMast = _accountService.getAccountByName(entry.AccountName);
                        entry.tmpIfCashBank = entry.tmpAccMast != null && MasterHelper.ifCashBank(entry.tmpAccMast.tmpParentGrpCode);
                    }

                    // Each row is subscribed here, and grdEntries_MyRowDeleted unsubscribes a row
                    // before removing it.
                    entry.PropertyChanged += Entry_PropertyChanged;
                    Entries.Add(entry);
                }
            }

            // MasterName1 fills the payment mode only when the account entries left it blank.
            if (!string.IsNullOrWhiteSpace(dto.MasterName1) && string.IsNullOrWhiteSpace(PaymentMode))
                PaymentMode = dto.MasterName1;

            if (!_isPrevFyView && dto.SubAccEntries != null && dto.SubAccEntries.Count > 0)
                mapSubAccEntriesToSubLedgerCol(dto.AccEntries, dto.SubAccEntries);

            // The grid is padded with blank, subscribed rows up to 30. A voucher with more rows
            // keeps them all.
            while (Entries.Count < 30)
            {
                var emptyEntry = new AccEntryViewModel();
                emptyEntry.PropertyChanged += Entry_PropertyChanged;
                Entries.Add(emptyEntry);
            }

            // OnDataLoaded fires last, once the rows and totals are complete.
            calculateTotals();
            OnDataLoaded?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Applies one grid cell edit to Entries[row] and returns that row, or null when the row is
        /// out of range. Column 1 is the account and column 2 the amount. With instrument columns
        /// shown, 3 is the instrument type, 4 the instrument number and 5 the narration; without
        /// them, narration is column 3. Any other column changes nothing but still recomputes
        /// totals.
        /// </summary>
        public AccEntryViewModel? updateEntryFromGrid(int row, int col, string value)
        {
            if (row < 0 || row >= Entries.Count) return null;

            AccEntryViewModel entry = Entries[row];
            int accountCol = 1;
            int amountCol = 2;
            int instTypeCol = ShowInstrumentColumns ? 3 : -1;
            int instNoCol = ShowInstrumentColumns ? 4 : -1;
            int narrationCol = ShowInstrumentColumns ? 5 : 3;

            if (col == accountCol)
            {
                // When the typed name matches an account master, the master's exact spelling is
                // stored.
                if (!string.IsNullOrEmpty(value) && MasterHelper.MasterNameExist(value, MasterConstants.ACC_MAST, out string exactName))
                    entry.AccountName = exactName;
                else
                    entry.AccountName = value;

                if (!string.IsNullOrEmpty(entry.AccountName))
                {
                    entry.tmpAccMast = _accountService.getAccountByName(entry.AccountName);
                    entry.tmpIfCashBank = entry.tmpAccMast != null && MasterHelper.ifCashBank(entry.tmpAccMast.tmpParentGrpCode);
                }
                updateTotalAmountDisplay();
            }
            else if (col == amountCol)
            {
                // Text that does not parse as a number sets the amount to 0.
                entry.Amount = double.TryParse(value, out double amount) ? amount : 0d;
            }
            else if (ShowInstrumentColumns && col == instTypeCol)
            {
                entry.InstType = value;
            }
            else if (ShowInstrumentColumns && col == instNoCol)
            {
                entry.InstNo = value;
            }
            else if (col == narrationCol)
            {
                entry.ShortNarration = value;
                // A blank narration inherits the previous row's narration. Row 0 has no previous
                // row and stays blank.
                if (string.IsNullOrWhiteSpace(value) && row > 0)
                {
                    AccEntryViewModel previous = Entries[row - 1];
                    if (!string.IsNullOrWhiteSpace(previous.ShortNarration))
                        entry.ShortNarration = previous.ShortNarration;
                }
            }

            calculateTotals();
            return entry;
        }

        private void calculateTotals()
        {
            // TotalAmount is the plain sum of every row's Amount, including the blank padding
            // rows, whose amounts are 0.
            TotalAmount = Entries.Sum(e => e.Amount);
            updateTotalAmountDisplay();
            autoBalanceNextRow();
        }

        private void updateTotalAmountDisplay()
        {
            TotalAmount = Entries.Sum(e => e.Amount);
        }

        /// <summary>
        /// Maps a voucher type and an amount to amount type 1 or 2. For payments, a value below
        /// -1e-09 gives 2 and any other non-zero value gives 1; other voucher types give the
        /// reverse. A zero amount gives 1 for payments and 2 otherwise. For example, -500 on a
        /// payment gives 2, and on a receipt gives 1.
        /// </summary>
        private int getAmountType(int vchType, double amount)
        {
            if (amount != 0d)
            {
                bool negative = amount < -1e-09;
                if (vchType == VoucherConstants.PAYMENT)
                    return negative ? 2 : 1;
                return negative ? 1 : 2;
            }
            return vchType == VoucherConstants.PAYMENT ? 1 : 2;
        }

        private void updatePartyWiseBrokerage(AccEntryViewModel entry)
        {
            // Applies only to brokered rows in brokerage mode 0, on payments or receipts with
            // brokerage enabled for that type. For example, an amount of -2000 at 1.5 gives 2000 ×
            // 1.5 / 100 = 30. Rows in other modes keep their BrokerageAmt.
            if (((_vchType == VoucherConstants.PAYMENT && CompSettings.BrokerageInPayment) || (_vchType == VoucherConstants.RECEIPT && CompSettings.BrokerageInReceipt))
                && entry.BrokerInvolved
                && CommonFnc.getBrokerageStr2Type(entry.BrokerageMode) == 0)
            {
                entry.BrokerageAmt = Math.Abs(entry.Amount) * entry.Brokerage / 100d;
            }
        }

        /// <summary>
        /// Raises _gstAdjustmentTobeUpdated when the tax type is 71 to 74, or when the parent group
        /// is a sale/income or purchase/expense group. The method only ever sets the flag, so once
        /// true it stays true.
        /// </summary>
        private void check4UpdationRegardingRegPurc(int taxType, long parentGrpCode)
        {
            if (!_gstAdjustmentTobeUpdated && (taxType == 72 || taxType == 71 || taxType == 73 || taxType == 74))
            {
                _gstAdjustmentTobeUpdated = true;
                return;
            }

            if (!_gstAdjustmentTobeUpdated
                && (MasterHelper.ifSaleIncome(parentGrpCode) || MasterHelper.ifPurchaseExpense(parentGrpCode)))
            {
                _gstAdjustmentTobeUpdated = true;
            }
        }

        private bool validEnforceFullAdjustment(AccEntryViewModel entry, out string error)
        {
            error = "";
            // The allocated amount is the sum of each bill reference's Value1; a row with no
            // references counts as 0.
            double allocatedAmt = 0d;
            if (entry.BillRefs != null)
            {
                foreach (ReferenceDTO billRef in entry.BillRefs)
                    allocatedAmt += billRef.Value1;
            }

            // On payments the transaction amount is forced negative, and on other types it is made
            // positive, before it is compared with the allocation.
            double tranAmt = _vchType == VoucherConstants.PAYMENT
                ? CommonFnc.forceNegative(entry.Amount)
                : Math.Abs(entry.Amount);

            // The check applies only when full adjustment is enforced. For example, a receipt of
            // 1000 with references of 600 and 300 allocates 900, so it fails and the error message
            // shows both amounts.
            if (CompSettings.EnableFullAdj && !CommonFnc.equalNums(allocatedAmt, tranAmt, -1))
            {
                error = "Transaction amount not fully allocated. Account : " + entry.AccountName
                        + " ; Transaction Amt. : " + CommonFnc.formatAmountWithDC(tranAmt, 15, CompSettings.CurDecimal, false, true, false)
                        + " and Allocated Amt. : " + CommonFnc.formatAmountWithDC(allocatedAmt, 15, CompSettings.CurDecimal, false, true, false);
                return false;
            }
            return true;
        }

        private void autoBalanceNextRow()
        {
        }

        /// <summary>
        /// Deleting a row appends a blank, subscribed row, so the grid keeps the same number of
        /// rows. The removed row is unsubscribed first so that its later changes no longer reach
        /// this view model.
        /// </summary>
        public void grdEntries_MyRowDeleted(int rowNo)
        {
            if (rowNo < 0 || rowNo >= Entries.Count) return;

            Entries[rowNo].PropertyChanged -= Entry_PropertyChanged;
            Entries.RemoveAt(rowNo);

            var emptyEntry = new AccEntryViewModel();
            emptyEntry.PropertyChanged += Entry_PropertyChanged;
            Entries.Add(emptyEntry);

            calculateTotals();
        }

        public bool validateSeries()
        {
            return !string.IsNullOrWhiteSpace(SeriesName);
        }

        /// <summary>
        /// After a save, offers to store the voucher image in the database. This happens only when
        /// both image settings and the series config allow it, the provider is not 1 and the code
        /// is positive. A failure while checking for an existing image quietly skips the prompt. An
        /// existing image switches to overwrite (mode 2) with its own prompt; otherwise mode 1 is
        /// used. Both prompts default to No.
        /// </summary>
        private void runSaveTimeVoucherImageDbPromptSync(int p_vchCode)
        {
            if (!CompSettings.EnableImagesInAccVch) return;
            if (!CompSettings.EnableAccVchImageSaving) return;
            if (_vchConfig == null || !_vchConfig.MaintainVchImageForSeries) return;
            if (GlobalVars.provider == 1) return;
            if (p_vchCode <= 0) return;

            bool imgInDb;
            try
            {
                var imgRepo = ServiceRegistry.Resolve<IImageRepository>();
                imgInDb = imgRepo?.imageExistsInDB(p_vchCode, 2) ?? false;
            }
            catch { return; }

            int uploadMode = imgInDb ? 2 : 1;
            string prompt = imgInDb
                ? "Image Exist in Voucher. Do you want to Overwrite Voucher Image in Database? "
                : "Do you want to Save Voucher Image in Database? ";
            if (!PopupService.Instance.AskYesNoDefaultNo(prompt, "Save Images")) return;

            openUploadImagesPopupSync(p_vchCode, uploadMode);
        }

        /// <summary>
        /// Shows the upload form and blocks the caller in a nested dispatcher frame until a popup
        /// close request arrives, so the caller resumes only after the popup is closed. The frame
        /// exit is queued at Background priority, and the handler is always removed in finally,
        /// even if Show throws.
        /// </summary>
        private void openUploadImagesPopupSync(int p_vchCode, int p_inputMode)
        {
            var uploadForm = new frmUploadImages(true);
            uploadForm.ViewModel.SetData(p_vchCode, 2, p_inputMode, 0);

            var frame = new DispatcherFrame();
            EventHandler onCloseRequested = (s, e) =>
                Dispatcher.CurrentDispatcher.BeginInvoke(new Action(() => frame.Continue = false), DispatcherPriority.Background);

            PopupService.Instance.PopupCloseRequested += onCloseRequested;
            try
            {
                PopupService.Instance.Show(uploadForm);
                Dispatcher.PushFrame(frame);
            }
            finally
            {
                PopupService.Instance.PopupCloseRequested -= onCloseRequested;
            }
        }

        public string VoucherImagePath
        {
            get => _voucherImagePath;
            // The tooltip text depends on whether an image path is set, so it is notified together
            // with the path.
            set
            {
                _voucherImagePath = value;
                OnPropertyChanged(nameof(VoucherImagePath));
                OnPropertyChanged(nameof(VoucherImageTooltip));
            }
        }

        public string PartyImagePath
        {
            get => _partyImagePath;
            set
            {
                _partyImagePath = value;
                OnPropertyChanged(nameof(PartyImagePath));
            }
        }

        public bool IsPartyImageControlVisible => CompSettings.EnableAccMastImage;

        public void loadPartyImage(string partyName)
        {
            // The path is cleared first so that a previous party's image is not left showing when
            // this lookup finds nothing or fails.
            PartyImagePath = string.Empty;
            if (!IsPartyImageControlVisible) return;
            if (string.IsNullOrWhiteSpace(partyName)) return;

            try
            {
                int masterCode = MasterHelper.MasterName2CodeIfExist(partyName, MasterConstants.ACC_MAST);
                string alias = "";
                if (masterCode > 0)
                    alias = MasterHelper.masterCode2Alias(masterCode, MasterConstants.ACC_MAST) ?? "";

                // An image file found by party name and alias wins. Only when none is found, and
                // database saving is on for a known master, is the image extracted to a temporary
                // file. Any exception leaves the path empty.
                string? filePath = ImageHelper.getMasterImagePath(2, partyName, alias);
                if (!string.IsNullOrEmpty(filePath))
                {
                    PartyImagePath = filePath;
                    return;
                }

                if (CompSettings.EnableAccMastImageSaving && masterCode > 0)
                {
                    var imgRepo = ServiceRegistry.Resolve<IImageRepository>();
                    string tempPath = imgRepo?.loadImageToTempFile(masterCode, 1, partyName) ?? "";
                    if (!string.IsNullOrEmpty(tempPath))
                        PartyImagePath = tempPath;
                }
            }
            catch { }
        }

        public string getVchImageFolderPath()
        {
            return _vchConfig?.VchImageFolderPath ?? "";
        }

        public string VoucherImageTooltip
        {
            get
            {
                // With database image saving and a provider other than 1, the tooltip is a fixed
                // caption. Otherwise it is the folder joined to the invoice number: for example, a
                // folder of "Vch\" and number "12" gives "Vch\12". It is prefixed with "Image Not
                // Found - " when no image path is loaded, and is empty when either part is blank.
                if (!IsVoucherImageControlVisible)
                    return "";

                if (GlobalVars.provider != 1 && CompSettings.EnableAccVchImageSaving)
                    return "Voucher Image";

                string folder = _vchConfig?.VchImageFolderPath ?? "";
                string invNo = InvoiceNumber ?? "";

                if (string.IsNullOrWhiteSpace(folder) || string.IsNullOrWhiteSpace(invNo))
                    return "";

                string fullPath = folder.TrimEnd('\\') + "\\" + invNo;
                if (!string.IsNullOrEmpty(VoucherImagePath))
                    return fullPath;

                return "Image Not Found - " + fullPath;
            }
        }
        public bool IsVoucherImageControlVisible => CompSettings.EnableImagesInAccVch;
        public bool IsVoucherImageMenuAvailable => GlobalVars.provider != 1
                                                && CompSettings.EnableAccVchImageSaving
                                                && _inputMode == 2;

        public RelayCommand SaveVoucherImageCommand { get; private set; } = null!;
        public RelayCommand EnlargeVoucherImageCommand { get; private set; } = null!;
        public RelayCommand ExtractVoucherImageCommand { get; private set; } = null!;
        public RelayCommand DeleteVoucherImageCommand { get; private set; } = null!;

        /// <summary>
        /// Caches whether the voucher image exists in the database, treating any error as false,
        /// and then asks the four image commands to re-evaluate CanExecute. The null-conditional
        /// calls tolerate commands that have not been assigned yet.
        /// </summary>
        public void refreshVoucherImageInDbCache()
        {
            try
            {
                var imgRepo = ServiceRegistry.Resolve<IImageRepository>();
                _isVoucherImageInDb = imgRepo?.imageExistsInDB((int)_vchCode, 2) ?? false;
            }
            catch { _isVoucherImageInDb = false; }
            SaveVoucherImageCommand?.RaiseCanExecuteChanged();
            EnlargeVoucherImageCommand?.RaiseCanExecuteChanged();
            ExtractVoucherImageCommand?.RaiseCanExecuteChanged();
            DeleteVoucherImageCommand?.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Stops silently if the existence check throws. Overwriting an existing image requires a
        /// confirmation that defaults to No; a new image goes straight to upload mode 1. After the
        /// upload popup closes, the displayed image and the cached database flag are refreshed.
        /// </summary>
        private void saveVoucherImage(object? parameter)
        {
            bool imgInDb;
            try
            {
                var imgRepo = ServiceRegistry.Resolve<IImageRepository>();
                imgInDb = imgRepo?.imageExistsInDB((int)_vchCode, 2) ?? false;
            }
            catch { return; }

            if (imgInDb)
            {
                if (!PopupService.Instance.AskYesNoDefaultNo("Image Exist in Voucher. Do you want to Overwrite Voucher Image in Database? ", "Save Images")) return;
                openUploadImagesPopupSync((int)_vchCode, 2);
            }
            else
            {
                openUploadImagesPopupSync((int)_vchCode, 1);
            }

            loadVoucherImage();
            refreshVoucherImageInDbCache();
        }

        private void enlargeVoucherImage(object? parameter)
        {
            // With no loaded image path there is nothing to preview, so the command does nothing.
            if (string.IsNullOrEmpty(VoucherImagePath))
                return;
            FrmImagePreview.OpenFor(VoucherImagePath);
        }
    }
}
