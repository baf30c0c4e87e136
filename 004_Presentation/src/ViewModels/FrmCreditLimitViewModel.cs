/*
 * Backs a credit limit form with a set-limit flag and a maximum amount held as text, raising its
 * own PropertyChanged notifications through setProperty instead of a shared base. OK validates the
 * amount only when the flag is set, requiring it to parse as a decimal greater than zero. In popup
 * mode, a valid OK just raises CloseRequested. Otherwise it shows a success popup, then goes back
 * through the view's navigation service if possible, or closes the view's window unless that is
 * the main window, and raises CloseRequested. Back follows the same navigation path without any
 * validation. Both commands need the view passed as the command parameter to navigate or close a
 * window.
 */
using Presentation.Commands;
using Presentation.Helpers;
using Presentation.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Navigation;

namespace Presentation.ViewModels
{
    public class FrmCreditLimitViewModel : INotifyPropertyChanged
    {
        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

        private bool _wantToSetCreditLimit;
        public bool WantToSetCreditLimit
        {
            get => _wantToSetCreditLimit;
            set => setProperty(ref _wantToSetCreditLimit, value);
        }

        private string _maximumCreditAllowed;
        public string MaximumCreditAllowed
        {
            get => _maximumCreditAllowed;
            set => setProperty(ref _maximumCreditAllowed, value);
        }

        /// <summary>
        /// Set once in the constructor, because the setter is private.
        /// </summary>
        public ICommand OkCommand { get; private set; }

        public event EventHandler CloseRequested;

        // Flag to indicate if this is being used as popup or standalone
        public bool IsPopupMode { get; set; }

        public FrmCreditLimitViewModel()
        {
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText          = "Credit Limit",
                    UsedForListing     = false,
                    StarSource         = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource  = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource      = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand        = new RelayCommand(backCommandExecute)
                }
            };

            WantToSetCreditLimit = false;
            // The default of 0.00 would fail validation if the flag were turned on without
            // entering an amount.
            MaximumCreditAllowed = "0.00";

            OkCommand = new RelayCommand(okCommandExecute);
        }

        private void backCommandExecute(object obj)
        {
            // If the parameter is null or not a DependencyObject, navigation is skipped and only
            // CloseRequested is raised.
            var view = obj as DependencyObject;
            if (view != null)
            {
                var navigationService = System.Windows.Navigation.NavigationService.GetNavigationService(view);
                if (navigationService != null && navigationService.CanGoBack)
                {
                    // Returning here means CloseRequested is not raised when navigation goes back.
                    navigationService.GoBack();
                    return;
                }

                var window = Window.GetWindow(view);
                // The main window is never closed. If the view has no window, the null-conditional
                // call does nothing.
                if (window != Application.Current?.MainWindow) window?.Close();
            }

            CloseRequested?.Invoke(this, EventArgs.Empty);
        }

        private void okCommandExecute(object obj)
        {
            // Validate
            if (!ValidateAll())
                return;

            // Popup mode skips the success popup and all navigation, and leaves closing to the
            // CloseRequested subscriber.
            if (IsPopupMode)
            {
                // Popup mode — just close
                CloseRequested?.Invoke(this, EventArgs.Empty);
            }
            else
            {
                // Standalone or navigation mode — show success popup
                PopupService.Instance.ShowSuccess(
                    "Success",
                    "Credit Limit saved successfully!",
                    null);

                // Also navigate back or close
                var view = obj as DependencyObject;
                // The same back-or-close sequence as backCommandExecute, run after the success
                // popup.
                if (view != null)
                {
                    var navigationService = System.Windows.Navigation.NavigationService.GetNavigationService(view);
                    if (navigationService != null && navigationService.CanGoBack)
                    {
                        navigationService.GoBack();
                        return;
                    }
                    var window = Window.GetWindow(view);
                    if (window != Application.Current?.MainWindow) window?.Close();
                }
                CloseRequested?.Invoke(this, EventArgs.Empty);
            }
        }

        private bool ValidateAll()
        {
            // With the flag off, any text in the amount is accepted, including blanks and
            // non-numbers.
            if (WantToSetCreditLimit)
            {
                // Maximum Credit Allowed cannot be empty
                if (string.IsNullOrWhiteSpace(MaximumCreditAllowed))
                {
                    MessageBox.Show(
                        "Maximum Credit Allowed cannot be empty.",
                        "Validation Error",
                        MessageBoxButton.OK,
                        MessageBoxImage.Warning);
                    return false;
                }

                // Must be a valid number
                if (!decimal.TryParse(MaximumCreditAllowed, out decimal value))
                {
                    // decimal.TryParse uses the current culture, so "1,000.50" parses where the
                    // comma is the group separator, while "abc" fails.
                    MessageBox.Show(
                        "Maximum Credit Allowed must be a valid number.",
                        "Validation Error",
                        MessageBoxButton.OK,
                        MessageBoxImage.Warning);
                    return false;
                }

                // Cannot be negative
                if (value < 0)
                {
                    // For example, "-5" parses but is rejected here.
                    MessageBox.Show(
                        "Maximum Credit Allowed cannot be negative.",
                        "Validation Error",
                        MessageBoxButton.OK,
                        MessageBoxImage.Warning);
                    return false;
                }

                // Cannot be zero when credit limit is enabled
                if (value == 0)
                {
                    // "0" and "0.00" are both rejected, so an enabled limit must be strictly
                    // positive.
                    MessageBox.Show(
                        "Maximum Credit Allowed must be greater than 0 when Credit Limit is enabled.",
                        "Validation Error",
                        MessageBoxButton.OK,
                        MessageBoxImage.Warning);
                    return false;
                }
            }

            return true;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the calling property's name when none is passed.
        /// </summary>
        protected virtual void onPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected bool setProperty<T>(ref T field, T value,
            [CallerMemberName] string propertyName = null)
        {
            // Returns false and raises nothing when the value is unchanged, so bindings are
            // notified only on real changes.
            if (EqualityComparer<T>.Default.Equals(field, value)) return false;
            field = value;
            onPropertyChanged(propertyName);
            return true;
        }
    }
}
