/*
 * Edits the signature image option and its folder path, starting from the current CompSettings
 * values. The user sets a flag and a folder, either typed or picked with a folder browser, and ok
 * validates them. It then copies both values into CompSettings. In popup mode it only refreshes
 * the folder-exists cache and raises RequestClose. Otherwise it saves the settings through
 * CompanyService and raises RequestClose only when that save succeeds.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Input;
using Presentation.Commands;
using Presentation.Services;
using Presentation.Helpers;

namespace Presentation.ViewModels
{
    public class frmUploadUserImageViewModel : ViewModelBase
    {
        /// <summary>
        /// When true, ok applies the values in memory only and does not call the company settings
        /// save.
        /// </summary>
        private readonly bool _isPopupMode;
        private string _titleText = "Options for Images";
        private bool _maintainSignatureImageWithUser;
        private string _signatureFolderPath = "";

        public string titleText
        {
            get => _titleText;
            set => SetProperty(ref _titleText, value);
        }

        /// <summary>
        /// Turning the option off clears the folder path. This only happens when SetProperty
        /// reports an actual change.
        /// </summary>
        public bool maintainSignatureImageWithUser
        {
            get => _maintainSignatureImageWithUser;
            set
            {
                if (SetProperty(ref _maintainSignatureImageWithUser, value))
                {
                    if (!value)
                    {
                        signatureFolderPath = "";
                    }
                }
            }
        }

        public string signatureFolderPath
        {
            get => _signatureFolderPath;
            set => SetProperty(ref _signatureFolderPath, value);
        }

        public ICommand browseSignatureFolderCommand { get; }
        public ICommand okCommand { get; }

        /// <summary>
        /// Raised for the view to close after a successful ok; it is not raised when validation or
        /// saving fails.
        /// </summary>
        public event EventHandler RequestClose;

        public frmUploadUserImageViewModel(bool isPopupMode = false)
        {
            _isPopupMode = isPopupMode;

            browseSignatureFolderCommand = new RelayCommand(_ =>
            {
                browseSignatureFolder();
            });

            okCommand = new RelayCommand(_ =>
            {
                ok();
            });

            LoadData();
        }

        /// <summary>
        /// The flag is loaded before the path, so the clearing done by the flag's setter cannot
        /// wipe the loaded path; a stored path can therefore remain while the flag is off.
        /// </summary>
        private void LoadData()
        {
            maintainSignatureImageWithUser = Controller.Constants.CompSettings.EnableSignImage;
            signatureFolderPath = Controller.Constants.CompSettings.SignImageFolderPath ?? "";
        }

        private void browseSignatureFolder()
        {
            try
            {
                // Uses the Windows Forms folder dialog; cancelling leaves the current path
                // unchanged.
                using (var dialog = new System.Windows.Forms.FolderBrowserDialog())
                {
                    dialog.Description = "Select Signature Image Folder";
                    dialog.ShowNewFolderButton = true;

                    // Set initial directory if folder path is already selected
                    if (!string.IsNullOrWhiteSpace(signatureFolderPath))
                    {
                        try
                        {
                            // Preselects the current folder; if it cannot be set, the dialog still
                            // opens.
                            dialog.SelectedPath = signatureFolderPath;
                        }
                        catch
                        {
                            // If path is invalid, just don't set it - dialog will open at default location
                        }
                    }

                    if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        signatureFolderPath = dialog.SelectedPath;
                    }
                }
            }
            catch
            {
                // If dialog fails, user can still manually enter path
            }
        }

        private void ok()
        {
            if (!validate())
            {
                return;
            }

            // Update Controller settings (for immediate use in session)
            Controller.Constants.CompSettings.EnableSignImage = maintainSignatureImageWithUser;
            Controller.Constants.CompSettings.SignImageFolderPath = signatureFolderPath ?? "";

            if (_isPopupMode)
            {
                // In popup mode, settings are already applied to Controller.Constants.CompSettings above.
                // Force refresh of folder-exist check cache so new folder path takes effect immediately.
                try
                {
                    // Any refresh error is ignored, and the close request is still raised.
                    Controller.Constants.CompSettings.refreshImageFolderExistCache();
                }
                catch { }
                RequestClose?.Invoke(this, EventArgs.Empty);
                return;
            }

            // Save settings through the company service
            try
            {
                string sErr = "";
                // sErr is filled by the save call and shown in the warning when it returns false.
                bool isSaved = new Controller.Services.CompanyService().saveCompSettings(ref sErr);
                if (isSaved)
                {
                    PopupService.Instance.ShowSuccess("Success", "Settings saved successfully.");
                    RequestClose?.Invoke(this, EventArgs.Empty);
                }
                else
                {
                    PopupService.Instance.ShowWarning("Error", "Failed to save settings: " + sErr);
                }
            }
            catch (Exception ex)
            {
                PopupService.Instance.ShowWarning("Error", "Error saving settings: " + ex.Message);
            }
        }

        private bool validate()
        {
            // If Maintain Signature Image With User is checked, folder path must be specified
            if (maintainSignatureImageWithUser)
            {
                // A path made only of spaces counts as missing.
                if (string.IsNullOrWhiteSpace(signatureFolderPath))
                {
                    PopupService.Instance.ShowWarning("Validation", "Please specify the Signature Image Folder path.");
                    return false;
                }

                // Validate that the folder exists
                try
                {
                    // The existence check trims the path, but the untrimmed text is what gets
                    // stored.
                    if (!Directory.Exists(signatureFolderPath.Trim()))
                    {
                        PopupService.Instance.ShowWarning("Validation", "The specified Signature Image Folder does not exist.");
                        return false;
                    }
                }
                catch
                {
                    PopupService.Instance.ShowWarning("Validation", "The specified Signature Image Folder is not accessible.");
                    return false;
                }
            }

            // With the option off, the path is not checked at all.
            return true;
        }
    }
}
