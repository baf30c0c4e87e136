/*
 * Edits the optional-field layout of a voucher configuration as a fixed grid of 20 rows. Each row
 * holds a field name, a type and a type-specific sub-detail: either decimal places or whether a
 * master list is kept. SetData loads a VchConfigDTO into the rows and keeps that DTO. SaveCommand
 * validates the grid, counts the filled rows, asks before accepting changes that would drop data
 * already entered, records the affected row numbers and raises OnSaveCompleted. GetData writes the
 * rows back into the same DTO and has to come after the save, because the change check reads the
 * DTO's original entries and GetData overwrites them. VchOFRowViewModel holds one row and resets
 * its sub-details whenever its type changes.
 */
using Controller.DTOs;
using Controller.Helpers;
using Presentation.Commands;
using Presentation.Services;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System;
using System.Windows.Input;

namespace Presentation.ViewModels
{
    public class FrmConfigVchOFViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Also serves in validateOFData as the maximum length of a field name.
        /// </summary>
        public const int MAX_ROWS = 20;
        
        public event PropertyChangedEventHandler PropertyChanged;
        private void onPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string name = "") =>
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));

        #region Properties

        public ObservableCollection<VchOFRowViewModel> Rows { get; set; }

        private long _vsCode;
        public long VsCode
        {
            get => _vsCode;
            // These setters raise PropertyChanged on every assignment, whether or not the value
            // changed.
            set { _vsCode = value; onPropertyChanged(nameof(VsCode)); }
        }

        private int _vchType;
        public int VchType
        {
            get => _vchType;
            set { _vchType = value; onPropertyChanged(nameof(VchType)); }
        }

        private int _noOfOptionalFields;
        public int NoOfOptionalFields
        {
            get => _noOfOptionalFields;
            set { _noOfOptionalFields = value; onPropertyChanged(nameof(NoOfOptionalFields)); }
        }

        /// <summary>
        /// The field count as loaded by SetData; when NoOfOptionalFields drops below it, the
        /// entries in between are treated as deleted.
        /// </summary>
        private int _oldNoOfFld;
        public int OldNoOfFld
        {
            get => _oldNoOfFld;
            set { _oldNoOfFld = value; onPropertyChanged(nameof(OldNoOfFld)); }
        }

        /// <summary>
        /// Set to true only after a save passes validation and, where a warning was shown, the
        /// user's confirmation.
        /// </summary>
        public bool EntryDone { get; set; }

        /// <summary>
        /// 1-based row numbers of fields whose type or sub-detail changed, or that were dropped;
        /// filled only after the user confirms the warning in processAtSaving.
        /// </summary>
        public List<int> ChangedFieldIndices { get; private set; } = new List<int>();

        /// <summary>
        /// Number of filled rows from the last processAtSaving run that got past validation.
        /// GetData writes it as NoOfFld, so it stays 0 until a save has run.
        /// </summary>
        public int VOFCount { get; set; }

        #endregion

        #region Commands and Events

        public ICommand SaveCommand { get; }
        public event Action OnSaveCompleted;

        #endregion

        /// <summary>
        /// The DTO passed to SetData, held by reference; GetData mutates and returns this same
        /// object.
        /// </summary>
        private VchConfigDTO _originalDto;

        #region Constructor

        public FrmConfigVchOFViewModel()
        {
            initializeRows();
            SaveCommand = new RelayCommand(save, canSave);
        }

        private void initializeRows()
        {
            Rows = new ObservableCollection<VchOFRowViewModel>();

            // SN runs from 1 to 20 and matches the row's position, just as the SrNo values built
            // later use index + 1.
            for (int i = 1; i <= MAX_ROWS; i++)
            {
                var row = new VchOFRowViewModel
                {
                    SN = i,
                    FieldName = string.Empty,
                    Type = string.Empty,
                    DecimalPlaces = string.Empty,
                    MaintainMasterDatabase = string.Empty,
                };
                // Notify a change of Rows on any row change
                row.PropertyChanged += onRowPropertyChanged;
                Rows.Add(row);
            }
        }

        #endregion

        #region Public Methods

        public void SetData(VchConfigDTO dto)
        {
            // A null DTO leaves both the grid and the kept DTO as they were.
            if (dto == null) return;
            
            _originalDto = dto;
            VsCode = dto.VsCode;
            VchType = dto.VchType;
            NoOfOptionalFields = dto.NoOfFld; // Initialize with existing count
            OldNoOfFld = dto.NoOfFld;

            // Clear existing rows first to receive new data cleanly
            foreach (var row in Rows)
            {
                // Every row is reset, including rows past the new field count, so no value from an
                // earlier SetData remains.
                row.FieldName = string.Empty;
                row.Type = string.Empty;
                row.DecimalPlaces = string.Empty;
                row.MaintainMasterDatabase = string.Empty;
            }

            // Filling stops at the smallest of NoOfFld, the number of OfDet entries and 20; for
            // example, NoOfFld 3 with 20 entries fills only rows 1 to 3.
            if (dto.OfDet != null)
            {
                // Iterate based on NoOfFld
                for (int i = 0; i < dto.NoOfFld && i < dto.OfDet.Count && i < MAX_ROWS; i++)
                {
                    var det = dto.OfDet[i];
                    var row = Rows[i];

                    row.FieldName = det.FieldName ?? string.Empty;
                    // Type is set before its sub-detail because the Type setter runs
                    // onTypeChanged, which clears DecimalPlaces and MaintainMasterDatabase when
                    // the type code changes and then fills defaults. Any sub-detail assigned
                    // before Type could be wiped.
                    row.Type = CommonFnc.dataType2Name(det.OFType);
                    
                    if (det.OFType == (int)DataType.Numeric)
                    {
                        // Only ListEntry shows as "Y"; any other stored value shows as "N".
                        row.MaintainMasterDatabase = det.VchSubDetails == (int)VoucherSubDetails.ListEntry ? "Y" : "N";
                    }
                    else if (det.OFType == (int)DataType.DecimalNo)
                    {
                        row.DecimalPlaces = det.VchSubDetails.ToString();
                    }
                }
            }
        }

        public VchConfigDTO GetData()
        {
            // Without an earlier SetData a fresh DTO is created, so VsCode and VchType come only
            // from these properties.
            if (_originalDto == null) _originalDto = new VchConfigDTO();
            
            _originalDto.VsCode = VsCode;
            _originalDto.VchType = VchType;
            _originalDto.NoOfFld = VOFCount;
            
            // The existing OfDet list is emptied in place and rebuilt, so the original entries
            // that processAtSaving compares against are gone after this call.
            if (_originalDto.OfDet == null) 
                _originalDto.OfDet = new List<VchOFDetDTO>();
            else 
                _originalDto.OfDet.Clear();

            // Always writes 20 entries in row order; with rows 1 and 2 filled, entries 3 to 20
            // carry only their SrNo.
            for (int i = 0; i < MAX_ROWS; i++)
            {
                var row = Rows[i];
                // Here only FieldName decides whether a row is blank, whereas blankEntry looks at
                // all four cells.
                if (string.IsNullOrWhiteSpace(row.FieldName)) 
                {
                    _originalDto.OfDet.Add(new VchOFDetDTO { SrNo = i + 1 });
                    continue;
                }

                var det = new VchOFDetDTO
                {
                    SrNo = i + 1,
                    FieldName = row.FieldName,
                    OFType = CommonFnc.name2DataType(row.Type),
                };

                // Types other than DecimalNo and Numeric keep VchSubDetails at the DTO's default.
                if (det.OFType == (int)DataType.DecimalNo)
                {
                    // Decimal places that fail to parse are stored as 0.
                    int.TryParse(row.DecimalPlaces, out int dp);
                    det.VchSubDetails = dp;
                }
                else if (det.OFType == (int)DataType.Numeric)
                {
                    det.VchSubDetails = (row.MaintainMasterDatabase == "Y") ? (int)VoucherSubDetails.ListEntry : (int)VoucherSubDetails.FreeEntry;
                }

                _originalDto.OfDet.Add(det);
            }

            return _originalDto;
        }

        #endregion

        #region Private Methods

        private void onRowPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A cell edit in any row is reported as a change of Rows itself.
            onPropertyChanged(nameof(Rows)); 
        }

        private bool canSave(object parameter)
        {
            // Saving is always enabled; every check happens inside save.
            return true;
        }

        private void save(object parameter)
        {
            // A failed check or a No answer returns without setting EntryDone or raising
            // OnSaveCompleted.
            if (!processAtSaving()) return;
            
            EntryDone = true; 
            OnSaveCompleted?.Invoke(); 
        }

        private bool processAtSaving()
        {
            // Order matters here: validateData may raise NoOfOptionalFields from 0 to the
            // filled-row count before the change check below reads it.
            if (!validateData()) return false;

            List<VchOFDetDTO> collection = new List<VchOFDetDTO>();
            // The collection is used only for its count; GetData rebuilds the entries from Rows.
            if (!gridUDT2Col(collection)) return false; 

            VOFCount = collection.Count;

            // Without a loaded DTO and its entries, or when both the new and old counts are 0, no
            // warning is shown.
            if (_originalDto != null && _originalDto.OfDet != null && (NoOfOptionalFields > 0 || OldNoOfFld > 0))
            {
                var changedNames = new List<string>();
                var deletedNames = new List<string>();

                for (int i = 0; i < NoOfOptionalFields && i < MAX_ROWS; i++)
                {
                    var row = Rows[i];
                    int newType = CommonFnc.name2DataType(row.Type);
                    int newSubDetails = getVchSubDetails(row);

                    if (i < _originalDto.OfDet.Count)
                    {
                        var orig = _originalDto.OfDet[i];
                        // Entries stored with DataType.None held no field, so filling them is
                        // never reported.
                        if (orig.OFType != (int)DataType.None)
                        {
                            // A type change always counts; for type codes 1 and 5, a different
                            // sub-detail counts as well. The name reported is the row's current
                            // name.
                            if (newType != orig.OFType || ((newType == 1 || newType == 5) && newSubDetails != orig.VchSubDetails))
                            {
                                changedNames.Add(row.FieldName);
                            }
                        }
                    }
                }

                // Shrinking the count drops the original entries from the new count up to the old
                // one; with old 5 and new 3, the named entries 4 and 5 are listed.
                if (NoOfOptionalFields < OldNoOfFld && _originalDto.OfDet != null)
                {
                    for (int i = NoOfOptionalFields; i < OldNoOfFld && i < _originalDto.OfDet.Count; i++)
                    {
                        if (!string.IsNullOrWhiteSpace(_originalDto.OfDet[i].FieldName))
                        {
                            deletedNames.Add(_originalDto.OfDet[i].FieldName);
                        }
                    }
                }

                if (changedNames.Count > 0 || deletedNames.Count > 0)
                {
                    var combinedNames = new List<string>();
                    combinedNames.AddRange(changedNames);
                    combinedNames.AddRange(deletedNames);

                    // Names are quoted and comma-joined with changed ones first, for example
                    // 'Qty', 'Remark'.
                    string fieldNames = "'" + string.Join("', '", combinedNames) + "'";
                    string message = "As Configuration of Opt. Fld " + fieldNames + " has been changed, the data already entered for these fields will be lost. Do you still want to continue?";

                    // Answering No aborts the save and leaves ChangedFieldIndices untouched.
                    if (!PopupService.Instance.AskYesNo(message, "Delete Optional Fields!!"))
                        return false;

                    // Do not clear visually, just remember the indices of changed or deleted fields
                    ChangedFieldIndices.Clear();

                    // Repeats the two checks above to record 1-based row numbers instead of names.
                    // ChangedFieldIndices is cleared only on this path, so a save that needs no
                    // warning leaves earlier indices in place.
                    for (int i = 0; i < NoOfOptionalFields && i < MAX_ROWS; i++)
                    {
                        var row = Rows[i];
                        int newType = CommonFnc.name2DataType(row.Type);
                        int newSubDetails = getVchSubDetails(row);

                        if (i < _originalDto.OfDet.Count)
                        {
                            var orig = _originalDto.OfDet[i];
                            if (orig.OFType != (int)DataType.None)
                            {
                                if (newType != orig.OFType || ((newType == 1 || newType == 5) && newSubDetails != orig.VchSubDetails))
                                {
                                    ChangedFieldIndices.Add(i + 1);
                                }
                            }
                        }
                    }

                    if (NoOfOptionalFields < OldNoOfFld && _originalDto.OfDet != null)
                    {
                        for (int i = NoOfOptionalFields; i < OldNoOfFld && i < _originalDto.OfDet.Count; i++)
                        {
                            if (!string.IsNullOrWhiteSpace(_originalDto.OfDet[i].FieldName))
                            {
                                ChangedFieldIndices.Add(i + 1);
                            }
                        }
                    }
                }
            }

            return true;
        }

        private int getVchSubDetails(VchOFRowViewModel row)
        {
            // Uses the same mapping as GetData: decimal places are parsed (0 when unparsable),
            // Numeric maps to ListEntry or FreeEntry, and anything else gives
            // VoucherSubDetails.None.
            int dataTyp = CommonFnc.name2DataType(row.Type);
            if (dataTyp == (int)DataType.DecimalNo)
            {
                int.TryParse(row.DecimalPlaces, out int dp);
                return dp;
            }
            else if (dataTyp == (int)DataType.Numeric)
            {
                return (row.MaintainMasterDatabase == "Y") ? (int)VoucherSubDetails.ListEntry : (int)VoucherSubDetails.FreeEntry;
            }
            return (int)VoucherSubDetails.None;
        }
        
        private bool validateData()
        {
            // Walking from row 20 down, counting starts at the last filled row; because every row
            // after it is blank, blankEntryCnt ends up as the number of filled rows, so rows 1, 2
            // and 4 filled give 3.
            bool blnOFieldsDone = false;
            int blankEntryCnt = 0;

            // Iterate backwards to find fields
            for (int i = MAX_ROWS - 1; i >= 0; i--)
            {
                var row = Rows[i];
                bool isBlank = blankEntry(row);

                if (!isBlank && !blnOFieldsDone) blnOFieldsDone = true;
                if (blnOFieldsDone && !isBlank) blankEntryCnt++;
            }
            
            // With a configured count N, rows 1 to N must all be filled and no row beyond N may
            // be. For example, N = 2 with rows 1 to 3 filled passes the gap check but fails the
            // count check (3 ≠ 2).
            if (NoOfOptionalFields > 0)
            {
                // Check if fields inside NoOfOptionalFields are blank (Gap check)
                for(int i = 0; i < NoOfOptionalFields; i++)
                {
                    if(blankEntry(Rows[i]))
                    {
                        PopupService.Instance.FieldInvalidMsg($"Row No. - {i+1} is blank.", "Validation Error");
                        return false;
                    }
                }

                if (blankEntryCnt != NoOfOptionalFields)
                {
                    PopupService.Instance.FieldInvalidMsg("Total No. of Optional Fld. should be equal to No. of Optional Fld. Configured.", "Validation Error");
                    return false;
                }
            }
            
            // If NoOfOptionalFields is 0, take the count of non-blank fields
            if (NoOfOptionalFields == 0)
            {
                // With no configured count, the filled-row count is adopted, and gaps are left for
                // gridUDT2Col to catch.
                NoOfOptionalFields = blankEntryCnt;
            }

            return true;
        }

        private bool gridUDT2Col(List<VchOFDetDTO> collection)
        {
            bool blnFieldStart = false;
            
            // Scans from row 20 down; once a filled row has been seen, any blank row with a lower
            // number is a gap. Rows 1 and 3 filled stops with "Row No. - 2 is blank."
            for (int i = MAX_ROWS - 1; i >= 0; i--)
            {
                var row = Rows[i];
                if (blankEntry(row))
                {
                    if (blnFieldStart) 
                    {
                         // This row is blank, but later rows had data. 
                         // This implies a gap (Field 1 filled, Field 2 blank, Field 3 filled).
                         PopupService.Instance.FieldInvalidMsg($"Row No. - {i+1} is blank.", "Validation Error");
                         return false; 
                    }
                }
                else
                {
                    blnFieldStart = true;
                    string error = string.Empty;
                    
                    if(!validateOFData(row, i+1, ref error))
                    {
                         PopupService.Instance.FieldInvalidMsg(error, "Validation Error");
                         return false;
                    }

                    // Inserting at the front while scanning backwards leaves the collection in
                    // ascending SrNo order.
                    collection.Insert(0, new VchOFDetDTO
                    {
                        SrNo = i + 1,
                        FieldName = row.FieldName,
                        OFType = CommonFnc.name2DataType(row.Type),
                        VchSubDetails = getVchSubDetails(row)
                    });
                }
            }
            return true;
        }

        private bool validateOFData(VchOFRowViewModel row, int srNo, ref string error)
        {
            // The checks run in this order and the first failure wins. A row with a Type but no
            // name gets here because blankEntry treats it as filled.
            if (string.IsNullOrWhiteSpace(row.FieldName))
            {
                error = $"Blank field name( No. - {srNo} )";
                return false;
            }

            // Caps the name at 20 characters, the same limit the row's IDataErrorInfo check uses.
            if (row.FieldName.Length > MAX_ROWS)
            {
                error = $"Field Name cannot exceed {MAX_ROWS} characters (No. - {srNo})";
                return false;
            }

            int dataType = CommonFnc.name2DataType(row.Type);
            
            if (dataType == 0) // DataType.None
            {
                error = $"Optional Field No.{srNo} Has Invalid Field Type";
                return false;
            }

            if (dataType == (int)DataType.Numeric)
            {
                if (string.IsNullOrWhiteSpace(row.MaintainMasterDatabase))
                {
                    error = $"Please specify Maintain Master Database in Optional Field No.{srNo}";
                    return false;
                }
            }

            if (dataType == (int)DataType.DecimalNo)
            {
                if (string.IsNullOrWhiteSpace(row.DecimalPlaces))
                {
                    error = $"Please specify Decimal Places in Optional Field No.{srNo}";
                    return false;
                }
                
                // Decimal places must parse as a whole number from 0 to 9, so "10" or "2.5" fail.
                if (!int.TryParse(row.DecimalPlaces, out int dp) || dp < 0 || dp > 9)
                {
                    error = $"Invalid Decimal Places in Optional Field No.{srNo}. Must be 0-9.";
                    return false;
                }
            }

            return true;
        }

        private bool blankEntry(VchOFRowViewModel row)
        {
            // A row counts as blank only when all four cells are empty or whitespace, so a row
            // holding just a Type is treated as filled.
            return string.IsNullOrWhiteSpace(row.FieldName) &&
                   string.IsNullOrWhiteSpace(row.Type) &&
                   string.IsNullOrWhiteSpace(row.DecimalPlaces) &&
                   string.IsNullOrWhiteSpace(row.MaintainMasterDatabase);
        }

        #endregion
    }

    /// <summary>
    /// ViewModel for a single row in the Optional Fields grid.
    /// Implements INotifyPropertyChanged for two-way binding and IDataErrorInfo for validation.
    /// </summary>
    public class VchOFRowViewModel : INotifyPropertyChanged, IDataErrorInfo
    {
        private int _sn;
        private string _fieldName;
        private string _type;
        private string _decimalPlaces;
        private string _maintainMasterDatabase;
        private bool _isDecimalPlacesEnabled;
        private bool _isMaintainMasterEnabled;

        public event PropertyChangedEventHandler PropertyChanged;
        private void onPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string name = "") =>
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));

        #region Properties

        public int SN
        {
            get => _sn;
            set { _sn = value; onPropertyChanged(nameof(SN)); }
        }

        public string FieldName
        {
            get => _fieldName;
            set { _fieldName = value; onPropertyChanged(nameof(FieldName)); }
        }

        public string Type
        {
            get => _type;
            // After storing and notifying, the setter passes the previous value to onTypeChanged
            // so it can tell whether the type code changed.
            set 
            { 
                string oldType = _type;
                _type = value; 
                onPropertyChanged(nameof(Type));
                onTypeChanged(oldType);
            }
        }

        public string DecimalPlaces
        {
            get => _decimalPlaces;
            set { _decimalPlaces = value; onPropertyChanged(nameof(DecimalPlaces)); }
        }

        public string MaintainMasterDatabase
        {
            get => _maintainMasterDatabase;
            set { _maintainMasterDatabase = value; onPropertyChanged(nameof(MaintainMasterDatabase)); }
        }

        public bool IsDecimalPlacesEnabled
        {
            get => _isDecimalPlacesEnabled;
            set { _isDecimalPlacesEnabled = value; onPropertyChanged(nameof(IsDecimalPlacesEnabled)); }
        }

        public bool IsMaintainMasterEnabled
        {
            get => _isMaintainMasterEnabled;
            set { _isMaintainMasterEnabled = value; onPropertyChanged(nameof(IsMaintainMasterEnabled)); }
        }

        #endregion

        /// <summary>
        /// Handles logic when Type changes
        /// </summary>
        private void onTypeChanged(string oldType)
        {
            // Compares the mapped codes rather than the text, so switching between two names that
            // map to the same code keeps the sub-details.
            int newDataType = CommonFnc.name2DataType(Type);
            int oldDataType = CommonFnc.name2DataType(oldType);
            
            // Clear decimal/master when type changes
            if (newDataType != oldDataType)
            {
                DecimalPlaces = string.Empty;
                MaintainMasterDatabase = string.Empty;
            }
            
            // DecimalNo enables only the decimal cell and fills it with "0" when empty; an
            // existing value survives only when the type code did not change.
            if (newDataType == (int)DataType.DecimalNo)
            {
                IsDecimalPlacesEnabled = true;
                IsMaintainMasterEnabled = false;
                if (string.IsNullOrWhiteSpace(DecimalPlaces)) DecimalPlaces = "0";
                MaintainMasterDatabase = string.Empty;
            }
            else if (newDataType == (int)DataType.Numeric)
            {
                // Numeric enables only the master cell and fills it with "N" when empty; decimal
                // places are always cleared.
                IsDecimalPlacesEnabled = false;
                IsMaintainMasterEnabled = true;
                DecimalPlaces = string.Empty;
                if (string.IsNullOrWhiteSpace(MaintainMasterDatabase)) MaintainMasterDatabase = "N";
            }
            else
            {
                // Any other type disables and empties both sub-detail cells.
                IsDecimalPlacesEnabled = false;
                IsMaintainMasterEnabled = false;
                DecimalPlaces = string.Empty;
                MaintainMasterDatabase = string.Empty;
            }
        }



        #region IDataErrorInfo for validation

        /// <summary>
        /// No object-level error is reported; messages come only per column from the indexer below.
        /// </summary>
        public string Error => string.Empty;

        public string this[string columnName]
        {
            get
            {
                // An empty result means the cell is valid. These messages only flag cells for the
                // binding; saving relies on validateOFData, not on this indexer.
                string result = string.Empty;

                switch (columnName)
                {
                    case nameof(FieldName):
                        if (!string.IsNullOrWhiteSpace(FieldName) && FieldName.Length > 20)
                            result = $"Field Name cannot exceed {20} characters.";
                        break;

                    case nameof(Type):
                        if (!string.IsNullOrWhiteSpace(FieldName) && string.IsNullOrWhiteSpace(Type))
                            result = "Type is required when Field Name is specified.";
                        break;

                    case nameof(DecimalPlaces):
                        if (Type == "Numeric" && !string.IsNullOrWhiteSpace(DecimalPlaces))
                        {
                            if (!int.TryParse(DecimalPlaces, out int dp) || dp < 0 || dp > 9)
                                result = "Decimal Places must be between 0 and 9.";
                        }
                        break;

                    case nameof(MaintainMasterDatabase):
                        if (Type == "Text" && string.IsNullOrWhiteSpace(MaintainMasterDatabase))
                            result = "Maintain Master Database is required when Type is Text.";
                        break;
                }

                return result;
            }
        }

        #endregion
    }
}
