/*
 * Lets the user pick an image file, or give a Google Drive link, and saves a local file into the
 * database for one master or voucher. SetData records the target code, image type and master type,
 * then fills ImageFilePath with a suggested path. For masters the suggestion is a folder from
 * company settings; for vouchers it is the voucher series' configured folder. Either is replaced
 * by a record-specific path when one can be built. Save runs validateData, then reads the file and
 * passes its bytes and extension to the image repository. A successful save, Quit and Back all
 * raise RequestClose.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Windows.Input;
using Controller.Constants;
using Controller.Helpers;
using Controller.Interfaces;
using Controller.Registry;
using Controller.Services;
using Presentation.Commands;
using Presentation.Helpers;
using Presentation.Services;

namespace Presentation.ViewModels
{
    public class frmUploadImagesViewModel : INotifyPropertyChanged, IDataErrorInfo
    {
        /// <summary>
        /// Target record code from SetData; used for the path lookups and as the key when saving.
        /// </summary>
        int _code;
        /// <summary>
        /// 1 selects the master path logic and 2 the voucher logic in getDefaultPath; the value is
        /// also passed to the repository on save.
        /// </summary>
        short _imageType;
        short _masterType;
        bool _isPopupMode = false;
        /// <summary>
        /// This setter raises PropertyChanged on every set, even when the value is unchanged; the
        /// other properties of this class work the same way.
        /// </summary>
        public bool IsPopupMode
        {
            get => _isPopupMode;
            set
            {
                _isPopupMode = value;
                OnPropertyChanged(nameof(IsPopupMode));
            }
        }
        int _inputMode = 1;
        bool _uploadFromLocalDirectory = true;
        bool _copyLinkFromGoogleDrive = false;
        string _imageFilePath;
        string _googleDriveLink;

        //----------------------------------------------------------

        public frmUploadImagesViewModel()
        {
            // Shown until SetData replaces it; the path stays if SetData is never called, if the
            // image type is neither 1 nor 2, or if the voucher lookup returns early.
            this.ImageFilePath = "C:\\"; // Set default value for ImageFilePath

            BrowseImageFileCommand = new RelayCommand(browseImageFile);
            SaveCommand = new RelayCommand(save);
            QuitCommand = new RelayCommand(quit);

            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>()
            {
                new TopBarMenuMasterViewModel()
                {
                    TitleText = "Save Images in Database",
                    UsedForListing = false,
                    StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"), 
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(quit)
                }
            };
        }

        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

        public event EventHandler RequestClose;

        public bool UploadFromLocalDirectory
        {
            get => _uploadFromLocalDirectory;
            set
            {
                _uploadFromLocalDirectory = value;
                OnPropertyChanged(nameof(UploadFromLocalDirectory));
            }
        }

        public bool CopyLinkFromGoogleDrive
        {
            get => _copyLinkFromGoogleDrive;
            set
            {
                _copyLinkFromGoogleDrive = value;
                OnPropertyChanged(nameof(CopyLinkFromGoogleDrive));
            }
        }

        public string ImageFilePath
        {
            get => _imageFilePath;
            set
            {
                _imageFilePath = value;
                OnPropertyChanged(nameof(ImageFilePath));
            }
        }

        public string GoogleDriveLink
        {
            get => _googleDriveLink;
            set
            {
                _googleDriveLink = value;
                OnPropertyChanged(nameof(GoogleDriveLink));
            }
        }

        public ICommand BrowseImageFileCommand { get; }
        public ICommand SaveCommand { get; }
        public ICommand QuitCommand { get; }

        private void browseImageFile(object parameter)
        {
            // Logic to open file dialog and select image file
            using (OpenFileDialog fileDialog = new OpenFileDialog())
            {
                fileDialog.Title = "Select Image File";
                // Each pair is a description and its patterns; the first pair lists every
                // extension and is the default choice, and each later pair filters one type.
                fileDialog.Filter =
                    $"(*.BMP;*.DIB;*.EMF;*.JPEG;*.JPG;*.GIF;*.GIFF;*.WMF;*.PDF)|*.bmp;*.dib;*.emf;*.jpeg;*.jpg;*.gif;*.GIFF;*.WMF;*.pdf|(*.BMP)|*.bmp|(*.DIB)|*.dib|(*.EMF)|*.emf|(*.JPEG)|*.jpeg|(*.JPG)|*.jpg|(*.GIF)|*.gif|(*.GIFF)|*.GIFF|(*.WMF)|*.WMF|(*.PDF)|*.pdf";
                // Cancelling leaves ImageFilePath unchanged.
                if (fileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    ImageFilePath = fileDialog.FileName; // Update the image file path
                }
            }
        }

        /// <summary>
        /// Call once before showing. The stored values drive getDefaultPath, which runs here and
        /// overwrites any path already shown.
        /// </summary>
        public void SetData(int p_code, short p_imageType, int p_inputMode, short p_masterType)
        {
            _code = p_code;
            _imageType = p_imageType;
            _inputMode = p_inputMode;
            _masterType = p_masterType;

            getDefaultPath();
        }

        private void getDefaultPath()
        {
            // Any other image type leaves ImageFilePath as it was.
            if (_imageType == 1)
            {
                getDefaultPathForMaster();
            }
            else if (_imageType == 2)
            {
                getDefaultPathForVoucher();
            }
        }

        private void getDefaultPathForMaster()
        {
            string folderPath = "";

            // Only item and account masters have a configured folder; other master types start
            // from an empty path.
            if (_masterType == MasterConstants.ITEM_MAST)
            {
                folderPath = CompSettings.ItemMastImageFolderPath ?? "";
            }
            else if (_masterType == MasterConstants.ACC_MAST)
            {
                folderPath = CompSettings.AccMastImageFolderPath ?? "";
            }
            // The folder is shown first, so it stays if the lookup below throws.
            ImageFilePath = folderPath;
            try
            {
                IMasterServiceRepository masterService = ServiceRegistry.Resolve<IMasterServiceRepository>();
                // A missing master service gives an empty name and alias instead of an exception.
                string masterName = masterService?.getMasterName(_code) ?? "";
                string aliasCode = masterService?.masterCode2Alias(_code, _masterType) ?? "";
                string specificPath = ImageHelper.getMasterImagePath(_masterType, masterName, aliasCode);
                // An empty result keeps the folder path.
                if (!string.IsNullOrEmpty(specificPath))
                {
                    ImageFilePath = specificPath;
                }
            }
            catch
            {
                // Fallback to existing folderPath is already set
            }
        }

        private void getDefaultPathForVoucher()
        {
            try
            {
                IInvoiceRepository invoiceRepo = ServiceRegistry.Resolve<IInvoiceRepository>();
                // Without the repository, the method returns before setting ImageFilePath, so the
                // earlier value stays.
                if (invoiceRepo == null) return;

                long vSeriesCode = invoiceRepo.getVchSeriesCodeFromVchCode(_code, 0);
                string folderPath = "";

                // A series code of 0 or less leaves the folder empty, and then no specific path is
                // built below.
                if (vSeriesCode > 0)
                {
                    VchConfigService configService = new VchConfigService();
                    var config = configService.Load(vSeriesCode);
                    folderPath = config?.VchImageFolderPath ?? "";
                }

                ImageFilePath = folderPath;

                string vchNo = invoiceRepo.getVchNoFromVchCode(_code) ?? "";
                // Both the voucher number and the folder must be non-blank; otherwise
                // ImageFilePath stays the folder, which may be empty.
                if (!string.IsNullOrWhiteSpace(vchNo) && !string.IsNullOrWhiteSpace(folderPath))
                {
                    string specificPath = ImageHelper.getVoucherImagePath(folderPath, vchNo);
                    if (!string.IsNullOrEmpty(specificPath))
                    {
                        ImageFilePath = specificPath;
                    }
                }
            }
            catch
            {
                // Fallback is default path
            }
        }

        private void save(object parameter)
        {
            // validateData shows its own message, so a failure returns silently here.
            if (!validateData()) return;

            try
            {
                // Only this branch writes to the database; when it is false and validation passed,
                // the method goes straight to RequestClose. validateData branches on
                // CopyLinkFromGoogleDrive, which is set independently of this flag.
                if (UploadFromLocalDirectory)
                {
                    byte[] imageBytes = File.ReadAllBytes(ImageFilePath);
                    int extensionIndex = ImageFilePath.LastIndexOf('.');
                    // The extension keeps its dot: "D:\Pics\logo.jpg" gives ".jpg", and a path
                    // with no dot gives an empty string.
                    string fileExtension = extensionIndex >= 0 ? ImageFilePath.Substring(extensionIndex) : "";
                    var imageRepo = ServiceRegistry.Resolve<IImageRepository>();
                    // A missing repository counts as a failed save and shows the retry message.
                    bool saved = imageRepo?.saveImageInDatabase(_code, _imageType, imageBytes, fileExtension) ?? false;
                    if (!saved)
                    {
                        PopupService.Instance.ShowError(
                            "Could not Save Image !",
                            "The image could not be persisted to the database. This can happen if the DB is temporarily " +
                            "locked or under load. Please retry.");
                        return;
                    }
                }
                // Reached after a successful save, or when no save applies, so the host closes on
                // success and stays open on failure.
                RequestClose?.Invoke(this, EventArgs.Empty);
            }
            catch (Exception ex)
            {
                string detail = ex.Message;
                // Appends each inner exception on its own line; an outer message A with inner B
                // gives A, a newline, then " → B".
                for (var inner = ex.InnerException; inner != null; inner = inner.InnerException)
                    detail += "\n → " + inner.Message;
                PopupService.Instance.ShowError(
                    "Could not Save Image !", detail);
            }
        }

        // Handle quit action
        private void quit(object parameter)
        {
            // Closes without saving; both QuitCommand and the header's Back use this method.
            RequestClose?.Invoke(this, EventArgs.Empty);
        }

        // INotifyPropertyChanged Implementation
        public event PropertyChangedEventHandler PropertyChanged;

        // Raise PropertyChanged event
        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        // IDataErrorInfo Implementation
        public string Error => null; // Returns null if there's no error in the object itself

        /// <summary>
        /// Reports no error for any column; the checks are done in validateData when saving.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                string error = null;

                return error; // Return null if no error
            }
        }


        private bool validateData()
        {
            // With a link chosen, only the link is checked for being non-blank; no file checks
            // run.
            if (CopyLinkFromGoogleDrive)
            {
                if (string.IsNullOrWhiteSpace(GoogleDriveLink))
                {
                    PopupService.Instance.ShowError("Invalid Data !", "Please specify Google Drive Shareable Link.");
                    return false;
                }
            }
            else
            {
                if (string.IsNullOrWhiteSpace(ImageFilePath))
                {
                    PopupService.Instance.ShowError("Invalid Data ", "Image file path is Blank.");
                    return false;
                }
                if (!File.Exists(ImageFilePath))
                {
                    PopupService.Instance.ShowError("Invalid Data ", "Image file does not exist.");
                    return false;
                }

                // Explicit file-size guard so users get a friendly message instead of a silent no-op.
                try
                {
                    var info = new System.IO.FileInfo(ImageFilePath);
                    // 5 × 1024 × 1024 = 5,242,880 bytes; a file of exactly this size passes,
                    // because the test is strictly greater than.
                    const long MaxBytes = 5 * 1024 * 1024; // 5 MB
                    if (info.Length > MaxBytes)
                    {
                        // Size in MB to one decimal; 7,340,032 bytes shows as "7.0 MB".
                        double mb = info.Length / (1024.0 * 1024.0);
                        PopupService.Instance.ShowError(
                            "Image Too Large",
                            "Selected file is " + mb.ToString("0.0") + " MB. Maximum allowed size is 5 MB.");
                        return false;
                    }
                }
                catch (Exception ex)
                {
                    // Any I/O error while reading the size fails validation with its message, so
                    // save is never reached.
                    PopupService.Instance.ShowError("Could Not Read File", "Could not check file size: " + ex.Message);
                    return false;
                }

                // The last check, after existence and size, so content is inspected only for files
                // within the limit.
                if (!ImageLoader.isReadableImageFile(ImageFilePath))
                {
                    PopupService.Instance.ShowError(
                        "Invalid Image",
                        "The selected image file is not readable. Please use a valid image file.");
                    return false;
                }
            }
            return true;
        }

    }
}
