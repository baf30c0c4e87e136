/*
 * Backs a screen that edits one report format's header: header text for the first and continuous
 * pages in each orientation, the line count reserved for each, a colour and a default flag. The
 * constructor applies defaults and then overwrites them with whatever PrintingService has stored
 * for the report IDs and format name. Saving and previewing both gather every writable string or
 * bool property through reflection into a name-to-text dictionary, so those property names are the
 * storage keys. The colour is held as the decimal text of a packed integer in ColorCode and
 * mirrored into SelectedColorBrush for display.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using System.Windows.Media;
using Presentation.Commands;
using Presentation.Helpers;

namespace Presentation.ViewModels
{
    /// <summary>
    /// Implements change notification itself and raises RequestClose for whatever hosts it to close
    /// the screen.
    /// </summary>
    public class frmConfigPrintReportsViewModel : INotifyPropertyChanged
    {
        #region Private Fields
        private string _firstPagePortrait;
        private string _firstPageLandscape;
        private string _continuousPagePortrait;
        private string _continuousPageLandscape;
        private string _linesFirstPagePortrait;
        private string _linesFirstPageLandscape;
        private string _linesContinuousPagePortrait;
        private string _linesContinuousPageLandscape;
        private bool _setAsDefaultFormat;
        private string _colorCode;
        private Brush _selectedColorBrush;
        /// <summary>
        /// The two report IDs and the format name pick which stored header is loaded, saved and
        /// previewed. They are fixed at construction.
        /// </summary>
        private int _repId;
        private int _repSubId;
        private string _formatName;
        private string _titleText;
        #endregion

        #region Events
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raised only by the top bar's back button.
        /// </summary>
        public event System.EventHandler RequestClose;
        #endregion

        #region Top bar
        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }
        #endregion

        #region INotifyPropertyChanged Implementation
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Returns true only when the value changed. ColorCode relies on that to recompute the
        /// brush only for new text.
        /// </summary>
        protected bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            if (object.Equals(storage, value))
                return false;
            storage = value;
            OnPropertyChanged(propertyName);
            return true;
        }
        #endregion

        #region Page-Specific Properties
        /// <summary>
        /// Each header property's name is its key in the stored dictionary, so renaming one would
        /// stop earlier saved values from loading into it.
        /// </summary>
        public string FirstPagePortrait
        {
            get => _firstPagePortrait;
            set => SetProperty(ref _firstPagePortrait, value);
        }

        public string FirstPageLandscape
        {
            get => _firstPageLandscape;
            set => SetProperty(ref _firstPageLandscape, value);
        }

        public string ContinuousPagePortrait
        {
            get => _continuousPagePortrait;
            set => SetProperty(ref _continuousPagePortrait, value);
        }

        public string ContinuousPageLandscape
        {
            get => _continuousPageLandscape;
            set => SetProperty(ref _continuousPageLandscape, value);
        }

        public string LinesFirstPagePortrait
        {
            get => _linesFirstPagePortrait;
            set => SetProperty(ref _linesFirstPagePortrait, value);
        }

        public string LinesFirstPageLandscape
        {
            get => _linesFirstPageLandscape;
            set => SetProperty(ref _linesFirstPageLandscape, value);
        }

        public string LinesContinuousPagePortrait
        {
            get => _linesContinuousPagePortrait;
            set => SetProperty(ref _linesContinuousPagePortrait, value);
        }

        public string LinesContinuousPageLandscape
        {
            get => _linesContinuousPageLandscape;
            set => SetProperty(ref _linesContinuousPageLandscape, value);
        }

        /// <summary>
        /// Stored as "True" or "False" and read back by comparing with bool.TrueString.
        /// </summary>
        public bool SetAsDefaultFormat
        {
            get => _setAsDefaultFormat;
            set => SetProperty(ref _setAsDefaultFormat, value);
        }

        public string ColorCode
        {
            get => _colorCode;
            // Any accepted change re-derives SelectedColorBrush from the new text.
            set
            {
                if (SetProperty(ref _colorCode, value))
                {
                    UpdateSelectedColor();
                }
            }
        }

        /// <summary>
        /// A Brush is neither string nor bool, so it is left out of the stored dictionary and
        /// rebuilt from ColorCode instead.
        /// </summary>
        public Brush SelectedColorBrush
        {
            get => _selectedColorBrush;
            set => SetProperty(ref _selectedColorBrush, value);
        }
        #endregion

        #region Commands
        public ICommand PrintStylesCommand { get; set; }
        public ICommand FieldsAvailableCommand { get; set; }
        public ICommand LoadDefaultCommand { get; set; }
        public ICommand PickColorCommand { get; set; }
        public ICommand PreviewCommand { get; set; }
        public ICommand SaveCommand { get; set; }
        #endregion

        #region Constructor
        public frmConfigPrintReportsViewModel(int repId = 0, int repSubId = 0, string formatName = "", string titleText = "")
        {
            _repId = repId;
            _repSubId = repSubId;
            _formatName = formatName;
            // A title of "Sales" gives "Configure Sales". An empty or null title gives the generic
            // header title.
            _titleText = string.IsNullOrEmpty(titleText) ? "Configure Report Header" : $"Configure {titleText}";

            // Order matters: the top bar reads _titleText, and defaults come before loading so
            // that any key missing from the stored values keeps its default.
            InitializeTopMenu();
            InitializeDefaults();
            InitializeCommands();
            loadReportHeader();
        }

        // The screen's values (its settable text and yes/no properties), kept for the format's section through
        // PrintingService and read back when the screen opens.
        private System.Collections.Generic.IEnumerable<System.Reflection.PropertyInfo> headerFields()
            => System.Linq.Enumerable.Where(GetType().GetProperties(), p => (p.PropertyType == typeof(string) || p.PropertyType == typeof(bool)) && p.CanWrite);

        private void loadReportHeader()
        {
            var saved = new Controller.Printing.Services.PrintingService().loadReportHeader(_repId, _repSubId, _formatName);
            // String values are assigned as stored. Bools become true only for the exact text
            // "True", so "true" loads as false.
            foreach (var p in headerFields())
                if (saved.TryGetValue(p.Name, out string value)) p.SetValue(this, p.PropertyType == typeof(bool) ? (object)(value == bool.TrueString) : value);
        }
        #endregion

        #region Initialization
        private void InitializeTopMenu()
        {
            // A single non-listing bar whose back arrow raises RequestClose.
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText = _titleText,
                    UsedForListing = false,
                    StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(BackCommandExecute)
                }
            };
        }

        private void BackCommandExecute(object obj)
        {
            RequestClose?.Invoke(this, EventArgs.Empty);
        }

        private void InitializeDefaults()
        {
            // Line counts are kept as text and checked as numbers only in ValidateForm, on Save.
            LinesFirstPagePortrait = "3";
            LinesFirstPageLandscape = "3";
            LinesContinuousPagePortrait = "1";
            LinesContinuousPageLandscape = "1";
            // "255" unpacks through colorParts to (255,0,0), which is red.
            ColorCode = "255";
            SetAsDefaultFormat = true;
            // Called explicitly because the ColorCode setter does nothing when the text is already
            // "255", as after Load Default on an untouched colour.
            UpdateSelectedColor();
        }

        private void InitializeCommands()
        {
            // CanExecuteCommand always returns true, so all six commands are always enabled.
            PrintStylesCommand = new RelayCommand(PrintStyles, CanExecuteCommand);
            FieldsAvailableCommand = new RelayCommand(FieldsAvailable, CanExecuteCommand);
            LoadDefaultCommand = new RelayCommand(LoadDefault, CanExecuteCommand);
            PickColorCommand = new RelayCommand(PickColor, CanExecuteCommand);
            PreviewCommand = new RelayCommand(Preview, CanExecuteCommand);
            SaveCommand = new RelayCommand(Save, CanExecuteCommand);
        }

        private bool CanExecuteCommand(object parameter)
        {
            return true;
        }
        #endregion

        #region Command Handlers
        private void PrintStyles(object parameter)
        {
            System.Windows.MessageBox.Show("Print Styles dialog will open here.", "Print Styles", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk);
        }

        private void FieldsAvailable(object parameter)
        {
            System.Windows.MessageBox.Show("Fields Available dialog will open here.", "Fields Available", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk);
        }

        /// <summary>
        /// Clears the four header texts and restores the defaults in memory only. Nothing is stored
        /// until Save.
        /// </summary>
        private void LoadDefault(object parameter)
        {
            // Clear dynamic content fields
            FirstPagePortrait = string.Empty;
            FirstPageLandscape = string.Empty;
            ContinuousPagePortrait = string.Empty;
            ContinuousPageLandscape = string.Empty;

            // Reset other fields to default
            InitializeDefaults();
            System.Windows.MessageBox.Show("Default settings loaded.", "Load Default", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk);
        }

        private void PickColor(object parameter)
        {
            // Open color picker dialog
            var colorDialog = new System.Windows.Forms.ColorDialog();
            // Cancelling the dialog leaves the colour unchanged.
            if (colorDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                var selectedColor = colorDialog.Color;
                // For example, R=0, G=128, B=255 packs to 0 + 32768 + 16711680 = 16744448. Setting
                // ColorCode already rebuilds the brush through its setter.
                ColorCode = ColorCodes.colorCode(selectedColor.R, selectedColor.G, selectedColor.B).ToString();
                SelectedColorBrush = new SolidColorBrush(Color.FromRgb(selectedColor.R, selectedColor.G, selectedColor.B));
            }
        }

        /// <summary>Shows the header being entered (its first portrait page) over the format's page in the preview page, as the format screen previews a format.</summary>
        private void Preview(object parameter)
        {
            var printing = new Controller.Printing.Services.PrintingService();
            // Writes the preview PDF to the temporary generation folder, under "hdr" plus a random
            // four-digit number.
            string path = System.IO.Path.Combine(Controller.Helpers.CommonFnc.getTempPdfGenerationPath(), "hdr" + Controller.Helpers.CommonFnc.generateRandom4DigitNumber() + ".pdf");
            string err = "";
            // Passes the current, unsaved values, so the preview reflects edits before Save. On
            // failure, err carries the reason shown below.
            if (!printing.generateFormatPreviewPdf(_repId, _formatName, _formatName, path, ref err,
                System.Linq.Enumerable.ToDictionary(headerFields(), p => p.Name, p => System.Convert.ToString(p.GetValue(this)))))
            {
                System.Windows.MessageBox.Show("Error in generating document: " + err, "Preview", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                return;
            }
            // Opens the generated file in the print preview page with the hardware configuration
            // from PrintingService.
            Presentation.Views.PrintPreviewPage.openPreviewWithPdf(path, printing.getHardwareConfig(), false, false);
        }

        private void Save(object parameter)
        {
            // Nothing is stored unless all four line counts pass validation.
            if (!ValidateForm())
                return;

            try
            {
                // Convert.ToString turns a null text into an empty string and a bool into "True"
                // or "False", the forms loadReportHeader reads back.
                new Controller.Printing.Services.PrintingService().saveReportHeader(_repId, _repSubId, _formatName,
                    System.Linq.Enumerable.ToDictionary(headerFields(), p => p.Name, p => System.Convert.ToString(p.GetValue(this))));
                System.Windows.MessageBox.Show("Report header configuration saved successfully!", "Save", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk);
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show($"An error occurred: {ex.Message}", "Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
        }
        #endregion

        #region Helper Methods
        /// <summary>
        /// Checks the four counts in the order shown and stops at the first failure. Each must
        /// parse as an int of 0 or more, so "0" and " 3" pass while "-1" and "3.0" fail. The colour
        /// and header texts are not checked.
        /// </summary>
        private bool ValidateForm()
        {
            // Check for valid integers for lines settings
            if (!int.TryParse(LinesFirstPagePortrait, out int linesFirstPortrait) || linesFirstPortrait < 0)
            {
                System.Windows.MessageBox.Show("Please enter a valid number for Lines for First Page (Portrait).", "Validation Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
                return false;
            }

            if (!int.TryParse(LinesFirstPageLandscape, out int linesFirstLandscape) || linesFirstLandscape < 0)
            {
                System.Windows.MessageBox.Show("Please enter a valid number for Lines for First Page (Landscape).", "Validation Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
                return false;
            }

            if (!int.TryParse(LinesContinuousPagePortrait, out int linesContinuousPortrait) || linesContinuousPortrait < 0)
            {
                System.Windows.MessageBox.Show("Please enter a valid number for Lines for Continuous Page (Portrait).", "Validation Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
                return false;
            }

            if (!int.TryParse(LinesContinuousPageLandscape, out int linesContinuousLandscape) || linesContinuousLandscape < 0)
            {
                System.Windows.MessageBox.Show("Please enter a valid number for Lines for Continuous Page (Landscape).", "Validation Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
                return false;
            }

            return true;
        }

        /// <summary>A colour as ColorCode keeps it: red in the low byte, then green, then blue (255, the default, is red).</summary>
        public static class ColorCodes
        {
            /// <summary>
            /// Shifts bind tighter than |, so this is r | (g &lt;&lt; 8) | (b &lt;&lt; 16).
            /// (0,128,255) packs to 16744448.
            /// </summary>
            public static int colorCode(byte r, byte g, byte b) => r | g << 8 | b << 16;

            /// <summary>
            /// Inverse of colorCode: each byte is masked out again, so 16744448 gives (0,128,255)
            /// and 255 gives (255,0,0).
            /// </summary>
            public static (byte r, byte g, byte b) colorParts(int code) => ((byte)(code & 0xFF), (byte)(code >> 8 & 0xFF), (byte)(code >> 16 & 0xFF));
        }

        /// <summary>
        /// Text that is not an integer, such as "abc", falls back to a red brush, as does any
        /// exception.
        /// </summary>
        private void UpdateSelectedColor()
        {
            try
            {
                if (int.TryParse(ColorCode, out int colorValue))
                {
                    var (r, g, b) = ColorCodes.colorParts(colorValue);
                    SelectedColorBrush = new SolidColorBrush(Color.FromRgb(r, g, b));
                }
                else
                {
                    SelectedColorBrush = new SolidColorBrush(Colors.Red);
                }
            }
            catch
            {
                SelectedColorBrush = new SolidColorBrush(Colors.Red);
            }
        }
        #endregion
    }
}
