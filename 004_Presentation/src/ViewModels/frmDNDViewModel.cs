/*
 * Backs the bar code design screen. It holds the settings of the element being edited as string
 * and bool properties plus a colour, collects finished elements in Controls, and loads and saves
 * the whole design through PrintingService. The constructor builds the top menu, writes default
 * values, creates the commands and then applies the kept design, so saved values override the
 * defaults. fields() finds the settings by reflection, values() turns them into a name-to-text
 * dictionary, and apply() writes such a dictionary back, so Add Control, Save, load and reset all
 * share one format. Numeric settings are kept as text and checked through the IDataErrorInfo
 * indexer before adding or saving.
 */
using Microsoft.Win32;
using Presentation.Commands;
using Presentation.Helpers;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Navigation;

namespace Presentation.ViewModels
{
    /// <summary>
    /// Raises PropertyChanged itself instead of deriving from ViewModelBase. Each setter below
    /// notifies only when the value actually changes.
    /// </summary>
    public class frmDNDViewModel : INotifyPropertyChanged, IDataErrorInfo
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Passing an empty name, as setDefaultConfigurationExecute does, tells WPF bindings that
        /// every property changed.
        /// </summary>
        private void onPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        // =========================================================
        // Top menu (matches other views)
        // =========================================================
        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

        // =========================================================
        // Properties (Placeholders)
        // =========================================================
        private string _type;
        public string Type
        {
            get { return _type; }
            set
            {
                if (_type != value)
                {
                    _type = value;
                    onPropertyChanged(nameof(Type));
                }
            }
        }

        private string _value;
        public string Value
        {
            get { return _value; }
            set
            {
                if (_value != value)
                {
                    _value = value;
                    onPropertyChanged(nameof(Value));
                }
            }
        }

        private string _caption;
        public string Caption
        {
            get { return _caption; }
            set
            {
                if (_caption != value)
                {
                    _caption = value;
                    onPropertyChanged(nameof(Caption));
                }
            }
        }

        private string _imagePath;
        public string ImagePath
        {
            get { return _imagePath; }
            set
            {
                if (_imagePath != value)
                {
                    _imagePath = value;
                    onPropertyChanged(nameof(ImagePath));
                }
            }
        }

        private string _barWidth;   // bound as string for validation
        /// <summary>
        /// Like the other numeric settings it accepts any text. The indexer flags non-numeric text,
        /// and blank text passes.
        /// </summary>
        public string BarWidth
        {
            get { return _barWidth; }
            set
            {
                if (_barWidth != value)
                {
                    _barWidth = value;
                    onPropertyChanged(nameof(BarWidth));
                }
            }
        }

        private string _captionWidth;
        public string CaptionWidth
        {
            get { return _captionWidth; }
            set
            {
                if (_captionWidth != value)
                {
                    _captionWidth = value;
                    onPropertyChanged(nameof(CaptionWidth));
                }
            }
        }

        private bool _rotate;
        public bool Rotate
        {
            get { return _rotate; }
            set
            {
                if (_rotate != value)
                {
                    _rotate = value;
                    onPropertyChanged(nameof(Rotate));
                }
            }
        }

        private string _angle;
        public string Angle
        {
            get { return _angle; }
            set
            {
                if (_angle != value)
                {
                    _angle = value;
                    onPropertyChanged(nameof(Angle));
                }
            }
        }

        private string _top;
        public string Top
        {
            get { return _top; }
            set
            {
                if (_top != value)
                {
                    _top = value;
                    onPropertyChanged(nameof(Top));
                }
            }
        }

        private string _left;
        public string Left
        {
            get { return _left; }
            set
            {
                if (_left != value)
                {
                    _left = value;
                    onPropertyChanged(nameof(Left));
                }
            }
        }

        private string _height;
        public string Height
        {
            get { return _height; }
            set
            {
                if (_height != value)
                {
                    _height = value;
                    onPropertyChanged(nameof(Height));
                }
            }
        }

        private string _width;
        public string Width
        {
            get { return _width; }
            set
            {
                if (_width != value)
                {
                    _width = value;
                    onPropertyChanged(nameof(Width));
                }
            }
        }

        private string _placement;
        public string Placement
        {
            get { return _placement; }
            set
            {
                if (_placement != value)
                {
                    _placement = value;
                    onPropertyChanged(nameof(Placement));
                }
            }
        }

        private string _alignment;
        public string Alignment
        {
            get { return _alignment; }
            set
            {
                if (_alignment != value)
                {
                    _alignment = value;
                    onPropertyChanged(nameof(Alignment));
                }
            }
        }

        private string _maxChar;
        public string MaxChar
        {
            get { return _maxChar; }
            set
            {
                if (_maxChar != value)
                {
                    _maxChar = value;
                    onPropertyChanged(nameof(MaxChar));
                }
            }
        }

        private string _decimal;
        public string Decimal
        {
            get { return _decimal; }
            set
            {
                if (_decimal != value)
                {
                    _decimal = value;
                    onPropertyChanged(nameof(Decimal));
                }
            }
        }

        private string _fontName;
        public string FontName
        {
            get { return _fontName; }
            set
            {
                if (_fontName != value)
                {
                    _fontName = value;
                    onPropertyChanged(nameof(FontName));    
                }
            }
        }

        private string _fontStyle;
        public string FontStyle
        {
            get { return _fontStyle; }
            set
            {
                if (_fontStyle != value)
                {
                    _fontStyle = value;
                    onPropertyChanged(nameof(FontStyle));
                }
            }
        }

        private string _size;
        public string Size
        {
            get { return _size; }
            set
            {
                if (_size != value)
                {
                    _size = value;
                    onPropertyChanged(nameof(Size));
                }
            }
        }

        private bool _drawBox;
        public bool DrawBox
        {
            get { return _drawBox; }
            set
            {
                if (_drawBox != value)
                {
                    _drawBox = value;
                    onPropertyChanged(nameof(DrawBox));
                }
            }
        }

        private bool _underline;
        public bool Underline
        {
            get { return _underline; }
            set
            {
                if (_underline != value)
                {
                    _underline = value;
                    onPropertyChanged(nameof(Underline));
                }
            }
        }

        private bool _strikeOut;
        public bool StrikeOut
        {
            get { return _strikeOut; }
            set
            {
                if (_strikeOut != value)
                {
                    _strikeOut = value;
                    onPropertyChanged(nameof(StrikeOut));
                }
            }
        }

        /// <summary>
        /// Brush is neither string nor bool, so fields() skips this property, and values() and
        /// apply() handle it separately as colour text.
        /// </summary>
        private Brush _selectedColour;
        public Brush SelectedColour
        {
            get { return _selectedColour; }
            set
            {
                if (_selectedColour != value)
                {
                    _selectedColour = value;
                    onPropertyChanged(nameof(SelectedColour));
                }
            }
        }

        private bool _encoding;
        public bool Encoding
        {
            get { return _encoding; }
            set
            {
                if (_encoding != value)
                {
                    _encoding = value;
                    onPropertyChanged(nameof(Encoding));
                }
            }
        }

        private bool _multiplier;
        public bool Multiplier
        {
            get { return _multiplier; }
            set
            {
                if (_multiplier != value)
                {
                    _multiplier = value;
                    onPropertyChanged(nameof(Multiplier));
                }
            }
        }

        private string _multiplierValue;
        public string MultiplierValue
        {
            get { return _multiplierValue; }
            set
            {
                if (_multiplierValue != value)
                {
                    _multiplierValue = value;
                    onPropertyChanged(nameof(MultiplierValue));
                }
            }
        }

        /// <summary>
        /// Included in fields(), so it is stored with each element and is cleared and then restored
        /// by the default reset like the other settings.
        /// </summary>
        private string _labelDimensions;
        public string LabelDimensions
        {
            get { return _labelDimensions; }
            set
            {
                if (_labelDimensions != value)
                {
                    _labelDimensions = value;
                    onPropertyChanged(nameof(LabelDimensions));
                }
            }
        }

        // =========================================================
        // Commands
        // =========================================================
        public ICommand BrowseImageCommand { get; set; }
        public ICommand SelectColourCommand { get; set; }
        public ICommand ConfigCommand { get; set; }
        public ICommand AddControlCommand { get; set; }
        public ICommand SetDefaultConfigurationCommand { get; set; }
        public ICommand SaveCommand { get; set; }

        // =========================================================
        // Constructor
        // =========================================================
        public frmDNDViewModel()
        {
            // BackCommand is the only command set on this menu entry.
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText = "Bar Code Design",
                    ShowStarButton = false,
                    UsedForListing = false,
                    StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(backCmdExecute)
                }
            };

            // Order matters: defaults are written to the backing fields first, the commands are
            // created next, and loadKept then overwrites whatever the kept design contains.
            initializeDefaults();
            initializeCommands();
            loadKept();
        }

        /// <summary>The controls added to the design, each as field name -> value.</summary>
        public ObservableCollection<System.Collections.Generic.Dictionary<string, string>> Controls { get; } = new ObservableCollection<System.Collections.Generic.Dictionary<string, string>>();

        /// <summary>
        /// Selects every public, writable, non-indexed property of type string or bool, so a new
        /// property of that kind is automatically saved, loaded and reset. Error and the indexer
        /// fall out because they are read-only or take an index. SelectedColour, TopMenu, Controls
        /// and the commands fall out by type.
        /// </summary>
        private System.Collections.Generic.IEnumerable<System.Reflection.PropertyInfo> fields()
        {
            foreach (var p in GetType().GetProperties())
                if ((p.PropertyType == typeof(string) || p.PropertyType == typeof(bool)) && p.CanWrite && p.GetIndexParameters().Length == 0)
                    yield return p;
        }

        /// <summary>The element's fields as text (the colour as #AARRGGBB).</summary>
        private System.Collections.Generic.Dictionary<string, string> values()
        {
            // Convert.ToString gives "True" or "False" for bools and an empty string for a null
            // value, so an unset Caption is stored as "" rather than null.
            var d = new System.Collections.Generic.Dictionary<string, string>();
            foreach (var p in fields()) d[p.Name] = Convert.ToString(p.GetValue(this));
            // Color.ToString yields #AARRGGBB, e.g. the default yellow is stored as "#FFFFFF00". A
            // brush that is not a SolidColorBrush is stored as null.
            d[nameof(SelectedColour)] = (SelectedColour as SolidColorBrush)?.Color.ToString();
            return d;
        }

        private void apply(System.Collections.Generic.Dictionary<string, string> d)
        {
            // Only keys present in d are applied, so missing keys keep their current value. Bool
            // text must equal "True" exactly, so anything else, including "true", sets false.
            foreach (var p in fields())
                if (d.TryGetValue(p.Name, out string v))
                    p.SetValue(this, p.PropertyType == typeof(bool) ? (object)(v == bool.TrueString) : v);
            // An empty or missing colour keeps the current brush; otherwise the text is converted
            // back, so "#FFFFFF00" restores opaque yellow.
            if (d.TryGetValue(nameof(SelectedColour), out string c) && !string.IsNullOrEmpty(c))
                SelectedColour = new SolidColorBrush((Color)ColorConverter.ConvertFromString(c));
        }

        /// <summary>Reopens the screen with the design PrintingService keeps.</summary>
        private void loadKept()
        {
            // Runs after initializeDefaults in the constructor, so values in design.Current
            // replace the defaults and any key it lacks keeps its default.
            var design = new Controller.Printing.Services.PrintingService().loadBarcodeDesign();
            apply(design.Current);
            // Kept elements are appended to Controls, which is empty on a new instance.
            foreach (var c in design.Controls) Controls.Add(c);
        }

        /// <summary>
        /// Writes the backing fields directly, so no PropertyChanged is raised and callers that run
        /// after binding must notify themselves, as setDefaultConfigurationExecute does. Settings
        /// not listed here are left as they are.
        /// </summary>
        private void initializeDefaults()
        {
            // Set default values
            _barWidth = "0";
            _angle = "0";
            _top = "0";
            _left = "0";
            _height = "0";
            _width = "0";
            _maxChar = "0";
            _decimal = "0";
            _size = "0";
            _multiplierValue = "0";

            // Default colour
            _selectedColour = new SolidColorBrush(Colors.Yellow);

            // Label dimensions placeholder
            _labelDimensions = "Label Height : 25.4 mm ; Label Width : 50.8 mm";
        }

        private void initializeCommands()
        {
            BrowseImageCommand = new RelayCommand(browseImageExecute);
            SelectColourCommand = new RelayCommand(selectColourExecute);
            ConfigCommand = new RelayCommand(configExecute);
            AddControlCommand = new RelayCommand(addControlExecute);
            SetDefaultConfigurationCommand = new RelayCommand(setDefaultConfigurationExecute);
            // canSave always returns true, so Save stays enabled and validation happens inside
            // saveExecute instead.
            SaveCommand = new RelayCommand(saveExecute, canSave);
        }

        // =========================================================
        // Command implementations
        // =========================================================
        private void backCmdExecute(object obj)
        {
            // The command parameter must be an element inside the page or window; any other
            // parameter does nothing.
            if (obj is DependencyObject d)
            {
                // This is the WPF frame navigation service from System.Windows.Navigation, not the
                // application's Presentation.Services.NavigationService used by configExecute.
                var nav = NavigationService.GetNavigationService(d);

                if (nav != null && nav.CanGoBack)
                {
                    nav.GoBack();
                    // Returns here so the window is closed only when going back is not possible.
                    return;
                }

                // fallback: close window
                var w = Window.GetWindow(d);
                // Reached when the element is not hosted in a navigable frame or the frame has no
                // back entry.
                w?.Close();
            }
        }

        private void browseImageExecute(object obj)
        {
            // Open file dialog, set ImagePath
            OpenFileDialog ofd = new OpenFileDialog
            {
                Filter = "Image files (*.png;*.jpg;*.jpeg;*.bmp)|*.png;*.jpg;*.jpeg;*.bmp|All files (*.*)|*.*"
            };
            // ShowDialog returns a nullable bool, so comparing with true leaves ImagePath
            // unchanged on cancel or on no result.
            if (ofd.ShowDialog() == true)
            {
                ImagePath = ofd.FileName;
            }
        }

        private void selectColourExecute(object obj)
        {
            var dialog = new System.Windows.Forms.ColorDialog();
            // Only R, G and B are copied from the Windows Forms colour, so the new brush is always
            // fully opaque.
            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                SelectedColour = new SolidColorBrush(Color.FromRgb(dialog.Color.R, dialog.Color.G, dialog.Color.B));
        }

        /// <summary>Opens the label page layout (the label's dimensions).</summary>
        private void configExecute(object obj)
        {
            // Goes through the application's navigation service singleton and passes a fresh view
            // instance each time.
            Presentation.Services.NavigationService.Instance.NavigateTo(new Presentation.Views.Config_PRRep4());
        }

        /// <summary>
        /// Snapshots the current settings and appends them to Controls. The element stays only in
        /// memory until Save writes the design.
        /// </summary>
        private void addControlExecute(object obj)
        {
            // Validation before adding
            if (!validateAll())
            {
                MessageBox.Show("Please fill all required fields correctly.", "Validation Error",
                    MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // values() builds a new dictionary on each call, so later edits to the form do not
            // change elements already added.
            Controls.Add(values());
            MessageBox.Show("Control added to the design (" + Controls.Count + " controls). Save keeps the design.", "Add Control",
                MessageBoxButton.OK, MessageBoxImage.Information);
        }

        /// <summary>Puts the element's fields back to their default values.</summary>
        private void setDefaultConfigurationExecute(object obj)
        {
            // First sets every string setting to null and every bool to false through the setters.
            // initializeDefaults then restores the numeric "0" defaults, the yellow colour and the
            // label dimensions text. Controls is not touched.
            foreach (var p in fields()) p.SetValue(this, p.PropertyType == typeof(bool) ? (object)false : null);
            initializeDefaults();
            // Needed because initializeDefaults bypasses the setters; the empty name refreshes
            // every binding at once.
            onPropertyChanged(string.Empty);
        }

        private bool canSave(object obj)
        {
            return true;
        }

        private void saveExecute(object obj)
        {
            if (!validateAll())
            {
                MessageBox.Show("Please fill all required fields correctly.", "Validation Error",
                    MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // A new PrintingService is created here, as in loadKept. The form's current element is
            // saved separately from Controls, so an element that was never added is still kept and
            // reopened by loadKept. Controls is copied into a new List that holds the same
            // dictionaries.
            new Controller.Printing.Services.PrintingService().saveBarcodeDesign(
                new Controller.Printing.Services.BarcodeDesignDTO { Current = values(), Controls = new System.Collections.Generic.List<System.Collections.Generic.Dictionary<string, string>>(Controls) });
            MessageBox.Show("Bar code design saved (" + Controls.Count + " controls).", "Bar Code Design",
                MessageBoxButton.OK, MessageBoxImage.Information);
        }

        // =========================================================
        // Basic validation using IDataErrorInfo
        // =========================================================
        private bool validateAll()
        {
            // Check each critical field manually
            return string.IsNullOrEmpty(this["Type"]) &&
                   string.IsNullOrEmpty(this["BarWidth"]) &&
                   string.IsNullOrEmpty(this["Angle"]) &&
                   string.IsNullOrEmpty(this["Top"]) &&
                   string.IsNullOrEmpty(this["Left"]) &&
                   string.IsNullOrEmpty(this["Height"]) &&
                   string.IsNullOrEmpty(this["Width"]) &&
                   string.IsNullOrEmpty(this["MaxChar"]) &&
                   string.IsNullOrEmpty(this["Decimal"]) &&
                   string.IsNullOrEmpty(this["Size"]) &&
                   string.IsNullOrEmpty(this["MultiplierValue"]);
        }

        // IDataErrorInfo implementation
        public string Error => null; // not used

        /// <summary>
        /// Returns an error message for the named property, or null. Blank numeric text passes and
        /// non-numeric text fails. Names without a case, including Type, always pass, so Type never
        /// blocks validateAll. For example, BarWidth "abc" gives the Bar-Width message, while ""
        /// and "1.5" give null.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                string result = null;

                switch (columnName)
                {
                    case nameof(BarWidth):
                        if (!string.IsNullOrWhiteSpace(BarWidth) && !isValidNumber(BarWidth))
                            result = "Bar-Width must be a valid number";
                        break;
                    case nameof(Angle):
                        if (!string.IsNullOrWhiteSpace(Angle) && !isValidNumber(Angle))
                            result = "Angle must be a valid number";
                        break;
                    case nameof(Top):
                        if (!string.IsNullOrWhiteSpace(Top) && !isValidNumber(Top))
                            result = "Top must be a valid number";
                        break;
                    case nameof(Left):
                        if (!string.IsNullOrWhiteSpace(Left) && !isValidNumber(Left))
                            result = "Left must be a valid number";
                        break;
                    case nameof(Height):
                        if (!string.IsNullOrWhiteSpace(Height) && !isValidNumber(Height))
                            result = "Height must be a valid number";
                        break;
                    case nameof(Width):
                        if (!string.IsNullOrWhiteSpace(Width) && !isValidNumber(Width))
                            result = "Width must be a valid number";
                        break;
                    case nameof(MaxChar):
                        if (!string.IsNullOrWhiteSpace(MaxChar) && !isValidNumber(MaxChar))
                            result = "Max Char must be a valid number";
                        break;
                    case nameof(Decimal):
                        if (!string.IsNullOrWhiteSpace(Decimal) && !isValidNumber(Decimal))
                            result = "Decimal must be a valid number";
                        break;
                    case nameof(Size):
                        if (!string.IsNullOrWhiteSpace(Size) && !isValidNumber(Size))
                            result = "Size must be a valid number";
                        break;
                    case nameof(MultiplierValue):
                        if (!string.IsNullOrWhiteSpace(MultiplierValue) && !isValidNumber(MultiplierValue))
                            result = "Multiplier Value must be a valid number";
                        break;
                }
                return result;
            }
        }

        private bool isValidNumber(string value)
        {
            // double.TryParse uses the current culture with float and thousands styles, so under
            // en-US text such as "1e3" and "-2.5" is accepted.
            return double.TryParse(value, out _);
        }
    }
}
