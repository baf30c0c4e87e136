/*
 * Drives an editable grid that holds either transporter records or port address records, depending
 * on the form type fixed at construction. The constructor loads saved rows through
 * TransporterService and pads the chosen list with blank rows up to 999, so there is room for
 * entry. The load command merges names or codes returned by the service into the blank rows after
 * the last filled row, records where that merge began in NewItemsStartIndex, and raises
 * DataLoaded. Save first validates the grid, then turns each non-blank row into a GeneralDTO and
 * passes the list to the service; it raises RequestClose only when the save succeeds.
 * TransporterItem and PortItem are the row objects, and each of their setters raises
 * PropertyChanged.
 */
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Services;
using Presentation.Commands;
using Presentation.Helpers;
using Presentation.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;

namespace Presentation.ViewModels
{
    /// <summary>
    /// Only the list for the current FormType is created. In Transporter mode PortList stays null,
    /// and in port mode TransporterList and TransporterNameList stay null, so code that runs in
    /// both modes must branch on FormType before touching a list.
    /// </summary>
    public class FrmTransporterIDViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Created once in the constructor and used for every load, validation and save call in
        /// this class.
        /// </summary>
        private readonly TransporterService _transporterService;
        private string _infoText;
        private string _note1Text;
        private string _note2Text;
        private Visibility _notesVisibility;
        private Visibility _loadButtonVisibility;
        private string _loadButtonText;
        /// <summary>
        /// Paired with _isShortMasterPopupOpen; OpenShortMasterPopup and CloseShortMasterPopup
        /// always change both together.
        /// </summary>
        private Object _currentPopupPage;
        private bool _isShortMasterPopupOpen;

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raised by the top bar back command and after a successful save; validation failures and
        /// save errors leave the form open.
        /// </summary>
        public event EventHandler RequestClose;
        /// <summary>
        /// Raised only after the load command has finished merging rows without an exception.
        /// </summary>
        public event EventHandler DataLoaded;

        /// <summary>
        /// The property setters pass their names explicitly, so the CallerMemberName default is
        /// only used if a caller omits the argument.
        /// </summary>
        protected void onPropertyChanged([CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// Assigned once in the constructor; every branch between transporter and port behaviour
        /// reads it.
        /// </summary>
        public MasterFormType FormType { get; private set; }
        /// <summary>
        /// These collections are auto-properties without change notification, so they are meant to
        /// be assigned before the view binds and then mutated in place.
        /// </summary>
        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }
        public ObservableCollection<TransporterItem> TransporterList { get; set; }
        public ObservableCollection<PortItem> PortList { get; set; }
        /// <summary>
        /// Built only in Transporter mode from the non-blank names in TransporterList; the load
        /// command rebuilds it.
        /// </summary>
        public ObservableCollection<string> TransporterNameList { get; set; }
        /// <summary>
        /// Created empty here; nothing in this class adds states to it.
        /// </summary>
        public ObservableCollection<string> StateList { get; set; }

        public string InfoText
        {
            get { return _infoText; }
            set { _infoText = value; onPropertyChanged("InfoText"); }
        }

        public string Note1Text
        {
            get { return _note1Text; }
            set { _note1Text = value; onPropertyChanged("Note1Text"); }
        }

        public string Note2Text
        {
            get { return _note2Text; }
            set { _note2Text = value; onPropertyChanged("Note2Text"); }
        }

        public Visibility NotesVisibility
        {
            get { return _notesVisibility; }
            set { _notesVisibility = value; onPropertyChanged("NotesVisibility"); }
        }

        public Visibility LoadButtonVisibility
        {
            get { return _loadButtonVisibility; }
            set { _loadButtonVisibility = value; onPropertyChanged("LoadButtonVisibility"); }
        }

        public string LoadButtonText
        {
            get { return _loadButtonText; }
            set { _loadButtonText = value; onPropertyChanged("LoadButtonText"); }
        }

        public object CurrentPopupPage
        {
            get { return _currentPopupPage; }
            set { _currentPopupPage = value; onPropertyChanged("CurrentPopupPage"); }
        }

        public bool IsShortMasterPopupOpen
        {
            get { return _isShortMasterPopupOpen; }
            set { _isShortMasterPopupOpen = value; onPropertyChanged("IsShortMasterPopupOpen"); }
        }

        /// <summary>
        /// Zero-based index of the first row after the last filled row, as found by the most recent
        /// load command. For example, with rows 0 to 4 filled and row 5 blank it becomes 5. It
        /// stays 0 until the load command runs.
        /// </summary>
        public int NewItemsStartIndex { get; private set; }

        /// <summary>
        /// Shared by both modes; in port mode it loads port codes rather than transporters.
        /// </summary>
        public ICommand LoadTransportersCommand { get; set; }
        public ICommand SaveCommand { get; set; }

        /// <summary>
        /// Defaults to Transporter mode.
        /// </summary>
        public FrmTransporterIDViewModel() : this(MasterFormType.Transporter)
        {
        }

        /// <summary>
        /// FormType must be set first because the menu, texts and list loading all branch on it.
        /// The name list is built after loadTransporterDataFromDB because it reads TransporterList.
        /// </summary>
        public FrmTransporterIDViewModel(MasterFormType formType)
        {
            FormType = formType;
            _transporterService = new TransporterService();
            initializeTopMenu();
            initializeFormTexts();
            initializeStateList();

            // Only one list is loaded, matching the mode; the notes and the load button caption
            // also follow the mode.
            if (FormType == MasterFormType.Transporter)
            {
                loadTransporterDataFromDB();
                initializeTransporterNameList();
                NotesVisibility = Visibility.Visible;
                LoadButtonText = "Load Transporters";
            }
            else
            {
                loadPortDataFromDB();
                NotesVisibility = Visibility.Collapsed;
                LoadButtonText = "Load Port Codes";
            }

            LoadButtonVisibility = Visibility.Visible;
            LoadTransportersCommand = new RelayCommand(executeLoadTransporters);
            SaveCommand = new RelayCommand(executeSave);
        }

        /// <summary>
        /// Port mode sets both notes to empty strings and collapses them in the constructor.
        /// </summary>
        private void initializeFormTexts()
        {
            if (FormType == MasterFormType.Transporter)
            {
                InfoText = "( Transporter's GSTIN / ID are required for generation of E-Way Bill No. )";
                Note1Text = "To generate 'E-Way Bill' e-Return, only 'Transporter Name' And 'GSTIN/ID' are required.";
                Note2Text = "To generate 'E-Way Bill Master Details' e-Return file, all fields are required.";
            }
            else
            {
                InfoText = "(In Case of Import/Export Supply Type Port Address Details are Required For Generation of E-Way Bill)";
                Note1Text = string.Empty;
                Note2Text = string.Empty;
            }
        }

        /// <summary>
        /// Builds a single top bar entry whose title depends on the mode; its back command raises
        /// RequestClose.
        /// </summary>
        private void initializeTopMenu()
        {
            string titleText = FormType == MasterFormType.Transporter ? "Input Transporter's GSTIN / ID" : "Update Port Address Details";
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText = titleText,
                    UsedForListing = false,
                    StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(executeBack)
                }
            };
        }

        private void executeBack(object obj)
        {
            RequestClose?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Maps each GeneralDTO to a row: S10 is the name, S11 the GSTIN, S1 to S4 the address,
        /// place and pincode, S5 and S6 the mobile and email, and L1 the state code. Null strings
        /// become "". The state name is looked up only when L1 is greater than 0. SNo numbers the
        /// rows from 1 in the order the service returns them.
        /// </summary>
        private void loadTransporterDataFromDB()
        {
            TransporterList = new ObservableCollection<TransporterItem>();

            try
            {
                List<GeneralDTO> transporters = _transporterService.LoadTransporters();
                int counter = 1;

                foreach (var trans in transporters)
                {
                    TransporterList.Add(new TransporterItem
                    {
                        SNo = counter++,
                        TransporterName = trans.S10 ?? "",
                        GSTINID = trans.S11 ?? "",
                        Address1 = trans.S1 ?? "",
                        Address2 = trans.S2 ?? "",
                        Place = trans.S3 ?? "",
                        Pincode = trans.S4 ?? "",
                        StateCode = trans.L1,
                        State = trans.L1 > 0 ? MasterHelper.masterCode2NameIfExist(trans.L1) : "",
                        MobileNo = trans.S5 ?? "",
                        EmailID = trans.S6 ?? ""
                    });
                }

                // Pads with blank rows numbered after the loaded ones. For example, 3 saved
                // transporters give data rows 1 to 3 and blank rows 4 to 999. If the service
                // returns 999 or more rows, nothing is added.
                while (TransporterList.Count < 999)
                {
                    TransporterList.Add(new TransporterItem
                    {
                        SNo = TransporterList.Count + 1
                    });
                }
            }
            catch (Exception)
            {
                // When the load throws, 999 blank rows numbered 1 to 999 are appended, so the grid
                // still offers rows for entry.
                for (int i = 1; i <= 999; i++)
                {
                    TransporterList.Add(new TransporterItem { SNo = i });
                }
            }
        }

        /// <summary>
        /// Follows the same scheme as the transporter load, but the field layout differs: for ports
        /// S1 is the port code, S2 to S5 hold the address, place and pincode, and L1 is the state
        /// code.
        /// </summary>
        private void loadPortDataFromDB()
        {
            PortList = new ObservableCollection<PortItem>();

            try
            {
                List<GeneralDTO> ports = _transporterService.LoadPortDetails();
                int counter = 1;

                foreach (var port in ports)
                {
                    PortList.Add(new PortItem
                    {
                        SNo = counter++,
                        PortCode = port.S1 ?? "",
                        Address1 = port.S2 ?? "",
                        Address2 = port.S3 ?? "",
                        Place = port.S4 ?? "",
                        Pincode = port.S5 ?? "",
                        StateCode = port.L1,
                        State = port.L1 > 0 ? MasterHelper.masterCode2NameIfExist(port.L1) : ""
                    });
                }

                // Pads to 999 rows the same way the transporter list is padded.
                while (PortList.Count < 999)
                {
                    PortList.Add(new PortItem
                    {
                        SNo = PortList.Count + 1
                    });
                }
            }
            catch (Exception)
            {
                // Appends 999 blank numbered rows when the port load throws.
                for (int i = 1; i <= 999; i++)
                {
                    PortList.Add(new PortItem { SNo = i });
                }
            }
        }

        /// <summary>
        /// Keeps grid order and does not remove duplicate names.
        /// </summary>
        private void initializeTransporterNameList()
        {
            TransporterNameList = new ObservableCollection<string>();
            foreach (var transporter in TransporterList)
            {
                if (!string.IsNullOrWhiteSpace(transporter.TransporterName))
                {
                    TransporterNameList.Add(transporter.TransporterName);
                }
            }
        }

        private void initializeStateList()
        {
            StateList = new ObservableCollection<string>();
        }

        /// <summary>
        /// Chooses the merge routine by mode. Each routine catches and reports its own errors;
        /// anything that still reaches this handler is shown with wording that matches the mode.
        /// </summary>
        private void executeLoadTransporters(object obj)
        {
            try
            {
                if (FormType == MasterFormType.Transporter)
                {
                    loadUniqueTransportersFromFYData();
                }
                else
                {
                    loadPortCodesFromFYData();
                }
            }
            catch (Exception ex)
            {
                string itemType = FormType == MasterFormType.Transporter ? "transporters" : "port codes";
                PopupService.Instance.ShowError("Error", $"Error loading {itemType}: {ex.Message}");
            }
        }

        /// <summary>
        /// Clears and refills the existing collection instead of replacing it, so views bound to
        /// TransporterList see the changes through collection notifications. On failure it clears
        /// the list and leaves exactly 999 blank rows numbered 1 to 999.
        /// </summary>
        private void reloadTransporterListFromDB()
        {
            try
            {
                List<GeneralDTO> transporters = _transporterService.LoadTransporters();
                TransporterList.Clear();
                int counter = 1;

                foreach (var trans in transporters)
                {
                    TransporterList.Add(new TransporterItem
                    {
                        SNo = counter++,
                        TransporterName = trans.S10 ?? "",
                        GSTINID = trans.S11 ?? "",
                        Address1 = trans.S1 ?? "",
                        Address2 = trans.S2 ?? "",
                        Place = trans.S3 ?? "",
                        Pincode = trans.S4 ?? "",
                        StateCode = trans.L1,
                        State = trans.L1 > 0 ? MasterHelper.masterCode2NameIfExist(trans.L1) : "",
                        MobileNo = trans.S5 ?? "",
                        EmailID = trans.S6 ?? ""
                    });
                }

                while (TransporterList.Count < 999)
                {
                    TransporterList.Add(new TransporterItem
                    {
                        SNo = TransporterList.Count + 1
                    });
                }
            }
            catch (Exception)
            {
                TransporterList.Clear();
                for (int i = 1; i <= 999; i++)
                {
                    TransporterList.Add(new TransporterItem { SNo = i });
                }
            }
        }

        /// <summary>
        /// Merges transporters returned by LoadTransportersFromVouchers into the grid. It rebuilds
        /// the name list first, then writes new names into the rows after the last filled row.
        /// </summary>
        private void loadUniqueTransportersFromFYData()
        {
            try
            {
                List<GeneralDTO> uniqueTransporters = _transporterService.LoadTransportersFromVouchers();
                // Rebuilds the name list from the grid, then appends service names not already in
                // it. Contains is an exact, case-sensitive match.
                TransporterNameList.Clear();
                foreach (var transporter in TransporterList)
                {
                    if (!string.IsNullOrWhiteSpace(transporter.TransporterName))
                    {
                        TransporterNameList.Add(transporter.TransporterName);
                    }
                }

                foreach (var transporter in uniqueTransporters)
                {
                    if (!string.IsNullOrWhiteSpace(transporter.S10) && !TransporterNameList.Contains(transporter.S10))
                    {
                        TransporterNameList.Add(transporter.S10);
                    }
                }

                // Scans backward for the last filled row, so blank gaps earlier in the grid are
                // not reused. For example, with rows 0 to 2 filled, row 3 blank and row 4 filled,
                // startIndex becomes 5. With no filled rows it stays 0.
                int startIndex = 0;
                for (int i = TransporterList.Count - 1; i >= 0; i--)
                {
                    if (!string.IsNullOrWhiteSpace(TransporterList[i].TransporterName))
                    {
                        startIndex = i + 1;
                        break;
                    }
                }

                NewItemsStartIndex = startIndex;

                foreach (var trans in uniqueTransporters)
                {
                    // A service name is skipped when any filled row has the same name after
                    // trimming, ignoring case. Rows written earlier in this loop count too, so
                    // repeated names in the service result are added only once.
                    if (!string.IsNullOrWhiteSpace(trans.S10) &&
                        !TransporterList.Any(t => !string.IsNullOrWhiteSpace(t.TransporterName) &&
                                           string.Equals(t.TransporterName.Trim(), trans.S10.Trim(), StringComparison.OrdinalIgnoreCase)))
                    {
                        // Overwrites only the name and GSTIN of the existing blank row. Past the
                        // end of the grid, it appends a new row numbered Count + 1.
                        if (startIndex < TransporterList.Count)
                        {
                            TransporterList[startIndex].TransporterName = trans.S10;
                            TransporterList[startIndex].GSTINID = trans.S11 ?? "";
                        }
                        else
                        {
                            TransporterList.Add(new TransporterItem
                            {
                                SNo = TransporterList.Count + 1,
                                TransporterName = trans.S10,
                                GSTINID = trans.S11 ?? ""
                            });
                        }
                        startIndex++;
                    }
                }

                DataLoaded?.Invoke(this, EventArgs.Empty);
            }
            catch (Exception ex)
            {
                PopupService.Instance.ShowError("Error", $"Error loading transporters: {ex.Message}");
            }
        }

        /// <summary>
        /// Works like the transporter merge, but matches codes with an ordinal, case-sensitive
        /// comparison after trimming, and fills only PortCode.
        /// </summary>
        private void loadPortCodesFromFYData()
        {
            try
            {
                List<GeneralDTO> uniquePorts = _transporterService.LoadPortsFromVouchers();

                // Same backward scan as the transporter merge. New codes start right after the
                // last non-blank port code.
                int startIndex = 0;
                for (int i = PortList.Count - 1; i >= 0; i--)
                {
                    if (!string.IsNullOrWhiteSpace(PortList[i].PortCode))
                    {
                        startIndex = i + 1;
                        break;
                    }
                }

                NewItemsStartIndex = startIndex;

                foreach (var port in uniquePorts)
                {
                    if (!string.IsNullOrWhiteSpace(port.S1) &&
                        !PortList.Any(p => !string.IsNullOrWhiteSpace(p.PortCode) &&
                                        string.Equals(p.PortCode.Trim(), port.S1.Trim(), StringComparison.Ordinal)))
                    {
                        // Reuses the blank row at startIndex when one exists; otherwise it appends
                        // a row numbered Count + 1.
                        if (startIndex < PortList.Count)
                        {
                            PortList[startIndex].PortCode = port.S1;
                        }
                        else
                        {
                            PortList.Add(new PortItem
                            {
                                SNo = PortList.Count + 1,
                                PortCode = port.S1
                            });
                        }
                        startIndex++;
                    }
                }

                DataLoaded?.Invoke(this, EventArgs.Empty);
            }
            catch (Exception ex)
            {
                PopupService.Instance.ShowError("Error", $"Error loading port codes: {ex.Message}");
            }
        }

        /// <summary>
        /// Validation shows its own message and stops the save. A save error, including a service
        /// failure rethrown as an exception, is shown and keeps the form open. Only success shows
        /// the confirmation and then raises RequestClose.
        /// </summary>
        private void executeSave(object obj)
        {
            if (!validateForm())
            {
                return;
            }

            try
            {
                if (FormType == MasterFormType.Transporter)
                {
                    saveTransporterDetails();
                    PopupService.Instance.ShowSuccess("Success", "Transporter Details saved successfully.");
                }
                else
                {
                    savePortDetails();
                    PopupService.Instance.ShowSuccess("Success", "Port Address Details saved successfully.");
                }

                RequestClose?.Invoke(this, EventArgs.Empty);
            }
            catch (Exception ex)
            {
                string itemType = FormType == MasterFormType.Transporter ? "transporter" : "port";
                PopupService.Instance.ShowError("Error", $"Error saving {itemType} details: {ex.Message}");
            }
        }

        private bool validateForm()
        {
            if (FormType == MasterFormType.Transporter)
            {
                return validateTransporterForm();
            }
            else
            {
                return validatePortForm();
            }
        }

        /// <summary>
        /// Checks the transporter rows in two passes and stops at the first problem, reporting it
        /// by Sr. No.
        /// </summary>
        private bool validateTransporterForm()
        {
            bool foundValidRecord = false;

            // The backward pass allows blank rows only after the last filled row. For example,
            // with rows 1 and 2 filled, row 3 blank and row 4 filled, row 4 sets the flag and row
            // 3 is then reported as blank.
            for (int i = TransporterList.Count - 1; i >= 0; i--)
            {
                var item = TransporterList[i];
                if (string.IsNullOrWhiteSpace(item.TransporterName))
                {
                    if (foundValidRecord)
                    {
                        PopupService.Instance.FieldInvalidMsg($"Transporter name is blank at Sr. No. {item.SNo}.", "Invalid Data !!");
                        return false;
                    }
                }
                else
                {
                    foundValidRecord = true;
                }
            }

            // Rows where both name and GSTIN are blank are skipped. A row with only a GSTIN still
            // goes to ValidateTransporterEntry. The dictionary keeps the first Sr. No. seen for
            // each trimmed name, ignoring case, so a duplicate message names both rows.
            var nameToSNo = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
            foreach (var item in TransporterList)
            {
                if (string.IsNullOrWhiteSpace(item.TransporterName) && string.IsNullOrWhiteSpace(item.GSTINID))
                {
                    continue;
                }

                string errMsg = "";
                if (!_transporterService.ValidateTransporterEntry(item.TransporterName, item.GSTINID, ref errMsg))
                {
                    PopupService.Instance.FieldInvalidMsg($"{errMsg} at Sr. No. {item.SNo}.", "Invalid Data !!");
                    return false;
                }

                if (!string.IsNullOrWhiteSpace(item.TransporterName))
                {
                    string trimmedName = item.TransporterName.Trim();
                    if (nameToSNo.ContainsKey(trimmedName))
                    {
                        PopupService.Instance.FieldInvalidMsg($"Duplicate Transporter name found at Sr. No. {nameToSNo[trimmedName]} and Sr. No. {item.SNo}.", "Invalid Data !!");
                        return false;
                    }
                    nameToSNo[trimmedName] = item.SNo;
                }

                // The GSTIN is checked only after the entry and duplicate checks pass for the same
                // row.
                if (!_transporterService.ValidateGSTIN(item.GSTINID, ref errMsg))
                {
                    PopupService.Instance.FieldInvalidMsg($"{errMsg} at Sr. No. {item.SNo}.", "Invalid Data !!");
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Follows the transporter rules, except that rows are skipped when both the port code and
        /// Address1 are blank. Duplicate codes are compared after trimming, with case taken into
        /// account.
        /// </summary>
        private bool validatePortForm()
        {
            bool foundValidRecord = false;

            for (int i = PortList.Count - 1; i >= 0; i--)
            {
                var item = PortList[i];
                if (string.IsNullOrWhiteSpace(item.PortCode))
                {
                    if (foundValidRecord)
                    {
                        PopupService.Instance.FieldInvalidMsg($"Port Code is blank at Sr. No. {item.SNo}.", "Invalid Data !!");
                        return false;
                    }
                }
                else
                {
                    foundValidRecord = true;
                }
            }

            // Keeps the first Sr. No. for each trimmed code so the duplicate message can name both
            // rows.
            var codeToSNo = new Dictionary<string, int>(StringComparer.Ordinal);
            foreach (var item in PortList)
            {
                if (string.IsNullOrWhiteSpace(item.PortCode) && string.IsNullOrWhiteSpace(item.Address1))
                {
                    continue;
                }

                string errMsg = "";
                if (!_transporterService.ValidatePortEntry(item.PortCode, item.Address1, ref errMsg))
                {
                    PopupService.Instance.FieldInvalidMsg($"{errMsg} at Sr. No. {item.SNo}.", "Invalid Data !!");
                    return false;
                }

                if (!string.IsNullOrWhiteSpace(item.PortCode))
                {
                    string trimmedCode = item.PortCode.Trim();
                    if (codeToSNo.ContainsKey(trimmedCode))
                    {
                        PopupService.Instance.FieldInvalidMsg($"Duplicate Port Code found at Sr. No. {codeToSNo[trimmedCode]} and Sr. No. {item.SNo}.", "Invalid Data !!");
                        return false;
                    }
                    codeToSNo[trimmedCode] = item.SNo;
                }
            }

            // Pincode checks run only when one of the two CompSettings flags is set and Country
            // equals 1, and only for rows that have a port code.
            string errorMsg = "";
            if (CompSettings.EWayBillReqd || CompSettings.EInvoiceReq)
            {
                if (CompSettings.Country == 1)
                {
                    foreach (var item in PortList)
                    {
                        if (!string.IsNullOrWhiteSpace(item.PortCode))
                        {
                            if (string.IsNullOrWhiteSpace(item.Pincode))
                            {
                                // A blank pincode asks the user. Yes moves on to the next row, and
                                // No aborts validation with no further message.
                                if (PopupService.Instance.AskYesNo($"Pin Code is blank at Sr. No. {item.SNo}. Would you like to Continue?", "Warning !"))
                                {
                                    continue;
                                }
                                return false;
                            }

                            // A non-blank pincode must pass the service check, which supplies the
                            // error text.
                            if (!_transporterService.ValidatePincode(item.Pincode, ref errorMsg))
                            {
                                PopupService.Instance.FieldInvalidMsg($"{errorMsg} at Sr. No. {item.SNo}.", "Invalid Data !!");
                                return false;
                            }
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Sends only rows with a non-blank name, each with trimmed strings. Because validation
        /// forbids blank rows before filled ones, the saved SNo values normally run from 1 without
        /// gaps.
        /// </summary>
        private void saveTransporterDetails()
        {
            List<GeneralDTO> dtoList = new List<GeneralDTO>();

            foreach (var item in TransporterList)
            {
                if (string.IsNullOrWhiteSpace(item.TransporterName))
                {
                    continue;
                }

                // The state code comes from looking up the State text in the state master, not
                // from the row's StateCode property. A blank State gives 0.
                int stateCode = 0;
                if (!string.IsNullOrWhiteSpace(item.State))
                {
                    bool status = false;
                    stateCode = MasterHelper.masterName2CodeIfExist(item.State, MasterConstants.STATE_MAST, ref status);
                }

                GeneralDTO dto = new GeneralDTO
                {
                    I1 = (short)item.SNo,
                    S10 = item.TransporterName?.Trim() ?? "",
                    S11 = item.GSTINID?.Trim() ?? "",
                    S1 = item.Address1?.Trim() ?? "",
                    S2 = item.Address2?.Trim() ?? "",
                    S3 = item.Place?.Trim() ?? "",
                    S4 = item.Pincode?.Trim() ?? "",
                    L1 = stateCode,
                    S5 = item.MobileNo?.Trim() ?? "",
                    S6 = item.EmailID?.Trim() ?? ""
                };

                dtoList.Add(dto);
            }

            string errorMsg = "";
            // A false result is rethrown with the service's message, so executeSave reports it and
            // the form stays open.
            if (!_transporterService.SaveTransporters(dtoList, ref errorMsg))
            {
                throw new Exception(errorMsg);
            }
        }

        /// <summary>
        /// Uses the same DTO layout that loadPortDataFromDB reads: S1 is the port code, S2 to S5
        /// hold the address, place and pincode, and L1 is the state code.
        /// </summary>
        private void savePortDetails()
        {
            List<GeneralDTO> dtoList = new List<GeneralDTO>();

            foreach (var item in PortList)
            {
                if (string.IsNullOrWhiteSpace(item.PortCode))
                {
                    continue;
                }

                // As for transporters, the code is looked up from the State name, and a blank name
                // gives 0.
                int stateCode = 0;
                if (!string.IsNullOrWhiteSpace(item.State))
                {
                    bool status = false;
                    stateCode = MasterHelper.masterName2CodeIfExist(item.State, MasterConstants.STATE_MAST, ref status);
                }

                GeneralDTO dto = new GeneralDTO
                {
                    I1 = (short)item.SNo,
                    S1 = item.PortCode?.Trim() ?? "",
                    S2 = item.Address1?.Trim() ?? "",
                    S3 = item.Address2?.Trim() ?? "",
                    S4 = item.Place?.Trim() ?? "",
                    S5 = item.Pincode?.Trim() ?? "",
                    L1 = stateCode
                };

                dtoList.Add(dto);
            }

            string errorMsg = "";
            // A false result is rethrown so that executeSave shows the error.
            if (!_transporterService.SavePortDetails(dtoList, ref errorMsg))
            {
                throw new Exception(errorMsg);
            }
        }

        /// <summary>
        /// The page is assigned before the open flag is set, so the popup already has content when
        /// it opens.
        /// </summary>
        public void OpenShortMasterPopup(object page)
        {
            CurrentPopupPage = page;
            IsShortMasterPopupOpen = true;
        }

        /// <summary>
        /// The popup is closed before its page is cleared, so open content never becomes null.
        /// </summary>
        public void CloseShortMasterPopup()
        {
            IsShortMasterPopupOpen = false;
            CurrentPopupPage = null;
        }
    }

    /// <summary>
    /// One grid row for the transporter form. Each setter raises PropertyChanged with an explicit
    /// name, so edits in the grid and writes made by the merge both reach the view.
    /// </summary>
    public class TransporterItem : INotifyPropertyChanged
    {
        private int _sNo;
        private string _transporterName;
        private string _gstinID;
        private string _address1;
        private string _address2;
        private string _place;
        private string _pincode;
        private int _stateCode;
        private string _state;
        private string _mobileNo;
        private string _emailID;

        public event PropertyChangedEventHandler PropertyChanged;

        protected void onPropertyChanged([CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        public int SNo
        {
            get { return _sNo; }
            set { _sNo = value; onPropertyChanged("SNo"); }
        }

        public string TransporterName
        {
            get { return _transporterName; }
            set { _transporterName = value; onPropertyChanged("TransporterName"); }
        }

        /// <summary>
        /// Stored in upper case using the current culture. Null stays null.
        /// </summary>
        public string GSTINID
        {
            get { return _gstinID; }
            set { _gstinID = value?.ToUpper(); onPropertyChanged("GSTINID"); }
        }

        public string Address1
        {
            get { return _address1; }
            set { _address1 = value; onPropertyChanged("Address1"); }
        }

        public string Address2
        {
            get { return _address2; }
            set { _address2 = value; onPropertyChanged("Address2"); }
        }

        public string Place
        {
            get { return _place; }
            set { _place = value; onPropertyChanged("Place"); }
        }

        public string Pincode
        {
            get { return _pincode; }
            set { _pincode = value; onPropertyChanged("Pincode"); }
        }

        /// <summary>
        /// Filled during load, but save ignores it and derives the code from State.
        /// </summary>
        public int StateCode
        {
            get { return _stateCode; }
            set { _stateCode = value; onPropertyChanged("StateCode"); }
        }

        public string State
        {
            get { return _state; }
            set { _state = value; onPropertyChanged("State"); }
        }

        public string MobileNo
        {
            get { return _mobileNo; }
            set { _mobileNo = value; onPropertyChanged("MobileNo"); }
        }

        /// <summary>
        /// Stored in lower case using the current culture. Null stays null.
        /// </summary>
        public string EmailID
        {
            get { return _emailID; }
            set { _emailID = value?.ToLower(); onPropertyChanged("EmailID"); }
        }
    }

    /// <summary>
    /// One grid row for the port form. Unlike TransporterItem, it does not change the case of any
    /// field, so port codes keep the case they were entered in.
    /// </summary>
    public class PortItem : INotifyPropertyChanged
    {
        private int _sNo;
        private string _portCode;
        private string _address1;
        private string _address2;
        private string _place;
        private string _pincode;
        private int _stateCode;
        private string _state;

        public event PropertyChangedEventHandler PropertyChanged;

        protected void onPropertyChanged([CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        public int SNo
        {
            get { return _sNo; }
            set { _sNo = value; onPropertyChanged("SNo"); }
        }

        /// <summary>
        /// Validation and the load merge compare this value with case taken into account, after
        /// trimming.
        /// </summary>
        public string PortCode
        {
            get { return _portCode; }
            set { _portCode = value; onPropertyChanged("PortCode"); }
        }

        public string Address1
        {
            get { return _address1; }
            set { _address1 = value; onPropertyChanged("Address1"); }
        }

        public string Address2
        {
            get { return _address2; }
            set { _address2 = value; onPropertyChanged("Address2"); }
        }

        public string Place
        {
            get { return _place; }
            set { _place = value; onPropertyChanged("Place"); }
        }

        public string Pincode
        {
            get { return _pincode; }
            set { _pincode = value; onPropertyChanged("Pincode"); }
        }

        public int StateCode
        {
            get { return _stateCode; }
            set { _stateCode = value; onPropertyChanged("StateCode"); }
        }

        public string State
        {
            get { return _state; }
            set { _state = value; onPropertyChanged("State"); }
        }
    }
}
