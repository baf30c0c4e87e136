/*
 * Drives a dialog for adding or modifying one value of a stock parameter, with an optional alias
 * and a conversion factor. A constructor fills the bound fields, and in modify mode (mode 2) it
 * also records the original value, alias and lookup keys. The OK command runs save, which turns on
 * the error display and validates in a fixed order. On success it raises ParamValueSaved with the
 * trimmed values and then RequestClose. Binding-time errors come from the IDataErrorInfo indexer,
 * but only validateParamValue can block a save; in modify mode it asks TranServices whether the
 * original value is in use before allowing a change.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using Presentation.Commands;
using Presentation.Helpers;
using Presentation.Services;
using Presentation.ViewModels;

namespace Presentation.ViewModels
{
    public class Config_StockParamValuesViewModel : INotifyPropertyChanged, IDataErrorInfo
    {
        /// <summary>
        /// Set to true on the first save attempt, so the indexer below flags fields only from then
        /// on; the checks in validateParamValue are what actually block a save.
        /// </summary>
        private bool _hasUserInteracted = false;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Names are passed as literal strings, so renaming a property means changing its string
        /// here too, or its binding stops refreshing.
        /// </summary>
        private void onPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

        private int parameterIndex;
        public int ParameterIndex
        {
            get { return parameterIndex; }
            set
            {
                parameterIndex = value;
                onPropertyChanged("ParameterIndex");
            }
        }

        private string parameterName;
        public string ParameterName
        {
            get { return parameterName; }
            set
            {
                parameterName = value;
                onPropertyChanged("ParameterName");
            }
        }

        private string parameterDisplayName;
        public string ParameterDisplayName
        {
            get { return parameterDisplayName; }
            set
            {
                parameterDisplayName = value;
                onPropertyChanged("ParameterDisplayName");
            }
        }

        private string parameterValue;
        public string ParameterValue
        {
            get { return parameterValue; }
            set
            {
                parameterValue = value;
                onPropertyChanged("ParameterValue");
            }
        }

        private string alias;
        public string Alias
        {
            get { return alias; }
            set
            {
                alias = value;
                onPropertyChanged("Alias");
            }
        }

        /// <summary>
        /// Besides its own notice, the setter raises IsConFactorVisible, since that value is
        /// derived from this one.
        /// </summary>
        private string specifyAltUnitConFactor;
        public string SpecifyAltUnitConFactor
        {
            get { return specifyAltUnitConFactor; }
            set
            {
                specifyAltUnitConFactor = value;
                onPropertyChanged("SpecifyAltUnitConFactor");
                onPropertyChanged("IsConFactorVisible");
            }
        }

        private string conFactor;
        public string ConFactor
        {
            get { return conFactor; }
            set
            {
                conFactor = value;
                onPropertyChanged("ConFactor");
            }
        }

        private int inputMode;
        public int InputMode
        {
            get { return inputMode; }
            set
            {
                inputMode = value;
                onPropertyChanged("InputMode");
            }
        }
        /// <summary>
        /// Upper bound on the length of both the value and the alias, used by the indexer and by
        /// validateParamValue alike. The constructors that take a maxChar replace zero or a
        /// negative number with 40.
        /// </summary>
        private int paramMaxChar;
        public int ParamMaxChar
        {
            get { return paramMaxChar; }
            set
            {
                paramMaxChar = value;
                onPropertyChanged("ParamMaxChar");
            }
        }

        /// <summary>
        /// The setter also raises IsConFactorVisible. The nine-argument constructor never sets this
        /// flag, so it stays false there and the conversion factor is hidden.
        /// </summary>
        private bool altUnitRequired;

        public bool AltUnitRequired
        {
            get { return altUnitRequired; }
            set
            {
                altUnitRequired = value;
                onPropertyChanged("AltUnitRequired");
                onPropertyChanged("IsConFactorVisible");
            }
        }

        /// <summary>
        /// True only when alternate units are required and SpecifyAltUnitConFactor is "Y" in any
        /// case, so "y" also shows the field. With the defaults (true and "Y") it is visible.
        /// </summary>
        public bool IsConFactorVisible
        {
            get
            {
                return AltUnitRequired && string.Equals(SpecifyAltUnitConFactor, "Y", StringComparison.OrdinalIgnoreCase);
            }
        }

        /// <summary>
        /// Set only by the nine-argument constructor. With the other constructors the two strings
        /// stay null and the keys stay 0 and false, so validateParamValue skips the in-use check.
        /// </summary>
        private string originalParamValue;
        private string originalValueAlias;
        private long igrpCode = 0;
        private bool checkGrp = false;
        private int paramNo = 0;

        public ICommand OkCommand { get; }
        public event EventHandler RequestClose;
        public event EventHandler<ParamValueSavedEventArgs> ParamValueSaved;

        /// <summary>
        /// An empty string reports no object-level error; every message comes from the per-field
        /// indexer.
        /// </summary>
        public string Error => string.Empty;

        /// <summary>
        /// The three cases mirror validateParamValue but are only shown, not enforced. Any other
        /// column name returns an empty string, meaning no error.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                if (!_hasUserInteracted)
                    return string.Empty;

                string result = string.Empty;

                switch (columnName)
                {
                    case nameof(ParameterValue):
                        // For example, a value of " XL " with an alias of "xl" trims and compares
                        // without case, so it is flagged as the same.
                        if (string.IsNullOrWhiteSpace(ParameterValue))
                            result = "Parameter Value can not be blank.";
                        else if ((ParameterValue?.Length ?? 0) > paramMaxChar)
                            result = $"Length of Parameter Value can not exceed {paramMaxChar}.";
                        else if (string.Equals(ParameterValue?.Trim(), Alias?.Trim(), StringComparison.OrdinalIgnoreCase))
                            result = "Parameter Value and Alias can not be same.";
                        break;

                    case nameof(Alias):
                        // The sameness check runs only for a non-blank alias, so an empty alias
                        // next to an empty value is not flagged here; the value field reports the
                        // blank instead.
                        if ((Alias?.Length ?? 0) > paramMaxChar)
                            result = $"Length of Alias can not exceed {paramMaxChar}.";
                        else if (!string.IsNullOrWhiteSpace(Alias) && string.Equals(ParameterValue?.Trim(), Alias?.Trim(), StringComparison.OrdinalIgnoreCase))
                            result = "Parameter Value and Alias can not be same.";
                        break;

                    case nameof(ConFactor):
                        // A blank factor is accepted. Any other text must parse as a decimal under
                        // the current culture.
                        if (!string.IsNullOrWhiteSpace(ConFactor) && !decimal.TryParse(ConFactor, out _))
                            result = "Con. Factor must be a valid number.";
                        break;
                }

                return result;
            }
        }

        /// <summary>
        /// The parameterless form fixes the parameter at index 1, named "Size", which gives the
        /// display name "Parameter 1: Size".
        /// </summary>
        public Config_StockParamValuesViewModel()
        {
            ParameterIndex = 1;
            ParameterName = "Size";
            ParameterDisplayName = $"Parameter {ParameterIndex}: {ParameterName}";
            ParameterValue = string.Empty;
            Alias = string.Empty;
            SpecifyAltUnitConFactor = "Y";
            ConFactor = "0";
            InputMode = 1;
            ParamMaxChar = 40;
            AltUnitRequired = true;
            initializeTopMenu("Add Parameter Value");
            OkCommand = new RelayCommand(save);
        }

        public Config_StockParamValuesViewModel(int index, string name)
        {
            ParameterIndex = index;
            ParameterName = name;
            ParameterDisplayName = $"Parameter {ParameterIndex}: {ParameterName}";
            ParameterValue = string.Empty;
            Alias = string.Empty;
            SpecifyAltUnitConFactor = "Y";
            ConFactor = "0";
            InputMode = 1;
            ParamMaxChar = 40;
            AltUnitRequired = true;
            initializeTopMenu("Add Parameter Value");
            OkCommand = new RelayCommand(save);
        }

        public Config_StockParamValuesViewModel(int index, string name, int maxChar)
        {
            ParameterIndex = index;
            ParameterName = name;
            ParameterDisplayName = $"Parameter {ParameterIndex}: {ParameterName}";
            ParameterValue = string.Empty;
            Alias = string.Empty;
            SpecifyAltUnitConFactor = "Y";
            ConFactor = "0";
            InputMode = 1;
            ParamMaxChar = maxChar > 0 ? maxChar : 40;
            AltUnitRequired = true;
            initializeTopMenu("Add Parameter Value");
            OkCommand = new RelayCommand(save);
        }

        /// <summary>
        /// Same as the three-argument form, except the caller decides whether the alternate-unit
        /// fields are shown.
        /// </summary>
        public Config_StockParamValuesViewModel(int index, string name, int maxChar, bool showAltUnitFields)
        {
            ParameterIndex = index;
            ParameterName = name;
            ParameterDisplayName = $"Parameter {ParameterIndex}: {ParameterName}";
            ParameterValue = string.Empty;
            Alias = string.Empty;
            SpecifyAltUnitConFactor = "Y";
            ConFactor = "0";
            InputMode = 1;
            ParamMaxChar = maxChar > 0 ? maxChar : 40;
            AltUnitRequired = showAltUnitFields;
            initializeTopMenu("Add Parameter Value");
            OkCommand = new RelayCommand(save);
        }

        /// <summary>
        /// The only constructor that can open in modify mode. It keeps the incoming value and
        /// alias, untrimmed, as the originals, along with the keys that isTranExistForParamValue
        /// needs.
        /// </summary>
        public Config_StockParamValuesViewModel(int index, string name, int mode,
         string existingParamValue, string existingAlias, long grpCode, bool chkGrp, int pNo, int maxChar)
        {
            ParameterIndex = index;
            ParameterName = name;
            ParameterDisplayName = $"Parameter {ParameterIndex}: {ParameterName}";
            ParameterValue = existingParamValue ?? string.Empty;
            Alias = existingAlias ?? string.Empty;
            SpecifyAltUnitConFactor = "Y";
            ConFactor = "0";
            InputMode = mode;

            originalParamValue = existingParamValue ?? string.Empty;
            originalValueAlias = existingAlias ?? string.Empty;
            igrpCode = grpCode;
            checkGrp = chkGrp;
            paramNo = pNo;
            ParamMaxChar = maxChar > 0 ? maxChar : 40;

            // Only mode 2 counts as modify: it picks this title, enables the in-use check and sets
            // isModified on save. Any other mode is treated as add.
            string titleText = mode == 2 ? "Modify Parameter Value" : "Add Parameter Value";
            initializeTopMenu(titleText);
            OkCommand = new RelayCommand(save);
        }

        private void initializeTopMenu(string titleText)
        {
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>()
            {
                new TopBarMenuMasterViewModel()
                {
                    TitleText = titleText,

                    UsedForListing = false,
                    StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(backCmdExecute),
                }
            };
        }

        /// <summary>
        /// The command parameter has to be a DependencyObject, normally the clicked element.
        /// Otherwise the click does nothing.
        /// </summary>
        private void backCmdExecute(object obj)
        {
            DependencyObject depObj = obj as DependencyObject;
            if (depObj != null)
            {
                System.Windows.Navigation.NavigationService navService =
                    System.Windows.Navigation.NavigationService.GetNavigationService(depObj);

                // Inside a navigation host with history, the page goes back. Otherwise the window
                // that holds the element is closed.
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
        /// The checks run in a fixed order, and only the first failing one sets the message: blank,
        /// then same as alias, then in use in modify mode, then length, then conversion factor.
        /// Unlike the indexer, the length check here covers both fields at once.
        /// </summary>
        private bool validateParamValue(out string errMsg)
        {
            errMsg = string.Empty;
            bool isValid = true;

            if (string.IsNullOrWhiteSpace(ParameterValue))
            {
                errMsg = "Parameter Value can not be blank.";
                isValid = false;
            }

            if (isValid)
            {
                if (string.Equals(ParameterValue?.Trim(), Alias?.Trim(), StringComparison.OrdinalIgnoreCase))
                {
                    isValid = false;
                    errMsg = "Parameter Value and Alias can not be same.";
                }
            }

            // The lookup runs only when editing an existing non-blank value and something has
            // changed. With original "XL", typing "XL " trims back to "XL", so no lookup happens.
            // Changing only the alias does trigger one. The comparison is ordinal, so a change of
            // case counts as a change.
            if (isValid && !string.IsNullOrWhiteSpace(originalParamValue) && this.inputMode == 2)
            {
                if (originalParamValue != ParameterValue?.Trim() || originalValueAlias != Alias?.Trim())
                {
                    // The check is made against the original value, not the new one, because the
                    // stored value is what vouchers or masters refer to.
                    if (isTranExistForParamValue(originalParamValue, igrpCode, checkGrp, paramNo))
                    {
                        isValid = false;
                        errMsg = $"Parameter Value or Alias can not be modified.(Value '{originalParamValue}' is being used in Vouchers or Masters.)";
                    }
                }
            }

            if (isValid)
            {
                // Lengths are measured before trimming, so with the default limit of 40, a
                // 39-character value plus two trailing spaces fails.
                if ((ParameterValue?.Length ?? 0) > paramMaxChar || (Alias?.Length ?? 0) > paramMaxChar)
                {
                    isValid = false;
                    errMsg = $"Length of Parameter Value or Alias can not exceed {paramMaxChar}.";
                }
            }

            if (isValid && !string.IsNullOrWhiteSpace(ConFactor) && !decimal.TryParse(ConFactor, out _))
            {
                isValid = false;
                errMsg = "Con. Factor must be a valid number.";
            }

            return isValid;
        }

        /// <summary>
        /// Whether the value is used in vouchers or masters (TranServices), so the modify block above
        /// rejects the change.
        /// </summary>
        private bool isTranExistForParamValue(string paramValue, long grpCode, bool chkGrp, int pNo)
        {
            // A new TranServices is created on each call, and the arguments are passed through
            // unchanged.
            return new Controller.Services.TranServices().isTranExistForParamValue(paramValue, grpCode, chkGrp, pNo);
        }

        private void save(object obj)
        {
            try
            {
                // Setting the flag before raising PropertyChanged with an empty name makes WPF
                // re-query every binding. The indexer's messages therefore appear on the first OK
                // click, even when the save then fails.
                _hasUserInteracted = true;
                onPropertyChanged(string.Empty);

                if (!validateParamValue(out string errMsg))
                {
                    // After a failed check the dialog stays open with its values, and no event is
                    // raised.
                    PopupService.Instance.ShowWarning("Validation", errMsg);
                    return;
                }

                // Create event args and raise event
                bool isModified = this.inputMode == 2;
                // Value and alias go out trimmed; the factor goes out as typed, or "0" if null.
                // The original value is null unless the nine-argument constructor was used.
                var eventArgs = new ParamValueSavedEventArgs(
                    this.ParameterIndex,
                    this.ParameterValue?.Trim() ?? string.Empty,
                    this.Alias?.Trim() ?? string.Empty,
                    this.ConFactor ?? "0",
                    isModified,
                    this.originalParamValue
                );

                // ParamValueSaved is raised before RequestClose, so subscribers get the new value
                // while the dialog still exists.
                ParamValueSaved?.Invoke(this, eventArgs);
                this.RequestClose?.Invoke(this, EventArgs.Empty);

            }
            catch (Exception ex)
            {
                // Any exception from validation, the in-use lookup or the event handlers lands
                // here. RequestClose is then not raised, and the dialog stays open.
                PopupService.Instance.ShowError("Error", $"An error occurred: {ex.Message}");
            }
        }
    }
}
