/*
 * Backs the multi-tax account configuration popup, which maps sales or purchase accounts to tax,
 * cess and service accounts for Local or Central mode. The constructor stores the caller's flags,
 * reads company GST and cess settings, fills in default account names and builds a 16-slot row
 * array whose slots 1 to 15 are the grid rows. LoadDataFromCollection copies the caller's list
 * into those rows, and GridUDT2Col later rebuilds MultiTaxAccCol from the rows using the same
 * flags to decide where the filled rows end. The OK command hands saving to the OnSaveRequested
 * callback, and RequestClose tells the view whether the popup closed with a save.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using Presentation.Commands;
using Presentation.Helpers;
using Controller.DTOs;
using Controller.Constants;
using Controller.Helpers;
using Windows = System.Windows;

namespace Presentation.ViewModels
{
    /// <summary>
    /// ViewModel for Multi Tax Account Configuration popup.
    /// Handles both Local and Central (IGST) modes with separate data grids.
    /// </summary>
    public class STPTMultiTaxAccViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Count of usable grid rows. Arrays built from it have MAX_ROW_INGRID + 1 slots so that
        /// row numbers can index them directly, with slot 0 left out of loading and collecting.
        /// </summary>
        public const int MAX_ROW_INGRID = 15;

        #region Data Fields

        /// <summary>Data array for multi-tax account entries (1-based indexing, 16 entries)</summary>
        public MultiTaxAccInfo[] MultiTaxData { get; private set; }

        /// <summary>Collection of MultiTaxAccInfo items built from grid</summary>
        public List<MultiTaxAccInfo> MultiTaxAccCol { get; set; }

        /// <summary>Track old row for back-fill logic</summary>
        public int OldColItem { get; set; }

        /// <summary>Local Tax Rate accumulator for back-fill</summary>
        public double Tax { get; set; }

        /// <summary>Local SGST/IGST accumulator for back-fill</summary>
        public double Tax1 { get; set; }

        /// <summary>Track if any entry was done (for validation)</summary>
        public bool EntryDone { get; set; }

        /// <summary>Sales account dropdown list</summary>
        public ObservableCollection<string> SalesAccountList { get; set; }

        /// <summary>CGST/IGST account dropdown list</summary>
        public ObservableCollection<string> CGSTAccountList { get; set; }

        /// <summary>SGST account dropdown list</summary>
        public ObservableCollection<string> SGSTAccountList { get; set; }

        /// <summary>Cess account dropdown list</summary>
        public ObservableCollection<string> CessAccountList { get; set; }

        /// <summary>Additional Cess account dropdown list</summary>
        public ObservableCollection<string> AddCessAccountList { get; set; }

        /// <summary>State Cess account dropdown list</summary>
        public ObservableCollection<string> StateCessAccountList { get; set; }

        /// <summary>Service account dropdown list</summary>
        public ObservableCollection<string> ServiceAccountList { get; set; }

        /// <summary>Top header menu collection</summary>
        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

        /// <summary>Callback invoked when Save is requested</summary>
        public Action OnSaveRequested { get; set; }

        /// <summary>
        /// Raised through OnPropertyChanged. Several setters also raise it for computed label and
        /// visibility properties so that bindings to those properties refresh.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Constructor

        /// <summary>
        /// Creates a new Multi Tax Account Configuration popup.
        /// </summary>
        /// <param name="mode">Entry mode</param>
        /// <param name="masterType">13=Sales, 14=Purchase</param>
        /// <param name="locType">0=Local, 1=Central</param>
        /// <param name="multiTax">Whether multi-tax mode is enabled</param>
        /// <param name="adjustTaxInSalesAcc">Whether tax is adjusted in sales account</param>
        /// <param name="existingData">Existing multi tax account data from caller</param>
        /// <param name="defaultAccName">Default sales/purchase account name</param>
        /// <param name="defTaxAcc">Default CGST/IGST account name</param>
        /// <param name="defSGSTTaxAcc">Default SGST account name</param>
        /// <param name="defSchgAcc">Default Cess account name</param>
        /// <param name="defAddSchgAcc">Default Additional Cess account name</param>
        /// <param name="defStateCessAcc">Default State Cess account name</param>
        /// <param name="defServiceAcc">Default Service account name</param>
        public STPTMultiTaxAccViewModel(
            string mode,
            int masterType,
            int locType,
            bool multiTax,
            bool adjustTaxInSalesAcc,
            List<MultiTaxAccInfo> existingData,
            string defaultAccName,
            string defTaxAcc,
            string defSGSTTaxAcc,
            string defSchgAcc,
            string defAddSchgAcc,
            string defStateCessAcc,
            string defServiceAcc)
        {
            // The flags are written to backing fields, not through their setters, because nothing
            // is bound yet. The computed visibility properties read these fields directly.
            _mode = mode;
            _masterType = masterType;
            _locType = locType;
            _multiTax = multiTax;
            _adjustTaxInSalesAcc = adjustTaxInSalesAcc;

            // Must run before initializeTopMenu, which picks the Local or Central title from
            // IsLocalMode. Any locType other than 0 is treated as Central.
            IsLocalMode = locType == 0;
            ApplicableGSTIndia = CompSettings.ApplicableGSTIndia;
            CessApplicable = CompSettings.STSurcharge;
            AddCessApplicable = CompSettings.SurchargeEnableAddCess;
            StateCessApplicable = CompSettings.StateCess;
            StateCessCaption = CompSettings.StateCessCaption;

            // Until GridUDT2Col runs, MultiTaxAccCol is the caller's own list object. A null list
            // is replaced by an empty one, so later code never has to check for null.
            MultiTaxAccCol = existingData ?? new List<MultiTaxAccInfo>();

            // Initialize data array (1-based, 16 entries)
            MultiTaxData = new MultiTaxAccInfo[MAX_ROW_INGRID + 1];
            // Every slot, including the unused slot 0, receives a fresh entry. Later code can then
            // read any row's fields without null checks.
            for (int i = 0; i <= MAX_ROW_INGRID; i++)
            {
                MultiTaxData[i] = new MultiTaxAccInfo();
            }

            // The lists are created here empty. The account dropdowns show nothing until some
            // other code fills them.
            initializeTopMenu();
            initializeLists();
            initializeCommands();

            // Set default accounts
            DefaultSalesAccount = defaultAccName ?? "";
            // A null name becomes an empty string, so the IsNullOrEmpty fallbacks below treat a
            // missing name and an empty one the same way.
            DefaultCGSTAccount = defTaxAcc ?? "";
            DefaultSGSTAccount = defSGSTTaxAcc ?? "";
            DefaultCessAccount = defSchgAcc ?? "";
            DefaultAddCessAccount = defAddSchgAcc ?? "";
            DefaultStateCessAccount = defStateCessAcc ?? "";
            DefaultServiceAccount = defServiceAcc ?? "";

            // Default sales account if empty
            if (string.IsNullOrEmpty(DefaultSalesAccount))
            {
                // The fallback depends on master type. A masterType that is neither ST_MAST nor
                // PT_MAST keeps the empty default.
                if (_masterType == MasterConstants.ST_MAST)
                    DefaultSalesAccount = MasterHelper.masterCode2NameIfExist(4); // Sales account
                else if (_masterType == MasterConstants.PT_MAST)
                    DefaultSalesAccount = MasterHelper.masterCode2NameIfExist(5); // Purchase account
            }

            // Default service account if empty and not multi-tax
            if (!_multiTax && string.IsNullOrEmpty(DefaultServiceAccount))
            {
                // The service account default is filled only when multi-tax is off, which matches
                // IsServiceAccountVisible showing that field only in that case.
                if (_masterType == MasterConstants.ST_MAST)
                    DefaultServiceAccount = MasterHelper.masterCode2NameIfExist(4);
                else if (_masterType == MasterConstants.PT_MAST)
                    DefaultServiceAccount = MasterHelper.masterCode2NameIfExist(5);
            }

            EntryDone = false;
            // OkCommand is enabled only while this flag is false, so it starts enabled.
            _processing = false;

            // Load MTC Config found state
            _mtConfigFound = MultiTaxAccCol != null && MultiTaxAccCol.Count > 0;
        }

        #endregion

        #region Initialization

        /// <summary>
        /// Builds a single header entry. Its back arrow closes the popup unsaved.
        /// </summary>
        private void initializeTopMenu()
        {
            string title = IsLocalMode
                ? "Multi Tax Account Configuration (Local)"
                : "Multi Tax Account Configuration (Central)";

            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText = title,
                    UsedForListing = false,
                    StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(backCmdExecute, null)
                }
            };
        }

        /// <summary>
        /// Back navigation always reports IsSaved = false, so the view can tell a cancel from a
        /// save.
        /// </summary>
        private void backCmdExecute(object parameter)
        {
            RaiseRequestClose(false);
        }

        private void initializeLists()
        {
            SalesAccountList = new ObservableCollection<string>();
            CGSTAccountList = new ObservableCollection<string>();
            SGSTAccountList = new ObservableCollection<string>();
            CessAccountList = new ObservableCollection<string>();
            AddCessAccountList = new ObservableCollection<string>();
            StateCessAccountList = new ObservableCollection<string>();
            ServiceAccountList = new ObservableCollection<string>();
        }

        /// <summary>
        /// Commands are built in the constructor so the OkCommand binding has a value before the
        /// view attaches.
        /// </summary>
        private void initializeCommands()
        {
            OkCommand = new RelayCommand(executeOk, canExecuteOk);
        }

        #endregion

        #region Properties

        private string _mode;

        private bool _isLocalMode;
        public bool IsLocalMode
        {
            get => _isLocalMode;
            // Also raises the CGST/IGST label and hint names, because both texts switch between
            // CGST and IGST on this flag.
            set { _isLocalMode = value; OnPropertyChanged("IsLocalMode"); OnPropertyChanged("DefaultCGSTIGSTLabel"); OnPropertyChanged("DefaultCGSTIGSTHint"); }
        }

        private bool _applicableGSTIndia;
        public bool ApplicableGSTIndia
        {
            get => _applicableGSTIndia;
            set { _applicableGSTIndia = value; OnPropertyChanged("ApplicableGSTIndia"); }
        }

        private int _masterType;
        public int MasterType
        {
            get => _masterType;
            set { _masterType = value; OnPropertyChanged("MasterType"); }
        }

        private int _locType;
        public int LocType
        {
            get => _locType;
            set { _locType = value; OnPropertyChanged("LocType"); }
        }

        private bool _multiTax;
        public bool MultiTax
        {
            get => _multiTax;
            set { _multiTax = value; OnPropertyChanged("MultiTax"); }
        }

        private bool _adjustTaxInSalesAcc;
        public bool AdjustTaxInSalesAcc
        {
            get => _adjustTaxInSalesAcc;
            set { _adjustTaxInSalesAcc = value; OnPropertyChanged("AdjustTaxInSalesAcc"); }
        }

        private bool _mtConfigFound;
        public bool MTConfigFound
        {
            get => _mtConfigFound;
            set { _mtConfigFound = value; OnPropertyChanged("MTConfigFound"); }
        }

        private bool _cessApplicable;
        public bool CessApplicable
        {
            get => _cessApplicable;
            // Raising IsCessVisible as well makes the bound cess field appear or hide when this
            // flag changes.
            set { _cessApplicable = value; OnPropertyChanged("CessApplicable"); OnPropertyChanged("IsCessVisible"); }
        }

        private bool _addCessApplicable;
        public bool AddCessApplicable
        {
            get => _addCessApplicable;
            set { _addCessApplicable = value; OnPropertyChanged("AddCessApplicable"); OnPropertyChanged("IsAddCessVisible"); }
        }

        private bool _stateCessApplicable;
        public bool StateCessApplicable
        {
            get => _stateCessApplicable;
            set { _stateCessApplicable = value; OnPropertyChanged("StateCessApplicable"); OnPropertyChanged("IsStateCessVisible"); }
        }

        private string _stateCessCaption;
        public string StateCessCaption
        {
            get => _stateCessCaption;
            // Raising DefaultStateCessLabel as well keeps the label text in step with the caption.
            set { _stateCessCaption = value; OnPropertyChanged("StateCessCaption"); OnPropertyChanged("DefaultStateCessLabel"); }
        }

        /// <summary>
        /// The visibility properties are evaluated on every read. Each cess field needs multi-tax
        /// on, tax not adjusted into the sales account, and its own company flag.
        /// </summary>
        public Visibility IsCessVisible => _multiTax && !_adjustTaxInSalesAcc && _cessApplicable ? Visibility.Visible : Visibility.Collapsed;
        public Visibility IsAddCessVisible => _multiTax && !_adjustTaxInSalesAcc && _addCessApplicable ? Visibility.Visible : Visibility.Collapsed;
        public Visibility IsStateCessVisible => _multiTax && !_adjustTaxInSalesAcc && _stateCessApplicable ? Visibility.Visible : Visibility.Collapsed;
        public Visibility IsTaxDefaultVisible => _multiTax && !_adjustTaxInSalesAcc ? Visibility.Visible : Visibility.Collapsed;
        /// <summary>
        /// The SGST default appears only for GST India in Local mode, because Central mode uses a
        /// single IGST account in the CGST/IGST slot.
        /// </summary>
        public Visibility IsSGSTDefaultVisible => _multiTax && !_adjustTaxInSalesAcc && _applicableGSTIndia && _isLocalMode ? Visibility.Visible : Visibility.Collapsed;
        public Visibility IsServiceAccountVisible => !_multiTax ? Visibility.Visible : Visibility.Collapsed;

        /// <summary>
        /// For example, with GST India on and Central mode, the label reads "Default IGST Account".
        /// Without GST India it falls back to the generic tax wording.
        /// </summary>
        public string DefaultCGSTIGSTLabel => _applicableGSTIndia ? (IsLocalMode ? "Default CGST Account" : "Default IGST Account") : "Default Tax Account";
        public string DefaultCGSTIGSTHint => _applicableGSTIndia ? (IsLocalMode ? "Select CGST Account" : "Select IGST Account") : "Select Tax Account";
        public string DefaultCessLabel => _applicableGSTIndia ? "Default Cess Account" : "Default Surcharge Account";
        public string DefaultCessHint => _applicableGSTIndia ? "Select Cess Account" : "Select Surcharge Account";
        /// <summary>
        /// The company caption is placed into the label. For example, a caption of "KFC" gives
        /// "Default KFC Account", and an empty caption gives the generic text.
        /// </summary>
        public string DefaultStateCessLabel => string.IsNullOrEmpty(_stateCessCaption) ? "Default State Cess Account" : $"Default {_stateCessCaption} Account";
        /// <summary>
        /// Any master type other than ST_MAST, not only PT_MAST, is labelled as Purchase.
        /// </summary>
        public string DefaultSalesLabel => _masterType == MasterConstants.ST_MAST ? "Default Sales Account" : "Default Purchase Account";
        public string DefaultSalesHint => _masterType == MasterConstants.ST_MAST ? "Select Sales Account" : "Select Purchase Account";

        private string _defaultSalesAccount;
        public string DefaultSalesAccount
        {
            get => _defaultSalesAccount;
            set { _defaultSalesAccount = value; OnPropertyChanged("DefaultSalesAccount"); }
        }

        private string _defaultCGSTAccount;
        public string DefaultCGSTAccount
        {
            get => _defaultCGSTAccount;
            set { _defaultCGSTAccount = value; OnPropertyChanged("DefaultCGSTAccount"); }
        }

        private string _defaultSGSTAccount;
        public string DefaultSGSTAccount
        {
            get => _defaultSGSTAccount;
            set { _defaultSGSTAccount = value; OnPropertyChanged("DefaultSGSTAccount"); }
        }

        private string _defaultCessAccount;
        public string DefaultCessAccount
        {
            get => _defaultCessAccount;
            set { _defaultCessAccount = value; OnPropertyChanged("DefaultCessAccount"); }
        }

        private string _defaultAddCessAccount;
        public string DefaultAddCessAccount
        {
            get => _defaultAddCessAccount;
            set { _defaultAddCessAccount = value; OnPropertyChanged("DefaultAddCessAccount"); }
        }

        private string _defaultStateCessAccount;
        public string DefaultStateCessAccount
        {
            get => _defaultStateCessAccount;
            set { _defaultStateCessAccount = value; OnPropertyChanged("DefaultStateCessAccount"); }
        }

        private string _defaultServiceAccount;
        public string DefaultServiceAccount
        {
            get => _defaultServiceAccount;
            set { _defaultServiceAccount = value; OnPropertyChanged("DefaultServiceAccount"); }
        }

        /// <summary>
        /// Read only by canExecuteOk. In this class it is set false in the constructor and nowhere
        /// else.
        /// </summary>
        private bool _processing;

        #endregion

        #region Data Management

        /// <summary>
        /// Initializes MultiTaxData array entry (equivalent to InitMultiTaxAccInfoData)
        /// </summary>
        public void InitMultiTaxAccInfoData(int index)
        {
            // Indexes outside 0 to MAX_ROW_INGRID are ignored without error. Resetting replaces
            // the slot object, so anything still holding the old entry keeps its values.
            if (index >= 0 && index <= MAX_ROW_INGRID)
            {
                MultiTaxData[index] = new MultiTaxAccInfo();
            }
        }

        /// <summary>
        /// Load data from MultiTaxAccCol into MultiTaxData array for grid display.
        /// Equivalent to filling MultiTaxData(i) from MultiTaxAccCol.
        /// </summary>
        public void LoadDataFromCollection()
        {
            // A null or empty list leaves the rows unchanged.
            if (MultiTaxAccCol == null || MultiTaxAccCol.Count == 0) return;

            // List position i goes into grid row i + 1, and at most 15 entries are loaded. For
            // example, a list of 3 fills rows 1 to 3. Rows 4 to 15 keep whatever they already
            // held, and list entries past the 15th are dropped.
            for (int i = 0; i < MultiTaxAccCol.Count && i < MAX_ROW_INGRID; i++)
            {
                var src = MultiTaxAccCol[i];
                int rowIndex = i + 1; // 1-based for grid
                // Fields are copied into the existing row object rather than replacing it. Any
                // view bound to MultiTaxData[rowIndex] therefore keeps the same instance.
                var dest = MultiTaxData[rowIndex];

                dest.SalePurcAccCode = src.SalePurcAccCode;
                dest.AccName = src.AccName;
                dest.TaxAccCode = src.TaxAccCode;
                dest.TaxAccName = src.TaxAccName;
                dest.TaxAccCode1 = src.TaxAccCode1;
                dest.TaxAccName1 = src.TaxAccName1;
                dest.SchgAccCode = src.SchgAccCode;
                dest.SchgAccName = src.SchgAccName;
                dest.AddSchgAccCode = src.AddSchgAccCode;
                dest.AddSchgAccName = src.AddSchgAccName;
                dest.StateCessAccCode = src.StateCessAccCode;
                dest.StateCessAccName = src.StateCessAccName;
                dest.TaxRate = src.TaxRate;
                dest.TaxRate1 = src.TaxRate1;
                dest.TaxType = src.TaxType;
                dest.GSType = src.GSType;
            }
        }

        /// <summary>
        /// Convert MultiTaxData array into MultiTaxAccCol for return to caller.
        /// Extracts non-empty rows from the grid data array.
        /// </summary>
        public void GridUDT2Col()
        {
            // A new list replaces the current one, so the list the caller passed in is not
            // modified. The caller must read MultiTaxAccCol again after this call.
            MultiTaxAccCol = new List<MultiTaxAccInfo>();

            // Rows are scanned from 1 upward, and the scan stops at the first row judged empty.
            // Filled rows that come after a gap are never collected.
            if (_applicableGSTIndia)
            {
                for (int i = 1; i <= MAX_ROW_INGRID; i++)
                {
                    var data = MultiTaxData[i];
                    // A row is judged empty only when it has no sales or purchase account and at
                    // least one required tax field is zero. A row with a sales or purchase account
                    // is always kept, even when its tax fields are blank.
                    if (_multiTax && !_adjustTaxInSalesAcc)
                    {
                        if (_isLocalMode)
                        {
                            // Local: SalePurc, TaxRate, TaxAcc, TaxRate1, TaxAcc1 [+ SchgAcc when cess applicable]
                            if (_cessApplicable)
                            {
                                // Local mode requires both rates and both tax accounts, plus the
                                // cess account when cess applies. For example, a row with no sales
                                // account, TaxRate 9, TaxAccCode 12, TaxRate1 9 and TaxAccCode1 0
                                // ends the scan.
                                if (data.SalePurcAccCode == 0 &&
                                    (data.TaxRate == 0 || data.TaxAccCode == 0 ||
                                     data.TaxRate1 == 0 || data.TaxAccCode1 == 0 || data.SchgAccCode == 0))
                                    break;
                            }
                            else
                            {
                                if (data.SalePurcAccCode == 0 &&
                                    (data.TaxRate == 0 || data.TaxAccCode == 0 ||
                                     data.TaxRate1 == 0 || data.TaxAccCode1 == 0))
                                    break;
                            }
                        }
                        else
                        {
                            // Central: SalePurc, TaxRate, TaxAcc [+ SchgAcc when cess applicable]
                            if (_cessApplicable)
                            {
                                // Central mode uses only the first rate and tax account. TaxRate1
                                // and TaxAccCode1 do not affect whether a Central row ends the
                                // scan.
                                if (data.SalePurcAccCode == 0 &&
                                    (data.TaxRate == 0 || data.TaxAccCode == 0 || data.SchgAccCode == 0))
                                    break;
                            }
                            else
                            {
                                if (data.SalePurcAccCode == 0 && (data.TaxRate == 0 || data.TaxAccCode == 0))
                                    break;
                            }
                        }
                    }
                    else
                    {
                        // Without split tax accounts, only the sales or purchase account matters.
                        // The first row whose SalePurcAccCode is 0 ends the scan.
                        if (data.SalePurcAccCode == 0) break;
                    }

                    // A copy is stored, so later edits to the grid rows do not change the
                    // collected list.
                    MultiTaxAccCol.Add(CopyMultiTaxData(data));
                }
            }
            else
            {
                // Non-GST India
                for (int i = 1; i <= MAX_ROW_INGRID; i++)
                {
                    var data = MultiTaxData[i];
                    // Without GST India, the Local and Central modes follow the same rule: single
                    // rate, single tax account, and the cess account when cess applies.
                    if (_multiTax && !_adjustTaxInSalesAcc)
                    {
                        if (_cessApplicable)
                        {
                            if (data.SalePurcAccCode == 0 && (data.TaxRate == 0 || data.TaxAccCode == 0 || data.SchgAccCode == 0))
                                break;
                        }
                        else
                        {
                            if (data.SalePurcAccCode == 0 && (data.TaxRate == 0 || data.TaxAccCode == 0))
                                break;
                        }
                    }
                    else
                    {
                        if (data.SalePurcAccCode == 0) break;
                    }

                    MultiTaxAccCol.Add(CopyMultiTaxData(data));
                }
            }
        }

        /// <summary>
        /// Makes a new entry holding every field of the row, including the additional cess and
        /// state cess accounts. The rules in GridUDT2Col never check those two accounts.
        /// </summary>
        private MultiTaxAccInfo CopyMultiTaxData(MultiTaxAccInfo src)
        {
            return new MultiTaxAccInfo
            {
                SalePurcAccCode = src.SalePurcAccCode,
                AccName = src.AccName,
                TaxAccCode = src.TaxAccCode,
                TaxAccName = src.TaxAccName,
                TaxAccCode1 = src.TaxAccCode1,
                TaxAccName1 = src.TaxAccName1,
                SchgAccCode = src.SchgAccCode,
                SchgAccName = src.SchgAccName,
                AddSchgAccCode = src.AddSchgAccCode,
                AddSchgAccName = src.AddSchgAccName,
                StateCessAccCode = src.StateCessAccCode,
                StateCessAccName = src.StateCessAccName,
                TaxRate = src.TaxRate,
                TaxRate1 = src.TaxRate1,
                TaxType = src.TaxType,
                GSType = src.GSType
            };
        }

        #endregion

        #region Commands

        public ICommand OkCommand { get; private set; }

        /// <summary>
        /// The command stays disabled while _processing is true.
        /// </summary>
        private bool canExecuteOk(object parameter) => !_processing;

        /// <summary>
        /// Saving is delegated entirely to OnSaveRequested, and this method does not close the
        /// popup. Any exception from the callback is shown in a message box and not rethrown, so
        /// the popup stays open.
        /// </summary>
        private void executeOk(object parameter)
        {
            try
            {
                OnSaveRequested?.Invoke();
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Error: {ex.Message}", "Error", Windows.MessageBoxButton.OK, Windows.MessageBoxImage.Error);
            }
        }

        public event EventHandler<MultiTaxPopupResultEventArgs> RequestClose;

        /// <summary>
        /// The view closes the popup in response to this event. Passing true reports a saved
        /// result, as the back command's false reports a cancel.
        /// </summary>
        public void RaiseRequestClose(bool isSaved)
        {
            RequestClose?.Invoke(this, new MultiTaxPopupResultEventArgs(isSaved));
        }

        #endregion

        #region Helper Methods

        /// <summary>
        /// Property names are passed as strings, so a renamed property must have its string updated
        /// here by hand, or its bindings stop refreshing.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }

    /// <summary>
    /// EventArgs for Multi Tax Account popup close
    /// </summary>
    public class MultiTaxPopupResultEventArgs : EventArgs
    {
        /// <summary>
        /// Set once in the constructor and read-only afterwards.
        /// </summary>
        public bool IsSaved { get; }

        public MultiTaxPopupResultEventArgs(bool isSaved)
        {
            IsSaved = isSaved;
        }
    }

    /// <summary>
    /// Dropdown item class for use with combo boxes (Code + Name)
    /// </summary>
    public class DropdownItem
    {
        public int Code { get; set; }
        public string Name { get; set; }

        /// <summary>
        /// Returning Name makes controls that show items through ToString display the account name
        /// instead of the type name.
        /// </summary>
        public override string ToString() => Name;
    }
}
