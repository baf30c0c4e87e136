/*
 * Edits image and notes options for one of two form types: item masters with inventory vouchers,
 * or account masters with accounting vouchers. The same Item/Inventory-named properties serve both
 * types; only the label texts and the CompSettings fields they are read from and written to
 * change. The constructor builds the top bar, adjusts it for popup use, wires the commands, sets
 * the labels, then loads values through LoadDefaults and LoadData. Save validates, clears
 * dependent image options, and then takes one of three routes: popup, account sidebar or item
 * sidebar. Each route ends with RequestClose carrying the outcome to whoever hosts the form.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.IO;
using System.Diagnostics;
using Controller;
using CrossCutting;
using Domain;
using Microsoft.VisualBasic; 
using System.Windows;
using System.Windows.Controls;
using Presentation.Helpers;
using Presentation.Services;
using Presentation.Commands;
using Controller.Services;
using Controller.Constants;
 

namespace Presentation.ViewModels
{
    /// <summary>
    /// Every setter goes through SetProperty, so the view is notified only on real changes. The
    /// derived Is*Enabled and Is*Visible flags are computed on each read and are announced only
    /// from the two Maintain image setters.
    /// </summary>
    public class OptionsImagesNotesViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Always holds exactly one entry; ConfigureForPopupMode edits TopMenu[0] directly and
        /// relies on this.
        /// </summary>
        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; } 
        /// <summary>
        /// Read in Save to choose the popup route. That route writes CompSettings in memory and
        /// hands the full result to the parent instead of persisting it here.
        /// </summary>
        private bool _isPopupMode;
        /// <summary>
        /// Account selects the Account labels, the Acc* CompSettings fields in LoadDefaults,
        /// LoadData and Save, and the database-saving sidebar route; any other value uses the Item
        /// fields.
        /// </summary>
        private OptionsFormType _formType;

        // Labels for dynamic switching between Item Master and Accounting
        private string maintainImageLabelText = "Maintain Image with Item Master";
        private string saveImageDBLabelText = "Save Item Master Image in Database";
        private string saveImageGoogleDriveLabelText = "Save Item Master Image on Google Drive";
        private string maintainNotesLabelText = "Maintain Notes with Item Master";
        private string maintainImageVouchersLabelText = "Maintain Image with Inventory Vouchers*";
        private string saveVouchersImageDBLabelText = "Save Inventory Vouchers Image in Database*";
        private string saveVouchersImageGoogleDriveLabelText = "Save Inventory Vouchers Image on Google Drive*";
        private string maintainNotesVouchersLabelText = "Maintain Notes of Inventory Vouchers";
        /// <summary>
        /// Has no initializer and stays null until SetLabelsForFormType assigns it in the
        /// constructor.
        /// </summary>
        private string showNotesInDataEntryLabelText;
        private bool maintainImageItemMaster;
        /// <summary>
        /// Kept as text for the input box. validateForm and Save parse it with int.TryParse, so
        /// empty or non-numeric text such as "abc" or "12a" counts as 0.
        /// </summary>
        private string maxCharOneLineItem = "0";
        private string maxCharOneLineVouchers = "0";
        private string imageFolder;
        private bool saveItemMasterImageDB;
        private bool saveItemMasterImageGoogleDrive;
        private bool maintainNotesItemMaster;
        private bool showItemNotesDataEntry;
        private bool maintainImageInventoryVouchers;
        private bool saveInventoryVouchersImageDB;
        private bool saveInventoryVouchersImageGoogleDrive;
        private bool maintainNotesInventoryVouchers;

        /// <summary>
        /// Order matters here. ConfigureForPopupMode must follow the TopMenu creation because it
        /// indexes TopMenu[0], and LoadData runs after LoadDefaults so its values win for every
        /// property both assign.
        /// </summary>
        public OptionsImagesNotesViewModel(OptionsFormType formType = OptionsFormType.Item, bool isPopupMode = false)
        {
            _formType = formType;
            _isPopupMode = isPopupMode;
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText = "Options for Images and Notes", 
                    UsedForListing = false,
                    StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(_ => { OnBackClicked(); })
                }
            };

            if (isPopupMode)
            {
                ConfigureForPopupMode();
            }
            
            // CanSave always returns true, so OK is always enabled; all checking happens inside
            // Save through validateForm.
            OkCommand = new RelayCommand(_ => { Save(); }, _ => CanSave());
            BrowseImageFolderCommand = new RelayCommand(_ => { browseImageFolder(); });
            SetLabelsForFormType(formType);
             
            _formType = formType;
            LoadDefaults();
            LoadData();
        }

        /// <summary>
        /// Opens a Windows Forms folder picker from WPF, starting at the current ImageFolder when
        /// one is set. Only an OK result replaces ImageFolder, and that raises PropertyChanged for
        /// the bound text box. Any failure is swallowed, so the folder stays as it was.
        /// </summary>
        private void browseImageFolder()
        {
            try
            {
                using (var dlg = new System.Windows.Forms.FolderBrowserDialog())
                {
                    dlg.Description = "Select Image Folder";
                    dlg.ShowNewFolderButton = true;

                    if (!string.IsNullOrWhiteSpace(ImageFolder))
                    {
                        // This has its own try so that a stored path the dialog rejects still lets
                        // the dialog open, just without a preselected folder.
                        try { dlg.SelectedPath = ImageFolder; } catch { }
                    }

                    if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        ImageFolder = dlg.SelectedPath;
                    }
                }
            }
            catch { }
        }

        public RelayCommand BrowseImageFolderCommand { get; }

        /// <summary>
        /// In popup mode the back and star icons are removed. The settings icon becomes a close
        /// icon whose command closes the form the same way as back, with a false result.
        /// </summary>
        private void ConfigureForPopupMode()
        {
            TopMenu[0].BackCommandSource = null;
            TopMenu[0].StarSource = null;
            TopMenu[0].SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/x.png");
            TopMenu[0].ToggleSettingsCommand = new RelayCommand(_ => { OnBackClicked(); });
        }

        
        /// <summary>
        /// Changing this after construction only affects which route Save takes; it does not rerun
        /// ConfigureForPopupMode, so the top bar keeps its original look.
        /// </summary>
        public bool IsPopupMode
        {
            get => _isPopupMode;
            set => SetProperty(ref _isPopupMode, value);
        }

        /// <summary>
        /// Raised with a false result on back or close, and with a true result after saving. In the
        /// account sidebar route it is raised only when the database save succeeds, so on failure
        /// the form stays open.
        /// </summary>
        public event EventHandler<OptionsImagesNotesResultEventArgs> RequestClose;

        /// <summary>
        /// Account replaces all nine label texts with account wording; every other form type gets
        /// the Item Master texts, matching the field initializers.
        /// </summary>
        private void SetLabelsForFormType(OptionsFormType formType)
        {
            if (formType == OptionsFormType.Account)
            {
                MaintainImageLabelText = "Maintain Image with Account Master";
                SaveImageDBLabelText = "Save Account Master Image in Database";
                SaveImageGoogleDriveLabelText = "Save Account Master Image on Google Drive";
                MaintainNotesLabelText = "Maintain Notes with Account Master";
                MaintainImageVouchersLabelText = "Maintain Image with Accounting Vouchers";
                SaveVouchersImageDBLabelText = "Save Accounting Vouchers Image in Database*";
                SaveVouchersImageGoogleDriveLabelText = "Save Accounting Vouchers Image on Google Drive*";
                MaintainNotesVouchersLabelText = "Maintain Notes of Accounting Vouchers";
                ShowNotesInDataEntryLabelText = "Show Account Notes in Data Entry";
            }
            else
            {
                // Default Item Master labels
                MaintainImageLabelText = "Maintain Image with Item Master";
                SaveImageDBLabelText = "Save Item Master Image in Database";
                SaveImageGoogleDriveLabelText = "Save Item Master Image on Google Drive";
                MaintainNotesLabelText = "Maintain Notes with Item Master";
                MaintainImageVouchersLabelText = "Maintain Image with Inventory Vouchers*";
                SaveVouchersImageDBLabelText = "Save Inventory Vouchers Image in Database*";
                SaveVouchersImageGoogleDriveLabelText = "Save Inventory Vouchers Image on Google Drive*";
                MaintainNotesVouchersLabelText = "Maintain Notes of Inventory Vouchers";
                ShowNotesInDataEntryLabelText = "Show Item Notes in Data Entry";
            }
        }

        public string ShowNotesInDataEntryLabelText
        {
            get => showNotesInDataEntryLabelText;
            set => SetProperty(ref showNotesInDataEntryLabelText, value);
        }
        public string MaintainImageLabelText
        {
            get => maintainImageLabelText;
            set => SetProperty(ref maintainImageLabelText, value);
        }
        public string SaveImageDBLabelText
        {
            get => saveImageDBLabelText;
            set => SetProperty(ref saveImageDBLabelText, value);
        }
        public string SaveImageGoogleDriveLabelText
        {
            get => saveImageGoogleDriveLabelText;
            set => SetProperty(ref saveImageGoogleDriveLabelText, value);
        }
        public string SaveVouchersImageDBLabelText
        {
            get => saveVouchersImageDBLabelText;
            set => SetProperty(ref saveVouchersImageDBLabelText, value);
        }
        public string MaintainNotesLabelText
        {
            get => maintainNotesLabelText;
            set => SetProperty(ref maintainNotesLabelText, value);
        }
        public string MaintainImageVouchersLabelText
        {
            get => maintainImageVouchersLabelText;
            set => SetProperty(ref maintainImageVouchersLabelText, value);
        }
        public string SaveVouchersImageGoogleDriveLabelText
        {
            get => saveVouchersImageGoogleDriveLabelText;
            set => SetProperty(ref saveVouchersImageGoogleDriveLabelText, value);
        }
        public string MaintainNotesVouchersLabelText
        {
            get => maintainNotesVouchersLabelText;
            set => SetProperty(ref maintainNotesVouchersLabelText, value);
        }



        #region Item Master Properties
        /// <summary>
        /// Raises change notices for the two master enabled flags, which have no setters of their
        /// own and depend on this value. Turning it off also clears both save targets; for example,
        /// going from true to false with DB on sets SaveItemMasterImageDB to false and raises its
        /// notice. Setting the same value again does nothing at all.
        /// </summary>
        public bool MaintainImageItemMaster
        {
            get => maintainImageItemMaster;
            set 
            {
                if (SetProperty(ref maintainImageItemMaster, value))
                {
                    OnPropertyChanged(nameof(IsMasterImageDBOptionEnabled));
                    OnPropertyChanged(nameof(IsMasterImageDriveOptionEnabled));
                    if (!value)
                    {
                        SaveItemMasterImageDB = false;
                        SaveItemMasterImageGoogleDrive = false;
                    }
                }
            }
        }
        
        /// <summary>
        /// Read from the feature gate on every access, and no change notice is ever raised for it,
        /// so the view sees whatever the gate returned when the binding read it.
        /// </summary>
        public bool ShowMaintainImage
        {
            get
            {
                return Controller.Constants.FeatureGate.IsEnabled("BMG_IMAGES_WITH_MASTERS_VOUCHERS");
            }
        }

        /// <summary>
        /// Free text. It is checked (set, existing, writable) only when MaintainImageItemMaster is
        /// on; voucher images do not trigger these folder checks.
        /// </summary>
        public string ImageFolder
        {
            get => imageFolder;
            set => SetProperty(ref imageFolder, value);
        }

        public bool SaveItemMasterImageDB
        {
            get => saveItemMasterImageDB;
            set => SetProperty(ref saveItemMasterImageDB, value);
        }

        public bool SaveItemMasterImageGoogleDrive
        {
            get => saveItemMasterImageGoogleDrive;
            set => SetProperty(ref saveItemMasterImageGoogleDrive, value);
        }

        public bool MaintainNotesItemMaster
        {
            get => maintainNotesItemMaster;
            set => SetProperty(ref maintainNotesItemMaster, value);
        }

        /// <summary>
        /// Only a parsed value of exactly zero is rejected when master notes are on; unparsable
        /// text also counts as zero, and other parsed values are not range-checked.
        /// </summary>
        public string MaxCharOneLineItem
        {
            get => maxCharOneLineItem;
            set => SetProperty(ref maxCharOneLineItem, value);
        }

        public bool ShowItemNotesDataEntry
        {
            get => showItemNotesDataEntry;
            set => SetProperty(ref showItemNotesDataEntry, value);
        }

        /// <summary>
        /// Same pattern as MaintainImageItemMaster: it announces the two voucher enabled flags and,
        /// when turned off, clears both voucher save targets.
        /// </summary>
        public bool MaintainImageInventoryVouchers
        {
            get => maintainImageInventoryVouchers;
            set 
            {
                if (SetProperty(ref maintainImageInventoryVouchers, value))
                {
                    OnPropertyChanged(nameof(IsVoucherImageDBOptionEnabled));
                    OnPropertyChanged(nameof(IsVoucherImageDriveOptionEnabled));
                    if (!value)
                    {
                        SaveInventoryVouchersImageDB = false;
                        SaveInventoryVouchersImageGoogleDrive = false;
                    }
                }
            }
        }

        public bool SaveInventoryVouchersImageDB
        {
            get => saveInventoryVouchersImageDB;
            set => SetProperty(ref saveInventoryVouchersImageDB, value);
        }

        public bool SaveInventoryVouchersImageGoogleDrive
        {
            get => saveInventoryVouchersImageGoogleDrive;
            set => SetProperty(ref saveInventoryVouchersImageGoogleDrive, value);
        }

        /// <summary>
        /// True when GlobalVars.provider equals 1. In that case the database image options are
        /// hidden and disabled, the DB-versus-Drive conflict check is skipped, and Save forces both
        /// DB flags off.
        /// </summary>
        public bool IsAccessProvider => Controller.Constants.GlobalVars.provider == 1;

        // Item Master - DB image save visibility/enabled
        public bool IsMasterImageDBOptionVisible => !IsAccessProvider;
        public bool IsVoucherImageDBOptionVisible => !IsAccessProvider;
        /// <summary>
        /// Needs both conditions; with the provider flag set, the checkbox stays disabled even when
        /// master images are maintained.
        /// </summary>
        public bool IsMasterImageDBOptionEnabled => !IsAccessProvider && MaintainImageItemMaster;
        /// <summary>
        /// Also depends on the company-wide EnableDocsInGoogleDrive flag. A change to that flag
        /// raises no notice here, so the view refreshes this only when MaintainImageItemMaster
        /// changes.
        /// </summary>
        public bool IsMasterImageDriveOptionEnabled => MaintainImageItemMaster && Controller.Constants.CompSettings.EnableDocsInGoogleDrive;

        // Vouchers - DB image save visibility/enabled
        public bool IsVoucherImageDBOptionEnabled => !IsAccessProvider && MaintainImageInventoryVouchers;
        /// <summary>
        /// Mirrors the master Drive rule for vouchers and is refreshed only when
        /// MaintainImageInventoryVouchers changes.
        /// </summary>
        public bool IsVoucherImageDriveOptionEnabled => MaintainImageInventoryVouchers && Controller.Constants.CompSettings.EnableDocsInGoogleDrive;
        #endregion

        #region Accounting Vouchers Properties
        

        /// <summary>
        /// Rejected at save time when it is on and MaxCharOneLineVouchers parses to zero.
        /// </summary>
        public bool MaintainNotesInventoryVouchers
        {
            get => maintainNotesInventoryVouchers;
            set => SetProperty(ref maintainNotesInventoryVouchers, value);
        }

        public string MaxCharOneLineVouchers
        {
            get => maxCharOneLineVouchers;
            set => SetProperty(ref maxCharOneLineVouchers, value);
        }
        #endregion
        public RelayCommand OkCommand { get; }

        /// <summary>
        /// Only the Account form type loads anything here, and from different CompSettings fields
        /// than LoadData uses. LoadData then assigns every property set here, so these values
        /// remain only if LoadData throws before reaching them.
        /// </summary>
        private void LoadDefaults()
        {
            if (_formType == OptionsFormType.Account)
            {
                MaintainImageItemMaster = Controller.Constants.CompSettings.EnableAccMastImage;
                ImageFolder = Controller.Constants.CompSettings.AccImageDir;
                SaveItemMasterImageGoogleDrive = Controller.Constants.CompSettings.SaveAccImageOnGoogleDrive;
                
                MaintainNotesItemMaster = Controller.Constants.CompSettings.EnableAccMastNotes;
                MaxCharOneLineItem = Controller.Constants.CompSettings.MaxCharForAccMastNotes.ToString();
                ShowItemNotesDataEntry = Controller.Constants.CompSettings.ShowAccNotesDuringDataEntry;
                MaintainImageInventoryVouchers = Controller.Constants.CompSettings.MaintainAccVchImage;
                SaveInventoryVouchersImageGoogleDrive = Controller.Constants.CompSettings.SaveAccVchImageOnGoogleDrive;
                MaintainNotesInventoryVouchers = Controller.Constants.CompSettings.MaintainAccVchNotes;
                MaxCharOneLineVouchers = Controller.Constants.CompSettings.MaxCharForAccVchNotes.ToString();
            }
        }

        private bool CanSave()
        {
            return true;
        }

        /// <summary>
        /// Copies the stored settings for the current form type into the bound properties. Maintain
        /// flags are assigned before their Save flags, so the Maintain setter's clearing runs first
        /// and loaded Save flags can still end up true while Maintain is false. Save clears that
        /// combination later.
        /// </summary>
        private void LoadData()
        {
            try
            {
                if (_formType == OptionsFormType.Account)
                {
                    MaintainImageItemMaster = Controller.Constants.CompSettings.EnableAccMastImage;
                    // The account route reads AccMastImageFolderPath, while LoadDefaults read
                    // AccImageDir; this later value is the one the view shows.
                    ImageFolder = Controller.Constants.CompSettings.AccMastImageFolderPath;
                    SaveItemMasterImageDB = Controller.Constants.CompSettings.EnableAccMastImageSaving;
                    SaveItemMasterImageGoogleDrive = Controller.Constants.CompSettings.EnableAccMastDocsInGoogleDrive;
                    MaintainNotesItemMaster = Controller.Constants.CompSettings.EnableAccMastNotes;
                    // Numbers are shown as text; for example a stored 40 becomes "40" in the input
                    // box.
                    MaxCharOneLineItem = Controller.Constants.CompSettings.MaxCharForAccMastNotes.ToString();
                    ShowItemNotesDataEntry = Controller.Constants.CompSettings.EnableAccNotesInDataEntry;
                    MaintainImageInventoryVouchers = Controller.Constants.CompSettings.EnableImagesInAccVch;
                    SaveInventoryVouchersImageDB = Controller.Constants.CompSettings.EnableAccVchImageSaving;
                    SaveInventoryVouchersImageGoogleDrive = Controller.Constants.CompSettings.EnableAccVchImgInGoogleDrive;
                    MaintainNotesInventoryVouchers = Controller.Constants.CompSettings.EnableNotesInAccVch;
                    MaxCharOneLineVouchers = Controller.Constants.CompSettings.MaxCharForAccVchNotes.ToString();
                }
                else
                {
                    MaintainImageItemMaster = Controller.Constants.CompSettings.EnableItemMastImage;
                    ImageFolder = Controller.Constants.CompSettings.ItemMastImageFolderPath;
                    SaveItemMasterImageDB = Controller.Constants.CompSettings.EnableItemMastImageSaving;
                    SaveItemMasterImageGoogleDrive = Controller.Constants.CompSettings.EnableItemMastDocsInGoogleDrive;
                    MaintainNotesItemMaster = Controller.Constants.CompSettings.EnableItemMastNotes;
                    MaxCharOneLineItem = Controller.Constants.CompSettings.MaxCharForItemMastNotes.ToString();
                    ShowItemNotesDataEntry = Controller.Constants.CompSettings.EnableItemNotesInDataEntry;
                    MaintainImageInventoryVouchers = Controller.Constants.CompSettings.EnableImagesInInvVch;
                    SaveInventoryVouchersImageDB = Controller.Constants.CompSettings.EnableInvVchImageSaving;
                    SaveInventoryVouchersImageGoogleDrive = Controller.Constants.CompSettings.EnableItemVchImgInGoogleDrive;
                    MaintainNotesInventoryVouchers = Controller.Constants.CompSettings.EnableNotesInInvVch;
                    MaxCharOneLineVouchers = Controller.Constants.CompSettings.MaxCharForInvVchNotes.ToString();
                }
            }
            catch (Exception ex)
            {
                // On failure the properties not yet assigned keep their earlier values, and the
                // form still opens.
                MessageBox.Show("Error loading configuration: " + ex.Message,
                                "Error",
                                MessageBoxButton.OK,
                                MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Checks run in a fixed order and stop at the first failure, showing one warning and
        /// returning false. The order is image folder (only when master images are on), the
        /// DB-and-Drive conflict (not under the provider flag), then zero character counts for
        /// enabled notes.
        /// </summary>
        private bool validateForm()
        {
            int maxCharItem = 0;
            // TryParse leaves 0 when parsing fails, so "", " " or "x" all reach the zero checks
            // below as 0.
            int.TryParse(MaxCharOneLineItem, out maxCharItem);
            int maxCharVouchers = 0;
            int.TryParse(MaxCharOneLineVouchers, out maxCharVouchers);

            // Validate Image Folder if saving images
            if (MaintainImageItemMaster)
            {
                if (string.IsNullOrWhiteSpace(ImageFolder))
                {
                    PopupService.Instance.ShowWarning("Validation", "Please specify the Image Folder path.");
                    return false;
                }

                // The checks use the trimmed path, but ImageFolder itself stays as typed and is
                // stored that way by Save.
                if (!Directory.Exists(ImageFolder.Trim()))
                {
                    PopupService.Instance.ShowWarning("Validation", "Folder specified does not exist.");
                    return false;
                }

                // Check write permission
                if (!isFolderWritable(ImageFolder.Trim()))
                {
                    PopupService.Instance.ShowWarning("Validation", "The selected image folder is not writable. Please select a folder with read/write access.");
                    return false;
                }
            }

            // Skipped under the provider flag because Save forces the DB flags off there, so DB
            // and Drive cannot both be saved.
            if (!IsAccessProvider)
            {
                // Both targets on together blocks saving; for example Maintain on, DB on and Drive
                // on shows this warning and keeps the form open.
                if (MaintainImageItemMaster && SaveItemMasterImageDB && SaveItemMasterImageGoogleDrive)
                {
                    PopupService.Instance.ShowWarning("Can't Save !", "If save master image in database is enabled, then you cannot save image in Google Drive.");
                    return false;
                }
                if (MaintainImageInventoryVouchers && SaveInventoryVouchersImageDB && SaveInventoryVouchersImageGoogleDrive)
                {
                    PopupService.Instance.ShowWarning("Can't Save !", "If save voucher image in database is enabled, then you cannot save image in Google Drive.");
                    return false;
                }
            }
           
             
            // Example: notes on with "0", "" or "abc" in the box all parse to 0 and stop here;
            // notes off skips the check, whatever the text.
            if (MaintainNotesItemMaster && maxCharItem == 0)
            {
                PopupService.Instance.ShowWarning("Validation",
                               "Number of Characters in one line in MasterNotes cannot be Zero.");
                return false;
            }
            if (MaintainNotesInventoryVouchers && maxCharVouchers == 0)
            {
                PopupService.Instance.ShowWarning("Validation",
                                "Number of Characters in one line in Voucher Notes cannot be Zero.");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Tests writability by really creating a file with a random GUID name, writing one byte,
        /// and deleting it. CreateNew never overwrites an existing file. Any exception, including
        /// one from the delete, returns false, and in that case the test file can remain in the
        /// folder.
        /// </summary>
        private static bool isFolderWritable(string folderPath)
        {
            try
            {
                // Attempt to create and then delete a temp file
                var tempFile = Path.Combine(folderPath, "._busywritetest_" + Guid.NewGuid().ToString("N") + ".tmp");
                using (var fs = new FileStream(tempFile, FileMode.CreateNew, FileAccess.Write))
                {
                    fs.WriteByte(0);
                }
                File.Delete(tempFile);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Validation must pass first. After that, cleanups run before any value is copied out, so
        /// stored values and the result object already reflect the cleared and forced flags.
        /// </summary>
        private void Save()
        {
          
            if (!validateForm()) return;

            // If Maintain Image is unchecked, clear all sub-options 
            if (!MaintainImageItemMaster)
            {
                SaveItemMasterImageDB = false;
                SaveItemMasterImageGoogleDrive = false;
            }
            if (!MaintainImageInventoryVouchers)
            {
                SaveInventoryVouchersImageDB = false;
                SaveInventoryVouchersImageGoogleDrive = false;
            }

            // Applies whatever the user ticked, so the provider flag never stores a database image
            // option.
            if (IsAccessProvider)
            {
                SaveItemMasterImageDB = false;
                SaveInventoryVouchersImageDB = false;
            }

            try
            {
                // Set to true and never changed, so the image folder cache refresh below runs
                // after every route that does not throw.
                bool callbackFire = true;

                // The popup route only updates CompSettings in memory and hands a filled result to
                // the parent; nothing is persisted in this method for this route.
                if (_isPopupMode)
                {
                    // Update Global Static Properties BEFORE sending callback
                    if (_formType == OptionsFormType.Account)
                    {
                        Controller.Constants.CompSettings.EnableAccMastImage = MaintainImageItemMaster;
                        Controller.Constants.CompSettings.AccMastImageFolderPath = ImageFolder;
                        Controller.Constants.CompSettings.EnableAccMastImageSaving = SaveItemMasterImageDB;
                        Controller.Constants.CompSettings.EnableAccMastDocsInGoogleDrive = SaveItemMasterImageGoogleDrive;
                        Controller.Constants.CompSettings.EnableAccMastNotes = MaintainNotesItemMaster;
                        // Parsed again here; when notes are off, unparsable text passes validation
                        // and is stored as 0.
                        int charCount; 
                        int.TryParse(MaxCharOneLineItem, out charCount);
                        Controller.Constants.CompSettings.MaxCharForAccMastNotes = charCount;
                        Controller.Constants.CompSettings.EnableAccNotesInDataEntry = ShowItemNotesDataEntry;
                        Controller.Constants.CompSettings.EnableImagesInAccVch = MaintainImageInventoryVouchers;
                        Controller.Constants.CompSettings.EnableAccVchImageSaving = SaveInventoryVouchersImageDB;
                        Controller.Constants.CompSettings.EnableAccVchImgInGoogleDrive = SaveInventoryVouchersImageGoogleDrive;
                        Controller.Constants.CompSettings.EnableNotesInAccVch = MaintainNotesInventoryVouchers;
                        int charCount2; 
                        int.TryParse(MaxCharOneLineVouchers, out charCount2);
                        Controller.Constants.CompSettings.MaxCharForAccVchNotes = charCount2;
                    }
                    else
                    {
                        Controller.Constants.CompSettings.EnableItemMastImage = MaintainImageItemMaster;
                        Controller.Constants.CompSettings.ItemMastImageFolderPath = ImageFolder;
                        Controller.Constants.CompSettings.EnableItemMastImageSaving = SaveItemMasterImageDB;
                        Controller.Constants.CompSettings.EnableItemMastDocsInGoogleDrive = SaveItemMasterImageGoogleDrive;
                        Controller.Constants.CompSettings.EnableItemMastNotes = MaintainNotesItemMaster;
                        int charCount; 
                        int.TryParse(MaxCharOneLineItem, out charCount);
                        Controller.Constants.CompSettings.MaxCharForItemMastNotes = charCount;
                        Controller.Constants.CompSettings.EnableItemNotesInDataEntry = ShowItemNotesDataEntry;
                        Controller.Constants.CompSettings.EnableImagesInInvVch = MaintainImageInventoryVouchers;
                        Controller.Constants.CompSettings.EnableInvVchImageSaving = SaveInventoryVouchersImageDB;
                        Controller.Constants.CompSettings.EnableItemVchImgInGoogleDrive = SaveInventoryVouchersImageGoogleDrive;
                        Controller.Constants.CompSettings.EnableNotesInInvVch = MaintainNotesInventoryVouchers;
                        int charCount2; 
                        int.TryParse(MaxCharOneLineVouchers, out charCount2);
                        Controller.Constants.CompSettings.MaxCharForInvVchNotes = charCount2;
                    }

                    // The result carries the character counts as the original text, not the parsed
                    // numbers.
                    var result = new OptionsImagesNotesResultEventArgs(true)
                    {
                        MaintainImageItemMaster = MaintainImageItemMaster,
                        ImageFolder = ImageFolder,
                        SaveItemMasterImageDB = SaveItemMasterImageDB,
                        SaveItemMasterImageGoogleDrive = SaveItemMasterImageGoogleDrive,
                        MaintainNotesItemMaster = MaintainNotesItemMaster,
                        MaxCharOneLineItem = MaxCharOneLineItem,
                        ShowItemNotesDataEntry = ShowItemNotesDataEntry,
                        MaintainImageInventoryVouchers = MaintainImageInventoryVouchers,
                        SaveInventoryVouchersImageDB = SaveInventoryVouchersImageDB,
                        SaveInventoryVouchersImageGoogleDrive = SaveInventoryVouchersImageGoogleDrive,
                        MaintainNotesInventoryVouchers = MaintainNotesInventoryVouchers,
                        MaxCharOneLineVouchers = MaxCharOneLineVouchers
                    };
                    // Send to parent
                    RequestClose?.Invoke(this, result);
                }
                else if (_formType == OptionsFormType.Account)
                {
                    // Debug logging for provider troubleshooting
                    Debug.WriteLine($"AccountOptions Save: Maintain={MaintainImageItemMaster}, ImgFolder={ImageFolder}, DriveSave={SaveItemMasterImageGoogleDrive}, DBSave={SaveItemMasterImageDB}, AccessProvider={IsAccessProvider}, GoogleDriveFeatureEnabled={Controller.Constants.CompSettings.EnableDocsInGoogleDrive}");

                    // Sidebar flow for Accounting settings
                    Controller.Constants.CompSettings.EnableAccMastNotes = MaintainNotesItemMaster;
                    Controller.Constants.CompSettings.EnableAccMastImage = MaintainImageItemMaster;
                    Controller.Constants.CompSettings.AccMastImageFolderPath = ImageFolder;
                    Controller.Constants.CompSettings.EnableAccMastImageSaving = SaveItemMasterImageDB;
                    Controller.Constants.CompSettings.EnableAccMastDocsInGoogleDrive = SaveItemMasterImageGoogleDrive;
                    int charCount; 
                    int.TryParse(MaxCharOneLineItem, out charCount);
                    Controller.Constants.CompSettings.MaxCharForAccMastNotes = charCount;
                    Controller.Constants.CompSettings.EnableAccNotesInDataEntry = ShowItemNotesDataEntry;
                    Controller.Constants.CompSettings.EnableImagesInAccVch = MaintainImageInventoryVouchers;
                    Controller.Constants.CompSettings.EnableAccVchImageSaving = SaveInventoryVouchersImageDB;
                    Controller.Constants.CompSettings.EnableAccVchImgInGoogleDrive = SaveInventoryVouchersImageGoogleDrive;
                    Controller.Constants.CompSettings.EnableNotesInAccVch = MaintainNotesInventoryVouchers;
                    int charCount2; 
                    int.TryParse(MaxCharOneLineVouchers, out charCount2);
                    Controller.Constants.CompSettings.MaxCharForAccVchNotes = charCount2;
                    
                    // Save to database
                    var compService = new CompanyService();
                    // saveCompSettings reports failure through its bool return and fills error
                    // through ref. CompSettings has already been changed in memory above, whether
                    // or not this database save succeeds.
                    string error = "";
                    if (compService.saveCompSettings(ref error))
                    {
                        MessageBox.Show("Settings saved successfully.", "Success", MessageBoxButton.OK, MessageBoxImage.Information);
                        RequestClose?.Invoke(this, new OptionsImagesNotesResultEventArgs(true));
                    }
                    else
                    {
                        MessageBox.Show($"Failed to save settings: {error}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
                else
                {
                    // The item sidebar route writes no CompSettings here; the values reach the
                    // host only through this result object.
                    var result = new OptionsImagesNotesResultEventArgs(true)
                    {
                        MaintainImageItemMaster = MaintainImageItemMaster,
                        ImageFolder = ImageFolder,
                        SaveItemMasterImageDB = SaveItemMasterImageDB,
                        SaveItemMasterImageGoogleDrive = SaveItemMasterImageGoogleDrive,
                        MaintainNotesItemMaster = MaintainNotesItemMaster,
                        MaxCharOneLineItem = MaxCharOneLineItem,
                        ShowItemNotesDataEntry = ShowItemNotesDataEntry,
                        MaintainImageInventoryVouchers = MaintainImageInventoryVouchers,
                        SaveInventoryVouchersImageDB = SaveInventoryVouchersImageDB,
                        SaveInventoryVouchersImageGoogleDrive = SaveInventoryVouchersImageGoogleDrive,
                        MaintainNotesInventoryVouchers = MaintainNotesInventoryVouchers,
                        MaxCharOneLineVouchers = MaxCharOneLineVouchers
                    };
                    RequestClose?.Invoke(this, result);

                }

                // Any failure of the cache refresh is swallowed, so it cannot turn a finished save
                // into the error message below.
                if (callbackFire)
                {
                    try { Controller.Constants.CompSettings.refreshImageFolderExistCache(); } catch { }
                }
            }
            catch (Exception ex)
            {
                // This also catches exceptions thrown by RequestClose subscribers. CompSettings
                // assignments made before the exception stay in place.
                MessageBox.Show("Error saving settings: " + ex.Message,
                                "Error",
                                MessageBoxButton.OK,
                                MessageBoxImage.Error);
            }
        }
        /// <summary>
        /// Shared by the back arrow and the popup close icon; the false result carries no option
        /// values.
        /// </summary>
        private void OnBackClicked()
        {
            RequestClose?.Invoke(this, new OptionsImagesNotesResultEventArgs(false));
        }

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the calling property's name. The Maintain setters pass
        /// explicit names to announce the computed enabled flags.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string name = null)
            => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));

        /// <summary>
        /// Compares with object.Equals and returns whether the value changed. The Maintain setters
        /// rely on that return so their notices and clearing run only on a real change.
        /// </summary>
        protected bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            if (Equals(storage, value)) return false;
            storage = value;
            OnPropertyChanged(propertyName);
            return true;
        }

        #endregion

    }
}
