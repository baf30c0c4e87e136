/*
 * Backs a printer-settings form. The constructor builds the top bar, the Print command, the fixed
 * dropdown choices and blank defaults, then passes itself to PageSetupValues.Load with the report
 * id and optional format name. Edits go through setProperty, which notifies only on a real change.
 * The IDataErrorInfo indexer checks each required field for the view, and executePrint reruns the
 * same checks through validateAll before handing itself to PageSetupValues.Save. Back goes to the
 * previous page when the navigation journal allows it and otherwise closes the host window.
 */
using Presentation.Commands;
using Presentation.Helpers;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Navigation;

namespace Presentation.ViewModels
{
  public class FrmPrinterSettingsViewModel : INotifyPropertyChanged , IDataErrorInfo
    {
        // ====================================================
        // FIELDS
        // ====================================================
        private TopBarMenuMasterViewModel _topMenu;
        private string _printerDriver;
        private string _printerStyle;
        /// <summary>
        /// The number of copies is kept as text, so whatever the user typed is stored; it is parsed
        /// only inside the indexer, never in the setter.
        /// </summary>
        private string _noOfCopies;
        private string _dos;
        private string _spoolFile;
        /// <summary>
        /// Both values are fixed at construction and passed unchanged to Load and to Save, so the
        /// settings are read and written for the same report and format.
        /// </summary>
        private readonly int _repId;
        private readonly string _formatName;

        // ====================================================
        // CONSTRUCTOR
        // ====================================================
        /// <summary>The printer choice is kept in the page setup of the report repId (of its format formatName when given).</summary>
        public FrmPrinterSettingsViewModel(int repId, string formatName = null)
        {
            _repId = repId;
            _formatName = formatName;
            // TopBar
            _topMenu = new TopBarMenuMasterViewModel
            {
                TitleText = "Printer Settings",
                UsedForListing = false,
                BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                BackCommand = new RelayCommand(backCmdExecute)
            };

            // canExecutePrint returns true, so the button stays enabled and invalid input is
            // caught inside executePrint instead.
            PrintCommand = new RelayCommand(executePrint, canExecutePrint);

            // Dropdown lists
            initializeLists();

            // Default values
            initializeDefaults();
            // Load runs after initializeDefaults, so anything it assigns replaces the blank
            // defaults; in the reverse order the defaults would overwrite the loaded settings.
            PageSetupValues.Load(this, _repId, _formatName);
        }

        // ====================================================
        // PROPERTIES
        // ====================================================
        public TopBarMenuMasterViewModel TopMenu
        {
            get => _topMenu;
            set => setProperty(ref _topMenu, value);
        }

        public string PrinterDriver
        {
            get => _printerDriver;
            set => setProperty(ref _printerDriver, value);
        }

        public string PrinterStyle
        {
            get => _printerStyle;
            set => setProperty(ref _printerStyle, value);
        }

        public string NoOfCopies
        {
            get => _noOfCopies;
            set => setProperty(ref _noOfCopies, value);
        }

        public string DOS
        {
            get => _dos;
            set => setProperty(ref _dos, value);
        }

        public string SpoolFile
        {
            get => _spoolFile;
            set => setProperty(ref _spoolFile, value);
        }

        // ✅ Dropdown Collections — XAML bind ke liye
        public ObservableCollection<string> PrinterDriverList { get; set; }
        public ObservableCollection<string> PrinterStyleList { get; set; }
        public ObservableCollection<string> DOSList { get; set; }

        // ====================================================
        // COMMANDS
        // ====================================================
        public ICommand PrintCommand { get; }

        // ====================================================
        // COMMAND HANDLERS
        // ====================================================
        private void executePrint(object obj)
        {
            // ✅ Validation check first
            if (!validateAll())
            {
                // Any failing required field stops here, before anything is saved.
                MessageBox.Show(
                    "Please fill all required fields correctly.",
                    "Validation Error",
                    MessageBoxButton.OK,
                    MessageBoxImage.Warning);
                return;
            }

            // Save receives the whole view model along with the same report id and format name
            // that Load used.
            PageSetupValues.Save(this, _repId, _formatName);
            MessageBox.Show(
                "Printer settings saved successfully!",
                "Print",
                MessageBoxButton.OK,
                MessageBoxImage.Information);
        }

        private bool canExecutePrint(object obj)
        {
            // Print button always enabled
            return true;
        }

        private void backCmdExecute(object obj)
        {
            // A parameter that is not a DependencyObject, including null, makes Back do nothing.
            if (obj is DependencyObject dep)
            {
                var nav = NavigationService.GetNavigationService(dep);
                // The journal is tried first. The containing window is closed only when there is
                // no navigation service or no earlier page to return to.
                if (nav != null && nav.CanGoBack)
                {
                    nav.GoBack();
                    return;
                }

                var window = Window.GetWindow(dep);
                window?.Close();
            }
        }

        // ====================================================
        // INITIALIZE DROPDOWN LISTS
        // ====================================================
        private void initializeLists()
        {
            PrinterDriverList = new ObservableCollection<string>
            {
                "Default",
                "HP LaserJet",
                "Epson",
                "Canon",
                "Brother"
            };

            PrinterStyleList = new ObservableCollection<string>
            {
                "Portrait",
                "Landscape",
                "Auto"
            };

            DOSList = new ObservableCollection<string>
            {
                "Yes",
                "No"
            };
        }

        private void initializeDefaults()
        {
            // Defaults are written straight to the backing fields, bypassing setProperty, so no
            // PropertyChanged is raised while the object is still being built.
            _noOfCopies = "1";
            _spoolFile = string.Empty;
            _printerDriver = string.Empty; // Default mein kuch select nahi hoga
            _printerStyle = string.Empty;
            _dos = string.Empty;
        }

        // ====================================================
        // VALIDATION
        // ====================================================
        public string Error => null;

        /// <summary>
        /// Returns the error text for one property, or null when it passes. The view asks per bound
        /// field and validateAll asks for the four required ones; any name not handled, SpoolFile
        /// included, falls through to null.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                string result = null;

                switch (columnName)
                {
                    case nameof(PrinterDriver):
                        if (string.IsNullOrWhiteSpace(PrinterDriver))
                            result = "Printer Driver is required.";
                        break;

                    case nameof(PrinterStyle):
                        if (string.IsNullOrWhiteSpace(PrinterStyle))
                            result = "Printer Style is required.";
                        break;

                    // Example: "12" passes. "0", "1000" and "abc" all get the range message, while
                    // blank or whitespace-only text gets the required message instead.
                    case nameof(NoOfCopies):
                        if (string.IsNullOrWhiteSpace(NoOfCopies))
                            result = "No. of Copies is required.";
                        else if (!int.TryParse(NoOfCopies, out int copies) || copies < 1 || copies > 999)
                            result = "Please enter a valid number of copies (1-999).";
                        break;

                    case nameof(DOS):
                        if (string.IsNullOrWhiteSpace(DOS))
                            result = "DOS selection is required.";
                        break;

                        // SpoolFile mein validation nahi — optional hai
                }

                return result;
            }
        }

        /// <summary>
        /// True only when the indexer reports no error for any of the four required properties.
        /// </summary>
        private bool validateAll()
        {
            // ✅ SpoolFile ko skip karo — optional field hai
            // isliye yahan check nahi karna SpoolFile ka

            return string.IsNullOrEmpty(this[nameof(PrinterDriver)]) &&
                   string.IsNullOrEmpty(this[nameof(PrinterStyle)]) &&
                   string.IsNullOrEmpty(this[nameof(NoOfCopies)]) &&
                   string.IsNullOrEmpty(this[nameof(DOS)]);
            // SpoolFile NOT included — optional hai
        }

        // ====================================================
        // INOTIFYPROPERTYCHANGED
        // ====================================================
        public event PropertyChangedEventHandler PropertyChanged;

        // ====================================================
        // NOTIFYPROPERTYCHANGED HELPERS
        // ====================================================
        private void onPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Compares with object.Equals, so a string with the same content counts as unchanged:
        /// nothing is stored, no event fires and false is returned. Otherwise it stores the value,
        /// raises PropertyChanged under the caller's name from CallerMemberName and returns true.
        /// </summary>
        private bool setProperty<T>(ref T storage, T value,
            [System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            if (Equals(storage, value)) return false;
            storage = value;
            onPropertyChanged(propertyName);
            return true;
        }
    }

}
