/*
 * Scans a voucher file through OCR and fills this single-entry receipt or payment form from the
 * result. It also validates accounts for entry rows, builds the GST nature option lists, and
 * initialises the view model. A single scan is checked for type, size, readability and PDF state,
 * then needs an internet connection. The scan runs in the background and races a network-drop
 * watcher and an 80-second timer; if the timer wins, the batch service can adopt the scan. Scan
 * results and batch results queued through SetPendingOcr both go through ApplyOcrDto, which maps
 * accounts (possibly through a modal popup) before populating the form. Account checks run in
 * order: existence, blocked flag, user master policy, then the series-level rule.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Constants;
using Controller.Services;
using Controller.OCR;
using CrossCutting;
using Domain.Users.Core;
using Domain.Users.Policies;
using Presentation.Services;
using Presentation.Commands;
using Presentation.Helpers;
using Presentation.Views;

namespace Presentation.ViewModels;

public partial class CreateAccVchSingleEntryViewModel : INotifyPropertyChanged, IKeyHandler, IVchPopupHost
{
    private async void scanFromOcr()
    {
        // The allowed extensions are compared against Path.GetExtension output, so each carries
        // its dot; if the list held ".pdf" and ".png", the pattern would be "*.pdf;*.png".
        var pattern = "*" + string.Join(";*", _ocrAllowedExtensions);
        var dialog = new Microsoft.Win32.OpenFileDialog
        {
            Title = "Select a voucher to scan",
            Filter = "Voucher files (" + pattern + ")|" + pattern,
            Multiselect = true
        };
        if (dialog.ShowDialog() != true)
            return;

        // More than one file goes to the batch scan window
        if (dialog.FileNames != null && dialog.FileNames.Length > 1)
        {
            // The batch window takes every selected file; none of the single-file checks below run
            // for them.
            OcrBatchLauncher.Open(dialog.FileNames, _vchType);
            return;
        }

        var filePath = dialog.FileName;
        // The extension is lower-cased, so "SCAN.PDF" matches only if the allowed list holds
        // ".pdf" in lower case.
        var ext = Path.GetExtension(filePath ?? "").ToLowerInvariant();
        if (Array.IndexOf(_ocrAllowedExtensions, ext) < 0)
        {
            PopupService.Instance.ShowError("Scan & Create", "Please select a PDF or image file (" + string.Join(", ", _ocrAllowedExtensions) + ").");
            return;
        }

        try
        {
            // The size is read inside a try because the file can vanish between the dialog closing
            // and this check.
            if (new FileInfo(filePath).Length > OCR_MAX_FILE_BYTES)
            {
                PopupService.Instance.ShowError("Scan & Create", "The file is larger than 2 MB. Please select a file up to 2 MB.");
                return;
            }
        }
        catch (Exception ex)
        {
            CommonFnc.logErrorToFile("scanFromOcr", "File size check failed", ex);
            PopupService.Instance.ShowError("Scan & Create", "Couldn't read the file. It may have been moved or deleted.");
            return;
        }

        try
        {
            // The empty using block opens and immediately closes the file, which only probes read
            // access; FileShare.ReadWrite lets the probe succeed while another program holds the
            // file for writing.
            using (File.Open(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
            }
        }
        catch (Exception ex)
        {
            CommonFnc.logErrorToFile("scanFromOcr", "File open check failed", ex);
            PopupService.Instance.ShowError("Scan & Create", "Couldn't open the file. It may be open in another program, or you don't have permission to read it.");
            return;
        }

        if (ext == ".pdf")
        {
            // PDFs are pre-checked locally for a password, damage and page count so that an
            // unusable file never reaches the OCR service.
            var pdfCheck = OCRService.CheckPdf(filePath);
            if (pdfCheck.Status == PdfCheckStatus.PasswordProtected)
            {
                PopupService.Instance.ShowError("Scan & Create", "This PDF is password protected. Please remove the password and try again.");
                return;
            }
            if (pdfCheck.Status == PdfCheckStatus.Damaged)
            {
                PopupService.Instance.ShowError("Scan & Create", "This file appears to be damaged or is not a valid PDF. Please try another file.");
                return;
            }
            if (pdfCheck.PageCount > OCR_PDF_MAX_PAGES)
            {
                PopupService.Instance.ShowError("Scan & Create", $"This PDF has {pdfCheck.PageCount} pages. Please upload a PDF with {OCR_PDF_MAX_PAGES} pages or fewer.");
                return;
            }
        }
        else if (!OCRService.IsImageReadable(filePath))
        {
            PopupService.Instance.ShowError("Scan & Create", "This image appears to be damaged. Please try another file.");
            return;
        }

        // Only receipts scan as "receipt"; every other voucher type is sent as "payment".
        var ocrType = _vchType == VoucherConstants.RECEIPT ? "receipt" : "payment";

        // From here on, each early return must clear IsScanning and call EndInlineScan, since both
        // were set before the connectivity check.
        ScanCaption = "Checking your internet connection…";
        OcrBatchScanService.BeginInlineScan();
        IsScanning  = true;

        try
        {
            var internetAvailable = await new BWSService().isInternetAvailable();
            if (!internetAvailable)
            {
                IsScanning = false;
                OcrBatchScanService.EndInlineScan();
                PopupService.Instance.ShowError("Scan & Create", "Internet is not working. Please check your connection and try again.");
                return;
            }
        }
        catch (Exception ex)
        {
            IsScanning = false;
            OcrBatchScanService.EndInlineScan();
            CommonFnc.logErrorToFile("scanFromOcr", "Internet availability check failed", ex);
            PopupService.Instance.ShowError("Scan & Create",  "Internet is not working. Please check your connection and try again.");
            return;
        }

        // cycleScanCaptions is not awaited; it keeps rotating captions until captionCts is
        // cancelled in the finally block.
        ScanCaption = _scanCaptions[0];
        CancellationTokenSource captionCts = new();
        cycleScanCaptions(captionCts.Token);
        string errorToShow = null;
        bool apiOk = false;
        bool scanAborted = false;
        bool handedOff = false;
        bool networkLost = false;
        OcrValidationDTO ocrValidation = null;
        try
        {
            var ocr = new OCRService();
            // The scan runs on the thread pool so the UI stays responsive while the watcher and
            // timer race it.
            var scanTask = Task.Run(() => OcrBatchScanService.RunScan(ocr, filePath, ocrType));
            var netCts = new CancellationTokenSource();
            var netDrop = waitForNetworkDrop(netCts.Token);
            // Three-way race: scan completion, a network drop, or 80 seconds elapsing.
            var finished = await Task.WhenAny(scanTask, netDrop, Task.Delay(80000));
            // The watcher is cancelled whichever task wins, so it does not outlive this scan.
            netCts.Cancel();

            // If the timer wins but AdoptRunningScan returns false, neither flag is set, and the
            // code below waits for scanTask with no further time limit.
            if (finished == netDrop)
                networkLost = true;
            else if (finished != scanTask
                     && OcrBatchScanService.AdoptRunningScan(filePath, FrmOcrBatchScanViewModel.TypeLabelForVchType(_vchType), scanTask))
                handedOff = true;

            if (!networkLost && !handedOff)
            {
                var outcome = await scanTask;
                OcrBatchScanService.EndInlineScan();
                // GSTIN-derived fields are filled in before the DTO is applied, so the form sees
                // them.
                OCRService.applyGstinDerivedFields(outcome.Dto);
                apiOk = outcome.Ok && outcome.Dto is not null;
                ocrValidation = ocr.LastValidation;
                if (apiOk)
                {
                    // A false result marks the scan as aborted, which suppresses the generic error
                    // popup at the end.
                    if (!ApplyOcrDto(outcome.Dto, ocr.LastUnmappedData, ocr.LastValidation))
                    {
                        apiOk = false;
                        scanAborted = true;
                    }
                }
                else
                    errorToShow = string.IsNullOrWhiteSpace(outcome.Resp)
                        ? "We couldn't read this voucher. Please upload a clear, complete copy and try again."
                        : outcome.Resp;
            }
        }
        catch (Exception scanEx)
        {
            // Any exception, including one rethrown by awaiting scanTask, becomes the error text
            // shown to the user.
            CommonFnc.logErrorToFile("scanFromOcr", "OCR scan failed",scanEx);
            apiOk = false;
            errorToShow = scanEx.Message;
        }
        finally
        {
            // Stops the caption cycle and clears the scanning state on every path, including
            // handed-off and failed scans.
            captionCts.Cancel();
            IsScanning         = false;
            OcrBatchScanService.EndInlineScan();
        }

        if (networkLost)
        {
            PopupService.Instance.ShowError("Scan & Create", "Internet is not working. Please check your connection and try again.");
            return;
        }
        if (handedOff)
        {
            PopupService.Instance.ShowInfo("Scan & Create", "This document needs a few more minutes to read. It's scanning in the background under AI Scan — come back in a while and click Open once it's Ready.");
            return;
        }
        // Outcomes: an error popup when the scan failed and was not aborted; validation notes only
        // after a successful apply; nothing when the apply aborted.
        if (!apiOk && !scanAborted)
            PopupService.Instance.ShowError("Scan & Create", errorToShow ?? "Could not read the voucher.");
        else if (apiOk)
            OcrValidationPresenter.ShowIfAny(ocrValidation);
    }

    /// <summary>True when results are queued and should be applied shortly after open.</summary>
    public bool HasPendingOcr => _pendingOcrDto is not null;

    /// <summary>Queue already-computed batch results for this window.</summary>
    public void SetPendingOcr(InvoiceDTO dto, OcrUnmappedDataDTO unmapped, OcrValidationDTO validation, int logId = 0)
    {
        // Only the DTO decides HasPendingOcr; the other values are read along with it in
        // ApplyPendingOcr.
        _pendingOcrDto = dto;
        _pendingOcrUnmapped = unmapped;
        _pendingOcrValidation = validation;
        // The log id defaults to 0 when the caller passes none.
        _batchOcrLogId = logId;
    }

    /// <summary>Apply the queued results once the view has finished loading, then clear the queue.
    /// Any failure is logged and shown as an error.</summary>
    public void ApplyPendingOcr()
    {
        // Nothing is queued, so a second call after a successful apply does nothing.
        if (_pendingOcrDto is null) return;
        var dto = _pendingOcrDto;
        var unmapped = _pendingOcrUnmapped;
        var validation = _pendingOcrValidation;
        // The queue is cleared before applying, so HasPendingOcr turns false even if ApplyOcrDto
        // throws, and the same results are never applied twice.
        _pendingOcrDto = null;
        try
        {
            // Validation notes appear only when the apply succeeded, matching the inline scan
            // path.
            if (ApplyOcrDto(dto, unmapped, validation))
                OcrValidationPresenter.ShowIfAny(validation);
        }
        catch (Exception ex)
        {
            CommonFnc.logErrorToFile("ApplyPendingOcr", "Batch OCR apply failed", ex);
            PopupService.Instance.ShowError("Scan & Create", "Could not fill this voucher from the scan.");
        }
    }

    /// <summary>
    /// Returns true only when the DTO is present, its date passes the current-FY check, and account
    /// mapping succeeds; only then is the form changed.
    /// </summary>
    public bool ApplyOcrDto(InvoiceDTO dto, OcrUnmappedDataDTO unmapped, OcrValidationDTO validation)
    {
        if (dto is null)
        {
            return false;
        }

        // This check runs before the MinValue default below, so an undated document reaches it
        // with MinValue.
        if (!CommonFunctions.OcrDocDateInCurFY(dto.Date))
            return false;

        // A scan with no date takes the form's date, or today if the form has none.
        if (dto.Date == DateTime.MinValue)
            dto.Date = Date ?? DateTime.Today;
        dto.MasterName1 = string.Empty;
        // Receipts are treated as the credit side; this flag chooses between an opposite-party
        // mapping and single-entry mapping of the scanned rows.
        var credit = _vchType == VoucherConstants.RECEIPT;
        if (OCRService.isOcrOppositeMoneyVch(unmapped, credit))
            OCRService.applyOcrOppositeParty(dto, unmapped, credit);
        else
            OCRService.applyOcrSingleEntries(dto, unmapped, credit);

        // This may open the mapping popup; a cancelled or failed mapping leaves the form
        // untouched.
        if (!resolveMoneyOcrMasters(dto))
            return false;

        ScanCaption = "Populating your voucher…";

        // The current series and number replace the scanned ones, so populateFromDTO keeps this
        // form's numbering.
        dto.VchSeriesName = SeriesName;
        dto.VchNo         = InvoiceNumber;
        // The narration is read before populating and assigned after it, so the scanned notes win
        // over anything populateFromDTO sets; a missing note clears the narration.
        var narration = unmapped?.Get(new[] { "voucher_details", "notes" }) ?? string.Empty;
        populateFromDTO(dto);
        reconcileOcrBillRefs();
        Narration = narration;
        // A blank payment mode after populating puts the form in non-cash mode.
        _ocrNonCashMode = string.IsNullOrWhiteSpace(PaymentMode);
        OnPropertyChanged(nameof(ShowSelectAccountHint));

        return true;
    }

    /// <summary>Maps the accounts of <paramref name="dto"/> that have no master yet: remembered
    /// mappings first, then the masters-to-map popup for the rest. Returns true when nothing is
    /// left to map or the popup committed; false otherwise.</summary>
    private bool resolveMoneyOcrMasters(InvoiceDTO dto)
    {
        // Any exception from either pass is logged and reported, and the method returns false.
        try
        {
            // Pass 1: reuse remembered mappings.
            OcrMasterMappingService.applyRememberedMappings(dto);
            // The flag is true for receipts, the same credit-side test used in ApplyOcrDto.
            bool argChqPaymentVch = _vchType == VoucherConstants.RECEIPT;
            var data = OcrMasterMappingService.buildMoneyAccountPass(dto, argChqPaymentVch, false);
            if (data is null || !data.HasAny)
                return true;   // nothing left to map

            // Pass 2: popup for the rows pass 1 could not map.
            IsScanning = false;
            var win = new FrmOcrMasterMapping();
            var vm  = win.ViewModel;
            vm.SetData(data);
            IsWidePopup = true;
            string commitErr = null;
            bool committed = false;

            // Closing the popup only closes the candidate research form; no mappings are
            // committed.
            EventHandler onClose = (_, _) => VchFormCommonFn.closeCandidateResearchForm();
            EventHandler onProceed = (_, _) =>
            {
                try
                {
                    // Mappings are committed inside the Proceed handler, so a commit exception is
                    // stored in commitErr instead of escaping the modal.
                    OcrMasterMappingService.commitMappings(dto, data);
                    committed = true;
                }
                catch (Exception exCommit)
                {
                    commitErr = exCommit.Message;
                }
                // Finish runs whether or not the commit succeeded, so the popup closes either way.
                vm.Finish();
            };
            vm.CloseRequested   += onClose;
            vm.ProceedRequested += onProceed;
            // Both the modal result and committed must be true; committed is read after the modal
            // has returned.
            if (OpenPopupModal(win, () => committed) & committed)
                return true;
            // A failed commit closes the popup too; its reason is shown here.
            if (!string.IsNullOrEmpty(commitErr))
                PopupService.Instance.ShowError("Scan & Create", commitErr);

            return false;
        }
        catch (Exception ex)
        {
            CommonFnc.logErrorToFile("resolveMoneyOcrMasters", "", ex);
            PopupService.Instance.ShowError("Scan & Create", "Could not create or map the accounts. Please try again.");
            return false;
        }
    }

    public bool ValidateAccountForEntry(int row, out string error)
    {
        error = null;
        // Out-of-range rows and rows with no account name pass with a null error.
        if (row < 0 || row >= Entries.Count) return true;
        var accountName = Entries[row].AccountName;
        if (string.IsNullOrEmpty(accountName)) return true;
        // The cached master is passed as a hint so ValidateAccountByName skips a second lookup.
        var accMastHint = getCachedAccMast(Entries[row]);
        return ValidateAccountByName(accountName, out error, accMastHint);
    }

    /// <summary>Cached account lookup for the row's AccountName; the lookup is
    /// skipped while the name is unchanged.</summary>
    private AccountDTO getCachedAccMast(AccEntryViewModel row)
    {
        if (row is null) return null;
        // The name match ignores case and surrounding spaces: a cached "Cash " is reused for
        // "cash".
        if (row.tmpAccMast is not null
            && string.Equals(row.tmpAccMast.Name?.Trim(),
                             row.AccountName?.Trim(),
                             StringComparison.OrdinalIgnoreCase))
            return row.tmpAccMast;
        // On a miss the lookup result, null included, replaces the cache.
        row.tmpAccMast = _accountService.getAccountByName(row.AccountName);
        return row.tmpAccMast;
    }

    /// <summary>Returns true when the account exists, isn't blocked, and is permitted in the current voucher context.</summary>
    public bool ValidateAccountByName(string accountName, out string error, AccountDTO accMastHint = null)
    {
        error = null;
        if (string.IsNullOrEmpty(accountName)) return true;

        // A hint is used as is, without checking that its name matches accountName.
        var accMast = (accMastHint ?? _accountService.getAccountByName(accountName));
        if (accMast is null)
        {
            error = "Account not found.";
            return false;
        }
        if (accMast.MasterBlocked)
        {
            error = $"Account '{accountName}' is blocked. ({accMast.BlockedNotes})";
            return false;
        }

        // canUseMaster returns a delegate; the permission is evaluated when it is invoked below.
        var masterPolicy = MasterControlPolicy.canUseMaster(
            inputAsPerMaster : 2,
            mastCode         : accMast.tmpCode,
            vchType          : _vchType,
            series           : _vchSeriesCode,
            isCreditSide     : true,
            accMastGrpCode   : accMast.tmpParentGrpCode
        );

        if (!masterPolicy())
        {
            // The message falls back to "current user" when no session profile is loaded.
            error = $"Data Entry with this Account - '{accountName}' is not allowed to user - {UserSession.userContext?.profile?.userName ?? "current user"}.";
            return false;
        }

        var accSide = _vchType == VoucherConstants.RECEIPT;
        // The out error from the series check is discarded; this method writes its own message.
        if (!ValidateSeriesLevelMasterControl(accMast.tmpCode, accSide, out _))
        {
            error = $"Data Entry with this Account - '{accountName}' is not allowed in this Voucher Series.";
            return false;
        }

        return true;
    }

    /// <summary>Applies the series-level master control (RestrictionType 2 excludes the configured
    /// group, otherwise only that group is allowed). Returns true when the account is allowed.</summary>
    private bool ValidateSeriesLevelMasterControl(int accountCode, bool isCreditSide, out string error)
    {
        error = null;
        // A series code of 0 applies no series-level restriction.
        if (_vchSeriesCode == 0) return true;
        try
        {
            // A missing configuration, or a rule with restriction off or no configured master,
            // allows any account.
            var cfg = getControlMastersInVchCached();
            if (cfg is null) return true;

            // The credit side reads ItemControl and the other side reads AccControl.
            var rule = isCreditSide ? cfg.ItemControl : cfg.AccControl;
            if (rule is null || !rule.Restriction || rule.MastCode == 0)
                return true;

            // Example: with RestrictionType 2 and the account under the configured group, it is
            // rejected; with any other type, the same account is allowed and an account outside
            // the group is rejected.
            var grpOnly = rule.RestrictionType == 2;
            var naturesMatch = CommonFnc.IfChild(accountCode, rule.MastCode);
            return grpOnly ? !naturesMatch : naturesMatch;
        }
        catch (Exception)
        {
            return true; // soft-fail to not block the user when the rule cannot be evaluated
        }
    }

    #region Overriden Variables

    public bool IsPrevFyView => _isPrevFyView;
    public bool NoModifyRight { get; set; }

    private bool blockedInPrevFyView(bool showMsg = false)
    {
        // Editing is blocked in a previous-FY view or when the user lacks modify rights; otherwise
        // this returns false without a message.
        if (!_isPrevFyView && !NoModifyRight) return false;
        if (showMsg)
        {
            // The previous-FY text takes priority when both conditions hold.
            PopupService.Instance.FieldInvalidMsg(
                  _isPrevFyView ? "This voucher belongs to some other F.Y. and cannot be modified." : $"You don't have rights to modify {CommonFnc.vchType2FullName(_vchType, 0L, false)} voucher.",
                  "Can't Change !");
        }
        return true;
    }

    #endregion Overriden Variables
    #region Fields

    private VchConfigDTO _vchConfig = new VchConfigDTO();
    private VchSeriesConfigService _vchSeriesConfigService = new VchSeriesConfigService();

    public VchOtherInfoDTO VchOtherInfoDetails { get; set; } = new VchOtherInfoDTO();
    private InvoiceDTO _repeatData = new InvoiceDTO();

    private string _originalSeriesName = "";
    private string _originalVchNo = "";

    public AccVchLabels Labels { get; } = new AccVchLabels();
    private DateTime? _date = DateTime.Today;
    private string _type = "Regular";
    
    private string _oldPaymentMode = string.Empty;
    private VchGstSumDTO _vchGstSumAcc = new VchGstSumDTO();
    private GSTAdvanceService _gstAdvanceService = new GSTAdvanceService(null);
    private GSTAdvanceRefAdjustData _gstAdvanceRefAdjustData = new GSTAdvanceRefAdjustData();
  
    private GstJvDTO _gstJVData = new GstJvDTO();
    #region Option buttons and menu item icon path properties
    private string _backCommandSource = "/Assets/Icons/Black_Color_Icons/arrow-left.png";
    private string _starSource = "/Assets/Icons/Black_Color_Icons/star-empty.png";
    private string _editSource = "/Assets/Icons/Black_Color_Icons/edit.png";
    private string _settingSource = "/Assets/Icons/Black_Color_Icons/settings.png";
    public ObservableCollection<string> SettingsMenuItems { get; set; } = new ObservableCollection<string>
    {
        "Print","Email","Delete Voucher","Audit Trail",
    };

    #endregion Option buttons and menu item icon path properties
    /// <summary>
    /// Default caption, shown until the scan flow replaces it.
    /// </summary>
    private string _scanCaption = "Scanning your voucher…";    // scan-time caption 

    private string _voucherImagePath = "";
    private string _partyImagePath = "";

    public List<CCDataDTO> CCEntries { get; private set; } = new List<CCDataDTO>();

    /// <summary>
    /// -1 means no bill-by-bill row is current.
    /// </summary>
    private int _currentBBRow = -1;
    private List<ReferenceDTO> _paymentModeBillRefs = new List<ReferenceDTO>();
    private SubLedgerDetailsData _subLedgerDetailsData = new SubLedgerDetailsData();
    /// <summary>
    /// -1 means no sub-ledger row is current.
    /// </summary>
    private int _currentSubLedgerRow = -1;
    private OptionalFieldsData _optionalFieldsData = new OptionalFieldsData();

    private readonly Queue<AfterSaveActionType> _pendingSteps  = new();

    private string _seriesCantChangeMsg = "";
    private string _saveDisabledReason = "";
    private readonly Stopwatch _savePerfSw = new Stopwatch();
    private readonly List<SavePerfRow> _savePerfRows = new List<SavePerfRow>();
    /// <summary>
    /// Ordinal comparison, so keys that differ only in case are cached separately.
    /// </summary>
    private readonly Dictionary<string, bool> _saveScopeBoolCache = new(StringComparer.Ordinal);

    private readonly Dictionary<long, AccountDTO> _saveScopeAcctCache = new();

    private string _userDetailsText = "";

    #endregion Fields
    public CreateAccVchSingleEntryViewModel(short vchType, int inputMode = 1, long vchCode = 0L, bool isPrevFyView = false, int prevFyYear = 0)
    {
        _vchType = vchType;
        _inputMode = inputMode;
        _vchCode = vchCode;

        // The previous-FY view holds only when the flag is set, the year is positive, and it
        // differs from the current FY; for example, a flag with year 0 gives a normal view and
        // _prevFyYear 0.
        _isPrevFyView = isPrevFyView && prevFyYear > 0 && prevFyYear != Controller.Constants.CompSettings.CurFY.Year;
        _prevFyYear = _isPrevFyView ? prevFyYear : 0;

        // False only for input mode 2, the mode that loads an existing voucher below.
        _gstAdjustmentTobeUpdated = inputMode != 2;
        _invoiceService = new Controller.Services.InvoiceService();
        _accountService = new AccountService();
        _vchConfigService = new Controller.Services.VchConfigService();
        _subLedgerService = new SubLedgerService();
        // Falls back to null when the registry isn't initialised.
        try { _tdsRepo = Controller.Registry.ServiceRegistry.Resolve<Controller.Interfaces.ITDSRepository>(); } catch { _tdsRepo = null; }
        var wasService = new WarningAlarmService();
        // Warning alarms are loaded once per instance for the company's country.
        _warningAlarms = wasService.loadWarningAlarmConfiguration(CompSettings.Country, false);

        applyLabels(_vchType, _inputMode);
        loadDropDownData();
        loadRepeatDataByVchType();
        initializeDefaults();

        // Pre-size the entries grid so every row the control needs exists at load.
        var entryCount = 30;
        try
        {
            // A positive MaxAcc from the master settings overrides the 30-row default; zero, a
            // negative value, or an exception keeps 30.
            var maxElmtInGrid = new MasterService().getMaxElmtInGrid();
            if (maxElmtInGrid.MaxAcc > 0)
                entryCount = maxElmtInGrid.MaxAcc;
        }
        catch
        {
            // keep the 30-row default
        }
        Entries = new ObservableCollection<AccEntryViewModel>();
        for (var i = 0; i < entryCount; i++)
        {
            var entry = new AccEntryViewModel();
            // Each pre-created row is hooked to Entry_PropertyChanged before it is added to the
            // collection.
            entry.PropertyChanged += Entry_PropertyChanged;
            Entries.Add(entry);
        }

        SaveCommand = new RelayCommand(_ => save());
        CloseCommand = new RelayCommand(_ => escapeKeyHandler());
        ToggleStarCommand = new RelayCommand(_ => toggleStar());
        ToggleSettingsCommand = new RelayCommand(_ => IsSettingsOpen = !IsSettingsOpen);
        ScanOcrCommand = new RelayCommand(_ => scanFromOcr());
        SaveVoucherImageCommand = new RelayCommand(saveVoucherImage);
        // The image commands other than save are enabled only while _isVoucherImageInDb is true.
        EnlargeVoucherImageCommand = new RelayCommand(enlargeVoucherImage, _ => _isVoucherImageInDb);
        ExtractVoucherImageCommand = new RelayCommand(extractVoucherImage, _ => _isVoucherImageInDb);
        DeleteVoucherImageCommand = new RelayCommand(deleteVoucherImage, _ => _isVoucherImageInDb);
        // The favorites events keep the star icon in step with changes made elsewhere;
        // UpdateStarState sets its initial state.
        FavoritesService.FavoriteRemoved += onFavoriteRemoved;
        FavoritesService.FavoriteAdded += onFavoriteAdded;
        UpdateStarState();
        if (_inputMode == 2 && _vchCode > 0)
        {
            // The loading flag is set for the whole load and reset by finally, even if loadVoucher
            // throws.
            _isLoadingData = true;
            try { loadVoucher(_vchCode); } finally { _isLoadingData = false; }
        }
    }

    private void loadDropDownData()
    {
        try
        {
            // A null list, an empty list or an exception all leave SeriesOptions holding just
            // "Main".
            var seriesList = _invoiceService.GetSeriesList(_vchType);
            if (seriesList is not null)
            {
                SeriesOptions = new ObservableCollection<string>(seriesList);
            }
            else
            {
                SeriesOptions = new ObservableCollection<string>();
            }

            if (SeriesOptions.Count == 0)
            {
                SeriesOptions.Add("Main");
            }
        }
        catch
        {
            SeriesOptions = new ObservableCollection<string> { "Main" };
        }

        // The type options come out as "Regular" then "PDC".
        TypeOptions = new ObservableCollection<string> { pdcType2Str(0), pdcType2Str(1) };

        // The GST nature texts follow the order of the codes, which is the order shown in the
        // dropdown.
        List<int> gstRecTypes = getGSTNatureListCol(_vchType);
        GSTNatureOptions = new ObservableCollection<string>();
        foreach (int recType in gstRecTypes)
        {
            GSTNatureOptions.Add(gstRecTypeNum2Str(recType, _vchType));
        }

        PaymentModeOptions = new ObservableCollection<string>
        {
        };
    }

    public string pdcType2Str(int p_Type)
    {
        if (p_Type == 1)
            return "PDC";
        else
            return "Regular";
    }

    public List<int> getGSTNatureListCol(int p_VchType)
    {
        List<int> __gstRecTypes = new List<int>();
        var isAdvanceRecGst = Controller.Constants.CompSettings.GSTOnAdvanceReceipt;
        _ = Controller.Constants.CompSettings.ApplicableVATUAE;
        int AppAcct = 1;

        // -1 yields every code in this list, whatever the voucher type.
        if (p_VchType == -1)
        {
            __gstRecTypes.Add(0);
            __gstRecTypes.Add(1);
            __gstRecTypes.Add(2);
            __gstRecTypes.Add(51);
            __gstRecTypes.Add(52);
            __gstRecTypes.Add(53);
            __gstRecTypes.Add(54);
            __gstRecTypes.Add(56);
            __gstRecTypes.Add(57);
            __gstRecTypes.Add(61);
            __gstRecTypes.Add(63);
            __gstRecTypes.Add(66);
            __gstRecTypes.Add(62);
            __gstRecTypes.Add(65);
            __gstRecTypes.Add(70);
            __gstRecTypes.Add(71);
        }
        else if (p_VchType == VoucherConstants.DR_NOTE)
        {
            // With AppAcct at 1, a debit note gets 51, 54 and 0, which read as "Dr. Note Issued
            // against Sale", "Cr. Note Received against Purchase" and "Not Applicable".
            if (AppAcct != 2)
                __gstRecTypes.Add(51);
            __gstRecTypes.Add(54);
            __gstRecTypes.Add(0);

        }
        else if (p_VchType == VoucherConstants.CR_NOTE)
        {
            if (AppAcct != 2)
                __gstRecTypes.Add(52);
            __gstRecTypes.Add(53);
            __gstRecTypes.Add(0);

        }
        else if (p_VchType == VoucherConstants.RECEIPT)
        {
            __gstRecTypes.Add(0);
            // With advance-receipt GST on, a receipt offers "Not Applicable" and "Advance
            // Receipt"; with it off, only "Not Applicable".
            if (isAdvanceRecGst)
                __gstRecTypes.Add(56);
        }
        else if (p_VchType == VoucherConstants.JOURNAL)
        {
            __gstRecTypes.Add(0);
            __gstRecTypes.Add(63);
            __gstRecTypes.Add(66);
            __gstRecTypes.Add(62);
            __gstRecTypes.Add(65);
            __gstRecTypes.Add(70);
            __gstRecTypes.Add(71);
            __gstRecTypes.Add(54);
            __gstRecTypes.Add(53);
            __gstRecTypes.Add(61);
            __gstRecTypes.Add(2);
            __gstRecTypes.Add(1);
        }
        else if (p_VchType == VoucherConstants.PAYMENT)
        {
            __gstRecTypes.Add(0);
            __gstRecTypes.Add(63);
            __gstRecTypes.Add(66);
            __gstRecTypes.Add(62);
            __gstRecTypes.Add(65);
            __gstRecTypes.Add(70);
            __gstRecTypes.Add(71);
            if (isAdvanceRecGst)
                __gstRecTypes.Add(57);
            __gstRecTypes.Add(1);
            __gstRecTypes.Add(106);
        }

        // Other voucher types get code 0, so the list is never empty.
        if (__gstRecTypes.Count == 0)
        {
            __gstRecTypes.Add(0);
        }

        return __gstRecTypes;
    }

    public string gstRecTypeNum2Str(int p_Num, int p_VchType = 0)
    {
        // Codes not listed here return an empty string.
        switch (p_Num)
        {
            case 54:
                return "Cr. Note Received against Purchase";
            case 52:
                return "Cr. Note Issued against Sale";
            case 53:
                return "Dr. Note Received against Purchase";
            case 51:
                return "Dr. Note Issued against Sale";
            case 0:
                // Code 0 reads as "Not Applicable" for these five voucher types and as "Not
                // Applicable/Non-GST" for the rest, including the default type 0.
                if (p_VchType == VoucherConstants.RECEIPT || p_VchType == VoucherConstants.DR_NOTE || p_VchType == VoucherConstants.CR_NOTE || p_VchType == VoucherConstants.PAYMENT || p_VchType == VoucherConstants.JOURNAL)
                    return "Not Applicable";
                else
                    return "Not Applicable/Non-GST";
            case 56:
                return "Advance Receipt";
            case 57:
                return "Refund against Advance Receipt";
            case 1:
                return "GST Payment to Government";
            case 2:
                return "GST Tax Adjustments";
            case 61:
                return "Consolidated RCM Payable";
            case 62:
                return "RCM Expense";
            case 63:
                return "Registered Expense (B2B)";
            case 65:
                return "Exempt Expense";
            case 66:
                return "Tax Paid Expense (B2C)";
            case 67:
                return "Advance Payment to Unreg. Dealer";
            case 68:
                return "Refund against Advance Payment";
            case 70:
                return "Composition Expense";
            case 71:
                return "Non-GST Expense";
            case 106:
                return "Payment against Reverse Charge Invoices";
            default:
                return "";
        }
    }

    /// <summary>True when SelectedGSTNature is empty or a member of GSTNatureOptions
    /// (case-insensitive); otherwise warns "Invalid Entry" and returns false.</summary>
    public bool validateGSTNature()
    {
        // The check is skipped when the GST nature is hidden, not chosen, or there are no options
        // yet.
        if (!ShowGSTNature) return true;
        if (string.IsNullOrWhiteSpace(SelectedGSTNature)) return true;
        if (GSTNatureOptions is null) return true;
        // The match ignores case, so "advance receipt" passes when "Advance Receipt" is listed.
        if (!GSTNatureOptions.Any(opt => string.Equals(opt, SelectedGSTNature, StringComparison.OrdinalIgnoreCase)))
        {
            PopupService.Instance.ShowWarning("Invalid Entry", "GST Nature has been selected incorrectly. Kindly choose the correct GST Nature to proceed");
            return false;
        }
        return true;
    }

    /// <summary>
    /// This is the inverse of gstRecTypeNum2Str; text matching a GSTNatureOptions entry in any case
    /// is read as that entry, and any text not listed maps to 0.
    /// </summary>
    public int GSTRecTypeStr2Num(string p_Str)
    {
        // Empty text maps to 0, the same code as "Not Applicable".
        if (string.IsNullOrEmpty(p_Str)) return 0;
        // The text is replaced by the matching option's exact spelling, so "advance receipt"
        // becomes "Advance Receipt" and maps to 56; text not in the options keeps its own case and
        // must then match exactly.
        p_Str = GSTNatureOptions?.FirstOrDefault(opt => string.Equals(opt, p_Str, StringComparison.OrdinalIgnoreCase)) ?? p_Str;
        if (p_Str == "Cr. Note Received against Purchase") return 54;
        if (p_Str == "Cr. Note Issued against Sale") return 52;
        if (p_Str == "Dr. Note Received against Purchase") return 53;
        if (p_Str == "Dr. Note Issued against Sale") return 51;
        if (p_Str == "Not Applicable" || p_Str == "Not Applicable/Non-GST") return 0;
        if (p_Str == "Advance Receipt") return 56;
        if (p_Str == "Refund against Advance Receipt") return 57;
        if (p_Str == "GST Payment to Government") return 1;
        if (p_Str == "GST Tax Adjustments") return 2;
        if (p_Str == "Consolidated RCM Payable") return 61;
        if (p_Str == "RCM Expense") return 62;
        if (p_Str == "Registered Expense (B2B)") return 63;
        if (p_Str == "Exempt Expense") return 65;
        if (p_Str == "Tax Paid Expense (B2C)") return 66;
        if (p_Str == "Advance Payment to Unreg. Dealer") return 67;
        if (p_Str == "Refund against Advance Payment") return 68;
        if (p_Str == "Composition Expense") return 70;
        if (p_Str == "Non-GST Expense") return 71;
        if (p_Str == "Payment against Reverse Charge Invoices") return 106;
        // Any unrecognised text maps to 0, which cannot be told apart from "Not Applicable".
        return 0;
    }
}
