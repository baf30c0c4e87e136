using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Interfaces;
using Controller.Registry;
using Presentation.Commands;
using Presentation.Helpers;
using Presentation.ViewModels;
using Presentation.Services;  
using System;
using System.Windows.Input;

namespace Presentation.ViewModels
{
    /// <summary>
    /// ViewModel for frmOrgSalePurcDet (Original Sale/Purc. Details)
    /// </summary>
    public class frmOrgSalePurcDetViewModel : ViewModelBase
    {
        #region Fields
        private int _vchType;
        private int _inputMode;
        private long _partyCode;
        private DateTime _returnDate;
        private bool _copyItemDetails;
        private long _vchSeriesCode;
        private OrgSalePurcDetDTO _udtInput;
        // temp variables
        private bool _tmpFound;
        private long _tmpVchCode;
        private int _vchYear;
        private DateTime _tmpVchDate;

        // Original voucher code pre-loaded through setData.
        // Used by ok() to detect whether the found voucher changed after the dialog opened.
        private long _originalVchCode;

        // Hidden amount fields
        private double _taxableAmtVal;
        private double _taxAmtVal;
        private double _taxAmt1Val;
        private double _schgAmtVal;
        private int _regType;
        #endregion

        #region Properties
        private string _titleText;
        public string TitleText
        {
            get => _titleText;
            set => SetProperty(ref _titleText, value);
        }

        private string _vchNo;
        public string VchNo
        {
            get => _vchNo;
            set => SetProperty(ref _vchNo, value);
        }

        private string _vchDate;
        public string VchDate
        {
            get => _vchDate;
            set => SetProperty(ref _vchDate, value);
        }

        private string _taxableAmt;
        public string TaxableAmt
        {
            get => _taxableAmt;
            set => SetProperty(ref _taxableAmt, value);
        }

        private string _taxAmt;
        public string TaxAmt
        {
            get => _taxAmt;
            set => SetProperty(ref _taxAmt, value);
        }

        private string _taxableAmtCaption;
        public string TaxableAmtCaption
        {
            get => _taxableAmtCaption;
            set => SetProperty(ref _taxableAmtCaption, value);
        }

        private string _igstCgstCaption;
        public string IgstCgstCaption
        {
            get => _igstCgstCaption;
            set => SetProperty(ref _igstCgstCaption, value);
        }

        private string _schgCaption;
        public string SchgCaption
        {
            get => _schgCaption;
            set => SetProperty(ref _schgCaption, value);
        }

        private string _schg;
        public string Schg
        {
            get => _schg;
            set => SetProperty(ref _schg, value);
        }

        private bool _isSgstVisible;
        public bool IsSgstVisible
        {
            get => _isSgstVisible;
            set => SetProperty(ref _isSgstVisible, value);
        }

        private bool _isAmountsVisible;
        public bool IsAmountsVisible
        {
            get => _isAmountsVisible;
            set => SetProperty(ref _isAmountsVisible, value);
        }

        private string _vchListButtonText;
        public string VchListButtonText
        {
            get => _vchListButtonText;
            set => SetProperty(ref _vchListButtonText, value);
        }

        private bool _isVchListVisible = true;
        public bool IsVchListVisible
        {
            get => _isVchListVisible;
            set => SetProperty(ref _isVchListVisible, value);
        }

        private string _saleType;
        public string SaleType
        {
            get => _saleType;
            set
            {
                if (SetProperty(ref _saleType, value))
                {
                    updateFieldsBasedOnSaleType();
                }
            }
        }
        #endregion

        #region Commands
        public ICommand SalesVchListCommand { get; }
        public ICommand OkCommand { get; }
        public ICommand CancelCommand { get; }
        public ICommand VchNoLostFocusCommand { get; }
        #endregion

        #region Events
        public event EventHandler<bool> RequestClose;
        public event Action<long, int, DateTime> RequestShowVchList;

        #endregion

        #region Constructor
        public frmOrgSalePurcDetViewModel()
        {
            // Initialize properties
            TitleText = "Original Sale Details";
            VchNo = "";
            VchDate = "";
            TaxableAmt = "0.00";
            TaxAmt = "0.00";
            Schg = "0.00";
            VchListButtonText = "Sales Vch. List";
            IsAmountsVisible = CompSettings.ApplicableGSTIndia;
            SaleType = "Local";

            // Default captions
            TaxableAmtCaption = "Sale Amt.";
            IgstCgstCaption = "IGST / CGST Tax Amt.";
            SchgCaption = "SGST Tax Amt.";
            IsSgstVisible = IsAmountsVisible;

            // Initialize temp variables
            _tmpFound = false;
            _tmpVchCode = 0;
            _vchYear = 0;
           
            // Initialize commands
            SalesVchListCommand = new RelayCommand(_ => showSalesVchList());
            OkCommand = new RelayCommand(_ => ok());
            CancelCommand = new RelayCommand(_ => cancel());
            VchNoLostFocusCommand = new RelayCommand(_ => vchNoLostFocus());
        }
        #endregion

        #region Dialog Host Properties

        private bool _isNestedPopupOpen;
        public bool IsNestedPopupOpen
        {
            get => _isNestedPopupOpen;
            set => SetProperty(ref _isNestedPopupOpen, value);
        }

        private object _currentPopupPage;
        public object CurrentPopupPage
        {
            get => _currentPopupPage;
            set => SetProperty(ref _currentPopupPage, value);
        }

        private string _popupTitle;
        public string PopupTitle
        {
            get => _popupTitle;
            set => SetProperty(ref _popupTitle, value);
        }

        public void OpenNestedPopup(object page, string title = "")
        {
            PopupTitle = title;
            CurrentPopupPage = page;
            IsNestedPopupOpen = true;
        }

        public void CloseNestedPopup()
        {
            IsNestedPopupOpen = false;
            CurrentPopupPage = null;
            PopupTitle = "";
        }

        #endregion
        #region Command Handlers
        private void showSalesVchList()
        {
            int searchVchType = getOriginalVchType();
            RequestShowVchList?.Invoke(_partyCode, searchVchType, _returnDate);
        }

        public void OnVoucherSelected(string vchNo, long vchCode, DateTime vchDate)
        {
            if (string.IsNullOrWhiteSpace(vchNo))
                return;

            VchNo = vchNo;
            _tmpFound = true;
            _tmpVchCode = vchCode;
            _tmpVchDate = vchDate;
            // Financial year starts in April. For example 15-Mar-2024 gives year 2023, and
            // 10-Apr-2024 gives 2024.
            _vchYear = vchDate.Month >= 4 ? vchDate.Year : vchDate.Year - 1;

            // The voucher picked from the list is taken as found without
            // checkVchNo4SalePurcRetValidation or the temporary-voucher check, until Ok runs.
            loadVoucherDetails();
        }

        private void ok()
        {
            // ── Step 0: Temporary-voucher intercept ──────────────────────────────────
            // If the original voucher is a temporary invoice, or the user typed a
            // "Temp-…" placeholder, block the flow and ask them to reconcile first.
            if (handleTemporaryVoucher())
                return;

            // ── Step 1: Voucher-number + tmpFound consistency check ──────────────────
            //   • SalesBillDetInSalesRet / PurcBillDetInPurcRet setting governs whether
            //     a missing voucher is an error that blocks OK.
            //   • If the setting does not apply, a voucher that is not found is allowed.
            bool continueProcess = true;

            // This block runs only when no voucher has been found yet. A voucher found earlier
            // skips re-validation here.
            if (!_tmpFound)
            {
                bool setAppliesToReturns =
                    (_vchType == (int)VoucherConstants.SALE_RETURN    && CompSettings.SalesBillDetInSalesRet) ||
                    (_vchType == (int)VoucherConstants.PURCHASE_RETURN && CompSettings.PurcBillDetInPurcRet);

                // If a voucher number was typed but not yet validated, validate now.
                if (setAppliesToReturns && !string.IsNullOrWhiteSpace(VchNo))
                    validateVoucherNo();

                // validateVoucherNo may have set _tmpFound, so it is read again here rather than
                // reusing the earlier value.
                if (!_tmpFound && setAppliesToReturns)
                {
                    PopupService.Instance.ShowWarning("Invalid Data !", "Voucher No. does not exist.");
                    continueProcess = false;
                }
            }

            if (!continueProcess)
                return;

            // ── Step 2: Series invariance check ──────────────────────────────────────
            // If the found voucher's series differs from the one this voucher was opened
            // under, warn the user and let them decide whether to continue.
            if (_tmpFound && _tmpVchCode > 0)
            {
                try
                {
                    var invoice = ServiceRegistry.Resolve<IInvoiceRepository>();
                    long foundSeriesCode = invoice.getVchSeriesCodeFromVchCode(_tmpVchCode, _vchYear);
                    // A code of 0 on either side skips the series comparison, so a missing series
                    // never prompts.
                    if (foundSeriesCode > 0 && _vchSeriesCode > 0)
                    {
                        var masterService = ServiceRegistry.Resolve<Controller.Services.MasterService>();
                        // Resolve the series names of both codes via MasterService.
                        string foundSeriesName  = CommonFnc.masterName2Series(masterService.MasterCode2Name(foundSeriesCode));
                        string calledSeriesName = CommonFnc.masterName2Series(masterService.MasterCode2Name(_vchSeriesCode));

                        // Series are compared by resolved name, ignoring case, not by code. Two
                        // codes with the same series name do not prompt.
                        if (!string.Equals(foundSeriesName, calledSeriesName, StringComparison.OrdinalIgnoreCase))
                        {
                            if (!PopupService.Instance.AskYesNo(
                                    $"Specified voucher number for this party belongs to series - {foundSeriesName}. Would you like to continue?",
                                    "Confirm"))
                            {
                                // Answering No leaves the dialog open with its state unchanged,
                                // and no RequestClose is raised.
                                return;
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    // Non-fatal – continue without blocking
                }
            }

            // ── Step 3: Ask whether to copy item details ─────────────────────────────
            //   • Found and inputMode ≠ 2 → ask "Do you want to copy Voucher Item Details?"
            //   • Found, inputMode = 2 and a different voucher than the pre-loaded one → copy
            //   • Otherwise → never copy
            if (_tmpFound && _inputMode != 2)
            {
                _copyItemDetails = PopupService.Instance.AskYesNo(
                    "Do you want to copy Voucher Item Details?",
                    "Copy Item details !");
            }
            else if (_tmpFound && _inputMode == 2 && _originalVchCode > 0 && _tmpVchCode != _originalVchCode)
            {
                // inputMode == 2: always copy when a different voucher was supplied.
                _copyItemDetails = true;
            }
            else
            {
                _copyItemDetails = false;
            }

            // The bool passed with RequestClose carries the copy-items decision. Cancel always
            // passes false.
            RequestClose?.Invoke(this, _copyItemDetails);
        }

        private void cancel()
        {
            RequestClose?.Invoke(this, false);
        }

        private void vchNoLostFocus()
        {
            if (!string.IsNullOrWhiteSpace(VchNo))
            {
                validateVoucherNo();
            }
        }
        #endregion

        #region Business Logic
        private void updateFieldsBasedOnSaleType()
        {
            // Any value other than "Central", including "Local", is treated as the CGST/SGST
            // layout.
            if (SaleType == "Central")
            {
                // CE: Show IGST
                IgstCgstCaption = "IGST Tax Amt.";
                IsSgstVisible = false;
            }
            else
            {
                // State or Inter-State: Show CGST
                IgstCgstCaption = "CGST Tax Amt.";
                IsSgstVisible = IsAmountsVisible;
            }
        }

        /// <summary>
        /// Bound to the VchNo TextBox LostFocus event.
        /// Looks up the typed voucher number and loads its details when found.
        /// </summary>
        public bool validateVoucherNo()
        {
            // Step 0: Zero out amount fields before validation
            zeroAmountFields();

            // Step 1: if no voucher number, nothing to validate
            if (string.IsNullOrWhiteSpace(VchNo))
            {
                return true;
            }

            // Step 2: Reset temp state before validation
            _tmpFound = false;
            _tmpVchCode = 0;
            _vchYear = 0;

            // Step 3: SP-backed validation
            _tmpFound = checkVchNo4SalePurcRetValidation();

            // Step 4: Temporary-voucher intercept.
            // Catches temp vouchers found by checkVchNo4SalePurcRetValidation as well as
            // typed "Temp-…" values. Skipped for sale vouchers.
            if (_vchType != (int)VoucherConstants.SALE && handleTemporaryVoucher())
                return true;

            // Step 5: Handle result
            if (_tmpFound)
            {
                completeVoucherValidation();
                return true;
            }

            // Voucher was NOT found — decide whether the
            // SalesBillDetInSalesRet / PurcBillDetInPurcRet setting is in effect.
            bool setAppliesToReturns =
                (_vchType == (int)VoucherConstants.SALE_RETURN    && CompSettings.SalesBillDetInSalesRet) ||
                (_vchType == (int)VoucherConstants.PURCHASE_RETURN && CompSettings.PurcBillDetInPurcRet);

            if (setAppliesToReturns)
            {
                // Asks "Would you like to continue?" — Yes keeps the typed VchNo;
                // No clears the box.
                PopupService.Instance.ShowMessage(
                    MessageBoxType.Warning,
                    "Voucher Not Found!",
                    "Voucher No. does not exist. Would you like to continue?",
                    "Yes",
                    "No",
                    () =>
                    {
                        // User clicked "Yes" — treat manual entry as valid.
                        resetVoucherDetails();
                    },
                    () =>
                    {
                        // User clicked "No" — clear the typed voucher number.
                        VchNo = "";
                    });
                // Returns false straight away. The Yes/No answer arrives later through the
                // callbacks, so the return value does not show the user's choice.
                return false;
            }

            // Setting not in effect: for GST returns ask whether to continue.
            if (CompSettings.ApplicableGSTIndia && (_vchType == (int)VoucherConstants.SALE_RETURN || _vchType == (int)VoucherConstants.PURCHASE_RETURN))
            {
                PopupService.Instance.ShowMessage(
                    MessageBoxType.Warning,
                    "Original Voucher No. Not Found!",
                    "Original Vch. No. does not exist. Do you want to continue?",
                    "Yes",
                    "No",
                    () => { resetVoucherDetails(); },
                    () => { VchNo = ""; });
                return false;
            }

            // Otherwise a voucher that is not found does not block.
            return true;
        }

        /// <summary>
        /// Temporary-voucher intercept used at the top of ok() and validateVoucherNo().
        ///
        /// When a voucher code is known, the repository decides whether it is a temporary
        /// voucher; otherwise a typed voucher number starting with "Temp-" counts as one.
        /// A temporary voucher clears the entry, shows a warning and then opens the
        /// same-series reconcile form.
        ///
        /// Caller treats a TRUE return as "block the caller — don't continue as if the
        /// voucher was found / validated normally".
        /// </summary>
        private bool handleTemporaryVoucher()
        {
            bool isTemp = false;

            // Signal 1: the found voucher itself is a temp invoice.
            if (_tmpVchCode != 0)
            {
                isTemp = ServiceRegistry
                    .Resolve<IMasterServiceRepository>()
                    .isTempVoucher(_tmpVchCode);
            }
            // Signal 2: the user manually typed a "Temp-…" placeholder.
            else if (!string.IsNullOrWhiteSpace(VchNo)
                && VchNo.Trim().StartsWith("Temp-", StringComparison.OrdinalIgnoreCase))
            {
                isTemp = true;
            }

            if (!isTemp)
                return false;

            string caption = CommonFnc.vchType2FullName(_vchType, 0, false);

            // Clear the typed/derived values so the user cannot proceed until they
            // re-enter a real voucher number after reconciling.
            VchNo                = "";
            _tmpFound            = false;
            _tmpVchCode          = 0;

            PopupService.Instance.ShowWarning(
                "Temporary Voucher !",
                caption + " cannot be created against a Temporary Invoice. Click ‘OK’ to proceed.",
                () => SameSeriesReconcileFormLauncher.ShowAsync(0));

            return true;
        }

        /// <summary>
        /// Looks up the typed voucher number for this series, voucher type and party.
        /// On success stores the found voucher code, date and financial year.
        /// </summary>
        private bool checkVchNo4SalePurcRetValidation()
        {
            try
            {
                var invoiceRepo = ServiceRegistry.Resolve<IInvoiceRepository>();
                if (invoiceRepo == null)
                    return false;

                long foundVchCode = 0;
                DateTime foundVchDate = DateTime.MinValue;
                string foundVchSeries = "";
                string extraCondition = "";

                bool result = invoiceRepo.checkVchNo4SalePurcRetValidation(
                    _vchSeriesCode,
                    VchNo.Trim(),
                    _vchType,
                    _partyCode,
                    ref foundVchCode,
                    ref foundVchDate,
                    ref foundVchSeries,
                    ref extraCondition);

                if (result)
                {
                    _tmpVchCode = foundVchCode;
                    _tmpVchDate = foundVchDate;
                    // Same April-based financial year rule as in OnVoucherSelected.
                    _vchYear = foundVchDate.Month >= 4
                        ? foundVchDate.Year
                        : foundVchDate.Year - 1;
                }

                return result;
            }
            catch (Exception)
            {
                // Non-fatal: treat as "not found" if the SP fails.
                return false;
            }
        }

        /// <summary>
        /// Loads the voucher details once the voucher has been found.
        /// </summary>
        private void completeVoucherValidation()
        {
            if (_tmpFound)
            {
                loadVoucherDetails();
            }
        }

        /// <summary>
        /// Loads voucher details (date + amounts) into properties after tmpFound is TRUE.
        /// Date always loaded; amount fields loaded only if gstParty = TRUE.
        /// </summary>
        private void loadVoucherDetails()
        {
            // Date is ALWAYS loaded
            VchDate = _tmpVchDate.ToString("dd-MM-yyyy");

            // Amounts are loaded ONLY if gstParty = TRUE (IsAmountsVisible)
            if (!IsAmountsVisible)
                return;

            double taxableAmtVal = 0;
            double taxAmtVal = 0;
            double taxAmt1Val = 0;
            double taxAmt2Val = 0;
            double schgAmtVal = 0;
            double cessAmtVal = 0;
            // grpUnder goes in as 14 for purchase returns or 13 otherwise. It is passed by ref,
            // and the value that comes back picks the GST layout below.
            int grpUnder = (_vchType == (int)VoucherConstants.PURCHASE_RETURN)
                ? 14
                : 13;

            try
            {
                var invSvc = ServiceRegistry.Resolve<IInvoiceRepository>();
                if (invSvc != null)
                    invSvc.getSaleAndTaxAmt4GSTINDIA(
                        _tmpVchCode,
                        ref taxableAmtVal,
                        ref taxAmtVal,
                        ref taxAmt1Val,
                        ref taxAmt2Val,
                        ref grpUnder,
                        ref schgAmtVal,
                        ref cessAmtVal);
            }
            catch (Exception)
            {
                // Swallow exceptions – default to 0
            }

            // Assign to backing fields
            _taxableAmtVal = taxableAmtVal;
            // Surcharge and cess are stored together. For example 5.00 + 1.50 gives 6.50.
            _schgAmtVal = schgAmtVal + cessAmtVal;   // chargeAmt + cessAmt

            TaxableAmt = _taxableAmtVal.ToString("N2");

            // Handle GST type display
            if (grpUnder == 0) // CGST + SGST (InState)
            {
                IgstCgstCaption = "CGST Tax Amt.";
                IsSgstVisible = true;
            }
            else // IGST present (InterState or Central)
            {
                IgstCgstCaption = "IGST Tax Amt.";
                IsSgstVisible = false;
            }

            if (IsSgstVisible) // InState: taxAmtVal = total tax; taxAmt2Val = SGST
            {
                double sgstAmt = taxAmt2Val;
                // taxAmtVal holds the total tax in-state. For example a total of 18.00 with SGST
                // 9.00 gives CGST 9.00.
                double cgstAmt = taxAmtVal - sgstAmt;

                _taxAmtVal  = cgstAmt;   // CGST (first) amount
                _taxAmt1Val = sgstAmt;   // SGST (second) amount

                TaxAmt  = cgstAmt.ToString("N2");
                Schg    = sgstAmt.ToString("N2");
            }
            else // Central / InterState: taxAmtVal = IGST amount
            {
                _taxAmtVal  = taxAmtVal;
                _taxAmt1Val = 0;

                TaxAmt  = taxAmtVal.ToString("N2");
                Schg    = "0.00";
            }
        }

        /// <summary>
        /// Sets the voucher type and updates title.
        /// </summary>
        public void setVchType(int vchType)
        {
            _vchType = vchType;
            
            if (vchType == (int)VoucherConstants.PURCHASE_RETURN)
            {
                TitleText = "Original Purchase Details";
                TaxableAmtCaption = "Purchase Amt.";
                VchListButtonText = "Purc Vch. List";
            }
            else
            {
                TitleText = "Original Sale Details";
                TaxableAmtCaption = "Sale Amt.";
                VchListButtonText = "Sales Vch. List";
            }
            
            // Hide Sales/Purc Vch. List button if neither bill-details setting is on
            IsVchListVisible = (CompSettings.PurcBillDetInPurcRet || CompSettings.SalesBillDetInSalesRet);
        }

        /// <summary>
        /// Sets the party code.
        /// </summary>
        public void setPartyCode(long partyCode)
        {
            _partyCode = partyCode;
        }

        /// <summary>
        /// Sets input mode.
        /// </summary>
        public void setInputMode(int inputMode)
        {
            _inputMode = inputMode;
        }

        /// <summary>
        /// Sets the return date.
        /// </summary>
        public void setReturnDate(DateTime returnDate)
        {
            _returnDate = returnDate;
            VchDate = returnDate.ToString("dd-MM-yyyy");
        }

        /// <summary>
        /// Sets the SaleType property (Local/State/Central) to trigger UI updates.
        /// </summary>
        /// <param name="type">Sale type string.</param>
        public void setSaleType(string type)
        {
            SaleType = type;
        }

        /// <summary>
        /// Sets the series code associated with this voucher input.
        /// </summary>
        public void setVchSeriesCode(long vchSeriesCode)
        {
            _vchSeriesCode = vchSeriesCode;
        }

        /// <summary>
        /// Sets the input DTO (pre-fill from OrgSalePurcDetDTO).
        /// </summary>
        public bool setData(OrgSalePurcDetDTO p_udtData)
        {
            if (p_udtData == null) return false;

            _udtInput = p_udtData;

            VchNo = _udtInput.VchNo ?? string.Empty;
            if (_udtInput.VchDate != DateTime.MinValue)
            {
                // Dates in 1900 or earlier are treated as unset, so VchDate keeps its previous
                // text.
                if (_udtInput.VchDate.Year > 1900)
                {
                    VchDate = _udtInput.VchDate.ToString("dd-MM-yyyy");
                    _tmpVchDate = _udtInput.VchDate;
                }
            }

            _taxableAmtVal = (double)_udtInput.TaxableAmt;
            _taxAmtVal = (double)_udtInput.TaxAmt;
            _taxAmt1Val = (double)_udtInput.TaxAmt1;
            _schgAmtVal = (double)_udtInput.SchgAmt;
            _regType = _udtInput.RegType;

            if (IsAmountsVisible)
            {
                TaxableAmt = _taxableAmtVal.ToString("N2");
                TaxAmt = _taxAmtVal.ToString("N2");
                Schg = (IsSgstVisible ? _taxAmt1Val : 0).ToString("N2");
            }

            _tmpFound = _udtInput.tmpFound;
            _tmpVchCode = _udtInput.tmpVchCode;
            // Record which voucher (if any) was pre-loaded so ok() can detect user changes.
            _originalVchCode = _udtInput.tmpVchCode;
            // Runs even when VchDate was rejected above. For example DateTime.MinValue (January,
            // year 1) gives year 0.
            _vchYear = _udtInput.VchDate.Month >= 4 ? _udtInput.VchDate.Year : _udtInput.VchDate.Year - 1;

            // If the returned DTO has 0 values but a valid voucher is marked found, load automatically
            if (_taxableAmtVal == 0 && _taxAmtVal == 0 && _taxAmt1Val == 0 && _schgAmtVal == 0 && _tmpVchCode > 0 && IsAmountsVisible)
            {
                loadVoucherDetails();
            }

            return true;
        }

        /// <summary>
        /// Returns the populated OrgSalePurcDetDTO.
        /// </summary>
        public OrgSalePurcDetDTO getData()
        {
            return new OrgSalePurcDetDTO
            {
                VchNo = VchNo ?? string.Empty,
                VchDate = _tmpVchDate,
                TaxableAmt = (decimal)_taxableAmtVal,
                TaxAmt = (decimal)_taxAmtVal,
                TaxAmt1 = (decimal)_taxAmt1Val,
                SchgAmt = (decimal)_schgAmtVal,
                tmpVchCode = (int)_tmpVchCode,
                tmpFound = _tmpFound,
                RegType = _regType
            };
        }

        /// <summary>
        /// Gets the voucher code of the found original voucher.
        /// </summary>
        public long getFoundVchCode()
        {
            return _tmpVchCode;
        }

        /// <summary>
        /// Checks if a voucher was found.
        /// </summary>
        public bool isVoucherFound()
        {
            return _tmpFound;
        }

        /// <summary>
        /// Gets the financial year of the found voucher.
        /// </summary>
        public int getVchYear()
        {
            return _vchYear;
        }

        /// <summary>
        /// Gets the voucher type.
        /// </summary>
        public int getVchType()
        {
            return _vchType;
        }

        /// <summary>
        /// Gets the original voucher type for the list (opposite of return voucher type).
        /// </summary>
        public int getOriginalVchType()
        {
            return _vchType == (int)VoucherConstants.PURCHASE_RETURN ? (int)VoucherConstants.PURCHASE : (int)VoucherConstants.SALE;
        }

        /// <summary>
        /// Zeroes out all hidden amount fields.
        /// </summary>
        private void zeroAmountFields()
        {
            _taxableAmtVal = 0;
            _taxAmtVal = 0;
            _taxAmt1Val = 0;
            _schgAmtVal = 0;

            if (IsAmountsVisible)
            {
                TaxableAmt = "0.00";
                TaxAmt = "0.00";
                Schg = "0.00";
            }
        }

        /// <summary>
        /// Resets voucher details (date & amounts) to defaults.
        /// </summary>
        private void resetVoucherDetails()
        {
            _tmpFound = false;
            _tmpVchCode = 0;
            _vchYear = 0;
            _tmpVchDate = DateTime.MinValue;
            // After a manual entry is accepted, the shown date becomes the financial-year start.
            // _tmpVchDate stays MinValue, and getData returns that.
            VchDate = Controller.Helpers.CommonFnc.getFinancialYearStartDate().ToString("dd-MM-yyyy");

            TaxableAmt = "0.00";
            TaxAmt = "0.00";
            Schg = "0.00";
        }
        #endregion
    }
}
