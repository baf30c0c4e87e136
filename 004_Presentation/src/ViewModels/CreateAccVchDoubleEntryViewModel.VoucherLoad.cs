using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Controller.Services;
using Controller.Helpers;
using Controller.Constants;
using Controller.DTOs;
using Controller.Registry;
using Domain.DTOs;
using Presentation.Services;
using Constants = Controller.Constants;

namespace Presentation.ViewModels
{
    public partial class CreateAccVchDoubleEntryViewModel : INotifyPropertyChanged, IKeyHandler
    {
        // =============================================
        // Visibility Logic
        // =============================================

        /// <summary>
        /// Controls ShowType / ShowGSTNature / ShowPDCDate -- mirrors VB updateVisible().
        /// </summary>
        private void updateVisibility()
        {
            //VB: Type row visible only when EnablePDC AND vchType is Payment or Receipt
            ShowType = Constants.CompSettings.EnablePDC
                && (_vchType == EnumConstants.VchType.Payment || _vchType == EnumConstants.VchType.Receipt)
                && TypeOptions != null && TypeOptions.Count > 1;

            //VB: GST Nature applies only for Payment, Receipt, Debit Note, Credit Note, Journal
            bool showGstNature = Constants.CompSettings.SalesTaxReports
                && Constants.CompSettings.Country == Constants.CountryType.India;

            bool gstNatureApplicable = false;
            if (_vchType == EnumConstants.VchType.Receipt)
                gstNatureApplicable = Constants.CompSettings.GSTOnAdvanceReceipt;
            else if (_vchType == EnumConstants.VchType.Payment ||
                     _vchType == EnumConstants.VchType.DebitNote ||
                     _vchType == EnumConstants.VchType.CreditNote ||
                     _vchType == EnumConstants.VchType.Journal)
                gstNatureApplicable = true;

            ShowGSTNature = showGstNature && gstNatureApplicable
                && GSTNatureOptions != null && GSTNatureOptions.Count > 1;

            //VB: if Type is PDC then GST Nature is hidden
            if (ShowGSTNature && string.Equals(Type, "PDC", StringComparison.OrdinalIgnoreCase))
                ShowGSTNature = false;

            //VB: ShowPDCDate = Type is PDC and PDC enabled
            ShowPDCDate = ShowType
                && string.Equals(Type, "PDC", StringComparison.OrdinalIgnoreCase);

            if (ShowPDCDate && PDCDate == null && Date.HasValue)
                PDCDate = Date;
        }

        /// <summary>
        /// Apply vchType-specific labels (PageTitle, Series, etc.) based on input mode and vchType.
        /// </summary>
        private void applyLabels(short vchType, int inputMode)
        {
            string verb = _isPrevFyView ? "View" : inputMode == EditMode.Modify ? "Modify" : "Create";

            // Default labels
            Labels.Series = "Series";
            Labels.VchNo = "Voucher No.";
            Labels.Date = "Date";
            Labels.Type = "Type";
            Labels.GSTNature = "GST Nature";
            Labels.Narration = "Narration";

            switch (vchType)
            {
                case EnumConstants.VchType.Payment:
                    Labels.PageTitle = verb + " Payment";
                    break;
                case EnumConstants.VchType.Receipt:
                    Labels.PageTitle = verb + " Receipt";
                    break;
                case EnumConstants.VchType.Journal:
                    Labels.PageTitle = verb + " Journal";
                    break;
                case EnumConstants.VchType.DebitNote:
                    Labels.PageTitle = verb + " Debit Note";
                    break;
                case EnumConstants.VchType.CreditNote:
                    Labels.PageTitle = verb + " Credit Note";
                    break;
                case EnumConstants.VchType.Contra:
                    Labels.PageTitle = verb + " Contra";
                    break;
                default:
                    Labels.PageTitle = verb + " Accounting";
                    break;
            }
        }

        /// <summary>
        /// Load dropdowns - populates SeriesOptions, TypeOptions, GSTNatureOptions from controller lists.
        /// </summary>
        private void loadDropDowns()
        {
            // Load SeriesList
            var seriesList = _invoiceService.GetSeriesList(_vchType);
            if (seriesList != null)
                SeriesOptions = new System.Collections.ObjectModel.ObservableCollection<string>(seriesList);
            else
                SeriesOptions = new System.Collections.ObjectModel.ObservableCollection<string>();

            // Ensure at least one series (VB: If SeriesList.Items.Count = 0 Then SeriesList.Items.Add("Main"))
            if (SeriesOptions.Count == 0)
                SeriesOptions.Add("Main");

            // Load TypeList - always Regular + PDC; visibility controlled by ShowType
            TypeOptions = new System.Collections.ObjectModel.ObservableCollection<string>
            {
                "Regular",
                "PDC"
            };

            // Load GSTNatureList - always 3 options; visibility controlled by ShowGSTNature
            GSTNatureOptions = new System.Collections.ObjectModel.ObservableCollection<string>
            {
                "Not Applicable",
                "Registered Expense (B2B)",
                "Advance Receipt"
            };
        }

        /// <summary>
        /// Concurrent access check for modify mode.
        /// Returns true if we should block the operation.
        /// Shows popup error with appropriate message.
        /// </summary>
        private bool blockIfConcurrentlyChanged()
        {
            // Only modify mode can clash with other users; creating a voucher never blocks here.
            if (_inputMode != EditMode.Modify)
                return false;
            if (!_invoiceService.vchCodeExist(_vchCode))
            {
                PopupService.Instance.FieldInvalidMsg("Voucher no longer exist.", "Invalid Data !!");
                return true;
            }
            // A differing stamp means another session changed or cancelled the voucher after it
            // was loaded; cancellation is checked only to choose the message.
            if (_invoiceService.getVchStamp(_vchCode) != _loadedStamp)
            {
                bool cancelled = _invoiceService.isVchCancelled(_vchCode);
                string msg = cancelled
                    ? "This voucher has already been cancelled."
                    : "This voucher has already been modified.";
                PopupService.Instance.FieldInvalidMsg(msg, "Invalid Data !!");
                return true;
            }
            return false;
        }

        // =============================================
        // Voucher Loading / Population
        // =============================================

        public void loadVoucher(long vchCode)
        {
            try
            {
                // A previous-year view needs that year's data to be reachable; e.g. year 2023 is
                // shown as "2023-24" through the modulo 100 with two digits.
                if (_isPrevFyView && !DbContextLifecycle.financialYearAvailable(_prevFyYear))
                {
                    PopupService.Instance.ShowError(
                        "Can't View",
                        $"Data for financial year {_prevFyYear}-{(_prevFyYear + 1) % 100:00} is not available.",
                        null
                    );
                    return;
                }
                var invoiceDTO = _isPrevFyView
                    ? _invoiceService.getInvoiceFromOtherFY(vchCode, _vchType, _prevFyYear)
                    : _invoiceService.getInvoiceByCode(vchCode, _vchType);

                if (invoiceDTO == null)
                {
                    PopupService.Instance.ShowError("Load Error", "Failed to load voucher data.", null);
                    return;
                }
                updateUserDetailsLabel(invoiceDTO);
                // The stamp is captured only for the current year; blockIfConcurrentlyChanged
                // compares against it before saving a modification.
                if (!_isPrevFyView)
                    _loadedStamp = _invoiceService.getVchStamp(vchCode);

                // Populate header fields
                populateFromDTO(invoiceDTO);

                // Header fields must be populated first, since images and the balance read from
                // the loaded voucher and its first entry.
                loadVoucherImage();

                // The party image comes from the first row's account; an empty name is passed when
                // there are no rows.
                loadPartyImage(Entries.Count > 0 ? Entries[0].AccountName : "");
                showCurBalForRow(0);

            }
            catch (Exception ex)
            {
                PopupService.Instance.ShowError("Load Error", $"Error loading voucher: {ex.Message}", null);
            }
        }

        /// <summary>
        /// Load an InvoiceDTO retrieved from any service flow into the form fields.
        /// </summary>
        private void populateFromDTO(InvoiceDTO dto)
        {
            // Load CC entries
            CCEntries = (_vchCode <= 0) ? (dto?.CCEntries ?? new List<CCDataDTO>()) : _invoiceService.getCCEntriesByVchCode(_vchCode);

            //  Provide XML GST data to RCMRefData / GridItems so the form opens pre-filled
            //   (VB: frmRCMRef.ApplyIGST = VchGstSumAcc.LocType = 1 → IGST for inter-state)
            if (dto.VchGstSumAcc != null && dto.GSTRectype == GSTRecType.RCM)
            {
                // For an RCM voucher the voucher number shown is taken from the GST summary,
                // overriding the header number before InvoiceNumber is set below.
                dto.VchNo = dto.VchGstSumAcc.VchNo;
                // Signal IGST vs CGST+SGST auto-detect (LocType=1 means inter-state/IGST)
                if (RCMRefData != null)
                    RCMRefData.ApplyIGST = dto.VchGstSumAcc.LocType == 1;

                // Provide XML-stored tax rows so the form opens pre-filled from the saved voucher
                if (RCMRefData != null)
                {
                    var rcmGridItems = (dto.VchGstSumAcc.ItemGstDet?.Count > 0)
                        ? dto.VchGstSumAcc.ItemGstDet
                        : (dto.VchGstSumAcc.ItemGSTDetCol ?? new List<ItemGstDetDTO>());
                    RCMRefData.GridItems = rcmGridItems;
                }
            }

            // Series & Number
            SeriesName = dto.VchSeriesName;
            // A missing number becomes empty so later string comparisons need no null check.
            InvoiceNumber = dto.VchNo ?? string.Empty;
            Date = dto.Date;
            GSTNature = gstRecTypeNum2Str(dto.GSTRectype, _vchType);
            _autoVchNo = dto.AutoVchNo;

            // AutoGeneratedType (needed for invoice adjustment cancellation)
            if (dto.AutoGeneratedType != 0) _autoGeneratedType = dto.AutoGeneratedType;

            // Receipt / Payment Against Advance:
            // Populate _vchGstSumAcc from the XML DTO first; if absent,
            // fall back to DB only for this specific voucher code so we never
            // leak a different voucher's data into the current one.
            if (_vchType == EnumConstants.VchType.Receipt || _vchType == EnumConstants.VchType.Payment)
            {
                if (isGSTAdvanceNature(dto.GSTRectype))
                {
                    // The XML summary is used only when it carries item rows; an empty summary
                    // falls through to the database lookup for this voucher code.
                    if (dto.VchGstSumAcc != null && dto.VchGstSumAcc.ItemGstDet?.Count > 0)
                    {
                        _vchGstSumAcc = dto.VchGstSumAcc;
                    }
                    else
                    {
                        var dbSum = gstSumFromDbForThisVch();
                        if (dbSum != null) _vchGstSumAcc = dbSum;
                    }
                }
            }

            // Narration
            if (dto.VchOtherInfoDetails != null)
            {
                VchOtherInfoDetails = dto.VchOtherInfoDetails;
                string n1 = dto.VchOtherInfoDetails.Narration1 ?? "";
                string n2 = dto.VchOtherInfoDetails.Narration2 ?? "";
                // Two narration lines are joined with a newline; the second is dropped when empty,
                // so no trailing newline appears.
                Narration = string.IsNullOrEmpty(n2) ? n1 : (n1 + "\n" + n2);

                // E-Invoice: load saved ACK/IRN details
                if (!_isPrevFyView && _vchCode > 0 && Constants.CompSettings.EInvoiceReq)
                {
                    try
                    {
                        var gstRepo = ServiceRegistry.Resolve<Controller.Interfaces.IGSTRepository>();
                        if (gstRepo != null)
                        {
                            var (ackNo, ackDate, irn) = gstRepo.loadEInvDetails(_vchCode);
                            if (!string.IsNullOrEmpty(ackNo))
                            {
                                VchOtherInfoDetails.EInvoiceAckNo = ackNo;
                                _eInvAckNo = ackNo;
                            }
                            // DateTime.MinValue is treated as "no date" so a default value is not
                            // shown as an acknowledgement date.
                            if (ackDate.HasValue && ackDate.Value != DateTime.MinValue)
                            {
                                VchOtherInfoDetails.EInvoiceAckDate = ackDate.Value; _eInvAckDate = ackDate.Value;
                            }
                            if (!string.IsNullOrEmpty(irn))
                            {
                                VchOtherInfoDetails.EInvoiceIrn = irn;
                                _eInvIRN = irn;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // An E-Invoice load failure is reported but does not stop the rest of the
                        // voucher from loading.
                        PopupService.Instance.ShowError("E-Invoice", "Error loading E-Invoice details: " + ex.Message, null);
                    }
                }
            }

            // ModifyRemarks
            ModifyRemarks = dto.ModifyRemarks;

            // These originals are kept separately so later steps can tell whether series, date or
            // number were changed by the user.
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
            // These properties depend on the cancelled flag just set and are raised explicitly.
            OnPropertyChanged(nameof(IsGridEnabled));
            OnPropertyChanged(nameof(ShowCancelledLabel));

            // Type (REGULAR / PDC)
            if (dto.TranType == TransactionType.PDC)
            {
                Type = pdcType2Str(PDCType.PDC);
                PDCDate = dto.PDCDate;
            }
            else
            {
                Type = pdcType2Str(PDCType.Regular);
            }

            // Entries (AccDetails + SubAccDetails)
            Entries.Clear();

            if (dto.AccEntries != null)
            {
                foreach (var accDetail in dto.AccEntries)
                {
                    var entryVM = new AccEntryViewModel
                    {
                        AccountName = accDetail.AccountName,
                        ShortNarration = accDetail.ShortNar,
                        InstNo = accDetail.InstrumentNo
                    };

                    // Set Debit/Credit and DC based on AmountType
                    // AmountType=Debit(1): AmtMainCur is positive → Debit
                    // AmountType=Credit(2): AmtMainCur is negative → Credit (store positive)
                    if (accDetail.AmountType == TransactionType.Debit)
                    {
                        entryVM.Debit = accDetail.AmtMainCur;
                        entryVM.DC = "D";
                    }
                    else if (accDetail.AmountType == TransactionType.Credit)
                    {
                        entryVM.Credit = accDetail.AmtMainCur;
                        entryVM.DC = "C";
                    }

                    // Bank Details fields
                    entryVM.BrokerInvolved = accDetail.BrokerInvolved;
                    entryVM.Broker = accDetail.Broker ?? "";
                    entryVM.BrokerageMode = CommonFnc.getBrokerageType2Str((short)accDetail.BrokerageMode);
                    entryVM.Brokerage = accDetail.Brokerage;
                    entryVM.BrokerageAmt = accDetail.BrokerageAmt;
                    entryVM.InstType = CommonFnc.instrumentType2Str(accDetail.InstrumentType);

                    // Bill references (sub-account entries)
                    if (accDetail.BillRefs != null && accDetail.BillRefs.Count > 0)
                    {
                        entryVM.BillRefs = new List<ReferenceDTO>();
                        foreach (var br in accDetail.BillRefs)
                        {
                            // Only ReferenceDTO items are kept; other types in the list are
                            // silently skipped.
                            if (br is ReferenceDTO refDto)
                                entryVM.BillRefs.Add(refDto);
                        }
                    }

                    // Populate per-row account metadata from the account name
                    if (!string.IsNullOrWhiteSpace(entryVM.AccountName))
                    {
                        // Account metadata is cached per row so cash/bank and broker rules can run
                        // without another lookup.
                        entryVM.tmpAccMast = _accountService.getAccountByName(entryVM.AccountName);
                        entryVM.tmpIfCashBank = entryVM.tmpAccMast != null &&
                            MasterHelper.ifCashBank(entryVM.tmpAccMast.tmpParentGrpCode);
                    }
                    // Wire PropertyChanged
                    entryVM.PropertyChanged += Entry_PropertyChanged;
                    Entries.Add(entryVM);
                }

                // Map SubAccEntries (bill references) to their parent accounting entries
                if (dto.SubAccEntries != null && dto.SubAccEntries.Count > 0)
                {
                    mapSubAccEntriesToSubLedgerCol(dto.AccEntries, dto.SubAccEntries);
                }
            }

            // Fill grid up to maxRowInGrid rows with empty entries
            while (Entries.Count < _maxRowInGrid)
            {
                var emptyVM = new AccEntryViewModel();
                emptyVM.PropertyChanged += Entry_PropertyChanged;
                Entries.Add(emptyVM);
            }

            //  GSTJVData - GST info counts as completed when it was loaded with a RecType
            if (dto.GSTInfo != null && dto.GSTInfo.RecType != 0)
            {
                GSTJVData = dto.GSTInfo;
                _gstInfoCompleted = true;
            }
            else
            {
                // GST info not available for this voucher - leave incomplete
                GSTJVData = new GstJvDTO();
                _gstInfoCompleted = false;
            }

            // RCM Reference
            var rcmGridItems2 = (dto.VchGstSumAcc != null && dto.VchGstSumAcc.ItemGstDet?.Count > 0)
                ? dto.VchGstSumAcc.ItemGstDet
                : (dto.VchGstSumAcc != null && dto.VchGstSumAcc.ItemGSTDetCol?.Count > 0)
                    ? dto.VchGstSumAcc.ItemGSTDetCol
                    : null;

            if (rcmGridItems2 != null && rcmGridItems2.Count > 0)
            {
                _rcmRefData = new RCMRefData
                {
                    VchDate = dto.Date,
                    VchCode = dto.tmpVchCode,
                    GridItems = rcmGridItems2,
                    ApplyIGST = dto.VchGstSumAcc.LocType == 1
                };
                _rcmRefCompleted = true;
            }
            else if (_vchCode > 0 && dto.GSTRectype == GSTRecType.RCM)
            {
                var dbSum = gstSumFromDbForThisVch();
                if (dbSum != null && dbSum.ItemGstDet != null && dbSum.ItemGstDet.Count > 0)
                {
                    _rcmRefData = new RCMRefData
                    {
                        VchDate = dto.Date,
                        VchCode = dto.tmpVchCode,
                        GridItems = dbSum.ItemGstDet,
                        ApplyIGST = dbSum.LocType == 1
                    };
                    _rcmRefCompleted = true;
                }
                else
                {
                    _rcmRefData = new RCMRefData();
                    _rcmRefCompleted = false;
                }
            }
            else
            {
                _rcmRefData = new RCMRefData();
                _rcmRefCompleted = false;
            }

            // GST Summary / DrCrNote
            if (dto.GSTRectype == GSTRecType.SalesReturn ||
                dto.GSTRectype == GSTRecType.SalesCreditNote ||
                dto.GSTRectype == GSTRecType.PurchaseReturn ||
                dto.GSTRectype == GSTRecType.PurchaseDebitNote ||
                dto.GSTRectype == GSTRecType.OtherDrCrNote)
            {

                if (dto.VchGstSumAcc != null && dto.VchGstSumAcc.ItemGstDet != null && dto.VchGstSumAcc.ItemGstDet.Count > 0)
                {
                    _vchGSTSumAcc = dto.VchGstSumAcc;
                    _gstDrCrNoteCompleted = true;

                    foreach (var item in _vchGSTSumAcc.ItemGstDet)
                    {
                        if (string.IsNullOrEmpty(item.AccName) && item.ItemCode > 0)
                            item.AccName = MasterHelper.masterCode2NameIfExist(item.ItemCode);

                        if (string.IsNullOrEmpty(item.PartyName) && item.tmpRCMPartyCode > 0)
                            item.PartyName = MasterHelper.masterCode2NameIfExist(item.tmpRCMPartyCode);
                    }

                    // XML rows can lack section and tax category; values are filled from the
                    // database row with the same ItemSrNo, and only where the XML value is zero,
                    // so a saved non-zero value always wins.
                    var dbSummaryForDrCr = gstSumFromDbForThisVch();
                    if (dbSummaryForDrCr != null && dbSummaryForDrCr.ItemGstDet != null)
                    {
                        foreach (var xmlItem in _vchGSTSumAcc.ItemGstDet)
                        {
                            var dbItem = dbSummaryForDrCr.ItemGstDet.FirstOrDefault(d => d.ItemSrNo == xmlItem.ItemSrNo);
                            if (dbItem != null)
                            {
                                if (xmlItem.DCNoteSection == 0) xmlItem.DCNoteSection = dbItem.DCNoteSection;
                                if (xmlItem.TaxCategoryCode == 0) xmlItem.TaxCategoryCode = dbItem.TaxCategoryCode;
                            }
                        }
                    }
                }
                else
                {
                    var dbSum = gstSumFromDbForThisVch();
                    if (dbSum != null && dbSum.ItemGstDet != null && dbSum.ItemGstDet.Count > 0)
                    {
                        _vchGSTSumAcc = dbSum;
                        _gstDrCrNoteCompleted = true;
                    }
                    else
                    {
                        // An earlier summary is kept rather than replaced, so this only guarantees
                        // a non-null object; completion is still marked false.
                        if (_vchGSTSumAcc == null)
                            _vchGSTSumAcc = new VchGstSumDTO();
                        _gstDrCrNoteCompleted = false;
                    }
                }
            }
            else
            {
                if (_vchGSTSumAcc == null)
                    _vchGSTSumAcc = new VchGstSumDTO();
                _gstDrCrNoteCompleted = false;
            }

            // Calculate totals
            calculateTotals();
            // Signal View that the voucher data has been loaded
            OnDataLoaded?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Update an entry from grid (DataTable/TextBox) change events.
        /// Grid column indexes (must match XAML DataGrid column order):
        ///   0 = SrNo  (read-only), 1 = SrNoWithDC  (read-only)
        ///   2 = DC, 3 = AccountName, 4 = Debit, 5 = Credit
        ///   6 = InstrumentType, 7 = InstrumentNo, 8 = ShortNarr
        ///   (ShortNarr is column 6 when the instrument columns are hidden)
        /// Returns the updated entry ViewModel for recalculation.
        /// </summary>
        public AccEntryViewModel updateEntryFromGrid(int row, int col, string value)
        {
            if (row < 0 || row >= Entries.Count) return null;

            var entry = Entries[row];

            // Column indexes - instrument columns exist only when they are shown
            const int DebitCol = 4;
            const int CreditCol = 5;
            int InstrTypeCol = ShowInstrumentColumns ? 6 : -1;    // Instrument Type: visible + editable only if !HideInstrumentDetails
            int InstrNoCol = ShowInstrumentColumns ? 7 : -1;    // Instrument No: visible + editable only if !HideInstrumentDetails
            int NarrCol = ShowInstrumentColumns ? 8 : 6;    // Short Narration: always visible; shifts left when instr cols hidden

            switch (col)
            {
                case 2: // DC
                    {
                        // Block DC editing based on vchType:
                        // Debit Note: First entry MUST be Debit
                        // Credit Note: First entry MUST be Credit
                        if (row == 0)
                        {
                            if (_vchType == EnumConstants.VchType.DebitNote && !string.Equals(value, "D", StringComparison.OrdinalIgnoreCase))
                            {
                                // Revert back to Debit
                                entry.DC = "D";
                                PopupService.Instance.FieldInvalidMsg(
                                    "First entry in Debit Note must be 'D' (Debit).", "Invalid Data !!");
                                return entry;
                            }
                            if (_vchType == EnumConstants.VchType.CreditNote && !string.Equals(value, "C", StringComparison.OrdinalIgnoreCase))
                            {
                                // Revert back to Credit
                                entry.DC = "C";
                                PopupService.Instance.FieldInvalidMsg(
                                    "First entry in Credit Note must be 'C' (Credit).", "Invalid Data !!");
                                return entry;
                            }
                        }

                        // Track previous DC before updating
                        if (!string.Equals(entry.DC, value, StringComparison.OrdinalIgnoreCase))
                        {
                            string prevDC = entry.DC;
                            double prevDebit = entry.Debit;
                            double prevCredit = entry.Credit;

                            entry.DC = value;

                            // When DC changes, swap the amounts automatically
                            // If changing from Dr to Cr: move the Debit amount to Credit
                            // If changing from Cr to Dr: move the Credit amount to Debit
                            if (!string.IsNullOrEmpty(prevDC))
                            {
                                if (string.Equals(prevDC, "D", StringComparison.OrdinalIgnoreCase) &&
                                    prevDebit > 0 &&
                                    string.Equals(value, "C", StringComparison.OrdinalIgnoreCase))
                                {
                                    // Moving from Dr to Cr
                                    entry.Credit = prevDebit;
                                }
                                else if (string.Equals(prevDC, "C", StringComparison.OrdinalIgnoreCase) &&
                                        prevCredit > 0 &&
                                        string.Equals(value, "D", StringComparison.OrdinalIgnoreCase))
                                {
                                    // Moving from Cr to Dr
                                    entry.Debit = prevCredit;
                                }

                                OnEntryChanged?.Invoke(this, row);
                                // Flush bill refs when DC changes
                                entry.FlushBillRefs();
                            }

                            // Default account name from the previous row when it has the same DC
                            if (string.IsNullOrEmpty(entry.AccountName) && row > 0)
                            {
                                var prev = Entries[row - 1];
                                if (string.Equals(prev.DC, value, StringComparison.OrdinalIgnoreCase))
                                {
                                    entry.AccountName = prev.AccountName;

                                    //get the balance of account
                                    UpdateAccCurBal(entry.AccountName, Date ?? DateTime.Today, 0);
                                }
                            }
                        }
                        break;
                    }
                case 3: // AccountName
                    {
                        // Normalize via master helper
                        var matchedAccount = !string.IsNullOrEmpty(value) && MasterHelper.MasterNameExist(value, MasterType.Account, out string normalized)
                            ? normalized : value;
                        entry.AccountName = matchedAccount;

                        if (!string.IsNullOrEmpty(entry.AccountName))
                        {
                            // Flush bill refs from old account before switching
                            entry.FlushBillRefs();

                            //  VB: get payment type, cashType, isInterBranch, accMast
                            entry.tmpAccMast = _accountService.getAccountByName(entry.AccountName);
                            entry.tmpIfCashBank = entry.tmpAccMast != null &&
                                MasterHelper.ifCashBank(entry.tmpAccMast.tmpParentGrpCode);

                            //  VB: UpdateBrokerDetails — if BrokerageInPayment/Receipt AND accMast loaded
                            //   Sets AllBrDet.BrokerInvolved and the broker label for this row.
                            if (Constants.CompSettings.Brokers
                                && Constants.CompSettings.BrokerageLevel == Constants.BrokerageLevel.Master)
                            {
                                if (Constants.CompSettings.BrokerageInPayment
                                    || Constants.CompSettings.BrokerageInReceipt)
                                {
                                    if (entry.tmpAccMast != null)
                                    {
                                        //  BrokerInvolved = True when broker assigned OR (default brokerage applies and default level = Series)
                                        bool anyBroker = entry.tmpAccMast.BrokerAssigned
                                            || (entry.tmpAccMast.DefaultBrokerage
                                                && Constants.CompSettings.DefaultBrokerageSpecifiedAt
                                                    == Constants.DefaultBrokerage.Series);
                                        bool tobeInvolved;
                                        // With BrokerInAllAccounts any non-cash/bank account
                                        // qualifies; otherwise only party accounts do.
                                        if (Constants.CompSettings.BrokerInAllAccounts)
                                            tobeInvolved = anyBroker && !entry.tmpIfCashBank;
                                        else
                                            tobeInvolved = anyBroker && MasterHelper.ifParty(entry.tmpAccMast.tmpParentGrpCode);

                                        if (tobeInvolved)
                                        {
                                            entry.BrokerInvolved = true;
                                            entry.Broker = entry.tmpAccMast.BrokerName;
                                        }
                                        else
                                        {
                                            entry.BrokerInvolved = false;
                                            entry.Broker = "";
                                        }
                                        // Clear brokerage fields (will be recalculated on amount change)
                                        entry.Brokerage = 0;
                                        entry.BrokerageAmt = 0;
                                        entry.BrokerageMode = "";
                                    }
                                }
                            }

                            if (entry.tmpIfCashBank)
                            {
                                // Cash/Bank account: auto-default Instrument Type = CHEQUE
                                entry.InstType = CommonFnc.instrumentType2Str(InstrumentType.Cheque);
                                entry.InstNo = "";
                            }
                        }
                        else
                        {
                            CurrentRowAccountBalance = "";
                        }
                        break;
                    }
            }

            //  Numeric update (grid col indices: Debit=4, Credit=5)
            if (col == DebitCol)
            {
                // Unparsable input, including empty text, is stored as zero rather than rejected.
                if (double.TryParse(value, out double val))
                    entry.Debit = val;
                else
                    entry.Debit = 0;
            }
            else if (col == CreditCol)
            {
                if (double.TryParse(value, out double val))
                    entry.Credit = val;
                else
                    entry.Credit = 0;
            }
            else if (ShowInstrumentColumns && col == InstrTypeCol)
            {
                // Instrument Type (col 6, visible only when !HideInstrumentDetails)
                entry.InstType = value;  // Store as string (combo display value); DTO conversion at gather time
            }
            else if (ShowInstrumentColumns && col == InstrNoCol)
            {
                // Instrument No (col 7, visible only when !HideInstrumentDetails)
                entry.InstNo = value;
            }
            else if (col == NarrCol)
            {
                // Short Narration (col 8) - shifts to col 6 when instrument columns are hidden
                entry.ShortNarration = value;

                // VB reference: if narration is empty — default from the row above
                if (string.IsNullOrWhiteSpace(value) && row > 0)
                {
                    var prev = Entries[row - 1];
                    if (!string.IsNullOrWhiteSpace(prev.ShortNarration))
                        entry.ShortNarration = prev.ShortNarration;
                }
            }

            // Trigger View recalculation
            calculateTotals();

            return entry;
        }

        /// <summary>
        /// Recalculate totals - called after grid entry changes.
        /// </summary>
        public void calculateTotals()
        {
            // Runs every time an amount is entered in the Entries Grid.
            TotalDebit = Entries.Sum(e => e.Debit);
            // Each row is summed whatever its DC; a row keeping both amounts after a DC switch
            // counts on both sides.
            TotalCredit = Entries.Sum(e => e.Credit);
        }

        /// <summary>
        /// Update brokerage for a party-wise brokerage model.
        /// Mirrors VB: If BrokerageInPayment OrElse BrokerageInReceipt Then
        /// </summary>
        private void updatePartyWiseBrokerage(AccEntryViewModel entry)
        {
            if ((Constants.CompSettings.BrokerageInPayment
                 || Constants.CompSettings.BrokerageInReceipt)
                && entry.BrokerInvolved
                && CommonFnc.getBrokerageStr2Type(entry.BrokerageMode) == BrokerageMode.Percentage)
            {
                // The debit amount is used when positive, otherwise credit; e.g. 2% on 10,000
                // gives BrokerageAmt 200. Non-percentage modes are not recalculated here.
                double amount = entry.Debit > 0 ? entry.Debit : entry.Credit;
                entry.BrokerageAmt = Math.Abs(amount) * entry.Brokerage / 100;
            }
        }

        /// <summary>
        /// Determine if GST DR/CR adjustment needs special recalculation.
        /// </summary>
        private void check4UpdationRegardingDRCRAdjustment(int taxType, long parentGrpCode)
        {
            // Once set, the flag is never cleared here; either a GST tax head or a sales/purchase
            // group sets it.
            if (!_gstAdjustmentTobeUpdated)
            {
                // GST tax heads
                if (taxType == TaxTypes.CentralTax || taxType == TaxTypes.StateTax ||
                    taxType == TaxTypes.UnionTerritoryTax || taxType == TaxTypes.CompensationCess)
                {
                    _gstAdjustmentTobeUpdated = true;
                }
            }

            // Also check sales/purchase groups
            if (!_gstAdjustmentTobeUpdated)
            {
                if (MasterHelper.ifSaleIncome(parentGrpCode) || MasterHelper.ifPurchaseExpense(parentGrpCode))
                {
                    _gstAdjustmentTobeUpdated = true;
                }
            }
        }

        /// <summary>
        /// Validate full adjustment enforcement.
        /// </summary>
        private bool validEnforceFullAdjustment(AccEntryViewModel entry, out string error)
        {
            error = "";
            double totalZeroOverBillRef = 0;

            if (entry.BillRefs != null)
            {
                foreach (var refItem in entry.BillRefs)
                {
                    totalZeroOverBillRef += refItem.Value1;
                }
            }

            // Get transaction amount (VB: forceNegativeNum() - returns negative of positive value)
            double transAmount;
            // Debit rows compare as a negative amount and credit rows as positive, matching the
            // sign of allocated bill-reference values.
            if (string.Equals(entry.DC, "D", StringComparison.OrdinalIgnoreCase))
                transAmount = CommonFnc.forceNegative(entry.Debit > 0 ? entry.Debit : entry.Credit);
            else
                transAmount = Math.Abs(entry.Debit > 0 ? entry.Debit : entry.Credit);

            // Full adjustment check
            if (Constants.CompSettings.EnableFullAdj && !CommonFnc.equalNums(totalZeroOverBillRef, transAmount, -1))
            {
                error = $"Transaction amount not fully allocated. Account : {entry.AccountName} ; " +
                        $"Transaction Amt. : {CommonFnc.formatAmountWithDC(transAmount, 15, Constants.CompSettings.CurDecimal)} " +
                        $"and Allocated Amt. : {CommonFnc.formatAmountWithDC(totalZeroOverBillRef, 15, Constants.CompSettings.CurDecimal)}";
                return false;
            }

            return true;
        }

        /// <summary>
        /// Set default DC (Debit/Credit) for a row when user clicks Account column
        /// without selecting DC first. Mirrors VB.NET logic in accGrid_CellClick.
        /// </summary>
        public void setDefaultDCForRow(int row)
        {
            if (row < 0 || row >= Entries.Count) return;
            var currentEntry = Entries[row];

            // Only set default if DC is not already set
            if (!string.IsNullOrEmpty(currentEntry.DC)) return;

            string defaultDC = "";

            if (row == 0)
            {
                // First row: Debit for debit vouchers, Credit for credit vouchers, else Debit
                switch (_vchType)
                {
                    case EnumConstants.VchType.Payment:
                    case EnumConstants.VchType.Journal:
                    case EnumConstants.VchType.DebitNote:
                    case EnumConstants.VchType.Contra:
                        defaultDC = "D";
                        break;
                    case EnumConstants.VchType.Receipt:
                    case EnumConstants.VchType.CreditNote:
                        defaultDC = "C";
                        break;
                    default:
                        defaultDC = "D";
                        break;
                }
            }
            else
            {
                // Subsequent rows: balance with total debit/credit
                double debitRounded = Math.Round(TotalDebit, Constants.CompSettings.CurDecimal);
                double creditRounded = Math.Round(TotalCredit, Constants.CompSettings.CurDecimal);

                if (debitRounded > creditRounded)
                {
                    defaultDC = "C";
                }
                else if (creditRounded > debitRounded)
                {
                    defaultDC = "D";
                }
                else
                {
                    // Equal - no default needed
                    return;
                }
            }

            if (!string.IsNullOrEmpty(defaultDC))
            {
                currentEntry.DC = defaultDC;
                OnEntryChanged?.Invoke(this, row);
            }
        }

        /// <summary>
        /// Auto-fill remaining amount when user clicks wide-open debit/credit cell.
        /// Shows remaining amount in empty cell if the other side has a difference.
        /// </summary>
        private void autoFillRemainingAmount(int row)
        {
            if (row < 0 || row >= Entries.Count) return;

            var entry = Entries[row];
            double diff = TotalDebit - TotalCredit;

            // Only the side that reduces the difference is filled; e.g. Dr 1,000 and Cr 600 puts
            // 400 into an empty credit row.
            if (diff > 0 && string.Equals(entry.DC, "C", StringComparison.OrdinalIgnoreCase))
            {
                entry.Credit = Math.Round(diff, Constants.CompSettings.CurDecimal);
            }
            else if (diff < 0 && string.Equals(entry.DC, "D", StringComparison.OrdinalIgnoreCase))
            {
                entry.Debit = Math.Round(Math.Abs(diff), Constants.CompSettings.CurDecimal);
            }
            else return;

            OnEntryChanged?.Invoke(this, row);
            calculateTotals();
        }

        /// <summary>
        /// Set the DC of the next unfilled row so that it balances the voucher.
        /// </summary>
        private void autoBalanceNextRow()
        {
            // Find next unfilled row
            var nextRow = Entries.FirstOrDefault(e =>
                string.IsNullOrEmpty(e.AccountName) && e.Debit == 0 && e.Credit == 0);

            if (nextRow != null)
            {
                if (TotalDebit > TotalCredit)
                {
                    // Need credit - next row gets "C"
                    if (nextRow.DC != "C")
                    {
                        nextRow.DC = "C";
                        OnEntryChanged?.Invoke(this, Entries.IndexOf(nextRow));
                    }
                }
                else if (TotalCredit > TotalDebit)
                {
                    // Need debit - next row gets "D"
                    if (nextRow.DC != "D")
                    {
                        nextRow.DC = "D";
                        OnEntryChanged?.Invoke(this, Entries.IndexOf(nextRow));
                    }
                }
                else
                {
                    // Nothing entered yet: the first row gets the default DC for the vchType
                    if (TotalDebit == 0 && TotalCredit == 0 && Entries.IndexOf(nextRow) == 0)
                    {
                        string correctDC = "D";
                        if (_vchType == EnumConstants.VchType.Receipt || _vchType == EnumConstants.VchType.CreditNote) correctDC = "C";

                        if (nextRow.DC != correctDC)
                        {
                            nextRow.DC = correctDC;
                            OnEntryChanged?.Invoke(this, Entries.IndexOf(nextRow));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Handle grid row deletion - remove the row and append an empty one.
        /// </summary>
        public void grdEntries_MyRowDeleted(int rowNo)
        {
            if (rowNo < 0 || rowNo >= Entries.Count) return;

            var deletedEntry = Entries[rowNo];

            // Unsubscribe before removing to avoid dangling handlers
            deletedEntry.PropertyChanged -= Entry_PropertyChanged;
            Entries.RemoveAt(rowNo);

            // Append an empty row in place of the deleted one
            var newEntry = new AccEntryViewModel();
            newEntry.PropertyChanged += Entry_PropertyChanged;
            Entries.Add(newEntry);

            calculateTotals();
        }

        /// <summary>
        /// Validate the series name.
        /// Returns true if valid, false if not.
        /// </summary>
        public bool validateSeries()
        {
            return !string.IsNullOrWhiteSpace(SeriesName);
        }
    }
}
