using Controller.DTOs;
using Presentation.Commands;
using Presentation.Helpers;
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Reflection;
using System.Windows.Input;
using Controller.Constants;

namespace Presentation.ViewModels
{
    /// <summary>
    /// Item Description/Field Entry ViewModel for MVVM pattern.
    /// Replaces VslFrmItemDescArray WPF Window with corresponding VB6 form functionality.
    /// </summary>
    public class frmItemDescViewModel : ViewModelBase
    {
        #region Properties - Window Level

        private string _titleText;
        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

        public string TitleText
        {
            get => _titleText;
            set => SetProperty(ref _titleText, value);
        }

        /// <summary>Gets a value indicating whether operation was saved.</summary>
        public bool IsSaved { get; set; }

        public ICommand DoneCommand { get; private set; }

        #endregion

        #region Properties - Item Info

        private string _itemName;
        private string _fieldCaption;
        private string _fieldValue;
        private bool _isFieldVisible;
        private string _itemDescriptionCaption;
        private bool _isItemDescriptionVisible;

        public string ItemName
        {
            get => _itemName;
            set => SetProperty(ref _itemName, value);
        }

        public string FieldCaption
        {
            get => _fieldCaption;
            set => SetProperty(ref _fieldCaption, value);
        }

        public string FieldValue
        {
            get => _fieldValue;
            set => SetProperty(ref _fieldValue, value);
        }

        public bool IsFieldVisible
        {
            get => _isFieldVisible;
            set => SetProperty(ref _isFieldVisible, value);
        }

        public string ItemDescriptionCaption
        {
            get => _itemDescriptionCaption;
            set => SetProperty(ref _itemDescriptionCaption, value);
        }

        public bool IsItemDescriptionVisible
        {
            get => _isItemDescriptionVisible;
            set => SetProperty(ref _isItemDescriptionVisible, value);
        }

        private bool _isFormulaVisible;

        /// <summary>Gets or sets whether formula description line is visible.</summary>
        public bool IsFormulaVisible
        {
            get => _isFormulaVisible;
            set => SetProperty(ref _isFormulaVisible, value);
        }

        private string _formulaDescription;

        /// <summary>Gets or sets the formula description text.</summary>
        public string FormulaDescription
        {
            get => _formulaDescription;
            set => SetProperty(ref _formulaDescription, value);
        }

        // Desc1-4 properties for formula description (VB6 Desc1.Text .. Desc4.Text)
        private string _desc1;
        public string Desc1
        {
            get => _desc1;
            set => SetProperty(ref _desc1, value);
        }

        private string _desc2;
        public string Desc2
        {
            get => _desc2;
            set => SetProperty(ref _desc2, value);
        }

        private string _desc3;
        public string Desc3
        {
            get => _desc3;
            set => SetProperty(ref _desc3, value);
        }

        private string _desc4;
        public string Desc4
        {
            get => _desc4;
            set => SetProperty(ref _desc4, value);
        }

        #endregion

        #region Properties - Description Lines (1-20)

        private string _line1;
        private string _line2;
        private string _line3;
        private string _line4;
        private string _line5;
        private string _line6;
        private string _line7;
        private string _line8;
        private string _line9;
        private string _line10;
        private string _line11;
        private string _line12;
        private string _line13;
        private string _line14;
        private string _line15;
        private string _line16;
        private string _line17;
        private string _line18;
        private string _line19;
        private string _line20;
        private int _visibleLineCount;

        public string Line1 { get => _line1; set => SetProperty(ref _line1, value); }
        public string Line2 { get => _line2; set => SetProperty(ref _line2, value); }
        public string Line3 { get => _line3; set => SetProperty(ref _line3, value); }
        public string Line4 { get => _line4; set => SetProperty(ref _line4, value); }
        public string Line5 { get => _line5; set => SetProperty(ref _line5, value); }
        public string Line6 { get => _line6; set => SetProperty(ref _line6, value); }
        public string Line7 { get => _line7; set => SetProperty(ref _line7, value); }
        public string Line8 { get => _line8; set => SetProperty(ref _line8, value); }
        public string Line9 { get => _line9; set => SetProperty(ref _line9, value); }
        public string Line10 { get => _line10; set => SetProperty(ref _line10, value); }
        public string Line11 { get => _line11; set => SetProperty(ref _line11, value); }
        public string Line12 { get => _line12; set => SetProperty(ref _line12, value); }
        public string Line13 { get => _line13; set => SetProperty(ref _line13, value); }
        public string Line14 { get => _line14; set => SetProperty(ref _line14, value); }
        public string Line15 { get => _line15; set => SetProperty(ref _line15, value); }
        public string Line16 { get => _line16; set => SetProperty(ref _line16, value); }
        public string Line17 { get => _line17; set => SetProperty(ref _line17, value); }
        public string Line18 { get => _line18; set => SetProperty(ref _line18, value); }
        public string Line19 { get => _line19; set => SetProperty(ref _line19, value); }
        public string Line20 { get => _line20; set => SetProperty(ref _line20, value); }

        /// <summary>Gets or sets number of visible description lines (1-20).</summary>
        public int VisibleLineCount
        {
            get => _visibleLineCount;
            // The IsLineNVisible properties are computed from this value, so they must be
            // re-announced whenever it changes.
            set { if (SetProperty(ref _visibleLineCount, value)) { updateLineVisibility(); } }
        }

        /// <summary>Gets whether Line1 is visible.</summary>
        public bool IsLine1Visible => VisibleLineCount >= 1;
        /// <summary>Gets whether Line2 is visible.</summary>
        public bool IsLine2Visible => VisibleLineCount >= 2;
        /// <summary>Gets whether Line3 is visible.</summary>
        public bool IsLine3Visible => VisibleLineCount >= 3;
        /// <summary>Gets whether Line4 is visible.</summary>
        public bool IsLine4Visible => VisibleLineCount >= 4;
        /// <summary>Gets whether Line5 is visible.</summary>
        public bool IsLine5Visible => VisibleLineCount >= 5;
        /// <summary>Gets whether Line6 is visible.</summary>
        public bool IsLine6Visible => VisibleLineCount >= 6;
        /// <summary>Gets whether Line7 is visible.</summary>
        public bool IsLine7Visible => VisibleLineCount >= 7;
        /// <summary>Gets whether Line8 is visible.</summary>
        public bool IsLine8Visible => VisibleLineCount >= 8;
        /// <summary>Gets whether Line9 is visible.</summary>
        public bool IsLine9Visible => VisibleLineCount >= 9;
        /// <summary>Gets whether Line10 is visible.</summary>
        public bool IsLine10Visible => VisibleLineCount >= 10;
        /// <summary>Gets whether Line11 is visible.</summary>
        public bool IsLine11Visible => VisibleLineCount >= 11;
        /// <summary>Gets whether Line12 is visible.</summary>
        public bool IsLine12Visible => VisibleLineCount >= 12;
        /// <summary>Gets whether Line13 is visible.</summary>
        public bool IsLine13Visible => VisibleLineCount >= 13;
        /// <summary>Gets whether Line14 is visible.</summary>
        public bool IsLine14Visible => VisibleLineCount >= 14;
        /// <summary>Gets whether Line15 is visible.</summary>
        public bool IsLine15Visible => VisibleLineCount >= 15;
        /// <summary>Gets whether Line16 is visible.</summary>
        public bool IsLine16Visible => VisibleLineCount >= 16;
        /// <summary>Gets whether Line17 is visible.</summary>
        public bool IsLine17Visible => VisibleLineCount >= 17;
        /// <summary>Gets whether Line18 is visible.</summary>
        public bool IsLine18Visible => VisibleLineCount >= 18;
        /// <summary>Gets whether Line19 is visible.</summary>
        public bool IsLine19Visible => VisibleLineCount >= 19;
        /// <summary>Gets whether Line20 is visible.</summary>
        public bool IsLine20Visible => VisibleLineCount >= 20;

        #endregion

        #region Properties - Line Captions (1-20)

        private string _line1Caption;
        private string _line2Caption;
        private string _line3Caption;
        private string _line4Caption;
        private string _line5Caption;
        private string _line6Caption;
        private string _line7Caption;
        private string _line8Caption;
        private string _line9Caption;
        private string _line10Caption;
        private string _line11Caption;
        private string _line12Caption;
        private string _line13Caption;
        private string _line14Caption;
        private string _line15Caption;
        private string _line16Caption;
        private string _line17Caption;
        private string _line18Caption;
        private string _line19Caption;
        private string _line20Caption;

        public string Line1Caption { get => _line1Caption; set => SetProperty(ref _line1Caption, value); }
        public string Line2Caption { get => _line2Caption; set => SetProperty(ref _line2Caption, value); }
        public string Line3Caption { get => _line3Caption; set => SetProperty(ref _line3Caption, value); }
        public string Line4Caption { get => _line4Caption; set => SetProperty(ref _line4Caption, value); }
        public string Line5Caption { get => _line5Caption; set => SetProperty(ref _line5Caption, value); }
        public string Line6Caption { get => _line6Caption; set => SetProperty(ref _line6Caption, value); }
        public string Line7Caption { get => _line7Caption; set => SetProperty(ref _line7Caption, value); }
        public string Line8Caption { get => _line8Caption; set => SetProperty(ref _line8Caption, value); }
        public string Line9Caption { get => _line9Caption; set => SetProperty(ref _line9Caption, value); }
        public string Line10Caption { get => _line10Caption; set => SetProperty(ref _line10Caption, value); }
        public string Line11Caption { get => _line11Caption; set => SetProperty(ref _line11Caption, value); }
        public string Line12Caption { get => _line12Caption; set => SetProperty(ref _line12Caption, value); }
        public string Line13Caption { get => _line13Caption; set => SetProperty(ref _line13Caption, value); }
        public string Line14Caption { get => _line14Caption; set => SetProperty(ref _line14Caption, value); }
        public string Line15Caption { get => _line15Caption; set => SetProperty(ref _line15Caption, value); }
        public string Line16Caption { get => _line16Caption; set => SetProperty(ref _line16Caption, value); }
        public string Line17Caption { get => _line17Caption; set => SetProperty(ref _line17Caption, value); }
        public string Line18Caption { get => _line18Caption; set => SetProperty(ref _line18Caption, value); }
        public string Line19Caption { get => _line19Caption; set => SetProperty(ref _line19Caption, value); }
        public string Line20Caption { get => _line20Caption; set => SetProperty(ref _line20Caption, value); }

        #endregion

        #region Properties - Serial No Edit Mode (from VB6 Form_Load)

        private bool _canBeChanged = true;

        /// <summary>Gets or sets whether line 1 (serial no) can be edited. Controls IsReadOnly on Line1 TextBox.</summary>
        public bool CanBeChanged
        {
            get => _canBeChanged;
            set => SetProperty(ref _canBeChanged, value);
        }

        #endregion

        #region Constructor

        public frmItemDescViewModel()
        {
            DoneCommand = new RelayCommand(_ => doneCommandExecute());
            PickDescriptionCommand = new RelayCommand(param => pickDescriptionExecute(param));
            PickAFCommand = new RelayCommand(_ => pickAFExecute());

            // Initialize with defaults
            initializeDefaults();
        }

        /// <summary>Command for picking description from Description History (VB6 TextClick_New / frmPickDesc). CommandParameter = "Line1".."Line20"</summary>
        public ICommand PickDescriptionCommand { get; private set; }

        /// <summary>Command for picking Additional Field from history (VB6 TextClick_New for AF) CommandParameter = "AF"</summary>
        public ICommand PickAFCommand { get; private set; }

        #endregion

        #region Initialization

        private void initializeDefaults()
        {
            TitleText = "Item Add.Field / Description";
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel> {
                new TopBarMenuMasterViewModel{
                    TitleText = "Item Add.Field / Description",
                    UsedForListing = false,
                    StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(_ => backCommandExecute())
                }
            };
            ItemName = "Item : ABC (S.No.1)";
            FieldCaption = "Field";
            FieldValue = "";
            IsFieldVisible = true;
            ItemDescriptionCaption = "Item Description";
            IsItemDescriptionVisible = true;

            // Clear all lines
            Line1 = ""; Line2 = ""; Line3 = ""; Line4 = "";
            Line5 = ""; Line6 = ""; Line7 = ""; Line8 = "";
            Line9 = ""; Line10 = ""; Line11 = ""; Line12 = "";
            Line13 = ""; Line14 = ""; Line15 = ""; Line16 = "";
            Line17 = ""; Line18 = ""; Line19 = ""; Line20 = "";

            // Four lines are shown until SetData or configureFeatures supplies the configured
            // count.
            VisibleLineCount = 4;
        }

        private void updateLineVisibility()
        {
            OnPropertyChanged(nameof(IsLine1Visible));
            OnPropertyChanged(nameof(IsLine2Visible));
            OnPropertyChanged(nameof(IsLine3Visible));
            OnPropertyChanged(nameof(IsLine4Visible));
            OnPropertyChanged(nameof(IsLine5Visible));
            OnPropertyChanged(nameof(IsLine6Visible));
            OnPropertyChanged(nameof(IsLine7Visible));
            OnPropertyChanged(nameof(IsLine8Visible));
            OnPropertyChanged(nameof(IsLine9Visible));
            OnPropertyChanged(nameof(IsLine10Visible));
            OnPropertyChanged(nameof(IsLine11Visible));
            OnPropertyChanged(nameof(IsLine12Visible));
            OnPropertyChanged(nameof(IsLine13Visible));
            OnPropertyChanged(nameof(IsLine14Visible));
            OnPropertyChanged(nameof(IsLine15Visible));
            OnPropertyChanged(nameof(IsLine16Visible));
            OnPropertyChanged(nameof(IsLine17Visible));
            OnPropertyChanged(nameof(IsLine18Visible));
            OnPropertyChanged(nameof(IsLine19Visible));
            OnPropertyChanged(nameof(IsLine20Visible));
        }

        public void setItemInfo(string name, int serialNo)
        {
            ItemName = $"Item : {name} (S.No.{serialNo})";
        }

        public void configureFeatures(bool addFieldWithItemEnabled, bool itemwiseDescEnabled, int descriptionLineCount)
        {
            IsFieldVisible = addFieldWithItemEnabled;
            IsItemDescriptionVisible = itemwiseDescEnabled;
            // Values above 20 are capped at 20. Zero or negative values hide every line.
            VisibleLineCount = descriptionLineCount > 20 ? 20 : descriptionLineCount;
        }

        #endregion

        #region Command Methods

        private void backCommandExecute()
        {
            IsSaved = false;
            RequestClose?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>Closes the window without saving.</summary>
        public void Cancel()
        {
            backCommandExecute();
        }

        private bool _pickItemDesc;          // pstrPickItemDesc from VB6 form variable (set in SetData)
        private bool _canBeChangedItemDesc;  // pblnCanBeChangedItemDesc from VB6 form variable
        private bool _itemSizingRequired;    // m_blnItemSizingRequired from VB6 form variable

        /// <summary>
        /// Fires RequestPickDesc when user clicks a line caption label.
        /// Mapping from VB6 TextClick_New:
        ///   Line N -> RecType 31+(N-1) for N <= 10, 51+(N-11) for N > 10
        /// Only opens picker when _pickItemDesc is true (matches: If pstrPickItemDesc = gstrYES Then).
        /// </summary>
        private void pickDescriptionExecute(object param)
        {
            // In serial-no mode the description pickers are switched off even when picking is
            // enabled.
            if (!_pickItemDesc || _itemSerialNoDescRequired) return;

            string propName = param as string;
            if (string.IsNullOrEmpty(propName)) return;
            if (!propName.StartsWith("Line")) return;

            // "Line" is followed by the 1-based number. A parameter with no number, such as
            // "Line", fails to parse and is ignored.
            if (!int.TryParse(propName.Substring(4), out int lineIndex)) return;

            // Map (1-based line no) -> DescInfo rec type matching VB6 TextClick_New
            int recType;
            int desc10 = lineIndex - 1;
            // Lines 1..10 map to rec types 31..40, and lines 11..20 map to 51..60. For example,
            // Line12 gives desc10 = 11, so rec type 51 + 1 = 52.
            if (desc10 < 10)
                recType = 31 + desc10;   // Desc.rs[0]..Desc.rs[9] -> RecType 31..40
            else
                recType = 51 + (desc10 - 10); // Desc.rs[10]..Desc.rs[19] -> RecType 51..60

            string caption = getLineCaption(lineIndex);
            RequestPickDesc?.Invoke(this, new PickDescEventArgs
            {
                LineIndex = lineIndex,
                RecType = recType,
                VSCode = _vsCode,
                Caption = caption
            });
        }

        /// <summary>
        /// Fires RequestPickAF when user clicks the Field caption label.
        /// Mapping from VB6 TextClick_New:
        ///   Item (txtDataType.Text 3/4) -> RecType=15 (AF.rs[4])
        ///   Call/POS (txtDataType.Text=6) -> RecType=27 (AF.rs[16])
        /// </summary>
        private void pickAFExecute()
        {
            // Determine RecType from _vchType (matches VB6: If txtDataType.Text = "6" Then IIf(VouID=30, 27, 15))
            int recType = _vchType == VoucherConstants.CALL_ALLOCATION ? 27 : 15; // 27 = Call AddField; 15 = Item AddField
            string caption = _vchType == VoucherConstants.CALL_ALLOCATION ? "Call Add. Field" : "Item Add. Field";

            RequestPickAF?.Invoke(this, new PickDescEventArgs
            {
                RecType = recType,
                VSCode = _vsCode,
                Caption = caption
            });
        }

        /// <summary>
        /// Called by the view after the picker window returns a selected value.
        /// VB6: txtFieldDetail.Text = varRetVal
        /// </summary>
        public void setAFValue(string value)
        {
            // An empty picker result means nothing was chosen, so the existing value is kept.
            if (!string.IsNullOrEmpty(value))
                FieldValue = value;
        }

        /// <summary>
        /// Called by the view after the desc picker window returns a selected value.
        /// VB6: txtLine(index).Text = varRetVal
        /// </summary>
        public void setDescLineValue(int lineIndex, string value)
        {
            if (!string.IsNullOrEmpty(value))
                setLineValue(lineIndex, value);
        }

        private void doneCommandExecute()
        {
            // IsSaved is set before RequestClose fires, so a handler can read the result. Back and
            // Cancel set it to false in the same order.
            IsSaved = true;
            RequestClose?.Invoke(this, EventArgs.Empty);
        }

        #endregion

        #region View Events

        /// <summary>
        /// Event raised when ViewModel requests window close.
        /// </summary>
        public event EventHandler RequestClose;

        /// <summary>
        /// Raised when user wants to pick an Additional Field from history.
        /// View subscribes and opens VslFrmPickDesc (frmPickDesc window).
        /// </summary>
        public event EventHandler<PickDescEventArgs> RequestPickAF;

        /// <summary>
        /// Raised when user wants to pick a description line from history.
        /// View subscribes and opens VslFrmPickDesc (frmPickDesc window).
        /// </summary>
        public event EventHandler<PickDescEventArgs> RequestPickDesc;

        #endregion

        #region Properties - Serial-No Flags (from SetData)

        private int _vchType;
        private long _vsCode;
        private bool _itemSerialNoDescRequired;
        private string _oldItemSizingExprStr;
        private ItemDescInputDTO _storedInput;

        #endregion

        /// <summary>
        /// Set data from ItemDescInputDTO (called by view's SetData or via PostData->MapPostDataToViewModel)
        /// </summary>
        public void SetData(ItemDescInputDTO input)
        {
            if (input == null) return;

            // Keep for GetData reconstruction
            _storedInput = input;

            _vchType = input.VchType;
            _vsCode = input.tmpVSCode;
            _itemSerialNoDescRequired = input.ItemSerialNoDescRequired;
            _itemSizingRequired = input.ItemSizingRequired;
            _pickItemDesc = input.ItemDescConfig?.PickItemDesc ?? false;
            _canBeChangedItemDesc = input.CanBeChangedItemDesc;
            // CanBeChanged is only copied in serial-no mode. In every other mode line 1 stays
            // editable at its default value.
            if (input.ItemSerialNoDescRequired)
            {
                // VB6 ItemSerDesc mode: enable or disable line 1 editing
                CanBeChanged = input.CanBeChangedItemDesc;
            }

            // Set title based on mode
            if (input.ItemSerialNoDescRequired)
            {
                TitleText = "Item - Serial No. Description";
            }
            else if (input.VchType == VoucherConstants.CALL_ALLOCATION)
            {
                TitleText = "Call Add. Field / Description";
            }
            else
            {
                TitleText = "Item Add. Field / Description";
            }

            // Set item/call name info (matches VB6: "Item : abc (S.No. 1)" or "Call : abc (S.No. 1)" or "(Item Sizing Info. : From Line 13 To Line 16)")
            string prefix = input.VchType == VoucherConstants.CALL_ALLOCATION ? "Call : " : "Item : ";
            
            if (input.ItemSizingRequired && !input.ItemSerialNoDescRequired)
            {
                // ItemDescConfig is dereferenced without a null check, so sizing mode requires a
                // config object.
                ItemName = $"{prefix}{input.ItemName} ( S.No. {input.SrNo} ) : (Item Sizing Info. : From Line {input.ItemDescConfig.StartLineForItemSizingInfo} To Line {input.ItemDescConfig.EndLineForItemSizingInfo})";
            }
            else if (input.ItemSerialNoDescRequired)
            {
                ItemName = prefix + input.ItemName + " ( Item Serial No. : " + input.AFName + " )";
            }
            else
            {
                ItemName = $"{prefix}{input.ItemName} ( S.No. {input.SrNo} )";
            }
            // In serial-no mode the field is always hidden and the description is always shown,
            // whatever the item-wise settings say.
            IsFieldVisible = input.ItemWiseAF && !input.ItemSerialNoDescRequired;
            IsItemDescriptionVisible = input.ItemWiseDesc || input.ItemSerialNoDescRequired;

            // Set field value
            FieldCaption = input.AFName;
            FieldValue = input.AF;

            // Fill desc line values from ItemDesc (Desc[] and Description1..10 / Description11..20)
            if (input.ItemDesc != null)
            {
                for (int i = 1; i <= 20; i++)
                {
                    string v = null;
                    // Prefer loaded Desc/Description collections (may be populated from history pickers)
                    if (input.ItemDesc.Desc != null && !string.IsNullOrEmpty(input.ItemDesc.Desc[i]))
                    {
                        v = input.ItemDesc.Desc[i];
                    }
                    else
                    {
                        // Reflection finds Description1..Description20 by name. A missing property
                        // gives null, which clears that line.
                        var prop = input.ItemDesc.GetType().GetProperty($"Description{i}");
                        v = prop?.GetValue(input.ItemDesc) as string;
                    }

                    // This runs for every i, so lines that have no source value are overwritten
                    // with null rather than keeping earlier text.
                    setLineValue(i, v);
                }
            }

            // Configure dynamic line visibility and captions from ItemDescConfig (Titles collection)
            if (input.ItemDescConfig != null)
            {
                // NoOfLines is not capped here, unlike in configureFeatures, so any value above 20
                // simply shows all twenty lines.
                VisibleLineCount = input.ItemDescConfig.NoOfLines;
                for (int i = 1; i <= 20; i++)
                {
                    // A missing title falls back to "Line N". An empty but non-null title is kept
                    // as it is.
                    var title = input.ItemDescConfig.Titles?[i] ?? $"Line {i}";
                    setLineCaption(i, title);
                }

                // Item Sizing Formula Config - show formula description if present (like VB6 Desc1-4)
                if (!string.IsNullOrEmpty(input.ItemDescConfig.FormulaStrForItemSizingInfo) &&
                    input.ItemDescConfig.StartLineForItemSizingInfo > 0 &&
                    input.ItemSizingRequired &&
                    !input.ItemSerialNoDescRequired)
                {
                    IsFormulaVisible = true;
                    string formula = input.ItemDescConfig.FormulaStrForItemSizingInfo;
                    // Replace higher line numbers first so "L1" does not match inside "L12"
                    for (int i = input.ItemDescConfig.EndLineForItemSizingInfo; i >= input.ItemDescConfig.StartLineForItemSizingInfo; i--)
                    {
                        string title = input.ItemDescConfig.Titles?[i] ?? $"Line {i}";
                        // Each title replaces its "L{i}" token in place, so a title that itself
                        // contains "L" followed by digits can be rewritten again by a later,
                        // lower-numbered pass. Only lines inside the configured start..end range
                        // are renamed; any other L-token stays as written.
                        formula = formula.Replace($"L{i}", title);
                    }
                    FormulaDescription = "Formula Used : " + formula;
                }
                else
                {
                    IsFormulaVisible = false;
                }
            }

            // Store old item sizing expression for change detection in GetData
            if (input.ItemSizingRequired)
            {
                // The snapshot is taken only after the lines have been filled from the input, so
                // GetData can detect edits made in this dialog by comparing the two expressions.
                // It stays null while a formula is configured.
                _oldItemSizingExprStr = makeItemSizingExpression(input);
            }
        }

        private void setLineValue(int lineNo, string value)
        {
            switch (lineNo)
            {
                case 1: Line1 = value; break;
                case 2: Line2 = value; break;
                case 3: Line3 = value; break;
                case 4: Line4 = value; break;
                case 5: Line5 = value; break;
                case 6: Line6 = value; break;
                case 7: Line7 = value; break;
                case 8: Line8 = value; break;
                case 9: Line9 = value; break;
                case 10: Line10 = value; break;
                case 11: Line11 = value; break;
                case 12: Line12 = value; break;
                case 13: Line13 = value; break;
                case 14: Line14 = value; break;
                case 15: Line15 = value; break;
                case 16: Line16 = value; break;
                case 17: Line17 = value; break;
                case 18: Line18 = value; break;
                case 19: Line19 = value; break;
                case 20: Line20 = value; break;
            }
        }

        private void setLineCaption(int lineNo, string caption)
        {
            switch (lineNo)
            {
                case 1: Line1Caption = caption; break;
                case 2: Line2Caption = caption; break;
                case 3: Line3Caption = caption; break;
                case 4: Line4Caption = caption; break;
                case 5: Line5Caption = caption; break;
                case 6: Line6Caption = caption; break;
                case 7: Line7Caption = caption; break;
                case 8: Line8Caption = caption; break;
                case 9: Line9Caption = caption; break;
                case 10: Line10Caption = caption; break;
                case 11: Line11Caption = caption; break;
                case 12: Line12Caption = caption; break;
                case 13: Line13Caption = caption; break;
                case 14: Line14Caption = caption; break;
                case 15: Line15Caption = caption; break;
                case 16: Line16Caption = caption; break;
                case 17: Line17Caption = caption; break;
                case 18: Line18Caption = caption; break;
                case 19: Line19Caption = caption; break;
                case 20: Line20Caption = caption; break;
            }
        }

        /// <summary>Get current data from ViewModel fields</summary>
        public ItemDescInputDTO GetData(ItemDescInputDTO input)
        {
            // GetData writes into the DTO it is given and returns that same object. Passing null
            // gives a new DTO, but then sizing is skipped because ItemSizingRequired is false.
            if (input == null) input = new Controller.DTOs.ItemDescInputDTO();
            if (input.ItemDesc == null) input.ItemDesc = new ItemDescInfoDTO();

            // Update AF value
            input.AF = FieldValue;

            // Update desc line values in both Desc array and explicit properties
            for (int i = 1; i <= 20; i++)
            {
                string v = getLineValue(i);
                // populate Desc array
                input.ItemDesc.Desc[i] = v;

                // populate individual Description properties if present
                PropertyInfo prop = input.ItemDesc.GetType().GetProperty($"Description{i}");
                if (prop != null)
                {
                    prop.SetValue(input.ItemDesc, v);
                }
            }

                // Calculate item sizing value if applicable
                if (input.ItemSizingRequired)
                {
                    // Build current expression and compare to original
                    string currentExpr = makeItemSizingExpression(input);
                    // An empty expression means one of three things: a formula is configured, no
                    // start line is set, or every line in the range is blank. Only the formula
                    // case goes to the formula branch. The other two leave a value of 0.
                    if (!string.IsNullOrEmpty(currentExpr))
                    {
                        // Detect item sizing change by comparing to original expression
                        if (!string.Equals(currentExpr, _oldItemSizingExprStr, StringComparison.Ordinal) || input.PickDescFromItemMast)
                        {
                            input.ItemSizingChanged = true;
                            input.PickDescFromItemMast = false;
                        }

                        input.ItemSizingValue = getItemSizingValue(currentExpr);

                        // Ensure item sizing value is not negative
                        if (input.ItemSizingValue < 0)
                        {
                            input.ItemSizingValue = 0;
                        }
                    }
                    else if (!string.IsNullOrEmpty(input.ItemDescConfig?.FormulaStrForItemSizingInfo))
                    {
                        // Handle specific formula case
                        input.ItemSizingChanged = true;
                        input.ItemSizingValue = getItemSizingValueFromFormula(input);

                        if (input.ItemSizingValue < 0)
                        {
                            input.ItemSizingValue = 0;
                        }
                    }
                    else
                    {
                        input.ItemSizingValue = 0;
                    }
                }

            return input;
        }

        /// <summary>
        /// Calculate item sizing value using specific formula from ItemDescConfig.
        /// VB6 format: "(L1+L2*0.37)X(0.12*L4/2*1.23)" with L1-L20 replaced by actual line values.
        /// Lines are evaluated with substitution, not by range (this differs from makeItemSizingExpression).
        /// </summary>
        private double getItemSizingValueFromFormula(ItemDescInputDTO input)
        {
            if (input.ItemDescConfig == null || string.IsNullOrEmpty(input.ItemDescConfig.FormulaStrForItemSizingInfo))
                return 0;

            string expr = input.ItemDescConfig.FormulaStrForItemSizingInfo;

            // Replace L20-L1 with actual line values, higher numbers first so "L1" does not match inside "L12"
            for (int i = 20; i >= 1; i--)
            {
                string lineVal = getLineValue(i);
                double numVal = 0;
                if (!string.IsNullOrEmpty(lineVal))
                {
                    // A failed TryParse leaves numVal at 0, so text such as "12 cm" counts as zero
                    // rather than raising an error.
                    double.TryParse(lineVal, out numVal);
                }
                // Every L1..L20 token is always replaced, even for lines outside the sizing range.
                // A blank or non-numeric line becomes 0, so "L3*L4" with L4 blank gives 0.
                // numVal.ToString() uses the current culture, so a culture with a comma decimal
                // separator produces text such as "2,5" that Compute cannot parse. That parse
                // error is caught in getItemSizingValue and the result becomes 0.
                expr = expr.Replace($"L{i}", numVal.ToString());
            }

            // Evaluate expression
            return getItemSizingValue(expr);
        }

        /// <summary>
        /// Build mathematical expression from description lines for item sizing calculation.
        /// VB6 makeItemSizingExpression: builds "(line17+line18)" with operator separators.
        /// </summary>
        private string makeItemSizingExpression(ItemDescInputDTO input)
        {
            // Exit early if specific formula configuration is used (VB6: If pobjItemDescConfig.SpecifyFormulaForItemSizingInfo Then Exit Function)
            ItemDescConfigDTO config = input.ItemDescConfig;
            if (config == null || config.SpecifyFormulaForItemSizingInfo)
            {
                return string.Empty;
            }

            // ALSO exit early if FormulaStrForItemSizingInfo already has a value
            // this is handled inside getItemSizingValueFromFormula
            if (!string.IsNullOrEmpty(config.FormulaStrForItemSizingInfo))
            {
                return string.Empty;
            }

            // Get line ranges for item sizing calculation
            int startLine = config.StartLineForItemSizingInfo;
            int endLine = config.EndLineForItemSizingInfo;
            
            if (startLine <= 0)
            {
                return string.Empty;
            }

            // Build expression similar to VB6 makeItemSizingExpression
            string expression = "";
            // When endLine is less than startLine, the loop body never runs and the result is an
            // empty string.
            for (int i = startLine; i <= endLine; i++)
            {
                string lineValue = getLineValue(i);
                if (!string.IsNullOrWhiteSpace(lineValue))
                {
                    // Wrap in parentheses if not already
                    if (lineValue[0] != '(' || lineValue[lineValue.Length - 1] != ')')
                    {
                        // Special handling for symbols
                        if (!isCharOperator(lineValue[0]) && !isCharOperator(lineValue[lineValue.Length - 1]))
                        {
                            lineValue = "(" + lineValue + ")";
                        }
                        else if (expression.Length > 0 && isCharOperator(expression[expression.Length - 1]))
                        {
                            // Remove operator and re-add symbol
                            expression = expression.Substring(0, expression.Length - 1);
                        }
                    }

                    expression += lineValue;
                    // The check looks only at whether i is the last index, not at whether any
                    // later line is non-blank. Blank trailing lines can therefore leave a dangling
                    // "+", which the clean-up below strips.
                    if (i + 1 <= endLine)
                    {
                        // A "+" is added only between plain values. A line starting or ending with
                        // an operator supplies its own joining operator.
                        if (!isCharOperator(lineValue[lineValue.Length - 1]) && !isCharOperator(lineValue[0]))
                        {
                            expression += "+";
                        }
                    }
                }
            }

            // Clean up trailing/leading operators
            if (expression.StartsWith("+"))
            {
                expression = expression.Substring(1);
            }
            else if (expression.EndsWith("+"))
            {
                expression = expression.Substring(0, expression.Length - 1);
            }

            // Wrap final expression in parentheses unless it starts or ends with one
            if (expression.Length > 0 && !expression.StartsWith("(") && !expression.EndsWith(")"))
            {
                expression = "(" + expression + ")";
            }

            return expression;
        }

        private bool isCharOperator(char ch)
        {
            return ch == '+' || ch == '-' || ch == '*' || ch == '/' || ch == 'X' || ch == 'x';
        }

        /// <summary>
        /// Get symbol value for item sizing calculation (L1-L20, with defaults if line is empty)
        /// </summary>
        private string getSymbolValue(string symbol)
        {
            // The symbol is upper-cased, so "l3" and "L3" both resolve. Blank lines and numbers
            // outside 1..20 give "0".
            symbol = symbol.Trim().ToUpper();

            // Line reference (L1, L2, etc.)
            if (symbol.StartsWith("L") && int.TryParse(symbol.Substring(1), out int lineNo))
            {
                string value = getLineValue(lineNo);
                if (!string.IsNullOrEmpty(value))
                {
                    return value;
                }
                else
                {
                    return "0";
                }
            }

            return "0"; // Default
        }

        /// <summary>
        /// Get line value by line number (1-20)
        /// </summary>
        private string getLineValue(int lineNo)
        {
            switch (lineNo)
            {
                case 1: return Line1;
                case 2: return Line2;
                case 3: return Line3;
                case 4: return Line4;
                case 5: return Line5;
                case 6: return Line6;
                case 7: return Line7;
                case 8: return Line8;
                case 9: return Line9;
                case 10: return Line10;
                case 11: return Line11;
                case 12: return Line12;
                case 13: return Line13;
                case 14: return Line14;
                case 15: return Line15;
                case 16: return Line16;
                case 17: return Line17;
                case 18: return Line18;
                case 19: return Line19;
                case 20: return Line20;
                // Out-of-range numbers give "0", so a sizing range reaching past 20 adds "(0)"
                // terms instead of failing.
                default: return "0";
            }
        }

        /// <summary>Calculate item sizing value from expression</summary>
        private double getItemSizingValue(string expression)
        {
            try
            {
                if (string.IsNullOrEmpty(expression))
                {
                    return 0;
                }

                // Replace X with *, ensure numeric evaluation
                expression = expression.Replace('x', '*').Replace('X', '*');

                // Simple evaluation using DataTable.Compute (similar to VB6 CalcValue)
                DataTable dt = new DataTable();
                // DataTable.Compute parses the text as a column expression. Beyond arithmetic this
                // also allows comparisons and functions, so its result is converted to double
                // below instead of being cast.
                var result = dt.Compute(expression, string.Empty);

                double value = Convert.ToDouble(result);

                // Division by zero in Compute can give Infinity or NaN rather than throwing, so
                // these values are mapped to 0 as well.
                if (double.IsNaN(value) || double.IsInfinity(value))
                {
                    return 0;
                }

                return value;
            }
            catch
            {
                return 0;
            }
        }

        private string getLineCaption(int lineNo)
        {
            switch (lineNo)
            {
                case 1: return Line1Caption;
                case 2: return Line2Caption;
                case 3: return Line3Caption;
                case 4: return Line4Caption;
                case 5: return Line5Caption;
                case 6: return Line6Caption;
                case 7: return Line7Caption;
                case 8: return Line8Caption;
                case 9: return Line9Caption;
                case 10: return Line10Caption;
                case 11: return Line11Caption;
                case 12: return Line12Caption;
                case 13: return Line13Caption;
                case 14: return Line14Caption;
                case 15: return Line15Caption;
                case 16: return Line16Caption;
                case 17: return Line17Caption;
                case 18: return Line18Caption;
                case 19: return Line19Caption;
                case 20: return Line20Caption;
                // Out-of-range numbers get a generated caption rather than null.
                default: return $"Line {lineNo}";
            }
        }
    }

    /// <summary>
    /// Event args for requesting a picklist window from the view.
    /// The view subscribes to RequestPickAF / RequestPickDesc, opens the picker window,
    /// and calls back setAFValue / setDescLineValue with the result.
    /// </summary>
    public class PickDescEventArgs : EventArgs
    {
        /// <summary>
        /// Desc line number 1-20 for RequestPickDesc; 0 for RequestPickAF.
        /// </summary>
        public int LineIndex { get; set; }

        /// <summary>
        /// DescInfo rec type for the picker query.
        /// 15=Item AF, 27=Call AF, 31-40=Desc lines 1-10, 51-60=Desc lines 11-20
        /// </summary>
        public int RecType { get; set; }

        /// <summary>VoucherSiteCode of the current item.</summary>
        public long VSCode { get; set; }

        /// <summary>Caption shown in the picker window header.</summary>
        public string Caption { get; set; }
    }

}
