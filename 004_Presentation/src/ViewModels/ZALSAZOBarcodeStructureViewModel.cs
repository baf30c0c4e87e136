/*
 * Backs a screen that builds a named bar code print structure by appending components, each with a
 * name, a width and an optional alignment, to a composite text. It keeps a running component count
 * and a total width as components are added. Picking a structure name loads the values saved under
 * it, and Save stores them back; both go through BarCodeService with a dictionary keyed by
 * property name, built by reflection over the view model's writable string properties. The
 * constructor sets up the top menu, the option lists, the commands and the default values in turn.
 * The IDataErrorInfo indexer reports field errors to bindings, while only the structure name is
 * checked before saving.
 */
using Presentation.Commands;
using Presentation.ViewModels;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;

namespace Presentation.ViewModels
{
    public class ZALSAZOBarcodeStructureViewModel : INotifyPropertyChanged, IDataErrorInfo
    {
        // ============================================
        // PROPERTY CHANGED IMPLEMENTATION
        // ============================================
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the calling property's name, so each setter raises its own
        /// notice without a literal string.
        /// </summary>
        private void onPropertyChanged([CallerMemberName] string name = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        // ============================================
        // TOP MENU
        // ============================================
        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

        // ============================================
        // INFORMATION SECTION - BASIC PROPERTIES
        // ============================================
        private string _structureForPrinting;
        /// <summary>
        /// Each assignment, including one made by a binding, loads the values saved under the new
        /// name into the other fields. A blank name loads nothing and keeps the current values.
        /// </summary>
        public string StructureForPrinting
        {
            get { return _structureForPrinting; }
            set
            {
                _structureForPrinting = value;
                onPropertyChanged();
                loadStructure();
            }
        }

        private string _formatType;
        public string FormatType
        {
            get { return _formatType; }
            set
            {
                _formatType = value;
                onPropertyChanged();
            }
        }

        private string _compositeBarCodeStructure;
        public string CompositeBarCodeStructure
        {
            get { return _compositeBarCodeStructure; }
            set
            {
                _compositeBarCodeStructure = value;
                onPropertyChanged();
            }
        }

        private string _delimiterOption;
        public string DelimiterOption
        {
            get { return _delimiterOption; }
            set
            {
                _delimiterOption = value;
                onPropertyChanged();
            }
        }

        private string _componentsRequired;
        public string ComponentsRequired
        {
            get { return _componentsRequired; }
            set
            {
                _componentsRequired = value;
                onPropertyChanged();
            }
        }

        /// <summary>
        /// Kept as text and parsed only when a component is added. Text that is not a number counts
        /// as 0 at that point.
        /// </summary>
        private string _totalWidth;
        public string TotalWidth
        {
            get { return _totalWidth; }
            set
            {
                _totalWidth = value;
                onPropertyChanged();
            }
        }

        // ============================================
        // COMPONENT DETAILS SECTION
        // ============================================
        private string _componentName;
        public string ComponentName
        {
            get { return _componentName; }
            set
            {
                _componentName = value;
                onPropertyChanged();
            }
        }

        private string _componentWidth;
        public string ComponentWidth
        {
            get { return _componentWidth; }
            set
            {
                _componentWidth = value;
                onPropertyChanged();
            }
        }

        private string _componentAlignment;
        public string ComponentAlignment
        {
            get { return _componentAlignment; }
            set
            {
                _componentAlignment = value;
                onPropertyChanged();
            }
        }

        // ============================================
        // COLLECTIONS
        // ============================================
        public ObservableCollection<string> ComponentNameOptions { get; set; }
        public ObservableCollection<string> AlignmentOptions { get; set; }

        // ============================================
        // COMMANDS
        // ============================================
        public ICommand AddStructureCommand { get; set; }
        public ICommand SaveCommand { get; set; }

        // ============================================
        // VALIDATION IMPLEMENTATION
        // ============================================
        public string Error => null;

        /// <summary>
        /// A null result tells WPF the field has no error. Columns without a case, such as
        /// TotalWidth or ComponentWidth, never report one.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                string result = null;

                switch (columnName)
                {
                    case "StructureForPrinting":
                        if (string.IsNullOrWhiteSpace(StructureForPrinting))
                            result = "Please select a structure for printing.";
                        break;

                    case "FormatType":
                        if (string.IsNullOrWhiteSpace(FormatType))
                            result = "Please select a format type.";
                        break;

                    case "ComponentsRequired":
                        // A blank count is accepted. Otherwise it must be a whole number from 0 to
                        // 10: "11" and "abc" are flagged, while "10" passes.
                        if (!string.IsNullOrWhiteSpace(ComponentsRequired))
                        {
                            if (!int.TryParse(ComponentsRequired, out int value) || value < 0 || value > 10)
                                result = "Components required must be between 0 and 10.";
                        }
                        break;
                }

                return result;
            }
        }

        // ============================================
        // CONSTRUCTOR
        // ============================================
        public ZALSAZOBarcodeStructureViewModel()
        {
            // Commands are created before the defaults are set, but no field depends on the other,
            // so the two steps could run in either order.
            initializeTopMenu();
            initializeCollections();
            initializeCommands();
            initializeData();
        }

        // ============================================
        // INITIALIZATION METHODS
        // ============================================
        private void initializeTopMenu()
        {
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>()
            {
                new TopBarMenuMasterViewModel()
                {
                    TitleText = "Bar Code Structure",
                    ShowStarButton = false,
                    UsedForListing = false,
                    StarSource = Helpers.ImageLoader.LoadImage(@"Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = Helpers.ImageLoader.LoadImage(@"Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = Helpers.ImageLoader.LoadImage(@"Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(executeBackCommand)
                }
            };
        }

        /// <summary>
        /// "Select" heads both lists as a placeholder. executeAddStructure rejects it as a
        /// component name and leaves it out of the text as an alignment.
        /// </summary>
        private void initializeCollections()
        {
            ComponentNameOptions = new ObservableCollection<string>
            {
                "Select",
                "Item Code",
                "Item Name",
                "Batch No",
                "Serial No",
                "MRP",
                "Rate",
                "Qty",
                "Unit",
                "Expiry Date"
            };

            // Alignment Options
            AlignmentOptions = new ObservableCollection<string>
            {
                "Select",
                "Left",
                "Center",
                "Right"
            };
        }

        private void initializeCommands()
        {
            AddStructureCommand = new RelayCommand(executeAddStructure);
            SaveCommand = new RelayCommand(executeSave);
        }

        /// <summary>
        /// The backing fields are written directly, so no change notice is raised and loadStructure
        /// does not run. Nothing can have subscribed yet while the constructor is running.
        /// </summary>
        private void initializeData()
        {
            // Initialize default values
            _componentsRequired = "0";
            // Because "xx" does not parse as an integer, the first component added starts the
            // total from 0.
            _totalWidth = "xx";
            _componentName = "Select";
            _componentWidth = "0";
            _componentAlignment = "Select";
        }

        // ============================================
        // COMMAND IMPLEMENTATIONS
        // ============================================
        /// <summary>
        /// Adds the component being edited to the composite structure ("Name(width, alignment)" joined by "+"),
        /// counting it in the components required and the total width.
        /// </summary>
        private void executeAddStructure(object obj)
        {
            // The default width of "0" fails this test, so a positive whole width must be typed
            // before anything is added.
            if (string.IsNullOrWhiteSpace(ComponentName) || ComponentName == "Select" || !int.TryParse(ComponentWidth, out int width) || width <= 0)
            {
                MessageBox.Show("Please select the component and its width.", "Validation", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            // For example, "Item Code" with width 10 and "Left" gives "Item Code(10, Left)". "MRP"
            // with width 8 and alignment "Select" gives "MRP(8)".
            string part = ComponentName + "(" + width + (ComponentAlignment == "Select" || string.IsNullOrEmpty(ComponentAlignment) ? "" : ", " + ComponentAlignment) + ")";
            // Continuing that example, the second add yields "Item Code(10, Left)+MRP(8)". An
            // empty composite takes the part alone, with no leading "+".
            CompositeBarCodeStructure = string.IsNullOrEmpty(CompositeBarCodeStructure) ? part : CompositeBarCodeStructure + "+" + part;
            // From the defaults, two adds take the count from "0" to "2" and the width from "xx"
            // to "10" and then "18". The count is not capped here, so after eleven adds the
            // indexer's 0 to 10 rule flags it.
            ComponentsRequired = ((int.TryParse(ComponentsRequired, out int n) ? n : 0) + 1).ToString();
            TotalWidth = ((int.TryParse(TotalWidth, out int total) ? total : 0) + width).ToString();
        }

        // The structure's values (every settable text property but its name) are kept under its name through
        // BarCodeService, and shown again when that name is picked.
        private System.Collections.Generic.IEnumerable<System.Reflection.PropertyInfo> structureFields()
            => System.Linq.Enumerable.Where(GetType().GetProperties(), p => p.PropertyType == typeof(string) && p.CanWrite && p.Name != nameof(StructureForPrinting));

        private void loadStructure()
        {
            if (string.IsNullOrWhiteSpace(StructureForPrinting)) return;
            var saved = new Controller.Printing.Barcode_Printing.Services.BarCodeService().loadStructure(StructureForPrinting);
            foreach (var p in structureFields())
                if (saved.TryGetValue(p.Name, out string value)) p.SetValue(this, value);
        }

        private void executeSave(object obj)
        {
            if (!validateForm())
                return;

            // The dictionary holds the current text of every structure field, null included, under
            // the structure name as the key.
            new Controller.Printing.Barcode_Printing.Services.BarCodeService().saveStructure(StructureForPrinting,
                System.Linq.Enumerable.ToDictionary(structureFields(), p => p.Name, p => (string)p.GetValue(this)));
            MessageBox.Show(
                "Barcode structure saved successfully.",
                "Success",
                MessageBoxButton.OK,
                MessageBoxImage.Information
            );

            // Go back or close the window
            DependencyObject depObj = obj as DependencyObject;
            // After saving, the screen leaves the same way as the back button. If the parameter is
            // not a DependencyObject, it just stays open.
            if (depObj != null)
            {
                System.Windows.Navigation.NavigationService navService =
                    System.Windows.Navigation.NavigationService.GetNavigationService(depObj);

                if (navService != null && (navService.CanGoBack))
                {
                    navService.GoBack();
                    return;
                }

                Window mainWindow = Window.GetWindow(depObj);
                if (mainWindow != null)
                {
                    mainWindow.Close();
                }
            }
        }

        /// <summary>
        /// Goes back through the navigation service when there is history; otherwise it closes the
        /// window that holds the element passed as the parameter.
        /// </summary>
        private void executeBackCommand(object obj)
        {
            DependencyObject depObj = obj as DependencyObject;
            if (depObj != null)
            {
                System.Windows.Navigation.NavigationService navService =
                    System.Windows.Navigation.NavigationService.GetNavigationService(depObj);

                if (navService != null && (navService.CanGoBack))
                {
                    navService.GoBack();
                    return;
                }

                Window mainWindow = Window.GetWindow(depObj);
                if (mainWindow != null)
                {
                    mainWindow.Close();
                }
            }
        }

        /// <summary>
        /// Only the structure name is checked before saving. The indexer's messages for FormatType
        /// and ComponentsRequired are shown by bindings but do not stop a save.
        /// </summary>
        private bool validateForm()
        {
            if (string.IsNullOrWhiteSpace(StructureForPrinting))
            {
                MessageBox.Show(
                    "Please select a structure for printing.",
                    "Validation",
                    MessageBoxButton.OK,
                    MessageBoxImage.Warning
                );
                return false;
            }

            return true;
        }
    }
}
