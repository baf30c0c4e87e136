using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows;
using System.Windows.Input;
using Controller.Constants;
using Controller.Helpers;
using Controller.Interfaces;
using Controller.Registry;
using Controller.Services;
using Presentation.Commands;
using Presentation.Helpers;
using Presentation.Services;
using WinForms = System.Windows.Forms;

namespace Presentation.ViewModels
{
    /// <summary>
    /// Saves voucher or master images from a folder into the database,
    /// respecting the image-save flags in CompSettings.
    /// </summary>
    public class FrmUploadVoucherImagesViewModel : ViewModelBase
    {
        // ------------------------------------------------------------
        // MODE — Voucher (transaction images) vs Master (item / account
        // images). The same form is reused; properties bound here switch
        // labels and hide series when in master mode.
        // ------------------------------------------------------------
        public bool IsMasterMode { get; }

        /// <summary>Voucher mode — show Series combo, three voucher sections in the Type combo.</summary>
        public bool IsVoucherMode => !IsMasterMode;

        /// <summary>Form title (top bar + window). Dynamic by mode.</summary>
        public string FormTitle =>
            IsMasterMode ? "Save Master Images" : "Save Voucher Images";

        /// <summary>Label above the Type combo. Dynamic by mode.</summary>
        public string TypeLabel =>
            IsMasterMode ? "Master Type" : "Voucher Type";

        /// <summary>Series row is only relevant in voucher mode.</summary>
        public bool ShowSeries => IsVoucherMode;

        /// <summary>
        /// Bound by the top bar; holds one entry, built in the constructor with this form's title
        /// and a back command that raises CloseRequested.
        /// </summary>
        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

        /// <summary>
        /// Filled only by populateTypeOptions, so it lists just the types whose image-save flag is
        /// on in CompSettings; it can be empty when no flag is set.
        /// </summary>
        public ObservableCollection<string> TypeOptions { get; }
        public ObservableCollection<string> SeriesOptions { get; }

        /// <summary>
        /// Every change runs onSelectedTypeChanged, which clears the series list and resets
        /// ImagePath; assigning the same value again does nothing because SetProperty reports no
        /// change.
        /// </summary>
        private string _voucherType;
        public string VoucherType
        {
            get => _voucherType;
            set
            {
                if (SetProperty(ref _voucherType, value))
                    onSelectedTypeChanged();
            }
        }

        /// <summary>
        /// A change runs onSelectedSeriesChanged, which fills ImagePath from that series' voucher
        /// config, so choose the type before the series.
        /// </summary>
        private string _series;
        public string Series
        {
            get => _series;
            set
            {
                if (SetProperty(ref _series, value))
                    onSelectedSeriesChanged();
            }
        }

        private string _imagePath;
        public string ImagePath
        {
            get => _imagePath;
            set => SetProperty(ref _imagePath, value);
        }

        private bool _overwriteExistingImages;
        public bool OverwriteExistingImages
        {
            get => _overwriteExistingImages;
            set => SetProperty(ref _overwriteExistingImages, value);
        }

        public ICommand BrowseImageCommand { get; }
        public ICommand SaveCommand { get; }

        public event EventHandler CloseRequested;

        // type code lookup: name -> int code (used by the checks + folder resolution).
        // Shared index for both modes — key includes both voucher types and master types.
        private readonly Dictionary<string, int> _typeCodeByName =
            new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Case-insensitive, holds one entry per series name; a second series with the same name is
        /// dropped in populateSeriesOptions and can never be chosen.
        /// </summary>
        private readonly Dictionary<string, long> _seriesCodeByName =
            new Dictionary<string, long>(StringComparer.OrdinalIgnoreCase);

        /// <param name="isMasterMode">
        ///   When true, the form expects master images (item = 6, account = 2),
        ///   populates the Type combo from Item/Account master image flags in
        ///   CompSettings, and hides the Series row. When false (default),
        ///   operates on voucher images.
        /// </param>
        public FrmUploadVoucherImagesViewModel(bool isMasterMode = false)
        {
            // Must be set before TopMenu is built, because FormTitle reads IsMasterMode.
            IsMasterMode = isMasterMode;
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText = FormTitle,
                    UsedForListing = false,
                    StarSource        = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource     = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand       = new RelayCommand(backCommandExecute),
                }
            };

            TypeOptions = new ObservableCollection<string>();
            SeriesOptions = new ObservableCollection<string>();

            BrowseImageCommand = new RelayCommand(_ => onBrowseFolder());
            SaveCommand = new RelayCommand(_ => onSave());

            // Overwrite is on by default, so a run replaces images already in the database unless
            // the user turns it off.
            OverwriteExistingImages = true;

            // Runs last, after the collections exist, because it fills TypeOptions and the
            // name-to-code map.
            populateTypeOptions();
        }

        /// <summary>
        /// Populates the Type dropdown from the matching image-save flags in
        /// CompSettings:
        ///
        ///   Voucher mode — Inventory (9, 2, 3, 10, 12, 13, 26, 27, 11, 4, 5, 8)
        ///                  then Accounting (19, 14, 16, 15, 17, 18)
        ///   Master mode  — EnableItemMastImageSaving   (type 6)
        ///                  EnableAccMastImageSaving    (type 2)
        /// </summary>
        private void populateTypeOptions()
        {
            TypeOptions.Clear();
            _typeCodeByName.Clear();

            // Item maps to 6 and Account to 2; onSelectedTypeChanged relies on 6 to choose the
            // item folder and treats every other code as account.
            if (IsMasterMode)
            {
                if (CompSettings.EnableItemMastImageSaving)
                {
                    TypeOptions.Add("Item");
                    _typeCodeByName["Item"] = 6;
                }
                if (CompSettings.EnableAccMastImageSaving)
                {
                    TypeOptions.Add("Account");
                    _typeCodeByName["Account"] = 2;
                }
                return;
            }

            // Inventory types are added before accounting types, so the dropdown shows them in
            // that order; each section appears only when its CompSettings flag is on.
            if (CompSettings.EnableInvVchImageSaving)
            {
                foreach (var (code, name) in _inventoryVoucherTypes)
                {
                    TypeOptions.Add(name);
                    _typeCodeByName[name] = code;
                }
            }
            if (CompSettings.EnableAccVchImageSaving)
            {
                foreach (var (code, name) in _accountingVoucherTypes)
                {
                    TypeOptions.Add(name);
                    _typeCodeByName[name] = code;
                }
            }
        }

        /// <summary>
        /// Populate the Series dropdown for the chosen voucher type (voucher mode only).
        /// </summary>
        private void populateSeriesOptions(int vchType)
        {
            SeriesOptions.Clear();
            _seriesCodeByName.Clear();

            if (IsMasterMode) return;
            // A code of zero or less leaves the series list empty, so the series checks in
            // validateInputs fail and Save cannot run.
            if (vchType <= 0) return;

            try
            {
                var service = ServiceRegistry.Resolve<IMasterServiceRepository>();
                if (service == null) return;

                // A null result from the service counts as no series.
                var series = service.loadAllVchSeries(vchType) ?? new List<Controller.DTOs.VchSeriesIDDTO>();
                foreach (var s in series)
                {
                    var name = s.SeriesName ?? "";
                    // Blank names are skipped, and only the first row with each name is kept,
                    // which keeps the combo and the code map in step.
                    if (string.IsNullOrWhiteSpace(name)) continue;
                    if (!_seriesCodeByName.ContainsKey(name))
                    {
                        SeriesOptions.Add(name);
                        _seriesCodeByName[name] = s.TmpCode;
                    }
                }
            }
            catch { }
        }

        private void onSelectedTypeChanged()
        {
            // The old series list is cleared before the lookup, so a type that is blank or unknown
            // also leaves the list empty.
            SeriesOptions.Clear();
            _seriesCodeByName.Clear();

            if (string.IsNullOrWhiteSpace(_voucherType)) return;

            if (!_typeCodeByName.TryGetValue(_voucherType.Trim(), out int vchType)) return;

            if (IsMasterMode)
            {
                // Master mode has no series, so the folder comes straight from CompSettings: code
                // 6 (Item) uses the item folder and anything else uses the account folder; a null
                // folder becomes "".
                ImagePath = (vchType == 6)  // ItemMast vs AccMast
                    ? CompSettings.ItemMastImageFolderPath ?? ""
                    : CompSettings.AccMastImageFolderPath  ?? "";
                return;
            }

            populateSeriesOptions(vchType);
            // The folder is cleared here and filled again only when a series is chosen, through
            // onSelectedSeriesChanged.
            ImagePath = ""; // user must re-pick a series after changing type
        }

        private void onSelectedSeriesChanged()
        {
            if (IsMasterMode) return;

            if (string.IsNullOrWhiteSpace(_series)) return;
            // A series name not in the map leaves ImagePath unchanged.
            if (!_seriesCodeByName.TryGetValue(_series.Trim(), out long seriesCode)) return;

            try
            {
                var vchConfig = new VchConfigService();
                var config = vchConfig.Load(seriesCode);
                ImagePath = config?.VchImageFolderPath ?? "";
            }
            catch
            {
                // If loading the config fails, the folder is cleared, so validateInputs reports
                // "No folder Specified" instead of using an old path.
                ImagePath = "";
            }
        }

        private void onBrowseFolder()
        {
            using (var dlg = new WinForms.FolderBrowserDialog())
            {
                dlg.Description = "Select image folder";
                // The dialog opens at the current folder only when it still exists; otherwise it
                // opens at its default location.
                if (!string.IsNullOrWhiteSpace(ImagePath) && Directory.Exists(ImagePath))
                    dlg.SelectedPath = ImagePath;

                if (dlg.ShowDialog() == WinForms.DialogResult.OK)
                    ImagePath = dlg.SelectedPath;
            }
        }

        private bool validateInputs()
        {
            if (string.IsNullOrWhiteSpace(VoucherType))
            {
                PopupService.Instance.FieldInvalidMsg(
                    "Please select a " + TypeLabel + ".", "Invalid Data !!");
                return false;
            }
            if (!_typeCodeByName.ContainsKey(VoucherType.Trim()))
            {
                PopupService.Instance.FieldInvalidMsg(
                    "Invalid " + TypeLabel.ToLower() + ".", "Invalid Data !!");
                return false;
            }

            if (IsVoucherMode && string.IsNullOrWhiteSpace(Series))
            {
                PopupService.Instance.FieldInvalidMsg(
                    "Please select a Series.", "Invalid Data !!");
                return false;
            }
            // Series is known to be non-blank here because the check above returned first, so Trim
            // cannot run on null.
            if (IsVoucherMode && !_seriesCodeByName.ContainsKey(Series.Trim()))
            {
                PopupService.Instance.FieldInvalidMsg(
                    "Invalid Voucher Series.", "Invalid Data !!");
                return false;
            }

            if (string.IsNullOrWhiteSpace(ImagePath))
            {
                PopupService.Instance.FieldInvalidMsg(
                    "No folder Specified !", "Invalid Data !!");
                return false;
            }
            // The folder is checked after trimming, and the bulk runners also trim ImagePath, so a
            // path with stray spaces still works.
            if (!Directory.Exists(ImagePath.Trim()))
            {
                PopupService.Instance.FieldInvalidMsg(
                    "Folder is not exist !", "Invalid Data !!");
                return false;
            }

            return true;
        }

        private void onSave()
        {
            if (!validateInputs()) return;

            // Indexing without a guard is safe because validateInputs has already confirmed this
            // key exists.
            int code = _typeCodeByName[VoucherType.Trim()];

            // Block all input and show a spinner while the bulk save runs.
            PopupService.Instance.ShowBusyOverlay(
                IsMasterMode
                    ? "Saving master images to database. Please wait..."
                    : "Saving voucher images to database. Please wait...",
                "", false, false);

            (int scanned, int saved, int skipped, List<string> failures) result;
            // The finally block always hides the overlay; an exception from a runner still
            // propagates after that, and no summary is shown.
            try
            {
                if (IsMasterMode)
                    result = runBulkMasterUpload(code);
                else
                {
                    // validateInputs has already confirmed this series key exists.
                    long seriesCode = _seriesCodeByName[Series.Trim()];
                    result = runBulkVoucherUpload(code, seriesCode);
                }
            }
            finally
            {
                PopupService.Instance.HideBusyOverlay();
            }

            // We don't close the form from here — the user
            // might want to upload images for another type / series.
            var kind = IsMasterMode ? "master" : "voucher";
            // Rows with no matching image file are counted only in scanned, so saved + skipped +
            // failures can be lower than the number of rows.
            var message = "Total " + result.saved + " " + kind + " images have been saved successfully.";
            if (result.skipped > 0)
                message += "\n" + result.skipped + " skipped (image already in database and Overwrite is off).";
            if (result.failures.Count > 0)
                message += "\n" + result.failures.Count + " failed to save (see log).";

            PopupService.Instance.ShowSuccess("Images Saved !", message, null);
        }

        /// <summary>
        /// Bulk-save runner for master mode. Pulls (code, name, aliasName) rows,
        /// resolves each master's image file in the chosen folder, and
        /// passes through to the shared save logic.
        /// </summary>
        private (int scanned, int saved, int skipped, List<string> failures) runBulkMasterUpload(int masterType)
        {
            var master = ServiceRegistry.Resolve<IMasterServiceRepository>();
            // Rows are (code, name, alias). If the service is missing or returns null, the list is
            // empty and the run reports zero saved.
            var rows = master?.getMastersForBulkImageUpload(masterType)
                       ?? new List<(long, string, string)>();

            var folder = ImagePath?.Trim() ?? "";
            // imageType 1 is used for master images, and the runner receives no masterType, so
            // item and account rows share this image type and are told apart only by their code.
            return runBulkImageUpload(
                rows,
                r => r.Item1,
                r => r.Item2,
                r => resolveMasterFileInPickedFolder(folder, r.Item2, r.Item3),
                imageType: 1);
        }

        /// <summary>
        /// Resolves a master's image file inside a user-picked folder.
        /// Tries the master Name first (sanitized), then falls back to AliasCode
        /// if Name didn't match. Returns empty string if neither exists.
        /// </summary>
        private static string resolveMasterFileInPickedFolder(string folder, string name, string alias)
        {
            // Any problem with the folder returns "", which the runner treats as no image and
            // skips without counting a failure.
            if (string.IsNullOrWhiteSpace(folder)) return "";
            try
            {
                if (!Directory.Exists(folder)) return "";
            }
            catch
            {
                return "";
            }

            // Both name and alias go through the same character cleanup, so the files in the
            // folder must be named with the cleaned form.
            var nameStem  = ImageHelper.removeSpecialCharsForImage(name  ?? "").Trim();
            var aliasStem = ImageHelper.removeSpecialCharsForImage(alias ?? "").Trim();

            // Primary: Name.<ext> for any extension.
            var basePath = folder.TrimEnd('\\') + "\\" + nameStem;
            // ImageHelper.imageExist looks for the stem with an image extension; the first match
            // is returned in resolved. A name that cleans to empty still makes a probe at folder\.
            if (ImageHelper.imageExist(basePath, out string resolved))
                return resolved;

            // Fallback: AliasCode.<ext> for any extension.
            if (!string.IsNullOrEmpty(aliasStem))
            {
                var aliasPath = folder.TrimEnd('\\') + "\\" + aliasStem;
                // The alias is tried only when the name gave no file, so a name match always wins
                // over an alias match.
                if (ImageHelper.imageExist(aliasPath, out resolved))
                    return resolved;
            }

            return "";
        }

        private (int scanned, int saved, int skipped, List<string> failures) runBulkVoucherUpload(int vchType, long seriesCode)
        {
            var invoice = ServiceRegistry.Resolve<IInvoiceRepository>();
            // Rows are (code, voucher number); the second item is both the display name and the
            // key used to find the file.
            var rows = invoice?.getVchCodesByTypeAndSeriesForBulkImage(vchType, seriesCode)
                       ?? new List<(long, string)>();

            var folder = ImagePath?.Trim() ?? "";
            // imageType 2 marks voucher images; the image repository reads the code together with
            // this type.
            return runBulkImageUpload(
                rows,
                r => r.Item1,
                r => r.Item2,
                r => ImageHelper.getVoucherImagePath(folder, r.Item2),
                imageType: 2);
        }

        /// <summary>
        /// Shared bulk-save loop used by both master and voucher modes.
        /// Reads each target's image bytes, skips when overwrite is off and the DB
        /// already has an image, and writes otherwise. Failures don't abort the run.
        /// </summary>
        private (int scanned, int saved, int skipped, List<string> failures) runBulkImageUpload<T>(
            IEnumerable<T> records,
            Func<T, long> getCode,
            Func<T, string> getDisplayName,
            Func<T, string> resolveImagePath,
            short imageType)
        {
            var imageRepo = ServiceRegistry.Resolve<IImageRepository>();

            int scanned = 0, saved = 0, skipped = 0;
            var failures = new List<string>();

            // If the repository or the record list is null, the run returns all zeros and the
            // caller's message reports 0 saved.
            if (imageRepo == null || records == null)
                return (scanned, saved, skipped, failures);

            foreach (var rec in records)
            {
                scanned++;
                string imagePath;
                try
                {
                    // If path resolution throws, the record is skipped silently, the same as a
                    // missing file, and is not added to failures.
                    imagePath = resolveImagePath(rec);
                }
                catch
                {
                    continue;
                }

                if (string.IsNullOrEmpty(imagePath)) continue;

                // The code is a long but is cast to int for the repository, so codes above
                // int.MaxValue are truncated.
                int code = (int)getCode(rec);
                var displayName = getDisplayName(rec) ?? "";

                try
                {
                    // imageExistsInDB is the single source of truth:
                    //   - missing in DB → upsert
                    //   - exists in DB + overwrite ON  → upsert (replace)
                    //   - exists in DB + overwrite OFF → skip
                    if (imageRepo.imageExistsInDB(code, imageType) && !OverwriteExistingImages)
                    {
                        skipped++;
                        continue;
                    }

                    // The whole file is read into memory; an unreadable or locked file ends up in
                    // failures with the exception message, and the loop carries on.
                    var bytes = File.ReadAllBytes(imagePath);
                    var ext = Path.GetExtension(imagePath) ?? "";

                    var result = imageRepo.saveImageInDatabase(code, imageType, bytes, ext);
                    if (result) saved++;
                    else failures.Add(displayName + " (DB save failed — check log)");
                }
                catch (Exception ex)
                {
                    failures.Add(displayName + " (" + ex.Message + ")");
                }
            }

            return (scanned, saved, skipped, failures);
        }

        private void backCommandExecute(object obj)
        {
            CloseRequested?.Invoke(this, EventArgs.Empty);
        }

        // -----------------------------------------------------------------
        // Inventory section types (in display order).
        // -----------------------------------------------------------------
        private static readonly (int code, string name)[] _inventoryVoucherTypes =
        {
            (9,  "Sales"),
            (2,  "Purchase"),
            (3,  "Sales Return"),
            (10, "Purchase Return"),
            (12, "Sales Order"),
            (13, "Purchase Order"),
            (26, "Sales Quotation"),
            (27, "Purchase Quotation"),
            (11, "Mat. Issued to Party"),
            (4,  "Mat. Rcvd. from Party"),
            (5,  "Stock Transfer"),
            (8,  "Stock Journal"),
        };

        // -----------------------------------------------------------------
        // Accounting section types (in display order).
        // -----------------------------------------------------------------
        private static readonly (int code, string name)[] _accountingVoucherTypes =
        {
            (19, "Payment"),
            (14, "Receipt"),
            (16, "Journal"),
            (15, "Contra"),
            (17, "Dr. Note (w/o Items)"),
            (18, "Cr. Note (w/o Items)"),
        };
    }
}
