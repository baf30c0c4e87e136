/*
 * Backs the Schedule III tagging form: one choice for the balance sheet and one for profit and
 * loss, each picked from a list filled once from OtherServices when the view model is built. Both
 * choices start as "<-None->", and SetData maps blank input to that same text. OkCommand checks
 * that neither choice is blank. It then raises SaveRequested with a TagSch3AccData in popup mode,
 * or in page mode shows a success popup and runs the back logic. The back logic raises
 * CloseRequested in popup mode, or on the dispatcher navigates back or closes the host window.
 */
using System;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using System.Runtime.CompilerServices;
using System.Windows.Navigation;
using Controller.Helpers;
using Presentation.Commands;
using Presentation.Helpers;
using Presentation.Services;

namespace Presentation.ViewModels
{
    /// <summary>
    /// ViewModel for Tag Schedule III Accounts form.
    /// </summary>
    public class FrmTagSch3AccViewModel : INotifyPropertyChanged, IDataErrorInfo
    {
        // ---------------------------------------------------------------------
        // FIELDS
        // ---------------------------------------------------------------------
        private bool isShowingMessage = false;
        private readonly int mode;
        private readonly string oldName;
        private readonly bool isPopupMode;
        /// <summary>
        /// Both selections hold the chosen text itself, not an index into the lists.
        /// </summary>
        private string tagBalanceSheet;
        private string tagProfitLoss;

        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }
        /// <summary>
        /// Filled in the constructor and not refreshed afterwards. The two lists come from separate
        /// OtherServices calls.
        /// </summary>
        public ObservableCollection<string> TagBalanceSheetList { get; set; }
        public ObservableCollection<string> TagProfitLossList { get; set; }
        /// <summary>
        /// Popup-mode result carrying both selections, raised only after validateInputs passes.
        /// </summary>
        public event EventHandler<TagSch3AccData> SaveRequested;
        public event EventHandler CloseRequested;

        // ---------------------------------------------------------------------
        // CONSTRUCTORS
        // ---------------------------------------------------------------------
        public FrmTagSch3AccViewModel() : this(0, "", true) { }

        /// <summary>
        /// The parameterless overload passes mode 0, an empty name and popup mode true.
        /// </summary>
        public FrmTagSch3AccViewModel(int mode, string name = "", bool isPopup = false)
        {
            this.mode = mode;
            this.oldName = name;
            this.isPopupMode = isPopup;

            TagBalanceSheetList = new ObservableCollection<string>();
            TagProfitLossList = new ObservableCollection<string>();

            // Lists are loaded before the defaults are set. The defaults go straight into the
            // fields, so no PropertyChanged is raised during construction.
            loadTagLists();

            tagBalanceSheet = "<-None->";
            tagProfitLoss = "<-None->";

            OkCommand = new RelayCommand(executeOk);

            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText = "Tagging of Schedule III Accounts",
                    UsedForListing = false,
                    StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(executeBack)
                }
            };
        }

        /// <summary>
        /// Goes through the setters so bindings refresh. Null, empty or whitespace input becomes
        /// "&lt;-None-&gt;": SetData("", "X") leaves the balance sheet at "&lt;-None-&gt;" and sets
        /// profit and loss to "X".
        /// </summary>
        public void SetData(string tagBalanceSheet, string tagProfitLoss)
        {
            TagBalanceSheet = string.IsNullOrWhiteSpace(tagBalanceSheet) ? "<-None->" : tagBalanceSheet;
            TagProfitLoss = string.IsNullOrWhiteSpace(tagProfitLoss) ? "<-None->" : tagProfitLoss;
        }

        // =========================
        // LOAD TAG LISTS
        // =========================
        private void loadTagLists()
        {
            // Items are appended in the order the service returns them, and the lists are not
            // cleared first.
            string[] tagSch3Acs = OtherServices.getAllScheduleIIIAc();
            foreach (string tagSch3Ac in tagSch3Acs)
            {
                TagBalanceSheetList.Add(tagSch3Ac);
            }

            string[] tagPLSch3Acs = OtherServices.getAllPLScheduleIIIAc();
            foreach (string tagPLSch3Ac in tagPLSch3Acs)
            {
                TagProfitLossList.Add(tagPLSch3Ac);
            }
        }

        // ---------------------------------------------------------------------
        // PROPERTIES
        // ---------------------------------------------------------------------
        public string TagBalanceSheet
        {
            get => tagBalanceSheet;
            set
            {
                // Accepts any text without checks; a blank value set here is what validateInputs
                // and the indexer report.
                tagBalanceSheet = value;
                OnPropertyChanged(nameof(TagBalanceSheet));
            }
        }

        public string TagProfitLoss
        {
            get => tagProfitLoss;
            set
            {
                tagProfitLoss = value;
                OnPropertyChanged(nameof(TagProfitLoss));
            }
        }

        // ---------------------------------------------------------------------
        // COMMANDS
        // ---------------------------------------------------------------------
        public ICommand OkCommand { get; }

        /// <summary>
        /// obj is forwarded to executeBack in page mode, which needs a DependencyObject to navigate
        /// back or close a window.
        /// </summary>
        private void executeOk(object obj)
        {
            if (!validateInputs()) return;

            if (isPopupMode)
            {
                // Popup mode - raise event and return data
                SaveRequested?.Invoke(this, new TagSch3AccData
                {
                    TagBalanceSheet = TagBalanceSheet,
                    TagProfitLoss = TagProfitLoss
                });
            }
            else
            {
                // Full page mode - show message and close
                if (!isShowingMessage)
                {
                    // The flag is held during the success popup call so showValidationMessage
                    // stays quiet, then cleared before executeBack.
                    isShowingMessage = true;
                    PopupService.Instance.ShowSuccess("Success", "Schedule III Account tagging saved successfully.", null);
                    isShowingMessage = false;
                    executeBack(obj);
                }
            }
        }

        /// <summary>
        /// "&lt;-None-&gt;" is not blank, so the defaults pass; only a null or blank selection
        /// fails. The balance sheet is checked before profit and loss, and only the first failure
        /// is reported.
        /// </summary>
        private bool validateInputs()
        {
            if (string.IsNullOrWhiteSpace(tagBalanceSheet))
            {
                showValidationMessage("Please select Tagging for Balance Sheet.");
                return false;
            }

            if (string.IsNullOrWhiteSpace(tagProfitLoss))
            {
                showValidationMessage("Please select Tagging for Profit & Loss.");
                return false;
            }

            return true;
        }

        private void showValidationMessage(string validationError)
        {
            if (!isShowingMessage)
            {
                isShowingMessage = true;
                PopupService.Instance.ShowWarning("Validation Error", validationError, null);
                isShowingMessage = false;
            }
        }

        /// <summary>
        /// Page-mode work is queued at Background priority and does nothing without a
        /// DependencyObject parameter. Otherwise it goes back through navigation history when
        /// possible, and closes the containing window when not.
        /// </summary>
        private void executeBack(object obj)
        {
            if (isPopupMode)
            {
                // Popup mode - close popup without navigation
                CloseRequested?.Invoke(this, EventArgs.Empty);
            }
            else
            {
                // Full page mode - navigate back
                Application.Current.Dispatcher.InvokeAsync(() =>
                {
                    if (obj is DependencyObject dependencyObject)
                    {
                        var navigationService = System.Windows.Navigation.NavigationService.GetNavigationService(dependencyObject);
                        if (navigationService != null && navigationService.CanGoBack)
                        {
                            navigationService.GoBack();
                        }
                        else
                        {
                            var parentWindow = Window.GetWindow(dependencyObject);
                            parentWindow?.Close();
                        }
                    }
                }, System.Windows.Threading.DispatcherPriority.Background);
            }
        }

        // ---------------------------------------------------------------------
        // INotifyPropertyChanged Implementation
        // ---------------------------------------------------------------------
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        // ---------------------------------------------------------------------
        // IDataErrorInfo Implementation
        // ---------------------------------------------------------------------
        public string Error => null;

        /// <summary>
        /// Mirrors validateInputs for the two selections, so a bound control can flag a blank one;
        /// any other property name returns null.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                string result = null;

                switch (columnName)
                {
                    case nameof(TagBalanceSheet):
                        if (string.IsNullOrWhiteSpace(tagBalanceSheet))
                            result = "Tagging for Balance Sheet is required.";
                        break;
                    case nameof(TagProfitLoss):
                        if (string.IsNullOrWhiteSpace(tagProfitLoss))
                            result = "Tagging for Profit & Loss is required.";
                        break;
                }

                return result;
            }
        }
    }

    /// <summary>
    /// Data class to carry Tag Schedule III Accounts data back from popup
    /// </summary>
    public class TagSch3AccData
    {
        /// <summary>
        /// Text of the chosen entries, which can be "&lt;-None-&gt;".
        /// </summary>
        public string TagBalanceSheet { get; set; }
        public string TagProfitLoss { get; set; }
    }
}
