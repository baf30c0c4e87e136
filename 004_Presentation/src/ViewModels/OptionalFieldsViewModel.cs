/*
 * Holds the optional fields of a voucher or master record as a list of rows for editing, each row
 * with a left cell and an optional right cell. The view model builds those rows from voucher or
 * master configuration, typing each cell as text, master combo, number, date or yes/no. It fills
 * the cells from stored values and writes edited values back to the source object. Voucher data
 * goes in through setupFieldsFromVchConfig and back out through saveValuesToVchOtherInfo. Master
 * data goes through getMastOFInfo, which wires the save event to copy values back by reflection.
 * In popup mode, saving and going back raise events for the host to handle instead of showing a
 * message or navigating.
 */
using Presentation.Views;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Navigation;
using System.Windows.Threading;
using System.Windows.Controls;
using System.Reflection;
using Controller.Helpers;
using Controller.Services;
using Controller.Constants;
using Controller.DTOs;

namespace Presentation.ViewModels
{
    /// <summary>
    /// Carries a title and a row collection between a caller and the view model: SetData reads one
    /// in, and saveExecute sends one out in popup mode.
    /// </summary>
    public class OptionalFieldsData
    {
        public string TitleText { get; set; }
        public ObservableCollection<OptionalFieldRow> Rows { get; set; }
    }

    /// <summary>
    /// One editable field. label and value are what the user sees; the other members tell the view
    /// which editor to use and what limits apply. Properties that a template may change after the
    /// cell is built raise PropertyChanged, while the plain auto-properties are set once when the
    /// cell is created.
    /// </summary>
    public class FieldCell : INotifyPropertyChanged
    {
        private string _label;
        private string _value;
        private bool _isCombo;
        private ObservableCollection<string> _options;
        private int _boxType;
        private string _inputType;
        private bool _isPopupOpen;

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string prop = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(prop));
        }

        public string label
        {
            get => _label;
            set
            {
                _label = value;
                OnPropertyChanged(nameof(label));
            }
        }
        public string value
        {
            get => _value;
            set
            {
                _value = value;
                OnPropertyChanged(nameof(value));
            }
        }
        public bool isCombo
        {
            get => _isCombo;
            set
            {
                _isCombo = value;
                OnPropertyChanged(nameof(isCombo));
            }
        }
        public ObservableCollection<string> options
        {
            get => _options;
            set
            {
                _options = value;
                OnPropertyChanged(nameof(options));
            }
        }
        public int boxType
        {
            get => _boxType;
            set
            {
                _boxType = value;
                OnPropertyChanged(nameof(boxType));
            }
        }
        public string inputType
        {
            get => _inputType;
            set
            {
                _inputType = value;
                OnPropertyChanged(nameof(inputType));
            }
        }
        public int masterType { get; set; }
        public int vchSubDetails { get; set; }
        public int ofType { get; set; }
        public int maxDecimal { get; set; }
        public int maxChar { get; set; }
        public bool allowNegative { get; set; }
        public int recType { get; set; }
        public int h2RecType { get; set; }
        public int ofIndex { get; set; }
        public bool isPopupOpen
        {
            get => _isPopupOpen;
            set
            {
                _isPopupOpen = value;
                OnPropertyChanged(nameof(isPopupOpen));
            }
        }

        /// <summary>
        /// Maps the stored text to a checkbox state: "Y", "Yes", "1" or any casing of "true" read
        /// as true, and anything else reads as false, including null and lowercase "yes". Writing
        /// stores only "Y" or "N", so a "1" becomes "Y" after the first toggle.
        /// </summary>
        public bool boolValue
        {
            get
            {
                return this.value == "Y" || this.value == "Yes" || this.value == "1" || this.value?.ToLower() == "true";
            }
            set
            {
                // Going through the value setter raises value's own change event, so both the
                // checkbox binding and any text binding stay in step.
                this.value = value ? "Y" : "N";
                OnPropertyChanged(nameof(boolValue));
                OnPropertyChanged(nameof(this.value));
            }
        }
    }

    /// <summary>
    /// One display line of the optional field grid. The voucher and master builders fill only left,
    /// while the loadFields and addRow helpers may also fill right.
    /// </summary>
    public class OptionalFieldRow : INotifyPropertyChanged
    {
        private FieldCell _left;
        private FieldCell _right;

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string prop = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(prop));
        }

        public FieldCell left
        {
            get => _left;
            set
            {
                _left = value;
                OnPropertyChanged(nameof(left));
            }
        }
        public FieldCell right
        {
            get => _right;
            set
            {
                _right = value;
                OnPropertyChanged(nameof(right));
                // hasRight is derived from right, so it is raised here for bindings to collapse or
                // show the second column.
                OnPropertyChanged(nameof(hasRight));
            }
        }
        public bool hasRight => right != null;
    }

    public partial class OptionalFieldsViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Fixed at construction. In popup mode, back and save raise events for the host; otherwise
        /// back navigates or closes the window and save shows a success message.
        /// </summary>
        private readonly bool isPopupMode;
        private bool _isMaster;
        private int _mastVchType;
        private long _vchSeriesCode;
        private string _TitleText;
        private object _currentPopupPage;
        private bool _isShortMasterPopupOpen;

        public bool IsMaster
        {
            get => _isMaster;
            set
            {
                _isMaster = value;
                OnPropertyChanged(nameof(IsMaster));
            }
        }

        public int MastVchType
        {
            get => _mastVchType;
            set
            {
                _mastVchType = value;
                OnPropertyChanged(nameof(MastVchType));
            }
        }

        public long VchSeriesCode
        {
            get => _vchSeriesCode;
            set
            {
                _vchSeriesCode = value;
                OnPropertyChanged(nameof(VchSeriesCode));
            }
        }

        /// <summary>
        /// Set to true after a save passes validation, so callers can tell a confirmed entry from a
        /// cancelled one. Nothing here resets it.
        /// </summary>
        public bool EntryDone { get; set; }

        /// <summary>
        /// Raised only in popup mode, after validation, with the live rows collection.
        /// getMastOFInfo subscribes to it to copy the values back into the master record.
        /// </summary>
        public event EventHandler<OptionalFieldsData> SaveRequested;
        public event EventHandler CloseRequested;
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string prop = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(prop));
        }

        public TopBarMenuMasterViewModel TopMenu { get; set; }

        public string TitleText
        {
            get => _TitleText;
            set
            {
                _TitleText = value;
                OnPropertyChanged(nameof(TitleText));
            }
        }

        public object CurrentPopupPage
        {
            get => _currentPopupPage;
            set
            {
                _currentPopupPage = value;
                OnPropertyChanged(nameof(CurrentPopupPage));
            }
        }

        public bool IsShortMasterPopupOpen
        {
            get => _isShortMasterPopupOpen;
            set
            {
                _isShortMasterPopupOpen = value;
                OnPropertyChanged(nameof(IsShortMasterPopupOpen));
            }
        }

        public ObservableCollection<OptionalFieldRow> rows { get; set; }
        public ICommand saveCommand { get; set; }

        public ICommand SaveCommand => saveCommand;

        /// <summary>
        /// The parameterless form gives the full-page mode.
        /// </summary>
        public OptionalFieldsViewModel() : this(false) { }

        public OptionalFieldsViewModel(bool isPopup)
        {
            isPopupMode = isPopup;
            // The title is set before initializeTopMenu so the top bar starts with it. rows must
            // exist before any loader or SetData runs.
            TitleText = "Optional Fields";
            initializeTopMenu();
            initializeCollections();
            initializeCommands();
        }

        /// <summary>
        /// Replaces the rows with the given row objects themselves, not copies, so edits made here
        /// change the caller's cells. A null data argument does nothing. Null Rows keeps the
        /// current rows but still applies the title, and a null title falls back to the default.
        /// </summary>
        public void SetData(OptionalFieldsData data)
        {
            if (data == null) return;
            TitleText = data.TitleText ?? "Optional Fields";
            if (data.Rows != null)
            {
                rows.Clear();
                foreach (var row in data.Rows)
                {
                    rows.Add(row);
                }
            }
        }

        /// <summary>
        /// Copies the current TitleText into the top bar once. Later TitleText changes are raised
        /// only on this view model, because its setter does not touch TopMenu.
        /// </summary>
        private void initializeTopMenu()
        {
            TopMenu = new TopBarMenuMasterViewModel();
            TopMenu.TitleText = TitleText;
            TopMenu.BackCommand = new Commands.RelayCommand(executeBackCommand);
            TopMenu.BackCommandSource = Helpers.ImageLoader.LoadImage(@"Assets/Icons/Black_Color_Icons/arrow-left.png");
            TopMenu.StarSource = Helpers.ImageLoader.LoadImage(@"Assets/Icons/Black_Color_Icons/star-empty.png");
            TopMenu.SettingSource = Helpers.ImageLoader.LoadImage(@"Assets/Icons/Black_Color_Icons/settings.png");
            TopMenu.Export1Source = Helpers.ImageLoader.LoadImage(@"Assets/Icons/Red_Color_Icons/mail.png");
            TopMenu.Export2Source = Helpers.ImageLoader.LoadImage(@"Assets/Icons/Blue_Color_Icons/printer.png");
            TopMenu.Export3Source = Helpers.ImageLoader.LoadImage(@"Assets/Icons/Green_Color_Icons/download.png");
        }

        private void initializeCollections()
        {
            rows = new ObservableCollection<OptionalFieldRow>();
        }

        private void initializeCommands()
        {
            saveCommand = new Commands.RelayCommand(saveExecute);
        }

        public void CancelAndClose()
        {
            CloseRequested?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Expects the command parameter to be an element inside the page. Outside popup mode it
        /// goes back in the hosting NavigationService when there is history, and otherwise closes
        /// the containing window. A parameter that is not a DependencyObject makes the command do
        /// nothing.
        /// </summary>
        private void executeBackCommand(object obj)
        {
            if (isPopupMode)
            {
                CloseRequested?.Invoke(this, EventArgs.Empty);
                return;
            }

            if (obj is DependencyObject depObj)
            {
                var navigationService = NavigationService.GetNavigationService(depObj);
                if (navigationService != null && navigationService.CanGoBack)
                {
                    navigationService.GoBack();
                }
                else
                {
                    var window = Window.GetWindow(depObj);
                    if (window != null)
                    {
                        window.Close();
                    }
                }
            }
        }

        /// <summary>
        /// A failed master-name check stops here and leaves EntryDone unchanged, and
        /// processAtSaving has already shown the error.
        /// </summary>
        private void saveExecute(object obj)
        {
            if (!processAtSaving())
                return;

            EntryDone = true;
            
            if (isPopupMode)
            {
                // Rows is the bound collection itself, so a handler sees and can change the exact
                // cells on screen.
                var dataToSave = new OptionalFieldsData
                {
                    TitleText = TitleText,
                    Rows = rows
                };
                SaveRequested?.Invoke(this, dataToSave);
            }
            else
            {
                Services.PopupService.Instance.ShowSuccess("Success", "Configuration saved successfully!", null);
            }
        }

        /// <summary>
        /// Page and flag are set in this order so the popup content exists before the popup opens.
        /// Closing reverses the order.
        /// </summary>
        public void OpenShortMasterPopup(object page)
        {
            CurrentPopupPage = page;
            IsShortMasterPopupOpen = true;
        }

        public void CloseShortMasterPopup()
        {
            IsShortMasterPopupOpen = false;
            CurrentPopupPage = null;
        }

        /// <summary>
        /// Rebuilds the rows for a voucher's optional fields, one left cell per field and at most
        /// 20 fields. It does nothing when there is no config or the field count is not positive,
        /// and in that case the old rows stay. A field without a definition at its index gets the
        /// label "Field n" and type 0, which makes it plain text. For example, with NoOfFld = 3 and
        /// OfDet holding two entries, the third row is labelled "Field 3". Stored values come from
        /// vchOtherInfo.OFValues at the same zero-based index.
        /// </summary>
        public void setupFieldsFromVchConfig(VchConfigDTO vchConfig, VchOtherInfoDTO vchOtherInfo, int vchType, long vchSeriesCode)
        {
            if (vchConfig == null || vchConfig.NoOfFld <= 0)
                return;

            IsMaster = false;
            MastVchType = vchType;
            VchSeriesCode = vchSeriesCode;

            this.rows.Clear();

            // One service instance serves every master-lookup field in the loop.
            MasterService masterService = new MasterService();

            for (int i = 0; i < vchConfig.NoOfFld && i < 20; i++)
            {
                string fieldName = vchConfig.OfDet != null && vchConfig.OfDet.Count > i && !string.IsNullOrEmpty(vchConfig.OfDet[i].FieldName) 
                    ? vchConfig.OfDet[i].FieldName 
                    : $"Field {i + 1}";
                int ofType = vchConfig.OfDet != null && vchConfig.OfDet.Count > i ? vchConfig.OfDet[i].OFType : 0;
                int vchSubDetails = vchConfig.OfDet != null && vchConfig.OfDet.Count > i ? vchConfig.OfDet[i].VchSubDetails : 0;
                string ofValue = vchOtherInfo?.OFValues != null && i < vchOtherInfo.OFValues.Count 
                    ? (vchOtherInfo.OFValues[i] ?? "") 
                    : "";

                // Each cell starts empty with a 16-character limit. ofIndex keeps the zero-based
                // position that the stored values use.
                FieldCell fieldCell = new FieldCell
                {
                    label = fieldName,
                    value = "",
                    ofType = ofType,
                    vchSubDetails = vchSubDetails,
                    maxChar = 16,
                    ofIndex = i
                };

                // ofType picks the editor: 7 is a yes/no box, 5 is a signed number, 6 is a date,
                // and 1 is text or a master combo. Any other value is plain text.
                switch (ofType)
                {
                    case 7:
                        fieldCell.boxType = 6;
                        fieldCell.inputType = "Bool";
                        break;
                    case 5:
                        fieldCell.boxType = 1;
                        fieldCell.inputType = "Number";
                        fieldCell.maxChar = 16;
                        fieldCell.allowNegative = true;
                        
                        // For a number field, vchSubDetails gives the number of decimals allowed.
                        // For example, a value of 2 allows 2 decimals, and 0 gives whole numbers
                        // only.
                        if (CommonFnc.ifNotZero(vchSubDetails))
                        {
                            fieldCell.maxDecimal = vchSubDetails;
                        }
                        else
                        {
                            fieldCell.maxDecimal = 0;
                        }
                        break;
                    case 6:
                        fieldCell.boxType = 2;
                        fieldCell.inputType = "Date";
                        // When the company's date type is not Nepali, a date field starts at
                        // today, formatted as in "05 Mar 2024". Under the Nepali date type it
                        // starts empty.
                        if (CompSettings.DateType != (int)DateType.Nepali)
                        {
                            if (CommonFnc.GetNepalRestriction())
                            {
                                fieldCell.value = DateTime.Now.ToString("dd MMM yyyy");
                            }
                            else
                            {
                                fieldCell.value = DateTime.Now.ToString("dd MMM yyyy");
                            }
                        }
                        break;
                    case 1:
                        // For text fields, vchSubDetails 1 means free text up to 30 characters
                        // that keeps only the h2RecType from the lookup. Any other sub-detail
                        // value makes a master combo that takes masterType and recType. The lookup
                        // takes the 1-based field number, i + 1.
                        if (vchSubDetails == 1)
                        {
                            fieldCell.boxType = 0;
                            fieldCell.inputType = "Text";
                            fieldCell.maxChar = 30;
                            int recTypeX0 = 0, mastTypeX0 = 0, h2RecTypeX0 = 0;
                            masterService.getOFRecTypeMastType(vchType, i + 1, ref recTypeX0, ref mastTypeX0, ref h2RecTypeX0);
                            fieldCell.h2RecType = h2RecTypeX0;
                        }
                        else
                        {
                            int recTypeX1 = 0, mastTypeX1 = 0, h2RecTypeX1 = 0;
                            masterService.getOFRecTypeMastType(vchType, i + 1, ref recTypeX1, ref mastTypeX1, ref h2RecTypeX1);
                            fieldCell.boxType = 5;
                            fieldCell.inputType = "Text";
                            fieldCell.masterType = mastTypeX1;
                            fieldCell.recType = recTypeX1;
                            fieldCell.isCombo = true;
                            fieldCell.maxChar = 30;
                        }
                        break;
                    default:
                        fieldCell.boxType = 0;
                        fieldCell.inputType = "Text";
                        break;
                }

                // An empty stored value leaves the defaults in place, such as today's date. A date
                // that CommonFnc.blankStr reports as blank clears the field instead. Number values
                // are skipped here and set after the row is added.
                if (!string.IsNullOrEmpty(ofValue))
                {
                    if (ofType == 6 && CommonFnc.blankStr(ofValue))
                    {
                        fieldCell.value = "";
                    }
                    else if (ofType != 5)
                    {
                        fieldCell.value = ofValue;
                    }
                }

                this.rows.Add(new OptionalFieldRow { left = fieldCell });
                
                // Defer value assignment for number fields
                if (ofType == 5 && !string.IsNullOrEmpty(ofValue))
                {
                    FieldCell deferredCell = fieldCell;
                    string deferredValue = ofValue;
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        deferredCell.value = deferredValue;
                    }), DispatcherPriority.Background);
                }
            }
        }

        /// <summary>
        /// Writes stored values into existing left cells by position, up to the shorter of the rows
        /// and the values. Empty stored values are skipped, so those cells keep whatever they hold.
        /// A date reported as blank by CommonFnc.blankStr is cleared.
        /// </summary>
        private void loadVarsFromVchOtherInfo(VchOtherInfoDTO vchOtherInfo)
        {
            if (vchOtherInfo == null || vchOtherInfo.OFValues == null)
                return;

            for (int i = 0; i < rows.Count && i < vchOtherInfo.OFValues.Count; i++)
            {
                string strValue = vchOtherInfo.OFValues[i] ?? "";
                if (!string.IsNullOrEmpty(strValue))
                {
                    FieldCell cell = rows[i].left;
                    if (cell != null)
                    {
                        if (cell.ofType == 6)
                        {
                            if (CommonFnc.blankStr(strValue))
                            {
                                cell.value = "";
                            }
                            else
                            {
                                cell.value = strValue;
                            }
                        }
                        else
                        {
                            cell.value = strValue;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Pads OFValues with empty strings up to 20 entries and then copies each left cell's value
        /// into the matching index, treating null as "". OFValues must be non-null. Entries past
        /// the last row keep their previous contents, so with 3 rows, indexes 3 to 19 are left
        /// unchanged.
        /// </summary>
        public void saveValuesToVchOtherInfo(VchOtherInfoDTO vchOtherInfo)
        {
            if (vchOtherInfo == null)
                return;

            while (vchOtherInfo.OFValues.Count < 20)
            {
                vchOtherInfo.OFValues.Add("");
            }

            for (int i = 0; i < rows.Count && i < 20; i++)
            {
                string strValue = rows[i].left?.value ?? "";
                vchOtherInfo.OFValues[i] = strValue;
            }
        }

        /// <summary>
        /// Checks every master-combo cell, meaning ofType 1 with vchSubDetails 2, against the names
        /// that exist for its masterType, with a null value tested as "". The first name that is
        /// not found shows an error naming the field and fails the save. Cells of other kinds are
        /// not checked.
        /// </summary>
        private bool processAtSaving()
        {
            for (int i = 0; i < rows.Count; i++)
            {
                FieldCell cell = rows[i].left;
                if (cell != null && cell.ofType == 1 && cell.vchSubDetails == 2)
                {
                    if (!MasterHelper.MasterNameExist(cell.value ?? "", cell.masterType, false))
                    {
                        Services.PopupService.Instance.FieldInvalidMsg("Invalid " + cell.label + " Master.", "Invalid Data !!");
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Clears the rows and builds one row per tuple. The right cell is created only when label2
        /// is not empty, so value2 is ignored without it.
        /// </summary>
        public void loadFields(System.Collections.Generic.List<(string label, string value, string label2, string value2)> fieldDefinitions)
        {
            this.rows.Clear();

            foreach (var def in fieldDefinitions)
            {
                var row = new OptionalFieldRow
                {
                    left = new FieldCell { label = def.label, value = def.value }
                };

                if (!string.IsNullOrEmpty(def.label2))
                {
                    row.right = new FieldCell { label = def.label2, value = def.value2 };
                }

                this.rows.Add(row);
            }
        }

        /// <summary>
        /// Clears the rows and pairs consecutive entries into rows. For example, 5 entries give
        /// rows (0,1), (2,3) and (4), and the last row has no right cell. An empty list leaves no
        /// rows.
        /// </summary>
        public void loadFields(System.Collections.Generic.List<(string label, string value)> fieldDefinitions)
        {
            this.rows.Clear();

            for (int i = 0; i < fieldDefinitions.Count; i += 2)
            {
                var row = new OptionalFieldRow
                {
                    left = new FieldCell { label = fieldDefinitions[i].label, value = fieldDefinitions[i].value }
                };

                if (i + 1 < fieldDefinitions.Count)
                {
                    row.right = new FieldCell { label = fieldDefinitions[i + 1].label, value = fieldDefinitions[i + 1].value };
                }

                this.rows.Add(row);
            }
        }

        /// <summary>
        /// Appends a row without clearing the existing ones. The right cell is added only when
        /// rightLabel is not empty.
        /// </summary>
        public void addRow(string leftLabel, string leftValue = "", string rightLabel = null, string rightValue = "")
        {
            var row = new OptionalFieldRow
            {
                left = new FieldCell { label = leftLabel, value = leftValue }
            };

            if (!string.IsNullOrEmpty(rightLabel))
            {
                row.right = new FieldCell { label = rightLabel, value = rightValue };
            }

            this.rows.Add(row);
        }

        public void clearRows()
        {
            this.rows.Clear();
        }

        /// <summary>
        /// Returns the cell values keyed by label from both columns, in row order. Cells with an
        /// empty label are skipped and null values become empty strings. With duplicate labels, the
        /// later cell's value wins.
        /// </summary>
        public System.Collections.Generic.Dictionary<string, string> getFieldValues()
        {
            var values = new System.Collections.Generic.Dictionary<string, string>();

            foreach (var row in this.rows)
            {
                if (row.left != null && !string.IsNullOrEmpty(row.left.label))
                {
                    values[row.left.label] = row.left.value ?? string.Empty;
                }
                if (row.right != null && !string.IsNullOrEmpty(row.right.label))
                {
                    values[row.right.label] = row.right.value ?? string.Empty;
                }
            }

            return values;
        }

        /// <summary>
        /// Builds a popup editor for a master record's optional fields and returns it as an
        /// OptionalFields view whose DataContext is the new view model. It returns null when the
        /// config is missing or has no fields. mastConfig.OF and mastConfig.OFType must be
        /// non-null, and any missing entry gives "Field n" or type 0. On save, the edited values
        /// are written into udtMastOF, the callback receives that same object, and the popup is
        /// asked to close.
        /// </summary>
        public static OptionalFields getMastOFInfo(
            int mastType,
            MastConfigDTO mastConfig,
            AddressDTO udtMastOF,
            string masterName,
            Action<AddressDTO> onSaveCallback)
        {
            if (mastConfig == null || mastConfig.NoOfFld <= 0)
                return null;

            OptionalFieldsViewModel frmOF = new OptionalFieldsViewModel(isPopup: true);
            frmOF.TitleText = "Optional Fields : " + masterName;
            frmOF.IsMaster = true;
            frmOF.rows.Clear();

            for (int i = 0; i < mastConfig.NoOfFld; i++)
            {
                // This loop has no 20-field cap, but setState1 and getState1 only move the first
                // 20 values.
                string fieldName = mastConfig.OF.Length > i ? mastConfig.OF[i] : $"Field {i + 1}";
                int ofType = mastConfig.OFType.Length > i ? mastConfig.OFType[i] : 0;
                int vchSubDetails = mastConfig.MastSubDetails != null && mastConfig.MastSubDetails.Length > i 
                    ? (int)mastConfig.MastSubDetails[i] 
                    : 0;

                FieldCell fieldCell = new FieldCell
                {
                    label = fieldName,
                    value = "",
                    ofType = ofType,
                    vchSubDetails = vchSubDetails,
                    maxChar = 16
                };

                switch (ofType)
                {
                    case 1:
                        // Here a combo is chosen only for sub-detail 2, which is the same case
                        // processAtSaving checks for a valid master name.
                        if (vchSubDetails == 2)
                        {
                            fieldCell.boxType = 5;
                            fieldCell.inputType = "Text";
                            fieldCell.maxChar = 30;
                            fieldCell.isCombo = true;
                            int ofNoX = i + 1;
                            setMasterTypeForPureMaster(fieldCell, mastType, ofNoX);
                        }
                        else
                        {
                            fieldCell.boxType = 0;
                            fieldCell.inputType = "Text";
                            fieldCell.maxChar = 30;
                            fieldCell.isCombo = false;
                            
                            // h2RecType follows the 1-based field number in two blocks. Fields 1
                            // to 10 map to 1 to 10, and fields 11 onward start at 41. For example,
                            // field 4 gives 4, field 11 gives 41 and field 13 gives 43.
                            int ofNo = i + 1;
                            if (ofNo <= 10)
                            {
                                fieldCell.h2RecType = 1 + (ofNo - 1);
                            }
                            else
                            {
                                fieldCell.h2RecType = 41 + (ofNo - 10 - 1);
                            }
                        }
                        break;
                    case 5:
                        fieldCell.boxType = 1;
                        fieldCell.inputType = "Number";
                        fieldCell.maxChar = 16;
                        fieldCell.allowNegative = true;
                        
                        if (CommonFnc.ifNotZero(vchSubDetails))
                        {
                            fieldCell.maxDecimal = vchSubDetails;
                        }
                        
                        // New master numbers start at "0" and yes/no fields start at "N".
                        // setState1 may then replace these defaults with stored values.
                        fieldCell.value = "0";
                        break;
                    case 6:
                        fieldCell.boxType = 2;
                        fieldCell.inputType = "Date";
                        break;
                    case 7:
                        fieldCell.boxType = 6;
                        fieldCell.inputType = "Bool";
                        fieldCell.value = "N";
                        break;
                    default:
                        fieldCell.boxType = 0;
                        fieldCell.inputType = "Text";
                        break;
                }

                frmOF.rows.Add(new OptionalFieldRow { left = fieldCell });
            }

            // Stored values are loaded after all the cells are built, so they take precedence over
            // the type defaults.
            setState1(frmOF, udtMastOF, mastConfig);

            frmOF.SaveRequested += (s, e) =>
            {
                getState1(frmOF, udtMastOF, mastConfig);
                onSaveCallback?.Invoke(udtMastOF);
                frmOF.CloseRequested?.Invoke(frmOF, EventArgs.Empty);
            };

            return new OptionalFields(isPopupMode: true) { DataContext = frmOF };
        }

        /// <summary>
        /// Copies the record's OF0 to OF19 values into the first 20 left cells. A null record or no
        /// rows leaves the defaults. Unlike the voucher loader, an empty or missing stored value
        /// still overwrites a default such as "0" with "". A date reported as blank by
        /// CommonFnc.blankStr is cleared.
        /// </summary>
        private static void setState1(OptionalFieldsViewModel frmOF, AddressDTO dto, MastConfigDTO config)
        {
            if (dto == null || frmOF.rows.Count == 0) return;

            int ofCount = Math.Min(frmOF.rows.Count, 20);
            for (int i = 0; i < ofCount; i++)
            {
                string value = getValueFromAddressDTO(dto, i + 1);
                if (frmOF.rows[i].left != null)
                {
                    if (frmOF.rows[i].left.ofType == 6)
                    {
                        if (CommonFnc.blankStr(value))
                        {
                            frmOF.rows[i].left.value = "";
                        }
                        else
                        {
                            frmOF.rows[i].left.value = value;
                        }
                    }
                    else
                    {
                        frmOF.rows[i].left.value = value;
                    }
                }
            }
        }

        /// <summary>
        /// Writes the first 20 left-cell values back into the record by position, with null written
        /// as "". A null record is left untouched.
        /// </summary>
        private static void getState1(OptionalFieldsViewModel frmOF, AddressDTO dto, MastConfigDTO config)
        {
            if (dto == null) return;

            int ofCount = Math.Min(frmOF.rows.Count, 20);
            for (int i = 0; i < ofCount; i++)
            {
                string value = frmOF.rows[i].left?.value ?? "";
                setValueToAddressDTO(dto, i + 1, value);
            }
        }

        /// <summary>
        /// Reads the property whose name is "OF" followed by the zero-based index from dto.OF. For
        /// example, index 1 reads OF0 and index 20 reads OF19. A null OF or a missing property
        /// gives "", and a non-string value is converted with ToString.
        /// </summary>
        private static string getValueFromAddressDTO(AddressDTO dto, int index)
        {
            if (dto.OF == null) return "";

            int arrayIndex = index - 1;
            var prop = dto.OF.GetType().GetProperty($"OF{arrayIndex}");
            if (prop != null)
            {
                var val = prop.GetValue(dto.OF);
                return val?.ToString() ?? "";
            }
            return "";
        }

        /// <summary>
        /// Creates dto.OF when it is missing, then sets the property named "OF" plus the zero-based
        /// index, as in index 3 to OF2. A missing or read-only property is skipped without error.
        /// The property must accept a string, or the reflection call throws.
        /// </summary>
        private static void setValueToAddressDTO(AddressDTO dto, int index, string value)
        {
            if (dto.OF == null)
            {
                dto.OF = new OptionalFieldsDTO();
            }

            int arrayIndex = index - 1;
            var prop = dto.OF.GetType().GetProperty($"OF{arrayIndex}");
            if (prop != null && prop.CanWrite)
            {
                prop.SetValue(dto.OF, value);
            }
        }

        /// <summary>
        /// Gives a master-combo cell the master type and record type of the parent master's own
        /// optional-field lists. Each one is the list's base enum value plus the zero-based field
        /// offset, so field 3 of an account master gets PureMastAccountOfText + 2 and
        /// PureMastAccountOfRecName + 2. An unlisted parent type keeps the parent's type and record
        /// type 0.
        /// </summary>
        private static void setMasterTypeForPureMaster(FieldCell cell, int parentMastType, int ofNo)
        {
            switch (parentMastType)
            {
                case (int)EntMastType.MastAccountGroup:
                    cell.masterType = (int)EntMastType.PureMastAccountGroupOfText + (ofNo - 1);
                    cell.recType = (int)EntMastType.PureMastAccountGroupOfRecName + (ofNo - 1);
                    break;
                case (int)EntMastType.MastAccount:
                    cell.masterType = (int)EntMastType.PureMastAccountOfText + (ofNo - 1);
                    cell.recType = (int)EntMastType.PureMastAccountOfRecName + (ofNo - 1);
                    break;
                case (int)EntMastType.MastItem:
                    cell.masterType = (int)EntMastType.PureMastItemOfText + (ofNo - 1);
                    cell.recType = (int)EntMastType.PureMastItemOfRecName + (ofNo - 1);
                    break;
                case (int)EntMastType.MastMC:
                    cell.masterType = (int)EntMastType.PureMastMCOfText + (ofNo - 1);
                    cell.recType = (int)EntMastType.PureMastMCOfRecName + (ofNo - 1);
                    break;
                case (int)EntMastType.MastCC:
                    cell.masterType = (int)EntMastType.PureMastCCOfText + (ofNo - 1);
                    cell.recType = (int)EntMastType.PureMastCCOfRecName + (ofNo - 1);
                    break;
                case (int)EntMastType.MastBroker:
                    cell.masterType = (int)EntMastType.PureMastBrokOfText + (ofNo - 1);
                    cell.recType = (int)EntMastType.PureMastBrokOfRecName + (ofNo - 1);
                    break;
                case (int)EntMastType.MastFinTable:
                    cell.masterType = (int)EntMastType.PureMastFinTableOfText + (ofNo - 1);
                    cell.recType = (int)EntMastType.PureMastFinTableOfRecName + (ofNo - 1);
                    break;
                case (int)EntMastType.MastOtherMaster:
                    cell.masterType = (int)EntMastType.PureMastOtherMasterOfText + (ofNo - 1);
                    cell.recType = (int)EntMastType.PureMastOtherMasterOfRecName + (ofNo - 1);
                    break;
                case (int)EntMastType.MastExchange:
                    cell.masterType = (int)EntMastType.PureMastExchOfText + (ofNo - 1);
                    cell.recType = (int)EntMastType.PureMastExchOfRecName + (ofNo - 1);
                    break;
                default:
                    cell.masterType = parentMastType;
                    cell.recType = 0;
                    break;
            }
        }
    }
}
