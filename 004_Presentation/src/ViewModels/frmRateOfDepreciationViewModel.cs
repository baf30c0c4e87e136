/*
 * Backs a dialog for entering depreciation rates and an opening balance as text fields, all
 * starting at "0.00". Changing the annual rate recomputes the half-yearly rate as half of it. OK
 * validates the fields in a fixed order and stops at the first failure with a message box. On
 * success it shows a confirmation, navigates back or closes the hosting window, and raises
 * CloseRequested. The back button does the same navigate-or-close step and also raises
 * CloseRequested, without any validation.
 */
using System;
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Navigation;
using Controller.Helpers;
using Presentation.Helpers;
using Presentation.Commands;

namespace Presentation.ViewModels
{
    public class FrmRateOfDepreciationViewModel : INotifyPropertyChanged
    {
        private string _annualRateOfDepreciation;
        private string _halfYearlyRateOfDepreciation;
        private string _openingBalance;
        private string _companiesActRateOfDepreciation;

        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

        public string AnnualRateOfDepreciation
        {
            get => _annualRateOfDepreciation;
            set
            {
                // The half-yearly rate is recomputed only when the text really changes, so
                // re-entering the same annual value keeps a half-yearly value the user edited by
                // hand.
                if (setProperty(ref _annualRateOfDepreciation, value))
                {
                    CalculateHalfYearlyRate();
                }
            }
        }

        /// <summary>
        /// Can be set on its own, so a user edit stays until the annual rate changes again.
        /// </summary>
        public string HalfYearlyRateOfDepreciation
        {
            get => _halfYearlyRateOfDepreciation;
            set => setProperty(ref _halfYearlyRateOfDepreciation, value);
        }

        public string OpeningBalance
        {
            get => _openingBalance;
            set => setProperty(ref _openingBalance, value);
        }

        public string CompaniesActRateOfDepreciation
        {
            get => _companiesActRateOfDepreciation;
            set => setProperty(ref _companiesActRateOfDepreciation, value);
        }

        /// <summary>
        /// The setter is private; the command is built at the end of the constructor.
        /// </summary>
        public ICommand OkCommand { get; private set; }
        public event EventHandler CloseRequested;

        public FrmRateOfDepreciationViewModel()
        {
            // Initialize TopBarMenu
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>()
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText = "Rate of Depreciation",
                    UsedForListing = false,
                    StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(backCommandExecute)
                }
            };

            // Initialize default values
            AnnualRateOfDepreciation = "0.00";
            // Already "0.00" from the recalculation triggered on the line above, so this
            // assignment raises no change event.
            HalfYearlyRateOfDepreciation = "0.00";
            OpeningBalance = "0.00";
            CompaniesActRateOfDepreciation = "0.00";

            // canExecuteOk always returns true, so the button never disables itself; all checking
            // happens in ValidateAll when OK runs.
            OkCommand = new RelayCommand(okCommandExecute, canExecuteOk);
        }

        private void backCommandExecute(object obj)
        {
            // When the parameter is not a DependencyObject, nothing navigates or closes, but
            // CloseRequested below is still raised.
            if (obj is DependencyObject element)
            {
                NavigationService navigationService = NavigationService.GetNavigationService(element);
                if (navigationService != null && navigationService.CanGoBack)
                {
                    navigationService.GoBack();
                }
                else
                {
                    Window parentWindow = Window.GetWindow(element);
                    parentWindow?.Close();
                }
            }
            // Raised after any navigation or close, so a listening host gets the event even when
            // this method has already closed the window.
            CloseRequested?.Invoke(this, EventArgs.Empty);
        }

        private void okCommandExecute(object obj)
        {
            // Validate all fields before proceeding
            if (!ValidateAll())
            {
                return;
            }

            // Shown only after every field has passed validation; this method itself stores
            // nothing.
            MessageBox.Show("Rate of Depreciation saved successfully!", "Success", MessageBoxButton.OK, MessageBoxImage.Information);

            if (obj is DependencyObject element)
            {
                NavigationService navigationService = NavigationService.GetNavigationService(element);
                if (navigationService != null && navigationService.CanGoBack)
                {
                    navigationService.GoBack();
                }
                else
                {
                    Window parentWindow = Window.GetWindow(element);
                    parentWindow?.Close();
                }
            }
            CloseRequested?.Invoke(this, EventArgs.Empty);
        }

        private bool canExecuteOk(object obj)
        {
            return true;
        }

        private void CalculateHalfYearlyRate()
        {
            // For example, "15" gives 7.5, which is stored as "7.50". Unparsable text such as
            // "abc" leaves the half-yearly value as it was. decimal.TryParse follows the current
            // culture.
            if (decimal.TryParse(_annualRateOfDepreciation, out decimal annualRate))
            {
                decimal halfYearlyRate = annualRate / 2.00m;
                HalfYearlyRateOfDepreciation = halfYearlyRate.ToString("F2");
            }
        }

        /// <summary>
        /// Validates all form fields before saving
        /// </summary>
        private bool ValidateAll()
        {
            // The order decides which message appears: annual rate, half-yearly rate, opening
            // balance, then the Companies Act rate. Only the first failing field is reported.
            if (!ValidateRate(AnnualRateOfDepreciation, "Annual Rate of Depreciation")) return false;
            if (!ValidateRate(HalfYearlyRateOfDepreciation, "Half Yearly Rate of Depreciation")) return false;
            if (!ValidateDecimal(OpeningBalance, "Opening Balance")) return false;
            if (!ValidateRate(CompaniesActRateOfDepreciation, "Rate of Depreciation (Companies Act)")) return false;
            
            return true;
        }

        /// <summary>
        /// Validates a rate/percentage field (0-100 range)
        /// </summary>
        private bool ValidateRate(string value, string fieldName)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                MessageBox.Show($"{fieldName} cannot be empty.", "Validation Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }

            if (!decimal.TryParse(value, out decimal parsed))
            {
                MessageBox.Show($"{fieldName} must be a valid number.", "Validation Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }

            // Both bounds are inclusive, so "0" and "100" pass while "100.01" and "-1" fail.
            if (parsed < 0m || parsed > 100m)
            {
                MessageBox.Show($"{fieldName} must be between 0 and 100.", "Validation Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Validates a decimal field (must be non-negative)
        /// </summary>
        private bool ValidateDecimal(string value, string fieldName)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                MessageBox.Show($"{fieldName} cannot be empty.", "Validation Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }

            if (!decimal.TryParse(value, out decimal parsed))
            {
                MessageBox.Show($"{fieldName} must be a valid number.", "Validation Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }

            // The opening balance has no upper limit, only the non-negative rule, so "0" passes.
            if (parsed < 0m)
            {
                MessageBox.Show($"{fieldName} cannot be negative.", "Validation Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }

            return true;
        }
        #region PropertyChanged Event
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void onPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected bool setProperty<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            // EqualityComparer<T>.Default compares value types without boxing and handles null
            // strings. An equal value is neither stored nor announced, and the false result tells
            // callers such as the annual rate setter to skip recalculation.
            if (EqualityComparer<T>.Default.Equals(field,value))
            {
                return false;
            }
            field = value;
            onPropertyChanged(propertyName);
            return true;
        }
        #endregion
    }
}
