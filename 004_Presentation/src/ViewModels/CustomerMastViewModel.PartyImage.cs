/*
 * Backs the customer master form with bindable account fields and manages the account's master
 * image. It loads a whole account DTO into those fields for cloud-sync review, and it saves,
 * enlarges, extracts or deletes the image stored under the account code. Several setters have side
 * effects: a group change clears section confirmations and recomputes visibility, a state change
 * updates the state code, and a GSTIN change can promote the dealer type. The image commands
 * depend on `_accountCode` and the cached `_isImageInDb` flag. The upload popup runs inside a
 * nested dispatcher frame, so callers block until the popup closes.
 */
using Presentation.Helpers;

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Presentation.Commands;
using Controller.Services; // Added for MasterService
using Controller.Interfaces; // Added for IMasterRepository
using Controller.Helpers; // Added for MasterHelper
using Presentation.Services; // For KeyFilter
using Presentation.Views;
using Newtonsoft.Json;
using Controller;
using Controller.DTOs;
using Controller.Constants;
using Controller.Registry;

namespace Presentation.ViewModels
{
    internal partial class CustomerMastViewModel : Presentation.ViewModels.ViewModelBase, Presentation.Services.IKeyHandler
    {
        public string ITPAN
        {
            get => iTpan;
            set => SetProperty(ref iTpan, value);
        }
        public string ContactPerson
        {
            get => contactPerson;
            set => SetProperty(ref contactPerson, value);
        }
        public string AadhaarNo
        {
            get => aadhaarNo;
            set => SetProperty(ref aadhaarNo, value);
        }
        
        public List<Controller.DTOs.AddressDTO> MultiAliasCol
        {
            get => multiAliasCol;
            set => SetProperty(ref multiAliasCol, value);
        }

        public object CurrentPopupPage 
        { 
            get => currentPopupPage; 
            set 
            { 
                SetProperty(ref currentPopupPage, value); 
            } 
        }

        public bool IsPopupOpen 
        { 
            get => isPopupOpen; 
            set => SetProperty(ref isPopupOpen, value); 
        }

        /// <summary>
        /// Setting this auto-property raises no change notification by itself. The upload wait loop
        /// ends on a PropertyChanged event named PopupForceClosed, and it also checks this value
        /// before showing the popup.
        /// </summary>
        public bool PopupForceClosed { get; set; }

        public string CautionMsg
        {
            get => _cautionMsg;
            set => SetProperty(ref _cautionMsg, value);
        }

        public string TitleText
        {
            get => titleText;
            set => SetProperty(ref titleText, value);
        }

        public string AccName 
        { 
            get => accName; 
            set {
                // Only a real change re-evaluates the commands, because SetProperty returns false
                // when the value is unchanged.
                if (SetProperty(ref accName, value)) {
                    raiseCanExecuteChanged();
                }
            }
        }
        
		public string Alias 
		{ 
			get => alias; 
			set => SetProperty(ref alias, value); 
		}

        
#region Load From Cloud Sync
        /// <summary>
        /// Copies every DTO field into the bound properties and records the cloud-sync context.
        /// Validation side effects stay suppressed while the fields are filled. Failures are shown
        /// as an error popup rather than thrown, so any fields set before the failure keep their
        /// new values.
        /// </summary>
        public void LoadFromCloudSyncDTO(AccountDTO dto, string originalJson, int autoCode, int masterCode, int selectedIndex)
        {
            try
            {
                // A null DTO returns here, before any field or flag has changed.
                if (dto == null)
                {
                    PopupService.Instance.ShowError("Failed to load account data", "Account data is missing");
                    return;
                }

                // These fields mark the form as a cloud-sync review and keep the identifiers and
                // original JSON that were passed in.
                _isCloudSyncReview = true;
                _cloudSyncAutoCode = autoCode;
                _cloudSyncMasterCode = masterCode;
                _cloudSyncSelectedIndex = selectedIndex;
                _cloudSyncOriginalJson = originalJson;

                _oldAccName = dto.Name ?? "";
                _oldAlias = dto.Alias ?? "";
                // While this is true, promoteDealerTypeForGstin returns early, so loading a GSTIN
                // cannot overwrite the dealer type that arrives with the DTO. It is cleared at the
                // end of a successful load.
                _suppressValidation = true;
    
                AccName = dto.Name ?? "";
                _lastValidatedAccName = AccName; // Prevent auto-validation retriggering
                Alias = dto.Alias ?? "";
                _oldAlias = Alias;
                PrintName = dto.PrintName ?? "";
                SelectedGroup = dto.ParentGroup ?? "";
            
                // The original group and opening balance are kept only in edit mode.
                if (_mode == 2) // Edit mode
                {
                    _oldGroupName = dto.ParentGroup ?? "";
                    _oldOpBal = dto.OPBal;
                }
                
                // With no address on the DTO, every address-bound field keeps whatever value it
                // already had.
                if (dto.Address != null)
                {
                    _addressDTO = dto.Address;
                    Address = CommonFunctions.combineAddress(_addressDTO.Address1, _addressDTO.Address2, _addressDTO.Address3, _addressDTO.Address4);
                    SelectedCountry = _addressDTO.CountryName ?? "";
                    SelectedState = _addressDTO.StateName ?? "";
                    Gstin_Pan = _addressDTO.GSTNo ?? "";
                    Station = _addressDTO.Station ?? "";
                    Transport = _addressDTO.Transport ?? "";
                    Mobile = _addressDTO.Mobile ?? "";
                    Whatsapp = _addressDTO.WhatsAppNo ?? "";
                    Email = _addressDTO.Email ?? "";
                    PinCode = _addressDTO.PINCode ?? "";
                    // Zero or negative distances show as blank: 0 gives "", and 12 gives "12".
                    Distance = _addressDTO.Distance > 0 ? _addressDTO.Distance.ToString() : "";
                    ITPAN = _addressDTO.ITPAN ?? "";
                    ContactPerson = _addressDTO.Contact ?? "";
                    TelNo = _addressDTO.TelNo ?? "";
                    Fax = _addressDTO.Fax ?? "";
                    AccountNo = _addressDTO.AccNo ?? "";
                    BankName = _addressDTO.C4 ?? "";
                    IFSCCode = _addressDTO.C5 ?? "";
                    SwiftCode = _addressDTO.C8 ?? "";
                    AadhaarNo = _addressDTO.AadharNo ?? "";
                    FSSAILicNo = _addressDTO.C6 ?? "";
                    UdyamNo = _addressDTO.C7 ?? "";
                    Ward = _addressDTO.ITWard ?? "";
                    CSTNo = _addressDTO.CST ?? "";
                    LSTNo = _addressDTO.LST ?? "";
                    IECode = _addressDTO.IECode ?? "";
                    DLNo1 = _addressDTO.DLNo ?? "";
                    DLNo2 = _addressDTO.DLNo2 ?? "";
                    TIN = _addressDTO.TINNo ?? "";
                }
            
                // GLName is read only for ledger type 1. For other types SelectedLedgerName is
                // left as it was.
                SelectedLedgerType = MasterHelper.getLedgerTypeStr(dto.TypeOfLedger);
                if (dto.TypeOfLedger == 1)
                {
                    SelectedLedgerName = dto.GLName ?? "";
                }
            
                SelectedDealerType = dto.TypeOfDealerGST ?? "";
                
                // Filing Frequency
                SelectedFillingFreq = dto.GSTReturnFilingPeriod switch
                {
                    1 => "Monthly",
                    2 => "Quarterly",
                    _ => "Not Known"
                };
            
                // The amount is stored unsigned with two decimals, and the sign moves into DrCr.
                // For example, -1500.5 gives "1500.50" and "D", 200 gives "200.00" and "C", and 0
                // gives "0.00" and "D".
                OpBal = Math.Abs(dto.OPBal).ToString("F2");
                DrCr = dto.OPBal > 0 ? "C" : "D";
                SelectedBillByBill = dto.BillByBillBalancing ? "Y" : "N";
                
                // Without multi-branch details, branchwise balances are forced off and the list is
                // reset to empty, so rows from an earlier load are not carried over.
                if (CompSettings.MaintainMultiBranchDet)
                {
                    BranchwiseBalReq = dto.BranchwiseBalReq ? "Y" : "N";
                    _opBalsBranchwise = dto.OpBalsBranchwise ?? new List<AccOpBalMultiCurrDTO>();
                    
                    // Prefill tmpBranchCode for UI binding
                    foreach (var op in _opBalsBranchwise)
                    {
                        // Each row gets a branch code resolved from its branch name.
                        op.tmpBranchCode = MasterHelper.MasterName2CodeIfExist(op.BranchName, (int)MasterHelper.MasterTypes.Branch);
                    }
                }
                else
                {
                    BranchwiseBalReq = "N";
                    _opBalsBranchwise = new List<AccOpBalMultiCurrDTO>();
                }
                
                // A zero credit-day value shows as blank instead of "0".
                CreditDaysSale = dto.CreditDaysForSale > 0 ? dto.CreditDaysForSale.ToString() : "";
                CreditDaysPurc = dto.CreditDaysForPurc > 0 ? dto.CreditDaysForPurc.ToString() : "";
                WantToSetCreditLimit = dto.DefineCreditLimit;
                // A zero credit limit shows as blank. Any other value is formatted with two
                // decimals, so 5000 gives "5000.00".
                MaximumCreditAllowed = dto.MaxCrdtLmt > 0 ? dto.MaxCrdtLmt.ToString("F2") : "";
                // A price level of "@" shows as empty. Any other value, including null, passes
                // through as is.
                PriceCategorySale = dto.PriceLevel == "@" ? "" : dto.PriceLevel;
                PriceCategoryPurc = dto.PriceLevelForPurc == "@" ? "" : dto.PriceLevelForPurc;
                
                // Sale/Purchase Types
                DefaultSaleTypeName = dto.DefaultSTName ?? "";
                DefaultSaleTypeEnabled = dto.SpecifyDefST;
                FreezeSaleType = dto.FreezeDefST;
                DefaultPurcTypeName = dto.DefaultPTName ?? "";
                DefaultPurcTypeEnabled = dto.SpecifyDefPT;
                FreezePurcType = dto.FreezeDefPT;
                SelectedMSMEType = Controller.Helpers.CommonFnc.getMSMETypeInt2Str(dto.MSMEType);
                
                // Broker Details
                BrokerSpecifyDefault = dto.BrokerAssigned;
                BrokerName = dto.BrokerName ?? "";
                BrokerFreeze = dto.FreezeBroker;
                BrokerSpecifyComm = dto.DefaultBrokerage;
                // A mode of 1 means Amount, and every other value is treated as Percentage.
                BrokerMode = dto.BrokerageMode == 1 ? "Amount" : "Percentage";
                BrokerComm = dto.Brokerage.ToString("F2");
                BrokerFreezeComm = dto.FreezeBrokerage;
                
                // Cost Center Applicable
                CostCenterApplicable = dto.CostCenterApplicable;
                
                // Interest Rates
                InterestReceivable = dto.DebitInterestRate.ToString("F2");
                InterestPayable = dto.CreditInterestRate.ToString("F2");
                
                // BDEP ID
                BdepId = dto.BDEPID ?? "";
                
                // Multiple Accounting Categories
                AccCatCol = dto.AccCatCol ?? "";
                MasterSeriesGroupCol = dto.MasterSeriesGroup ?? "";
                
                // Schedule III Tagging
                _balanceSheetTaggingValue = dto.BSScheduleIIIAc ?? "";
                _profitLossTaggingValue = dto.PLScheduleIIIAc ?? "";
                
                // BB Details
                _bbDetailsData = dto.BillByBillDetail;
                if (_bbDetailsData != null)
                {
                    foreach (var bb in _bbDetailsData)
                    {
                        // Only rows with no code yet (0) and a non-empty branch name are resolved.
                        // Rows that already carry a code keep it.
                        if (bb.tmpBranchCode == 0 && !string.IsNullOrEmpty(bb.BranchName))
                        {
                            bb.tmpBranchCode = MasterHelper.MasterName2CodeIfExist(bb.BranchName, (int)MasterHelper.MasterTypes.Branch);
                        }
                    }
                }
                // SelectedGroup was set earlier in this method and cleared all confirmation flags
                // at that point. Setting this flag afterwards lets it survive the load. An empty
                // or null list leaves the flag untouched.
                if (_bbDetailsData != null && _bbDetailsData.Count > 0)
                {
                    _bbDetailsConfirmed = true;
                }
                
                // Multi Alias
                MultiAliasCol = dto.MultipleAccAlias?.Cast<AddressDTO>().ToList() ?? new List<AddressDTO>();
                // The group and country setters already recompute visibility. This final call
                // covers the fields assigned after them.
                UpdateControlsVisibility();
                _suppressValidation = false;
            }
            catch (Exception ex)
            {
                // _suppressValidation is left as it was at the point of failure, because the reset
                // is skipped on this path.
                PopupService.Instance.ShowError("Failed to load account data", ex.Message);
            }
        }
        
        #endregion

        // Image property implementations
        public RelayCommand SaveImageCommand { get; private set; }
        public RelayCommand EnlargeImageCommand { get; private set; }
        public RelayCommand ExtractImageCommand { get; private set; }
        public RelayCommand DeleteImageCommand { get; private set; }

        /// <summary>
        /// RequestEnlargeImage carries the current ImagePath. ImageUpdated carries the new path,
        /// which is "" after a delete.
        /// </summary>
        public event System.EventHandler<string> RequestEnlargeImage;
        public event System.EventHandler<string> ImageUpdated;
        /// <summary>
        /// Asks the image repository whether a Master-source image exists for `_accountCode`. A
        /// missing repository or a thrown exception both count as no image. All four image commands
        /// then re-query CanExecute, so bound buttons follow the new state.
        /// </summary>
        public void refreshImageInDbCache()
        {
            try { _isImageInDb = Controller.Registry.ServiceRegistry.Resolve<Controller.Interfaces.IImageRepository>()?.imageExistsInDB(_accountCode, (short)Controller.Constants.GlobalVars.ImageSrc.Master) ?? false; }
            catch { _isImageInDb = false; }
            SaveImageCommand?.RaiseCanExecuteChanged();
            EnlargeImageCommand?.RaiseCanExecuteChanged();
            ExtractImageCommand?.RaiseCanExecuteChanged();
            DeleteImageCommand?.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Uses input mode 2 when an image already exists and the user agrees to overwrite it, and
        /// mode 1 for a first upload without a prompt. A failing existence check, or declining the
        /// overwrite, returns without closing the form. The close request is raised only after the
        /// blocking popup returns.
        /// </summary>
        private void saveImage(object obj)
        {
            bool exists;
            try { exists = Controller.Registry.ServiceRegistry.Resolve<Controller.Interfaces.IImageRepository>()?.imageExistsInDB(_accountCode, (short)Controller.Constants.GlobalVars.ImageSrc.Master) ?? false; }
            catch { return; }
            if (exists)
            {
                if (!Presentation.Services.PopupService.Instance.AskYesNo("Image Exist in Master. Do you want to Overwrite Master Image in Database? ", "Save Images"))
                    return;
                openUploadImagesPopupSync(_accountCode, 2);
            }
            else
            {
                openUploadImagesPopupSync(_accountCode, 1);
            }
            RequestClose?.Invoke(this, System.EventArgs.Empty);
        }

        private void enlargeImage(object obj)
        {
            // Only the path string is checked here, so a path to a missing file is still passed to
            // listeners.
            if (!string.IsNullOrEmpty(ImagePath))
                RequestEnlargeImage?.Invoke(this, ImagePath);
        }

        private void extractImage(object obj)
        {
            // Extraction needs both a path and an existing file on disk.
            if (string.IsNullOrEmpty(ImagePath) || !System.IO.File.Exists(ImagePath))
            {
                Presentation.Services.PopupService.Instance.ShowError("No Image !", "There is no image to extract.");
                return;
            }
            var dlg = new Microsoft.Win32.SaveFileDialog()
            {
                Title = "Extract Image",
                Filter = "JPEG (*.jpg)|*.jpg|JPEG (*.jpeg)|*.jpeg|Bitmap (*.bmp)|*.bmp|DIB (*.dib)|*.dib|EMF (*.emf)|*.emf|GIF (*.gif)|*.gif|WMF (*.wmf)|*.wmf"
            };
            if (dlg.ShowDialog() != true)
                return;
            try
            {
                // The last three characters are compared case-insensitively with "Pdf", so
                // "scan.PDF" is copied byte for byte. Any other file is decoded and written out
                // through a BMP encoder.
                if (ImagePath.Length >= 3 &&
                    string.Equals(ImagePath.Substring(ImagePath.Length - 3), "Pdf", StringComparison.OrdinalIgnoreCase))
                {
                    // Passing true allows overwriting, because the save dialog has already
                    // confirmed the target file.
                    System.IO.File.Copy(ImagePath, dlg.FileName, true);
                }
                else
                {
                    var bitmap = new System.Windows.Media.Imaging.BitmapImage();
                    bitmap.BeginInit();
                    // OnLoad reads the whole file during EndInit, so the source file is not held
                    // open afterwards. IgnoreImageCache forces a fresh read instead of a cached
                    // image for the same URI.
                    bitmap.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
                    bitmap.CreateOptions = System.Windows.Media.Imaging.BitmapCreateOptions.IgnoreImageCache;
                    bitmap.UriSource = new Uri(ImagePath, UriKind.Absolute);
                    bitmap.EndInit();
                    bitmap.Freeze();
                    var encoder = new System.Windows.Media.Imaging.BmpBitmapEncoder();
                    encoder.Frames.Add(System.Windows.Media.Imaging.BitmapFrame.Create(bitmap));
                    using (var stream = System.IO.File.Create(dlg.FileName))
                        encoder.Save(stream);
                }
            }
            catch (System.Exception ex)
            {
                Presentation.Services.PopupService.Instance.ShowError("Could not Extract Image !", ex.Message);
            }
        }

        /// <summary>
        /// Runs only after the user confirms. After the repository delete, the path and cached flag
        /// are cleared and three commands are re-queried. Listeners then receive an empty path.
        /// </summary>
        private void deleteImage(object obj)
        {
            if (!Presentation.Services.PopupService.Instance.AskYesNo(
                "Do you want to Delete Master Image ? ", "Delete Images"))
                return;
            try
            {
                Controller.Registry.ServiceRegistry.Resolve<Controller.Interfaces.IImageRepository>()?.deleteImageFromDatabase(_accountCode, (short)Controller.Constants.GlobalVars.ImageSrc.Master);
                ImagePath = "";
                _isImageInDb = false;
                EnlargeImageCommand?.RaiseCanExecuteChanged();
                ExtractImageCommand?.RaiseCanExecuteChanged();
                DeleteImageCommand?.RaiseCanExecuteChanged();
                ImageUpdated?.Invoke(this, "");
            }
            catch (System.Exception ex)
            {
                Presentation.Services.PopupService.Instance.ShowError("Could not Delete Image !", ex.Message);
            }
        }

        /// <summary>
        /// Builds the upload popup for the given code and input mode, with the image source fixed
        /// to Master. It then pushes a nested DispatcherFrame, so this method blocks while the UI
        /// keeps processing messages. The frame ends when PopupService raises PopupCloseRequested,
        /// or when a PropertyChanged for PopupForceClosed arrives while that flag is true.
        /// </summary>
        private void openUploadImagesPopupSync(int p_code, int p_inputMode)
        {
            var popup = new Presentation.Views.frmUploadImages(true);
            popup.ViewModel.SetData(p_code, (int)Controller.Constants.GlobalVars.ImageSrc.Master, p_inputMode, MasterConstants.ACC_MAST);
            var frame = new System.Windows.Threading.DispatcherFrame();
            Action stopFrame = () =>
            {
                // The frame is stopped through a Background-priority queue entry. Work already
                // queued at higher priorities therefore runs before PushFrame returns.
                System.Windows.Threading.Dispatcher.CurrentDispatcher.BeginInvoke((Action)(() => frame.Continue = false), System.Windows.Threading.DispatcherPriority.Background);
            };
            EventHandler onCloseRequested = (s, e) => { stopFrame(); };
            PropertyChangedEventHandler onPropertyChanged = (s, e) => 
            { 
                if (e.PropertyName == nameof(PopupForceClosed) && this.PopupForceClosed)
                    stopFrame(); 
            };

            // The handlers are attached before Show, so a close raised during Show is not missed.
            // They are detached in the finally block, so repeated calls do not pile up handlers
            // that capture old frames.
            Presentation.Services.PopupService.Instance.PopupCloseRequested += onCloseRequested;
            PropertyChanged += onPropertyChanged;

            try
            {
                // If the popup was already force-closed, nothing is shown, and the finally block
                // still detaches both handlers.
                if (this.PopupForceClosed) return;
                Presentation.Services.PopupService.Instance.Show(popup);
                System.Windows.Threading.Dispatcher.PushFrame(frame);
            }
            finally
            {
                Presentation.Services.PopupService.Instance.PopupCloseRequested -= onCloseRequested;
                PropertyChanged -= onPropertyChanged;
            }
        }

        /// <summary>
        /// Runs only when both image settings are on and the provider is not Tally. In mode 1, the
        /// code comes from looking up AccName in the master service. A lookup that fails or finds
        /// nothing yields 0, and the prompt is skipped.
        /// </summary>
        private void runSaveTimeImageDbPromptSync()
        {
            if (!Controller.Constants.CompSettings.EnableAccMastImage) return;
            if (!Controller.Constants.CompSettings.EnableAccMastImageSaving) return;
            if (Controller.Constants.GlobalVars.provider == (int)MasterHelper.ConnectingProvider.Tally) return;

            int resolvedCode = _accountCode;
            if (_mode == 1)
            {
                try { resolvedCode = _masterService?.getMasterCode(AccName ?? "", (int)Controller.Helpers.MasterHelper.MasterTypes.Account) ?? 0; }
                catch { resolvedCode = 0; }
            }
            if (resolvedCode <= 0) return;

            bool imagePathEmpty, inDb;
            try
            {
                var repo = Controller.Registry.ServiceRegistry.Resolve<Controller.Interfaces.IImageRepository>();
                imagePathEmpty = string.IsNullOrEmpty(ImagePath);
                inDb = repo?.imageExistsInDB(resolvedCode, (short)Controller.Constants.GlobalVars.ImageSrc.Master) ?? false;
            }
            catch { return; }

            // Either a missing local path or a missing database image selects the first-save
            // prompt and mode 1. For example, an empty path with an image already in the database
            // still asks to save and uses mode 1. Only a set path together with an existing image
            // asks to overwrite with mode 2.
            bool needUpload = imagePathEmpty || !inDb;
            int inputMode = needUpload ? 1 : 2;
            string msg = needUpload
                ? "Do you want to Save Master Image in Database? "
                : "Image Exist in Master. Do you want to Overwrite Master Image in Database? ";
            if (!Presentation.Services.PopupService.Instance.AskYesNo(msg, "Save Images"))
                return;
            openUploadImagesPopupSync(resolvedCode, inputMode);
        }

        public string PrintName 
        { 
            get => printName; 
            set => SetProperty(ref printName, value); 
        }
        public string Gstin_Pan 
        { 
            get => gstin_pan; 
            set 
            {
                // The dealer type is promoted before GSTIN auto-validation runs, and only when the
                // value actually changed.
                if (SetProperty(ref gstin_pan, value))
                {
                    promoteDealerTypeForGstin();
                    tryAutoValidateGSTIN();
                }
            }
        }

        /// <summary>
        /// Changes an Unregistered dealer type, matched case-insensitively, to Regular once a GSTIN
        /// is typed. This happens only in Add mode, with validation not suppressed, a non-blank
        /// GSTIN and the dealer type field visible. Any other dealer type is left unchanged. An
        /// empty filing frequency then defaults to "Not Known".
        /// </summary>
        private void promoteDealerTypeForGstin()
        {
			if (_suppressValidation) return;
			if (_mode != (int)GlobalVars.FormMode.Add) return;
            if (string.IsNullOrWhiteSpace(Gstin_Pan)) return;
            if (!IsTypeOfDealerVisible) return;

            var unregisteredStr = Controller.Helpers.CommonFnc.getDealerStr((int)MasterHelper.DealerTypes.Unregistered);
            if (!string.Equals(SelectedDealerType, unregisteredStr, StringComparison.OrdinalIgnoreCase))
                return;

            SelectedDealerType = Controller.Helpers.CommonFnc.getDealerStr((int)MasterHelper.DealerTypes.Regular);
            if (string.IsNullOrEmpty(SelectedFillingFreq))
                SelectedFillingFreq = "Not Known";
        }

        public string GstInfoText
        {
            get => _gstInfoText;
            set => SetProperty(ref _gstInfoText, value);
        }
        public string Mobile 
        { 
            get => mobile; 
            set => SetProperty(ref mobile, value); 
        }
        public string Email 
        { 
            get => email; 
            set => SetProperty(ref email, value); 
        }
        public string Address 
        { 
            get => address; 
            set => SetProperty(ref address, value); 
        }
        
        public string SelectedGroup 
        { 
            get => selectedGroup; 
            set 
            {
                // The confirmation flags depend on the chosen group. Clearing them here makes each
                // optional section be confirmed again for the new group before visibility is
                // recomputed.
                if (SetProperty(ref selectedGroup, value))
                {
                    // Reset confirmation flags when group changes
                    _costCenterConfirmed = false;
                    _brokerDetailsConfirmed = false;
                    _scheduleIIITaggingConfirmed = false;
                    _bbDetailsConfirmed = false;
                    _creditLimitConfirmed = false;
                    _optionalFieldsConfirmed = false;
                    _notesConfirmed = false;

                    UpdateControlsVisibility();
                }
            }
        }
        
        public string SelectedState 
        { 
            get => selectedState; 
            set 
            {
                if (SetProperty(ref selectedState, value))
                {
                    // The state code is recomputed only on an actual change of state name.
                    UpdateStateCode();
                }
            }
        }

        public string SelectedCountry 
        { 
            get => selectedCountry; 
            set 
            {
                if (SetProperty(ref selectedCountry, value))
                {
                    // A country change can show or hide controls, so visibility is recomputed.
                    UpdateControlsVisibility();
                }
            }
        }

        /// <summary>Whether the Image (Attachment) control should be shown.
        /// Controlled by the master EnableAccMastImage flag from company settings.</summary>
        public bool IsImageControlVisible => Controller.Constants.CompSettings.EnableAccMastImage;

        public string ImagePath
        {
            get => _imagePath;
            set => SetProperty(ref _imagePath, value);
        }

        /// <summary>Refresh ImagePath from the latest <c>Alias</c> + <c>AccName</c>.</summary>
        public void refreshImagePath()
        {
            // With images disabled, the path is cleared.
            if (!CompSettings.EnableAccMastImage)
            {
                ImagePath = "";
                return;
            }
            // When database image saving is enabled, the path is left unchanged here. Otherwise it
            // is derived from the Account master type, name and alias, and any error yields an
            // empty path.
            if (CompSettings.EnableAccMastImageSaving) return;
            try
            {
                ImagePath = Controller.Helpers.ImageHelper.getMasterImagePath(
                    (int)Controller.Helpers.MasterHelper.MasterTypes.Account,
                    AccName ?? "",
                    Alias ?? "");
            }
            catch { ImagePath = ""; }
        }

        /// <summary>Whether the image save/delete menu items are available.
        /// Controlled by the master EnableAccMastImageSaving flag from company settings.</summary>
        public bool IsImageMenuAvailable =>
            GlobalVars.provider != (int)Controller.Helpers.MasterHelper.ConnectingProvider.Tally &&
            CompSettings.EnableAccMastImageSaving &&
            _mode == (int)GlobalVars.FormMode.Edit;

    }
}
