/*
 * Backs a depreciation-rate form with four string fields, and derives the half-yearly rate from
 * the annual rate whenever the annual rate changes. IsCompActVisible is read once from the company
 * settings at construction. It decides whether the rate and opening-balance fields are checked,
 * both by the per-field IDataErrorInfo indexer and by validateInputs, which gates OK. On OK, popup
 * mode hands a DepreciationData snapshot to SaveRequested subscribers; otherwise a success popup
 * is shown and executeBack runs. executeBack either raises CloseRequested or, on the dispatcher,
 * navigates back or closes the hosting window.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Navigation;
using System.Windows.Threading;
using Heimdall;
using Presentation.Commands;
using Presentation.Helpers;
using Presentation.Services;
using Controller;

namespace Presentation.ViewModels
{
    /// <summary>
    /// Snapshot exchanged with the host: filled by executeOk for SaveRequested and read by SetData.
    /// Values travel as raw strings.
    /// </summary>
    public class DepreciationData
    {
        public string AnnualRateOfDepreciation { get; set; }
        public string HalfYearlyRateOfDepreciation { get; set; }
        public string OpeningBalance { get; set; }
        public string RateOfDepreciation { get; set; }
    }

    public class FrmDepreciationViewModel : INotifyPropertyChanged, IDataErrorInfo
    {
        /// <summary>
        /// Set to true only around a popup call. A nested executeOk or showValidationMessage
        /// reached while it is set skips its own popup.
        /// </summary>
        private bool isShowingMessage = false;
        private readonly int mode;
        private readonly string oldName;
        /// <summary>
        /// Chooses between event-based save and close, or a success popup followed by navigation.
        /// </summary>
        private readonly bool isPopupMode;

        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }
        public event EventHandler<DepreciationData> SaveRequested;
        public event EventHandler CloseRequested;

        /// <summary>
        /// Parameterless construction selects popup mode, so OK and Back raise events instead of
        /// navigating.
        /// </summary>
        public FrmDepreciationViewModel() : this(0, "", true) { }
        public FrmDepreciationViewModel(int mode, string name = "", bool isPopup = false)
        {
            this.mode = mode;
            oldName = name;
            isPopupMode = isPopup;

            OkCommand = new RelayCommand(executeOk);
            // Runs before TopMenu exists. The PropertyChanged raised by the IsCompActVisible
            // setter has no listeners yet.
            InitializeVisibility();

            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>()
            {
                new TopBarMenuMasterViewModel()
                {
                    // The back button reuses executeBack, so its command parameter must be a
                    // DependencyObject inside the page for non-popup navigation to happen.
                    TitleText = "Rate of Depreciation",
                    UsedForListing = false,
                    StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(executeBack)
                }
            };
        }

        // ── Private backing fields ──────────────────────────────────────────
        private string annualRateOfDepreciation = "0.00";
        /// <summary>
        /// The "0.00" defaults parse as zero, so an untouched form passes validateInputs.
        /// </summary>
        private string halfYearlyRateOfDepreciation = "0.00";
        private string openingBalance = "0.00";
        private string rateOfDepreciation = "0.00";
        private bool isCompActVisible;

        private void InitializeVisibility()
        {
            // Read only once per instance. A later change to the setting is not seen unless
            // IsCompActVisible is assigned again.
            IsCompActVisible = Controller.Constants.CompSettings.CompDep;
        }

        public bool IsCompActVisible
        {
            get => isCompActVisible;
            set => SetProperty(ref isCompActVisible, value);
        }

        public void SetData(DepreciationData data)
        {
            // A null argument leaves all fields unchanged. A null member becomes "0.00".
            if (data == null) return;
            AnnualRateOfDepreciation = data.AnnualRateOfDepreciation ?? "0.00";
            // Runs after the annual assignment has already derived a half-yearly value, so the
            // supplied value wins. For example, annual "15" with half-yearly "8" ends at "8", not
            // "7.50". A null half-yearly ends at "0.00".
            HalfYearlyRateOfDepreciation = data.HalfYearlyRateOfDepreciation ?? "0.00";
            OpeningBalance = data.OpeningBalance ?? "0.00";
            RateOfDepreciation = data.RateOfDepreciation ?? "0.00";
        }

        // ── Properties ──────────────────────────────────────────────────────
        public string AnnualRateOfDepreciation
        {
            get => annualRateOfDepreciation;
            set
            {
                // The derivation runs only when the value actually changed. Unparseable text such
                // as "abc" leaves the half-yearly rate as it was.
                if (SetProperty(ref annualRateOfDepreciation, value))
                {
                    if (decimal.TryParse(value, out decimal v))
                    {
                        // Halves and formats to two decimals with the current culture. For
                        // example, "15" gives "7.50" and "7" gives "3.50". Setting the half-yearly
                        // rate directly does not feed back into the annual rate.
                        HalfYearlyRateOfDepreciation = (v / 2).ToString("F2");
                    }
                }
            }
        }

        public string HalfYearlyRateOfDepreciation
        {
            get => halfYearlyRateOfDepreciation;
            set => SetProperty(ref halfYearlyRateOfDepreciation, value);
        }

        public string OpeningBalance
        {
            get => openingBalance;
            set => SetProperty(ref openingBalance, value);
        }

        public string RateOfDepreciation
        {
            get => rateOfDepreciation;
            set => SetProperty(ref rateOfDepreciation, value);
        }

        // ── Commands ─────────────────────────────────────────────────────────
        public ICommand OkCommand { get; }

        /// <summary>
        /// Validation runs first, and any failure shows one warning and stops.
        /// </summary>
        private void executeOk(object obj)
        {
            if (!validateInputs()) return;

            if (isPopupMode)
            {
                // Raises the event with a copy of the current values and returns without
                // navigating, so closing the popup is left to the subscriber.
                SaveRequested?.Invoke(this, new DepreciationData
                {
                    AnnualRateOfDepreciation = this.AnnualRateOfDepreciation,
                    HalfYearlyRateOfDepreciation = this.HalfYearlyRateOfDepreciation,
                    OpeningBalance = this.OpeningBalance,
                    RateOfDepreciation = this.RateOfDepreciation
                });
                return;
            }

            if (!isShowingMessage)
            {
                isShowingMessage = true;
                PopupService.Instance.ShowSuccess("Success", "Depreciation rates saved successfully.");
                isShowingMessage = false;
                // Non-popup mode shows the success popup before leaving the page.
                executeBack(obj);
            }
        }

        private bool validateInputs()
        {
            // Blank or null text fails TryParse, so an empty annual rate is rejected here even
            // though the indexer treats blank as valid. The accepted range is 0 through 100
            // inclusive.
            if (!decimal.TryParse(annualRateOfDepreciation, out decimal ann) || ann < 0 || ann > 100)
            {
                showValidationMessage("Depreciation percentage cannot exceed 100%. Please enter a value between 1 and 100");
                return false;
            }
            // Checked on its own because the half-yearly rate can be edited directly. A value
            // derived from a valid annual rate is at most 50.
            if (!decimal.TryParse(halfYearlyRateOfDepreciation, out decimal half) || half < 0 || half > 100)
            {
                showValidationMessage("Depreciation percentage cannot exceed 100%. Please enter a value between 1 and 100");
                return false;
            }
            // The rate and opening balance are checked only when the company setting shows them.
            if (IsCompActVisible)
            {
                if (!decimal.TryParse(rateOfDepreciation, out decimal rate) || rate < 0 || rate > 100)
                {
                    showValidationMessage("Depreciation percentage cannot exceed 100%. Please enter a value between 1 and 100");
                    return false;
                }
                // The opening balance may be blank, but any text must parse as a decimal. No range
                // is enforced.
                if (!string.IsNullOrWhiteSpace(openingBalance) && !decimal.TryParse(openingBalance, out _))
                {
                    showValidationMessage("Opening Balance must be a valid number.");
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
                PopupService.Instance.ShowWarning("Validation Error", validationError);
                isShowingMessage = false;
            }
        }

        // ── Back ─────────────────────────────────────────────────────────────
        private void executeBack(object obj)
        {
            // In popup mode the event is the whole effect, and the host closes the view.
            if (isPopupMode)
            {
                CloseRequested?.Invoke(this, EventArgs.Empty);
                return;
            }

            // Queued at Background priority so it runs after the current dispatcher work. If obj
            // is not a DependencyObject, nothing happens.
            Application.Current.Dispatcher.InvokeAsync(() =>
            {
                if (obj is DependencyObject current)
                {
                    System.Windows.Navigation.NavigationService nav = System.Windows.Navigation.NavigationService.GetNavigationService(current);
                    // A frame that can go back takes priority. The window is closed only when
                    // there is no back history.
                    if (nav != null && nav.CanGoBack) { nav.GoBack(); return; }

                    Window win = Window.GetWindow(current);
                    win?.Close();
                }
            }, DispatcherPriority.Background);
        }

        // ── INotifyPropertyChanged ───────────────────────────────────────────
        protected bool SetProperty<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            // Returns true only when the value changed. The AnnualRateOfDepreciation setter relies
            // on this to skip re-deriving the half-yearly rate.
            if (!EqualityComparer<T>.Default.Equals(field, value))
            {
                field = value;
                OnPropertyChanged(propertyName);
                return true;
            }
            return false;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string propertyName)
            => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

        // ── IDataErrorInfo ────────────────────────────────────────────────────
        public string Error => null;

        /// <summary>
        /// Called by WPF binding validation for each property. Blank text reports no error, a
        /// non-number and an out-of-range value get different messages, and any other column name
        /// returns null.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                string result = null;
                switch (columnName)
                {
                    case nameof(AnnualRateOfDepreciation):
                        if (!string.IsNullOrWhiteSpace(annualRateOfDepreciation))
                        {
                            if (!decimal.TryParse(annualRateOfDepreciation, out decimal ann))
                                result = "Annual Rate must be a valid number.";
                            else if (ann < 0 || ann > 100)
                                result = "Depreciation percentage cannot exceed 100%. Please enter a value between 1 and 100";
                        }
                        break;
                    case nameof(HalfYearlyRateOfDepreciation):
                        if (!string.IsNullOrWhiteSpace(halfYearlyRateOfDepreciation))
                        {
                            if (!decimal.TryParse(halfYearlyRateOfDepreciation, out decimal half))
                                result = "Half Yearly Rate must be a valid number.";
                            else if (half < 0 || half > 100)
                                result = "Depreciation percentage cannot exceed 100%. Please enter a value between 1 and 100";
                        }
                        break;
                    case nameof(RateOfDepreciation):
                        // The rate and opening balance report errors only while IsCompActVisible
                        // is true, matching validateInputs.
                        if (IsCompActVisible && !string.IsNullOrWhiteSpace(rateOfDepreciation))
                        {
                            if (!decimal.TryParse(rateOfDepreciation, out decimal rate))
                                result = "Rate of Depreciation must be a valid number.";
                            else if (rate < 0 || rate > 100)
                                result = "Depreciation percentage cannot exceed 100%. Please enter a value between 1 and 100";
                        }
                        break;
                    case nameof(OpeningBalance):
                        if (IsCompActVisible && !string.IsNullOrWhiteSpace(openingBalance))
                        {
                            if (!decimal.TryParse(openingBalance, out decimal open))
                                result = "Opening Balance must be a valid number.";
                        }
                        break;
                }
                return result;
            }
        }
    }
}
