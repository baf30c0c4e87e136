using Presentation.Commands;
using Controller.Constants;
using Controller.Helpers;
using Controller.DTOs;
using Controller.Registry;
using Controller.Services;
using Domain.Entities;
using Presentation.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;

namespace Presentation.ViewModels
{
    public partial class CreateAccVchDoubleEntryViewModel : INotifyPropertyChanged, IKeyHandler, Presentation.Helpers.IVchPopupHost
    {
        // Completes once the network has been reported unavailable on several consecutive checks.
        private async System.Threading.Tasks.Task waitForNetworkDrop(System.Threading.CancellationToken token)
        {
            int down = 0;
            try
            {
                while (!token.IsCancellationRequested)
                {
                    await System.Threading.Tasks.Task.Delay(3000, token);
                    if (System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable()) down = 0;
                    else if (++down >= 4) return;
                }
            }
            catch (OperationCanceledException) { }
        }

        // Animates the single loader message, swapping to the next caption every few seconds.
        private async System.Threading.Tasks.Task cycleScanCaptions(System.Threading.CancellationToken token)
        {
            try
            {
                int i = 0;
                while (!token.IsCancellationRequested)
                {
                    ScanCaption = _scanCaptions[i % _scanCaptions.Length];
                    i++;
                    await System.Threading.Tasks.Task.Delay(1900, token);
                }
            }
            catch (OperationCanceledException) { }
        }

        /// <summary>
        /// OCR scan from the toolbar button. Several selected files go to the batch-scan form;
        /// a single PDF/image is checked, scanned and applied to the form. The modal loader
        /// stays up for the whole scan + population so the user can't fiddle with the form mid-fill.
        /// </summary>
        private async void scanFromOcr()
        {
            string filter = "*" + string.Join(";*", _ocrAllowedExtensions);
            var dlg = new Microsoft.Win32.OpenFileDialog
            {
                Title = "Select a voucher to scan",
                Filter = "Voucher files (" + filter + ")|" + filter,
                Multiselect = true
            };
            if (dlg.ShowDialog() != true) return;

            // 2+ files → hand the whole selection to the background batch-scan form and pop
            // it open. Single file keeps the existing inline scan below unchanged.
            if (dlg.FileNames != null && dlg.FileNames.Length > 1)
            {
                Helpers.OcrBatchLauncher.Open(dlg.FileNames, _vchType);
                return;
            }

            string file = dlg.FileName;
            string ext = Path.GetExtension(file ?? "").ToLowerInvariant();
            if (Array.IndexOf(_ocrAllowedExtensions, ext) < 0)
            {
                PopupService.Instance.ShowError("Scan & Create", "Please select a PDF or image file (" + string.Join(", ", _ocrAllowedExtensions) + ").");
                return;
            }

            // Size cap (2 MB) — checked before anything heavier runs.
            try
            {
                if (new FileInfo(file).Length > OCR_MAX_FILE_BYTES)
                {
                    PopupService.Instance.ShowError("Scan & Create", "The file is larger than 2 MB. Please select a file up to 2 MB.");
                    return;
                }
            }
            catch (Exception exSize)
            {
                CommonFnc.logErrorToFile("scanFromOcr", "File size check failed", exSize, "", "");
                PopupService.Instance.ShowError("Scan & Create", "Couldn't read the file. It may have been moved or deleted.");
                return;
            }

            // Access check — caught here, with a clear message, before anything heavier runs.
            try
            {
                using (File.Open(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)) { }
            }
            catch (Exception exAccess)
            {
                CommonFnc.logErrorToFile("scanFromOcr", "File open check failed", exAccess, "", "");
                PopupService.Instance.ShowError("Scan & Create", "Couldn't open the file. It may be open in another program, or you don't have permission to read it.");
                return;
            }

            bool isPdf = (ext == ".pdf");

            // Pre-scan validation so the user sees why a file was rejected, not just "invalid".
            if (isPdf)
            {
                var check = Controller.OCR.OCRService.CheckPdf(file);
                if (check.Status == CrossCutting.PdfCheckStatus.Password)
                {
                    PopupService.Instance.ShowError("Scan & Create", "This PDF is password protected. Please remove the password and try again.");
                    return;
                }
                if (check.Status == CrossCutting.PdfCheckStatus.Corrupt)
                {
                    PopupService.Instance.ShowError("Scan & Create", "This file appears to be damaged or is not a valid PDF. Please try another file.");
                    return;
                }
                if (check.PageCount > OCR_PDF_MAX_PAGES)
                {
                    PopupService.Instance.ShowError("Scan & Create", "This PDF has " + check.PageCount + " pages. Please upload a PDF with " + OCR_PDF_MAX_PAGES + " pages or fewer.");
                    return;
                }
            }
            else if (!Controller.OCR.OCRService.IsImageReadable(file))
            {
                PopupService.Instance.ShowError("Scan & Create", "This image appears to be damaged. Please try another file.");
                return;
            }

            // Voucher kind driven by the current screen — a Receipt screen reads a receipt.
            string ocrType = (_vchType == EnumConstants.VchType.Receipt) ? "receipt" : "payment";

            // Immediate feedback the instant Open is clicked — before anything else runs.
            ScanCaption = "Checking your internet connection…";

            // Suppress the shared batch-watcher while the inline modal owns this scan, so the
            // finished job isn't also offered through the batch form afterwards.
            OcrBatchScanService.BeginInlineScan();

            IsScanning = true;

            // Internet reachability gate — only to confirm we're online before starting;
            // this is not the scan's deadline.
            try
            {
                var bws = new BWSService();
                if (!await bws.isInternetAvailable())
                {
                    IsScanning = false;
                    OcrBatchScanService.EndInlineScan();
                    PopupService.Instance.ShowError("Scan & Create", "Internet is not working. Please check your connection and try again.");
                    return;
                }
            }
            catch (Exception exNet)
            {
                IsScanning = false;
                OcrBatchScanService.EndInlineScan();
                CommonFnc.logErrorToFile("scanFromOcr", "Internet availability check failed", exNet, "", "");
                PopupService.Instance.ShowError("Scan & Create", "Internet is not working. Please check your connection and try again.");
                return;
            }

            ScanCaption = _scanCaptions[0];
            var captionCts = new System.Threading.CancellationTokenSource();
            _ = cycleScanCaptions(captionCts.Token);

            string errorToShow = null;
            bool apiOk = false;
            bool scanAborted = false;
            bool handedOff = false;     // scan moved to the background batch watcher (popup closed)
            bool networkLost = false;
            Controller.OCR.OcrValidationDTO ocrValidation = null;
            try
            {
                var ocr = new Controller.OCR.OCRService();
                var scanTask = System.Threading.Tasks.Task.Run(() => OcrScanWorker.ScanFile(ocr, file, ocrType));

                // No fixed deadline for the scan itself, but if the internet drops
                // we say so right away rather than waiting out the hang-up.
                var netCts = new System.Threading.CancellationTokenSource();
                var netDrop = waitForNetworkDrop(netCts.Token);

                // Still waiting after 80 seconds → hand the scan to the background batch watcher
                // (popup closes, watcher takes the finished result, user is told to check back).
                var claimPrompt = System.Threading.Tasks.Task.Delay(80000);
                var first = await System.Threading.Tasks.Task.WhenAny(scanTask, netDrop, claimPrompt);
                netCts.Cancel();

                if (first == netDrop)
                {
                    networkLost = true;   // internet dropped mid-scan → reported below
                }
                else if (first != scanTask &&
                         OcrBatchScanService.AdoptRunningScan(file,
                             FrmOcrBatchScanViewModel.TypeLabelForVchType(_vchType), scanTask))
                {
                    handedOff = true;     // background watcher owns the finished result now
                }

                if (!networkLost && !handedOff)
                {
                    var outcome = await scanTask;
                    OcrBatchScanService.EndInlineScan();
                    if (outcome.GstinValidated)
                        Controller.OCR.OCRService.applyGstinDerivedFields(outcome.Dto);
                    apiOk = outcome.Ok && (outcome.Dto != null);
                    ocrValidation = ocr.LastValidation;
                    if (apiOk)
                    {
                        if (!ApplyOcrDto(outcome.Dto, ocr.LastUnmappedData, ocr.LastValidation))
                        {
                            apiOk = false;             // aborted (date outside F.Y. / mapping cancelled) — nothing to flag
                            scanAborted = true;
                        }
                    }
                    else
                    {
                        errorToShow = string.IsNullOrWhiteSpace(outcome.Resp)
                            ? "We couldn't read this voucher. Please upload a clear, complete copy and try again."
                            : outcome.Resp;
                    }
                }
            }
            catch (Exception scanEx)
            {
                CommonFnc.logErrorToFile("scanFromOcr", "OCR scan failed", scanEx, "", "");
                apiOk = false;
                errorToShow = scanEx.Message;
            }
            finally
            {
                captionCts.Cancel();
                IsScanning = false;
                OcrBatchScanService.EndInlineScan();
            }

            if (networkLost)
            {
                // The internet failed during the scan — screen left unchanged.
                PopupService.Instance.ShowError("Scan & Create", "Internet is not working. Please check your connection and try again.");
                return;
            }

            if (handedOff)
            {
                PopupService.Instance.ShowInfo("Scan & Create", "This document needs a few more minutes to read. It's scanning in the background under AI Scan — come back in a while and click Open once it's Ready.");
                return;
            }

            if (!apiOk && !scanAborted)
            {
                PopupService.Instance.ShowError("Scan & Create", errorToShow ?? "Could not read the voucher.");
            }
            else if (apiOk)
            {
                // Data fully applied — now surface whatever gaps the scan flagged.
                Helpers.OcrValidationPresenter.ShowIfAny(ocrValidation);
            }
        }

        #region Batch-scan popup integration

        /// <summary>True when this voucher screen still waits for an OCR payload to be applied.</summary>
        public bool HasPendingOcr { get { return _pendingOcrDto != null; } }

        /// <summary>Stores the screen's scan payload without touching controls — the
        /// form is usually not loaded yet when the payload is handed over.</summary>
        public void SetPendingOcr(Controller.DTOs.InvoiceDTO dto,
                                  Controller.OCR.OcrUnmappedDataDTO unmapped,
                                  Controller.OCR.OcrValidationDTO validation)
        {
            _pendingOcrDto = dto;
            _pendingOcrUnmapped = unmapped;
            _pendingOcrValidation = validation;
        }

        /// <summary>Applies the stored payload once the voucher window has loaded and,
        /// when it was applied, shows the validation notes.</summary>
        public void ApplyPendingOcr()
        {
            if (_pendingOcrDto == null) return;
            var dto = _pendingOcrDto;
            var unmapped = _pendingOcrUnmapped;
            var validation = _pendingOcrValidation;
            _pendingOcrDto = null;
            try
            {
                if (ApplyOcrDto(dto, unmapped, validation))
                    Helpers.OcrValidationPresenter.ShowIfAny(validation);
            }
            catch (Exception ex)
            {
                CommonFnc.logErrorToFile("ApplyPendingOcr", "Batch OCR apply failed", ex, "", "");
                PopupService.Instance.ShowError("Scan & Create", "Could not fill this voucher from the scan.");
            }
        }

        #endregion

        /// <summary>
        /// Applies a parsed OCR payload to the voucher form after its masters have been mapped
        /// or created. Returns false if the scan was aborted and nothing was applied.
        /// </summary>
        public bool ApplyOcrDto(Controller.DTOs.InvoiceDTO dto, Controller.OCR.OcrUnmappedDataDTO unmapped, Controller.OCR.OcrValidationDTO validation)
        {
            if (dto == null) return false;

            // Gate: a document dated outside the current F.Y. aborts the whole scan
            // before any form field or account is created or touched.
            if (!Helpers.CommonFunctions.OcrDocDateInCurFY(dto.Date))
                return false;

            // A parse that left no date takes the form's date, else today.
            if (dto.Date == DateTime.MinValue) dto.Date = Date ?? DateTime.Today;

            dto.MasterName1 = string.Empty;

            bool isReceipt = (_vchType == EnumConstants.VchType.Receipt);

            // When the document sits against a cash/bank account the party goes on the opposite
            // row; otherwise fall back to the on-voucher double entry.
            bool oppositeMoneyVch = Controller.OCR.OCRService.isOcrOppositeMoneyVch(unmapped, isReceipt);
            if (oppositeMoneyVch)
                Controller.OCR.OCRService.applyOcrOppositeParty(dto, unmapped, isReceipt);

            bool doubleEntry = !oppositeMoneyVch &&
                Controller.OCR.OCRService.applyOcrDoubleEntries(dto, unmapped);

            // Map / create each named master FIRST; any abort here leaves the form untouched.
            if (!resolveMoneyOcrMasters(dto, doubleEntry))
                return false;

            ScanCaption = "Populating your voucher…";

            dto.VchSeriesName = SeriesName;
            dto.VchNo = InvoiceNumber;
            string ocrNarration = unmapped?.Get("voucher_details", "notes") ?? string.Empty;
            populateFromDTO(dto);
            Narration = ocrNarration;

            return true;
        }

        /// <summary>
        /// Maps / creates every named master an OCR scan produced strictly before anything
        /// touches the form. Remembered mappings are applied first; anything still open goes
        /// to the pre-filled correction popup, and a cancel there cancels the whole scan.
        /// </summary>
        private bool resolveMoneyOcrMasters(Controller.DTOs.InvoiceDTO dto, bool doubleEntry)
        {
            try
            {
                // 1) Silent auto-mapping: reuse mappings the user already approved earlier.
                Controller.OCR.OcrMasterMappingService.applyRememberedMappings(dto);

                // 2) Detect what still needs a choice.
                bool isReceipt = (_vchType == EnumConstants.VchType.Receipt);
                var corrData = Controller.OCR.OcrMasterMappingService.buildMoneyAccountPass(dto, isReceipt, doubleEntry);
                if (corrData == null || !corrData.HasAny)
                    return true;                          // everything resolved → populate now

                // 3) Open the pre-filled correction popup.
                //    Cancel leaves the form/masters untouched.
                IsScanning = false;                       // don't let the loader dim the popup
                var window = new Views.FrmOcrMasterMapping();
                var vm = window.ViewModel;
                vm.SetData(corrData);
                IsWidePopup = true;                       // widen the modal card for this popup
                string commitErr = null;
                bool committed = false;
                window.Closed += (s, a) => ClosePopup();
                vm.CloseRequested += (s, a) => { window.DialogResult = false; window.Close(); };
                vm.ProceedRequested += (s, a) =>
                {
                    try
                    {
                        Controller.OCR.OcrMasterMappingService.commitMappings(dto, corrData);
                        committed = true;
                        window.Close();
                    }
                    catch (Exception exCommit)
                    {
                        commitErr = exCommit.Message;     // surfaced after the modal closes
                    }
                };
                if (OpenPopupModal(window, () => window.DialogResult == true && committed) && committed) return true;
                if (!string.IsNullOrEmpty(commitErr))
                    PopupService.Instance.ShowError("Scan & Create", commitErr);
                return false;                             // cancelled/failed → abort the scan flow
            }
            catch (Exception ex)
            {
                CommonFnc.logErrorToFile("resolveMoneyOcrMasters", "", ex, "", "");
                PopupService.Instance.ShowError("Scan & Create", "Could not create or map the accounts. Please try again.");
                return false;
            }
        }

        public bool IsPrevFyView => _isPrevFyView;

        /// <summary>
        /// Returns this voucher's tax summary from the database; none in a previous-F.Y. view.
        /// </summary>
        private Controller.DTOs.VchGstSumDTO gstSumFromDbForThisVch()
        {
            if (_isPrevFyView) return null;
            return _invoiceService.getVchGSTSumItemWiseByVchCode(_vchCode);
        }
        public bool NoModifyRight { get; set; }
        private bool blockedInPrevFyView(bool showMsg = false)
        {
            if (!_isPrevFyView && !NoModifyRight) return false;
            if (showMsg)
                PopupService.Instance.FieldInvalidMsg(_isPrevFyView
                    ? "This voucher belongs to some other F.Y. and cannot be modified."
                    : "You don't have rights to modify " + CommonFnc.vchType2FullName(_vchType, 0, false) + " voucher.", "Can't Change !");
            return true;
        }
        private int _maxRowInGrid = 30;

        private Controller.DTOs.VchConfigDTO _vchConfig = new Controller.DTOs.VchConfigDTO();
        private Controller.Services.VchSeriesConfigService _vchSeriesConfigService = new Controller.Services.VchSeriesConfigService();

        // Repeat/defaults data loaded from DB
        private Controller.DTOs.InvoiceDTO _repeatData = new Controller.DTOs.InvoiceDTO();

        public Controller.DTOs.VchOtherInfoDTO VchOtherInfoDetails { get; set; } = new Controller.DTOs.VchOtherInfoDTO();

        private string _eInvAckNo = "";
        private string _eInvIRN = "";
        private DateTime _eInvAckDate = DateTime.MinValue;
        private string _eInvSignedQRCode = "";

        private string _originalSeriesName = "";
        private string _originalVchNo = "";

        private Controller.DTOs.VchGstSumDTO _vchGstSumAcc = new Controller.DTOs.VchGstSumDTO();

        private Controller.Services.GSTAdvanceService _gstAdvanceService = new Controller.Services.GSTAdvanceService();

        private Controller.Services.TaxCategoryService _taxCategoryService = new Controller.Services.TaxCategoryService();

        private double _conFactorBasePerAlt = 1.0;


        public AccVchLabels Labels { get; } = new AccVchLabels();


        private DateTime? _date = DateTime.Today;

        private string _type = "Regular";


        private string _backCommandSource = "/Assets/Icons/Black_Color_Icons/arrow-left.png";
        private string _starSource = "/Assets/Icons/Black_Color_Icons/star-empty.png";
        private string _editSource = "/Assets/Icons/Black_Color_Icons/edit.png";
        private string _settingSource = "/Assets/Icons/Black_Color_Icons/settings.png";

        public ObservableCollection<string> SettingsMenuItems { get; set; } = new ObservableCollection<string>
        {
            "Print",
            "Email",
            "Delete Voucher",
            "Audit Trail"
        };



        private string _scanCaption = "Scanning your voucher…";

        private string _voucherImagePath = "";
        private string _partyImagePath = ""; 
        private string _tdsHookTDSPartyName = "";

        // CC data entries. Initialized inline so it's non-null before
        // any constructor body runs.
        public List<Controller.DTOs.CCDataDTO> CCEntries { get; private set; } = new List<Controller.DTOs.CCDataDTO>();

        // ---------- Sub-dialog data ----------
        private BBDetailsConfigData _bbDetailsData = new BBDetailsConfigData();
        private int _currentBBRow = -1;

        // GST-TDS hop bookkeeping.
        private int _pendingTDSPartyRow = -1;   // -1 = no pending hop.
        private int _pendingTDSExpRow = -1;
        /// <summary>Row whose TDS hook is still pending after the BB details: -1 = none.</summary>
        private int _pendingTDSHookRowAfterBB = -1;
        private BrokerDetailsData _brokerDetailsData = new BrokerDetailsData();
        private SubLedgerDetailsData _subLedgerDetailsData = new SubLedgerDetailsData();
        private int _currentSubLedgerRow = -1;

        // ---------- Optional fields ----------
        private OptionalFieldsData _optionalFieldsData = new OptionalFieldsData();

        // ---------- GST Advance Refund (Expense) sub-dialog ---------
        private GSTAdvanceRefAdjustData _gstAdvanceRefAdjustData = new GSTAdvanceRefAdjustData();

        // ---------- GST Info ----------
        private GSTInfoData _gstInfoData = new GSTInfoData();

        // ---------- GST JV ----------
        private Controller.DTOs.GstJvDTO _gstJVData = new Controller.DTOs.GstJvDTO();

        // ---------- RCM Ref ----------
        private RCMRefData _rcmRefData = new RCMRefData();

        // ---------- Cancellation / Narration (in-memory) ----------
        private CancellationNarrationData _cancellationNarrationData = new CancellationNarrationData();

        // Save steps queued for per-step tracking.
        private readonly Queue<AfterSaveActionType> _pendingSteps = new Queue<AfterSaveActionType>();

        private string _seriesCantChangeMsg = "";
        private string _saveDisabledReason = "";

        // ===== Save-time timing instrumentation =====
        private readonly Stopwatch _savePerfSw = new Stopwatch();
        private readonly List<SavePerfRow> _savePerfRows = new List<SavePerfRow>();

        // Save-scoped caches for per-row lookups made during a save.
        private readonly Dictionary<string, bool> _saveScopeBoolCache = new Dictionary<string, bool>(StringComparer.Ordinal);
        private readonly Dictionary<long, Controller.DTOs.AccountDTO> _saveScopeAcctCache = new Dictionary<long, Controller.DTOs.AccountDTO>();
        private string _userDetailsText = "";

        public CreateAccVchDoubleEntryViewModel(short vchType, int inputMode = 1, long vchCode = 0, bool isPrevFyView = false, int prevFyYear = 0)
        {
            _vchType = vchType;
            _inputMode = inputMode;
            _vchCode = vchCode;
            _isPrevFyView = isPrevFyView && prevFyYear > 0 && prevFyYear != Controller.Constants.CompSettings.CurFY.Year;
            _prevFyYear = _isPrevFyView ? prevFyYear : 0;
            _gstAdjustmentTobeUpdated = (inputMode != 2);
            _invoiceService = new Controller.Services.InvoiceService();
            _accountService = new Controller.Services.AccountService();
            _vchConfigService = new Controller.Services.VchConfigService();
            _subLedgerService = new Controller.Services.SubLedgerService();
            // TDS repository, resolved once for this view model; null when it can't be resolved.
            try { _tdsRepo = Controller.Registry.ServiceRegistry.Resolve<Controller.Interfaces.ITDSRepository>(); }
            catch (Exception) { _tdsRepo = null; }
            var wasService = new Controller.Services.WarningAlarmService();
            _warningAlarms = wasService.loadWarningAlarmConfiguration(Controller.Constants.CompSettings.Country);

            applyLabels(_vchType, _inputMode);
            loadDropDownData();
            loadRepeatDataByVchType();
            initializeDefaults();

            // Create entry rows — count from the grid settings, default 30.
            try
            {
                var maxElmt = Controller.Registry.ServiceRegistry.Resolve<Controller.Interfaces.IMasterServiceRepository>().getMaxElmtInGrid();
                if (maxElmt.MaxAcc > 0) _maxRowInGrid = maxElmt.MaxAcc;
            }
            catch { /* fallback 30 already applied */ }

            Entries = new ObservableCollection<AccEntryViewModel>();
            for (int i = 0; i < _maxRowInGrid; i++)
            {
                var entry = new AccEntryViewModel();
                entry.PropertyChanged += Entry_PropertyChanged;
                Entries.Add(entry);
            }

            SaveCommand = new RelayCommand(_ => save());
            CloseCommand = new RelayCommand(_ => escapeKeyHandler());
            ToggleStarCommand = new RelayCommand(_ => toggleStar());
            ToggleSettingsCommand = new RelayCommand(_ => IsSettingsOpen = !IsSettingsOpen);
            ScanOcrCommand = new RelayCommand(_ => scanFromOcr());
            SaveVoucherImageCommand = new RelayCommand(saveVoucherImage);
            EnlargeVoucherImageCommand = new RelayCommand(enlargeVoucherImage,
                _ => _isVoucherImageInDb);
            ExtractVoucherImageCommand = new RelayCommand(extractVoucherImage,
                _ => _isVoucherImageInDb);
            DeleteVoucherImageCommand = new RelayCommand(deleteVoucherImage,
                _ => _isVoucherImageInDb);

            // Sync external favorite add/remove (e.g. Favorites grid Delete column)
            FavoritesService.FavoriteRemoved += onFavoriteRemoved;
            FavoritesService.FavoriteAdded += onFavoriteAdded;

            UpdateStarState();

            if (_inputMode == 2 && _vchCode > 0)
            {
                _isLoadingData = true;
                try { loadVoucher(_vchCode); }
                finally { _isLoadingData = false; }
            }
        }

        private void loadDropDownData()
        {
            try
            {
                var seriesList = _invoiceService.GetSeriesList(_vchType);
                if (seriesList != null)
                    SeriesOptions = new ObservableCollection<string>(seriesList);
                else
                    SeriesOptions = new ObservableCollection<string>();

                if (SeriesOptions.Count == 0)
                    SeriesOptions.Add("Main");
            }
            catch
            {
                SeriesOptions = new ObservableCollection<string> { "Main" };
            }

            TypeOptions = new ObservableCollection<string>
            {
                pdcType2Str(0),   // Regular
                pdcType2Str(1)    // PDC
            };

            // GST Nature options
            var natureCodes = getGSTNatureListCol(_vchType);
            GSTNatureOptions = new ObservableCollection<string>();
            foreach (var code in natureCodes)
                GSTNatureOptions.Add(gstRecTypeNum2Str(code, _vchType));
        }

        public string pdcType2Str(int p_Type)
        {
            if (p_Type == 1)
                return "PDC";
            return "Regular";
        }

        /// <summary>Returns the GST nature codes offered for the given voucher type.</summary>
        public List<int> getGSTNatureListCol(int p_VchType)
        {
            var list = new List<int>();
            bool looselyApplyGSTOnAdvance = Controller.Constants.CompSettings.GSTOnAdvanceReceipt;
            int country = 1;

            if (p_VchType == EnumConstants.VchType.All)
            {
                list.Add(0);
                list.Add(1);
                list.Add(2);
                list.Add(51);
                list.Add(52);
                list.Add(53);
                list.Add(54);
                list.Add(56);
                list.Add(57);
                list.Add(61);
                list.Add(63);
                list.Add(66);
                list.Add(62);
                list.Add(65);
                list.Add(70);
                list.Add(71);
            }
            else if (p_VchType == EnumConstants.VchType.DebitNote)
            {
                if (country != 2) list.Add(51);
                list.Add(54);
                list.Add(0);
            }
            else if (p_VchType == EnumConstants.VchType.CreditNote)
            {
                if (country != 2) list.Add(52);
                list.Add(53);
                list.Add(0);
            }
            else if (p_VchType == EnumConstants.VchType.Receipt)
            {
                list.Add(0);
                // Advance Receipt (56) is offered only when GST on advance receipts applies.
                if (looselyApplyGSTOnAdvance)
                    list.Add(56);
            }
            else if (p_VchType == EnumConstants.VchType.Payment)
            {
                list.Add(0);
                list.Add(63);
                list.Add(66);
                list.Add(62);
                list.Add(65);
                list.Add(70);
                list.Add(71);
                list.Add(54);
                list.Add(53);
                list.Add(61);
                list.Add(2);
                list.Add(1);
            }
            else if (p_VchType == EnumConstants.VchType.JournalVoucher)
            {
                list.Add(0);
                list.Add(63);
                list.Add(66);
                list.Add(62);
                list.Add(65);
                list.Add(70);
                list.Add(71);
                // Refund against Advance Receipt (57) only when GST on advance receipts applies.
                if (looselyApplyGSTOnAdvance)
                    list.Add(57);
                list.Add(1);
                list.Add(106);
            }

            if (list.Count == 0)
                list.Add(0);

            return list;
        }

        public string gstRecTypeNum2Str(int p_Num, int p_VchType = 0)
        {
            switch (p_Num)
            {
                case 54: return "Cr. Note Received against Purchase";
                case 52: return "Cr. Note Issued against Sale";
                case 53: return "Dr. Note Received against Purchase";
                case 51: return "Dr. Note Issued against Sale";
                case 0:
                    if (p_VchType == EnumConstants.VchType.Receipt || p_VchType == EnumConstants.VchType.DebitNote ||
                        p_VchType == EnumConstants.VchType.CreditNote || p_VchType == EnumConstants.VchType.JournalVoucher ||
                        p_VchType == EnumConstants.VchType.Payment)
                        return "Not Applicable";
                    return "Not Applicable/Non-GST";
                case 56: return "Advance Receipt";
                case 57: return "Refund against Advance Receipt";
                case 1: return "GST Payment to Government";
                case 2: return "GST Tax Adjustments";
                case 61: return "Consolidated RCM Payable";
                case 62: return "RCM Expense";
                case 63: return "Registered Expense (B2B)";
                case 65: return "Exempt Expense";
                case 66: return "Tax Paid Expense (B2C)";
                case 67: return "Advance Payment to Unreg. Dealer";
                case 68: return "Refund against Advance Payment";
                case 70: return "Composition Expense";
                case 71: return "Non-GST Expense";
                case 106: return "Payment against Reverse Charge Invoices";
                default: return "";
            }
        }

        public bool validateGSTNature()
        {
            if (!ShowGSTNature) return true;
            if (string.IsNullOrWhiteSpace(SelectedGSTNature)) return true;
            if (GSTNatureOptions == null) return true;

            bool valid = GSTNatureOptions.Any(opt =>
                string.Equals(opt, SelectedGSTNature, StringComparison.OrdinalIgnoreCase));
            if (!valid)
            {
                PopupService.Instance.ShowWarning("Invalid Entry",
                    "GST Nature has been selected incorrectly. Kindly choose the correct GST Nature to proceed");
                return false;
            }
            return true;
        }

        public int GSTRecTypeStr2Num(string p_Str)
        {
            if (string.IsNullOrEmpty(p_Str)) return 0;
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
            return 0;
        }

        /// <summary>True for the advance-related GST natures.</summary>
        private bool isGSTAdvanceNature(int recType)
        {
            return recType == 56 || recType == 57 || recType == 67 || recType == 68;
        }

        private void initializeDefaults()
        {
            if (SeriesOptions != null && SeriesOptions.Count > 0)
            {
                // Prefer the last series used with this voucher type, else the first one.
                string last;
                if (_lastUsedSeries.TryGetValue(_vchType, out last))
                {
                    var match = System.Linq.Enumerable.FirstOrDefault(SeriesOptions,
                        s => string.Equals(s, last, StringComparison.OrdinalIgnoreCase));
                    SeriesName = match ?? SeriesOptions[0];
                }
                else
                {
                    SeriesName = SeriesOptions[0];
                }
            }

            UpdateTranDateSetting();
            updateVisibility();

            if (_inputMode == 1 && ShowGSTNature)
            {
                GSTNature = gstRecTypeNum2Str(0, _vchType);
            }
        }

        private void UpdateTranDateSetting()
        {
            if (_vchConfig == null) return;

            if (_vchConfig.DefaultDateType == 1)
            {
                Date = DateTime.Today;
            }
            else if (_repeatData != null && !CommonFnc.ifZeroDate(_repeatData.Date))
            {
                Date = _repeatData.Date;
            }
            else
            {
                Date = Controller.Constants.CompSettings.BegDate;
            }
        }
    }
}
