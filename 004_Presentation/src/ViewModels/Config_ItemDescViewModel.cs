using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using Controller;
using Controller.DTOs;
using Controller.Constants;
using Controller.Helpers;
using Presentation.Commands;
using Presentation.Helpers;
using Presentation.Services;

namespace Presentation.ViewModels
{
    // Interface/Class that populates the Item-wise Description Configuration
    // Screen (state defined in VchConfigDTO).
    public class Config_ItemDescViewModel : INotifyPropertyChanged
    {
        #region Constants

        /// <summary>
        /// Mode = 2 for Item-wise Description Mode.
        /// </summary>
        public const int ITEM_DESC_MODE = 2;

        /// <summary>
        /// Mode = 1 for Item Serial No.-wise Description Mode.
        /// </summary>
        public const int SERIAL_DESC_MODE = 1;

        /// <summary>
        /// Maximum number of description lines allowed in Item Desc Mode.
        /// </summary>
        private const int MAX_ITEM_DESC_LINES = 20;

        /// <summary>
        /// Maximum number of description lines allowed in Serial Desc Mode.
        /// </summary>
        private const int MAX_SERIAL_DESC_LINES = 10;

        /// <summary>
        /// Conversion factor: 1 inch = 1440 twips.
        /// </summary>
        private const float TWIPS_PER_INCH = 1440.0f;

        /// <summary>
        /// Default width in twips (3150 twips = 2.1875 inches).
        /// </summary>
        private const float DEFAULT_WIDTH_TWIPS = 3150.0f;

        /// <summary>
        /// Maximum width in inches.
        /// </summary>
        private const double MAX_WIDTH_INCHES = 2.5;

        #endregion

        #region Fields

        /// <summary>
        /// Stored VchConfigDTO passed in through SetData.
        /// </summary>
        private VchConfigDTO _vchConfigDTO;

        /// <summary>
        /// Maximum description lines allowed based on mode.
        /// </summary>
        private int _maxDescLines;

        /// <summary>
        /// Whether this ViewModel is running in popup (pop-over) mode.
        /// </summary>
        private bool _isPopupMode;

        #endregion

        #region INotifyPropertyChanged

        /// <summary>
        /// Event raised when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        protected void onPropertyChanged([CallerMemberName] string prop = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(prop));
        }

        #endregion

        #region Properties

        /// <summary>
        /// Configuration mode: 2 = ItemDescConfig, 1 = serial desc config.
        /// </summary>
        public int Mode { get; private set; }

        /// <summary>
        /// When true, the window is running in popup (dialog) mode.
        /// </summary>
        public bool IsPopupMode
        {
            get => _isPopupMode;
            set { _isPopupMode = value; onPropertyChanged(nameof(IsPopupMode)); }
        }

        /// <summary>
        /// Event raised to request window close (for RelayCommand close behavior).
        /// Used when ViewModel needs to trigger window closure programmatically.
        /// </summary>
        public event EventHandler<ItemDescConfigResultEventArgs> RequestClose;

        /// <summary>
        /// Top menu master view model for the window chrome.
        /// </summary>
        public TopBarMenuMasterViewModel TopMenu { get; set; }

        /// <summary>
        /// Whether the view should show Item-wise Description config mode (Mode 2).
        /// </summary>
        public bool IsItemDescMode => Mode == ITEM_DESC_MODE;

        /// <summary>
        /// Whether the view should show Serial Description config mode (Mode 1).
        /// </summary>
        public bool IsSerialDescMode => Mode == SERIAL_DESC_MODE;

        /// <summary>
        /// Maximum number of description lines allowed based on current mode.
        /// Item Desc Mode = 20, Serial Desc Mode = 10.
        /// </summary>
        public int MaxDescLines => Mode == ITEM_DESC_MODE ? MAX_ITEM_DESC_LINES : MAX_SERIAL_DESC_LINES;

        /// <summary>
        /// Collection of description line items for the data grid.
        /// Contains 20 lines in Item Desc Mode, 10 lines in Serial Desc Mode.
        /// </summary>
        public ObservableCollection<DescriptionLineItem> DescriptionLines { get; set; }

        /// <summary>
        /// Left column lines for two-column layout (Item Desc Mode only).
        /// Lines 1-10 displayed in left column.
        /// </summary>
        public ObservableCollection<DescriptionLineItem> LeftColumnLines { get; set; }

        /// <summary>
        /// Right column lines for two-column layout (Item Desc Mode only).
        /// Lines 11-20 displayed in right column.
        /// </summary>
        public ObservableCollection<DescriptionLineItem> RightColumnLines { get; set; }

        /// <summary>
        /// Number of description lines configured (ItemDescCount binding).
        /// </summary>
        private string _itemDescCount;
        public string ItemDescCount
        {
            get => _itemDescCount;
            set
            {
                _itemDescCount = value;
                onPropertyChanged("ItemDescCount");
                updateGridVisibility();
                updateFormulaAvailability();
            }
        }

        /// <summary>
        /// Pick Item Description through F4 button.
        /// </summary>
        private bool _pickItemDescThroughF4;
        public bool PickItemDescThroughF4
        {
            get => _pickItemDescThroughF4;
            set { _pickItemDescThroughF4 = value; onPropertyChanged("PickItemDescThroughF4"); }
        }

        /// <summary>
        /// Start line for Item Sizing Information range.
        /// </summary>
        private string _sizingFromLine;
        public string SizingFromLine
        {
            get => _sizingFromLine;
            set { _sizingFromLine = value; onPropertyChanged("SizingFromLine"); updateFormulaAvailability(); }
        }

        /// <summary>
        /// End line for Item Sizing Information range.
        /// </summary>
        private string _sizingToLine;
        public string SizingToLine
        {
            get => _sizingToLine;
            set { _sizingToLine = value; onPropertyChanged("SizingToLine"); updateFormulaAvailability(); }
        }

        /// <summary>
        /// Whether to specify a custom formula for Item Sizing Information.
        /// </summary>
        private bool _specifyFormula;
        /// <summary>
        /// Turning the formula on is ignored while CanEnableFormula is false; turning it off also
        /// clears FormulaText, so the text never outlives the switch.
        /// </summary>
        public bool SpecifyFormula
        {
            get => _specifyFormula;
            set
            {
                // A rejected true raises no PropertyChanged, so a bound checkbox keeps showing its
                // own value until another change notifies.
                if (value && !CanEnableFormula) return;
                _specifyFormula = value;
                onPropertyChanged("SpecifyFormula");
                IsFormulaEnabled = _specifyFormula;
                if (!IsFormulaEnabled)
                {
                    FormulaText = string.Empty;
                }
            }
        }

        /// <summary>
        /// Whether SpecifyFormula can be enabled (off-form IsEnabled guard).
        /// Checks that all prerequisites are met.
        /// </summary>
        public bool CanEnableFormula
        {
            // True only when sizing is enabled company-wide and 1 <= from <= to; the upper bound
            // against the line count applies only when ItemDescCount parses, so a blank or
            // non-numeric count does not block the formula.
            get
            {
                if (!IsSizingInfoEnabled) return false;
                int from;
                if (!int.TryParse(SizingFromLine, out from) || from <= 0) return false;
                int to;
                if (!int.TryParse(SizingToLine, out to) || to <= 0) return false;
                if (from > to) return false;
                int noOfLines;
                if (int.TryParse(ItemDescCount, out noOfLines))
                {
                    if (from > noOfLines || to > noOfLines) return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Whether Item Sizing Information sizing fields are enabled
        /// (company setting).
        /// </summary>
        public bool IsSizingInfoEnabled => CompSettings.EnableItemSizingInfo;

        /// <summary>
        /// Whether the formula text box is enabled.
        /// </summary>
        private bool _isFormulaEnabled;
        public bool IsFormulaEnabled
        {
            get => _isFormulaEnabled;
            set { _isFormulaEnabled = value; onPropertyChanged("IsFormulaEnabled"); }
        }

        /// <summary>
        /// Formula text for Item Sizing Information calculation.
        /// </summary>
        private string _formulaText;
        public string FormulaText
        {
            get => _formulaText;
            set { _formulaText = value; onPropertyChanged("FormulaText"); }
        }

        /// <summary>
        /// Number of serial description lines configured (SerialDescCount binding).
        /// </summary>
        private string _serialDescCount;
        public string SerialDescCount
        {
            get => _serialDescCount;
            set
            {
                _serialDescCount = value;
                onPropertyChanged("SerialDescCount");
                updateGridVisibility();
            }
        }

        /// <summary>
        /// Refreshes grid lines and column width structures without firing validation or grid focus routines.
        /// </summary>
        public void refreshGridOnCountChange()
        {
            // Recomputes visibility only; titles, widths and validation are untouched.
            updateVisibleLines();
            // Important: Re-raise notification so View bindings (like ItemsSource of DataGrid columns) are re-evaluated.
            onPropertyChanged("SerialDescCount");
            onPropertyChanged("ItemDescCount");
        }

        #endregion

        #region Callback Handlers

        /// <summary>
        /// Event raised when Save operation completes successfully.
        /// Subscribers can use this to trigger follow-up actions.
        /// </summary>
        public event Action<VchConfigDTO> OnSaveCompleted;
        /// <summary>
        /// Event raised when user requests to close the Config Item Desc window.
        /// Window subscribes to handle actual close operation.
        /// </summary>
        public event Action OnCloseRequested;

        /// <summary>
        /// Raise SaveCompleted event with DTO.
        /// </summary>
        public void RaiseSaveCompleted(VchConfigDTO dto) => OnSaveCompleted?.Invoke(dto);

        /// <summary>
        /// Raise CloseRequested event.
        /// </summary>
        public void RaiseCloseRequested() => OnCloseRequested?.Invoke();

        /// <summary>
        /// Raise RequestClose event with result arguments.
        /// </summary>
        public void RaiseRequestClose(ItemDescConfigResultEventArgs args) => RequestClose?.Invoke(this, args);

        #endregion

        #region Commands

        /// <summary>
        /// Save command for Item Desc Mode (Mode = ITEM_DESC_MODE).
        /// </summary>
        public ICommand SaveItemDescCommand { get; set; }

        /// <summary>
        /// Save command for Serial Desc Mode (Mode = SERIAL_DESC_MODE).
        /// </summary>
        public ICommand SaveSerialDescCommand { get; set; }

        #endregion

        #region Constructor

        // Titles(1..20) and SerialDescTitles(1..10)
        public string[] ItemDescTitles { get; set; } = new string[21]; // index 1..20
        public string[] SerialDescTitles { get; set; } = new string[11]; // index 1..10
        public double[] SerialDescWidths { get; set; } = new double[11]; // index 1..10

        /// <summary>
        /// Initializes a new instance of Config_ItemDescViewModel.
        /// </summary>
        /// <param name="configMode">SERIAL_DESC_MODE (1) for Serial Desc, ITEM_DESC_MODE (2) for Item Desc.</param>
        /// <param name="isPopupMode">True when opened via PopOverWindow.</param>
        public Config_ItemDescViewModel(int configMode, bool isPopupMode = false)
        {
            Mode = configMode;
            _isPopupMode = isPopupMode;
            // Chosen once here; any mode other than 2 gets the serial limit of 10.
            _maxDescLines = (Mode == ITEM_DESC_MODE) ? MAX_ITEM_DESC_LINES : MAX_SERIAL_DESC_LINES;

            // Initialize collections
            DescriptionLines = new ObservableCollection<DescriptionLineItem>();
            LeftColumnLines = new ObservableCollection<DescriptionLineItem>();
            RightColumnLines = new ObservableCollection<DescriptionLineItem>();

            // Initialize Top Menu
            TopMenu = new TopBarMenuMasterViewModel();
            TopMenu.BackCommand = new RelayCommand(_ => onBackCommand());
            TopMenu.BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png");
            TopMenu.StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png");
            TopMenu.SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png");
            TopMenu.Export1Source = ImageLoader.LoadImage("Assets/Icons/Red_Color_Icons/mail.png");
            TopMenu.Export2Source = ImageLoader.LoadImage("Assets/Icons/Red_Color_Icons/mail.png");
            TopMenu.Export3Source = ImageLoader.LoadImage("Assets/Icons/Red_Color_Icons/mail.png");

            // Set titles based on mode
            if (Mode == ITEM_DESC_MODE)
            {
                TopMenu.TitleText = "Item-wise Description Configuration";
            }
            else if (Mode == SERIAL_DESC_MODE)
            {
                TopMenu.TitleText = "Item Serial No.-wise Description Configuration";
            }
            
            // Popup mode swaps the back and star icons for a close icon wired to Cancel.
            if (isPopupMode)
            {
                configureForPopupMode();
            }
            
            // Initialize commands
            initializeCommands();

            // Initialize description lines
            initializeDescriptionLines();

            // Load data based on mode
            loadData();
        }

        /// <summary>
        /// Configure ViewModel for popup (dialog) mode.
        /// </summary>
        private void configureForPopupMode()
        {
            TopMenu.BackCommandSource = null;
            TopMenu.StarSource = null;
            TopMenu.SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/x.png");
            TopMenu.ToggleSettingsCommand = new RelayCommand(_ => onCancelCommand());
        }

        /// <summary>
        /// Back command — triggers Cancel flow.
        /// </summary>
        private void onBackCommand()
        {
            onCancelCommand();
        }

        /// <summary>
        /// Cancel command handler.
        /// </summary>
        private void onCancelCommand()
        {
            RequestClose?.Invoke(this, new ItemDescConfigResultEventArgs(saved: false));
            OnCloseRequested?.Invoke();
        }

        /// <summary>
        /// Update data from parent window (Config_SIGrid via OnUpdate).
        /// </summary>
        /// <param name="vchConfig">VchConfigDTO from Config_SIGrid.</param>
        public void SetData(VchConfigDTO vchConfig)
        {
            // A null input is replaced by a fresh DTO so GetData and save always have an object to
            // fill.
            _vchConfigDTO = vchConfig ?? new VchConfigDTO();

            if (_vchConfigDTO.ItemDescConfig == null)
            {
                _vchConfigDTO.ItemDescConfig = new ItemDescConfigDTO();
            }

            var configData = _vchConfigDTO.ItemDescConfig;

            if (Mode == ITEM_DESC_MODE)
            {
                // Setting the count first matters: SpecifyFormula below is refused unless count
                // and sizing range already make the formula available.
                ItemDescCount = configData.NoOfLines.ToString();
                PickItemDescThroughF4 = configData.PickItemDesc;
                SizingFromLine = configData.StartLineForItemSizingInfo.ToString();
                SizingToLine = configData.EndLineForItemSizingInfo.ToString();
                // If the stored range is invalid for the stored count, this silently loads as off
                // and the next line still restores the text.
                SpecifyFormula = configData.SpecifyFormulaForItemSizingInfo;
                FormulaText = configData.FormulaStrForItemSizingInfo ?? "";

                for (int i = 1; i <= MAX_ITEM_DESC_LINES; i++)
                {
                    // Stored titles are 1-based; entries past the stored array length become "".
                    if (configData.Titles != null && i < configData.Titles.Length)
                        ItemDescTitles[i] = configData.Titles[i] ?? "";
                    else
                        ItemDescTitles[i] = "";
                        
                    if (i <= DescriptionLines.Count)
                        DescriptionLines[i - 1].Title = ItemDescTitles[i];
                }
            }
            else if (Mode == SERIAL_DESC_MODE)
            {
                SerialDescCount = configData.NoOfLines.ToString();

                for (int i = 1; i <= MAX_SERIAL_DESC_LINES; i++)
                {
                    if (configData.Titles != null && i < configData.Titles.Length)
                        SerialDescTitles[i] = configData.Titles[i] ?? "";
                    else
                        SerialDescTitles[i] = "";
                        
                    if (configData.DescWidth != null && i < configData.DescWidth.Length)
                        SerialDescWidths[i] = CommonFnc.twips2Inches(configData.DescWidth[i]);
                    else
                        SerialDescWidths[i] = 0;
                        
                    if (i <= DescriptionLines.Count)
                    {
                        DescriptionLines[i - 1].Title = SerialDescTitles[i];
                        DescriptionLines[i - 1].Width = SerialDescWidths[i];
                    }
                }
            }

            // Visibility follows the new count after all titles are copied, capped to the mode
            // maximum.
            updateVisibleLines();
        }

        /// <summary>
        /// Get the stored VchConfigDTO (for SaveCallback).
        /// </summary>
        public VchConfigDTO GetData() => _vchConfigDTO;

        /// <summary>
        /// Initializes the Save RelayCommands (F48).
        /// </summary>
        private void initializeCommands()
        {
            SaveItemDescCommand = new RelayCommand(saveItemDescExecute);
            SaveSerialDescCommand = new RelayCommand(saveSerialDescExecute);
        }

        /// <summary>
        /// Initializes all description lines based on mode (F49).
        /// Item Desc Mode = 20 lines, Serial Desc Mode = 10 lines.
        /// </summary>
        private void initializeDescriptionLines()
        {
            DescriptionLines.Clear();
            LeftColumnLines.Clear();
            RightColumnLines.Clear();

            int maxLines = MaxDescLines;

            for (int i = 1; i <= maxLines; i++)
            {
                var lineItem = new DescriptionLineItem
                {
                    LineNumber = i,
                    Title = $"L{i}",
                    Width = 0,
                    IsVisible = false
                };

                DescriptionLines.Add(lineItem);

                // For Item Desc Mode, split into two columns
                if (Mode == ITEM_DESC_MODE)
                {
                    // Lines 1..10 go to the left column and 11..20 to the right; the same item
                    // objects are shared with DescriptionLines, so edits show in both.
                    if (i <= MAX_SERIAL_DESC_LINES)
                    {
                        LeftColumnLines.Add(lineItem);
                    }
                    else
                    {
                        RightColumnLines.Add(lineItem);
                    }
                }
            }
        }

        /// <summary>
        /// Updates visibility of description lines based on configured count.
        /// </summary>
        private void updateVisibleLines()
        {
            int noOfLines = 0;

            if (Mode == ITEM_DESC_MODE)
            {
                int.TryParse(ItemDescCount, out noOfLines);
            }
            else
            {
                int.TryParse(SerialDescCount, out noOfLines);
            }

            // Clamps to 0..MaxDescLines so a negative or oversized typed count hides or shows
            // whole lines instead of failing.
            noOfLines = Math.Max(0, Math.Min(noOfLines, MaxDescLines));

            for (int i = 0; i < DescriptionLines.Count; i++)
            {
                DescriptionLines[i].IsVisible = (i < noOfLines);
            }
        }

        /// <summary>
        /// Updates UI grid visibility when count changes.
        /// </summary>
        private void updateGridVisibility()
        {
            onPropertyChanged("ItemDescCount");
            onPropertyChanged("SerialDescCount");
        }

        /// <summary>
        /// Re-evaluates CanEnableFormula and forces off if field values went soft-invalid.
        /// Called when sizing-related or description-line-related fields change.
        /// </summary>
        private void updateFormulaAvailability()
        {
            onPropertyChanged(nameof(CanEnableFormula));
            // Writes the field directly instead of through SpecifyFormula so no second guard check
            // runs; the notification and clearing are done by hand.
            if (!CanEnableFormula && _specifyFormula)
            {
                _specifyFormula = false;
                onPropertyChanged(nameof(SpecifyFormula));
                IsFormulaEnabled = false;
                FormulaText = string.Empty;
            }
        }

        /// <summary>
        /// Loads configuration data based on mode (F60).
        /// Called from constructor.
        /// </summary>
        private void loadData()
        {
            try
            {
                if (Mode == SERIAL_DESC_MODE)
                {
                    loadSerialDescData();
                }
                else
                {
                    loadItemDescData();
                }
            }
            catch (Exception)
            {
                initializeDefaults();
            }
        }

        /// <summary>
        /// Loads serial description data from CompSettings (F60 - Serial).
        /// </summary>
        private void loadSerialDescData()
        {
            int noOfLines = CompSettings.ItemSNDescLines;
            // A stored count of zero or less falls back to four lines.
            if (noOfLines <= 0) noOfLines = 4; // Default

            SerialDescCount = noOfLines.ToString();

            // Load titles and widths
            for (int i = 1; i <= MAX_SERIAL_DESC_LINES; i++)
            {
                if (i <= DescriptionLines.Count)
                {
                    var line = DescriptionLines[i - 1];

                    // Titles past the count, or missing/empty in the settings array, get
                    // "Description n" so later validation sees a non-blank title.
                    if (i <= noOfLines && CompSettings.ItemSNDesc != null && i < CompSettings.ItemSNDesc.Length &&
                        !string.IsNullOrEmpty(CompSettings.ItemSNDesc[i]))
                    {
                        line.Title = CompSettings.ItemSNDesc[i];
                    }
                    else
                    {
                        line.Title = $"Description {i}";
                    }
                    SerialDescTitles[i] = line.Title;

                    float widthTwips = 0;
                    if (i <= noOfLines && CompSettings.ItemSNDescWidth != null && i < CompSettings.ItemSNDescWidth.Length)
                    {
                        widthTwips = CompSettings.ItemSNDescWidth[i];
                    }

                    // e.g. 3150 twips / 1440 = 2.1875 inches.
                    line.Width = twipsToInches(widthTwips);
                    SerialDescWidths[i] = line.Width;

                    line.IsVisible = (i <= noOfLines);
                }
            }
        }

        /// <summary>
        /// Loads item description data (F60 - Item).
        /// </summary>
        private void loadItemDescData()
        {
            initializeDefaults();
        }

        /// <summary>
        /// Initializes default values when no data is available.
        /// </summary>
        private void initializeDefaults()
        {
            // Item mode starts with zero lines and "Ln" placeholder titles, which validateTitle
            // rejects, so every used line needs a real title before saving.
            if (Mode == ITEM_DESC_MODE)
            {
                ItemDescCount         = "0";
                PickItemDescThroughF4 = false;
                SpecifyFormula        = false;
                SizingFromLine        = string.Empty;
                SizingToLine          = string.Empty;
                FormulaText           = string.Empty;

                for (int i = 0; i < DescriptionLines.Count; i++)
                {
                    DescriptionLines[i].Title = $"L{i + 1}";
                    DescriptionLines[i].Width = 0;
                    DescriptionLines[i].IsVisible = false;

                    ItemDescTitles[i + 1] = DescriptionLines[i].Title;
                }
            }
            else
            {
                // Serial mode starts with four visible lines named "Description n" and zero width,
                // which validateWidth rejects until a width is entered.
                SerialDescCount = "4";

                for (int i = 0; i < DescriptionLines.Count; i++)
                {
                    DescriptionLines[i].Title = $"Description {i + 1}";
                    DescriptionLines[i].Width = 0;
                    DescriptionLines[i].IsVisible = (i < 4);

                    SerialDescTitles[i + 1] = DescriptionLines[i].Title;
                    SerialDescWidths[i + 1] = 0;
                }
            }
        }

        #endregion

        #region Command Handlers

        /// <summary>
        /// Save command handler for Item Desc Mode.
        /// Validates and saves configuration.
        /// </summary>
        private void saveItemDescExecute(object _)
        {
            // Count is checked first so noOfLines below is known to be between 1 and the mode
            // maximum; a negative count passes validation but makes the later loops run zero
            // times.
            if (!validateItemDescCount()) return;

            int noOfLines;
            int.TryParse(ItemDescCount, out noOfLines);

            // Grid titles are checked, then the ItemDescTitles array; only DescriptionLines titles
            // go into the result, while configData.Titles is filled from ItemDescTitles.
            for (int i = 0; i < noOfLines && i < DescriptionLines.Count; i++)
            {
                string errorMsg;
                if (!validateTitle(DescriptionLines[i].Title, i + 1, noOfLines, out errorMsg))
                {
                    PopupService.Instance.FieldInvalidMsg(errorMsg, "Invalid Data");
                    return;
                }
                ItemDescTitles[i + 1] = DescriptionLines[i].Title;
            }

            for (int lineNo = 1; lineNo <= noOfLines; lineNo++)
            {
                string errorMsg;
                if (!validateTitle(ItemDescTitles[lineNo], lineNo, noOfLines, out errorMsg))
                {
                    PopupService.Instance.FieldInvalidMsg(errorMsg, "Validation Error");
                    return;
                }
            }

            if (!validateSizingLines()) return;

            // Formula checks run after the sizing range is validated, because validateFormula
            // relies on that range to decide which Ln operands are allowed.
            if (SpecifyFormula)
            {
                if (string.IsNullOrWhiteSpace(FormulaText))
                {
                    PopupService.Instance.FieldInvalidMsg("You have not specified the Formula.", "Formula Not Specified!");
                    return;
                }
                string formulaErr;
                if (!validateFormula(out formulaErr))
                {
                    PopupService.Instance.FieldInvalidMsg(formulaErr, "Invalid Formula");
                    return;
                }
            }

            // Result arrays are 1-based: entry n holds line n, and index 0 is left unused.
            var result = new ItemDescConfigResultEventArgs(saved: true)
            {
                NoOfLines = noOfLines
            };

            for (int lineNo = 0; lineNo < noOfLines && lineNo < DescriptionLines.Count; lineNo++)
            {
                result.Titles[lineNo + 1] = DescriptionLines[lineNo].Title;
                // Widths go back to twips, e.g. 2.1875 in * 1440 = 3150 twips.
                result.Widths[lineNo + 1] = inchesToTwips(DescriptionLines[lineNo].Width);
            }

            if (_vchConfigDTO == null)
                _vchConfigDTO = new VchConfigDTO();
            if (_vchConfigDTO.ItemDescConfig == null)
                _vchConfigDTO.ItemDescConfig = new ItemDescConfigDTO();

            var configData = _vchConfigDTO.ItemDescConfig;

            configData.NoOfLines = noOfLines;
            configData.PickItemDesc = PickItemDescThroughF4;

            int sizingFrom, sizingTo;
            int.TryParse(SizingFromLine, out sizingFrom);
            int.TryParse(SizingToLine, out sizingTo);
            configData.StartLineForItemSizingInfo = sizingFrom;
            configData.EndLineForItemSizingInfo = sizingTo;
            configData.SpecifyFormulaForItemSizingInfo = SpecifyFormula;
            configData.FormulaStrForItemSizingInfo = FormulaText;

            // Titles are rebuilt at size 21 (index 1..20), so lines beyond the new count are
            // dropped rather than kept from the old config.
            configData.Titles = new string[21];
            for (int i = 1; i <= noOfLines; i++)
            {
                configData.Titles[i] = ItemDescTitles[i] ?? "";
            }

            // RequestClose carries the result, OnSaveCompleted the updated DTO, then the window is
            // asked to close; subscribers may depend on this order.
            RequestClose?.Invoke(this, result);
            OnSaveCompleted?.Invoke(_vchConfigDTO);
            OnCloseRequested?.Invoke();
        }

        /// <summary>
        /// Save command handler for Serial Desc Mode.
        /// Validates and saves configuration.
        /// </summary>
        private void saveSerialDescExecute(object _)
        {
            // Serial mode checks titles and widths both from the grid and from the
            // SerialDescTitles/SerialDescWidths arrays; the result uses the grid values, the DTO
            // the arrays.
            if (!validateSerialDescCount()) return;

            int noOfLines;
            int.TryParse(SerialDescCount, out noOfLines);

            for (int i = 0; i < noOfLines && i < DescriptionLines.Count; i++)
            {
                string errorMsg;
                if (!validateTitle(DescriptionLines[i].Title, i + 1, noOfLines, out errorMsg))
                {
                    PopupService.Instance.FieldInvalidMsg(errorMsg, "Invalid Data");
                    return;
                }
            }

            for (int i = 0; i < noOfLines && i < DescriptionLines.Count; i++)
            {
                string errorMsg;
                if (!validateWidth(DescriptionLines[i].Width, i + 1, out errorMsg))
                {
                    PopupService.Instance.FieldInvalidMsg(errorMsg, "Invalid Data");
                    return;
                }
                SerialDescTitles[i + 1] = DescriptionLines[i].Title;
                SerialDescWidths[i + 1] = DescriptionLines[i].Width;
            }

            for (int lineNo = 1; lineNo <= noOfLines; lineNo++)
            {
                string errorMsg;
                if (!validateTitle(SerialDescTitles[lineNo], lineNo, noOfLines, out errorMsg))
                {
                    PopupService.Instance.FieldInvalidMsg(errorMsg, "Validation Error");
                    return;
                }
                if (!validateWidth(SerialDescWidths[lineNo], lineNo, out errorMsg))
                {
                    PopupService.Instance.FieldInvalidMsg(errorMsg, "Validation Error");
                    return;
                }
            }

            var result = new ItemDescConfigResultEventArgs(saved: true)
            {
                NoOfLines = noOfLines
            };

            for (int lineNo = 0; lineNo < noOfLines && lineNo < DescriptionLines.Count; lineNo++)
            {
                var line = DescriptionLines[lineNo];
                result.Titles[lineNo + 1] = line.Title;
                result.Widths[lineNo + 1] = inchesToTwips(line.Width);
            }

            if (_vchConfigDTO == null)
                _vchConfigDTO = new VchConfigDTO();
            if (_vchConfigDTO.ItemDescConfig == null)
                _vchConfigDTO.ItemDescConfig = new ItemDescConfigDTO();

            var configData = _vchConfigDTO.ItemDescConfig;

            configData.NoOfLines = noOfLines;

            // Arrays sized 11 hold lines 1..10; widths are stored in twips as float.
            configData.Titles = new string[11];
            configData.DescWidth = new float[11];
            for (int i = 1; i <= noOfLines; i++)
            {
                configData.Titles[i] = SerialDescTitles[i] ?? "";
                configData.DescWidth[i] = (float)CommonFnc.inches2Twips(SerialDescWidths[i]);
            }

            RequestClose?.Invoke(this, result);
            OnSaveCompleted?.Invoke(_vchConfigDTO);
            OnCloseRequested?.Invoke();
        }

        #endregion

        #region Validation Methods

        /// <summary>
        /// Validates Item Desc Count (F56 - Item Desc).
        /// </summary>
        /// <returns>true if valid; false otherwise.</returns>
        public bool validateItemDescCount()
        {
            // A blank count gets the same "cannot be Zero" message as 0.
            if (string.IsNullOrWhiteSpace(ItemDescCount))
            {
                PopupService.Instance.FieldInvalidMsg("No. of lines cannot be Zero.", "Invalid Data");
                return false;
            }

            int noOfLines;
            if (!int.TryParse(ItemDescCount, out noOfLines))
            {
                PopupService.Instance.FieldInvalidMsg("No. of lines must be a valid number.", "Invalid Data");
                return false;
            }

            if (noOfLines == 0)
            {
                PopupService.Instance.FieldInvalidMsg("No. of lines cannot be Zero.", "Invalid Data");
                return false;
            }

            // _maxDescLines is fixed at construction: 20 in Item mode, 10 otherwise.
            if (noOfLines > _maxDescLines)
            {
                PopupService.Instance.FieldInvalidMsg($"No. of lines should be <={_maxDescLines}.", "Invalid Data");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Validates Serial Desc Count (F57 - Serial Desc).
        /// Mirrors Item Desc Count validation.
        /// </summary>
        /// <returns>true if valid; false otherwise.</returns>
        public bool validateSerialDescCount()
        {
            if (string.IsNullOrWhiteSpace(SerialDescCount))
            {
                PopupService.Instance.FieldInvalidMsg("No. of lines cannot be Zero.", "Invalid Data");
                return false;
            }

            int noOfLines;
            if (!int.TryParse(SerialDescCount, out noOfLines))
            {
                PopupService.Instance.FieldInvalidMsg("No. of lines must be a valid number.", "Invalid Data");
                return false;
            }

            if (noOfLines == 0)
            {
                PopupService.Instance.FieldInvalidMsg("No. of lines cannot be Zero.", "Invalid Data");
                return false;
            }

            if (noOfLines > _maxDescLines)
            {
                PopupService.Instance.FieldInvalidMsg($"No. of lines should be <={_maxDescLines}.", "Invalid Data");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Validates title for a line (F58 - Titles).
        /// </summary>
        private bool validateTitle(string title, int lineNo, int noOfLines, out string errorMsg)
        {
            errorMsg = string.Empty;

            // Titles may not be blank or equal any placeholder "L1".."Ln" for the current count,
            // case-insensitive and trimmed, so an untouched default "L3" cannot be saved.
            if (string.IsNullOrWhiteSpace(title))
            {
                errorMsg = $"Title for Line No. {lineNo} is Blank.";
                return false;
            }

            for (int i = 1; i <= noOfLines; i++)
            {
                if (string.Equals(title.Trim(), $"L{i}", StringComparison.OrdinalIgnoreCase))
                {
                    errorMsg = $"You can not specify 'L{i}' as Title for Line No. {lineNo}";
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Validates width for a line (F59 - Widths).
        /// </summary>
        private bool validateWidth(double width, int lineNo, out string errorMsg)
        {
            errorMsg = string.Empty;

            // Widths are inches; anything under 0.001 counts as zero and the upper limit is 2.5
            // inches (3600 twips). Negatives pass the zero test only when their magnitude is 0.001
            // or more.
            if (Math.Abs(width) < 0.001)
            {
                errorMsg = $"Width for Line No. {lineNo} is Zero.";
                return false;
            }

            if (width > MAX_WIDTH_INCHES)
            {
                errorMsg = $"Width for Line No. {lineNo} is Greater than {MAX_WIDTH_INCHES}.";
                return false;
            }

            return true;
        }

        /// <summary>
        /// Validates all titles.
        /// Called before saving configuration.
        /// </summary>
        /// <returns>true if all titles valid; false otherwise.</returns>
        public bool validateTitles()
        {
            // Uses the count for the current mode; an unparsable count gives zero and nothing is
            // checked.
            int noOfLines = 0;

            if (Mode == ITEM_DESC_MODE)
            {
                int.TryParse(ItemDescCount, out noOfLines);
            }
            else
            {
                int.TryParse(SerialDescCount, out noOfLines);
            }

            for (int i = 0; i < noOfLines && i < DescriptionLines.Count; i++)
            {
                DescriptionLineItem line = DescriptionLines[i];
                string errorMsg;
                if (!validateTitle(line.Title, i + 1, noOfLines, out errorMsg))
                {
                    PopupService.Instance.FieldInvalidMsg(errorMsg, "Invalid Data");
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Validates all widths.
        /// Called before saving configuration.
        /// </summary>
        /// <returns>true if all widths valid; false otherwise.</returns>
        public bool validateWidths()
        {
            // Widths are validated only in serial mode; item mode has no width input.
            if (Mode != SERIAL_DESC_MODE) return true;

            int noOfLines = 0;
            int.TryParse(SerialDescCount, out noOfLines);

            for (int i = 0; i < noOfLines && i < DescriptionLines.Count; i++)
            {
                DescriptionLineItem line = DescriptionLines[i];
                string errorMsg;
                if (!validateWidth(line.Width, i + 1, out errorMsg))
                {
                    PopupService.Instance.FieldInvalidMsg(errorMsg, "Invalid Data");
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// A range of 0 to 0 (or blank fields, which parse to 0) means no sizing range and is
        /// accepted; otherwise the start must be non-zero, neither end may exceed the line count,
        /// and start &lt;= end.
        /// </summary>
        public bool validateSizingLines()
        {
            if (Mode != ITEM_DESC_MODE) return true;

            int from, to, noOfLines;
            int.TryParse(SizingFromLine, out from);
            int.TryParse(SizingToLine, out to);
            int.TryParse(ItemDescCount, out noOfLines);

            // from > 0 with to == 0 is not caught by the zero check; it fails later on from > to.
            if (from == 0 && to == 0) return true;

            if (from == 0 && to > 0)
            {
                PopupService.Instance.FieldInvalidMsg(
                    "Start Line can not be Zero for Item Sizing Information.",
                    "Validation Error");
                return false;
            }

            if (from > noOfLines || to > noOfLines)
            {
                PopupService.Instance.FieldInvalidMsg(
                    "Start Line or End Line configured for Item Sizing Information cannot be greater than No. of Description Lines.",
                    "Validation Error");
                return false;
            }

            if (from > to)
            {
                PopupService.Instance.FieldInvalidMsg(
                    "Start Line can not be greater than End Line for Item Sizing Information.",
                    "Validation Error");
                return false;
            }

            return true;
        }

        private bool validateFormula(out string errorMsg)
        {
            errorMsg = string.Empty;

            if (string.IsNullOrWhiteSpace(FormulaText))
            {
                errorMsg = "You have not specified the Formula.";
                return false;
            }

            int from, to;
            int.TryParse(SizingFromLine, out from);
            int.TryParse(SizingToLine, out to);

            // Builds the allowed-line list for error messages, e.g. from=2, to=4 gives
            // "[L2,L3,L4]"; with from > to it stays "[]".
            string lineRange = "[";
            for (int i = from; i <= to; i++)
            {
                lineRange += $"L{i}";
                if (i < to) lineRange += ",";
            }
            lineRange += "]";

            // The formula is trimmed and upper-cased before checks, so "l3" passes as "L3"; when
            // outer brackets are added, the normalised text is also written back to FormulaText,
            // so a failed validation still leaves the box changed.
            string formula = FormulaText.Trim().ToUpper();

            // A formula wrapped on only one side, e.g. "(L1+L2", gets a second pair, giving
            // "((L1+L2)"; the bracket count below then rejects it.
            if (!formula.StartsWith("(") || !formula.EndsWith(")"))
            {
                formula = "(" + formula + ")";
                FormulaText = formula;
            }

            // Equal counts are needed but not enough: ")L1(" passes here and fails in
            // validateBracketSequence.
            int leftBracketCount = 0, rightBracketCount = 0;
            foreach (char c in formula)
            {
                if (c == '(') leftBracketCount++;
                else if (c == ')') rightBracketCount++;
            }

            if (leftBracketCount != rightBracketCount)
            {
                errorMsg = "No. of Left Brackets and Right Brackets not same.";
                return false;
            }

            // Splitting on operators, brackets and whitespace leaves only operands; each must be a
            // number or "L" plus a line number inside the sizing range.
            var tokens = System.Text.RegularExpressions.Regex.Split(formula, @"[\+\-\*\/\(\)\s]+");
            foreach (string token in tokens)
            {
                if (string.IsNullOrWhiteSpace(token)) continue;
                double num;
                // double.TryParse uses the current culture, so a numeric constant like "1.5" is
                // accepted only where "." is the decimal separator there.
                if (double.TryParse(token, out num)) continue;

                if (token.StartsWith("L"))
                {
                    int lineNum;
                    if (int.TryParse(token.Substring(1), out lineNum))
                    {
                        if (lineNum < from || lineNum > to)
                        {
                            errorMsg = "Only Line Numbers " + lineRange + " or +,-,*,/,(,) Operators are allowed in Formula.";
                            return false;
                        }
                    }
                    else
                    {
                        errorMsg = "Only Line Numbers " + lineRange + " or +,-,*,/,(,) Operators are allowed in Formula.";
                        return false;
                    }
                }
                else
                {
                    errorMsg = "Only Line Numbers " + lineRange + " or +,-,*,/,(,) Operators are allowed in Formula.";
                    return false;
                }
            }

            // Operator order is checked after token checks, so a formula with a bad operand
            // reports that first; "L1++L2" passes tokenising and fails here.
            if (!validateOperatorSequence(formula, out errorMsg)) return false;
            if (!validateBracketSequence(formula, out errorMsg)) return false;

            return true;
        }

        private bool validateOperatorSequence(string formula, out string errorMsg)
        {
            errorMsg = string.Empty;
            bool lastWasOperator = false;

            // Spaces are skipped but brackets reset the flag, so "L1+(-L2)" passes while "L1+ -L2"
            // fails.
            foreach (char c in formula)
            {
                if (c == '+' || c == '-' || c == '*' || c == '/')
                {
                    if (lastWasOperator)
                    {
                        errorMsg = "Two Consecutive Operators not allowed.";
                        return false;
                    }
                    lastWasOperator = true;
                }
                else if (c != ' ')
                {
                    lastWasOperator = false;
                }
            }

            return true;
        }

        /// <summary>
        /// The running depth must never go negative and must end at zero, e.g. "(L1))" fails at the
        /// second ')'.
        /// </summary>
        private bool validateBracketSequence(string formula, out string errorMsg)
        {
            errorMsg = string.Empty;
            int openCount = 0;
            foreach (char c in formula)
            {
                if (c == '(') openCount++;
                else if (c == ')')
                {
                    openCount--;
                    if (openCount < 0)
                    {
                        errorMsg = "Sequence of Brackets not correct.";
                        return false;
                    }
                }
            }
            if (openCount != 0)
            {
                errorMsg = "Sequence of Brackets not correct.";
                return false;
            }
            return true;
        }

        #endregion

        #region Helper Methods

        /// <summary>
        /// Converts twips to inches.
        /// </summary>
        private float twipsToInches(float twips)
        {
            return twips / TWIPS_PER_INCH;
        }

        /// <summary>
        /// Converts inches to twips.
        /// </summary>
        private float inchesToTwips(double inches)
        {
            return (float)(inches * TWIPS_PER_INCH);
        }

        #endregion
    }

    /// <summary>
    /// Represents a single description line item in the grid.
    /// </summary>
    public class DescriptionLineItem : INotifyPropertyChanged
    {
        private int _lineNumber;
        private string _title;
        private double _width;
        private bool _isVisible;

        public event PropertyChangedEventHandler PropertyChanged;

        protected void onPropertyChanged([CallerMemberName] string prop = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(prop));
        }

        /// <summary>
        /// Line number (1-20).
        /// </summary>
        public int LineNumber
        {
            get => _lineNumber;
            set
            {
                _lineNumber = value;
                onPropertyChanged("LineNumber");
                onPropertyChanged("LineLabel");
            }
        }

        /// <summary>
        /// Line label for display (e.g., "L1", "L2").
        /// </summary>
        public string LineLabel => $"L{LineNumber}";

        /// <summary>
        /// Description title for this line.
        /// </summary>
        public string Title
        {
            get => _title;
            set { _title = value; onPropertyChanged("Title"); }
        }

        /// <summary>
        /// Description width in inches.
        /// </summary>
        public double Width
        {
            get => _width;
            set { _width = value; onPropertyChanged("Width"); }
        }

        /// <summary>
        /// Whether this line is visible based on configured line count.
        /// </summary>
        public bool IsVisible
        {
            get => _isVisible;
            set { _isVisible = value; onPropertyChanged("IsVisible"); }
        }
    }
}
