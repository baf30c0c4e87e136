/*
 * Holds the values for a read-only screen that sets one purchase invoice as recorded in the books
 * beside its GSTR-2A and GSTR-2B entries, each exposed as a preformatted string property that
 * raises PropertyChanged. A caller constructs the view model, assigns NavigateBackAction, then
 * calls SetData with voucher codes. SetData resolves IGSTRepository and fills the book and 2A
 * fields through setDataInLabel. It then picks a party code for the filing frequency and fills the
 * 2B fields through setDataInLabelFor2B, which fills book fields only if the first step left them
 * empty. Failures surface as text in ErrorMessage or the status properties instead of propagating.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using Controller.Helpers;
using Controller.Interfaces;
using Controller.Registry;
using Presentation.Commands;
using Presentation.Helpers;
namespace Presentation.ViewModels;

public class frmCheckInvoiceIn2AViewModel : INotifyPropertyChanged
{
    public event PropertyChangedEventHandler PropertyChanged;
    /// <summary>
    /// CallerMemberName supplies prop only when it is omitted; every setter here passes nameof
    /// explicitly, so a renamed property still raises its own name.
    /// </summary>
    protected void onPropertyChanged([CallerMemberName] string prop = null)
        => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(prop));

    #region Properties
    /// <summary>
    /// Built once in the constructor, before any data is loaded, so the title and back button
    /// appear regardless of what SetData later does.
    /// </summary>
    public TopBarMenuMasterViewModel TopMenu { get; set; }

    private string _party;
    /// <summary>
    /// Assigned from the first repository record by either loader; the 2B loader writes it only
    /// when VoucherDateBooks is still empty after the 2A loader.
    /// </summary>
    public string Party { get => _party; set { _party = value; onPropertyChanged(nameof(Party)); } }

    private string _filingFrequency;
    public string FilingFrequency { get => _filingFrequency; set { _filingFrequency = value; onPropertyChanged(nameof(FilingFrequency)); } }

    private string _statusInGSTR2A;
    public string StatusInGSTR2A { get => _statusInGSTR2A; set { _statusInGSTR2A = value; onPropertyChanged(nameof(StatusInGSTR2A)); } }

    private string _filingStatusGSTR2A;
    public string FilingStatusGSTR2A { get => _filingStatusGSTR2A; set { _filingStatusGSTR2A = value; onPropertyChanged(nameof(FilingStatusGSTR2A)); } }

    private string _statusInGSTR2B;
    public string StatusInGSTR2B { get => _statusInGSTR2B; set { _statusInGSTR2B = value; onPropertyChanged(nameof(StatusInGSTR2B)); } }

    private string _itcStatusInBooks;
    public string ITCStatusInBooks { get => _itcStatusInBooks; set { _itcStatusInBooks = value; onPropertyChanged(nameof(ITCStatusInBooks)); } }

    /// <summary>
    /// The Books fields come from record 0 of a repository result; dates become "" for
    /// DateTime.MinValue and amounts use N2 formatting.
    /// </summary>
    private string _voucherDateBooks;
    public string VoucherDateBooks { get => _voucherDateBooks; set { _voucherDateBooks = value; onPropertyChanged(nameof(VoucherDateBooks)); } }

    private string _purBillDateBooks;
    public string PurBillDateBooks { get => _purBillDateBooks; set { _purBillDateBooks = value; onPropertyChanged(nameof(PurBillDateBooks)); } }

    private string _purBillNoBooks;
    public string PurBillNoBooks { get => _purBillNoBooks; set { _purBillNoBooks = value; onPropertyChanged(nameof(PurBillNoBooks)); } }

    private string _invoiceAmountBooks;
    public string InvoiceAmountBooks { get => _invoiceAmountBooks; set { _invoiceAmountBooks = value; onPropertyChanged(nameof(InvoiceAmountBooks)); } }

    private string _taxableAmountBooks;
    public string TaxableAmountBooks { get => _taxableAmountBooks; set { _taxableAmountBooks = value; onPropertyChanged(nameof(TaxableAmountBooks)); } }

    private string _igstAmountBooks;
    public string IGSTAmountBooks { get => _igstAmountBooks; set { _igstAmountBooks = value; onPropertyChanged(nameof(IGSTAmountBooks)); } }

    private string _cgstAmountBooks;
    public string CGSTAmountBooks { get => _cgstAmountBooks; set { _cgstAmountBooks = value; onPropertyChanged(nameof(CGSTAmountBooks)); } }

    private string _sgstAmountBooks;
    public string SGSTAmountBooks { get => _sgstAmountBooks; set { _sgstAmountBooks = value; onPropertyChanged(nameof(SGSTAmountBooks)); } }

    private string _cessAmountBooks;
    public string CessAmountBooks { get => _cessAmountBooks; set { _cessAmountBooks = value; onPropertyChanged(nameof(CessAmountBooks)); } }

    /// <summary>
    /// The GSTR2A fields are written only when the 2A lookup returns at least two records;
    /// otherwise they keep their previous values, which are null on a fresh instance.
    /// </summary>
    private string _voucherDateGSTR2A;
    public string VoucherDateGSTR2A { get => _voucherDateGSTR2A; set { _voucherDateGSTR2A = value; onPropertyChanged(nameof(VoucherDateGSTR2A)); } }

    private string _purBillDateGSTR2A;
    public string PurBillDateGSTR2A { get => _purBillDateGSTR2A; set { _purBillDateGSTR2A = value; onPropertyChanged(nameof(PurBillDateGSTR2A)); } }

    private string _purBillNoGSTR2A;
    public string PurBillNoGSTR2A { get => _purBillNoGSTR2A; set { _purBillNoGSTR2A = value; onPropertyChanged(nameof(PurBillNoGSTR2A)); } }

    private string _invoiceAmountGSTR2A;
    public string InvoiceAmountGSTR2A { get => _invoiceAmountGSTR2A; set { _invoiceAmountGSTR2A = value; onPropertyChanged(nameof(InvoiceAmountGSTR2A)); } }

    private string _taxableAmountGSTR2A;
    public string TaxableAmountGSTR2A { get => _taxableAmountGSTR2A; set { _taxableAmountGSTR2A = value; onPropertyChanged(nameof(TaxableAmountGSTR2A)); } }

    private string _igstAmountGSTR2A;
    public string IGSTAmountGSTR2A { get => _igstAmountGSTR2A; set { _igstAmountGSTR2A = value; onPropertyChanged(nameof(IGSTAmountGSTR2A)); } }

    private string _cgstAmountGSTR2A;
    public string CGSTAmountGSTR2A { get => _cgstAmountGSTR2A; set { _cgstAmountGSTR2A = value; onPropertyChanged(nameof(CGSTAmountGSTR2A)); } }

    private string _sgstAmountGSTR2A;
    public string SGSTAmountGSTR2A { get => _sgstAmountGSTR2A; set { _sgstAmountGSTR2A = value; onPropertyChanged(nameof(SGSTAmountGSTR2A)); } }

    private string _cessAmountGSTR2A;
    public string CessAmountGSTR2A { get => _cessAmountGSTR2A; set { _cessAmountGSTR2A = value; onPropertyChanged(nameof(CessAmountGSTR2A)); } }

    /// <summary>
    /// The GSTR2B fields follow the same rule, using record 1 of the 2B lookup.
    /// </summary>
    private string _voucherDateGSTR2B;
    public string VoucherDateGSTR2B { get => _voucherDateGSTR2B; set { _voucherDateGSTR2B = value; onPropertyChanged(nameof(VoucherDateGSTR2B)); } }

    private string _purBillDateGSTR2B;
    public string PurBillDateGSTR2B { get => _purBillDateGSTR2B; set { _purBillDateGSTR2B = value; onPropertyChanged(nameof(PurBillDateGSTR2B)); } }

    private string _purBillNoGSTR2B;
    public string PurBillNoGSTR2B { get => _purBillNoGSTR2B; set { _purBillNoGSTR2B = value; onPropertyChanged(nameof(PurBillNoGSTR2B)); } }

    private string _invoiceAmountGSTR2B;
    public string InvoiceAmountGSTR2B { get => _invoiceAmountGSTR2B; set { _invoiceAmountGSTR2B = value; onPropertyChanged(nameof(InvoiceAmountGSTR2B)); } }

    private string _taxableAmountGSTR2B;
    public string TaxableAmountGSTR2B { get => _taxableAmountGSTR2B; set { _taxableAmountGSTR2B = value; onPropertyChanged(nameof(TaxableAmountGSTR2B)); } }

    private string _igstAmountGSTR2B;
    public string IGSTAmountGSTR2B { get => _igstAmountGSTR2B; set { _igstAmountGSTR2B = value; onPropertyChanged(nameof(IGSTAmountGSTR2B)); } }

    private string _cgstAmountGSTR2B;
    public string CGSTAmountGSTR2B { get => _cgstAmountGSTR2B; set { _cgstAmountGSTR2B = value; onPropertyChanged(nameof(CGSTAmountGSTR2B)); } }

    private string _sgstAmountGSTR2B;
    public string SGSTAmountGSTR2B { get => _sgstAmountGSTR2B; set { _sgstAmountGSTR2B = value; onPropertyChanged(nameof(SGSTAmountGSTR2B)); } }

    private string _cessAmountGSTR2B;
    public string CessAmountGSTR2B { get => _cessAmountGSTR2B; set { _cessAmountGSTR2B = value; onPropertyChanged(nameof(CessAmountGSTR2B)); } }

    private string _errorMessage;
    /// <summary>
    /// Collects exception text from SetData and both loaders; the 2B loader appends instead of
    /// overwriting.
    /// </summary>
    public string ErrorMessage { get => _errorMessage; set { _errorMessage = value; onPropertyChanged(nameof(ErrorMessage)); } }
    #endregion

    public ICommand QuitCommand { get; }
    /// <summary>
    /// Set by the owner after construction; while it is null, both the back and quit commands do
    /// nothing.
    /// </summary>
    public Action NavigateBackAction { get; set; }

    public frmCheckInvoiceIn2AViewModel()
    {
        TopMenu = new TopBarMenuMasterViewModel
        {
            TitleText = "Invoice Details in GSTR 2A/2B",
            UsedForListing = false,
            StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
            BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
            SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
            BackCommand = new RelayCommand(backCommandExecute)
        };

        QuitCommand = new RelayCommand(quitExecute);
    }

    /// <summary>
    /// Entry point after construction. Example: SetData(0, 9, "AýB", 0) shows "A" as the books ITC
    /// status, looks up voucher 9 as a non-alteration, and, because partyCode is 0, takes the
    /// filing frequency from the party code the 2A loader returns.
    /// </summary>
    public void SetData(long vchCode, long prevYrVCode, string itcStatusStr, long partyCode)
    {
        try
        {
            // Resolved on each call; when the registry yields null the method stops before any
            // other property is touched.
            var gstRepo = ServiceRegistry.Resolve<IGSTRepository>();
            if (gstRepo == null)
            {
                ErrorMessage = "GST Repository not available.";
                return;
            }

            // A null string becomes "", and splitting "" yields one empty element, so index 0
            // always exists; only that first element is shown, and setDataInLabel may overwrite it
            // with the record's S5.
            string[] itcStatus = (itcStatusStr ?? "").Split('ý');
            ITCStatusInBooks = itcStatus.Length > 0 ? itcStatus[0] : "";

            // Must run before setDataInLabelFor2B, which reads VoucherDateBooks to decide whether
            // to fill the book fields itself. Returns 0 when nothing was found or an exception was
            // caught.
            long actualPartyCode = setDataInLabel(gstRepo, vchCode, prevYrVCode);
            // A nonzero caller-supplied party code wins; otherwise the L1 value of the first 2A
            // record is used, which may itself be 0.
            long partyCodeForFilingFreq = partyCode != 0 ? partyCode : actualPartyCode;

            long partyFlag = partyCodeForFilingFreq;
            FilingFrequency = MasterHelper.GetFilingFrequencyFromPartyCode(partyFlag);

            setDataInLabelFor2B(gstRepo, vchCode, prevYrVCode);
        }
        catch (Exception ex)
        {
            // Reached for failures outside the loaders, such as in
            // GetFilingFrequencyFromPartyCode; each loader catches its own exceptions, so a 2A
            // failure does not stop the 2B lookup.
            ErrorMessage = "Error: " + ex.Message;
        }
    }

    /// <summary>
    /// Queries getGSTR2ADet4VchCode and returns record 0's L1. Record 0 feeds the book side and
    /// record 1, when present, the 2A side; any further records are ignored.
    /// </summary>
    private long setDataInLabel(IGSTRepository gstRepo, long vchCode, long prevYrVCode)
    {
        try
        {
            // A positive vchCode is looked up directly with the alteration flag set; zero or
            // negative falls back to prevYrVCode. Example: vchCode 15 gives lookup 15 with true,
            // while vchCode 0 and prevYrVCode 9 give lookup 9 with false.
            bool isAlteration = vchCode > 0;
            long lookupVchCode = isAlteration ? vchCode : prevYrVCode;
            var results = gstRepo.getGSTR2ADet4VchCode(
                lookupVchCode,
                out bool isDataFound,
                out string errMsg,
                isAlteration,
                new System.Collections.Generic.List<object>()
            );

            // With no records, the repository's error text, if any, replaces "Not Found" and the
            // book fields stay unset, leaving them for the 2B loader.
            if (results.Count == 0)
            {
                StatusInGSTR2A = !string.IsNullOrEmpty(errMsg) ? errMsg : "Not Found";
                return 0;
            }

            var bookRecord = results[0];
            Party = bookRecord.S3 + " - " + bookRecord.S1;

            // Date2 is preferred; when it is DateTime.MinValue the voucher date falls back to
            // Date1, the same value shown as the bill date.
            VoucherDateBooks = formatDate(
                bookRecord.Date2 != DateTime.MinValue ? bookRecord.Date2 : bookRecord.Date1);
            PurBillDateBooks = formatDate(bookRecord.Date1);
            PurBillNoBooks = (bookRecord.S2 ?? "").Trim();
            InvoiceAmountBooks = formatAmount(bookRecord.D7);
            TaxableAmountBooks = formatAmount(bookRecord.D1);
            IGSTAmountBooks = formatAmount(bookRecord.D3);
            CGSTAmountBooks = formatAmount(bookRecord.D4);
            SGSTAmountBooks = formatAmount(bookRecord.D5);
            CessAmountBooks = formatAmount(bookRecord.D6);

            // A nonempty S5 on the book record overrides the status parsed from itcStatusStr in
            // SetData.
            if (!string.IsNullOrEmpty(bookRecord.S5))
            {
                ITCStatusInBooks = bookRecord.S5;
            }

            if (results.Count >= 2)
            {
                var gstr2ARecord = results[1];
                // Status reads "Found in " followed by record 1's S5.
                StatusInGSTR2A = "Found in " + gstr2ARecord.S5;
                FilingStatusGSTR2A = gstr2ARecord.S4 ?? "";

                // The 2A side shows no voucher date; it is cleared to "" instead of being left
                // null.
                VoucherDateGSTR2A = "";
                PurBillDateGSTR2A = formatDate(gstr2ARecord.Date1);
                PurBillNoGSTR2A = gstr2ARecord.S2 ?? "";
                InvoiceAmountGSTR2A = formatAmount(gstr2ARecord.D7);
                TaxableAmountGSTR2A = formatAmount(gstr2ARecord.D1);
                IGSTAmountGSTR2A = formatAmount(gstr2ARecord.D3);
                CGSTAmountGSTR2A = formatAmount(gstr2ARecord.D4);
                SGSTAmountGSTR2A = formatAmount(gstr2ARecord.D5);
                CessAmountGSTR2A = formatAmount(gstr2ARecord.D6);
            }
            else
            {
                // A single record means only the book side came back, so the status falls back to
                // the error text or "Not Found".
                StatusInGSTR2A = !string.IsNullOrEmpty(errMsg) ? errMsg : "Not Found";
            }

            return bookRecord.L1;
        }
        catch (Exception ex)
        {
            // Returning 0 here makes SetData use a party code of 0 unless the caller supplied a
            // nonzero one.
            ErrorMessage = "GSTR-2A Error: " + ex.Message;
            return 0;
        }
    }

    /// <summary>
    /// Uses the same lookup rule as setDataInLabel, but calls getGSTR2BDet4VchCode and writes the
    /// 2B fields. It returns nothing, so it never affects the party code.
    /// </summary>
    private void setDataInLabelFor2B(IGSTRepository gstRepo, long vchCode, long prevYrVCode)
    {
        try
        {
            bool isAlteration = vchCode > 0;
            long lookupVchCode = isAlteration ? vchCode : prevYrVCode;
            var results = gstRepo.getGSTR2BDet4VchCode(
                lookupVchCode,
                out bool isDataFound,
                out string errMsg,
                isAlteration,
                new System.Collections.Generic.List<object>()
            );

            if (results.Count == 0)
            {
                StatusInGSTR2B = !string.IsNullOrEmpty(errMsg) ? errMsg : "Not Found";
                return;
            }

            // Book fields are filled here only when VoucherDateBooks is still null or empty. That
            // also happens when the 2A record's chosen date was DateTime.MinValue, since
            // formatDate then produced "". Unlike the 2A loader, Date1 is used for both voucher
            // and bill date, and ITCStatusInBooks is not touched.
            if (string.IsNullOrEmpty(VoucherDateBooks))
            {
                var bookRecord = results[0];
                Party = bookRecord.S3 + " - " + bookRecord.S1;
                VoucherDateBooks = formatDate(bookRecord.Date1);
                PurBillDateBooks = formatDate(bookRecord.Date1);
                PurBillNoBooks = (bookRecord.S2 ?? "").Trim();
                InvoiceAmountBooks = formatAmount(bookRecord.D7);
                TaxableAmountBooks = formatAmount(bookRecord.D1);
                IGSTAmountBooks = formatAmount(bookRecord.D3);
                CGSTAmountBooks = formatAmount(bookRecord.D4);
                SGSTAmountBooks = formatAmount(bookRecord.D5);
                CessAmountBooks = formatAmount(bookRecord.D6);
            }

            // Checked after the book step, so a single 2B record still fills the book side when
            // needed.
            if (results.Count < 2)
            {
                StatusInGSTR2B = !string.IsNullOrEmpty(errMsg) ? errMsg : "Not Found";
                return;
            }

            var gstr2BRecord = results[1];
            StatusInGSTR2B = "Found in " + gstr2BRecord.S5;

            VoucherDateGSTR2B = "";
            PurBillDateGSTR2B = formatDate(gstr2BRecord.Date1);
            PurBillNoGSTR2B = gstr2BRecord.S2 ?? "";
            InvoiceAmountGSTR2B = formatAmount(gstr2BRecord.D7);
            TaxableAmountGSTR2B = formatAmount(gstr2BRecord.D1);
            IGSTAmountGSTR2B = formatAmount(gstr2BRecord.D3);
            CGSTAmountGSTR2B = formatAmount(gstr2BRecord.D4);
            SGSTAmountGSTR2B = formatAmount(gstr2BRecord.D5);
            CessAmountGSTR2B = formatAmount(gstr2BRecord.D6);
        }
        catch (Exception ex)
        {
            // Appends on a new line so an earlier 2A or SetData error stays visible next to this
            // one.
            if (!string.IsNullOrEmpty(ErrorMessage))
                ErrorMessage = ErrorMessage + "\nGSTR-2B Error: " + ex.Message;
            else
                ErrorMessage = "GSTR-2B Error: " + ex.Message;
        }
    }

    /// <summary>
    /// Back and quit behave the same; the command parameter is ignored.
    /// </summary>
    private void backCommandExecute(object obj)
    {
        NavigateBackAction?.Invoke();
    }

    private void quitExecute(object obj)
    {
        NavigateBackAction?.Invoke();
    }

    private string formatDate(DateTime dt)
    {
        // DateTime.MinValue stands for no date and shows as an empty string. Otherwise the format
        // is day-month-year with leading zeros, so day 5 of month 3 gives 05-03 followed by the
        // four-digit year.
        if (dt == DateTime.MinValue) return "";
        return dt.ToString("dd-MM-yyyy");
    }

    private string formatAmount(double amt)
    {
        // N2 follows the current culture's separators. Under en-US, 1234.5 gives 1,234.50 and 0
        // gives 0.00.
        return amt.ToString("N2");
    }
}
