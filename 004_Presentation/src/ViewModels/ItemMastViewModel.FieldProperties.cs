/*
 * Holds the bindable fields of the item master form for its image, price,
 * batch/parameter/serial/MRP tracking, packaging, tax/account, godown and sizing sections, along
 * with the image commands. Most setters store a backing field, raise PropertyChanged for
 * themselves and then re-raise any computed visibility or label property that reads that field, so
 * bound controls re-evaluate. Visibility and editability come from CompSettings flags, the form's
 * _mode, GlobalVars.provider and the _tranExist/_controlMaster flags. Image work goes through an
 * IImageRepository resolved from ServiceRegistry, and the save paths block inside a nested
 * dispatcher frame until the upload popup closes. The tracking setters keep MRP-wise stock apart
 * from batch, parameter and serial tracking unless _suppressValidation is set.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.IO.Compression;
using System.Windows;
using System.Windows.Media.Imaging;
using Controller;
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Interfaces;
using Controller.Registry;
using CrossCutting;
using ClosedXML.Excel;
using Microsoft.Win32;
using Newtonsoft.Json;
using Presentation.Commands;
using Presentation.Helpers;
using Presentation.Services;
using Presentation.Views;

namespace Presentation.ViewModels
{
    public partial class ItemMastViewModel : ViewModelBase, IKeyHandler
    {
        #region ---- Image Section ----

        public string PrintName
        {
            get => _printName;
            set { _printName = value; OnPropertyChanged(nameof(PrintName)); }
        }

        // ── Image display ──
        public string ImagePath
        {
            // Holds the preview image path, and an empty string means there is no image. Enlarge
            // only checks that the path is non-empty, while extract also requires the file to
            // exist on disk.
            get => _imagePath;
            set { _imagePath = value; OnPropertyChanged(nameof(ImagePath)); }
        }

        public bool IsImageControlVisible => CompSettings.EnableItemMastImage;

        /// <summary>
        /// Reload the preview image path.
        /// </summary>
        public void refreshImagePath()
        {
            // With the image feature off, the preview is cleared. When image saving is on, the
            // method returns before the lookup and leaves ImagePath as it was.
            if (!CompSettings.EnableItemMastImage) { ImagePath = ""; return; }
            // ASX: if saving happens through CloseForm, skip image load
            if (CompSettings.EnableItemMastImageSaving) return;

            try
            {
                // A fixed alias code of 6 is passed together with Name and Alias, and null names
                // become empty strings. Any exception from the helper clears the preview instead
                // of propagating.
                int aliasCode = 6;
                ImagePath = ImageHelper.getMasterImagePath(aliasCode, Name ?? "", Alias ?? "");
            }
            catch { ImagePath = ""; }
        }

        // ── Menu visibility ──
        // Matches ASX ChangeState(): SaveToolStripMenuItem.Visible = EnableItemMastImageSaving
        public bool IsImageMenuAvailable =>
            GlobalVars.provider != 1 &&
            CompSettings.EnableItemMastImageSaving
            && _mode == 2;

        /// <summary>
        /// These commands are get-only, so they can only be assigned during construction. The
        /// null-conditional calls below still tolerate a command that was never set.
        /// </summary>
        public RelayCommand SaveImageCommand { get; }
        public RelayCommand EnlargeImageCommand { get; }
        public RelayCommand ExtractImageCommand { get; }
        public RelayCommand DeleteImageCommand { get; }

        // ── Events ──
        public event EventHandler<string> RequestEnlargeImage;
        /// <summary>
        /// Raised with an empty string after a delete, so listeners know the preview was removed.
        /// </summary>
        public event EventHandler<string> ImageUpdated;

        // ── DB cache (refreshed on demand, NOT in a getter) ──
        public void refreshImageInDbCache()
        {
            // Caches whether the database holds an image for _code in _isImageInDb. A missing
            // repository or any exception counts as no image, so a lookup failure never disables
            // the form, it only reports no image.
            try
            {
                var repo = ServiceRegistry.Resolve<IImageRepository>();
                _isImageInDb = repo?.imageExistsInDB(_code, (short)ImageFormType.ItemMaster) ?? false;
            }
            catch { _isImageInDb = false; }

            // The cached flag changed, so each command is asked to re-query CanExecute. Otherwise
            // bound buttons would keep their old enabled state until WPF requeried on its own.
            SaveImageCommand?.RaiseCanExecuteChanged();
            EnlargeImageCommand?.RaiseCanExecuteChanged();
            ExtractImageCommand?.RaiseCanExecuteChanged();
            DeleteImageCommand?.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Queries the database directly instead of trusting _isImageInDb. If the lookup throws,
        /// the method returns silently, with no popup and no close.
        /// </summary>
        private void saveImage(object p)
        {
            bool imageExists;
            try { imageExists = ServiceRegistry.Resolve<IImageRepository>()?.imageExistsInDB(_code, (short)ImageFormType.ItemMaster) ?? false; }
            catch { return; }

            // If an image already exists, the user must confirm the overwrite. Answering No
            // returns before the popup opens and also skips the RequestClose below.
            if (imageExists)
            {
                if (!PopupService.Instance.AskYesNo(
                    "Image Exist in Master. Do you want to Overwrite Master Image in Database? ",
                    "Save Images"))
                    return;
                // This call blocks until the upload popup closes, so the RequestClose after it
                // only runs once the popup is gone, whatever the popup did.
                openUploadImagesPopupSync(_code, (int)UploadInputMode.Save);
            }
            else
            {
                openUploadImagesPopupSync(_code, (int)UploadInputMode.New);
            }

            // The popup handles the DB save; close the form afterwards.
            RequestClose?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Only raises the event, and the subscriber is responsible for showing the larger image.
        /// An empty path is ignored, but a path to a missing file is still passed on.
        /// </summary>
        private void enlargeImage(object p)
        {
            if (!string.IsNullOrEmpty(ImagePath))
                RequestEnlargeImage?.Invoke(this, ImagePath);
        }

        private void extractImage(object p)
        {
            // Requires both a non-empty path and an existing file. For example, a path that was
            // set but whose file has since been deleted shows "No Image !" here.
            if (string.IsNullOrEmpty(ImagePath) || !File.Exists(ImagePath))
            {
                PopupService.Instance.ShowError("No Image !", "There is no image to extract.", null);
                return;
            }

            var dlg = new Microsoft.Win32.SaveFileDialog
            {
                Title = "Extract Image",
                Filter = "JPEG (*.jpg)|*.jpg|JPEG (*.jpeg)|*.jpeg|Bitmap (*.bmp)|*.bmp|DIB (*.dib)|*.dib|EMF (*.emf)|*.emf|GIF (*.gif)|*.gif|WMF (*.wmf)|*.wmf"
            };
            // ShowDialog returns a nullable bool, and both false and null are treated as a cancel.
            if (!(dlg.ShowDialog() ?? false)) return;

            try
            {
                // Any path whose last three characters are "pdf" in any case, such as "a.PDF", is
                // copied byte for byte. The copy overwrites an existing target file.
                if (ImagePath.Length >= 3 && string.Equals(ImagePath.Substring(ImagePath.Length - 3), "Pdf", StringComparison.OrdinalIgnoreCase))
                {
                    File.Copy(ImagePath, dlg.FileName, overwrite: true);
                }
                else
                {
                    // Non-PDF files are decoded into a BitmapImage. OnLoad reads the whole file
                    // during EndInit so the source file is not held open, and IgnoreImageCache
                    // avoids reusing an earlier decode of the same URI.
                    var bmpImage = new BitmapImage();
                    bmpImage.BeginInit();
                    bmpImage.CacheOption = BitmapCacheOption.OnLoad;
                    bmpImage.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
                    // UriKind.Absolute makes a relative path throw UriFormatException, which the
                    // catch below turns into an error popup.
                    bmpImage.UriSource = new Uri(ImagePath, UriKind.Absolute);
                    bmpImage.EndInit();
                    bmpImage.Freeze();

                    // Every non-PDF image is written through a BmpBitmapEncoder, so the saved
                    // bytes are bitmap data under whatever file name the user chose.
                    var encoder = new BmpBitmapEncoder();
                    encoder.Frames.Add(BitmapFrame.Create(bmpImage));
                    using (var fs = File.Create(dlg.FileName))
                    {
                        encoder.Save(fs);
                    }
                }
            }
            catch (Exception ex)
            {
                PopupService.Instance.ShowError("Could not Extract Image !", ex.Message, null);
            }
        }

        /// <summary>
        /// Deletes only after a Yes answer. Any exception leaves ImagePath and the cache unchanged
        /// and shows the message instead.
        /// </summary>
        private void deleteImage(object p)
        {
            if (!PopupService.Instance.AskYesNo(
                "Do you want to Delete Master Image ? ", "Delete Images"))
                return;

            try
            {
                // If no repository resolves, this call does nothing, but the steps after it still
                // clear the preview and the cached flag.
                ServiceRegistry.Resolve<IImageRepository>()?.deleteImageFromDatabase(_code, (short)ImageFormType.ItemMaster);
                ImagePath = "";
                _isImageInDb = false;
                EnlargeImageCommand?.RaiseCanExecuteChanged();
                ExtractImageCommand?.RaiseCanExecuteChanged();
                DeleteImageCommand?.RaiseCanExecuteChanged();
                ImageUpdated?.Invoke(this, "");
            }
            catch (Exception ex)
            {
                PopupService.Instance.ShowError("Could not Delete Image !", ex.Message, null);
            }
        }

        /// <summary>
        /// Opens the upload popup for the given code and input mode, then returns only after the
        /// popup has closed or PopupForceClosed has turned true. Both saveImage and
        /// runSaveTimeImageDbPromptSync rely on this blocking behaviour.
        /// </summary>
        private void openUploadImagesPopupSync(int p_code, int p_inputMode)
        {
            var popup = new frmUploadImages(true);
            popup.ViewModel.SetData(p_code, (int)ImageFormType.ItemMaster, p_inputMode, (int)MasterScreen.ItemMaster);

            // Spin a nested dispatcher frame until the popup closes.
            // Use BOTH signals — PopupCloseRequested AND this view model's
            // PropertyChanged("PopupForceClosed") — so either path releases.
            var frame = new System.Windows.Threading.DispatcherFrame();
            // Ending the frame is posted at Background priority, so the nested loop exits only
            // after higher-priority queued work, such as the popup's own close handling, has run.
            Action stopFrame = () =>
            {
                System.Windows.Threading.Dispatcher.CurrentDispatcher.BeginInvoke(
                    new Action(() => { frame.Continue = false; }),
                    System.Windows.Threading.DispatcherPriority.Background);
            };
            // This handler ignores its sender, so a close request for any popup shown through
            // PopupService ends the wait.
            EventHandler closeHandler = (s, e) => stopFrame();
            System.ComponentModel.PropertyChangedEventHandler popupClosedHandler =
                (s, e) =>
                {
                    // Reacts only when the property becomes true. A change back to false leaves
                    // the frame running.
                    if (e.PropertyName == "PopupForceClosed" && PopupForceClosed)
                        stopFrame();
                };

            // Both handlers subscribe before the popup is shown, so a close that happens during
            // Show is still seen.
            PopupService.Instance.PopupCloseRequested += closeHandler;
            PropertyChanged += popupClosedHandler;
            try
            {
                // If a force-close is already pending, the popup is never shown and no frame is
                // pushed. The finally block still unsubscribes both handlers.
                if (PopupForceClosed) return;
                PopupService.Instance.Show(popup);
                // PushFrame pumps messages, so the UI and the popup stay responsive while this
                // call stack waits here.
                System.Windows.Threading.Dispatcher.PushFrame(frame);
            }
            finally
            {
                // Both handlers are removed in every case. The singleton PopupService would
                // otherwise keep this view model reachable and fire stale stopFrame calls on later
                // popups.
                PopupService.Instance.PopupCloseRequested -= closeHandler;
                PropertyChanged -= popupClosedHandler;
            }
        }

        /// <summary>
        /// Asks at save time whether to store the item image in the database. It runs only when
        /// both image settings are on and GlobalVars.provider is not 1.
        /// </summary>
        private void runSaveTimeImageDbPromptSync()
        {
            if (!CompSettings.EnableItemMastImage) return;
            if (!CompSettings.EnableItemMastImageSaving) return;
            if (GlobalVars.provider == 1) return;

            int saveCode = _code;
            // In mode 1 the code is looked up by Name through the master service instead of being
            // taken from _code. A null service or an exception yields 0.
            if (_mode == 1)
            {
                try { saveCode = _masterService?.getMasterCode(Name ?? "", (int)MasterScreen.ItemMaster) ?? 0; }
                catch { saveCode = 0; }
            }
            // A code of 0 or less means there is no record to attach an image to, so the user is
            // not asked.
            if (saveCode <= 0) return;

            bool hasLocalImage, imageExists;
            try
            {
                var repo = ServiceRegistry.Resolve<IImageRepository>();
                hasLocalImage = !string.IsNullOrEmpty(ImagePath);
                imageExists = repo?.imageExistsInDB(saveCode, (short)ImageFormType.ItemMaster) ?? false;
            }
            catch { return; }

            // Save (overwrite) mode is chosen only when both a local path and a database image
            // exist. For example, an empty ImagePath with an image in the database still gives New
            // mode and the "Save" wording.
            bool isNew = !hasLocalImage || !imageExists;
            int inputMode = isNew ? (int)UploadInputMode.New : (int)UploadInputMode.Save;
            string prompt = isNew
                ? "Do you want to Save Master Image in Database? "
                : "Image Exist in Master. Do you want to Overwrite Master Image in Database? ";

            // Declining returns without opening the popup, so nothing is written.
            if (!PopupService.Instance.AskYesNo(prompt, "Save Images")) return;

            openUploadImagesPopupSync(saveCode, inputMode);
        }

        #endregion

        #region ---- Price Fields ----

        /// <summary>
        /// ASX enProcessField.SalesPrice + PurchasePrice EnableDisable() rule:
        /// EnableDatewisePricing disables the price fields; disc/markup
        /// structures are further gated by type=ProgressiveDatewise.
        /// </summary>
        public bool IsPriceFieldEditable =>
            !CompSettings.EnableDatewisePricing;

        /// <summary>
        /// Editable only when date-wise pricing is off and the item-wise discount type is not
        /// ProgressiveDatewise. Either condition alone locks the field.
        /// </summary>
        public bool IsDiscountEditable =>
            IsPriceFieldEditable &&
            CompSettings.ItemWiseDiscountType != (int)DiscountMarkupType.ProgressiveDatewise;

        /// <summary>
        /// Uses the same rule as discounts, but checks the markup type setting.
        /// </summary>
        public bool IsMarkupEditable =>
            IsPriceFieldEditable &&
            CompSettings.ItemWiseMarkupType != (int)DiscountMarkupType.ProgressiveDatewise;

        /// <summary>
        /// Price fields hold the text exactly as typed, and nothing in this file parses or
        /// validates it.
        /// </summary>
        public string SalesPrice
        {
            get => _salesPrice;
            set { _salesPrice = value; OnPropertyChanged(nameof(SalesPrice)); }
        }

        public string PurcPrice
        {
            get => _purcPrice;
            set { _purcPrice = value; OnPropertyChanged(nameof(PurcPrice)); }
        }

        public string MRP
        {
            get => _mRP;
            set { _mRP = value; OnPropertyChanged(nameof(MRP)); }
        }

        public string MinSalePrice
        {
            get => _minSalePrice;
            set { _minSalePrice = value; OnPropertyChanged(nameof(MinSalePrice)); }
        }

        public string SelfVal
        {
            get => _selfVal;
            set { _selfVal = value; OnPropertyChanged(nameof(SelfVal)); }
        }

        public string ItemHSN
        {
            get => _itemHSN;
            set { _itemHSN = value; OnPropertyChanged(nameof(ItemHSN)); }
        }

        /// <summary>
        /// Opening stock is kept as text. Its setter also drives IsOpValueEditable and the
        /// alternate-unit quantity.
        /// </summary>
        public string OpStockMainUnit
        {
            get => _opStockMainUnit;
            set
            {
                _opStockMainUnit = value;
                OnPropertyChanged(nameof(OpStockMainUnit));
                // IsOpValueEditable is computed from this text, so it has to be re-raised on every
                // change.
                OnPropertyChanged(nameof(IsOpValueEditable));

                // ASX txtOpStockMainUnit_TextChanged — sync alt when unit/CF missing or 1:1
                if (IsConFactorAndTypeVisible)
                    ReCalAltQty();
                else if (CommonFunctions.CompareStr(SelectedAltUnit, SelectedUnit, false) == 0 &&
                    !CommonFnc.BlankStr(SelectedAltUnit))
                    OpStockAltUnit = value;
            }
        }

        public bool IsOpValueEditable
        {
            get
            {
                // Only a value that parses as a non-zero decimal unlocks the opening value. "0",
                // "abc" and "" give false, and "2.5" gives true. Parsing follows the current
                // culture.
                if (string.IsNullOrWhiteSpace(OpStockMainUnit)) return false;
                return decimal.TryParse(OpStockMainUnit, out decimal v) && v != 0;
            }
        }

        public string OpAmount
        {
            get => _opAmount;
            set { _opAmount = value; OnPropertyChanged(nameof(OpAmount)); }
        }

        public string ConFactor
        {
            get => _conFactor;
            set
            {
                // The flag is set on every assignment, including one that repeats the current
                // value.
                _conFactorChanged = true;
                _conFactor = value;
                OnPropertyChanged(nameof(ConFactor));
            }
        }

        public string OpStockAltUnit
        {
            get => _opStockAltUnit;
            set { _opStockAltUnit = value; OnPropertyChanged(nameof(OpStockAltUnit)); }
        }

        public string Description
        {
            get => _description;
            set { _description = value; OnPropertyChanged(nameof(Description)); }
        }

        #endregion

        #region ---- Batch / Parameter / Serial No. ----

        /// <summary>
        /// An accepted set also re-raises the two batch visibility properties that depend on this
        /// flag.
        /// </summary>
        public bool IsBatchEnabled
        {
            get => _isBatchEnabled;
            set
            {
                // ASX txtBatchWise_LostFocus: enabling Batch-wise is rejected while
                // MRP reg is on, to prevent the two modes colliding at the stock level.
                if (value && IsMRPDetEnabled && !_suppressValidation)
                {
                    // When _suppressValidation is true, the MRP conflict is not checked at all and
                    // the value is stored.
                    PopupService.Instance.FieldInvalidMsg(
                             "MRP-wise Stock can not be maintained if Batch-wise/Parameterized/Serial No.-wise is enabled."
                             , "Can't Proceed!");
                    // A rejected set leaves the backing field unchanged and re-notifies it, so a
                    // box bound to it shows the kept value again.
                    OnPropertyChanged(nameof(IsBatchEnabled));
                    return;
                }
                _isBatchEnabled = value;
                OnPropertyChanged(nameof(IsBatchEnabled));
                OnPropertyChanged(nameof(IsBatchFieldsVisible));
                OnPropertyChanged(nameof(IsExpiryDaysVisible));
            }
        }

        /// <summary>
        /// Batch section fields (BatchNo/MfgDate/ExpDate/MfgMonth/ExpMonth) visible
        /// when batch tracking is on AND the two date formats are not both "None".
        /// </summary>
        public bool IsBatchFieldsVisible =>
            IsBatchEnabled &&
            (CompSettings.BatchMfgDateFormat != (int)BatchDateFormat.None ||
             CompSettings.BatchExpDateFormat != (int)BatchDateFormat.None);

        /// <summary>
        /// Expiry Days/Month textbox visible when exp-date format isn't "None"
        /// AND expiry tracking is actually on (ExpiryDateReq is Both or Exp. Only).
        /// </summary>
        public bool IsExpiryDaysVisible =>
            IsBatchEnabled &&
            CompSettings.BatchExpDateFormat != (int)BatchDateFormat.None &&
            (ExpiryDateReq == "Both" || ExpiryDateReq == "Exp. Only");

        /// <summary>
        /// Label for the expiry-period textbox: "Expiry Month" when format = 1,
        /// otherwise "Expiry Days" (matches ASX label toggle logic).
        /// </summary>
        public string ExpiryDaysLabel =>
            CompSettings.BatchExpDateFormat == (int)BatchDateFormat.Month
                ? "Expiry Month"
                : "Expiry Days";

        /// <summary>
        /// IsExpiryDaysVisible compares this value exactly and case-sensitively with "Both" or
        /// "Exp. Only", so any other spelling hides the expiry box.
        /// </summary>
        public string ExpiryDateReq
        {
            get => _expiryDateReq;
            set
            {
                _expiryDateReq = value;
                OnPropertyChanged(nameof(ExpiryDateReq));
                OnPropertyChanged(nameof(IsExpiryDaysVisible));
            }
        }

        /// <summary>
        /// Holds days or months, matching the label chosen by ExpiryDaysLabel. The text is stored
        /// without checks.
        /// </summary>
        public string ExpiryDays
        {
            get => _expiryDays;
            set { _expiryDays = value; OnPropertyChanged(nameof(ExpiryDays)); }
        }

        public string ParamDet
        {
            get => _paramDet;
            set { _paramDet = value; OnPropertyChanged(nameof(ParamDet)); }
        }

        public string MaintainBCN
        {
            get => _maintainBCN;
            set { _maintainBCN = value; OnPropertyChanged(nameof(MaintainBCN)); }
        }

        public string SrNoDet
        {
            get => _srNoDet;
            set { _srNoDet = value; OnPropertyChanged(nameof(SrNoDet)); }
        }

        public string MRPDet
        {
            get => _mrpDet;
            set { _mrpDet = value; OnPropertyChanged(nameof(MRPDet)); }
        }

        public string BatchDet
        {
            get => _batchDet;
            set { _batchDet = value; OnPropertyChanged(nameof(BatchDet)); }
        }

        /// <summary>
        /// Rejection and re-notification follow the same pattern as IsBatchEnabled. An accepted
        /// change also refreshes IsBCNToggleVisible.
        /// </summary>
        public bool IsParameterEnabled
        {
            get => _isParameterEnabled;
            set
            {
                // Same mutual-exclusion rule as IsBatchEnabled — enabling
                // Paramwise while MRP stock is on is rejected.
                if (value && IsMRPDetEnabled && !_suppressValidation)
                {
                    PopupService.Instance.FieldInvalidMsg(
                             "MRP-wise Stock can not be maintained if Batch-wise/Parameterized/Serial No.-wise is enabled."
                             , "Can't Proceed!");
                    OnPropertyChanged(nameof(IsParameterEnabled));
                    return;
                }
                _isParameterEnabled = value;
                OnPropertyChanged(nameof(IsParameterEnabled));
                OnPropertyChanged(nameof(IsBCNToggleVisible));
                // ASX: BCN holder's CheckedChanged chain flips Generate BCN to
                // true whenever paramwise gets checked. Mirror that here so the
                // "Generate BCN" toggle defaults on (matching ASX).
                if (!_suppressValidation)
                    IsBCNEnabled = value && CompSettings.EnableParamBCNGeneration;
            }
        }

        /// <summary>
        /// ASX: Generate BCN toggle is only rendered when
        /// EnableParamBCNGeneration=1 AND the item has paramwise stock enabled.
        /// </summary>
        public bool IsBCNToggleVisible =>
            IsParamDetVisible &&
            CompSettings.EnableParamBCNGeneration &&
            IsParameterEnabled;

        /// <summary>
        /// Also written by the IsParameterEnabled setter and by deriveAndLockBcn, so a value set
        /// through this property can be overwritten by either of them.
        /// </summary>
        public bool IsBCNEnabled
        {
            get => _isBCNEnabled;
            set { _isBCNEnabled = value; OnPropertyChanged(nameof(IsBCNEnabled)); }
        }

        /// <summary>
        /// Once any distinct AddDetail exists for this item, the stored
        /// BarcodeNo is authoritative — the toggle below is read-only and
        /// pre-checked. CanChangeBCN stays true as long as no detail rows
        /// have been generated yet, letting the user still flip the decision.
        /// </summary>
        public bool CanChangeBCN
        {
            get => _canChangeBCN;
            set { _canChangeBCN = value; OnPropertyChanged(nameof(CanChangeBCN)); }
        }

        /// <summary>
        /// Derives IsBCNEnabled and CanChangeBCN from a loaded item. Each call starts unlocked, and
        /// a later step may lock it again.
        /// </summary>
        private void deriveAndLockBcn(ItemDTO dto)
        {
            CanChangeBCN = true;
            if (dto == null) return;
            // A positive tmpCode takes precedence over Code. For example, tmpCode 0 with Code 42
            // uses 42. A null dto or a code of 0 or less returns with IsBCNEnabled untouched.
            int code = dto.tmpCode > 0 ? dto.tmpCode : dto.Code;
            if (code <= 0) return;

            // If multi-parameter stock or BCN generation is off at company level, or the item
            // lacks multi-parameter stock, Generate BCN is forced off and stays changeable.
            if (!CompSettings.EnableMultiParamStock
                || !CompSettings.EnableParamBCNGeneration
                || !dto.EnableMultiParamStock)
            {
                IsBCNEnabled = false;
                return;
            }

            try
            {
                // Resolve is called without a null check, so a missing repository throws here and
                // lands in the catch.
                var (exists, barcodeNo) = ServiceRegistry.Resolve<IMasterServiceRepository>()
                    .checkIfParamDetExistsForAnItem(code);
                // When parameter details exist, Generate BCN follows whether a barcode number was
                // stored, and the toggle is locked. With no details, both values keep what was set
                // above.
                if (exists)
                {
                    IsBCNEnabled = !string.IsNullOrEmpty(barcodeNo);
                    CanChangeBCN = false;
                }
            }
            catch (Exception) { CanChangeBCN = false; }
        }

        /// <summary>
        /// Unlike the batch and parameter setters, an accepted change here notifies only this
        /// property.
        /// </summary>
        public bool IsSerialNoEnabled
        {
            get => _isSerialNoEnabled;
            set
            {
                // Serial-no tracking shares the same lock with batch/param.
                if (value && IsMRPDetEnabled && !_suppressValidation)
                {
                    PopupService.Instance.FieldInvalidMsg(
                             "MRP-wise Stock can not be maintained if Batch-wise/Parameterized/Serial No.-wise is enabled."
                             , "Can't Proceed!");
                    OnPropertyChanged(nameof(IsSerialNoEnabled));
                    return;
                }
                _isSerialNoEnabled = value;
                OnPropertyChanged(nameof(IsSerialNoEnabled));
            }
        }

        /// <summary>
        /// Unlike the other three setters, this one also checks MaintainSerialNoTracking. When
        /// _suppressValidation is true, the conflicting value is stored without a message.
        /// </summary>
        public bool IsMRPDetEnabled
        {
            get => _isMRPDetEnabled;
            set
            {
                // ASX chkIsMRPDet_Validating: enabling MRP-wise while any
                // of the other tracking modes is on is rejected.
                if (value && (IsBatchEnabled || IsParameterEnabled || IsSerialNoEnabled ||
                              MaintainSerialNoTracking))
                {
                    if (!_suppressValidation)
                    {
                        PopupService.Instance.FieldInvalidMsg(
                                 "MRP-wise Stock can not be maintained if Batch-wise/Parameterized/Serial No.-wise is enabled."
                                 , "Can't Proceed!");
                        OnPropertyChanged(nameof(IsMRPDetEnabled));
                        return;
                    }
                }
                _isMRPDetEnabled = value;
                OnPropertyChanged(nameof(IsMRPDetEnabled));
            }
        }

        #endregion

        #region ---- Selling/Purchasing Prices ----

        /// <summary>
        /// Re-raises every main/alt sale visibility property and date-wise label, since all of them
        /// read this value.
        /// </summary>
        public string SalePriceAppliedOn
        {
            get => _salePriceAppliedOn;
            set
            {
                _salePriceAppliedOn = value;
                OnPropertyChanged(nameof(SalePriceAppliedOn));
                OnPropertyChanged(nameof(IsMainSalePriceVisible));
                OnPropertyChanged(nameof(IsMainMinSalePriceVisible));
                OnPropertyChanged(nameof(IsAltSalePriceVisible));
                OnPropertyChanged(nameof(IsAltMinSalePriceVisible));
                OnPropertyChanged(nameof(IsAltUnitPricingHeaderVisible));
                OnPropertyChanged(nameof(IsDateWiseSalePriceLabelVisible));
                OnPropertyChanged(nameof(IsDateWiseMinSalePriceLabelVisible));

                // ASX: when target changes, reset visible price controls to 0.00
                if (!string.IsNullOrEmpty(value) &&
                    !string.Equals(value, "Main Unit", StringComparison.OrdinalIgnoreCase))
                {
                    // The format is built from CurDecimal. For example, CurDecimal 2 gives "F2",
                    // which gives "0.00", with the current culture's decimal separator.
                    string zeroStr = 0.ToString("F" + CompSettings.CurDecimal.ToString());
                    SalesPrice = zeroStr;
                    MinSalePrice = zeroStr;
                }
            }
        }

        /// <summary>
        /// Follows the same rule as SalePriceAppliedOn, but only the purchase price is zeroed.
        /// </summary>
        public string PurcPriceAppliedOn
        {
            get => _purcPriceAppliedOn;
            set
            {
                _purcPriceAppliedOn = value;
                OnPropertyChanged(nameof(PurcPriceAppliedOn));
                OnPropertyChanged(nameof(IsMainPurcPriceVisible));
                OnPropertyChanged(nameof(IsAltPurcPriceVisible));
                OnPropertyChanged(nameof(IsAltUnitPricingHeaderVisible));
                OnPropertyChanged(nameof(IsDateWisePurcPriceLabelVisible));

                if (!string.IsNullOrEmpty(value) &&
                    !string.Equals(value, "Main Unit", StringComparison.OrdinalIgnoreCase))
                {
                    PurcPrice = 0.ToString("F" + CompSettings.CurDecimal.ToString());
                }
            }
        }

        /// <summary>
        /// The Alt. Unit fields show only when the applied-on row is visible and the value is "Alt.
        /// Unit" in any case. Every other value, including null, keeps the main fields shown.
        /// </summary>
        private bool IsSaleAltSelected =>
            IsPriceAppliedOnRowVisible &&
            string.Equals(SalePriceAppliedOn, "Alt. Unit", StringComparison.OrdinalIgnoreCase);

        private bool IsPurcAltSelected =>
            IsPriceAppliedOnRowVisible &&
            string.Equals(PurcPriceAppliedOn, "Alt. Unit", StringComparison.OrdinalIgnoreCase);

        // ASX pnlSale/PurchaseTransfer_Main/Alt visibility toggling
        public bool IsMainSalePriceVisible => !IsSaleAltSelected;
        /// <summary>
        /// Each main/alt pair is exact complements, so exactly one of the two price controls is
        /// visible at a time.
        /// </summary>
        public bool IsMainMinSalePriceVisible => !IsSaleAltSelected;
        public bool IsMainPurcPriceVisible => !IsPurcAltSelected;
        public bool IsAltSalePriceVisible => IsSaleAltSelected;
        public bool IsAltMinSalePriceVisible => IsSaleAltSelected;
        public bool IsAltPurcPriceVisible => IsPurcAltSelected;
        // ASX lblPriceAppliedOn + lblSetPriceApplicableOnAltUnit
        // are shown when either sales or purchasing switches to Alt. Unit.
        public bool IsAltUnitPricingHeaderVisible => IsAltSalePriceVisible || IsAltPurcPriceVisible;

        // Date-Wise labels (only visible when main price pair in use)
        public bool IsDateWiseSalePriceLabelVisible =>
            CompSettings.EnableDatewisePricing && IsMainSalePriceVisible;
        /// <summary>
        /// When the alt price is in use, the date-wise label is hidden even if date-wise pricing is
        /// on.
        /// </summary>
        public bool IsDateWiseMinSalePriceLabelVisible =>
            CompSettings.EnableDatewisePricing && IsMainMinSalePriceVisible;
        public bool IsDateWisePurcPriceLabelVisible =>
            CompSettings.EnableDatewisePricing && IsMainPurcPriceVisible;
        // ASX lblMRPDateWise & lblSelfValDateWise — no main/alt sub-split for these two
        public bool IsDateWiseMRPLabelVisible => CompSettings.EnableDatewisePricing;
        /// <summary>
        /// This label depends only on the company setting, so it needs no notification from the
        /// applied-on setters.
        /// </summary>
        public bool IsDateWiseSelfValLabelVisible => CompSettings.EnableDatewisePricing;

        public string AltSalePrice
        {
            get => _altSalePrice;
            set { _altSalePrice = value; OnPropertyChanged(nameof(AltSalePrice)); }
        }

        public string AltPurcPrice
        {
            get => _altPurcPrice;
            set { _altPurcPrice = value; OnPropertyChanged(nameof(AltPurcPrice)); }
        }

        public string AltMinSalePrice
        {
            get => _altMinSalePrice;
            set { _altMinSalePrice = value; OnPropertyChanged(nameof(AltMinSalePrice)); }
        }

        public string SaleDisc
        {
            get => _saleDisc;
            set { _saleDisc = value; OnPropertyChanged(nameof(SaleDisc)); }
        }

        public string PurcDisc
        {
            get => _purcDisc;
            set { _purcDisc = value; OnPropertyChanged(nameof(PurcDisc)); }
        }

        /// <summary>
        /// The setter also re-raises IsSaleStructureFieldVisible, which simply mirrors this flag.
        /// </summary>
        public bool IsSaleDiscStructure
        {
            get => _isSaleDiscStructure;
            set
            {
                _isSaleDiscStructure = value;
                OnPropertyChanged(nameof(IsSaleDiscStructure));
                OnPropertyChanged(nameof(IsSaleStructureFieldVisible));
            }
        }

        /// <summary>
        /// This alias exists only so the structure field can bind to its own visibility name. It is
        /// re-raised by the IsSaleDiscStructure setter.
        /// </summary>
        public bool IsSaleStructureFieldVisible => IsSaleDiscStructure;

        public string SaleDiscStructure
        {
            get => _saleDiscStructure;
            set { _saleDiscStructure = value; OnPropertyChanged(nameof(SaleDiscStructure)); }
        }

        /// <summary>
        /// Purchase counterpart of IsSaleDiscStructure, with the same notification pairing.
        /// </summary>
        public bool IsPurcDiscStructure
        {
            get => _isPurcDiscStructure;
            set
            {
                _isPurcDiscStructure = value;
                OnPropertyChanged(nameof(IsPurcDiscStructure));
                OnPropertyChanged(nameof(IsPurcStructureFieldVisible));
            }
        }

        public bool IsPurcStructureFieldVisible => IsPurcDiscStructure;

        public string PurcDiscStructure
        {
            get => _purcDiscStructure;
            set { _purcDiscStructure = value; OnPropertyChanged(nameof(PurcDiscStructure)); }
        }

        public string SaleMarkupStructure
        {
            get => _saleMarkupStructure;
            set { _saleMarkupStructure = value; OnPropertyChanged(nameof(SaleMarkupStructure)); }
        }

        public string PurcMarkupStructure
        {
            get => _purcMarkupStructure;
            set { _purcMarkupStructure = value; OnPropertyChanged(nameof(PurcMarkupStructure)); }
        }

        #endregion

        #region ---- Packaging ----

        public bool IsPackagingUnitRowVisible => CompSettings.PackagingUnit;

        /// <summary>
        /// The packaging labels, details panel and default-unit visibility all read this unit.
        /// </summary>
        public string PackagingUnit
        {
            get => _packagingUnit;
            set
            {
                // The change is detected case-insensitively before the field is overwritten. For
                // example, "box" to "BOX" counts as unchanged and skips the reset, although all
                // notifications still fire.
                bool changed = !string.Equals(_packagingUnit, value, StringComparison.OrdinalIgnoreCase);
                _packagingUnit = value;
                OnPropertyChanged(nameof(PackagingUnit));
                OnPropertyChanged(nameof(PkgPriceUnitLabel));
                OnPropertyChanged(nameof(PkgCFModeLabel));
                OnPropertyChanged(nameof(IsPkgDetailsVisible));
                OnPropertyChanged(nameof(IsDefaultUnitVisible));
                if (changed) txtPackagingUnit_Change();
            }
        }

        // ASX txtPackagingUnit_Change
        private void txtPackagingUnit_Change()
        {
            // When the packaging unit equals the main unit, the factor is forced to "1" and both
            // prices to a fixed "0.00" that ignores CurDecimal.
            if (CommonFunctions.CompareStr(PackagingUnit, SelectedUnit, false) == 0)
            {
                PkgConFactor = "1";
                PkgSalesPrice = "0.00";
                PkgPurcPrice = "0.00";
            }
        }

        // ASX pnlPackaging visible only when PackagingUnit is not blank AND != SelectedUnit
        public bool IsPkgDetailsVisible =>
            CompSettings.PackagingUnit &&
            !string.IsNullOrWhiteSpace(_packagingUnit) &&
            CommonFunctions.CompareStr(_packagingUnit, SelectedUnit, false) != 0;

        public string PkgCFModeLabel
        {
            // For example, main unit "Pcs" with packaging "Box" gives "*Pcs/Box". When the details
            // panel is hidden, the placeholder "*Main/Packaging" is shown instead.
            get => IsPkgDetailsVisible ? $"*{SelectedUnit}/{_packagingUnit}" : "*Main/Packaging";
        }

        public string PkgPriceUnitLabel
        {
            // Gives "*Box" in the same example, or "*Main" when the details panel is hidden.
            get => IsPkgDetailsVisible ? $"*{_packagingUnit}" : "*Main";
        }

        /// <summary>
        /// Reset to "1" whenever the packaging unit becomes equal to the main unit.
        /// </summary>
        public string PkgConFactor
        {
            get => _pkgConFactor;
            set { _pkgConFactor = value; OnPropertyChanged(nameof(PkgConFactor)); }
        }

        public string PkgSalesPrice
        {
            get => _pkgSalesPrice;
            set { _pkgSalesPrice = value; OnPropertyChanged(nameof(PkgSalesPrice)); }
        }

        public string PkgPurcPrice
        {
            get => _pkgPurcPrice;
            set { _pkgPurcPrice = value; OnPropertyChanged(nameof(PkgPurcPrice)); }
        }

        public string DefaultUnitForSale
        {
            get => _defaultUnitForSale;
            set { _defaultUnitForSale = value; OnPropertyChanged(nameof(DefaultUnitForSale)); }
        }

        public string DefaultUnitForPurc
        {
            get => _defaultUnitForPurc;
            set { _defaultUnitForPurc = value; OnPropertyChanged(nameof(DefaultUnitForPurc)); }
        }

        /// <summary>
        /// ASX tlpComplexUnits2: default-unit visibility.
        /// Hidden when SelectedUnit matches both the alternate and the packaging unit.
        /// </summary>
        public bool IsDefaultUnitVisible
        {
            get
            {
                // With neither alternate nor packaging units enabled, there is no default unit to
                // pick.
                if (!CompSettings.AlternateUnit && !CompSettings.PackagingUnit) return false;

                // A match counts only when its feature is on. For example, with only AlternateUnit
                // on and the alternate unit equal to the main unit, matchesPkg is false and the
                // field stays visible.
                bool matchesAlt = CompSettings.AlternateUnit &&
                    CommonFunctions.CompareStr(SelectedUnit, _selectedAltUnit, false) == 0;
                bool matchesPkg = CompSettings.PackagingUnit &&
                    CommonFunctions.CompareStr(SelectedUnit, _packagingUnit, false) == 0;

                return !(matchesAlt && matchesPkg);
            }
        }

        #endregion

        #region ---- Tax / Account ----

        public bool IsTaxInclusiveForSale
        {
            get => _isTaxInclusiveForSale;
            set { _isTaxInclusiveForSale = value; OnPropertyChanged(nameof(IsTaxInclusiveForSale)); }
        }

        public bool IsTaxInclusiveForPurc
        {
            get => _isTaxInclusiveForPurc;
            set { _isTaxInclusiveForPurc = value; OnPropertyChanged(nameof(IsTaxInclusiveForPurc)); }
        }

        public string AccPostingOptionForSale
        {
            get => _accPostingOptionForSale;
            set
            {
                // The account name field depends on this option, so its visibility is re-raised
                // here.
                _accPostingOptionForSale = value;
                OnPropertyChanged(nameof(AccPostingOptionForSale));
                OnPropertyChanged(nameof(IsAccNameForSaleVisible));
            }
        }

        /// <summary>
        /// The account name field appears only for the option "Specify Here", compared
        /// case-insensitively.
        /// </summary>
        public bool IsAccNameForSaleVisible =>
            string.Equals(AccPostingOptionForSale, "Specify Here", StringComparison.OrdinalIgnoreCase);

        public string AccPostingOptionForPurc
        {
            get => _accPostingOptionForPurc;
            set
            {
                // Purchase counterpart of the sale posting option, with the same "Specify Here"
                // rule.
                _accPostingOptionForPurc = value;
                OnPropertyChanged(nameof(AccPostingOptionForPurc));
                OnPropertyChanged(nameof(IsAccNameForPurcVisible));
            }
        }

        public bool IsAccNameForPurcVisible =>
            string.Equals(AccPostingOptionForPurc, "Specify Here", StringComparison.OrdinalIgnoreCase);

        public string AccPostingForSale
        {
            get => _accPostingForSale;
            set { _accPostingForSale = value; OnPropertyChanged(nameof(AccPostingForSale)); }
        }

        public string AccPostingForPurc
        {
            get => _accPostingForPurc;
            set { _accPostingForPurc = value; OnPropertyChanged(nameof(AccPostingForPurc)); }
        }

        #endregion

        #region ---- Multi-Godown ----

        /// <summary>
        /// The row depends only on the company setting. The fields inside it follow AssignDefaultMC
        /// separately.
        /// </summary>
        public bool IsWarehouseRowVisible => CompSettings.MCAtItemLevel;
        public bool IsWarehouseFieldsVisible => AssignDefaultMC;

        public string WarehouseName
        {
            get => _warehouseName;
            set { _warehouseName = value; OnPropertyChanged(nameof(WarehouseName)); }
        }

        public bool IsFreezeWarehouse
        {
            get => _isFreezeWarehouse;
            set { _isFreezeWarehouse = value; OnPropertyChanged(nameof(IsFreezeWarehouse)); }
        }

        public bool IsSkipInGST
        {
            get => _isSkipInGST;
            set { _isSkipInGST = value; OnPropertyChanged(nameof(IsSkipInGST)); }
        }

        public bool IsDontMaintainStock
        {
            get => _isDontMaintainStock;
            set { _isDontMaintainStock = value; OnPropertyChanged(nameof(IsDontMaintainStock)); }
        }

        /// <summary>
        /// The per-item toggle shows only when the company setting is EnableForEachItem, and is
        /// hidden in every other mode.
        /// </summary>
        public bool IsDontMaintainStockVisible =>
            CompSettings.DoNotMaintainStkBal == (int)DontMaintainStockFilterMode.EnableForEachItem;

        #endregion

        #region ---- Item Sizing Info ----

        public bool IsItemSizingInfoToggleVisible => CompSettings.EnableItemSizingInfo;

        /// <summary>
        /// Requires the company flag, the item's own EnableItemSizingInfo, and a non-blank
        /// alternate unit that differs from the main unit. Unlike the packaging checks, this
        /// compares with string.Equals ignoring case.
        /// </summary>
        public bool IsItemSizingApplicableVisible =>
            CompSettings.EnableItemSizingInfo &&
            EnableItemSizingInfo &&
            !string.IsNullOrWhiteSpace(SelectedAltUnit) &&
            !string.Equals(SelectedUnit, SelectedAltUnit, StringComparison.OrdinalIgnoreCase);

        public bool IsItemSizingInfo
        {
            get => _isItemSizingInfo;
            set { _isItemSizingInfo = value; OnPropertyChanged(nameof(IsItemSizingInfo)); }
        }

        #endregion

        #region ---- Edit-Mode Field Locking ----

        // Edit-mode rules: Unit/AltUnit/Packaging/CF Mode/SkipInGST/Assign Def MC
        // are editable only while the item has no dependent transactions;
        // Unit is additionally locked for a control master.

        public bool IsUnitEditable => !_tranExist && !_controlMaster;
        /// <summary>
        /// These locks read the flags on each get. None of them depends on any value set in this
        /// file.
        /// </summary>
        public bool IsAltUnitEditable => !_tranExist;
        public bool IsPackagingUnitEditable => !_tranExist;
        public bool IsConFactTypeEditable => !_tranExist;
        public bool IsSkipInGSTEditable => !_tranExist ;
        public bool IsAssignDefaultMCEditable => !_tranExist;

        /// <summary>
        /// Returns _invalidMsg as it is, with no formatting.
        /// </summary>
        public string FieldCantChangeMsg => _invalidMsg;

        #endregion

        #region ---- Item Sizing Applicable ----

        /// <summary>
        /// Holds the text of the sizing-applicable choice. Its visibility comes from
        /// IsItemSizingApplicableVisible.
        /// </summary>
        public string ItemSizingApplicable
        {
            get => _itemSizingApplicable;
            set { _itemSizingApplicable = value; OnPropertyChanged(nameof(ItemSizingApplicable)); }
        }

        #endregion
    }
}
