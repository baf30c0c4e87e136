/*
 * Backs a screen that edits which users may audit each voucher type and series. The constructor
 * fills fixed dropdown lists and loads saved rows through CompanyService, padded with blank rows.
 * It then builds the save command and a single top-bar entry. In popup mode it turns that entry's
 * settings button into a close button that raises RequestClose for the host. Saving maps every row
 * to a DTO, hands the rows to CompanyService and reports the outcome in a message box.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using Controller.DTOs;
using Controller.Services;
using Presentation.Commands;
using Presentation.Helpers;
using Presentation.ViewModels;

namespace Presentation.ViewModels
{
    public class VoucherAuditConfigurationViewModel : INotifyPropertyChanged
    {
        private int _mode;
        private bool _isPopupMode;

        /// <summary>
        /// The setter raises PropertyChanged even when the value is unchanged; the constructor
        /// writes the field directly, so no event fires during construction.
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

        
        /// <summary>
        /// Raised only by the popup close button; nothing here closes a window, so whoever hosts
        /// this view model must subscribe and do the closing.
        /// </summary>
        public event EventHandler RequestClose; 

        // 5 rows
        public ObservableCollection<AuditItemViewModel> AuditItems { get; set; }

        // Dropdown Options
        public ObservableCollection<string> VoucherTypeOptions { get; private set; }
        public ObservableCollection<string> VoucherSeriesOptions { get; private set; }
        public ObservableCollection<string> UserOptions { get; private set; }

        public VoucherAuditConfigurationViewModel(bool isPopupMode = false)
        {
            _isPopupMode = isPopupMode;
            loadDropDownData();
            initializeAuditItems();

            SaveCommand = new RelayCommand(_ => save(), _ => canSave());
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText = _mode == 1 ? "Voucher Audit Configuration" : "Voucher Audit Configuration",
                    UsedForListing = false,
                    StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png")
                }
            };
            
            // Must run after TopMenu is built, because configureForPopupMode edits TopMenu[0] in
            // place.
            if (isPopupMode)
            {
                configureForPopupMode();
            }
        }
        /// <summary>
        /// Clears the back and star images and reuses the settings slot with a close icon whose
        /// command raises RequestClose in place of its usual command.
        /// </summary>
        private void configureForPopupMode()
        {
            // Replace back button with close button
            TopMenu[0].BackCommandSource = null;
            TopMenu[0].StarSource = null;
            TopMenu[0].SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/x.png");
            TopMenu[0].ToggleSettingsCommand = new RelayCommand(_ => onBackClicked(), null); 
        }
        
        
        private void onBackClicked()
        {
            RequestClose?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// The option lists are fixed in code and assigned before the rows are built, so they are
        /// in place as soon as the view binds.
        /// </summary>
        private void loadDropDownData()
        {
            VoucherTypeOptions = new ObservableCollection<string>
            {
                "Sale", "Purchase", "Sale Return", "Purchase Return", "Receipt", "Payment", "Journal", "Contra"
            };

            VoucherSeriesOptions = new ObservableCollection<string>
            {
                "Main", "Cash", "Credit"
            };

            UserOptions = new ObservableCollection<string>
            {
                "Admin", "Manager", "Supervisor", "Accountant"
            };
        }

        private void initializeAuditItems()
        {
            // The saved rows come first; blank rows make up at least five.
            AuditItems = new ObservableCollection<AuditItemViewModel>();
            // Each call creates a new CompanyService and reads the saved configuration; the three
            // strings are copied into row view models, so later edits change only the rows and not
            // the loaded DTOs.
            foreach (VchAuditConfigDTO row in new CompanyService().loadVchAuditConfig())
                AuditItems.Add(new AuditItemViewModel { VoucherType = row.VoucherType, VoucherSeries = row.VoucherSeries, UsersWhoCanAudit = row.UsersWhoCanAudit });

            // Create 5 empty rows
            for (int i = AuditItems.Count; i < 5; i++)
            {
                // The loop starts at the current count, so the list is padded to five: two saved
                // rows get three blanks, and five or more saved rows get none.
                AuditItems.Add(new AuditItemViewModel
                {
                   
                });
            }
        }

        private bool canSave()
        {
            return true;
        }

        /// <summary>
        /// Every row, blank ones included, is sent as a DTO. When the service returns false it can
        /// set error through the reference, and that text is appended to the failure message. Any
        /// exception is caught and shown instead of propagating out of the command.
        /// </summary>
        private void save()
        {
            try
            {
                string error = "";
                // The rows naming a voucher type are kept; voucher audit is on while any is.
                if (new CompanyService().saveVchAuditConfig(AuditItems.Select(a => new VchAuditConfigDTO { VoucherType = a.VoucherType, VoucherSeries = a.VoucherSeries, UsersWhoCanAudit = a.UsersWhoCanAudit }), ref error))
                    MessageBox.Show("Voucher Audit Configuration Saved Successfully", "Success", MessageBoxButton.OK, MessageBoxImage.Information);
                else
                    MessageBox.Show("Voucher Audit Configuration not saved: " + error, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            catch (Exception ex)
            {
                MessageBox.Show("An error occurred: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        // === Commands & Properties ===
        public RelayCommand SaveCommand { get; }
        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; }
        public string TitleText { get; }

        // === Bindings ===
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged([CallerMemberName] string name = null) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        /// <summary>
        /// Returns false with no event when the value is equal by Equals; otherwise it stores the
        /// value and then notifies.
        /// </summary>
        protected bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            if (Equals(storage, value)) return false;
            storage = value;
            OnPropertyChanged(propertyName);
            return true;
        }

        // === Inner Data Model ===
        public class AuditItemViewModel : INotifyPropertyChanged
        {
            /// <summary>
            /// Each of the three setters raises PropertyChanged on every assignment, even when the
            /// value is unchanged.
            /// </summary>
            private string _voucherType;
            public string VoucherType { get => _voucherType; set { _voucherType = value; OnPropertyChanged(nameof(VoucherType)); } }

            private string _voucherSeries;
            public string VoucherSeries { get => _voucherSeries; set { _voucherSeries = value; OnPropertyChanged(nameof(VoucherSeries)); } }

            private string _usersWhoCanAudit;
            public string UsersWhoCanAudit { get => _usersWhoCanAudit; set { _usersWhoCanAudit = value; OnPropertyChanged(nameof(UsersWhoCanAudit)); } }

            public event PropertyChangedEventHandler PropertyChanged;
            protected void OnPropertyChanged([CallerMemberName] string name = null)
                => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
