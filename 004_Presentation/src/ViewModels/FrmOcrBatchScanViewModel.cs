/*
 * Keeps a bindable list of scan rows, each backed by an entry in the log repository. On
 * construction it loads the entries returned by GetActive, then logs any passed file paths as
 * Pending rows above them and numbers the list. Adding files through the dialog does the same and
 * then starts the batch scan service. The service reports changes by log id through RowChanged:
 * AttachToService subscribes and refreshes every row from the log, and DetachFromService
 * unsubscribes. A Ready row opens a voucher form filled from its parsed OCR data, an Error row is
 * reset to Pending and rescanned, and each OcrBatchRowItem derives its status text and button
 * flags from one status code.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Controller;
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Interfaces;
using Controller.OCR;
using Controller.Registry;
using Presentation.Commands;
using Presentation.Helpers;
using Presentation.Services;
using Presentation.Views;

namespace Presentation.ViewModels
{
    /// <summary>
    /// "AI Scan" page VM: manual file-list scanner. User picks files in-app,
    /// each file is logged and the batch scan service picks it up.
    /// </summary>
    public class FrmOcrBatchScanViewModel : INotifyPropertyChanged
    {
        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; private set; }

        /// <summary>
        /// Files added later are inserted at index 0, so they sit above the persisted rows, which
        /// keep the order the repository returned them in.
        /// </summary>
        public ObservableCollection<OcrBatchRowItem> Rows { get; } = new ObservableCollection<OcrBatchRowItem>();

        /// <summary>
        /// Each label here must match a case in TryMapType, or opening a Ready row fails with
        /// "Please pick a document type."
        /// </summary>
        public List<string> DocTypeOptions { get; } = new List<string>
        {
            TYPE_SALES_INVOICE,
            TYPE_PURCHASE_INVOICE,
            TYPE_SALES_RETURN,
            TYPE_PURCHASE_RETURN,
            TYPE_RECEIPT,
            TYPE_PAYMENT
        };

        public const string TYPE_SALES_INVOICE = "Sales Invoice";
        public const string TYPE_PURCHASE_INVOICE = "Purchase Invoice";
        public const string TYPE_SALES_RETURN = "Sales Return";
        public const string TYPE_PURCHASE_RETURN = "Purchase Return";
        public const string TYPE_RECEIPT = "Receipt";
        public const string TYPE_PAYMENT = "Payment";

        /// <summary>
        /// Shared by the dialog filter and ValidateFile, so entries must be lowercase with a
        /// leading dot to match the lowercased result of Path.GetExtension.
        /// </summary>
        private static readonly string[] _allowedExt = { ".pdf", ".jpg", ".jpeg", ".png" };
        /// <summary>
        /// The L suffix keeps the product in long: 2 * 1024 * 1024 = 2,097,152 bytes, and a file of
        /// exactly that size passes because ValidateFile tests strictly greater.
        /// </summary>
        private const long MAX_BYTES = 2L * 1024 * 1024;

        /// <summary>
        /// Label given to new rows and to persisted rows whose DocType is blank.
        /// </summary>
        private readonly string _defaultType;
        private readonly IAILogInfoRepository _repo;

        public ICommand RowActionCommand { get; }
        public ICommand RowDeleteCommand { get; }
        public ICommand AddFilesCommand { get; }

        /// <summary>
        /// Commands are built before initializeTopMenu because the top bar copies AddFilesCommand,
        /// and it would get null if the order were swapped. Persisted rows load before new files so
        /// the new files land on top. files may be null. Construction neither starts the service
        /// nor subscribes to it.
        /// </summary>
        public FrmOcrBatchScanViewModel(string[] files, short defaultVchType)
        {
            // For example, VoucherConstants.RECEIPT gives "Receipt", and any value without its own
            // case gives "Purchase Invoice".
            _defaultType = TypeLabelForVchType(defaultVchType);
            _repo = ServiceRegistry.Resolve<IAILogInfoRepository>();

            // The parameter is cast with as, so a parameter that is not a row becomes null and the
            // handlers return at once.
            RowActionCommand = new RelayCommand(p => onRowAction(p as OcrBatchRowItem));
            RowDeleteCommand = new RelayCommand(p => onRowDelete(p as OcrBatchRowItem));
            AddFilesCommand = new RelayCommand(_ => addFiles());

            initializeTopMenu();
            loadPersistedRows();
            if (files != null)
            {
                insertNewFiles(files);
            }
            renumber();
        }

        private void initializeTopMenu()
        {
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText = "AI Scan",
                    UsedForListing = false,
                    ShowStarButton = false,
                    StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(_ => NavigationService.Instance.GoBack()),
                    ActionButtonCaption = "Add Files",
                    ActionButtonWidth = 110,
                    ActionButtonCommand = AddFilesCommand
                }
            };
        }

        /// <summary>
        /// A failure is logged and construction goes on with the rows added before the exception.
        /// </summary>
        private void loadPersistedRows()
        {
            try
            {
                foreach (var dto in _repo.GetActive())
                {
                    Rows.Add(rowFromDto(dto));
                }
            }
            catch (Exception ex)
            {
                CommonFnc.logErrorToFile("FrmOcrBatchScan.loadPersistedRows", "load failed", ex, "", "", 0);
            }
        }

        /// <summary>
        /// Blank paths are skipped. A row is shown only when Insert returns a positive id,
        /// otherwise the file is dropped from the view. Because each row goes in at index 0, files
        /// [a, b] end up as b above a. Insert exceptions are not caught here.
        /// </summary>
        private void insertNewFiles(string[] files)
        {
            foreach (var path in files)
            {
                if (string.IsNullOrWhiteSpace(path))
                {
                    continue;
                }
                // FileName holds only the name part, and the full path is kept in FilePath.
                var name = Path.GetFileName(path);
                var dto = new AILogInfoDTO
                {
                    FileName = name,
                    FilePath = path,
                    DocType = _defaultType,
                    ScanDateTime = DateTime.Now,
                    Status = OcrBatchRowItem.ST_PENDING,
                    CreatedBy = Convert.ToString(GlobalVars.currUser)
                };
                var newId = _repo.Insert(dto);
                if (newId > 0)
                {
                    dto.LogID = newId;
                    Rows.Insert(0, rowFromDto(dto));
                }
            }
        }

        /// <summary>
        /// A blank DocType falls back to _defaultType, and a null ErrorMessage becomes empty. For
        /// example, a row logged as Receipt keeps "Receipt" whatever the page default is.
        /// </summary>
        private OcrBatchRowItem rowFromDto(AILogInfoDTO d)
        {
            var row = new OcrBatchRowItem
            {
                LogID = d.LogID,
                AddedTime = d.ScanDateTime.ToString("dd-MM-yyyy HH:mm:ss"),
                FileName = d.FileName,
                FilePath = d.FilePath,
                SelectedType = string.IsNullOrWhiteSpace(d.DocType) ? _defaultType : d.DocType,
                VchNo = d.VchNo,
                PartyName = d.PartyName,
                ErrorMessage = d.ErrorMessage ?? string.Empty,
                StatusCode = d.Status
            };
            // Persist doc-type changes from the row dropdown.
            row.PropertyChanged += (s, e) =>
            {
                // The handler is attached after the initializer, so the initial SelectedType
                // assignment is not written back. Only later dropdown changes reach UpdateDocType,
                // and other property changes are ignored.
                if (e.PropertyName != nameof(OcrBatchRowItem.SelectedType))
                {
                    return;
                }
                try
                {
                    _repo.UpdateDocType(row.LogID, row.SelectedType);
                }
                catch (Exception ex)
                {
                    CommonFnc.logErrorToFile("FrmOcrBatchScan.rowFromDto", "doc type write failed", ex, "", "", 0);
                }
            };
            return row;
        }

        /// <summary>
        /// SrNo is the 1-based position in Rows, so the first row gets 1.
        /// </summary>
        private void renumber()
        {
            for (var i = 0; i < Rows.Count; i++)
            {
                Rows[i].SrNo = i + 1;
            }
        }

        private void addFiles()
        {
            // With the four extensions this produces "*.pdf;*.jpg;*.jpeg;*.png", used both in the
            // filter label and as the filter pattern.
            var filter = "*" + string.Join(";*", _allowedExt);
            var ofd = new Microsoft.Win32.OpenFileDialog
            {
                Title = "Select documents to scan",
                Filter = "Voucher files (" + filter + ")|" + filter,
                Multiselect = true
            };
            // ShowDialog returns bool?, and only an explicit true goes on. Cancelling changes
            // nothing and does not start the service.
            if (ofd.ShowDialog() == true)
            {
                insertNewFiles(ofd.FileNames);
                renumber();
                StartScanning();
            }
        }

        /// <summary>Starts the batch scan service.</summary>
        public void StartScanning()
        {
            OcrBatchScanService.Start();
        }

        /// <summary>
        /// Removing the handler before adding it keeps a single subscription even if this is called
        /// twice. Every row is then refreshed from the log so changes made while detached show up.
        /// The loop runs over a copy of Rows.
        /// </summary>
        public void AttachToService()
        {
            OcrBatchScanService.RowChanged -= onServiceRowChanged;
            OcrBatchScanService.RowChanged += onServiceRowChanged;
            foreach (var row in Rows.ToList())
            {
                onServiceRowChanged(row.LogID);
            }
        }

        /// <summary>
        /// The event is static, so while subscribed it keeps a reference to this view model.
        /// </summary>
        public void DetachFromService()
        {
            OcrBatchScanService.RowChanged -= onServiceRowChanged;
        }

        /// <summary>
        /// Ids not in Rows are ignored, for example entries already dismissed. Status, voucher
        /// number, party and error are re-read from the log, but SelectedType is not. Failures are
        /// only logged.
        /// </summary>
        private void onServiceRowChanged(int logId)
        {
            try
            {
                var row = Rows.FirstOrDefault(r => r.LogID == logId);
                if (row == null)
                {
                    return; // not in this view -- ignore
                }
                var dto = _repo.GetById(logId);
                if (dto == null)
                {
                    return;
                }
                row.StatusCode = dto.Status;
                row.VchNo = dto.VchNo;
                row.PartyName = dto.PartyName;
                row.ErrorMessage = dto.ErrorMessage ?? string.Empty;
            }
            catch (Exception ex)
            {
                CommonFnc.logErrorToFile("FrmOcrBatchScan.onServiceRowChanged", "row refresh failed", ex, "", "", 0);
            }
        }

        /// <summary>
        /// Updates the row first and then the log, passing null as the third value. Exceptions from
        /// UpdateStatus are not caught here.
        /// </summary>
        private void setRowError(OcrBatchRowItem row, string message)
        {
            row.ErrorMessage = message ?? string.Empty;
            row.StatusCode = OcrBatchRowItem.ST_ERROR;
            _repo.UpdateStatus(row.LogID, OcrBatchRowItem.ST_ERROR, null, message ?? string.Empty);
        }

        /// <summary>
        /// Rows whose IsActionEnabled is false are ignored. An Error row is cleared to Pending in
        /// both the UI and the log, and the service is started again. Only a Ready row goes on to
        /// open.
        /// </summary>
        private void onRowAction(OcrBatchRowItem row)
        {
            if (row == null || !row.IsActionEnabled)
            {
                return;
            }
            if (row.StatusCode == OcrBatchRowItem.ST_ERROR)
            {
                row.ErrorMessage = string.Empty;
                row.StatusCode = OcrBatchRowItem.ST_PENDING;
                _repo.UpdateStatus(row.LogID, OcrBatchRowItem.ST_PENDING, null, null);
                StartScanning();
                return;
            }
            if (row.StatusCode != OcrBatchRowItem.ST_READY)
            {
                return;
            }
            openReadyRow(row);
        }

        /// <summary>Per-row "Remove from list": after confirmation the row is
        /// dismissed in the log and removed from the UI.</summary>
        private void onRowDelete(OcrBatchRowItem row)
        {
            // Scanning rows cannot be removed. Only a dialog result of 1 proceeds. Dismiss runs
            // before Remove, so if Dismiss throws the row stays in the list.
            if (row == null || !row.IsDeletable)
            {
                return;
            }
            PopupService.Instance.ShowMessageWithResult(
                MessageBoxType.Attention,
                "Remove from list",
                "Are you sure you want to remove " + row.FileName + "?",
                "Yes",
                "No",
                result =>
                {
                    if (result != 1)
                    {
                        return;
                    }
                    try
                    {
                        _repo.Dismiss(row.LogID);
                        Rows.Remove(row);
                    }
                    catch (Exception ex)
                    {
                        CommonFnc.logErrorToFile("FrmOcrBatchScan.onRowDelete", "dismiss failed", ex, "", "", 0);
                    }
                });
        }

        /// <summary>
        /// Each failure marks the row as Error with a message: no log entry or no StandardJson, a
        /// label TryMapType rejects, a null invoice DTO, or any exception, which is also logged.
        /// </summary>
        private void openReadyRow(OcrBatchRowItem row)
        {
            try
            {
                var dto = _repo.GetById(row.LogID);
                if (dto == null || string.IsNullOrWhiteSpace(dto.StandardJson))
                {
                    setRowError(row, "The scanned data is missing. Please retry the scan.");
                    return;
                }
                short vchType;
                string ocrType;
                if (!TryMapType(row.SelectedType, out vchType, out ocrType))
                {
                    setRowError(row, "Please pick a document type.");
                    return;
                }

                var ocrSvc = new OCRService();
                OcrUnmappedDataDTO unmapped;
                var invoiceDto = ocrSvc.JsonToInvoiceDTO(dto.StandardJson, out unmapped);
                var validation = ocrSvc.ParseValidation(dto.StandardJson);
                if (invoiceDto == null)
                {
                    setRowError(row, "We couldn't read this document. Please retry the scan.");
                    return;
                }
                invoiceDto.Source = (short)16;
                OpenVoucherForm(vchType, invoiceDto, unmapped, validation, row);
            }
            catch (Exception ex)
            {
                CommonFnc.logErrorToFile("FrmOcrBatchScan.openReadyRow", "Failed to open voucher form", ex, "", "", 0);
                setRowError(row, "Couldn't open the voucher form for this document.");
            }
        }

        /// <summary>Opens the voucher form for the row's selected type and
        /// refreshes the opened row when the user returns to this list.</summary>
        private void OpenVoucherForm(short vchType, InvoiceDTO dto, OcrUnmappedDataDTO unmapped,
            OcrValidationDTO validation, OcrBatchRowItem row)
        {
            // Receipt and payment types open the single-entry page, and every other type opens the
            // invoice page. In both cases the OCR data is staged on the page's view model before
            // navigation.
            System.Windows.Controls.Page page;
            Action applyOcr;
            if (vchType == VoucherConstants.RECEIPT || vchType == VoucherConstants.PAYMENT)
            {
                var singleEntryPage = new CreateAccVchSingleEntry(vchType, 1, 0, false);
                var single = singleEntryPage.DataContext as CreateAccVchSingleEntryViewModel;
                // If DataContext is not the expected view model, the page still opens but nothing
                // is staged or applied.
                single?.SetPendingOcr(dto, unmapped, validation, row.LogID);
                page = singleEntryPage;
                applyOcr = () => single?.ApplyPendingOcr();
            }
            else
            {
                var invoicePage = new CreateInvoice(vchType, 1);
                var invoice = invoicePage.DataContext as CreateInvoiceViewModel;
                invoice?.SetPendingOcr(dto, unmapped, validation, row.LogID);
                page = invoicePage;
                applyOcr = () => invoice?.ApplyPendingOcr();
            }

            // On return, the row is re-read from the log by its id, so whatever status the log
            // then holds is shown.
            NavigationService.Instance.NavigateToAndOnReturn(page, () => onServiceRowChanged(row.LogID));

            // Once mounted, push the OCR data into the form's VM.
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, applyOcr);
        }

        // --- label <-> vchtype mapping -------------------

        public static string TypeLabelForVchType(short vchType)
        {
            // The label for VoucherConstants.PURCHASE comes from the default case, so for the six
            // mapped types TryMapType on this label gives back the same voucher type.
            switch (vchType)
            {
                case VoucherConstants.SALE: return TYPE_SALES_INVOICE;
                case VoucherConstants.SALE_RETURN: return TYPE_SALES_RETURN;
                case VoucherConstants.PURCHASE_RETURN: return TYPE_PURCHASE_RETURN;
                case VoucherConstants.RECEIPT: return TYPE_RECEIPT;
                case VoucherConstants.PAYMENT: return TYPE_PAYMENT;
                default: return TYPE_PURCHASE_INVOICE; // 2 and anything else
            }
        }

        /// <summary>Label -> vchtype + the "sale"/"sale_return"/"purchase"/
        /// "purchase_return"/"receipt"/"payment" OCR type string.</summary>
        public static bool TryMapType(string label, out short vchType, out string ocrType)
        {
            // The match is exact and case-sensitive, and a null label goes to the default case.
            // Every path assigns both out values.
            switch (label)
            {
                case TYPE_SALES_INVOICE:
                    vchType = VoucherConstants.SALE;
                    ocrType = "sale";
                    return true;
                case TYPE_PURCHASE_INVOICE:
                    vchType = VoucherConstants.PURCHASE;
                    ocrType = "purchase";
                    return true;
                case TYPE_SALES_RETURN:
                    vchType = VoucherConstants.SALE_RETURN;
                    ocrType = "sale_return";
                    return true;
                case TYPE_PURCHASE_RETURN:
                    vchType = VoucherConstants.PURCHASE_RETURN;
                    ocrType = "purchase_return";
                    return true;
                case TYPE_RECEIPT:
                    vchType = VoucherConstants.RECEIPT;
                    ocrType = "receipt";
                    return true;
                case TYPE_PAYMENT:
                    vchType = VoucherConstants.PAYMENT;
                    ocrType = "payment";
                    return true;
                default:
                    vchType = 0;
                    ocrType = null;
                    return false;
            }
        }

        /// <summary>Extension/size validation: PDF/JPG/JPEG/PNG
        /// only, 2 MB max.</summary>
        public static bool ValidateFile(string path, out string error)
        {
            // A null path becomes "" and has no extension, so it is rejected with the extension
            // message. Extensions are compared after lowercasing, so "SCAN.PNG" passes.
            error = null;
            var ext = Path.GetExtension(path ?? "").ToLowerInvariant();
            if (Array.IndexOf(_allowedExt, ext) < 0)
            {
                error = "Only PDF or image files (.pdf, .jpg, .jpeg, .png).";
                return false;
            }
            try
            {
                // A missing or unreadable file throws here or on Length and returns the read
                // error. For example, a 3 MB file is 3,145,728 > 2,097,152 and fails the size
                // check.
                var fi = new FileInfo(path);
                if (fi.Length > MAX_BYTES)
                {
                    error = "The file is larger than 2 MB.";
                    return false;
                }
            }
            catch
            {
                error = "Couldn't read the file. It may have been moved or deleted.";
                return false;
            }
            return true;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged([CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }

    /// <summary>
    /// One bindable row of the scan list. StatusCode drives every derived display property.
    /// </summary>
    public class OcrBatchRowItem : INotifyPropertyChanged
    {
        // Log status codes.
        public const int ST_PENDING = 0;
        public const int ST_SCANNING = 1;
        public const int ST_READY = 2;
        public const int ST_ERROR = 3;
        public const int ST_PROCESSED = 4;

        /// <summary>
        /// Key for every repository call and for matching service notifications to rows. It does
        /// not raise change notifications.
        /// </summary>
        public int LogID { get; set; }
        private int _srNo;
        public int SrNo { get { return _srNo; } set { _srNo = value; OnPropertyChanged(nameof(SrNo)); } }
        /// <summary>
        /// These three do not notify, so they must be set before the row is bound.
        /// </summary>
        public string AddedTime { get; set; }
        public string FileName { get; set; }
        public string FilePath { get; set; }

        private string _selectedType;
        /// <summary>
        /// The setter raises the event even when the value is unchanged, so choosing the same label
        /// again still triggers UpdateDocType in the view model.
        /// </summary>
        public string SelectedType
        {
            get { return _selectedType; }
            set { _selectedType = value; OnPropertyChanged(nameof(SelectedType)); }
        }

        private string _vchNo = string.Empty;
        private string _partyName = string.Empty;
        public string VchNo { get { return _vchNo; } set { _vchNo = value; OnPropertyChanged(nameof(VchNo)); } }
        public string PartyName { get { return _partyName; } set { _partyName = value; OnPropertyChanged(nameof(PartyName)); } }

        private int _statusCode;
        /// <summary>
        /// Every property derived from _statusCode is notified here. A new derived property must be
        /// added to this list, or bound controls won't refresh.
        /// </summary>
        public int StatusCode
        {
            get { return _statusCode; }
            set
            {
                _statusCode = value;
                OnPropertyChanged(nameof(StatusCode));
                OnPropertyChanged(nameof(Status));
                OnPropertyChanged(nameof(HasError));
                OnPropertyChanged(nameof(IsReady));
                OnPropertyChanged(nameof(IsScanning));
                OnPropertyChanged(nameof(IsProcessed));
                OnPropertyChanged(nameof(IsActionEnabled));
                OnPropertyChanged(nameof(ActionLabel));
                OnPropertyChanged(nameof(IsDeletable));
            }
        }

        public string Status
        {
            get
            {
                // Codes with no case, including ST_PENDING, show "Pending".
                switch (_statusCode)
                {
                    case ST_SCANNING: return "Scanning…";
                    case ST_READY: return "Ready";
                    case ST_ERROR: return "Error";
                    case ST_PROCESSED: return "Processed";
                    default: return "Pending";
                }
            }
        }

        private string _errorMessage = string.Empty;
        public string ErrorMessage { get { return _errorMessage; } set { _errorMessage = value; OnPropertyChanged(nameof(ErrorMessage)); } }

        public bool HasError { get { return _statusCode == ST_ERROR; } }
        public bool IsReady { get { return _statusCode == ST_READY; } }
        public bool IsScanning { get { return _statusCode == ST_SCANNING; } }
        public bool IsProcessed { get { return _statusCode == ST_PROCESSED; } }
        /// <summary>
        /// The action works only for Ready and Error, and every status except Scanning can be
        /// deleted. For example, status 4 shows "Processed" with the "Open" label disabled and
        /// delete allowed.
        /// </summary>
        public bool IsActionEnabled { get { return _statusCode == ST_READY || _statusCode == ST_ERROR; } }
        public bool IsDeletable { get { return _statusCode != ST_SCANNING; } }
        public string ActionLabel { get { return _statusCode == ST_ERROR ? "Retry" : "Open"; } }

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged([CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
