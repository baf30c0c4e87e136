/*
 * Backs the event notification configuration screen. Its grid rows link an event, a condition and
 * users, alongside an on/off switch held as Y or N and a mobile number. The constructor loads the
 * saved EventNotiConfigDTO through MasterService and copies its switch and number; the view then
 * calls InitializeRows with a row count to build the grid from the saved rows. SaveCommand runs
 * validate, which shows its own message boxes, and then saveConfiguration writes a fresh DTO
 * through MasterService. The indexer gives the view a MobileNo error while notification is on and
 * the number is blank.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Controller.DTOs;
using Controller.Services;
using System.Windows;
using System.Windows.Input;
using Presentation.Commands;
using Presentation.Helpers;

namespace Presentation.ViewModels
{
    /// <summary>
    /// One grid row. Event, Condition and Users notify the view on change, while SN is set once
    /// when InitializeRows builds the row and does not notify.
    /// </summary>
    public class EventNotiConfigRowModel : INotifyPropertyChanged
    {
        private string _event;
        private string _condition;
        private string _users;

        public event PropertyChangedEventHandler PropertyChanged;
        private void onPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string name = "") =>
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));

        public int SN { get; set; }
        public string Event
        {
            get => _event;
            set { _event = value; onPropertyChanged(nameof(Event)); }
        }
        public string Condition
        {
            get => _condition;
            set { _condition = value; onPropertyChanged(nameof(Condition)); }
        }
        public string Users
        {
            get => _users;
            set { _users = value; onPropertyChanged(nameof(Users)); }
        }
    }

    public class FrmEventNotiConfigDetViewModel : INotifyPropertyChanged, System.ComponentModel.IDataErrorInfo
    {
        public event PropertyChangedEventHandler PropertyChanged;
        private void onPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string name = "") =>
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));

        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }
        public ObservableCollection<string> EventList { get; set; }
        public ObservableCollection<string> UserList { get; set; }
        public ObservableCollection<EventNotiConfigRowModel> Rows { get; set; }

        private bool _isBDEPEnabled;
        public ICommand SaveCommand { get; }

        public FrmEventNotiConfigDetViewModel()
        {
            initializeTopMenu();
            initializeEventList();
            initializeUserList();
            Rows = new ObservableCollection<EventNotiConfigRowModel>();
            SaveCommand = new RelayCommand(save, canSave);
            // Set before EnableEventNotification is assigned from the saved data, so a saved Y
            // passes the setter's BDEP check instead of being refused with a message box.
            IsBDEPEnabled = true;
            // The saved configuration (MasterService.saveEventNotiConfig); its rows fill InitializeRows.
            saved = new MasterService().loadEventNotiConfig();
            EnableEventNotification = saved.EnableEventNotification;
            MobileNo = saved.MobileNo;
        }

        /// <summary>
        /// Kept after construction because InitializeRows reads saved.Rows each time the grid is
        /// rebuilt.
        /// </summary>
        private readonly EventNotiConfigDTO saved;

        private void initializeTopMenu()
        {
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText = "Event Notification Configuration",
                    UsedForListing = false,
                    StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(backCommandExecute)
                }
            };
        }
        
        /// <summary>
        /// The argument is expected to be an element in the view. It navigates back when the
        /// element's NavigationService can; otherwise it closes the containing window. Anything
        /// that is not a DependencyObject does nothing.
        /// </summary>
        private void backCommandExecute(object obj)
        {
            if (obj is DependencyObject dep)
            {
                var nav = System.Windows.Navigation.NavigationService.GetNavigationService(dep);
                if (nav != null && nav.CanGoBack) { nav.GoBack(); return; }
                var window = System.Windows.Window.GetWindow(dep);
                if (window != null) window.Close();
            }
        }

        private void initializeEventList()
        {
            EventList = new ObservableCollection<string>
            {
                "Company Log-in",
                "Company Log-out",
                "Switch Users",
                "Add Master",
                "Modify Master",
                "Delete Master",
                "Add Voucher",
                "Modify Voucher",
                "Delete Voucher"
            };
        }

        private void initializeUserList()
        {
            UserList = new ObservableCollection<string>
            {
                "All Users",
                "All Users except Super User"
            };
        }

        /// <summary>
        /// Clears and rebuilds the grid with count rows numbered from 1, the saved rows first and blank
        /// ones after. Zero or a negative count leaves it empty.
        /// </summary>
        public void InitializeRows(int count)
        {
            Rows.Clear();
            for (int i = 0; i < count; i++)
            {
                // Rows beyond the saved count are blank, and a count smaller than the saved count
                // leaves the extra saved rows out of the grid.
                EventNotiRowDTO row = i < saved.Rows.Count ? saved.Rows[i] : null;
                Rows.Add(new EventNotiConfigRowModel
                {
                    SN = i + 1,
                    Event = row?.Event ?? string.Empty,
                    Condition = row?.Condition ?? string.Empty,
                    Users = row?.Users ?? string.Empty
                });
            }
        }

        public bool IsBDEPEnabled
        {
            get => _isBDEPEnabled;
            set { _isBDEPEnabled = value; onPropertyChanged(nameof(IsBDEPEnabled)); }
        }

        private string _enableEventNotification = "N";
        public string EnableEventNotification 
        {
            get => _enableEventNotification;
            set 
            {
                // Switching on while IsBDEPEnabled is false is refused with a warning. The value
                // stays as it was, and PropertyChanged is still raised so the bound control reads
                // the old value back. Any other value, including N, is stored as given.
                if (value == "Y" && !IsBDEPEnabled)
                {
                    MessageBox.Show("Please enable BDEP option also.", "Validation Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                    onPropertyChanged(nameof(EnableEventNotification));
                    return;
                }
                _enableEventNotification = value; 
                onPropertyChanged(nameof(EnableEventNotification)); 
            }
        }

        private string _mobileNo;
        public string MobileNo 
        { 
            get => _mobileNo; 
            set { _mobileNo = value; onPropertyChanged(nameof(MobileNo)); } 
        }

        private bool canSave(object parameter)
        {
            // Always true, so the Save command is never disabled and validate is the only gate.
            return true;
        }

        private void save(object parameter)
        {
            // validate shows its own message, so a false result just stops here. An exception from
            // saving is reported with its message and is not rethrown.
            if (!validate()) return;

            try
            {
                saveConfiguration();
                MessageBox.Show("Configuration saved successfully!", "Success", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Failed to save configuration: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private bool validate()
        {
            // Repeats the setter's rule because IsBDEPEnabled has a public setter and can be
            // turned off after Y is stored.
            if (EnableEventNotification == "Y" && !IsBDEPEnabled) 
            {
                MessageBox.Show("Please enable BDEP option also.", "Validation Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }
            
            if (EnableEventNotification == "Y" && string.IsNullOrWhiteSpace(MobileNo))
            {
                MessageBox.Show("Please specify a valid Mobile No.", "Validation Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }

            for (int i = 0; i < Rows.Count; i++)
            {
                var row = Rows[i];
                // Only rows with an event are checked, so a row holding only a condition or users
                // passes here and saveConfiguration still keeps it. Row numbers in the messages
                // are i+1, matching SN.
                if (!string.IsNullOrWhiteSpace(row.Event) || 
                    !string.IsNullOrWhiteSpace(row.Condition) || 
                    !string.IsNullOrWhiteSpace(row.Users))
                {
                    if (!string.IsNullOrWhiteSpace(row.Event))
                    {
                        if (isEventRequiringCondition(row.Event) && string.IsNullOrWhiteSpace(row.Condition))
                        {
                            MessageBox.Show($"Please specify valid Master/Voucher types at Row No.: '{i+1}'", "Validation Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                            return false;
                        }
                        
                        if (string.IsNullOrWhiteSpace(row.Users))
                        {
                            MessageBox.Show($"Please specify valid User Names at Row No.: '{i+1}'", "Validation Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                            return false;
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// The six master and voucher events need a condition; log-in, log-out and switch users
        /// need only users.
        /// </summary>
        private bool isEventRequiringCondition(string eventName)
        {
            return eventName == "Add Master" || eventName == "Modify Master" || eventName == "Delete Master" ||
                   eventName == "Add Voucher" || eventName == "Modify Voucher" || eventName == "Delete Voucher";
        }

        /// <summary>
        /// Keeps the switch, the mobile number and the rows holding an event, a condition or users.
        /// </summary>
        private void saveConfiguration()
        {
            // A new MasterService is created for each save, as for the load in the constructor.
            // The blank-row filter keeps the same rows that validate treats as filled.
            new MasterService().saveEventNotiConfig(new EventNotiConfigDTO
            {
                EnableEventNotification = EnableEventNotification,
                MobileNo = MobileNo,
                Rows = Rows.Where(r => !string.IsNullOrWhiteSpace(r.Event) || !string.IsNullOrWhiteSpace(r.Condition) || !string.IsNullOrWhiteSpace(r.Users))
                    .Select(r => new EventNotiRowDTO { Event = r.Event, Condition = r.Condition, Users = r.Users }).ToList()
            });
        }

        public string Error => string.Empty;
        /// <summary>
        /// Only the MobileNo column can report an error, and only while notification is Y and the
        /// number is blank. An empty string means valid, and Error is always empty.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                string msg = string.Empty;
                if (columnName == "MobileNo")
                {
                    if (EnableEventNotification == "Y" && string.IsNullOrWhiteSpace(MobileNo))
                        msg = "Mobile No. is required.";
                }
                return msg;
            }
        }
    }
}
