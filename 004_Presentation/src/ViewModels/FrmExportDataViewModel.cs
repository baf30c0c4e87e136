/*
 * Gathers the user's choices for a voucher data export: which voucher types to include, a series
 * for each, a voucher-date or entry-date range, an output file and whether to zip it.
 * writeData2Object validates these choices into a shared XMLVchExportInfoDTO, and
 * InvoiceService.exportVchData2XML then does the export. On construction the voucher rows are
 * built, each series defaults to "Select", and loadVars restores the previously saved choices;
 * after a successful export writeConfigData saves them back. The export runs on the UI dispatcher,
 * and its progress callback pumps the dispatcher and polls the Esc key so the user can set the
 * DTO's abort flag. Zipping happens afterwards: the written DAT file is compressed and then
 * deleted.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Controller;
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Services;
using Presentation.Commands;
using Presentation.Helpers;
using Presentation.Services;
using Presentation.ViewModels;

namespace Presentation.ViewModels
{
    public class FrmExportDataViewModel : ViewModelBase
    {
        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

        /// <summary>
        /// Initial text of every series box. A checked row still showing it must resolve to a
        /// non-zero series code in writeData2Object, or the export stops with "Invalid Series".
        /// </summary>
        private const string PLACEHOLDER_SELECT = "Select";
        /// <summary>
        /// Series text meaning every series of a voucher type. writeData2Object accepts it,
        /// ignoring case, even though its series code is 0; loadVars writes it back when a saved
        /// series code is 0 or when a type has more than one series.
        /// </summary>
        private const string ALL_VCH_SERIES = "--ALL--";

        /// <summary>
        /// Pairs a numeric voucher type with delegates that read and write that type's checkbox and
        /// series properties. Loops can then handle all types uniformly while still going through
        /// the property setters, so change notification and refreshSelectAll still fire.
        /// </summary>
        private sealed class VchRow
        {
            public int VchType;
            public Func<bool> GetChecked;
            public Action<bool> SetChecked;
            public Func<string> GetSeries;
            public Action<string> SetSeries;
            public bool IsStockTransfer => VchType == VoucherConstants.STOCK_TRANSFER;
        }

        private bool _saleQuotation;
        /// <summary>
        /// Each voucher checkbox setter calls refreshSelectAll only when the value actually
        /// changes, so the "select all" box follows the individual boxes.
        /// </summary>
        public bool SaleQuotation
        {
            get => _saleQuotation;
            set { if (SetProperty(ref _saleQuotation, value)) refreshSelectAll(); }
        }

        private bool _purcQuotation;
        public bool PurcQuotation
        {
            get => _purcQuotation;
            set { if (SetProperty(ref _purcQuotation, value)) refreshSelectAll(); }
        }

        private bool _saleOrder;
        public bool SaleOrder
        {
            get => _saleOrder;
            set { if (SetProperty(ref _saleOrder, value)) refreshSelectAll(); }
        }

        private bool _purcOrder;
        public bool PurcOrder
        {
            get => _purcOrder;
            set { if (SetProperty(ref _purcOrder, value)) refreshSelectAll(); }
        }

        private bool _sales;
        public bool Sales
        {
            get => _sales;
            set { if (SetProperty(ref _sales, value)) refreshSelectAll(); }
        }

        private bool _salesReturn;
        public bool SalesReturn
        {
            get => _salesReturn;
            set { if (SetProperty(ref _salesReturn, value)) refreshSelectAll(); }
        }

        private bool _purchase;
        public bool Purchase
        {
            get => _purchase;
            set { if (SetProperty(ref _purchase, value)) refreshSelectAll(); }
        }

        private bool _purchaseReturn;
        public bool PurchaseReturn
        {
            get => _purchaseReturn;
            set { if (SetProperty(ref _purchaseReturn, value)) refreshSelectAll(); }
        }

        private bool _payment;
        public bool Payment
        {
            get => _payment;
            set { if (SetProperty(ref _payment, value)) refreshSelectAll(); }
        }

        private bool _receipt;
        public bool Receipt
        {
            get => _receipt;
            set { if (SetProperty(ref _receipt, value)) refreshSelectAll(); }
        }

        private bool _contra;
        public bool Contra
        {
            get => _contra;
            set { if (SetProperty(ref _contra, value)) refreshSelectAll(); }
        }

        private bool _journal;
        public bool Journal
        {
            get => _journal;
            set { if (SetProperty(ref _journal, value)) refreshSelectAll(); }
        }

        private bool _creditNote;
        public bool CreditNote
        {
            get => _creditNote;
            set { if (SetProperty(ref _creditNote, value)) refreshSelectAll(); }
        }

        private bool _debitNote;
        public bool DebitNote
        {
            get => _debitNote;
            set { if (SetProperty(ref _debitNote, value)) refreshSelectAll(); }
        }

        private bool _materialIssue;
        public bool MaterialIssue
        {
            get => _materialIssue;
            set { if (SetProperty(ref _materialIssue, value)) refreshSelectAll(); }
        }

        private bool _materialReceipt;
        public bool MaterialReceipt
        {
            get => _materialReceipt;
            set { if (SetProperty(ref _materialReceipt, value)) refreshSelectAll(); }
        }

        private bool _stockTransfer;
        public bool StockTransfer
        {
            get => _stockTransfer;
            set { if (SetProperty(ref _stockTransfer, value)) refreshSelectAll(); }
        }

        private bool _stockJournal;
        public bool StockJournal
        {
            get => _stockJournal;
            set { if (SetProperty(ref _stockJournal, value)) refreshSelectAll(); }
        }

        private string _saleQuotationSeries;
        /// <summary>
        /// Series properties hold free text from the view; writeData2Object and writeConfigData
        /// turn them into series codes through MasterHelper.
        /// </summary>
        public string SaleQuotationSeries { get => _saleQuotationSeries; set => SetProperty(ref _saleQuotationSeries, value); }

        private string _purcQuotationSeries;
        public string PurcQuotationSeries { get => _purcQuotationSeries; set => SetProperty(ref _purcQuotationSeries, value); }

        private string _saleOrderSeries;
        public string SaleOrderSeries { get => _saleOrderSeries; set => SetProperty(ref _saleOrderSeries, value); }

        private string _purcOrderSeries;
        public string PurcOrderSeries { get => _purcOrderSeries; set => SetProperty(ref _purcOrderSeries, value); }

        private string _salesSeries;
        public string SalesSeries { get => _salesSeries; set => SetProperty(ref _salesSeries, value); }

        private string _salesReturnSeries;
        public string SalesReturnSeries { get => _salesReturnSeries; set => SetProperty(ref _salesReturnSeries, value); }

        private string _purchaseSeries;
        public string PurchaseSeries { get => _purchaseSeries; set => SetProperty(ref _purchaseSeries, value); }

        private string _purchaseReturnSeries;
        public string PurchaseReturnSeries { get => _purchaseReturnSeries; set => SetProperty(ref _purchaseReturnSeries, value); }

        private string _paymentSeries;
        public string PaymentSeries { get => _paymentSeries; set => SetProperty(ref _paymentSeries, value); }

        private string _receiptSeries;
        public string ReceiptSeries { get => _receiptSeries; set => SetProperty(ref _receiptSeries, value); }

        private string _contraSeries;
        public string ContraSeries { get => _contraSeries; set => SetProperty(ref _contraSeries, value); }

        private string _journalSeries;
        public string JournalSeries { get => _journalSeries; set => SetProperty(ref _journalSeries, value); }

        private string _creditNoteSeries;
        public string CreditNoteSeries { get => _creditNoteSeries; set => SetProperty(ref _creditNoteSeries, value); }

        private string _debitNoteSeries;
        public string DebitNoteSeries { get => _debitNoteSeries; set => SetProperty(ref _debitNoteSeries, value); }

        private string _materialIssueSeries;
        public string MaterialIssueSeries { get => _materialIssueSeries; set => SetProperty(ref _materialIssueSeries, value); }

        private string _materialReceiptSeries;
        public string MaterialReceiptSeries { get => _materialReceiptSeries; set => SetProperty(ref _materialReceiptSeries, value); }

        private string _stockTransferSeries;
        public string StockTransferSeries { get => _stockTransferSeries; set => SetProperty(ref _stockTransferSeries, value); }

        private string _stockJournalSeries;
        public string StockJournalSeries { get => _stockJournalSeries; set => SetProperty(ref _stockJournalSeries, value); }

        private bool _voucherDateEnabled;
        /// <summary>
        /// Together with EntryDateEnabled, keeps exactly one date mode on when changed through the
        /// setters. Setting this true forces the entry mode off; setting it false while entry mode
        /// is already off turns entry mode on. The recursive call stops because the other setter
        /// sees its own value unchanged or finds this flag still in the state it expects.
        /// </summary>
        public bool VoucherDateEnabled
        {
            get => _voucherDateEnabled;
            set
            {
                if (!SetProperty(ref _voucherDateEnabled, value)) return;
                if (value) EntryDateEnabled = false;
                else if (!_entryDateEnabled) EntryDateEnabled = true;
            }
        }

        private bool _entryDateEnabled;
        public bool EntryDateEnabled
        {
            get => _entryDateEnabled;
            set
            {
                if (!SetProperty(ref _entryDateEnabled, value)) return;
                if (value) VoucherDateEnabled = false;
                else if (!_voucherDateEnabled) VoucherDateEnabled = true;
            }
        }

        private bool _vchCreated;
        /// <summary>
        /// Only read in entry-date mode, where at least one of VchCreated and VchModified must be
        /// set.
        /// </summary>
        public bool VchCreated
        {
            get => _vchCreated;
            set => SetProperty(ref _vchCreated, value);
        }

        private bool _vchModified;
        public bool VchModified
        {
            get => _vchModified;
            set => SetProperty(ref _vchModified, value);
        }

        private bool _exportMastersAlso;
        public bool ExportMastersAlso
        {
            get => _exportMastersAlso;
            set => SetProperty(ref _exportMastersAlso, value);
        }

        private bool _compressFile;
        /// <summary>
        /// onCompressChanged runs even when SetProperty reports no change, so assigning the same
        /// value still normalises the file extension.
        /// </summary>
        public bool CompressFile
        {
            get => _compressFile;
            set { SetProperty(ref _compressFile, value); onCompressChanged(); }
        }

        private string _voucherStartDate;
        public string VoucherStartDate { get => _voucherStartDate; set => SetProperty(ref _voucherStartDate, value); }

        private string _voucherEndDate;
        public string VoucherEndDate { get => _voucherEndDate; set => SetProperty(ref _voucherEndDate, value); }

        private string _entryStartDate;
        public string EntryStartDate { get => _entryStartDate; set => SetProperty(ref _entryStartDate, value); }

        private string _entryEndDate;
        public string EntryEndDate { get => _entryEndDate; set => SetProperty(ref _entryEndDate, value); }

        private string _filePath;
        public string FilePath { get => _filePath; set => SetProperty(ref _filePath, value); }

        public ICommand ClearAllCommand { get; }
        public ICommand SelectAllCommand { get; }
        public ICommand BrowseCommand { get; }
        public ICommand ExportCommand { get; }
        /// <summary>
        /// Opens the stock-transfer MC settings page inside this view rather than as a separate
        /// window.
        /// </summary>
        public ICommand OpenMCConfigCommand { get; }

        private bool _isMCConfigOpen;
        /// <summary>
        /// IsMCConfigOpen and CurrentMCConfigPage host the page built by openMCConfig; both are
        /// reset when the page raises RequestClose.
        /// </summary>
        public bool IsMCConfigOpen { get => _isMCConfigOpen; set => SetProperty(ref _isMCConfigOpen, value); }

        private object _currentMCConfigPage;
        public object CurrentMCConfigPage { get => _currentMCConfigPage; set => SetProperty(ref _currentMCConfigPage, value); }

        /// <summary>
        /// Built once in the constructor by buildVchRows; its order fixes the order of VchDetCol
        /// and of the saved configuration.
        /// </summary>
        private List<VchRow> _vchRows;

        private bool _isExporting;
        /// <summary>
        /// Also raises a change for IsFormEnabled, which is computed from this flag, so the form
        /// disables while an export runs.
        /// </summary>
        public bool IsExporting
        {
            get => _isExporting;
            set { if (SetProperty(ref _isExporting, value)) OnPropertyChanged(nameof(IsFormEnabled)); }
        }
        public bool IsFormEnabled => !_isExporting;

        private string _progressStatus = "";
        public string ProgressStatus { get => _progressStatus; set => SetProperty(ref _progressStatus, value); }

        private double _progressPercent;
        public double ProgressPercent { get => _progressPercent; set => SetProperty(ref _progressPercent, value); }

        /// <summary>
        /// TickCount of the last dispatcher pump inside the progress callback; used to pump at most
        /// about every 40 ms.
        /// </summary>
        private int _lastPumpTicks;

        /// <summary>
        /// Set once an Esc press has been handled, so holding the key down asks to stop only once
        /// until the key is released.
        /// </summary>
        private bool _escConsumed;
        private const int VK_ESCAPE = 0x1B;
        /// <summary>
        /// GetAsyncKeyState sets the high bit (0x8000) of its result when the key is down at the
        /// time of the call; the export polls it because it runs on the UI thread.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("user32.dll")]
        private static extern short GetAsyncKeyState(int vKey);

        /// <summary>
        /// Raised by the top bar's back command; the hosting view decides how to close.
        /// </summary>
        public event EventHandler CloseRequested;

        /// <summary>
        /// m_MasterRange and m_MCCode are the stock-transfer MC settings. openMCConfig edits them,
        /// loadVars restores them, and they are copied into the export DTO and the saved
        /// configuration.
        /// </summary>
        private int m_MasterRange = 3;
        private long m_MCCode = 0;
        /// <summary>
        /// Passed by ref to the exporter, which fills it; runExport shows it when the export fails.
        /// </summary>
        private string m_InvalMsg = "";
        /// <summary>
        /// One DTO reused for every export. writeData2Object overwrites its fields each time, and
        /// tryStopExport sets its abort flag during an export.
        /// </summary>
        private readonly XMLVchExportInfoDTO m_udtVchExport = new XMLVchExportInfoDTO();

        /// <summary>
        /// Order matters. Rows must exist before loadVars uses them. Series defaults are set first
        /// so that types with no saved series and no loaded series keep "Select". The date and mode
        /// fields set here are only fallbacks that loadVars overwrites.
        /// </summary>
        public FrmExportDataViewModel()
        {
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel> {
                new TopBarMenuMasterViewModel {
                    TitleText          = "Export Transactions Data",
                    UsedForListing     = false,
                    StarSource         = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource  = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource      = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand        = new RelayCommand(backCommandExecute),
                } };

            buildVchRows();
            initializeSeriesDefaults();

            DateTime beg = CompSettings.BegDate;
            DateTime endDate = Controller.Helpers.CommonFnc.getLastVchDate();
            // When no last voucher date is found, the voucher range collapses to the company's
            // beginning date at both ends.
            if (endDate == DateTime.MinValue || endDate == default) endDate = beg;
            VoucherStartDate = formatDate(beg);
            VoucherEndDate = formatDate(endDate);
            EntryStartDate = formatDate(DateTime.Today);
            EntryEndDate = formatDate(DateTime.Today);

            // Writes the backing fields directly so the mutual-exclusion setters do not cascade
            // and no notifications fire before the view binds.
            _voucherDateEnabled = true;
            _entryDateEnabled = false;
            _vchCreated = true;
            _vchModified = true;
            _exportMastersAlso = false;
            FilePath = "";

            ClearAllCommand = new RelayCommand(_ => onClearAll());
            SelectAllCommand = new RelayCommand(_ => onSelectAll());
            BrowseCommand = new RelayCommand(_ => onBrowse());
            ExportCommand = new RelayCommand(_ => onExport());
            OpenMCConfigCommand = new RelayCommand(_ => openMCConfig());

            loadVars();
        }

        /// <summary>
        /// The numeric types are used as given; each maps to the properties named beside it.
        /// loadVars finds rows by this number and writeConfigData saves one entry per row in this
        /// order.
        /// </summary>
        private void buildVchRows()
        {
            _vchRows = new List<VchRow>
            {
                row(12, () => SaleOrder, v => SaleOrder = v, () => SaleOrderSeries, v => SaleOrderSeries = v),
                row(13, () => PurcOrder, v => PurcOrder = v, () => PurcOrderSeries, v => PurcOrderSeries = v),
                row(9,  () => Sales, v => Sales = v, () => SalesSeries, v => SalesSeries = v),
                row(2,  () => Purchase, v => Purchase = v, () => PurchaseSeries, v => PurchaseSeries = v),
                row(3,  () => SalesReturn, v => SalesReturn = v, () => SalesReturnSeries, v => SalesReturnSeries = v),
                row(10, () => PurchaseReturn, v => PurchaseReturn = v, () => PurchaseReturnSeries, v => PurchaseReturnSeries = v),
                row(5,  () => StockTransfer, v => StockTransfer = v, () => StockTransferSeries, v => StockTransferSeries = v),
                row(8,  () => StockJournal, v => StockJournal = v, () => StockJournalSeries, v => StockJournalSeries = v),
                row(11, () => MaterialIssue, v => MaterialIssue = v, () => MaterialIssueSeries, v => MaterialIssueSeries = v),
                row(4,  () => MaterialReceipt, v => MaterialReceipt = v, () => MaterialReceiptSeries, v => MaterialReceiptSeries = v),
                row(19, () => Payment, v => Payment = v, () => PaymentSeries, v => PaymentSeries = v),
                row(14, () => Receipt, v => Receipt = v, () => ReceiptSeries, v => ReceiptSeries = v),
                row(16, () => Journal, v => Journal = v, () => JournalSeries, v => JournalSeries = v),
                row(15, () => Contra, v => Contra = v, () => ContraSeries, v => ContraSeries = v),
                row(17, () => DebitNote, v => DebitNote = v, () => DebitNoteSeries, v => DebitNoteSeries = v),
                row(18, () => CreditNote, v => CreditNote = v, () => CreditNoteSeries, v => CreditNoteSeries = v),
                row(26, () => SaleQuotation, v => SaleQuotation = v, () => SaleQuotationSeries, v => SaleQuotationSeries = v),
                row(27, () => PurcQuotation, v => PurcQuotation = v, () => PurcQuotationSeries, v => PurcQuotationSeries = v),
            };
        }

        private static VchRow row(int vchType,
                                  Func<bool> getC, Action<bool> setC,
                                  Func<string> getS, Action<string> setS)
        {
            return new VchRow { VchType = vchType, GetChecked = getC, SetChecked = setC, GetSeries = getS, SetSeries = setS };
        }

        /// <summary>
        /// Uses the same dd-MM-yyyy pattern that parseDate and parseDateOrMin try first, so
        /// formatted dates read back exactly.
        /// </summary>
        private static string formatDate(DateTime d)
        {
            return d.ToString("dd-MM-yyyy");
        }

        private static string getAllVchSeriesStr() => ALL_VCH_SERIES;

        public int MCMasterRange
        {
            get { return m_MasterRange; }
            set { m_MasterRange = value; }
        }

        public long MCCode
        {
            get { return m_MCCode; }
            set { m_MCCode = value; }
        }

        public XMLVchExportInfoDTO ExportInfo
        {
            get { return m_udtVchExport; }
        }

        /// <summary>
        /// Turns null into an empty string and otherwise returns the name unchanged.
        /// </summary>
        private static string getActualFileNameBONL(string fileName)
        {
            return fileName ?? "";
        }

        /// <summary>
        /// Blank or unparsable text gives DateTime.MinValue, which the callers treat as "no date".
        /// The exact dd-MM-yyyy invariant form is tried first, then a current-culture parse.
        /// </summary>
        private static DateTime parseDateOrMin(string text)
        {
            if (string.IsNullOrWhiteSpace(text)) return DateTime.MinValue;
            if (DateTime.TryParseExact(text, "dd-MM-yyyy", System.Globalization.CultureInfo.InvariantCulture,
                    System.Globalization.DateTimeStyles.None, out DateTime d))
                return d;
            if (DateTime.TryParse(text, out DateTime d2))
                return d2;
            return DateTime.MinValue;
        }

        /// <summary>
        /// Copies the form into m_udtVchExport, showing a popup and returning false at the first
        /// problem. The checks run in order: each checked row's series, at least one voucher, the
        /// date mode and its dates, and finally the file. On success FileName, ending in .DAT, and
        /// the stock-transfer MC settings are filled for the exporter.
        /// </summary>
        private bool writeData2Object()
        {
            TranServices seriesCheck = new TranServices();
            string invalMsg;
            List<XMLVchDetDTO> vchDetList = new List<XMLVchDetDTO>();

            foreach (VchRow row in _vchRows)
            {
                if (!row.GetChecked()) continue;

                XMLVchDetDTO detail = new XMLVchDetDTO { VchType = row.VchType };

                // Rows of the two forms types carry no series and are exported with series code 0.
                if (row.VchType != VoucherConstants.FORMS_ISSUED && row.VchType != VoucherConstants.FORMS_RECEIVED)
                {
                    string seriesStr = (row.GetSeries() ?? "").Trim();
                    detail.VchSeriesCode = MasterHelper.masterName2CodeIfExist(
                        MasterHelper.series2MasterName(row.VchType, seriesStr), MasterConstants.SERIES_MAST);

                    // "--ALL--" resolves to no series code, so a code of 0 is accepted only when
                    // the text is that marker. For example, "--all--" passes, while a misspelt
                    // series name with code 0 stops the export.
                    bool seriesMightBeAll = string.Compare(seriesStr, getAllVchSeriesStr(),
                        StringComparison.OrdinalIgnoreCase) == 0;
                    if (detail.VchSeriesCode == 0 && !seriesMightBeAll)
                    {
                        PopupService.Instance.ShowError("Invalid Series",
                            "Please Specify a Valid Series Name; Voucher Type: "
                            + seriesCheck.VchType2FullName(row.VchType, 0, false) + ".");
                        return false;
                    }
                }
                else
                    detail.VchSeriesCode = 0;

                vchDetList.Add(detail);
            }

            m_udtVchExport.VchDetCol = vchDetList;

            // No row checked leaves an empty list, which is rejected before any date or file
            // checks.
            if (m_udtVchExport.VchDetCol.Count < 1)
            {
                PopupService.Instance.ShowError("Can't Proceed !",
                    "Please select at least one voucher to export data.");
                return false;
            }

            if (VoucherDateEnabled)
            {
                m_udtVchExport.EntryDateSelected = false;
                m_udtVchExport.IncludeVchsCreated = false;
                m_udtVchExport.IncludeVchsModified = false;

                DateTime fd = parseDateOrMin(VoucherStartDate);
                DateTime td = parseDateOrMin(VoucherEndDate);
                // validDate rejects a blank or unparsable date (MinValue) and any date outside the
                // current financial year. Start and end are checked separately here; their order
                // is not compared.
                if (!validDate(fd, "Vch. Start Date", out invalMsg))
                {
                    PopupService.Instance.ShowError("Invalid Vch. Start Date", invalMsg);
                    return false;
                }
                if (!validDate(td, "Vch. End Date", out invalMsg))
                {
                    PopupService.Instance.ShowError("Invalid End Date", invalMsg);
                    return false;
                }
                m_udtVchExport.StartDate = fd;
                m_udtVchExport.EndDate = td;
            }
            else if (EntryDateEnabled)
            {
                // Entry-date mode needs at least one of created or modified, and needs the
                // company's MaintainCheckList setting. Only blank dates are rejected here; there
                // is no financial-year check.
                m_udtVchExport.EntryDateSelected = true;

                if (VchCreated || VchModified)
                {
                    if (!CompSettings.MaintainCheckList)
                    {
                        PopupService.Instance.ShowError("Could Not Export !!",
                            "'Maintain Audit Trail' option is not enabled, so the vouchers data can not be exported on the basis of 'Entry Date'.");
                        return false;
                    }
                }
                else
                {
                    PopupService.Instance.ShowError("Could Not Export !!",
                        "Please select either 'Vouchers Created' or 'Vouchers Modified' option, otherwise there is nothing to be exported in vouchers.");
                    return false;
                }

                m_udtVchExport.IncludeVchsCreated = VchCreated;
                m_udtVchExport.IncludeVchsModified = VchModified;

                DateTime esd = parseDateOrMin(EntryStartDate);
                DateTime eed = parseDateOrMin(EntryEndDate);
                if (esd == DateTime.MinValue)
                {
                    PopupService.Instance.ShowError("Invalid Entry Start Date", "Entry Start Date is Blank.");
                    return false;
                }
                if (eed == DateTime.MinValue)
                {
                    PopupService.Instance.ShowError("Invalid Entry End Date", "Entry End Date is Blank.");
                    return false;
                }
                m_udtVchExport.StartDate = esd;
                m_udtVchExport.EndDate = eed;
            }

            m_udtVchExport.ExportMastersAlso = ExportMastersAlso;

            // validateFile can rewrite FilePath to end in .ZIP or .DAT, so the file name is read
            // only after it succeeds.
            if (!validateFile(out invalMsg))
            {
                PopupService.Instance.ShowError("Could Not Export !!", invalMsg);
                return false;
            }

            string fp = getActualFileNameBONL(FilePath).Trim();
            // After validateFile the path ends in a four-character extension, which is cut off and
            // replaced with .DAT, because the exporter writes DAT and zipping happens later. For
            // example, "abc.ZIP" gives "abc.DAT".
            m_udtVchExport.FileName = (fp.Length >= 4 ? fp.Substring(0, fp.Length - 4) : fp) + ".DAT";
            m_udtVchExport.StkTfrMasterRange = m_MasterRange;
            m_udtVchExport.StkTfrMCCode = m_MCCode;
            return true;
        }

        /// <summary>
        /// Restores the saved configuration, read with
        /// MasterService.loadDataExportImportConfig((short)30, matching the key writeConfigData
        /// saves with), into the form. Setters are bypassed where a cascade would undo the restored
        /// values.
        /// </summary>
        public void loadVars()
        {
            // The MC settings go back to their defaults first, so a configuration without a usable
            // stock-transfer entry does not keep values from an earlier load.
            m_MasterRange = 3;
            m_MCCode = 0;

            XMLExportImportConfigDTO cfg = new MasterService().loadDataExportImportConfig((short)30);

            string dispName = cfg.FileName ?? "";
            // A saved name ending in BCF (any case) is shown ending in ZIP; for example, "abc.BCF"
            // becomes "abc.ZIP".
            if (dispName.Length >= 3 &&
                 string.Equals(dispName.Substring(dispName.Length - 3), "BCF", StringComparison.OrdinalIgnoreCase))
                dispName = dispName.Substring(0, dispName.Length - 3) + "ZIP";
            FilePath = dispName;
            // Sets the backing field and raises the change manually so the CompressFile setter
            // does not run onCompressChanged and alter the restored path.
            _compressFile = dispName.Length >= 3 && string.Equals(dispName.Substring(dispName.Length - 3), "ZIP", StringComparison.OrdinalIgnoreCase);
            OnPropertyChanged(nameof(CompressFile));

            // DateType 1 restores voucher-date mode; any other value restores entry-date mode.
            // Only the restored mode's date boxes are overwritten.
            if (cfg.DateType == 1)
            {
                _voucherDateEnabled = true;
                _entryDateEnabled = false;
                VoucherStartDate = formatDate(cfg.StartDate);
                VoucherEndDate = formatDate(cfg.EndDate);
            }
            else
            {
                _entryDateEnabled = true;
                _voucherDateEnabled = false;
                EntryStartDate = formatDate(cfg.StartDate);
                EntryEndDate = formatDate(cfg.EndDate);
            }
            OnPropertyChanged(nameof(VoucherDateEnabled));
            OnPropertyChanged(nameof(EntryDateEnabled));

            // With saved details, only types found in them are changed. Saved types that have no
            // row are skipped.
            if (cfg.VchDetail != null && cfg.VchDetail.Count > 0)
            {
                MasterService masterSvc = new MasterService();

                foreach (VchDet2ExportDTO vchDet in cfg.VchDetail)
                {
                    VchRow row = _vchRows.FirstOrDefault(r => r.VchType == vchDet.VchType);
                    if (row == null) continue;

                    row.SetChecked(vchDet.VchApplicable);

                    // A non-zero saved code is applied only if that series still exists for the
                    // type; otherwise the box keeps its current text. A code of 0 restores
                    // "--ALL--".
                    if (vchDet.VchSeriesCode != 0)
                    {
                        if (masterSvc.seriesExistForVch(vchDet.VchSeriesCode, vchDet.VchType))
                            row.SetSeries(MasterHelper.MasterName2Series(
                                MasterHelper.masterCode2NameIfExist(vchDet.VchSeriesCode)));
                    }
                    else
                        row.SetSeries(getAllVchSeriesStr());

                    // Stock-transfer MC settings come from its saved entry. The MC code is kept
                    // only if it still resolves to a master name; the master range is taken as
                    // saved.
                    if (row.VchType == VoucherConstants.STOCK_TRANSFER)
                    {
                        m_MasterRange = vchDet.MCMasterRange;
                        if (!string.IsNullOrEmpty(MasterHelper.masterCode2NameIfExist(vchDet.MCCode)))
                            m_MCCode = vchDet.MCCode;
                    }
                }
            }
            else
            {
                // With no saved details every row is checked. The series becomes "--ALL--" when
                // more than one series exists, or that series' name when there is exactly one;
                // with none or a null list, the box keeps "Select".
                MasterService masterSvc = new MasterService();
                foreach (VchRow row in _vchRows)
                {
                    row.SetChecked(true);
                    List<VchSeriesIDDTO> serList = masterSvc.loadAllVchSeries(false, row.VchType);
                    int n = serList?.Count ?? 0;
                    if (n > 1) row.SetSeries(getAllVchSeriesStr());
                    else if (n == 1) row.SetSeries(serList[0].SeriesName);
                }
            }

            ExportMastersAlso = cfg.ExportRelevantMaster;
        }

        /// <summary>
        /// Saves the current form for loadVars to restore: one entry per row, checked or not, with
        /// its series code. The stock-transfer entry also carries the MC settings.
        /// </summary>
        private void writeConfigData()
        {
            XMLExportImportConfigDTO cfg = new XMLExportImportConfigDTO { FileName = getActualFileNameBONL(FilePath).Trim() };

            foreach (VchRow row in _vchRows)
            {
                VchDet2ExportDTO det = new VchDet2ExportDTO
                {
                    VchType = row.VchType,
                    VchApplicable = row.GetChecked(),
                    VchSeriesCode = MasterHelper.masterName2CodeIfExist(
                        MasterHelper.series2MasterName(row.VchType, (row.GetSeries() ?? "").Trim()),
                        MasterConstants.SERIES_MAST)
                };
                if (row.VchType == VoucherConstants.STOCK_TRANSFER)
                {
                    det.MCCode = m_MCCode;
                    det.MCMasterRange = m_MasterRange;
                }
                cfg.VchDetail.Add(det);
            }

            // DateType 1 means voucher-date mode and 2 means entry-date mode, mirroring loadVars.
            // A date that fails to parse is saved as the company's beginning date.
            if (VoucherDateEnabled)
            {
                cfg.DateType = 1;
                cfg.StartDate = parseDate(VoucherStartDate, CompSettings.BegDate);
                cfg.EndDate = parseDate(VoucherEndDate, CompSettings.BegDate);
            }
            else
            {
                cfg.DateType = 2;
                cfg.StartDate = parseDate(EntryStartDate, CompSettings.BegDate);
                cfg.EndDate = parseDate(EntryEndDate, CompSettings.BegDate);
            }
            cfg.ExportRelevantMaster = ExportMastersAlso;

            new MasterService().saveDataExportImportConfig((short)30, cfg);
        }

        /// <summary>
        /// Checks that FilePath is a complete path to an existing folder with a legal file name. It
        /// then sets the extension to ZIP or DAT to match CompressFile and asks before overwriting.
        /// </summary>
        private bool validateFile(out string errMsg)
        {
            errMsg = "";
            string selfFile = (FilePath ?? "").Trim();

            // An empty or blank path fails with "Please specify a valid file name."
            if (selfFile.Length != 0)
            {
                string localStr = getActualFileNameBONL(selfFile).Trim();

                // The path must contain a backslash, the folder part before the last one must
                // exist, and a name must follow it. For example, "abc.DAT" with no folder fails as
                // an incomplete path.
                int sep = localStr.LastIndexOf('\\');
                if (sep < 0) { errMsg = "Please specify complete path for the file."; return false; }
                string localPath = localStr.Substring(0, sep);
                if (!Directory.Exists(localPath)) { errMsg = "Please specify a valid file path."; return false; }
                if (sep == localStr.Length - 1) { errMsg = "Please specify a name for the file."; return false; }

                string name = localStr.Substring(sep + 1);
                // Only the part after the last backslash is checked against the characters not
                // allowed in file names.
                if (name.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0) { errMsg = "Bad file name or number"; return false; }

                if (Path.GetExtension(selfFile).Length > 0)
                {
                    // The extension of the file name is replaced. For example, "a.txt"
                    // becomes "a.ZIP" or "a.DAT".
                    string ext = Path.GetExtension(selfFile);
                    if (CompressFile && !string.Equals(ext, ".ZIP", StringComparison.OrdinalIgnoreCase))
                        FilePath = Path.ChangeExtension(selfFile, ".ZIP");
                    else if (!CompressFile && !string.Equals(ext, ".DAT", StringComparison.OrdinalIgnoreCase))
                        FilePath = Path.ChangeExtension(selfFile, ".DAT");
                }
                else
                    FilePath = selfFile + (CompressFile ? ".ZIP" : ".DAT");

                // Asks before overwriting an existing file; answering No stops the export with a
                // message.
                if (File.Exists(getActualFileNameBONL(FilePath).Trim()) && !PopupService.Instance.AskYesNo(
                        "The specified file already exists. If you continue, the file will be overwritten. Would you like to continue?",
                        "File Already Exists"))
                { errMsg = "Data Export stopped by user."; return false; }

                return true;
            }
            errMsg = "Please specify a valid file name.";
            return false;
        }

        private void backCommandExecute(object obj)
        {
            // Asks the host to close; the view model itself closes nothing.
            CloseRequested?.Invoke(this, EventArgs.Empty);
        }

        private void initializeSeriesDefaults()
        {
            SaleQuotationSeries = PLACEHOLDER_SELECT;
            PurcQuotationSeries = PLACEHOLDER_SELECT;
            SaleOrderSeries = PLACEHOLDER_SELECT;
            PurcOrderSeries = PLACEHOLDER_SELECT;
            SalesSeries = PLACEHOLDER_SELECT;
            SalesReturnSeries = PLACEHOLDER_SELECT;
            PurchaseSeries = PLACEHOLDER_SELECT;
            PurchaseReturnSeries = PLACEHOLDER_SELECT;
            PaymentSeries = PLACEHOLDER_SELECT;
            ReceiptSeries = PLACEHOLDER_SELECT;
            ContraSeries = PLACEHOLDER_SELECT;
            JournalSeries = PLACEHOLDER_SELECT;
            CreditNoteSeries = PLACEHOLDER_SELECT;
            DebitNoteSeries = PLACEHOLDER_SELECT;
            MaterialIssueSeries = PLACEHOLDER_SELECT;
            MaterialReceiptSeries = PLACEHOLDER_SELECT;
            StockTransferSeries = PLACEHOLDER_SELECT;
            StockJournalSeries = PLACEHOLDER_SELECT;
        }

        /// <summary>
        /// _bulkVchUpdate stops each SetChecked call from re-evaluating "select all" once per row;
        /// a single refresh runs at the end.
        /// </summary>
        private void onClearAll()
        {
            _bulkVchUpdate = true;
            foreach (VchRow r in _vchRows)
                r.SetChecked(false);
            _bulkVchUpdate = false;
            refreshSelectAll();
        }

        private bool _selectAllVouchers = true;
        /// <summary>
        /// Ticking or unticking this box checks or clears every row. refreshSelectAll writes the
        /// backing field directly, so it can change this box without calling back into onSelectAll
        /// or onClearAll.
        /// </summary>
        public bool SelectAllVouchers
        {
            get => _selectAllVouchers;
            set
            {
                if (!SetProperty(ref _selectAllVouchers, value)) return;
                if (value) onSelectAll();
                else onClearAll();
            }
        }

        private bool _bulkVchUpdate;

        /// <summary>
        /// Syncs the "select all" box with the rows. For example, with every row checked, unticking
        /// Sales makes allChecked false, so only the box unticks and the other rows stay checked.
        /// Calls during a bulk update, or before the rows exist, are ignored.
        /// </summary>
        private void refreshSelectAll()
        {
            if (_bulkVchUpdate || _vchRows == null) return;
            bool allChecked = _vchRows.All(r => r.GetChecked());
            if (allChecked == _selectAllVouchers) return;
            _selectAllVouchers = allChecked;
            OnPropertyChanged(nameof(SelectAllVouchers));
        }

        /// <summary>
        /// Shows FrmConfigMC with the current MC settings. The values are copied back only when the
        /// page closes with saved set to true; either way, closing hides the page.
        /// </summary>
        private void openMCConfig()
        {
            var page = new Presentation.Views.FrmConfigMC();
            page.SetMCValues(m_MasterRange, m_MCCode);

            page.RequestClose += saved =>
            {
                if (saved)
                {
                    m_MasterRange = page.MasterRange;
                    m_MCCode = page.MCCode;
                }
                IsMCConfigOpen = false;
                CurrentMCConfigPage = null;
            };

            CurrentMCConfigPage = page;
            IsMCConfigOpen = true;
        }

        /// <summary>
        /// Rows of the two forms types are checked only when CompSettings.Country equals 1; every
        /// other row is checked.
        /// </summary>
        private void onSelectAll()
        {
            _bulkVchUpdate = true;
            foreach (VchRow r in _vchRows)
            {
                if (r.VchType == VoucherConstants.FORMS_ISSUED || r.VchType == VoucherConstants.FORMS_RECEIVED)
                {
                    if (CompSettings.Country == 1) r.SetChecked(true);
                }
                else
                    r.SetChecked(true);
            }
            _bulkVchUpdate = false;
            refreshSelectAll();
        }

        /// <summary>
        /// Keeps the extension in step with CompressFile by swapping a trailing DAT for ZIP or a
        /// trailing ZIP for DAT, ignoring case. For example, "abc.DAT" becomes "abc.ZIP" when
        /// compressing. A path containing a dot but ending in neither is left as it is.
        /// </summary>
        private void onCompressChanged()
        {
            string fp = FilePath ?? "";
            if (fp.IndexOf('.') >= 0)
            {
                // The last three characters are compared whatever the position of the dot, so
                // "abc.dat" is treated the same as "abc.DAT".
                string ext = fp.Length >= 3 ? fp.Substring(fp.Length - 3) : "";
                if (string.Equals(ext, "DAT", StringComparison.OrdinalIgnoreCase))
                {
                    if (CompressFile)
                        FilePath = fp.Substring(0, fp.Length - 3) + "ZIP";
                }
                else if (string.Equals(ext, "ZIP", StringComparison.OrdinalIgnoreCase))
                {
                    if (!CompressFile)
                        FilePath = fp.Substring(0, fp.Length - 3) + "DAT";
                }
            }
            else
            {
                // no extension — just append the right one
                FilePath = fp + (CompressFile ? ".ZIP" : ".DAT");
            }
        }

        /// <summary>
        /// A blank or unparsable date passes here and is left to the checks in writeData2Object; a
        /// parsed date must lie in the current financial year, or an error popup titled with title
        /// is shown.
        /// </summary>
        public bool validateFyDateField(string dateText, string dateLabel, string title)
        {
            DateTime d = parseDateOrMin(dateText);
            if (d == DateTime.MinValue)
                return true; 
            if (!validDate(d, dateLabel, out string msg))
            {
                PopupService.Instance.ShowError(title, msg);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Equal dates pass, and so does a check where either date is blank or unparsable; only a
        /// start later than the end is rejected.
        /// </summary>
        public bool validateStartNotAfterEnd(string startText, string endText)
        {
            DateTime fd = parseDateOrMin(startText);
            DateTime td = parseDateOrMin(endText);
            if (fd == DateTime.MinValue || td == DateTime.MinValue)
                return true; 

            if (fd > td)
            {
                PopupService.Instance.ShowError("Error !", "Start Date cannot be greater than End Date.");
                return false;
            }
            return true;
        }

        /// <summary>
        /// MinValue and default are the same DateTime value, so either test catches an unparsed
        /// date before the financial-year check.
        /// </summary>
        private bool validDate(DateTime date, string dateLabel, out string errMsg)
        {
            errMsg = "";
            if (date == DateTime.MinValue || date == default)
            {
                errMsg = dateLabel + " is not a valid Date.";
                return false;
            }
            return Presentation.Helpers.CommonFunctions.ValidDateInCurFY(date, dateLabel, out errMsg);
        }

        /// <summary>
        /// Suggests a name made of the chosen folder, the company short name and an underscore
        /// (when one is set), today's year, month and day, an underscore, then "Vh" plus the
        /// voucher start date's day, month and year, and the extension. For example:
        /// "ABC_YYYYMMDD_VhDDMMYYYY.ZIP".
        /// </summary>
        private void onBrowse()
        {
            string selDir = getFolder();
            string ext = CompressFile ? ".ZIP" : ".DAT";

            DateTime now = DateTime.Now;
            string coName = CompSettings.CompanyShortName;
            string freePart = (!string.IsNullOrWhiteSpace(coName) ? coName + "_" : "")
                         + now.Year.ToString()
                         + now.Month.ToString("00")
                         + now.Day.ToString("00") + "_";

            // The voucher start date is used even in entry-date mode; if it does not parse, the
            // company's beginning date is used.
            DateTime sDate = parseDate(VoucherStartDate, CompSettings.BegDate);
            string monthPart = "Vh" + sDate.Day.ToString("00")
                             + sDate.Month.ToString("00")
                             + sDate.Year.ToString();

            FilePath = selDir + freePart + monthPart + ext;
        }

        private string getFolder()
        {
            // A WinForms folder dialog is used. The result always ends in a backslash so onBrowse
            // can append the name directly; a cancelled dialog or an empty selection returns the
            // fixed default folder instead.
            using (var dlg = new System.Windows.Forms.FolderBrowserDialog())
            {
                dlg.Description = "Select File";
                if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK &&
                    !string.IsNullOrWhiteSpace(dlg.SelectedPath))
                {
                    string p = dlg.SelectedPath;
                    return p.EndsWith("\\") ? p : p + "\\";
                }
            }
            return @"C:\ValraDor\Data\";
        }

        /// <summary>
        /// Like parseDateOrMin, but returns the given fallback instead of MinValue when neither
        /// parse succeeds.
        /// </summary>
        private static DateTime parseDate(string text, DateTime fallback)
        {
            if (DateTime.TryParseExact(text, "dd-MM-yyyy", System.Globalization.CultureInfo.InvariantCulture,
                    System.Globalization.DateTimeStyles.None, out DateTime d))
                return d;
            if (DateTime.TryParse(text, out DateTime d2))
                return d2;
            return fallback;
        }

        /// <summary>
        /// Runs validation and a confirmation on the UI thread, then queues runExport at Background
        /// priority. The disabled form and the "exclusive operation" flag can then take effect
        /// before the long export starts on the same thread. The finally block clears both flags
        /// even if runExport throws.
        /// </summary>
        private void onExport()
        {
            // Guards against a second click while a queued or running export has not yet finished.
            if (IsExporting) return;

            if (!writeData2Object()) return;

            if (!PopupService.Instance.AskYesNo(
                    "Export process is going to start. Do you wish to continue ?", "Start Data Export ?"))
            {
                PopupService.Instance.ShowError("Could not Export Data !", "Data Export stopped by user.");
                return;
            }

            IsExporting = true;
            m_udtVchExport.AbortRequested = false;
            GlobalVars.exclusiveOperationInProgress = true;

            Application.Current.Dispatcher.BeginInvoke(
                new Action(() =>
                {
                    try
                    {
                        runExport();
                    }
                    finally
                    {
                        IsExporting = false;
                        GlobalVars.exclusiveOperationInProgress = false;
                    }
                }),
                System.Windows.Threading.DispatcherPriority.Background);
        }

        /// <summary>
        /// Only sets AbortRequested on the DTO handed to the exporter; stopping is left to the
        /// exporter. Called from the Esc polling in runExport and callable from outside.
        /// </summary>
        public void tryStopExport()
        {
            if (!IsExporting) return;
            if (PopupService.Instance.AskYesNo(
                    "Are you sure you want to stop Data Export? ", "Stop Data Export"))
                m_udtVchExport.AbortRequested = true;
        }

        /// <summary>
        /// Sets up the DTO's callbacks, runs the export and then handles the outcome. On success it
        /// zips if requested, reports success, saves the configuration, writes a user log entry and
        /// offers to open the error log.
        /// </summary>
        private void runExport()
        {
            InvoiceService invoiceService = new InvoiceService();

            // When a record fails, the exporter can ask the user to skip it, skip all such
            // failures, or abort, through a three-option popup.
            m_udtVchExport.RecordErrorPrompt =
                msg => PopupService.Instance.GetOption3(msg, "Skip", "Skip All", "Abort Export",
                                                        "Could Not Export !!!", 1);

            ProgressStatus = "Preparing to export...";
            ProgressPercent = 0;
            _lastPumpTicks = Environment.TickCount;
            _escConsumed = false;

            // Called by the exporter with a total, a done count and a status text. It also keeps
            // the window responsive and watches for Esc, because the export holds the UI thread.
            m_udtVchExport.ProgressReport = (total, done, detail) =>
            {
                ProgressStatus = detail;
                // A zero total gives 0% instead of dividing by zero; for example, 50 done out of
                // 200 gives 25.
                ProgressPercent = total > 0 ? done * 100.0 / total : 0;

                int now = Environment.TickCount;
                // An empty Invoke at Background priority returns only after pending work of higher
                // priority, such as rendering and input, has run. Doing this at most every 40 ms
                // keeps the overhead small. The int subtraction stays correct when TickCount
                // wraps.
                if (now - _lastPumpTicks >= 40)
                {
                    _lastPumpTicks = now;
                    Application.Current.Dispatcher.Invoke(() => { }, System.Windows.Threading.DispatcherPriority.Background);
                }

                bool escDown = (GetAsyncKeyState(VK_ESCAPE) & 0x8000) != 0;
                // Asks to stop only on a fresh Esc press while no abort is pending. Releasing the
                // key re-arms the check.
                if (escDown && !_escConsumed && !m_udtVchExport.AbortRequested)
                {
                    _escConsumed = true;      
                    tryStopExport();
                }
                else if (!escDown)
                {
                    _escConsumed = false;  
                }
            };

            bool ok = invoiceService.exportVchData2XML(m_udtVchExport, ref m_InvalMsg);

            if (ok)
            {
                // Zips only after a successful export. On a zip failure the DAT file is kept and
                // an error is shown, but the success message still follows; a failed delete of the
                // DAT file is ignored.
                if (CompressFile)
                {
                    string zipErr;
                    if (!compressFiles(m_udtVchExport.FileName, out zipErr))
                        PopupService.Instance.ShowError("Could not Compress Exported File !", zipErr);
                    else
                        try { File.Delete(m_udtVchExport.FileName); } catch { }
                }

                PopupService.Instance.ShowSuccess("Data Exported !", "Data Exported Successfully !!!");
                // The configuration is saved only after a successful export, so the next loadVars
                // restores these choices.
                writeConfigData();

                try
                {
                    // Any failure while writing the user log is ignored so that it cannot turn a
                    // finished export into an error.
                    Controller.BusyObjects.BusyObj.os.SaveDataImportExportUserLog("M02-05-02-01-02", "", 3);
                }
                catch { }

                // The error log is offered only when the exporter counted record errors and gave a
                // log path; a failure to open it is ignored.
                if (m_udtVchExport.RecordErrorCount > 0 &&
                    !string.IsNullOrEmpty(m_udtVchExport.ErrorLogPath) &&
                    PopupService.Instance.AskYesNo(
                        "Some Errors Have Been Encountered During Export Process. Would You Like to View the Error File ?",
                        "Show Errors !"))
                {
                    try { System.Diagnostics.Process.Start(m_udtVchExport.ErrorLogPath); }
                    catch { }
                }
            }
            else
                PopupService.Instance.ShowError("Could not Export Data !", m_InvalMsg);
        }

        /// <summary>
        /// Writes a ZIP with the same base name beside the DAT file, holding one entry named after
        /// the DAT file. FileMode.Create overwrites an existing ZIP. The nested usings dispose the
        /// archive before its stream, which completes the file. Any exception becomes errMsg and
        /// false.
        /// </summary>
        private bool compressFiles(string datPath, out string errMsg)
        {
            errMsg = "";
            try
            {
                string zipPath = Path.ChangeExtension(datPath, ".ZIP");
                using (var fs = new FileStream(zipPath, FileMode.Create))
                using (var zip = new System.IO.Compression.ZipArchive(fs, System.IO.Compression.ZipArchiveMode.Create))
                using (var entry = zip.CreateEntry(Path.GetFileName(datPath)).Open())
                using (var input = File.OpenRead(datPath))
                    input.CopyTo(entry);
                return true;
            }
            catch (Exception ex)
            {
                errMsg = ex.Message;
                return false;
            }
        }
    }
}
