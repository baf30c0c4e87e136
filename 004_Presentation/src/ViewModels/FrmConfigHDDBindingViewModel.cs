/*
 * Backs a hard-disk binding form that edits a semicolon-separated list of disk serial numbers, an
 * error message and a display flag. It hands all three back through RequestClose as
 * HDDBindingResultEventArgs, whose last argument is true only from Save. "Get Hard Disk No"
 * appends the serial returned by CommonFnc.getHDSerialNo(0) unless it is already listed. Popup
 * mode clears the back and star icons and turns the settings slot into a close button. Back raises
 * RequestClose when it has a subscriber. Otherwise it navigates back, or closes the window that
 * hosts the element passed in.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using Controller.Helpers;
using Presentation.Commands;
using Presentation.Helpers;
using Presentation.Services;

namespace Presentation.ViewModels
{
    public class FrmConfigHDDBindingViewModel : INotifyPropertyChanged
    {
        private bool _isPopupMode;
        /// <summary>
        /// The setter notifies even when the value is unchanged. The constructor writes the field
        /// directly, so no notification fires during construction.
        /// </summary>
        public bool IsPopupMode
        {
            get => _isPopupMode;
            set { _isPopupMode = value; onPropertyChanged(); }
        }

        protected void onPropertyChanged([CallerMemberName] string propertyName = null) { PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName)); }
        public event PropertyChangedEventHandler PropertyChanged;

        public string HintText { get; set; } = "(Multiple Hard Disk Serial No.(s) can be specified with \";\" as separator)";
        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

        private bool _compLevel;
        /// <summary>
        /// DisplayCompanyRowVisibility is derived from this flag, so it gets its own change
        /// notification whenever the flag flips.
        /// </summary>
        public bool CompLevel
        {
            get => _compLevel;
            set
            {
                if (_compLevel != value)
                {
                    _compLevel = value;
                    onPropertyChanged();
                    onPropertyChanged(nameof(DisplayCompanyRowVisibility));
                }
            }
        }

        /// <summary>
        /// Collapsed when CompLevel is false and Visible when it is true.
        /// </summary>
        public Visibility DisplayCompanyRowVisibility
        {
            get { return CompLevel == false ? Visibility.Collapsed : Visibility.Visible; }
        }

        private string _hardDiskSerialNo;
        public string HardDiskSerialNo
        {
            get => _hardDiskSerialNo;
            set
            {
                if (_hardDiskSerialNo != value)
                {
                    _hardDiskSerialNo = value;
                    onPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Returned in every result as it stands unless the user edits it.
        /// </summary>
        private string _errorMessage = "Can't Login with current Hard Disk";
        public string ErrorMessage
        {
            get => _errorMessage;
            set
            {
                if (_errorMessage != value)
                {
                    _errorMessage = value;
                    onPropertyChanged();
                }
            }
        }

        private bool _displayCompanyInList = true;
        public bool DisplayCompanyInList
        {
            get => _displayCompanyInList;
            set
            {
                if (_displayCompanyInList != value)
                {
                    _displayCompanyInList = value;
                    onPropertyChanged();
                }
            }
        }

        public ICommand GetHardDiskNoCommand { get; set; }
        public ICommand SaveCommand { get; set; }
        public ICommand BackCommand { get; set; }

        public event EventHandler<HDDBindingResultEventArgs> RequestClose;

        /// <summary>
        /// The top menu must be built before configureForPopupMode, because that method indexes
        /// TopMenu[0]. The fields are set directly, so no change notifications fire here.
        /// </summary>
        public FrmConfigHDDBindingViewModel(bool compLevel = false, bool isPopupMode = false)
        {
            _compLevel = compLevel;
            _isPopupMode = isPopupMode;
            initializeTopMenu();
            initializeCommands();
            if (isPopupMode) configureForPopupMode();
        }

        /// <summary>
        /// The menu's BackCommand is still set, but its icon is cleared. The settings slot's
        /// ToggleSettingsCommand becomes the close action, which reports an unsaved result.
        /// </summary>
        private void configureForPopupMode()
        {
            TopMenu[0].BackCommandSource = null;

            TopMenu[0].StarSource = null;
            TopMenu[0].SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/x.png");

            // X button is the close command in pop-up mode
            TopMenu[0].ToggleSettingsCommand = new RelayCommand((_) => { onBackClicked(); });
        }

        private void onBackClicked()
        {
            // False as the last argument marks the result as not saved.
            RequestClose?.Invoke(this, new HDDBindingResultEventArgs(HardDiskSerialNo, ErrorMessage, DisplayCompanyInList, false));
        }

        private void initializeTopMenu()
        {
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>()
            {
                new TopBarMenuMasterViewModel()
                {
                    TitleText = "Hard Disk Binding Configuration",
                    UsedForListing = false,
                    StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(backCmdExecute)
                },
            };
        }

        private void initializeCommands()
        {
            GetHardDiskNoCommand = new RelayCommand(getHardDiskNoExecute);
            SaveCommand = new RelayCommand(saveExecute);
            BackCommand = new RelayCommand(backCmdExecute);
        }

        /// <summary>
        /// A RequestClose subscriber takes priority. Without one, the parameter must be a
        /// DependencyObject, otherwise nothing happens. Navigation goes back when it can, and
        /// otherwise the hosting window is closed.
        /// </summary>
        private void backCmdExecute(object obj)
        {
            if (RequestClose != null)
            {
                RequestClose(this, new HDDBindingResultEventArgs(HardDiskSerialNo, ErrorMessage, DisplayCompanyInList, false));
                return;
            }

            if (obj is DependencyObject depObj)
            {
                var nav = System.Windows.Navigation.NavigationService.GetNavigationService(depObj);
                if (nav != null && nav.CanGoBack)
                {
                    nav.GoBack();
                }
                else
                {
                    var win = Window.GetWindow(depObj);
                    if (win != null)
                        win.Close();
                }
            }
        }

        /// <summary>
        /// The retrieved serial is compared, trimmed and without regard to case, with each
        /// non-empty entry of the list. With "ABC;DEF", a retrieved "def" only shows an info popup,
        /// while "GHI" gives "ABC;DEF;GHI". Empty entries are ignored when comparing but kept in
        /// the text, so "ABC;" becomes "ABC;;GHI".
        /// </summary>
        private void getHardDiskNoExecute(object obj)
        {
            try
            {
                string retrievedDiskSerial = CommonFnc.getHDSerialNo(0);
                // A null or empty serial shows a warning and leaves the field unchanged.
                if (string.IsNullOrEmpty(retrievedDiskSerial))
                {
                    PopupService.Instance.ShowWarning("Warning", "Unable to retrieve Hard Disk Serial Number.");
                    return;
                }

                if (!string.IsNullOrEmpty(HardDiskSerialNo))
                {
                    string[] serials = HardDiskSerialNo.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                    foreach (var serial in serials)
                    {
                        if (string.Equals(serial.Trim(), retrievedDiskSerial.Trim(), StringComparison.OrdinalIgnoreCase))
                        {
                            PopupService.Instance.ShowInfo("Hard Disk Serial No. !", "Your Hard Disk Serial No. is:\n" + retrievedDiskSerial);
                            return;
                        }
                    }
                    HardDiskSerialNo = HardDiskSerialNo + ";" + retrievedDiskSerial;
                }
                else
                {
                    // An empty field takes the serial alone, with no leading separator.
                    HardDiskSerialNo = retrievedDiskSerial;
                }
            }
            catch (Exception ex)
            {
                // Any exception shows an error popup. Because the assignment is the last step, the
                // field is unchanged when this runs.
                PopupService.Instance.ShowError("Error", "Error retrieving Hard Disk Serial Number: " + ex.Message);
            }
        }

        private void saveExecute(object obj)
        {
            // The only path that marks the result as saved. The serial text is passed on
            // unchecked, and without a subscriber nothing happens.
            RequestClose?.Invoke(this, new HDDBindingResultEventArgs(HardDiskSerialNo, ErrorMessage, DisplayCompanyInList, true));
        }
    }
}
