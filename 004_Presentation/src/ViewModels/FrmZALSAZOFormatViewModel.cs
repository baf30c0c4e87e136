/*
 * Drives a barcode-format management screen. It lists format names from BarCodeService and lets
 * the user create, rename, delete and configure formats, and read or write configuration files.
 * Create and modify share one name popup, told apart by _editingOriginalName, and both finish in
 * onSaveNewFormat, which saves through the service and then updates FormatNames in place.
 * Configuring navigates to a sheet view. File reading and writing open a child popup view model
 * whose Completed callback may reload the list before the popup is closed and detached.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Presentation.Commands;
using Presentation.Helpers;
using Presentation.Views;
using Presentation.Services;
using Controller.Printing.Barcode_Printing.Services;
using Domain.DTOs;

namespace Presentation.ViewModels
{
    public class FrmZALSAZOFormatViewModel : ViewModelBase
    {
        private string _popupTitle = "Create Format";

        private ObservableCollection<string> _formatNames;
        private string _selectedFormatName;
        private bool _isAddPopupOpen;
        private string _newFormatName;
        /// <summary>
        /// Also passed to saveFormat as the original name, and used to find the list entry to
        /// replace after a rename.
        /// </summary>
        private string _editingOriginalName;   // format being modified (null when in Create mode)
        private bool _isConfigFilePopupOpen;
        /// <summary>
        /// Child view model for the read/write file popup. It is null while the popup is closed,
        /// and this view model is subscribed to its Completed only while it is set.
        /// </summary>
        private frmZALSAZOSetConfigFileViewModel _configFilePopup;

        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }
        public ObservableCollection<string> FormatNames
        {
            get => _formatNames;
            set => SetProperty(ref _formatNames, value);
        }
        public string SelectedFormatName
        {
            get => _selectedFormatName;
            set => SetProperty(ref _selectedFormatName, value);
        }
        public bool IsAddPopupOpen
        {
            get => _isAddPopupOpen;
            set => SetProperty(ref _isAddPopupOpen, value);
        }
        public string NewFormatName
        {
            get => _newFormatName;
            set => SetProperty(ref _newFormatName, value);
        }
        public string PopupTitle
        {
            get => _popupTitle;
            set => SetProperty(ref _popupTitle, value);
        }
        public bool IsConfigFilePopupOpen
        {
            get => _isConfigFilePopupOpen;
            set => SetProperty(ref _isConfigFilePopupOpen, value);
        }
        public frmZALSAZOSetConfigFileViewModel ConfigFilePopup
        {
            get => _configFilePopup;
            set => SetProperty(ref _configFilePopup, value);
        }

        public ICommand AddFormatCommand { get; }
        public ICommand ModifyFormatCommand { get; }
        public ICommand DeleteFormatCommand { get; }
        public ICommand ConfigureFormatCommand { get; }
        public ICommand ReadConfigDataCommand { get; }
        public ICommand WriteConfigDataCommand { get; }
        public ICommand SaveNewFormatCommand { get; }

        public event EventHandler CloseRequested;
        public event EventHandler FormatAdded;

        public FrmZALSAZOFormatViewModel(bool autoOpenAddPopup = false)
        {
            // The flag is only stored here; nothing in this class opens the popup from it.
            AutoOpenAddPopup = autoOpenAddPopup;
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText = "Bar-code Configuration",
                    ShowStarButton = false,
                    UsedForListing = false,
                    StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(backCommandExecute)
                }
            };

            FormatNames = new ObservableCollection<string>();
            // The list is filled from the service before the commands are created, so the screen
            // opens with the current names.
            loadFormatNames();

            AddFormatCommand = new RelayCommand(_ => onAddFormat());
            // Modify, delete, configure and write are enabled only while a format is selected.
            // Their handlers still check and warn, because Execute can be invoked without
            // consulting CanExecute.
            ModifyFormatCommand = new RelayCommand(_ => onModifyFormat(), _ => canModifyFormat());
            DeleteFormatCommand = new RelayCommand(_ => onDeleteFormat(), _ => canDeleteFormat());
            ConfigureFormatCommand = new RelayCommand(_ => onConfigureFormat(), _ => canConfigureFormat());
            ReadConfigDataCommand = new RelayCommand(_ => onReadConfigData());
            WriteConfigDataCommand = new RelayCommand(_ => onWriteConfigData(), _ => canWriteConfigData());
            SaveNewFormatCommand = new RelayCommand(_ => onSaveNewFormat());
        }

        public bool AutoOpenAddPopup { get; internal set; }

        private void backCommandExecute(object obj)
        {
            CloseRequested?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Reloads from scratch: the list is cleared and refilled from a new service instance. Any
        /// exception is caught without a message, so the list can end up empty or partly filled.
        /// </summary>
        private void loadFormatNames()
        {
            try
            {
                var service = new BarCodeService();
                FormatNames.Clear();
                foreach (var name in service.getAllFormatNames())
                    FormatNames.Add(name);
            }
            catch { }
        }
        private void onAddFormat()
        {
            // A null _editingOriginalName puts the shared popup into create mode for
            // onSaveNewFormat.
            _editingOriginalName = null;
            PopupTitle = "Create Format";
            NewFormatName = string.Empty;
            IsAddPopupOpen = true;
        }

        /// <summary>
        /// Hides the name popup without saving. _editingOriginalName keeps its value until the next
        /// add or modify.
        /// </summary>
        public void CloseAddPopup()
        {
            IsAddPopupOpen = false;
        }
        private void onSaveNewFormat()
        {
            // Null input is treated as empty and surrounding spaces are removed, so a name made
            // only of spaces is rejected.
            var name = (NewFormatName ?? string.Empty).Trim();
            if (string.IsNullOrEmpty(name))
            {
                PopupService.Instance.ShowWarning("Format Name Required", "Please enter a format name.");
                return;
            }

            // A non-empty original name means modify, which is passed as operation 2. Otherwise it
            // is a create, passed as operation 1.
            var isModify = !string.IsNullOrEmpty(_editingOriginalName);
            var operation = isModify ? 2 : 1;

            var service = new BarCodeService();

            // Load the existing format (Modify) or default template (Create)
            BCPrintFormatDTO format = isModify
                ? service.loadFormat(_editingOriginalName)
                : service.getDefaultFormat(name);

            // When the service returns nothing, a bare DTO marked FormatNotConfigured is saved
            // instead, so the name is still stored.
            if (format == null)
            {
                format = new BCPrintFormatDTO { FormatName = name, FormatNotConfigured = true };
            }

            // In modify mode this renames the loaded format. For example, original "A" saved as
            // "B" keeps A's settings under the name B.
            format.FormatName = name;

            // The original name is null for a create. On failure the service message is shown, and
            // the popup stays open with the list unchanged.
            var success = service.saveFormat(format, operation, _editingOriginalName, out string message);
            if (!success)
            {
                PopupService.Instance.ShowError("Save Failed", message);
                return;
            }

            // Update the dropdown list
            if (isModify)
            {
                // Replacing at the same index keeps the entry's position. If the old name is no
                // longer listed, the list is left as it is.
                var idx = FormatNames.IndexOf(_editingOriginalName);
                if (idx >= 0)
                    FormatNames[idx] = name;
            }
            else
            {
                FormatNames.Add(name);
            }

            // Selecting the saved name keeps the selection on it after a create or rename, which
            // also enables the selection-dependent commands.
            SelectedFormatName = name;
            IsAddPopupOpen = false;

            // Only raised when a new format was created
            if (!isModify)
                FormatAdded?.Invoke(this, EventArgs.Empty);
        }

        private bool canModifyFormat()
        {
            return !string.IsNullOrEmpty(SelectedFormatName);
        }

        private void onModifyFormat()
        {
            if (string.IsNullOrEmpty(SelectedFormatName))
            {
                PopupService.Instance.ShowWarning("No Format Selected", "Please select a format to modify.");
                return;
            }

            _editingOriginalName = SelectedFormatName;
            PopupTitle = "Modify Format";
            NewFormatName = SelectedFormatName;
            IsAddPopupOpen = true;
        }

        private bool canDeleteFormat()
        {
            return !string.IsNullOrEmpty(SelectedFormatName);
        }

        private void onDeleteFormat()
        {
            if (string.IsNullOrEmpty(SelectedFormatName))
            {
                PopupService.Instance.ShowWarning("No Format Selected", "Please select a format to delete.");
                return;
            }

            var confirmed = PopupService.Instance.AskYesNo(
                $"Are you sure you want to delete format '{SelectedFormatName}'?",
                "Confirm Delete");

            // Nothing is deleted unless the user answers yes.
            if (!confirmed)
                return;

            try
            {
                var service = new BarCodeService();
                service.deleteFormat(SelectedFormatName);
                // The list entry is removed before the selection is cleared, because Remove uses
                // SelectedFormatName to find it. If deleteFormat throws, both steps are skipped
                // and the exception message is shown.
                FormatNames.Remove(SelectedFormatName);
                SelectedFormatName = null;
            }
            catch (Exception ex)
            {
                PopupService.Instance.ShowError("Error", $"Could not delete the format: {ex.Message}");
            }
        }
        private bool canConfigureFormat()
        {
            return !string.IsNullOrEmpty(SelectedFormatName);
        }

        private void onConfigureFormat()
        {
            if (string.IsNullOrEmpty(SelectedFormatName))
            {
                PopupService.Instance.ShowWarning("No Format Selected", "Please select a format to configure.");
                return;
            }

            // Opens the format sheet for the selected name through the shared navigation service.
            // This view model does not wait for a result.
            NavigationService.Instance.NavigateTo(new FrmBCSheet(SelectedFormatName));
        }

        private bool canWriteConfigData()
        {
            return !string.IsNullOrEmpty(SelectedFormatName);
        }

        // Read — no format required
        private void onReadConfigData()
        {
            openConfigFilePopup(ConfigFileMode.Read, null);
        }

        // Write — format is required
        private void onWriteConfigData()
        {
            if (string.IsNullOrEmpty(SelectedFormatName))
            {
                PopupService.Instance.ShowWarning("No Format Selected", "Please select a format to write to file.");
                return;
            }

            openConfigFilePopup(ConfigFileMode.Write, SelectedFormatName);
        }

        private void openConfigFilePopup(ConfigFileMode mode, string formatName)
        {
            // Each call builds a fresh popup view model. The Completed subscription made here is
            // removed in closeConfigFilePopup.
            var vm = new frmZALSAZOSetConfigFileViewModel(mode, formatName);
            vm.Completed += onConfigFileCompleted;
            ConfigFilePopup = vm;
            IsConfigFilePopupOpen = true;
        }

        private void onConfigFileCompleted(bool refreshList, string selectName)
        {
            // The list is reloaded only when the popup asks for it. The returned name is applied
            // after the reload so that it can match a listed entry, and only if it is non-empty.
            if (refreshList)
            {
                loadFormatNames();
                if (!string.IsNullOrEmpty(selectName))
                    SelectedFormatName = selectName;
            }

            // The popup is closed whether or not a refresh was requested.
            closeConfigFilePopup();
        }

        /// <summary>
        /// Unsubscribing before dropping the reference stops a later Completed from the discarded
        /// popup from reaching this view model. The null check lets this run when no popup is open.
        /// </summary>
        public void closeConfigFilePopup()
        {
            if (ConfigFilePopup != null)
                ConfigFilePopup.Completed -= onConfigFileCompleted;

            IsConfigFilePopupOpen = false;
            ConfigFilePopup = null;
        }
    }
}
