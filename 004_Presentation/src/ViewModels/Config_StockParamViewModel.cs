/*
 * Edits up to five stock parameters and hands the result back through the RequestClose event. Each
 * parameter has a name, a type of Open or Predefined, a character limit, a flag saved as
 * TreatPValueAsCF and a list of predefined values with aliases and factors. Data comes in through
 * loadFromStockParamCol, which fills the per-row properties and value lists. It goes out through
 * save, which runs validateStockParameter and then buildStockParamCol. Each predefined-value list
 * is paired with a sorted string list of its values and aliases, and the add, modify, delete and
 * load paths update both lists together. Adding or editing a value opens a nested
 * Config_StockParamValues page whose view model reports back through events wired here, while row
 * visibility, set by setParameterCount, decides which rows are validated and saved.
 */
using Controller.Constants;
using Presentation.Commands;
using Presentation.Helpers;
using Presentation.Services;
using Presentation.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Presentation.ViewModels
{
    /// <summary>
    /// Bound setters raise change notification through onPropertyChanged. The IDataErrorInfo
    /// members return null, so no field-level errors reach the view, and all checking happens in
    /// validateStockParameter when Save runs.
    /// </summary>
    public class Config_StockParamViewModel : INotifyPropertyChanged, IDataErrorInfo
    {
        private bool _isPopupMode;
        /// <summary>
        /// Every name and type setter sets this to true, and loadFromStockParamCol resets it to
        /// false at its end, so values copied in by a load do not count as user edits.
        /// </summary>
        private bool _hasUserInteracted;
        /// <summary>
        /// validateStockParameter compares the number of named visible rows against this limit. A
        /// save with more named rows than the limit fails with a message asking the user to lower
        /// the row count first.
        /// </summary>
        private int _maxAllowedParameterCount;

        public int MaxAllowedParameterCount
        {
            get => _maxAllowedParameterCount;
            // Clamps the value into 1..5: assigning 0 stores 1, 8 stores 5 and 3 stores 3. The
            // constructor writes the field directly, so its argument does not pass through this
            // clamp.
            set => _maxAllowedParameterCount = Math.Max(1, Math.Min(5, value));
        }

        /// <summary>
        /// Raised with false by the back or close commands. A successful save raises it with true
        /// and the built parameter list attached.
        /// </summary>
        public event EventHandler<StockParamConfigResultEventArgs> RequestClose;

        public event EventHandler<NestedPopupRequestEventArgs> NestedPopupRequested;

        /// <summary>
        /// Number of visible rows. setParameterCount keeps it in 1..5, and addParameter raises it
        /// by one at a time.
        /// </summary>
        private int _parameterCount = 5;
        private bool _row1Visible;
        private bool _row2Visible;
        private bool _row3Visible;
        private bool _row4Visible;
        private bool _row5Visible;

        private string _parameter1Name;
        private string _parameter2Name;
        private string _parameter3Name;
        private string _parameter4Name;
        private string _parameter5Name;

        /// <summary>
        /// Limits are held as text because they are bound to input boxes. createStockParamDetail
        /// and getParameterMaxChar parse them with a fallback of 10, and a save rejects a limit
        /// that is blank, unparsable, zero or over 20.
        /// </summary>
        private string _parameter1MaxChar = "10";
        private string _parameter2MaxChar = "10";
        private string _parameter3MaxChar = "10";
        private string _parameter4MaxChar = "10";
        private string _parameter5MaxChar = "10";

        /// <summary>
        /// Type strings are expected to match the entries of ParameterTypes. Every comparison
        /// treats "Predefined" case-insensitively and any other text as Open.
        /// </summary>
        private string _parameter1Type = "Open";
        private string _parameter2Type = "Open";
        private string _parameter3Type = "Open";
        private string _parameter4Type = "Open";
        private string _parameter5Type = "Open";

        private bool _isType1PopupOpen;
        private string _parameter1AltM;

        private bool _isPredefinedValues1PopupOpen;
        /// <summary>
        /// Each row keeps its predefined values in its own collection, looked up by index through
        /// GetPredefinedValuesCollection, where 1 maps to Parameter1PredefinedValues and so on up
        /// to 5.
        /// </summary>
        public ObservableCollection<PredefinedValueItem> Parameter1PredefinedValues { get; } = new ObservableCollection<PredefinedValueItem>();
        private string _parameter1PredefinedValue;

        private bool _isPredefinedValues2PopupOpen;
        public ObservableCollection<PredefinedValueItem> Parameter2PredefinedValues { get; } = new ObservableCollection<PredefinedValueItem>();
        private string _parameter2PredefinedValue;

        private bool _isPredefinedValues3PopupOpen;
        public ObservableCollection<PredefinedValueItem> Parameter3PredefinedValues { get; } = new ObservableCollection<PredefinedValueItem>();
        private string _parameter3PredefinedValue;

        private bool _isPredefinedValues4PopupOpen;
        public ObservableCollection<PredefinedValueItem> Parameter4PredefinedValues { get; } = new ObservableCollection<PredefinedValueItem>();
        private string _parameter4PredefinedValue;

        private bool _isPredefinedValues5PopupOpen;
        public ObservableCollection<PredefinedValueItem> Parameter5PredefinedValues { get; } = new ObservableCollection<PredefinedValueItem>();
        private string _parameter5PredefinedValue;

        /// <summary>
        /// These sorted display lists hold each non-empty Value and Alias from the matching
        /// predefined collection, placed in order by insertSorted and looked up by index through
        /// getFilterValuesCollection.
        /// </summary>
        public ObservableCollection<string> Parameter1FilterValues { get; } = new ObservableCollection<string>();

        public ObservableCollection<string> Parameter2FilterValues { get; } = new ObservableCollection<string>();

        public ObservableCollection<string> Parameter3FilterValues { get; } = new ObservableCollection<string>();

        public ObservableCollection<string> Parameter4FilterValues { get; } = new ObservableCollection<string>();

        public ObservableCollection<string> Parameter5FilterValues { get; } = new ObservableCollection<string>();

        private bool _isType2PopupOpen;
        private string _parameter2AltM;

        private bool _isType3PopupOpen;
        private string _parameter3AltM;

        private bool _isType4PopupOpen;
        private string _parameter4AltM;

        private bool _isType5PopupOpen;
        private string _parameter5AltM;

        private bool _showMore;

        /// <summary>
        /// parameterCount sets both the allowed maximum and, after clamping to 1..5, the number of
        /// rows shown. A count of 3 shows rows 1 to 3, and a save then accepts at most three named
        /// rows.
        /// </summary>
        public Config_StockParamViewModel(int parameterCount = 5, bool isPopupMode = false)
        {
            _isPopupMode = isPopupMode;
            _maxAllowedParameterCount = parameterCount;

            TopMenu = new TopBarMenuMasterViewModel
            {
                TitleText = "Parameter Config",
                BackCommand = new RelayCommand(_ => onBackCommand()),
                BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                Export1Source = ImageLoader.LoadImage("Assets/Icons/Red_Color_Icons/mail.png"),
                Export2Source = ImageLoader.LoadImage("Assets/Icons/Red_Color_Icons/mail.png"),
                Export3Source = ImageLoader.LoadImage("Assets/Icons/Red_Color_Icons/mail.png"),
            };
            // This call must come after TopMenu is assigned, because configureForPopupMode writes
            // into that object.
            if (isPopupMode)
            {
                configureForPopupMode();
            }

            // These two strings are the only type values the view offers.
            // IsParameterNTypePredefined and createStockParamDetail test for "Predefined" and
            // treat anything else as Open.
            ParameterTypes = new ObservableCollection<string> { "Open", "Predefined" };
            // The count is clamped for the rows. With 7, five rows show, but the stored limit
            // stays 7 because the field was set directly above.
            setParameterCount(parameterCount);

            // All five flags start false. loadFromStockParamCol may set them again from stored
            // data.
            ToggleP1 = false;
            ToggleP2 = false;
            ToggleP3 = false;
            ToggleP4 = false;
            ToggleP5 = false;

            AddParameterCommand = new RelayCommand(_ => addParameter());
            SaveCommand = new RelayCommand(_ => save());
            ToggleShowMoreCommand = new RelayCommand(_ => toggleShowMore());

            // Each per-row command goes through addParameterN, which opens the nested value editor
            // for that row.
            AddParameter1Command = new RelayCommand(_ => addParameterN(1));
            AddParameter2Command = new RelayCommand(_ => addParameterN(2));
            AddParameter3Command = new RelayCommand(_ => addParameterN(3));
            AddParameter4Command = new RelayCommand(_ => addParameterN(4));
            AddParameter5Command = new RelayCommand(_ => addParameterN(5));
        }

        /// <summary>
        /// Configures the ViewModel for popup mode display
        /// </summary>
        private void configureForPopupMode()
        {
            // In popup mode the back and star icons are hidden. The settings icon becomes a close
            // icon whose command cancels the same way the back command does.
            TopMenu.BackCommandSource = null;
            TopMenu.StarSource = null;
            TopMenu.SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/x.png"); ;
            TopMenu.ToggleSettingsCommand = new RelayCommand(_ => onBackCommand());
        }

        private void onBackCommand()
        {
            // false marks a cancelled edit. No StockParamCol is attached, so the owner receives no
            // parameter list.
            RequestClose?.Invoke(this, new StockParamConfigResultEventArgs(false));
        }

        /// <summary>
        /// Loads existing stock parameter configuration from StockParamCol
        /// </summary>
        public void loadFromStockParamCol(List<StockParamDetail> stockParamCol)
        {
            // A null or empty list leaves every field as it was and also leaves _hasUserInteracted
            // unchanged.
            if (stockParamCol == null || stockParamCol.Count == 0)
            {
                return;
            }

            // Load Parameter 1
            if (stockParamCol.Count >= 1)
            {
                // Entries past the fifth are ignored. Row visibility is not touched here, so a
                // three-entry list loaded while one row is shown fills rows 2 and 3 without
                // showing them until the row count is raised.
                Parameter1Name = stockParamCol[0].ParamName;
                // The type is set before the flag. For a Predefined row, the type setter first
                // clears ToggleP1, and then the stored TreatPValueAsCF is applied.
                // createStockParamDetail still writes false for Predefined rows on save.
                Parameter1Type = stockParamCol[0].ParamType == StockParamType.Predefined ? "Predefined" : "Open";
                Parameter1MaxChar = stockParamCol[0].ParamMaxChar.ToString();
                ToggleP1 = stockParamCol[0].TreatPValueAsCF;
                loadPredefinedValues(1, stockParamCol[0].ParamValues);
            }

            // Load Parameter 2
            if (stockParamCol.Count >= 2)
            {
                Parameter2Name = stockParamCol[1].ParamName;
                Parameter2Type = stockParamCol[1].ParamType == StockParamType.Predefined ? "Predefined" : "Open";
                Parameter2MaxChar = stockParamCol[1].ParamMaxChar.ToString();
                ToggleP2 = stockParamCol[1].TreatPValueAsCF;
                loadPredefinedValues(2, stockParamCol[1].ParamValues);
            }

            // Load Parameter 3
            if (stockParamCol.Count >= 3)
            {
                Parameter3Name = stockParamCol[2].ParamName;
                Parameter3Type = stockParamCol[2].ParamType == StockParamType.Predefined ? "Predefined" : "Open";
                Parameter3MaxChar = stockParamCol[2].ParamMaxChar.ToString();
                ToggleP3 = stockParamCol[2].TreatPValueAsCF;
                loadPredefinedValues(3, stockParamCol[2].ParamValues);
            }

            // Load Parameter 4
            if (stockParamCol.Count >= 4)
            {
                Parameter4Name = stockParamCol[3].ParamName;
                Parameter4Type = stockParamCol[3].ParamType == StockParamType.Predefined ? "Predefined" : "Open";
                Parameter4MaxChar = stockParamCol[3].ParamMaxChar.ToString();
                ToggleP4 = stockParamCol[3].TreatPValueAsCF;
                loadPredefinedValues(4, stockParamCol[3].ParamValues);
            }

            // Load Parameter 5
            if (stockParamCol.Count >= 5)
            {
                Parameter5Name = stockParamCol[4].ParamName;
                Parameter5Type = stockParamCol[4].ParamType == StockParamType.Predefined ? "Predefined" : "Open";
                Parameter5MaxChar = stockParamCol[4].ParamMaxChar.ToString();
                ToggleP5 = stockParamCol[4].TreatPValueAsCF;
                loadPredefinedValues(5, stockParamCol[4].ParamValues);
            }

            // The setters above have set the flag to true, so it is reset last to mark the loaded
            // state as unedited.
            _hasUserInteracted = false;
        }

        /// <summary>
        /// Loads predefined values for a specific parameter
        /// </summary>
        private void loadPredefinedValues(int paramIndex, List<StockParamValue> paramValues)
        {
            // A null or empty list returns before anything is cleared, so values already in the
            // row's collection are kept.
            if (paramValues == null || paramValues.Count == 0) return;

            // An index outside 1..5 gives no collection, and the method stops here.
            var collection = GetPredefinedValuesCollection(paramIndex);
            if (collection == null) return;

            var filterCollection = getFilterValuesCollection(paramIndex);

            // Both lists are cleared before refilling, so loading twice replaces the values
            // instead of appending duplicates.
            collection.Clear();
            filterCollection?.Clear();

            foreach (var paramValue in paramValues)
            {
                collection.Add(new PredefinedValueItem(
                    paramValue.Value,
                    paramValue.Alias,
                    paramValue.ConFactor.ToString()
                ));

                if (filterCollection != null)
                {
                    if (!string.IsNullOrEmpty(paramValue.Alias))
                    {
                        // Alias and Value are inserted separately. insertSorted places each one by
                        // sort position, so the order of these two calls does not affect the
                        // result.
                        insertSorted(filterCollection, paramValue.Alias);
                    }

                    if (!string.IsNullOrEmpty(paramValue.Value))
                    {
                        insertSorted(filterCollection, paramValue.Value);
                    }
                }
            }
        }

        /// <summary>
        /// Builds StockParamCol from current ViewModel state
        /// </summary>
        private List<StockParamDetail> buildStockParamCol()
        {
            // Rows are added in order 1 to 5, and only when visible and named. Because validation
            // first rejects blank visible rows, a save with rows 1 to 3 shown yields exactly three
            // entries in row order.
            var stockParamCol = new List<StockParamDetail>();

            if (Row1Visible && !string.IsNullOrWhiteSpace(Parameter1Name))
            {
                stockParamCol.Add(createStockParamDetail(1, Parameter1Name, Parameter1Type, Parameter1MaxChar, ToggleP1));
            }

            if (Row2Visible && !string.IsNullOrWhiteSpace(Parameter2Name))
            {
                stockParamCol.Add(createStockParamDetail(2, Parameter2Name, Parameter2Type, Parameter2MaxChar, ToggleP2));
            }

            if (Row3Visible && !string.IsNullOrWhiteSpace(Parameter3Name))
            {
                stockParamCol.Add(createStockParamDetail(3, Parameter3Name, Parameter3Type, Parameter3MaxChar, ToggleP3));
            }

            if (Row4Visible && !string.IsNullOrWhiteSpace(Parameter4Name))
            {
                stockParamCol.Add(createStockParamDetail(4, Parameter4Name, Parameter4Type, Parameter4MaxChar, ToggleP4));
            }

            if (Row5Visible && !string.IsNullOrWhiteSpace(Parameter5Name))
            {
                stockParamCol.Add(createStockParamDetail(5, Parameter5Name, Parameter5Type, Parameter5MaxChar, ToggleP5));
            }

            return stockParamCol;
        }

        /// <summary>
        /// Creates a StockParamDetail object from individual parameter data
        /// </summary>
        private StockParamDetail createStockParamDetail(int paramIndex, string name, string type, string maxChar, bool treatAsCF)
        {
            var detail = new StockParamDetail();

            detail.ParamName = name ?? string.Empty;
            // The test is case-insensitive, so "predefined" also counts. Any other text, including
            // null, becomes Open.
            bool isPredefined = string.Equals(type, "Predefined", StringComparison.OrdinalIgnoreCase);
            detail.ParamType = isPredefined ? StockParamType.Predefined : StockParamType.Open;
            // Unparsable text falls back to 10: "abc" gives 10 and "15" gives 15.
            detail.ParamMaxChar = int.TryParse(maxChar, out int mc) ? mc : 10;

            // A Predefined row always saves false, whatever its toggle holds.
            detail.TreatPValueAsCF = isPredefined ? false : treatAsCF;

            // Values are attached whenever the row's collection has items, regardless of type.
            // Changing the type does not clear the collection, so an Open row still carries values
            // entered while it was Predefined.
            var predefinedValues = GetPredefinedValuesCollection(paramIndex);
            if (predefinedValues != null && predefinedValues.Count > 0)
            {
                detail.ParamValues = new List<StockParamValue>();
                foreach (var item in predefinedValues)
                {
                    // double.TryParse leaves conFactor at 0 on failure, so "1.5" gives 1.5 while
                    // "x" gives 0. Parsing follows the current culture's number format.
                    double conFactor = 0;
                    if (!string.IsNullOrWhiteSpace(item.ConFactor))
                    {
                        double.TryParse(item.ConFactor, out conFactor);
                    }
                    detail.ParamValues.Add(new StockParamValue
                    {
                        Value = item.Value ?? string.Empty,
                        Alias = item.Alias ?? string.Empty,
                        ConFactor = conFactor
                    });
                }
            }

            return detail;
        }

        public TopBarMenuMasterViewModel TopMenu { get; set; }

        /// <summary>
        /// Clamps the count into 1..5 and then shows rows up to it: 0 shows only row 1, and 4 shows
        /// rows 1 to 4 and hides row 5. Hidden rows keep their names and values but are skipped by
        /// validation and saving.
        /// </summary>
        public void setParameterCount(int count)
        {
            _parameterCount = Math.Max(1, Math.Min(5, count));
            Row1Visible = _parameterCount >= 1;
            Row2Visible = _parameterCount >= 2;
            Row3Visible = _parameterCount >= 3;
            Row4Visible = _parameterCount >= 4;
            Row5Visible = _parameterCount >= 5;
        }

        /// <summary>
        /// ToggleP1Visible depends on this row's visibility, so it is announced along with the row
        /// itself.
        /// </summary>
        public bool Row1Visible { get => _row1Visible; set { _row1Visible = value; onPropertyChanged(nameof(Row1Visible)); onPropertyChanged(nameof(ToggleP1Visible)); onPropertyChanged(nameof(IsShowMoreAvailable)); } }

        public bool Row2Visible { get => _row2Visible; set { _row2Visible = value; onPropertyChanged(nameof(Row2Visible)); onPropertyChanged(nameof(ToggleP2Visible)); onPropertyChanged(nameof(IsShowMoreAvailable)); } }

        public bool Row3Visible { get => _row3Visible; set { _row3Visible = value; onPropertyChanged(nameof(Row3Visible)); onPropertyChanged(nameof(ToggleP3Visible)); onPropertyChanged(nameof(IsShowMoreAvailable)); } }

        public bool Row4Visible { get => _row4Visible; set { _row4Visible = value; onPropertyChanged(nameof(Row4Visible)); onPropertyChanged(nameof(ToggleP4Visible)); onPropertyChanged(nameof(IsShowMoreAvailable)); } }

        public bool Row5Visible { get => _row5Visible; set { _row5Visible = value; onPropertyChanged(nameof(Row5Visible)); onPropertyChanged(nameof(ToggleP5Visible)); onPropertyChanged(nameof(IsShowMoreAvailable)); } }

        /// <summary>
        /// Name setters mark the form as edited. A blank name on a visible row blocks saving, and a
        /// non-blank name is what puts a visible row into the saved list.
        /// </summary>
        public string Parameter1Name { get => _parameter1Name; set { _parameter1Name = value; _hasUserInteracted = true; onPropertyChanged(nameof(Parameter1Name)); } }

        public string Parameter2Name { get => _parameter2Name; set { _parameter2Name = value; _hasUserInteracted = true; onPropertyChanged(nameof(Parameter2Name)); } }

        public string Parameter3Name { get => _parameter3Name; set { _parameter3Name = value; _hasUserInteracted = true; onPropertyChanged(nameof(Parameter3Name)); } }

        public string Parameter4Name { get => _parameter4Name; set { _parameter4Name = value; _hasUserInteracted = true; onPropertyChanged(nameof(Parameter4Name)); } }

        public string Parameter5Name { get => _parameter5Name; set { _parameter5Name = value; _hasUserInteracted = true; onPropertyChanged(nameof(Parameter5Name)); } }

        /// <summary>
        /// No check happens on set. isValidMaxChar checks the text only when Save runs.
        /// </summary>
        public string Parameter1MaxChar { get => _parameter1MaxChar; set { _parameter1MaxChar = value; onPropertyChanged(nameof(Parameter1MaxChar)); } }

        public string Parameter2MaxChar { get => _parameter2MaxChar; set { _parameter2MaxChar = value; onPropertyChanged(nameof(Parameter2MaxChar)); } }

        public string Parameter3MaxChar { get => _parameter3MaxChar; set { _parameter3MaxChar = value; onPropertyChanged(nameof(Parameter3MaxChar)); } }

        public string Parameter4MaxChar { get => _parameter4MaxChar; set { _parameter4MaxChar = value; onPropertyChanged(nameof(Parameter4MaxChar)); } }

        public string Parameter5MaxChar { get => _parameter5MaxChar; set { _parameter5MaxChar = value; onPropertyChanged(nameof(Parameter5MaxChar)); } }

        public ObservableCollection<string> ParameterTypes { get; }

        /// <summary>
        /// Switching to Predefined clears ToggleP1. The computed properties that depend on the type
        /// are raised here because they cannot raise their own change. Switching back to Open
        /// leaves the flag false.
        /// </summary>
        public string Parameter1Type { get => _parameter1Type; set { _parameter1Type = value; _hasUserInteracted = true; onPropertyChanged(nameof(Parameter1Type)); onPropertyChanged(nameof(IsParameter1TypePredefined)); onPropertyChanged(nameof(ToggleP1Visible)); onPropertyChanged(nameof(IsShowMoreAvailable)); if (IsParameter1TypePredefined) ToggleP1 = false; } }

        public bool IsType1PopupOpen { get => _isType1PopupOpen; set { _isType1PopupOpen = value; onPropertyChanged(nameof(IsType1PopupOpen)); } }

        /// <summary>
        /// Computed from the type string with a case-insensitive compare, so the case of the bound
        /// text does not matter.
        /// </summary>
        public bool IsParameter1TypePredefined => string.Equals(Parameter1Type, "Predefined", StringComparison.OrdinalIgnoreCase);

        public string Parameter1AltM { get => _parameter1AltM; set { _parameter1AltM = value; onPropertyChanged(nameof(Parameter1AltM)); } }

        public bool IsPredefinedValues1PopupOpen { get => _isPredefinedValues1PopupOpen; set { _isPredefinedValues1PopupOpen = value; onPropertyChanged(nameof(IsPredefinedValues1PopupOpen)); } }

        /// <summary>
        /// Holds the value selected in this row's combo. modifyPredefinedValue reads it when no
        /// override is given, and deletePredefinedValue empties it when its item is removed.
        /// </summary>
        public string Parameter1PredefinedValue { get => _parameter1PredefinedValue; set { _parameter1PredefinedValue = value; onPropertyChanged(nameof(Parameter1PredefinedValue)); } }

        public bool IsPredefinedValues2PopupOpen { get => _isPredefinedValues2PopupOpen; set { _isPredefinedValues2PopupOpen = value; onPropertyChanged(nameof(IsPredefinedValues2PopupOpen)); } }

        public string Parameter2PredefinedValue { get => _parameter2PredefinedValue; set { _parameter2PredefinedValue = value; onPropertyChanged(nameof(Parameter2PredefinedValue)); } }

        public bool IsPredefinedValues3PopupOpen { get => _isPredefinedValues3PopupOpen; set { _isPredefinedValues3PopupOpen = value; onPropertyChanged(nameof(IsPredefinedValues3PopupOpen)); } }

        public string Parameter3PredefinedValue { get => _parameter3PredefinedValue; set { _parameter3PredefinedValue = value; onPropertyChanged(nameof(Parameter3PredefinedValue)); } }

        public bool IsPredefinedValues4PopupOpen { get => _isPredefinedValues4PopupOpen; set { _isPredefinedValues4PopupOpen = value; onPropertyChanged(nameof(IsPredefinedValues4PopupOpen)); } }

        public string Parameter4PredefinedValue { get => _parameter4PredefinedValue; set { _parameter4PredefinedValue = value; onPropertyChanged(nameof(Parameter4PredefinedValue)); } }

        public bool IsPredefinedValues5PopupOpen { get => _isPredefinedValues5PopupOpen; set { _isPredefinedValues5PopupOpen = value; onPropertyChanged(nameof(IsPredefinedValues5PopupOpen)); } }

        public string Parameter5PredefinedValue { get => _parameter5PredefinedValue; set { _parameter5PredefinedValue = value; onPropertyChanged(nameof(Parameter5PredefinedValue)); } }

        public string Parameter2Type { get => _parameter2Type; set { _parameter2Type = value; _hasUserInteracted = true; onPropertyChanged(nameof(Parameter2Type)); onPropertyChanged(nameof(IsParameter2TypePredefined)); onPropertyChanged(nameof(ToggleP2Visible)); onPropertyChanged(nameof(IsShowMoreAvailable)); if (IsParameter2TypePredefined) ToggleP2 = false; } }

        public bool IsType2PopupOpen { get => _isType2PopupOpen; set { _isType2PopupOpen = value; onPropertyChanged(nameof(IsType2PopupOpen)); } }

        public bool IsParameter2TypePredefined => string.Equals(Parameter2Type, "Predefined", StringComparison.OrdinalIgnoreCase);

        public string Parameter2AltM { get => _parameter2AltM; set { _parameter2AltM = value; onPropertyChanged(nameof(Parameter2AltM)); } }

        public string Parameter3Type { get => _parameter3Type; set { _parameter3Type = value; _hasUserInteracted = true; onPropertyChanged(nameof(Parameter3Type)); onPropertyChanged(nameof(IsParameter3TypePredefined)); onPropertyChanged(nameof(ToggleP3Visible)); onPropertyChanged(nameof(IsShowMoreAvailable)); if (IsParameter3TypePredefined) ToggleP3 = false; } }

        public bool IsType3PopupOpen { get => _isType3PopupOpen; set { _isType3PopupOpen = value; onPropertyChanged(nameof(IsType3PopupOpen)); } }

        public bool IsParameter3TypePredefined => string.Equals(Parameter3Type, "Predefined", StringComparison.OrdinalIgnoreCase);

        public string Parameter3AltM { get => _parameter3AltM; set { _parameter3AltM = value; onPropertyChanged(nameof(Parameter3AltM)); } }

        public string Parameter4Type { get => _parameter4Type; set { _parameter4Type = value; _hasUserInteracted = true; onPropertyChanged(nameof(Parameter4Type)); onPropertyChanged(nameof(IsParameter4TypePredefined)); onPropertyChanged(nameof(ToggleP4Visible)); onPropertyChanged(nameof(IsShowMoreAvailable)); if (IsParameter4TypePredefined) ToggleP4 = false; } }

        public bool IsType4PopupOpen { get => _isType4PopupOpen; set { _isType4PopupOpen = value; onPropertyChanged(nameof(IsType4PopupOpen)); } }

        public bool IsParameter4TypePredefined => string.Equals(Parameter4Type, "Predefined", StringComparison.OrdinalIgnoreCase);

        public string Parameter4AltM { get => _parameter4AltM; set { _parameter4AltM = value; onPropertyChanged(nameof(Parameter4AltM)); } }

        public string Parameter5Type { get => _parameter5Type; set { _parameter5Type = value; _hasUserInteracted = true; onPropertyChanged(nameof(Parameter5Type)); onPropertyChanged(nameof(IsParameter5TypePredefined)); onPropertyChanged(nameof(ToggleP5Visible)); onPropertyChanged(nameof(IsShowMoreAvailable)); if (IsParameter5TypePredefined) ToggleP5 = false; } }

        public bool IsType5PopupOpen { get => _isType5PopupOpen; set { _isType5PopupOpen = value; onPropertyChanged(nameof(IsType5PopupOpen)); } }

        public bool IsParameter5TypePredefined => string.Equals(Parameter5Type, "Predefined", StringComparison.OrdinalIgnoreCase);

        public string Parameter5AltM { get => _parameter5AltM; set { _parameter5AltM = value; onPropertyChanged(nameof(Parameter5AltM)); } }

        /// <summary>
        /// Returns null for indices outside 1..5. Every caller checks for null before using the
        /// list.
        /// </summary>
        private ObservableCollection<string> getFilterValuesCollection(int parameterIndex)
        {
            switch (parameterIndex)
            {
                case 1: return Parameter1FilterValues;
                case 2: return Parameter2FilterValues;
                case 3: return Parameter3FilterValues;
                case 4: return Parameter4FilterValues;
                case 5: return Parameter5FilterValues;
                default: return null;
            }
        }

        /// <summary>
        /// Refuses a value or alias that clashes with any value or alias already in the same row:
        /// it shows a warning and adds nothing. Otherwise it adds the item and inserts its
        /// non-empty alias and value into the sorted filter list. An index outside 1..5 finds no
        /// collection, skips the duplicate check and adds nothing.
        /// </summary>
        public void AddPredefinedValue(int parameterIndex, string value, string alias, string conFactor = "0")
        {
            var collection = GetPredefinedValuesCollection(parameterIndex);
            if (collection != null && isDuplicatePredefinedValue(collection, value, alias))
            {
                PopupService.Instance.ShowWarning("Validation", "Parameter Value or Alias is already exist.");
                return;
            }

            var newItem = new PredefinedValueItem(value, alias, conFactor);
            // Picks the same collection that GetPredefinedValuesCollection returns for this index.
            switch (parameterIndex)
            {
                case 1: Parameter1PredefinedValues.Add(newItem); break;
                case 2: Parameter2PredefinedValues.Add(newItem); break;
                case 3: Parameter3PredefinedValues.Add(newItem); break;
                case 4: Parameter4PredefinedValues.Add(newItem); break;
                case 5: Parameter5PredefinedValues.Add(newItem); break;
            }

            var filterCollection = getFilterValuesCollection(parameterIndex);
            if (filterCollection != null)
            {
                if (!string.IsNullOrEmpty(alias))
                {
                    insertSorted(filterCollection, alias);
                }

                if (!string.IsNullOrEmpty(value))
                {
                    insertSorted(filterCollection, value);
                }
            }
        }

        /// <summary>
        /// Compares case-insensitively in four directions: the new value against each existing
        /// value and alias, and the new alias against both. With an item Value "Red" and Alias "R",
        /// a new value "r" or a new alias "RED" is a duplicate. Empty existing aliases and an empty
        /// new alias are never compared, so two items without aliases do not clash on the alias
        /// alone.
        /// </summary>
        private bool isDuplicatePredefinedValue(ObservableCollection<PredefinedValueItem> collection, string value, string alias = null)
        {
            foreach (var item in collection)
            {
                // If new value matches existing item's Value or Alias
                if (string.Equals(item.Value, value, StringComparison.OrdinalIgnoreCase)) return true;
                if (!string.IsNullOrEmpty(item.Alias) && string.Equals(item.Alias, value, StringComparison.OrdinalIgnoreCase)) return true;

                // If new alias matches existing item's Value or Alias
                if (!string.IsNullOrEmpty(alias))
                {
                    if (string.Equals(item.Value, alias, StringComparison.OrdinalIgnoreCase)) return true;
                    if (!string.IsNullOrEmpty(item.Alias) && string.Equals(item.Alias, alias, StringComparison.OrdinalIgnoreCase)) return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Scans in order and inserts before the first element that sorts after the item, using a
        /// case-insensitive ordinal compare. Inserting "banana" into ["apple", "Mango"] sorts above
        /// "apple" and below "Mango", so it lands at index 1. An equal element does not stop the
        /// scan, so a repeat goes after its equals, and an item larger than all others is appended.
        /// </summary>
        private void insertSorted(ObservableCollection<string> collection, string item)
        {
            for (int i = 0; i < collection.Count; i++)
            {
                if (string.Compare(item, collection[i], StringComparison.OrdinalIgnoreCase) < 0)
                {
                    collection.Insert(i, item);
                    return;
                }
            }
            collection.Add(item);
        }

        /// <summary>
        /// Public so the view can reach a row's list by index. Indices outside 1..5 give null.
        /// </summary>
        public ObservableCollection<PredefinedValueItem> GetPredefinedValuesCollection(int parameterIndex)
        {
            switch (parameterIndex)
            {
                case 1: return Parameter1PredefinedValues;
                case 2: return Parameter2PredefinedValues;
                case 3: return Parameter3PredefinedValues;
                case 4: return Parameter4PredefinedValues;
                case 5: return Parameter5PredefinedValues;
                default: return null;
            }
        }

        /// <summary>
        /// Reads CompSettings on every access rather than caching the value, so raising change for
        /// it makes bindings pick up the current setting.
        /// </summary>
        public bool IsShowMoreAvailable => CompSettings.AlternateUnit;

        /// <summary>
        /// The setter raises change for every computed property built on ShowMore, because those
        /// expression-bodied properties cannot raise their own.
        /// </summary>
        public bool ShowMore
        {
            get => _showMore;
            set
            {
                _showMore = value;
                onPropertyChanged(nameof(ShowMore));
                onPropertyChanged(nameof(ShowMoreText));
                onPropertyChanged(nameof(ShowMoreContentVisible));
                onPropertyChanged(nameof(ToggleP1Visible));
                onPropertyChanged(nameof(ToggleP2Visible));
                onPropertyChanged(nameof(ToggleP3Visible));
                onPropertyChanged(nameof(ToggleP4Visible));
                onPropertyChanged(nameof(ToggleP5Visible));
            }
        }

        public string ShowMoreText => ShowMore ? "Show Less ▲" : "Show More ▼";

        /// <summary>
        /// The extra section shows only when the setting allows it and the user has expanded it.
        /// With AlternateUnit false, toggling ShowMore changes only the button text.
        /// </summary>
        public bool ShowMoreContentVisible => IsShowMoreAvailable && ShowMore;

        /// <summary>
        /// A row's toggle appears only when the extra section is shown, the row is visible and the
        /// row's type is not Predefined.
        /// </summary>
        public bool ToggleP1Visible => ShowMoreContentVisible && Row1Visible && !IsParameter1TypePredefined;

        public bool ToggleP2Visible => ShowMoreContentVisible && Row2Visible && !IsParameter2TypePredefined;

        public bool ToggleP3Visible => ShowMoreContentVisible && Row3Visible && !IsParameter3TypePredefined;

        public bool ToggleP4Visible => ShowMoreContentVisible && Row4Visible && !IsParameter4TypePredefined;

        public bool ToggleP5Visible => ShowMoreContentVisible && Row5Visible && !IsParameter5TypePredefined;

        /// <summary>
        /// The toggle is written as TreatPValueAsCF on save, but only for Open rows.
        /// </summary>
        private bool _toggleP1;
        public bool ToggleP1 { get => _toggleP1; set { _toggleP1 = value; onPropertyChanged(nameof(ToggleP1)); } }

        private bool _toggleP2;
        public bool ToggleP2 { get => _toggleP2; set { _toggleP2 = value; onPropertyChanged(nameof(ToggleP2)); } }

        private bool _toggleP3;
        public bool ToggleP3 { get => _toggleP3; set { _toggleP3 = value; onPropertyChanged(nameof(ToggleP3)); } }

        private bool _toggleP4;
        public bool ToggleP4 { get => _toggleP4; set { _toggleP4 = value; onPropertyChanged(nameof(ToggleP4)); } }

        private bool _toggleP5;
        public bool ToggleP5 { get => _toggleP5; set { _toggleP5 = value; onPropertyChanged(nameof(ToggleP5)); } }

        #region Config_StockParamValues Popup

        /// <summary>
        /// Bound flag that shows the nested value editor. The open paths set it after assigning the
        /// page, and closeStockParamValuesPopup clears both.
        /// </summary>
        private bool _isStockParamValuesPopupOpen;
        public bool IsStockParamValuesPopupOpen
        {
            get => _isStockParamValuesPopupOpen;
            set { _isStockParamValuesPopupOpen = value; onPropertyChanged(nameof(IsStockParamValuesPopupOpen)); }
        }

        private Page _currentStockParamValuesPage;
        public Page CurrentStockParamValuesPage
        {
            get => _currentStockParamValuesPage;
            set { _currentStockParamValuesPage = value; onPropertyChanged(nameof(CurrentStockParamValuesPage)); }
        }

        /// <summary>
        /// Builds a fresh editor for the row, passing the row's current limit from
        /// getParameterMaxChar. Its close event hides the popup, and each save it reports goes
        /// through AddPredefinedValue, so duplicates are rejected there with a warning. Handlers
        /// are attached only when the page's DataContext is a Config_StockParamValuesViewModel;
        /// otherwise the page is still shown but nothing is wired to it.
        /// </summary>
        private void openStockParamValuesPopup(int parameterIndex, string parameterName)
        {
            int maxChar = getParameterMaxChar(parameterIndex);
            var page = new Config_StockParamValues(parameterIndex, parameterName, maxChar);
            if (page.DataContext is Config_StockParamValuesViewModel vm)
            {
                vm.AltUnitRequired = CompSettings.AlternateUnit;
                vm.RequestClose += (s, e) => closeStockParamValuesPopup();
                vm.ParamValueSaved += (s, e) =>
                {
                    AddPredefinedValue(e.ParameterIndex, e.ParameterValue, e.Alias, e.ConFactor);
                };
            }
            CurrentStockParamValuesPage = page;
            IsStockParamValuesPopupOpen = true;
        }

        /// <summary>
        /// Finds the item by matching the override, or else the row's selected value, against each
        /// item's Value or Alias case-insensitively, and the first match wins. It warns and stops
        /// when nothing is selected or nothing matches.
        /// </summary>
        public void modifyPredefinedValue(int parameterIndex, string overrideSelectedValue = null)
        {
            string selectedValue = overrideSelectedValue;
            if (string.IsNullOrWhiteSpace(selectedValue))
            {
                switch (parameterIndex)
                {
                    case 1: selectedValue = Parameter1PredefinedValue; break;
                    case 2: selectedValue = Parameter2PredefinedValue; break;
                    case 3: selectedValue = Parameter3PredefinedValue; break;
                    case 4: selectedValue = Parameter4PredefinedValue; break;
                    case 5: selectedValue = Parameter5PredefinedValue; break;
                }
            }

            if (string.IsNullOrWhiteSpace(selectedValue))
            {
                PopupService.Instance.ShowWarning("Modify", "Please select a value to modify.");
                return;
            }

            ObservableCollection<PredefinedValueItem> collection = GetPredefinedValuesCollection(parameterIndex);
            PredefinedValueItem matchedItem = null;
            if (collection != null)
            {
                foreach (var item in collection)
                {
                    if (string.Equals(item.Value, selectedValue, StringComparison.OrdinalIgnoreCase) || string.Equals(item.Alias, selectedValue, StringComparison.OrdinalIgnoreCase))
                    {
                        matchedItem = item;
                        break;
                    }
                }
            }

            if (matchedItem == null)
            {
                PopupService.Instance.ShowWarning("Modify", "Selected value not found in predefined values.");
                return;
            }

            string parameterName = string.Empty;
            switch (parameterIndex)
            {
                // ?? replaces only null, so an empty name is passed on as empty.
                case 1: parameterName = Parameter1Name ?? $"Parameter {parameterIndex}"; break;
                case 2: parameterName = Parameter2Name ?? $"Parameter {parameterIndex}"; break;
                case 3: parameterName = Parameter3Name ?? $"Parameter {parameterIndex}"; break;
                case 4: parameterName = Parameter4Name ?? $"Parameter {parameterIndex}"; break;
                case 5: parameterName = Parameter5Name ?? $"Parameter {parameterIndex}"; break;
            }
            int maxChar = getParameterMaxChar(parameterIndex);
            // The editor receives the row index, the matched item's value and alias, and the row's
            // current limit from getParameterMaxChar.
            var newPage = new Config_StockParamValues(parameterIndex, parameterName, 2, matchedItem.Value, matchedItem.Alias, 0, false, parameterIndex, maxChar);
            if (newPage.DataContext is Config_StockParamValuesViewModel vm)
            {
                vm.AltUnitRequired = CompSettings.AlternateUnit;
                vm.RequestClose += (s, e) => closeStockParamValuesPopup();
                // The handler captures matchedItem and collection, so it edits that same item in
                // place. It acts only when the event reports a modify.
                vm.ParamValueSaved += (s, e) =>
                {
                    if (e.IsModify)
                    {
                        matchedItem.Value = e.ParameterValue;
                        matchedItem.Alias = e.Alias;
                        matchedItem.ConFactor = e.ConFactor;

                        // The filter list is rebuilt from the whole collection, because the item's
                        // old value and alias must leave it and insertSorted alone cannot remove
                        // them.
                        var filterCollection = getFilterValuesCollection(parameterIndex);
                        if (filterCollection != null)
                        {
                            filterCollection.Clear();
                            foreach (var item in collection)
                            {
                                if (!string.IsNullOrEmpty(item.Value))
                                {
                                    insertSorted(filterCollection, item.Value);
                                }

                                if (!string.IsNullOrEmpty(item.Alias))
                                {
                                    insertSorted(filterCollection, item.Alias);
                                }
                            }
                        }

                        // The selection moves to the new value, so the combo keeps pointing at the
                        // edited item.
                        switch (parameterIndex)
                        {
                            case 1: Parameter1PredefinedValue = e.ParameterValue; break;
                            case 2: Parameter2PredefinedValue = e.ParameterValue; break;
                            case 3: Parameter3PredefinedValue = e.ParameterValue; break;
                            case 4: Parameter4PredefinedValue = e.ParameterValue; break;
                            case 5: Parameter5PredefinedValue = e.ParameterValue; break;
                        }
                    }
                };
            }
            CurrentStockParamValuesPage = newPage;
            IsStockParamValuesPopupOpen = true;
        }

        /// <summary>
        /// Uses the same lookup as modifyPredefinedValue. After the user confirms, it removes the
        /// item from the collection, drops its value and alias from the filter list, and clears the
        /// row's selection if it pointed at that item.
        /// </summary>
        public void deletePredefinedValue(int parameterIndex, string selectedValue)
        {
            if (string.IsNullOrWhiteSpace(selectedValue))
            {
                PopupService.Instance.ShowWarning("Delete", "Please select a value to delete.");
                return;
            }

            ObservableCollection<PredefinedValueItem> collection = GetPredefinedValuesCollection(parameterIndex);
            PredefinedValueItem matchedItem = null;
            if (collection != null)
            {
                foreach (var item in collection)
                {
                    if (string.Equals(item.Value, selectedValue, StringComparison.OrdinalIgnoreCase) || string.Equals(item.Alias, selectedValue, StringComparison.OrdinalIgnoreCase))
                    {
                        matchedItem = item;
                        break;
                    }
                }
            }

            if (matchedItem == null)
            {
                PopupService.Instance.ShowWarning("Delete", "Selected value not found in predefined values.");
                return;
            }

            if (!PopupService.Instance.AskYesNo("Do you want to delete '" + matchedItem.Value + "' ?", "Confirm"))
            {
                return;
            }

            collection.Remove(matchedItem);

            var filterCollection = getFilterValuesCollection(parameterIndex);
            if (filterCollection != null)
            {
                if (!string.IsNullOrEmpty(matchedItem.Value))
                {
                    // ObservableCollection.Remove drops only the first entry equal under the
                    // default case-sensitive compare, so each call removes one copy.
                    filterCollection.Remove(matchedItem.Value);
                }

                if (!string.IsNullOrEmpty(matchedItem.Alias))
                {
                    filterCollection.Remove(matchedItem.Alias);
                }
            }

            string currentSelectedInCombo = null;
            switch (parameterIndex)
            {
                case 1: currentSelectedInCombo = Parameter1PredefinedValue; break;
                case 2: currentSelectedInCombo = Parameter2PredefinedValue; break;
                case 3: currentSelectedInCombo = Parameter3PredefinedValue; break;
                case 4: currentSelectedInCombo = Parameter4PredefinedValue; break;
                case 5: currentSelectedInCombo = Parameter5PredefinedValue; break;
            }

            // The selection may hold either the value or the alias, so both are tested before
            // clearing it.
            if (string.Equals(currentSelectedInCombo, matchedItem.Value, StringComparison.OrdinalIgnoreCase) ||
                (!string.IsNullOrEmpty(matchedItem.Alias) && string.Equals(currentSelectedInCombo, matchedItem.Alias, StringComparison.OrdinalIgnoreCase)))
            {
                switch (parameterIndex)
                {
                    case 1: Parameter1PredefinedValue = string.Empty; break;
                    case 2: Parameter2PredefinedValue = string.Empty; break;
                    case 3: Parameter3PredefinedValue = string.Empty; break;
                    case 4: Parameter4PredefinedValue = string.Empty; break;
                    case 5: Parameter5PredefinedValue = string.Empty; break;
                }
            }
        }

        /// <summary>
        /// Returns the row's limit, or 10 when the text does not parse or the index is outside
        /// 1..5. No range check is done here.
        /// </summary>
        private int getParameterMaxChar(int parameterIndex)
        {
            string maxCharStr = string.Empty;
            switch (parameterIndex)
            {
                case 1: maxCharStr = Parameter1MaxChar; break;
                case 2: maxCharStr = Parameter2MaxChar; break;
                case 3: maxCharStr = Parameter3MaxChar; break;
                case 4: maxCharStr = Parameter4MaxChar; break;
                case 5: maxCharStr = Parameter5MaxChar; break;
            }
            return int.TryParse(maxCharStr, out int result) ? result : 10;
        }

        /// <summary>
        /// The page is cleared after hiding, so the next open builds a new editor.
        /// </summary>
        private void closeStockParamValuesPopup()
        {
            IsStockParamValuesPopupOpen = false;
            CurrentStockParamValuesPage = null;
        }

        #endregion

        public ICommand AddParameterCommand { get; }

        public ICommand SaveCommand { get; }

        public ICommand ToggleShowMoreCommand { get; }

        public ICommand AddParameter1Command { get; }

        public ICommand AddParameter2Command { get; }

        public ICommand AddParameter3Command { get; }

        public ICommand AddParameter4Command { get; }

        public ICommand AddParameter5Command { get; }

        /// <summary>
        /// The Min here and the clamp in setParameterCount both cap the count at 5, so pressing
        /// again at 5 changes nothing. Only setParameterCount can lower it.
        /// </summary>
        private void addParameter()
        {
            setParameterCount(Math.Min(5, _parameterCount + 1));
        }

        /// <summary>
        /// Falls back to "Parameter n" when the name is null, then opens the editor for that row.
        /// </summary>
        private void addParameterN(int n)
        {
            string parameterName = string.Empty;
            switch (n)
            {
                case 1: parameterName = Parameter1Name ?? $"Parameter {n}"; break;
                case 2: parameterName = Parameter2Name ?? $"Parameter {n}"; break;
                case 3: parameterName = Parameter3Name ?? $"Parameter {n}"; break;
                case 4: parameterName = Parameter4Name ?? $"Parameter {n}"; break;
                case 5: parameterName = Parameter5Name ?? $"Parameter {n}"; break;
            }

            openStockParamValuesPopup(n, parameterName);
        }

        /// <summary>
        /// On success, raises RequestClose with true and the list from buildStockParamCol. On
        /// failure, shows the first error and leaves the form open.
        /// </summary>
        private void save()
        {
            if (validateStockParameter(out string errMsg))
            {
                var eventArgs = new StockParamConfigResultEventArgs(true);
                eventArgs.StockParamCol = buildStockParamCol();
                RequestClose?.Invoke(this, eventArgs);
            }
            else
            {
                PopupService.Instance.FieldInvalidMsg(errMsg, "Can't Save !");
            }
        }

        /// <summary>
        /// Runs checks in a fixed order: names of all visible rows, then types, then limits, then
        /// the count. Only the first failure is reported, and hidden rows are never checked.
        /// </summary>
        private bool validateStockParameter(out string errMsg)
        {
            errMsg = null;

            if (Row1Visible && string.IsNullOrWhiteSpace(Parameter1Name))
            {
                errMsg = "Stock Parameter 1 can not be blank.";
                return false;
            }

            if (Row2Visible && string.IsNullOrWhiteSpace(Parameter2Name))
            {
                errMsg = "Stock Parameter 2 can not be blank.";
                return false;
            }

            if (Row3Visible && string.IsNullOrWhiteSpace(Parameter3Name))
            {
                errMsg = "Stock Parameter 3 can not be blank.";
                return false;
            }

            if (Row4Visible && string.IsNullOrWhiteSpace(Parameter4Name))
            {
                errMsg = "Stock Parameter 4 can not be blank.";
                return false;
            }

            if (Row5Visible && string.IsNullOrWhiteSpace(Parameter5Name))
            {
                errMsg = "Stock Parameter 5 can not be blank.";
                return false;
            }

            if (Row1Visible && string.IsNullOrWhiteSpace(Parameter1Type))
            {
                errMsg = "Parameter 1 Type can not be blank.";
                return false;
            }

            if (Row2Visible && string.IsNullOrWhiteSpace(Parameter2Type))
            {
                errMsg = "Parameter 2 Type can not be blank.";
                return false;
            }

            if (Row3Visible && string.IsNullOrWhiteSpace(Parameter3Type))
            {
                errMsg = "Parameter 3 Type can not be blank.";
                return false;
            }

            if (Row4Visible && string.IsNullOrWhiteSpace(Parameter4Type))
            {
                errMsg = "Parameter 4 Type can not be blank.";
                return false;
            }

            if (Row5Visible && string.IsNullOrWhiteSpace(Parameter5Type))
            {
                errMsg = "Parameter 5 Type can not be blank.";
                return false;
            }

            if (Row1Visible && !isValidMaxChar(Parameter1MaxChar, out errMsg, 1)) return false;
            if (Row2Visible && !isValidMaxChar(Parameter2MaxChar, out errMsg, 2)) return false;
            if (Row3Visible && !isValidMaxChar(Parameter3MaxChar, out errMsg, 3)) return false;
            if (Row4Visible && !isValidMaxChar(Parameter4MaxChar, out errMsg, 4)) return false;
            if (Row5Visible && !isValidMaxChar(Parameter5MaxChar, out errMsg, 5)) return false;

            // Check if number of configured parameters exceeds no. of allowed parameters
            int configuredCount = getConfiguredParameterCount();
            // Earlier checks require every visible row to be named, so configuredCount here equals
            // the number of visible rows. With a limit of 3 and four rows shown, 4 > 3 fails.
            if (configuredCount > _maxAllowedParameterCount)
            {
                errMsg = string.Format("Number of parameters configured ({0}) exceeds the allowed limit ({1}). Please adjust the 'No. of Parameters' setting first.", configuredCount, _maxAllowedParameterCount);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Blank or unparsable text becomes 0 and is reported as zero, because int.TryParse yields
        /// 0 on failure. "25" fails the over-20 check, and "8" passes.
        /// </summary>
        private bool isValidMaxChar(string maxCharStr, out string errMsg, int paramIndex)
        {
            errMsg = null;
            int maxChar = 0;
            if (!string.IsNullOrWhiteSpace(maxCharStr))
            {
                int.TryParse(maxCharStr, out maxChar);
            }

            if (maxChar == 0)
            {
                errMsg = string.Format("No. of chars. for Parameter {0} can not be zero.", paramIndex);
                return false;
            }

            if (maxChar > 20)
            {
                errMsg = string.Format("No. of chars. for Parameter {0} can not exceed 20.", paramIndex);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Counts rows that are both visible and non-blank, the same test buildStockParamCol uses,
        /// so the count matches the number of entries a save would produce.
        /// </summary>
        private int getConfiguredParameterCount()
        {
            int count = 0;
            if (Row1Visible && !string.IsNullOrWhiteSpace(Parameter1Name)) count++;
            if (Row2Visible && !string.IsNullOrWhiteSpace(Parameter2Name)) count++;
            if (Row3Visible && !string.IsNullOrWhiteSpace(Parameter3Name)) count++;
            if (Row4Visible && !string.IsNullOrWhiteSpace(Parameter4Name)) count++;
            if (Row5Visible && !string.IsNullOrWhiteSpace(Parameter5Name)) count++;

            return count;
        }

        private void toggleShowMore()
        {
            ShowMore = !ShowMore;
        }

        /// <summary>
        /// No errors are reported per field. Validation runs only when Save is pressed.
        /// </summary>
        public string Error => null;

        public string this[string columnName] => null;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Handlers run synchronously, before the raising setter returns.
        /// </summary>
        protected void onPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
