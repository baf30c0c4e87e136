/*
 * Backs a form that shows an HSN description and three portal status strings. The constructor
 * fills them in and builds a one-entry top bar. The search command only shows an information box.
 * The back command steps back in the navigation history when it can, and otherwise closes the
 * window that holds the control it was given. Validation is stubbed out, so bound fields never
 * report an error.
 */
using Presentation.Commands;
using Presentation.Helpers;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Navigation;

namespace Presentation.ViewModels
{
    public class FrmItemHSNCodeViewModel : INotifyPropertyChanged, IDataErrorInfo
    {
        public event PropertyChangedEventHandler? PropertyChanged;

        /// <summary>
        /// The name passed must match the property's name exactly, or bindings to that property
        /// will not refresh.
        /// </summary>
        private void onPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this,
                new PropertyChangedEventArgs(propertyName));
        }

        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

        /// <summary>
        /// The null-forgiving initializer only silences the nullable warning; the constructor
        /// assigns a real value before anyone can read it.
        /// </summary>
        private string description = null!;
        public string Description
        {
            get => description;
            set
            {
                description = value;
                onPropertyChanged("Description");
            }
        }

        private string? statusOnEwayBillPortal;
        public string? StatusOnEwayBillPortal
        {
            get => statusOnEwayBillPortal;
            set
            {
                statusOnEwayBillPortal = value;
                onPropertyChanged("StatusOnEwayBillPortal");
            }
        }

        private string? statusOnEInvoicePortal;
        public string? StatusOnEInvoicePortal
        {
            get => statusOnEInvoicePortal;
            set
            {
                statusOnEInvoicePortal = value;
                onPropertyChanged("StatusOnEInvoicePortal");
            }
        }

        private string? statusOnGSTPortal;
        public string? StatusOnGSTPortal
        {
            get => statusOnGSTPortal;
            set
            {
                statusOnGSTPortal = value;
                onPropertyChanged("StatusOnGSTPortal");
            }
        }

        public ICommand SearchHSNSACCommand { get; }

        /// <summary>
        /// Values are set through the properties, but nothing can have subscribed to
        /// PropertyChanged yet, so these notifications reach no handler.
        /// </summary>
        public FrmItemHSNCodeViewModel()
        {
            Description = "XXXX XXXXX XXXXX XXXXXXXX";
            StatusOnEwayBillPortal = "Valid";
            StatusOnEInvoicePortal = "Invalid";
            StatusOnGSTPortal = "Valid";

            SearchHSNSACCommand = new RelayCommand(executeSearchHSNSACCommand);

            // The single top-bar entry routes its back button to this view model's
            // executeBackCommand.
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel()
                {
                    TitleText = "Validate HSN Details",
                    UsedForListing = false,
                    StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(executeBackCommand)
                }
            };
        }

        /// <summary>
        /// Any exception from showing the first box is caught and reported in a second,
        /// error-styled box.
        /// </summary>
        private void executeSearchHSNSACCommand(object? obj)
        {
            try
            {
                MessageBox.Show("Search HSN/SAC selected.", "Info", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// The command parameter must be a DependencyObject inside the view; any other value,
        /// including null, does nothing. If the element sits in a navigation host with history, the
        /// host goes back. Otherwise the window that contains the element is closed.
        /// </summary>
        private void executeBackCommand(object? obj)
        {
            if (obj is DependencyObject depObj)
            {
                NavigationService? navService = NavigationService.GetNavigationService(depObj);
                if (navService != null && navService.CanGoBack)
                {
                    navService.GoBack();
                }
                else
                {
                    Window window = Window.GetWindow(depObj);
                    if (window != null)
                    {
                        window.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Returning null for both members tells WPF validation that no property has an error.
        /// </summary>
        public string? Error => null;
        public string? this[string columnName] => null;
    }
}
