/*
 * Holds the closing stock figures for one master account across twelve months, April to March, as
 * bound text per month: an unsigned value, a "C" or "D" mode and a freeze flag. Init stores the
 * master, clamps the month, builds the header and calls loadData, which reads the service's folio
 * and writes each month through setMonth. getMonth works the other way, turning a month's text and
 * mode back into a signed number. The GP ratio popup parses a ratio and, when the current month is
 * not frozen, asks the service for a figure and writes it into that month alone. Save gathers the
 * twelve signed values and freeze flags through getMonth and hands them to the service in one
 * call.
 */
using Controller.Services;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;

namespace Presentation.ViewModels
{
    public class ClosingStocksViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        // Top bar menu
        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

        /// <summary>
        /// One service instance per view model serves the folio read, the stock-group lookup, the
        /// GP ratio calculation and the save.
        /// </summary>
        private readonly MasterService _masterService = new MasterService();

        /// <summary>
        /// Shown until Init replaces it with the master's name added; for example MasterName
        /// "Stock" gives "Closing Stock Values - 'Stock'".
        /// </summary>
        private string _headerText = "Closing Stock Values";
        /// <summary>
        /// 1-based month in financial order (1 = April, 10 = January, 12 = March), matching
        /// s_monthNames and the setMonth/getMonth cases. Init sets it from finMonth, and the GP
        /// popup reads and writes this month. Its setter raises no change notification.
        /// </summary>
        public int CurrentMonthIndex { get; set; } = 1;

        // GP Ratio popup
        private bool _isGpRatioPopupOpen = false;
        /// <summary>
        /// Bound to the ratio input; openGpRatioPopup resets it to "0.00" on every opening, so an
        /// earlier entry does not carry over.
        /// </summary>
        private string _gpRatioText = "0.00";

        /// <summary>
        /// initializeDefaults marks every month frozen, so until Init loads the real flags, opening
        /// the GP popup shows only the frozen warning for April (CurrentMonthIndex starts at 1).
        /// </summary>
        public ClosingStocksViewModel()
        {
            SaveCommand = new Commands.RelayCommand(executeSave, canExecuteSave);
            OpenGpRatioCommand = new Commands.RelayCommand(_ => openGpRatioPopup());
            ApplyGpRatioCommand = new Commands.RelayCommand(_ => applyGpRatioPopup());
            CloseGpRatioCommand = new Commands.RelayCommand(_ => IsGpRatioPopupOpen = false);
            CloseInfoCommand = new Commands.RelayCommand(_ => IsInfoPopupOpen = false);
            initializeTopMenu();
            initializeDefaults();
        }

        private void initializeTopMenu()
        {
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText        = "Closing Stock Value",
                    UsedForListing   = false,
                    StarSource       = Helpers.ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource= Helpers.ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource    = Helpers.ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand      = new Commands.RelayCommand(backCmdExecute),
                }
            };
        }

        /// <summary>
        /// Goes through RequestClose; nothing is saved on the way out.
        /// </summary>
        private void backCmdExecute(object obj)
        {
            RequestClose();
        }

        /// <summary>
        /// Starting state for each month: zero, debit and frozen. loadData overwrites value, mode
        /// and freeze for all twelve months, so these values only last if Init is never called.
        /// </summary>
        private void initializeDefaults()
        {
            AprilMode     = "D";
            MayMode       = "D";
            JuneMode      = "D";
            JulyMode      = "D";
            AugustMode    = "D";
            SeptemberMode = "D";
            OctoberMode   = "D";
            NovemberMode  = "D";
            DecemberMode  = "D";
            JanuaryMode   = "D";
            FebruaryMode  = "D";
            MarchMode     = "D";

            AprilValue     = "0";
            MayValue       = "0";
            JuneValue      = "0";
            JulyValue      = "0";
            AugustValue    = "0";
            SeptemberValue = "0";
            OctoberValue   = "0";
            NovemberValue  = "0";
            DecemberValue  = "0";
            JanuaryValue   = "0";
            FebruaryValue  = "0";
            MarchValue     = "0";

            AprilFreeze     = true;
            MayFreeze       = true;
            JuneFreeze      = true;
            JulyFreeze      = true;
            AugustFreeze    = true;
            SeptemberFreeze = true;
            OctoberFreeze   = true;
            NovemberFreeze  = true;
            DecemberFreeze  = true;
            JanuaryFreeze   = true;
            FebruaryFreeze  = true;
            MarchFreeze     = true;
        }
        /// <summary>
        /// The setter raises nothing; Init raises the change itself after assigning.
        /// </summary>
        public string MasterName { get; private set; }

        public string HeaderText
        {
            get => _headerText;
            private set { _headerText = value; OnPropertyChanged(nameof(HeaderText)); }
        }

        // ===== EVENTS =====
        public event Action SaveCompleted;
        public event Action CloseRequested;

        /// <summary>Public trigger so the TitleBarControl can call back into VM.</summary>
        public void RequestClose()
        {
            // Does nothing when no handler is attached.
            CloseRequested?.Invoke();
        }

        // -----------------------------------------------------------------
        // GP RATIO POPUP
        // -----------------------------------------------------------------

        public bool IsGpRatioPopupOpen
        {
            // Like the other bound properties here, the setter raises PropertyChanged on every
            // assignment, even when the value is unchanged.
            get => _isGpRatioPopupOpen;
            set { _isGpRatioPopupOpen = value; OnPropertyChanged(nameof(IsGpRatioPopupOpen)); }
        }

        public string GpRatioText
        {
            get => _gpRatioText;
            set { _gpRatioText = value; OnPropertyChanged(nameof(GpRatioText)); }
        }

        public ICommand OpenGpRatioCommand { get; }
        public ICommand ApplyGpRatioCommand { get; }
        public ICommand CloseGpRatioCommand { get; }

        /// <summary>
        /// The freeze check runs before opening: a frozen current month shows the info popup
        /// instead, and the GP popup stays closed.
        /// </summary>
        private void openGpRatioPopup()
        {
            if (IsMonthFrozen(CurrentMonthIndex))
            {
                ShowFrozenWarning(CurrentMonthIndex);
                return;
            }
            GpRatioText = "0.00";
            IsGpRatioPopupOpen = true;
        }

        /// <summary>
        /// Returns true if the month at <paramref name="monthIndex"/> has
        /// its freeze flag set to true.
        /// </summary>
        public bool IsMonthFrozen(int monthIndex)
        {
            // Only the freeze output is used. An index outside 1–12 falls to getMonth's default
            // case and reads as not frozen.
            getMonth(monthIndex, out _, out bool freeze);
            return freeze;
        }

        /// <summary>
        /// Financial-year order starting in April, so entry monthIndex - 1 names the same 1-based
        /// month that setMonth and getMonth use; for example index 10 gives "January".
        /// </summary>
        private static readonly string[] s_monthNames =
        {
            "April", "May", "June", "July", "August", "September",
            "October", "November", "December", "January", "February", "March"
        };

        private static string monthName(int monthIndex)
        {
            // An out-of-range index gives a phrase instead of throwing; index 0 produces "Stock
            // Value for the Month of this month is frozen."
            if (monthIndex < 1 || monthIndex > 12) return "this month";
            return s_monthNames[monthIndex - 1];
        }

        /// <summary>
        /// Shows the frozen warning popup for the given month.
        /// </summary>
        public void ShowFrozenWarning(int monthIndex)
        {
            showInfoPopup("Closing Stock", $"Stock Value for the Month of " + monthName(monthIndex) +" is frozen.");
        }

        /// <summary>
        /// Parsed with invariant culture, so '.' is the decimal point: "12.5" gives 12.5, and a
        /// comma is read as a group separator. On bad text the info popup is shown and the GP popup
        /// stays open for another try.
        /// </summary>
        private void applyGpRatioPopup()
        {
            if (!double.TryParse(GpRatioText,
                System.Globalization.NumberStyles.Any,
                System.Globalization.CultureInfo.InvariantCulture,
                out double gpRatio))
            {
                showInfoPopup("G.P. Ratio", "Please enter a valid G.P. Ratio.");
                return;
            }

            // The popup closes after this call whatever it returns; frozen months have normally
            // been blocked already by openGpRatioPopup.
            applyGpRatioToMonth(CurrentMonthIndex, gpRatio, out _);
            IsGpRatioPopupOpen = false;
        }
        // --- Info / message popup ---
        private bool _isInfoPopupOpen = false;
        private string _infoPopupTitle = "";
        private string _infoPopupMessage = "";

        public bool IsInfoPopupOpen
        {
            get => _isInfoPopupOpen;
            set { _isInfoPopupOpen = value; OnPropertyChanged(nameof(IsInfoPopupOpen)); }
        }

        public string InfoPopupTitle
        {
            get => _infoPopupTitle;
            set { _infoPopupTitle = value; OnPropertyChanged(nameof(InfoPopupTitle)); }
        }

        public string InfoPopupMessage
        {
            get => _infoPopupMessage;
            set { _infoPopupMessage = value; OnPropertyChanged(nameof(InfoPopupMessage)); }
        }

        public ICommand CloseInfoCommand { get; }

        /// <summary>
        /// Overwrites any earlier title and message; there is a single info popup state, which
        /// CloseInfoCommand closes.
        /// </summary>
        private void showInfoPopup(string title, string message)
        {
            InfoPopupTitle   = title;
            InfoPopupMessage = message;
            IsInfoPopupOpen  = true;
        }

        /// <summary>
        /// Must run before the page holds real data. Calling it again reloads all twelve months and
        /// overwrites edits that have not been saved.
        /// </summary>
        public void Init(int masterCode, int finMonth, long branchCode)
        {
            // For the stock group, redirect to its designated stock account.
            if (masterCode == 115)
            {
                // Code 115 is replaced only when the service returns a positive code; a result of
                // zero or below keeps 115.
                int stockAccount = _masterService.getStockAccountForGroup(masterCode);
                if (stockAccount > 0)
                    masterCode = stockAccount;
            }

            _masterCode = masterCode;
            _finMonth   = finMonth;
            _branchCode = branchCode;

            // Example: finMonth 0 or 13 gives 1 (April), and finMonth 4 gives July.
            CurrentMonthIndex = finMonth >= 1 && finMonth <= 12 ? finMonth : 1;

            string name = Controller.Helpers.MasterHelper.masterCode2NameIfExist(masterCode);
            // A null or empty lookup result falls back to "Stock", which then appears in the
            // header as well.
            MasterName = string.IsNullOrEmpty(name) ? "Stock" : name;
            OnPropertyChanged(nameof(MasterName));

            HeaderText = "Closing Stock Values" + " - " + "'" + MasterName + "'";

            loadData();
        }

        private int _masterCode;
        private int _finMonth;
        private long _branchCode;

        /// <summary>
        /// Uses the company currency decimals when they are above zero, otherwise 2. For example,
        /// CurDecimal 3 formats 12.5 as "12.500" in both loadData and applyGpRatioToMonth.
        /// </summary>
        private int valueDecimals()
        {
            return Controller.Constants.CompSettings.CurDecimal > 0
                ? Controller.Constants.CompSettings.CurDecimal
                : 2;
        }

        /// <summary>
        /// Recomputed on every read; no change notification is raised if the setting changes.
        /// </summary>
        public int ValueDecimals => valueDecimals();

        /// <summary>
        /// Folio arrays are read at indexes 1–12, and index 0 is not read. When the folio is null,
        /// every month becomes 0 and not frozen. The sign becomes the mode and the magnitude
        /// becomes the text: -1234.5 with 2 decimals gives mode "D" and "1234.50", while zero and
        /// positive values give "C".
        /// </summary>
        private void loadData()
        {
            var folio = _masterService.getFolioSum(_masterCode);
            int decimals = valueDecimals();

            for (int i = 1; i <= 12; i++)
            {
                double signedVal = folio?.StockVals[i] ?? 0;
                // Any non-zero freeze entry counts as frozen.
                bool freeze = folio != null && folio.FreezeStockVals[i] != 0;

                string mode  = signedVal < 0 ? "D" : "C";
                string value = System.Math.Abs(signedVal).ToString(
                    "F" + decimals.ToString(),
                    System.Globalization.CultureInfo.InvariantCulture);

                setMonth(i, value, mode, freeze);
            }
        }

        /// <summary>
        /// Writes the three bound properties of one month, each raising its own notification. An
        /// index outside 1–12 matches no case and changes nothing.
        /// </summary>
        private void setMonth(int i, string value, string mode, bool freeze)
        {
            switch (i)
            {
                case 1:  AprilValue = value;     AprilMode = mode;     AprilFreeze = freeze;     break;
                case 2:  MayValue = value;       MayMode = mode;       MayFreeze = freeze;       break;
                case 3:  JuneValue = value;      JuneMode = mode;      JuneFreeze = freeze;      break;
                case 4:  JulyValue = value;      JulyMode = mode;      JulyFreeze = freeze;      break;
                case 5:  AugustValue = value;    AugustMode = mode;    AugustFreeze = freeze;    break;
                case 6:  SeptemberValue = value; SeptemberMode = mode; SeptemberFreeze = freeze; break;
                case 7:  OctoberValue = value;   OctoberMode = mode;   OctoberFreeze = freeze;   break;
                case 8:  NovemberValue = value;  NovemberMode = mode;  NovemberFreeze = freeze;  break;
                case 9:  DecemberValue = value;  DecemberMode = mode;  DecemberFreeze = freeze;  break;
                case 10: JanuaryValue = value;   JanuaryMode = mode;   JanuaryFreeze = freeze;   break;
                case 11: FebruaryValue = value;  FebruaryMode = mode;  FebruaryFreeze = freeze;  break;
                case 12: MarchValue = value;     MarchMode = mode;     MarchFreeze = freeze;     break;
            }
        }

        // Returns signed value: positive = Credit (C), negative = Debit (D)
        private void getMonth(int i, out double signedValue, out bool freeze)
        {
            // Reads the bound text rather than a stored number, so whatever the user typed is what
            // gets parsed. Indexes outside 1–12 yield 0 and not frozen.
            string valueStr; string mode;
            switch (i)
            {
                case 1:  valueStr = AprilValue;     mode = AprilMode;     freeze = AprilFreeze;     break;
                case 2:  valueStr = MayValue;       mode = MayMode;       freeze = MayFreeze;       break;
                case 3:  valueStr = JuneValue;      mode = JuneMode;      freeze = JuneFreeze;      break;
                case 4:  valueStr = JulyValue;      mode = JulyMode;      freeze = JulyFreeze;      break;
                case 5:  valueStr = AugustValue;    mode = AugustMode;    freeze = AugustFreeze;    break;
                case 6:  valueStr = SeptemberValue; mode = SeptemberMode; freeze = SeptemberFreeze; break;
                case 7:  valueStr = OctoberValue;   mode = OctoberMode;   freeze = OctoberFreeze;   break;
                case 8:  valueStr = NovemberValue;  mode = NovemberMode;  freeze = NovemberFreeze;  break;
                case 9:  valueStr = DecemberValue;  mode = DecemberMode;  freeze = DecemberFreeze;  break;
                case 10: valueStr = JanuaryValue;   mode = JanuaryMode;   freeze = JanuaryFreeze;   break;
                case 11: valueStr = FebruaryValue;  mode = FebruaryMode;  freeze = FebruaryFreeze;  break;
                case 12: valueStr = MarchValue;     mode = MarchMode;     freeze = MarchFreeze;     break;
                default: valueStr = "0"; mode = "D"; freeze = false; break;
            }
            double raw = 0;
            // NumberStyles.Any with invariant culture accepts forms such as "1,234.50" (1234.5).
            // Text that does not parse becomes 0 instead of failing, so Save sends 0 for that
            // month.
            if (!double.TryParse(valueStr, System.Globalization.NumberStyles.Any,
                    System.Globalization.CultureInfo.InvariantCulture, out raw))
                raw = 0;
            // The sign comes only from the mode and never from the text: "-100" with mode "C"
            // gives +100, and any mode other than "C" counts as debit. For example, "1234.50" with
            // "D" gives -1234.5.
            signedValue = mode == "C" ? System.Math.Abs(raw) : -System.Math.Abs(raw);
        }
        // Read a single month from the ViewModel, run GP Ratio calculation,
        // and write the result back to that month only.
        public bool applyGpRatioToMonth(int monthIndex, double gpRatio, out string response)
        {
            response = null;

            // Clamp to valid range
            if (monthIndex < 1 || monthIndex > 12)
                monthIndex = 1;

            // The month is read only for its freeze flag. A frozen month returns false with a
            // message and is left untouched.
            getMonth(monthIndex, out _, out bool freeze);
            if (freeze)
            {
                response = "Stock Value for this month is frozen.";
                return false;
            }

            // The service receives the ratio and the month index. A result above zero becomes
            // credit; zero or below becomes debit. For example, -500.256 with 2 decimals is
            // written as "500.26" with mode "D".
            double calc     = _masterService.getClosingStockWithGPRatio(gpRatio, monthIndex);
            int    decimals = valueDecimals();
            string mode     = calc > 0 ? "C" : "D";
            string value    = System.Math.Abs(calc).ToString("F" + decimals.ToString(),
                System.Globalization.CultureInfo.InvariantCulture);

            // freeze is false at this point, so the month stays editable; only this month's three
            // properties change.
            setMonth(monthIndex, value, mode, freeze);
            return true;
        }

        /// <summary>
        /// Each month exposes unsigned value text, a mode of "C" or "D" and a freeze flag. setMonth
        /// and getMonth map indexes 1–12 onto these properties in April-to-March order.
        /// </summary>
        public string AprilValue { get => _aprilValue; set { _aprilValue = value; OnPropertyChanged(nameof(AprilValue)); } }
        public string AprilMode { get => _aprilMode; set { _aprilMode = value; OnPropertyChanged(nameof(AprilMode)); } }
        public bool AprilFreeze { get => _aprilFreeze; set { _aprilFreeze = value; OnPropertyChanged(nameof(AprilFreeze)); } }
        public string MayValue { get => _mayValue; set { _mayValue = value; OnPropertyChanged(nameof(MayValue)); } }
        public string MayMode { get => _mayMode; set { _mayMode = value; OnPropertyChanged(nameof(MayMode)); } }
        public bool MayFreeze { get => _mayFreeze; set { _mayFreeze = value; OnPropertyChanged(nameof(MayFreeze)); } }
        public string JuneValue { get => _juneValue; set { _juneValue = value; OnPropertyChanged(nameof(JuneValue)); } }
        public string JuneMode { get => _juneMode; set { _juneMode = value; OnPropertyChanged(nameof(JuneMode)); } }
        public bool JuneFreeze { get => _juneFreeze; set { _juneFreeze = value; OnPropertyChanged(nameof(JuneFreeze)); } }
        public string JulyValue { get => _julyValue; set { _julyValue = value; OnPropertyChanged(nameof(JulyValue)); } }
        public string JulyMode { get => _julyMode; set { _julyMode = value; OnPropertyChanged(nameof(JulyMode)); } }
        public bool JulyFreeze { get => _julyFreeze; set { _julyFreeze = value; OnPropertyChanged(nameof(JulyFreeze)); } }
        public string AugustValue { get => _augustValue; set { _augustValue = value; OnPropertyChanged(nameof(AugustValue)); } }
        public string AugustMode { get => _augustMode; set { _augustMode = value; OnPropertyChanged(nameof(AugustMode)); } }
        public bool AugustFreeze { get => _augustFreeze; set { _augustFreeze = value; OnPropertyChanged(nameof(AugustFreeze)); } }
        public string SeptemberValue { get => _septemberValue; set { _septemberValue = value; OnPropertyChanged(nameof(SeptemberValue)); } }
        public string SeptemberMode { get => _septemberMode; set { _septemberMode = value; OnPropertyChanged(nameof(SeptemberMode)); } }
        public bool SeptemberFreeze { get => _septemberFreeze; set { _septemberFreeze = value; OnPropertyChanged(nameof(SeptemberFreeze)); } }
        public string OctoberValue { get => _octoberValue; set { _octoberValue = value; OnPropertyChanged(nameof(OctoberValue)); } }
        public string OctoberMode { get => _octoberMode; set { _octoberMode = value; OnPropertyChanged(nameof(OctoberMode)); } }
        public bool OctoberFreeze { get => _octoberFreeze; set { _octoberFreeze = value; OnPropertyChanged(nameof(OctoberFreeze)); } }
        public string NovemberValue { get => _novemberValue; set { _novemberValue = value; OnPropertyChanged(nameof(NovemberValue)); } }
        public string NovemberMode { get => _novemberMode; set { _novemberMode = value; OnPropertyChanged(nameof(NovemberMode)); } }
        public bool NovemberFreeze { get => _novemberFreeze; set { _novemberFreeze = value; OnPropertyChanged(nameof(NovemberFreeze)); } }
        public string DecemberValue { get => _decemberValue; set { _decemberValue = value; OnPropertyChanged(nameof(DecemberValue)); } }
        public string DecemberMode { get => _decemberMode; set { _decemberMode = value; OnPropertyChanged(nameof(DecemberMode)); } }
        public bool DecemberFreeze { get => _decemberFreeze; set { _decemberFreeze = value; OnPropertyChanged(nameof(DecemberFreeze)); } }
        public string JanuaryValue { get => _januaryValue; set { _januaryValue = value; OnPropertyChanged(nameof(JanuaryValue)); } }
        public string JanuaryMode { get => _januaryMode; set { _januaryMode = value; OnPropertyChanged(nameof(JanuaryMode)); } }
        public bool JanuaryFreeze { get => _januaryFreeze; set { _januaryFreeze = value; OnPropertyChanged(nameof(JanuaryFreeze)); } }
        public string FebruaryValue { get => _februaryValue; set { _februaryValue = value; OnPropertyChanged(nameof(FebruaryValue)); } }
        public string FebruaryMode { get => _februaryMode; set { _februaryMode = value; OnPropertyChanged(nameof(FebruaryMode)); } }
        public bool FebruaryFreeze { get => _februaryFreeze; set { _februaryFreeze = value; OnPropertyChanged(nameof(FebruaryFreeze)); } }
        public string MarchValue { get => _marchValue; set { _marchValue = value; OnPropertyChanged(nameof(MarchValue)); } }
        public string MarchMode { get => _marchMode; set { _marchMode = value; OnPropertyChanged(nameof(MarchMode)); } }
        public bool MarchFreeze { get => _marchFreeze; set { _marchFreeze = value; OnPropertyChanged(nameof(MarchFreeze)); } }

        public ICommand SaveCommand { get; }

        private bool canExecuteSave(object parameter) => true;

        /// <summary>
        /// Index 0 of both arrays stays 0 and false, so months sit at 1–12, the same layout
        /// loadData reads. Values come back through getMonth, so text that does not parse is sent
        /// as 0. Any exception shows a message box, and then SaveCompleted is not raised.
        /// </summary>
        private void executeSave(object parameter)
        {
            try
            {
                var signedVals = new double[13];
                var freezes    = new bool[13];
                for (int i = 1; i <= 12; i++)
                {
                    getMonth(i, out double sv, out bool fz);
                    signedVals[i] = sv;
                    freezes[i]    = fz;
                }

                _masterService.saveClosingStock(_masterCode, signedVals, freezes);
                SaveCompleted?.Invoke();
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Error saving: {ex.Message}", "Error",
                    MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Raised with no equality check. Every setter in this class calls it, and Init calls it
        /// for MasterName.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        // Fields
        private string _aprilValue, _aprilMode; private bool _aprilFreeze;
        /// <summary>
        /// Backing fields for the month properties. They are null until initializeDefaults runs in
        /// the constructor.
        /// </summary>
        private string _mayValue, _mayMode; private bool _mayFreeze;
        private string _juneValue, _juneMode; private bool _juneFreeze;
        private string _julyValue, _julyMode; private bool _julyFreeze;
        private string _augustValue, _augustMode; private bool _augustFreeze;
        private string _septemberValue, _septemberMode; private bool _septemberFreeze;
        private string _octoberValue, _octoberMode; private bool _octoberFreeze;
        private string _novemberValue, _novemberMode; private bool _novemberFreeze;
        private string _decemberValue, _decemberMode; private bool _decemberFreeze;
        private string _januaryValue, _januaryMode; private bool _januaryFreeze;
        private string _februaryValue, _februaryMode; private bool _februaryFreeze;
        private string _marchValue, _marchMode; private bool _marchFreeze;
    }
}
