/*
 * Backs the credit limit form: a Y/N choice and a maximum credit amount held as text, with a
 * double view of the same amount for numeric controls. SetData loads the two values, the setters
 * raise PropertyChanged, and the indexer flags the amount while the choice is "Y". OkCommand
 * validates, then either raises SaveRequested with a CreditLimitData in popup mode, or shows a
 * success popup through PopupService and runs the back logic in page mode. The back logic raises
 * CloseRequested in popup mode, or on the dispatcher navigates back or closes the host window.
 */
using System;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using System.Runtime.CompilerServices;
using System.Windows.Navigation;
using Presentation.Commands;
using Presentation.Helpers;
using Presentation.Services;

namespace Presentation.ViewModels
{
    /// <summary>
    /// ViewModel for Credit Limits form.
    /// </summary>
    public class FrmCreditLimitsViewModel : INotifyPropertyChanged, IDataErrorInfo
    {
        // ---------------------------------------------------------------------
        // FIELDS
        // ---------------------------------------------------------------------
        private bool isShowingMessage = false;
        private readonly int mode;
        private readonly string oldName;
        private readonly bool isPopupMode;
        /// <summary>
        /// Starts as null rather than "0.00". validateInputs treats null like blank text and asks
        /// for a value when the choice is "Y".
        /// </summary>
        private string maximumCreditAllowed;

        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }
        public event EventHandler<CreditLimitData> SaveRequested;
        public event EventHandler CloseRequested;

        // ---------------------------------------------------------------------
        // CONSTRUCTORS
        // ---------------------------------------------------------------------
        public FrmCreditLimitsViewModel() : this(0, "", true) { }

        // Radio button properties
        private string wantToSetCreditLimit = "N";

        /// <summary>
        /// Wires OK and the top bar only. The parameterless overload passes mode 0, an empty name
        /// and popup mode true.
        /// </summary>
        public FrmCreditLimitsViewModel(int mode, string name = "", bool isPopup = false)
        {
            this.mode = mode;
            this.oldName = name;
            this.isPopupMode = isPopup;
            OkCommand = new RelayCommand(executeOk);

            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText = "Credit Limit",
                    UsedForListing = false,
                    StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(executeBack)
                }
            };
        }

        /// <summary>
        /// Only the exact text "Y" enables the amount checks in validateInputs and the indexer, and
        /// makes executeOk send the typed amount.
        /// </summary>
        public string WantToSetCreditLimit
        {
            get => wantToSetCreditLimit;
            set
            {
                wantToSetCreditLimit = value;
                OnPropertyChanged(nameof(WantToSetCreditLimit));
            }
        }

        /// <summary>
        /// Setting the text also raises a change for MaximumCreditAllowedDouble, so controls bound
        /// to either form stay in step.
        /// </summary>
        public string MaximumCreditAllowed
        {
            get => maximumCreditAllowed;
            set
            {
                maximumCreditAllowed = value;
                OnPropertyChanged(nameof(MaximumCreditAllowed));
                OnPropertyChanged(nameof(MaximumCreditAllowedDouble));
            }
        }

        /// <summary>
        /// Numeric view of the same field. The getter parses with double.TryParse and returns 0 for
        /// null, blank or unparsable text. The setter formats with two decimals, so 1500 becomes
        /// "1500.00", and goes through MaximumCreditAllowed so that both notifications fire.
        /// </summary>
        public double MaximumCreditAllowedDouble
        {
            get { return double.TryParse(maximumCreditAllowed, out double val) ? val : 0; }
            set { MaximumCreditAllowed = value.ToString("F2"); }
        }

        public ICommand OkCommand { get; }

        private void executeOk(object obj)
        {
            if (!validateInputs()) return;

            // In popup mode the amount is replaced by "0.00" whenever the choice is not "Y". For
            // example, choice "N" with "5000" typed sends "0.00".
            if (isPopupMode)
            {
                // Popup mode - raise event and return data
                SaveRequested?.Invoke(this, new CreditLimitData
                {
                    WantToSetCreditLimit = wantToSetCreditLimit,
                    MaximumCreditAllowed = wantToSetCreditLimit == "Y" ? maximumCreditAllowed : "0.00"
                });
            }
            else
            {
                // Full page mode - show message and close
                if (!isShowingMessage)
                {
                    // The flag is held while the success popup call runs, which blocks
                    // showValidationMessage and a re-entrant OK. It is cleared before executeBack.
                    isShowingMessage = true;
                    PopupService.Instance.ShowSuccess("Success", "Credit Limit saved successfully.", null);
                    isShowingMessage = false;
                    executeBack(obj);
                }
            }
        }

        /// <summary>
        /// Checks stop at the first failure, and a blank amount gets its own message before the
        /// parse test runs. Zero passes because only value &lt; 0 is rejected, while "abc" and "-1"
        /// fail.
        /// </summary>
        private bool validateInputs()
        {
            if (wantToSetCreditLimit == "Y")
            {
                if (string.IsNullOrWhiteSpace(maximumCreditAllowed))
                {
                    showValidationMessage("Please enter Maximum Credit Allowed.");
                    return false;
                }

                if (!decimal.TryParse(maximumCreditAllowed, out decimal value) || value < 0)
                {
                    showValidationMessage("Maximum Credit Allowed must be a valid positive number.");
                    return false;
                }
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

        private void executeBack(object obj)
        {
            if (isPopupMode)
            {
                CloseRequested?.Invoke(this, EventArgs.Empty);
            }
            else
            {
                // Queued at Background priority, and does nothing unless obj is a
                // DependencyObject. It goes back through navigation history when it can, and
                // otherwise closes the window that holds obj.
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
        /// Only MaximumCreditAllowed is checked, and only while the choice is "Y", matching
        /// validateInputs. Any other property name, or any other choice, returns null.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                string result = null;

                switch (columnName)
                {
                    case nameof(MaximumCreditAllowed):
                        if (wantToSetCreditLimit == "Y")
                        {
                            if (string.IsNullOrWhiteSpace(maximumCreditAllowed))
                                result = "Maximum Credit Allowed is required.";
                            else if (!decimal.TryParse(maximumCreditAllowed, out decimal val) || val < 0)
                                result = "Maximum Credit Allowed must be a valid positive number.";
                        }
                        break;
                }

                return result;
            }
        }

        // Sets data passed in from the popup caller
        public void SetData(string wantToSet, string maxCredit)
        {
            // A null choice becomes "N" and a null amount becomes an empty string. OK rejects that
            // empty amount only when the choice is "Y".
            WantToSetCreditLimit = wantToSet ?? "N";
            MaximumCreditAllowed = maxCredit ?? "";
        }
    }

    /// <summary>
    /// Data class to carry Credit Limit data back from popup
    /// </summary>
    public class CreditLimitData
    {
        /// <summary>
        /// Uses the same text conventions as the view model: "Y" or "N" for the choice, and the
        /// amount as text.
        /// </summary>
        public string WantToSetCreditLimit { get; set; }
        public string MaximumCreditAllowed { get; set; }
    }
}
