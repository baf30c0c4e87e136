/*
 * Edits the label page setup: label counts per row and per sheet, spacing, printing style, format
 * and paper size, all held as strings for binding. The constructor first fills fixed defaults,
 * then lets PageSetupValues.Load overwrite them for the item-label report ID. Save writes the same
 * properties back through PageSetupValues.Save under that ID. The IDataErrorInfo indexer only
 * requires each field to be non-blank. Back either steps back through the page's navigation
 * history or closes the window that holds the element passed as the command parameter.
 */
using Presentation.Commands;
using Presentation.Helpers;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Navigation;

namespace Presentation.ViewModels
{
    public class Config_PRRep4ViewModel : INotifyPropertyChanged, IDataErrorInfo
    {
        /* ===================== INPC ===================== */
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName supplies the calling property's name, so each setter raises its own
        /// change without passing a string, and renaming a property keeps the notification correct.
        /// </summary>
        protected void onPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /* ===================== PROPERTIES ===================== */

        public TopBarMenuMasterViewModel TopMenu { get; set; }

        private string _noOfLabelsInOneRow;
        /// <summary>
        /// Numeric settings are kept as text, and the indexer only checks for blank values, so text
        /// such as "abc" raises no error there.
        /// </summary>
        public string NoOfLabelsInOneRow
        {
            get => _noOfLabelsInOneRow;
            set
            {
                _noOfLabelsInOneRow = value;
                onPropertyChanged();
            }
        }

        private string _spaceBetweenLabelsChar;
        public string SpaceBetweenLabelsChar
        {
            get => _spaceBetweenLabelsChar;
            set
            {
                _spaceBetweenLabelsChar = value;
                onPropertyChanged();
            }
        }

        private string _noOfLabelsInOneSheet;
        public string NoOfLabelsInOneSheet
        {
            get => _noOfLabelsInOneSheet;
            set
            {
                _noOfLabelsInOneSheet = value;
                onPropertyChanged();
            }
        }

        private string _spaceBetweenLabelsLines;
        public string SpaceBetweenLabelsLines
        {
            get => _spaceBetweenLabelsLines;
            set
            {
                _spaceBetweenLabelsLines = value;
                onPropertyChanged();
            }
        }

        private string _printingStyle;
        public string PrintingStyle
        {
            get => _printingStyle;
            set
            {
                _printingStyle = value;
                onPropertyChanged();
            }
        }

        private string _natureOfFormat;
        public string NatureOfFormat
        {
            get => _natureOfFormat;
            set
            {
                _natureOfFormat = value;
                onPropertyChanged();
            }
        }

        private string _paperSize;
        public string PaperSize
        {
            get => _paperSize;
            set
            {
                _paperSize = value;
                onPropertyChanged();
            }
        }

        /* ===================== COMMANDS ===================== */

        public ICommand SaveCommand { get; private set; }
        /* ===================== CONSTRUCTOR ===================== */

        public Config_PRRep4ViewModel()
        {
            initializeTopMenu();
            initializeCommands();
            initializeData();
            // Load must follow initializeData: the defaults are written first and then replaced by
            // whatever Load sets. In the reverse order, the defaults would overwrite the loaded
            // values.
            PageSetupValues.Load(this, PAGE_SETUP_REP_ID);
        }

        // The label page setup is kept as that of the item labels.
        private const int PAGE_SETUP_REP_ID = Controller.Constants.RepIDs.PRID_ITEM_LABEL;
        /* ===================== INIT ===================== */

        private void initializeTopMenu()
        {
            TopMenu = new TopBarMenuMasterViewModel();
            TopMenu.TitleText = "Label Page Setting";

            TopMenu.BackCommand = new RelayCommand(executeBackCommand);

            TopMenu.BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png");
            TopMenu.StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png");
            TopMenu.SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png");
            TopMenu.Export1Source = ImageLoader.LoadImage("Assets/Icons/Red_Color_Icons/mail.png");
            TopMenu.Export2Source = ImageLoader.LoadImage("Assets/Icons/Blue_Color_Icons/printer.png");
            TopMenu.Export3Source = ImageLoader.LoadImage("Assets/Icons/Green_Color_Icons/download.png");
        }

        private void initializeCommands()
        {
            SaveCommand = new RelayCommand(executeSaveCommand);
        }

        private void initializeData()
        {
            // These starting values remain for any property that Load does not set.
            NoOfLabelsInOneRow = "2";
            SpaceBetweenLabelsChar = "0";
            NoOfLabelsInOneSheet = "10";
            SpaceBetweenLabelsLines = "2";
            PrintingStyle = "Tahoma";
            NatureOfFormat = "Print";
            PaperSize = "A4";
        }

        private void executeBackCommand(object obj)
        {
            // The command parameter must be an element of the view; with any other parameter,
            // including null, the command does nothing. When there is navigation history it goes
            // back; otherwise it closes the host window, which is null-checked for elements that
            // are not in a window.
            if (obj is DependencyObject dep)
            {
                var navService = NavigationService.GetNavigationService(dep);
                if (navService != null && navService.CanGoBack)
                {
                    navService.GoBack();
                }
                else
                {
                    var window = Window.GetWindow(dep);
                    window?.Close();
                }
            }
        }
        /// <summary>
        /// Keeps the values as the label page setup, then confirms.
        /// </summary>
        private void executeSaveCommand(object obj)
        {
            // The confirmation appears only after Save returns. Save uses the same report ID as
            // Load, so the next time the screen opens it reads these values back.
            PageSetupValues.Save(this, PAGE_SETUP_REP_ID);
            MessageBox.Show("Settings saved successfully!", "Success",
                MessageBoxButton.OK, MessageBoxImage.Information);
        }

        /* ===================== IDataErrorInfo ===================== */

        public string Error => null;

        public string this[string columnName]
        {
            get
            {
                string _ErrorInfo = null;

                // Cases are keyed with nameof, so they follow property renames. Any column not
                // listed returns null, which means no error.
                switch (columnName)
                {
                    case nameof(NoOfLabelsInOneRow):
                        // IsNullOrWhiteSpace rejects "  " as well as empty and null values.
                        if (string.IsNullOrWhiteSpace(NoOfLabelsInOneRow))
                            _ErrorInfo = "No. of labels in one row is required";
                        break;
                    case nameof(SpaceBetweenLabelsChar):
                        if (string.IsNullOrWhiteSpace(SpaceBetweenLabelsChar))
                            _ErrorInfo = "Space between labels is required";
                        break;
                    case nameof(NoOfLabelsInOneSheet):
                        if (string.IsNullOrWhiteSpace(NoOfLabelsInOneSheet))
                            _ErrorInfo = "No. of labels in one sheet is required";
                        break;
                    case nameof(SpaceBetweenLabelsLines):
                        if (string.IsNullOrWhiteSpace(SpaceBetweenLabelsLines))
                            _ErrorInfo = "Space between labels (lines) is required";
                        break;
                    case nameof(PrintingStyle):
                        if (string.IsNullOrWhiteSpace(PrintingStyle))
                            _ErrorInfo = "Printing style is required";
                        break;
                    case nameof(NatureOfFormat):
                        if (string.IsNullOrWhiteSpace(NatureOfFormat))
                            _ErrorInfo = "Nature of format is required";
                        break;
                    case nameof(PaperSize):
                        if (string.IsNullOrWhiteSpace(PaperSize))
                            _ErrorInfo = "Paper size is required";
                        break;
                }

                return _ErrorInfo;
            }
        }
    }
}
