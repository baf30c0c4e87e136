/*
 * Edits a set of printer command strings, one for each public writable text property from
 * Initialize to Command3, and keeps them in the hardware configuration returned by
 * PrintingService. The constructor blanks every field and then overlays the values found in the
 * saved printerCommands dictionary, matching its keys to property names through reflection. Load
 * Default fills the fields with a fixed set of comma-separated numeric codes without saving. Save
 * reads the current hardware configuration, replaces only its printerCommands entry with the
 * current field values, writes it back and reports success or failure in a popup.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using Presentation.Commands;
using Presentation.Helpers;

namespace Presentation.ViewModels
{
    public class PrinterCommandsViewModel : INotifyPropertyChanged, IDataErrorInfo
    {
        #region Properties

        // Top Menu
        public TopBarMenuMasterViewModel TopMenu { get; set; }

        // Printer Command Properties
        private string _initialize;
        /// <summary>
        /// Each command is free text exactly as typed, such as "27,64"; nothing here parses or
        /// checks the comma-separated numbers.
        /// </summary>
        public string Initialize
        {
            get => _initialize;
            set
            {
                _initialize = value;
                onPropertyChanged(nameof(Initialize));
            }
        }

        private string _eject;
        public string Eject
        {
            get => _eject;
            set
            {
                _eject = value;
                onPropertyChanged(nameof(Eject));
            }
        }

        private string _cpi10;
        public string CPI10
        {
            get => _cpi10;
            set
            {
                _cpi10 = value;
                onPropertyChanged(nameof(CPI10));
            }
        }

        private string _cpi12;
        public string CPI12
        {
            get => _cpi12;
            set
            {
                _cpi12 = value;
                onPropertyChanged(nameof(CPI12));
            }
        }

        private string _doubleWidthON;
        public string DoubleWidthON
        {
            get => _doubleWidthON;
            set
            {
                _doubleWidthON = value;
                onPropertyChanged(nameof(DoubleWidthON));
            }
        }

        private string _doubleWidthOFF;
        public string DoubleWidthOFF
        {
            get => _doubleWidthOFF;
            set
            {
                _doubleWidthOFF = value;
                onPropertyChanged(nameof(DoubleWidthOFF));
            }
        }

        private string _boldON;
        public string BoldON
        {
            get => _boldON;
            set
            {
                _boldON = value;
                onPropertyChanged(nameof(BoldON));
            }
        }

        private string _boldOFF;
        public string BoldOFF
        {
            get => _boldOFF;
            set
            {
                _boldOFF = value;
                onPropertyChanged(nameof(BoldOFF));
            }
        }

        private string _doubleStrikeON;
        public string DoubleStrikeON
        {
            get => _doubleStrikeON;
            set
            {
                _doubleStrikeON = value;
                onPropertyChanged(nameof(DoubleStrikeON));
            }
        }

        private string _doubleStrikeOFF;
        public string DoubleStrikeOFF
        {
            get => _doubleStrikeOFF;
            set
            {
                _doubleStrikeOFF = value;
                onPropertyChanged(nameof(DoubleStrikeOFF));
            }
        }

        private string _underLineON;
        public string UnderLineON
        {
            get => _underLineON;
            set
            {
                _underLineON = value;
                onPropertyChanged(nameof(UnderLineON));
            }
        }

        private string _underLineOFF;
        public string UnderLineOFF
        {
            get => _underLineOFF;
            set
            {
                _underLineOFF = value;
                onPropertyChanged(nameof(UnderLineOFF));
            }
        }

        private string _condensedON;
        public string CondensedON
        {
            get => _condensedON;
            set
            {
                _condensedON = value;
                onPropertyChanged(nameof(CondensedON));
            }
        }

        private string _condensedOFF;
        public string CondensedOFF
        {
            get => _condensedOFF;
            set
            {
                _condensedOFF = value;
                onPropertyChanged(nameof(CondensedOFF));
            }
        }

        private string _pageLength11Inch;
        public string PageLength11Inch
        {
            get => _pageLength11Inch;
            set
            {
                _pageLength11Inch = value;
                onPropertyChanged(nameof(PageLength11Inch));
            }
        }

        private string _pageLength12Inch;
        public string PageLength12Inch
        {
            get => _pageLength12Inch;
            set
            {
                _pageLength12Inch = value;
                onPropertyChanged(nameof(PageLength12Inch));
            }
        }

        private string _italicON;
        public string ItalicON
        {
            get => _italicON;
            set
            {
                _italicON = value;
                onPropertyChanged(nameof(ItalicON));
            }
        }

        private string _italicOFF;
        public string ItalicOFF
        {
            get => _italicOFF;
            set
            {
                _italicOFF = value;
                onPropertyChanged(nameof(ItalicOFF));
            }
        }

        private string _paperCutFull;
        public string PaperCutFull
        {
            get => _paperCutFull;
            set
            {
                _paperCutFull = value;
                onPropertyChanged(nameof(PaperCutFull));
            }
        }

        private string _paperCutSemi;
        public string PaperCutSemi
        {
            get => _paperCutSemi;
            set
            {
                _paperCutSemi = value;
                onPropertyChanged(nameof(PaperCutSemi));
            }
        }

        private string _openCashDrawer;
        public string OpenCashDrawer
        {
            get => _openCashDrawer;
            set
            {
                _openCashDrawer = value;
                onPropertyChanged(nameof(OpenCashDrawer));
            }
        }

        /// <summary>
        /// Command1 to Command3 belong to the same reflected set, so they are saved and loaded
        /// exactly like the named commands.
        /// </summary>
        private string _command1;
        public string Command1
        {
            get => _command1;
            set
            {
                _command1 = value;
                onPropertyChanged(nameof(Command1));
            }
        }

        private string _command2;
        public string Command2
        {
            get => _command2;
            set
            {
                _command2 = value;
                onPropertyChanged(nameof(Command2));
            }
        }

        private string _command3;
        public string Command3
        {
            get => _command3;
            set
            {
                _command3 = value;
                onPropertyChanged(nameof(Command3));
            }
        }

        // Commands
        public ICommand LoadDefaultCommand { get; }
        public ICommand SaveCommand { get; }

        #endregion

        #region Constructor
        /// <summary>
        /// Order matters here. The fields are blanked first, so a key missing from the saved
        /// dictionary leaves an empty string instead of null. The saved values are then applied
        /// before the commands are created.
        /// </summary>
        public PrinterCommandsViewModel()
        {
            // Initialize with empty values
            Initialize = "";
            Eject = "";
            CPI10 = "";
            CPI12 = "";
            DoubleWidthON = "";
            DoubleWidthOFF = "";
            BoldON = "";
            BoldOFF = "";
            DoubleStrikeON = "";
            DoubleStrikeOFF = "";
            UnderLineON = "";
            UnderLineOFF = "";
            CondensedON = "";
            CondensedOFF = "";
            PageLength11Inch = "";
            PageLength12Inch = "";
            ItalicON = "";
            ItalicOFF = "";
            PaperCutFull = "";
            PaperCutSemi = "";
            OpenCashDrawer = "";
            Command1 = "";
            Command2 = "";
            Command3 = "";

            // The commands kept with the hardware configuration come back when the page opens again.
            var saved = new Controller.Printing.Services.PrintingService().getHardwareConfig().printerCommands;
            // A null dictionary leaves every field empty. Otherwise each field whose name is a key
            // takes that value, so a saved "BoldON" entry fills BoldON; unknown keys are ignored
            // and a null value becomes "". The set comes from reflection and admits only public
            // writable string properties. That leaves out TopMenu, the two commands, the read-only
            // Error and the get-only indexer, giving the 24 command fields. A new public settable
            // string property joins automatically, and renaming one changes its key, so a value
            // saved under the old name no longer loads.
            if (saved != null)
                foreach (var p in commandFields)
                    if (saved.TryGetValue(p.Name, out string value)) p.SetValue(this, value ?? "");

            // Initialize Top Menu
            initializeTopMenu();

            // Initialize Commands
            LoadDefaultCommand = new RelayCommand(executeLoadDefault);
            SaveCommand = new RelayCommand(executeSave);
        }
        #endregion

        #region Methods

        /// <summary>
        /// Initialize the top menu
        /// </summary>
        private void initializeTopMenu()
        {
            // TopMenu is a single object here, not a collection, and it is filled in through its
            // properties; the property raises no PropertyChanged when reassigned.
            TopMenu = new TopBarMenuMasterViewModel();
            TopMenu.TitleText = "Printer Configuration";
            TopMenu.BackCommand = new RelayCommand(executeBackCommand);
            TopMenu.BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png");
            TopMenu.StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png");
            TopMenu.SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png");

            // Export buttons
            TopMenu.Export1Source = ImageLoader.LoadImage("Assets/Icons/Red_Color_Icons/mail.png");
            TopMenu.Export2Source = ImageLoader.LoadImage("Assets/Icons/Blue_Color_Icons/printer.png");
            TopMenu.Export3Source = ImageLoader.LoadImage("Assets/Icons/Green_Color_Icons/download.png");
        }

        /// <summary>
        /// Execute back command
        /// </summary>
        private void executeBackCommand(object obj)
        {
            // Only a DependencyObject parameter is handled; anything else, null included, does
            // nothing.
            if (obj is DependencyObject element)
            {
                var navigationService = System.Windows.Navigation.NavigationService.GetNavigationService(element);
                // GoBack throws when there is no back entry, hence the CanGoBack check; otherwise
                // the window that hosts the element is closed, if there is one.
                if (navigationService != null && navigationService.CanGoBack)
                {
                    navigationService.GoBack();
                    return;
                }
                var window = Window.GetWindow(element);
                window?.Close();
            }
        }

        /// <summary>
        /// Execute Load Default command
        /// </summary>
        private void executeLoadDefault(object parameter)
        {
            // Default values: (typical ESC/P commands)
            Initialize = "27,64";
            // Every field is overwritten in turn and each raises PropertyChanged; nothing reaches
            // the configuration until Save runs, so leaving the page discards these defaults.
            Eject = "12";
            CPI10 = "27,80";
            CPI12 = "27,77";
            DoubleWidthON = "27,87,1";
            DoubleWidthOFF = "27,87,0";
            BoldON = "27,71";
            BoldOFF = "27,72";
            DoubleStrikeON = "27,69";
            DoubleStrikeOFF = "27,70";
            UnderLineON = "27,45,1";
            UnderLineOFF = "27,45,0";
            CondensedON = "27,15";
            CondensedOFF = "18";
            PageLength11Inch = "27,67,00,11";
            PageLength12Inch = "27,67,00,12";
            // ItalicON and ItalicOFF get no default and are set to empty, as are Command1 to
            // Command3 below, so loading defaults also clears any custom commands typed into those
            // fields.
            ItalicON = "";
            ItalicOFF = "";
            PaperCutFull = "27,105";
            PaperCutSemi = "27,109";
            OpenCashDrawer = "27,112,0,25,250";
            Command1 = "";
            Command2 = "";
            Command3 = "";
        }

        /// <summary>
        /// Execute Save command
        /// </summary>
        private void executeSave(object parameter)
        {
            // The commands are kept with the printer (hardware) configuration, its other values as they are saved.
            var printingService = new Controller.Printing.Services.PrintingService();
            // A new PrintingService reads the configuration at save time, so the other hardware
            // settings are written back as that read returned them, not as they were when the page
            // opened.
            var config = printingService.getHardwareConfig();
            // Builds one entry per reflected property, mapping its name to its current text; after
            // Load Default, for example, "Eject" maps to "12". Property names are unique, so
            // ToDictionary cannot meet a duplicate key. The whole printerCommands dictionary is
            // replaced, so keys that match no current property are dropped.
            config.printerCommands = commandFields.ToDictionary(p => p.Name, p => (string)p.GetValue(this));
            // The bool from saveHardwareConfig picks the popup; the fields keep their values
            // either way, so a failed save can be tried again.
            if (printingService.saveHardwareConfig(config))
                Services.PopupService.Instance.ShowSuccess("Success", "Printer Commands saved successfully!");
            else
                Services.PopupService.Instance.ShowError("Error", "Failed to save Printer Commands.");
        }

        /// <summary>The command fields of the page (Initialize .. Command3), kept under their names.</summary>
        private static IEnumerable<PropertyInfo> commandFields
            => typeof(PrinterCommandsViewModel).GetProperties().Where(p => p.PropertyType == typeof(string) && p.CanWrite);
        #endregion

        #region PropertyChanged Event
        /// <summary>
        /// The reflection-based SetValue calls in the constructor also go through the setters, so
        /// every field change, whether restored or typed, raises this event.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        protected void onPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        #region IDataErrorInfo Implementation
        /// <summary>
        /// No validation: Error and the indexer both return null, so bound text boxes never show a
        /// data error and any text, "" included, is accepted and saved.
        /// </summary>
        public string Error => null;

        public string this[string columnName]
        {
            get
            {
                return null;
            }
        }
        #endregion
    }
}
