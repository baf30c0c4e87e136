/*
 * Imports cloud-synced masters and vouchers into the local books and shows them in two grids for
 * review. Reload pulls the pending records through OtherServicesExt, parses each JSON record into
 * a positional row in m_MastCol or m_VchCol, and builds one grid item per row, so grid index k and
 * row index k always describe the same record. Save first runs SaveRec1Async for masters and then
 * SaveRecAsync for vouchers. Each loop saves the head row, removes it from both lists, and repeats
 * until it reaches an unticked row or a failure. OpenMast and OpenVch instead hand one row to an
 * edit form through events. Their completion paths remove that row and report status to the cloud
 * services.
 */
using Controller.BusyObjects;
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Presentation.Services;
using Controller.Services;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows.Input;


namespace Presentation.ViewModels
{
    /// <summary>
    /// View model bound by the import screen. The view listens to the Request* and Processing*
    /// events to open forms, close the screen and show progress, because this class never touches
    /// the view directly.
    /// </summary>
    public class ImportVchFromCloudSyncViewModel : INotifyPropertyChanged
    {
        #region "Declarations"
        // Properties for the display values
        private string bdepIdValue;
        private string uidValue;
        /// <summary>
        /// Backs CanSaveEnabled, which is also the SaveCommand's can-execute result, so it gates
        /// whether Save runs at all.
        /// </summary>
        private bool canSave;
        private bool selectAllChecked;

        // PopUp
        private bool isPopupOpen;
        private object currentPopupPage;

        // Declaration - Processing
        private bool m_Processing; // Used to process the save operation
        /// <summary>
        /// Every load, status update and cloud call in this class goes through this single
        /// instance, created in the constructor.
        /// </summary>
        private readonly Controller.Services.OtherServicesExt _otherServicesExt;

        // Loaded data
        private List<List<object>> m_VchCol = new List<List<object>>();
        /// <summary>
        /// Scratch row that is refilled for each parsed record. Every finished row is stored as a
        /// copy, so reusing or replacing this list never changes rows already added to m_VchCol.
        /// </summary>
        private List<object> m_VchDataCol = new List<object>();
        /// <summary>
        /// Each master row holds six slots in a fixed order: [0] master type as int, [1] master
        /// name, [2] user name, [3] master JSON text, [4] AutoCode as long, [5] MasterCode as
        /// string. The save loop and OpenMast read these slots by number, so the order must match
        /// Reload.
        /// </summary>
        private List<List<object>> m_MastCol = new List<List<object>>();
        private List<object> m_MastDataCol = new List<object>();
        private string m_UID = "";
        private string m_ServiceURL = "";
        private string m_VchJSONStr = "";
        #endregion

        #region "Events"

        /// <summary>
        /// Raised by the top bar's back button. The owner is expected to close the screen.
        /// </summary>
        public event EventHandler RequestClose;
        public event EventHandler DataLoaded;
        /// <summary>
        /// ProcessingStarted and ProcessingCompleted bracket each save loop; every run of
        /// SaveRec1Async or SaveRecAsync that starts processing raises both, aborted or not.
        /// </summary>
        public event EventHandler ProcessingStarted;
        public event EventHandler ProcessingCompleted;
        /// <summary>
        /// The owner opens the account or item form with these args; once that form saves, it
        /// should call HandleCloudSyncMasterSaved with the same AutoCode, MasterCode and
        /// SelectedIndex.
        /// </summary>
        public event EventHandler<CloudSyncMasterEventArgs> RequestOpenAccountForm;
        public event EventHandler<CloudSyncMasterEventArgs> RequestOpenItemForm;
        /// <summary>
        /// The args carry an OnCompleted callback that the voucher form must invoke with the saved
        /// voucher code; the callback then removes the row and updates the cloud status.
        /// </summary>
        public event EventHandler<CloudSyncVoucherEventArgs> RequestOpenVoucherForm;
        #endregion

        #region "Properties"
        public string BDEPIDValue
        {
            get => bdepIdValue;
            set { SetProperty(ref bdepIdValue, value); }
        }

        public string UIDValue
        {
            get => uidValue;
            set { SetProperty(ref uidValue, value); }
        }

        public bool CanSaveEnabled
        {
            get => canSave;
            set { SetProperty(ref canSave, value); }
        }

        /// <summary>
        /// Ticking or unticking this box applies the value to every row. SetProperty returns false
        /// when the value is unchanged, so setting the same value twice does not rerun
        /// SelectAllItems.
        /// </summary>
        public bool SelectAllChecked
        {
            get => selectAllChecked;
            set
            {
                if (SetProperty(ref selectAllChecked, value))
                {
                    SelectAllItems(value);
                }
            }
        }

        /// <summary>
        /// m_UID is the sync session id that is sent to the status and cloud calls as
        /// Convert.ToInt64(m_UID), so it must hold digits before any save or open. The setter also
        /// copies it into UIDValue for display.
        /// </summary>
        public string UID {
            set
            {
                m_UID = value;
                UIDValue = value;
            }
            get
            {
                return m_UID;
            }
                
        }

        public string ServiceURL { 
            set { m_ServiceURL = value; }
            get { return m_ServiceURL; }
        }

        public string VchJSONStr { 
            set { m_VchJSONStr = value; }
            get { return m_VchJSONStr; }
        }

        /// <summary>
        /// Clearing this flag from outside while a save loop runs makes the loop stop before it
        /// takes the next row; the row already in progress still finishes.
        /// </summary>
        public bool Processing { 
            set { m_Processing = value; }
            get { return m_Processing; }
        }

        // Properties - Table Data
        public ObservableCollection<MasterImportItem> MasterItems { get; set; }
        /// <summary>
        /// Grid rows whose order mirrors m_VchCol; MasterItems likewise mirrors m_MastCol. Each
        /// save loop reads IsSelected from index 0 and removes index 0 from both the grid and the
        /// row list together.
        /// </summary>
        public ObservableCollection<TransactionImportItem> TransactionItems { get; set; }

        // children view model
        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

        // Commands
        public Commands.RelayCommand ReloadCommand { get; }
        public Commands.RelayCommand RefreshCommand { get; }
        public Commands.RelayCommand SaveCommand { get; }

        /// <summary>
        /// Returns the live list rather than a copy. Each voucher row holds: [0] date, [1] voucher
        /// type int, [2] voucher number, [3] first party name, [4] total as double, [5] user name,
        /// [6] voucher JSON, [7] AutoCode long, [8] AutoVchNo long, [9] series name, [10] broker
        /// name, [11] cancelled flag, [12] narration, [13] e-invoice/e-way status text.
        /// </summary>
        public List<List<object>> VchCol
        {
            get
            {
                return m_VchCol;
            }
        }

        /// <summary>
        /// Returns the live master row list, so any change a caller makes here also shifts the
        /// index pairing with MasterItems.
        /// </summary>
        public List<List<object>> MastCol
        {
            get
            {
                return m_MastCol;
            }
        }

        // used to Populate PopUp 
        public bool IsPopupOpen
        {
            get => isPopupOpen;
            set { SetProperty(ref isPopupOpen, value); }
        }

        public object CurrentPopupPage
        {
            get => currentPopupPage;
            set { SetProperty(ref currentPopupPage, value); }
        }

        /// <summary>
        /// Closing clears the page after hiding it, and OpenPopup sets the page before showing it,
        /// so the bound popup never shows with a stale or empty page.
        /// </summary>
        public void ClosePopup()
        {
            IsPopupOpen = false;
            CurrentPopupPage = null;
        }

        public void OpenPopup(object page)
        {
            CurrentPopupPage = page;
            IsPopupOpen = true;
        }
        #endregion

        #region "Constructor"
        /// <summary>
        /// Builds the top bar and the commands only. No data loads until ReloadCommand runs, so the
        /// grids start empty and Save starts disabled.
        /// </summary>
        public ImportVchFromCloudSyncViewModel()
        {
            _otherServicesExt = new OtherServicesExt();
            // Falls back to the literal "Not Set" when no BdepID is configured, so the label never
            // binds to null.
            BDEPIDValue = CompSettings.BdepID ?? "Not Set";
            UIDValue = "";
            MasterItems = new ObservableCollection<MasterImportItem>();
            TransactionItems = new ObservableCollection<TransactionImportItem>();
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText = "Import Vouchers From Cloud Sync",
                    UsedForListing = false,  // hides the listing buttons
                    StarSource = Helpers.ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = Helpers.ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = Helpers.ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new Commands.RelayCommand(BackCommandExecute),
                }
            };
            // Initialize commands
            ReloadCommand = new Commands.RelayCommand(_ => Reload(), _ => CanReload());
            RefreshCommand = new Commands.RelayCommand(_ => Refresh(), _ => CanRefresh());
            SaveCommand = new Commands.RelayCommand(_ => Save(), _ => CanSaveExecute());
            CanSaveEnabled = false;
            // Writes the backing field rather than the property so the constructor neither raises
            // PropertyChanged nor runs SelectAllItems on the empty collections.
            selectAllChecked = true;
        }

        private void BackCommandExecute(object obj)
        {
            RequestClose?.Invoke(this, EventArgs.Empty);
        }

        // Check Method
        private bool CanReload() => true;
        private bool CanRefresh() => true;
        #endregion

        #region "Normal Methods"
        /// <summary>
        /// Only raises DataLoaded so the view can redraw; it refetches nothing, unlike Reload.
        /// </summary>
        private void Refresh()
        {
            DataLoaded?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Sets every row's IsSelected and then derives CanSaveEnabled: ticking enables Save when
        /// either grid has at least one row, and unticking always disables it. For example, with 0
        /// masters and 3 vouchers, ticking gives CanSaveEnabled = true.
        /// </summary>
        private void SelectAllItems(bool isChecked)
        {
            // Rows are ticked from top to bottom and unticked from bottom to top, so the view's
            // check that ticked rows form a block from the top never finds a gap and asks.
            // Update all master items
            for (int k = 0; k < MasterItems.Count; k++)
            {
                MasterItems[isChecked ? k : MasterItems.Count - 1 - k].IsSelected = isChecked;
            }

            // Update all transaction items
            for (int k = 0; k < TransactionItems.Count; k++)
            {
                TransactionItems[isChecked ? k : TransactionItems.Count - 1 - k].IsSelected = isChecked;
            }

            // Update CanSave state when all items are checked
            if (isChecked)
            {
                // The master and transaction branches give the same result; together they mean
                // "any row at all", and with both grids empty Save stays off.
                if(MasterItems.Count > 0)
                {
                    CanSaveEnabled = true;
                }
                else if(TransactionItems.Count > 0)
                {
                    CanSaveEnabled = true;
                }
                else
                {
                    CanSaveEnabled = false;
                }
            }
            else
            {
                CanSaveEnabled = false;
            }
        }

        /// <summary>
        /// Rebuilds all state from scratch: it clears the row lists and grids, loads masters and
        /// then vouchers, turns each JSON record into a row, and then builds ticked grid items
        /// numbered from 1. A record that fails to parse is reported and skipped in both the row
        /// list and the grid, so the two stay aligned.
        /// </summary>
        private void Reload()
        {
            // Clear existing data
            m_VchDataCol.Clear();
            // All six collections must be cleared together. If the grids were cleared but not the
            // row lists, saving would pair grid rows with the wrong records.
            m_MastDataCol.Clear();
            m_VchCol.Clear();
            m_MastCol.Clear();
            MasterItems.Clear();
            TransactionItems.Clear();

            string errStr = "";
            List<string> loadedMasterDetailsRecords = null;
            List<string> loadedVchDetailsRecords = null;

            try
            {
                // A call that returns false skips the master block without any message. errStr is
                // shared with the voucher call below, so the second call sees any text left by the
                // first.
                if (_otherServicesExt.LoadMobileAppVchEntries(ref loadedMasterDetailsRecords, 2, ref errStr))
                {
                    // The try is per record, so one bad record shows an error and the loop moves
                    // on to the next index.
                    for (int i = 0; i < loadedMasterDetailsRecords.Count; i++)
                    {
                        try
                        {

                            JObject jsonObj = JObject.Parse(loadedMasterDetailsRecords[i]);

                            // A new list for each record, filled and then copied into m_MastCol.
                            // Any exception thrown after this point but before the copy drops the
                            // whole record.
                            m_MastDataCol = new List<object>();

                            // MasterJson is itself a JSON string inside the record. It is parsed
                            // again so that slot 3 stores normalised JSON text. A missing key
                            // throws here and the record is skipped.
                            JObject vchObj = JObject.Parse(jsonObj["MasterJson"].ToString());

                            m_MastDataCol.Add(Convert.ToInt32(jsonObj["MasterType"]));
                            m_MastDataCol.Add(jsonObj["MasterName"].ToString());
                            m_MastDataCol.Add(jsonObj["UserName"].ToString());
                            m_MastDataCol.Add(vchObj.ToString());
                            m_MastDataCol.Add(Convert.ToInt64(jsonObj["AutoCode"]));
                            m_MastDataCol.Add(jsonObj["MasterCode"].ToString());
                            
                            // Stored as a copy so that later reuse of the scratch list cannot
                            // change a saved row.
                            m_MastCol.Add(new List<object>(m_MastDataCol));
                        }
                        catch (Exception ex)
                        {
                            // Shown for every bad record, so N bad records open N error popups in
                            // turn.
                            PopupService.Instance.ShowError("JSON Parse Error",
                                $"Error parsing master JSON at index {i}: {ex.Message}");
                        }
                    }
                }

                // Vouchers load only after the master pass. A failure in the master pass that is
                // not caught per record goes to the outer catch and skips the vouchers too.
                if (_otherServicesExt.LoadMobileAppVchEntries(ref loadedVchDetailsRecords, 1, ref errStr))
                {
                    for (int i = 0; i < loadedVchDetailsRecords.Count; i++)
                    {
                        try
                        {
                            JObject jsonObj = JObject.Parse(loadedVchDetailsRecords[i]);

                            m_VchDataCol = new List<object>();

                            JObject vchObj = JObject.Parse(jsonObj["VchDataJson"].ToString());

                            // VchDate is read through BusyObj.fi1.GetDateFromUnivFormatDateStr and
                            // unboxed to DateTime. A null result throws and the record is skipped.
                            m_VchDataCol.Add((DateTime)BusyObj.fi1.GetDateFromUnivFormatDateStr(vchObj["VchDate"].ToString()));
                            m_VchDataCol.Add(Convert.ToInt32(vchObj["VchType"]));
                            m_VchDataCol.Add(vchObj["VchNo"].ToString());
                            m_VchDataCol.Add(vchObj["MasterName1"].ToString());
                            m_VchDataCol.Add(Convert.ToDouble(vchObj["TotalAmt"]));
                            m_VchDataCol.Add(jsonObj["UserName"].ToString());
                            m_VchDataCol.Add(vchObj.ToString());
                            m_VchDataCol.Add(Convert.ToInt64(jsonObj["AutoCode"]));
                            m_VchDataCol.Add(Convert.ToInt64(jsonObj["AutoVchNo"]));
                            string VchSeriesName = ""; 
                            // A non-empty series code takes precedence, and the name is looked up
                            // from that code. Without a code, the record's own VchSeriesName is
                            // used, or "" when that is absent too.
                            if (vchObj["VchSeriesCode"] != null && vchObj["VchSeriesCode"].ToString() != "")
                            {
                                VchSeriesName = MasterHelper.MasterName2Series((string)BusyObj.ms.MasterCode2Name(vchObj["VchSeriesCode"].ToString()));
                            }
                            else
                            {
                                VchSeriesName = vchObj["VchSeriesName"]?.ToString() ?? "";
                            }
                            m_VchDataCol.Add(VchSeriesName);
                            
                            string BrokerName = "";
                            if(vchObj["BrokerName"] != null)
                            {
                                BrokerName = vchObj["BrokerName"].ToString();
                            }
                            m_VchDataCol.Add(BrokerName);

                            // Add cancelled voucher flag
                            bool IsCancelled = vchObj["CancelledVoucher"] != null && vchObj["CancelledVoucher"].ToObject<bool>();
                            // CancelledVoucher counts only when the key is present and converts to
                            // true. Slot 11 later zeroes the grid Amount for cancelled rows.
                            m_VchDataCol.Add(IsCancelled);
                            // Add Narration
                            string Narration = vchObj["VchOtherInfo"]?["Narration1"]?.ToString() ?? "";
                            // Narration1 sits inside VchOtherInfo. A missing object or key yields
                            // "" rather than throwing.
                            m_VchDataCol.Add(Narration);

                            // Add E-Invoice & E-Way Bill Status
                            string EInvEWayStatus = "";
                            // The status text needs both EInvAckNo on the voucher and Form31NO
                            // inside VchOtherInfo to be present as keys. If either key is missing,
                            // the text stays "" even when the other holds a number.
                            JObject VchOtherInfo = vchObj["VchOtherInfo"] as JObject;
                            if (vchObj["EInvAckNo"] != null)
                            {
                                if (VchOtherInfo?["Form31NO"] != null)
                                {
                                    string einvAckNo = vchObj["EInvAckNo"].ToString();
                                    string ewbNo = VchOtherInfo["Form31NO"].ToString();

                                    // With both keys present, non-empty values pick the text. For
                                    // example, ack "A1" and Form31NO "" give "E-Invoice
                                    // Generated", and two empty values give "".
                                    if (!string.IsNullOrEmpty(einvAckNo) && !string.IsNullOrEmpty(ewbNo))
                                    {
                                        EInvEWayStatus = "E-Invoice & E-Way Bill Generated";
                                    }
                                    else if (!string.IsNullOrEmpty(einvAckNo))
                                    {
                                        EInvEWayStatus = "E-Invoice Generated";
                                    }
                                    else if (!string.IsNullOrEmpty(ewbNo))
                                    {
                                        EInvEWayStatus = "E-Way Bill Generated";
                                    }
                                }
                            }
                            m_VchDataCol.Add(EInvEWayStatus);

                            // This is slot 13, the last one; the grid builder below reads slots 0
                            // to 13 by number.
                            m_VchCol.Add(new List<object>(m_VchDataCol));
                        }
                        catch (Exception ex)
                        {
                            PopupService.Instance.ShowError("JSON Parse Error",
                                $"Error parsing voucher JSON at index {i}: {ex.Message}");
                        }
                    }
                }


                // Grid rows are built from the parsed rows and not from the raw records, so a
                // skipped record leaves no gap, and SerialNumber runs 1, 2, 3 over the kept rows.
                for (int i = 0; i < m_MastCol.Count; i++)
                {
                    MasterImportItem item;

                    // Every row starts ticked, which matches the select-all box starting checked
                    // in the constructor.
                    item = new MasterImportItem
                    {
                        IsSelected = true,
                        SerialNumber = i + 1,
                        MasterType = (string)BusyObj.os.MasterType2Name((int)m_MastCol[i][0]),
                        MasterName = m_MastCol[i][1].ToString(),
                        MobileAppUser = m_MastCol[i][2].ToString()
                    };

                    MasterItems.Add(item);
                }

                // Built in m_VchCol order, so TransactionItems[k] always describes m_VchCol[k].
                for (int i = 0; i < m_VchCol.Count; i++)
                {

                    TransactionImportItem item;

                    // Amount shows 0 for a cancelled row, whatever TotalAmt held. For example, a
                    // cancelled voucher with TotalAmt 1500 shows 0 in the grid, while slot 4 still
                    // keeps 1500.
                    item = new TransactionImportItem
                    {
                        IsSelected = true,
                        SerialNumber = i + 1,
                        IsCancelled = (bool)m_VchCol[i][11],
                        VchSeries = m_VchCol[i][9].ToString(),
                        Date = (DateTime)m_VchCol[i][0],
                        Type = MasterHelper.VchType2ShortName((int)m_VchCol[i][1]),
                        VchNo = m_VchCol[i][2].ToString(),
                        PartyName = m_VchCol[i][3].ToString(),
                        Amount = ((bool)m_VchCol[i][11]==true) ? 0 : (double)m_VchCol[i][4],
                        AppUser = m_VchCol[i][5].ToString(),
                        Narration = m_VchCol[i][12].ToString(),
                        BrokerName = m_VchCol[i][10].ToString(),
                        EInvEWayStatus = m_VchCol[i][13].ToString(),
                    };

                    TransactionItems.Add(item);
                }
                // Enabled even when both lists came back empty. SaveRec1Async and SaveRecAsync
                // each return at once in that case.
                CanSaveEnabled = true;

                DataLoaded?.Invoke(this, EventArgs.Empty);
            }
            catch (Exception ex)
            {
                // Catches failures from the load calls and the grid-building loops. Rows already
                // added before the failure stay in the grids, and DataLoaded is not raised.
                PopupService.Instance.ShowError("Cannot Proceed!", 
                    ex.Message);
            }
        }

        /// <summary>
        /// The command system calls this to decide whether Save can run, so any change to
        /// CanSaveEnabled enables or disables the command.
        /// </summary>
        private bool CanSaveExecute()
        {
            return CanSaveEnabled;
        }

        /// <summary>
        /// The freeze settings are reloaded before any row is checked, so that SaveRecAsync's
        /// IsDateFrozen test uses current settings.
        /// </summary>
        private async void Save()
        {
                
            FreezingService.ReloadFreezeConfig();

            // Masters are saved before vouchers and awaited one after the other, so vouchers whose
            // party or item comes from a master in the same batch find that master already
            // present.
            await SaveRec1Async();
            await SaveRecAsync();
        }

        /// <summary>
        /// Saves ticked master rows from the top. Each pass takes row 0 and saves its JSON. After
        /// the local status update succeeds, it removes row 0 from both lists. The first failure
        /// shows an error, sends a status 3 report and stops; the rows still unsaved stay in the
        /// grid.
        /// </summary>
        private async Task SaveRec1Async()
        {
            // With no master rows, this returns before raising ProcessingStarted, so the view sees
            // no start or completion events for masters.
            if (m_MastCol.Count == 0)
            {
                return;
            }

            // sc is never changed here, so every report and cleanup call in this method receives
            // 0.
            long sc = 0;
            string g1, errStr = "";
            int vchType;
            string bdepId;
            string jsonStr;
            long autocode;
            bool processAborted;

            processAborted = false;

            // Process Save
            m_Processing = true;

            // Raised after m_Processing is set, so a handler that clears Processing stops the loop
            // before the first row.
            ProcessingStarted?.Invoke(this, EventArgs.Empty);

            // Counts passes, including the pass that stops the loop. i - 1 is therefore the number
            // of rows saved before a break. For example, if the third row fails to save, i is 3
            // and the report says 2 rows were saved.
            int i = 0;

            // Continue while master data exists
            while (m_MastCol.Count > 0)
            {
                // Incremented before the checks, so a pass that breaks on a cleared flag or an
                // unticked row still counts.
                i++;
                if (!m_Processing)
                {
                    break;
                }

                // Guards against the grid having been emptied separately from m_MastCol, since the
                // next check reads MasterItems[0].
                if (MasterItems.Count == 0)
                {
                    break;
                }

                if (!MasterItems[0].IsSelected)
                {
                    // The ticked rows are a block from the top (the view keeps them so), so an
                    // unticked row ends the run; on the first pass nothing was saved to report.
                    processAborted = i == 1;
                    break;
                }

                // Get the Detail JSON
                vchType = Convert.ToInt16(m_MastCol[0][0]);
                // This passes the user name from slot 2 on as bdepId to the save wrapper.
                bdepId = m_MastCol[0][2].ToString();
                jsonStr = m_MastCol[0][3].ToString();
                // AutoCode is stored as long but narrowed with Convert.ToInt32, so a value outside
                // the int range throws OverflowException, and nothing in this method catches it.
                autocode = Convert.ToInt32(m_MastCol[0][4]);
                // Slot 5 holds MasterCode as text, and Convert.ToInt32 requires it to be numeric.
                // The same value goes to the wrapper in two argument positions.
                long compCode = Convert.ToInt32(m_MastCol[0][5]);

                bool suppressAlert = false;

                bool accountOpened = true;

                if (ValidMastEntry(vchType))
                {
                    // attempts to save using JSON data
                    g1 = "";

                    long dummy1MAutoCode = 0;

                    // g1 returns the wrapper's message, which is used in the error text below and
                    // stored with the local status update on success.
                    if ((bool)BusyObj.cProcess.SaveMastFromJsonWrapper(vchType, jsonStr ?? "", ref g1, compCode, dummy1MAutoCode, false, bdepId ?? "", suppressAlert, accountOpened, autocode, compCode, ref errStr))
                    {
                        // The row is removed only after the local status update succeeds. A master
                        // that saved but whose status update failed stays in the grid.
                        if (_otherServicesExt.UpdateDownloadStatusInBusy(autocode, 1, 2, g1, errStr))
                        {

                            // remove first item
                            MasterItems.RemoveAt(0);

                            // remove first item from master arraylist
                            m_MastCol.RemoveAt(0);
                        }
                        else
                        {
                            // This is reported with i rather than i - 1, because the current row
                            // was already saved before its status update failed.
                            PopupService.Instance.ShowError("Cannot Proceed!", "Error while updating status entry (Sr. No. : 1) - " + g1);
                            processAborted = true;
                            // Update Download Status to CS Login Server
                            await UpdateDownloadStatusToCSLoginServerAsync(m_UID, 3, g1, "", i, sc);
                            break;
                        }
                    }
                    else
                    {
                        // On a save failure the report includes the failing row's JSON and counts
                        // only the earlier rows as saved.
                        PopupService.Instance.ShowError("Cannot Proceed!", "Error while saving entry (Sr. No. : 1) - " + g1);
                        processAborted = true;
                        // Update Download Status to CS Login Server
                        await UpdateDownloadStatusToCSLoginServerAsync(m_UID, 3, g1, jsonStr, i - 1, sc);
                        break;
                    }

                }
                else
                {
                    // The message names the master type through BusyObj.os.MasterType2Name, and
                    // the loop stops at this row.
                    g1 = "You don't have rights to add " + (string)BusyObj.os.MasterType2Name(vchType) + " master.";
                    PopupService.Instance.ShowError("Cannot Proceed!", "Error while saving entry (Sr. No. : 1) - " + g1);
                    processAborted = true;
                    // Update Download Status to CS Login Server
                    await UpdateDownloadStatusToCSLoginServerAsync(m_UID, 3, g1, "", i-1, sc);
                    break;
                }
            }

            // processAborted stays false when the loop ends because the rows ran out, the flag was
            // cleared, or an unticked row was met after at least one pass. Each of these counts as
            // completion and shows the success popup.
            if (!processAborted)
            {
                g1 = "";
                // Update Download Status to CS Login Server
                await UpdateDownloadStatusToCSLoginServerAsync(m_UID, 2, "", "", i-1, sc);
                PopupService.Instance.ShowSuccess("Process Completed!",
                    "Masters Saved Successfully.");
                // Only when no vouchers are left does the screen reset, because SaveRecAsync runs
                // next and still needs Save enabled for any vouchers.
                if (m_VchCol.Count == 0)
                {
                    CanSaveEnabled = false;
                    // Writes the field and raises the notification by hand. Going through the
                    // property setter would run SelectAllItems(false) and untick every remaining
                    // row.
                    selectAllChecked = false;
                    OnPropertyChanged(nameof(SelectAllChecked));
                }
            }

            // Update sync status in mobile app db
            var (result, errorMessage, tmpSyncStatus, tmpSyncStatusDet) = await _otherServicesExt.DeleteSyncedDataFromBusy(m_ServiceURL, Convert.ToInt64(m_UID), sc);
            // The cleanup call runs after both completion and abort. Its failure is only reported
            // to the login server with a record count of 0; no popup is shown.
            if (!result)
            {
                await UpdateDownloadStatusToCSLoginServerAsync(m_UID, 3, errorMessage, "", 0, sc);
            }

            // Cleared before ProcessingCompleted is raised, so handlers of that event see
            // processing as finished.
            m_Processing = false;

            ProcessingCompleted?.Invoke(this, EventArgs.Empty);
        }

        #region NEW_LOGIC

        /// <summary>
        /// Voucher save loop, the same as SaveRec1Async with three differences: it asks for
        /// confirmation unless AutoDownloadCSVch is set, it stops at the first voucher whose date
        /// is frozen, and it records whether the wrapper found the voucher already present.
        /// </summary>
        private async Task SaveRecAsync()
        {
            // Returns before the prompt, so the confirmation question is never shown when no
            // vouchers are loaded.
            if (m_VchCol.Count == 0)
            {
                return;
            }

            int sc = 0;
            string g1, errStr = "";
            short vchType;
            string bdepId;
            string jsonStr;
            int autocode, autoVchNo;
            bool processAborted;

            if(CompSettings.AutoDownloadCSVch == false)
            {
                // Answering No returns before ProcessingStarted, so no events are raised and no
                // status is reported.
                if (!PopupService.Instance.AskYesNo("Proceeding to save vouchers. Do you wish to continue?", "Voucher Saving!"))
                {
                    return;
                }
            }

            processAborted = false;

            // Process Save
            m_Processing = true;

            // Raised only after the confirmation, so a declined prompt leaves the view's busy
            // state untouched.
            ProcessingStarted?.Invoke(this, EventArgs.Empty);

            int i = 0;

            // Continue while transaction data exists
            while (m_VchCol.Count > 0)
            {
                // Counted the same way as in SaveRec1Async, so i - 1 is the number of vouchers
                // saved before a break.
                i++;
                if (!m_Processing)
                {
                    break;
                }

                if (TransactionItems.Count == 0)
                {
                    break;
                }

                if (!TransactionItems[0].IsSelected)
                {
                    // The ticked rows are a block from the top (the view keeps them so), so an
                    // unticked row ends the run; on the first pass nothing was saved to report.
                    processAborted = i == 1;
                    break;
                }

                // Get the Detail JSON
                vchType = Convert.ToInt16(m_VchCol[0][1]);
                bdepId = m_VchCol[0][5].ToString();
                jsonStr = m_VchCol[0][6].ToString();
                // AutoCode and AutoVchNo are stored as long and narrowed to int, so values beyond
                // int range throw OverflowException.
                autocode = Convert.ToInt32(m_VchCol[0][7]);
                autoVchNo = Convert.ToInt32(m_VchCol[0][8]);

                // Check if the voucher date is frozen
                DateTime vchDate = (DateTime)m_VchCol[0][0];
                // Filled by IsDateFrozen with the text shown to the user and sent as the status
                // detail when the date is frozen.
                string freezeError;

                // Checked before any save. A frozen date on row 0 stops the whole run, including
                // the later rows whose dates may not be frozen.
                if (FreezingService.IsDateFrozen(vchType, 0, vchDate, out freezeError))
                {
                    PopupService.Instance.ShowError("Cannot Proceed!", "Error while saving entry (Sr. No. : 1) - " + freezeError);
                    processAborted = true;
                    await UpdateDownloadStatusToCSLoginServerAsync(m_UID, 3, freezeError, jsonStr, i - 1, sc);
                    break;
                }

                // These two flags are passed in the opposite order here from the master wrapper
                // call, in line with SaveVchFromJsonWrapper's own parameter order.
                bool accountOpened = false; //validated
                bool suppressAlert = true;

                if (ValidEntry(vchType))
                {
                    // attempts to save using JSON data
                    g1 = "";
                    bool alreadyExist = false;
                    int tmpVchCode = 0;
                    bool statusUpdated;

                    // alreadyExist is set by the wrapper and picks the status code for the local
                    // update below.
                    if ((bool)BusyObj.cProcess.SaveVchFromJsonWrapper(vchType, jsonStr ?? "", ref g1, ref tmpVchCode, false, bdepId ?? "", accountOpened, suppressAlert, autocode, autoVchNo, ref alreadyExist, ref errStr))
                    {
                        // A voucher the wrapper found already present is marked with 2 as the
                        // second argument, and a new one with 1. Both cases then remove the row.
                        if (alreadyExist)
                        {
                            statusUpdated = _otherServicesExt.UpdateDownloadStatusInBusy(autocode, 2, 1, g1, errStr);
                        }
                        else
                        {
                            statusUpdated = _otherServicesExt.UpdateDownloadStatusInBusy(autocode, 1, 1, g1, errStr);
                        }
                        // As with masters, the row leaves the grid only after its local status is
                        // updated. A failure here stops the loop with that voucher counted as
                        // saved (i, not i - 1).
                        if (statusUpdated)
                        {

                            // remove first item
                            TransactionItems.RemoveAt(0);

                            // remove first item from voucher arraylist
                            m_VchCol.RemoveAt(0);
                        }
                        else
                        {
                            // Reports the status update failure using g1 as the detail. Unlike the
                            // save failure below, this report sends no JSON.
                            PopupService.Instance.ShowError("Cannot Proceed!", "Error while updating status entry (Sr. No. : 1) - " + g1);
                            processAborted = true;
                            // Update Download Status to CS Login Server
                            await UpdateDownloadStatusToCSLoginServerAsync(m_UID, 3, g1, "", i, sc);
                            break;
                        }
                    }
                    else
                    {
                        // The failing voucher's JSON goes with the status 3 report, and only the
                        // earlier vouchers are counted.
                        PopupService.Instance.ShowError("Cannot Proceed!", "Error while saving entry (Sr. No. : 1) - " + g1);
                        processAborted = true;
                        // Update Download Status to CS Login Server
                        await UpdateDownloadStatusToCSLoginServerAsync(m_UID, 3, g1, jsonStr, i - 1, sc);
                        break;
                    }

                }
                else
                {
                    // The message names the voucher type through BusyObj.os.VchType2FullName, and
                    // the loop stops at this voucher.
                    g1 = "You don't have rights to add " + (string)BusyObj.os.VchType2FullName(vchType) + " voucher.";
                    PopupService.Instance.ShowError("Cannot Proceed!", "Error while saving entry (Sr. No. : 1) - " + g1);
                    processAborted = true;
                    // Update Download Status to CS Login Server
                    await UpdateDownloadStatusToCSLoginServerAsync(m_UID, 3, g1, "", i-1, sc);
                    break;
                }
            }

            // A run that ends after at least one saved voucher counts as complete, so the success
            // popup also appears when the run stopped at a later unticked row.
            if (!processAborted)
            {
                g1 = "";
                // Update Download Status to CS Login Server
                await UpdateDownloadStatusToCSLoginServerAsync(m_UID, 2, "", "", i - 1, sc);
                PopupService.Instance.ShowSuccess("Process Completed!",
                                                  "Vouchers Saved Successfully.");
                // Unlike the master path, this always disables Save after a completed voucher run,
                // even if unticked rows remain.
                CanSaveEnabled = false;
                selectAllChecked = false;
                OnPropertyChanged(nameof(SelectAllChecked));
            }

            // Update sync status in mobile app db
            var (Result, ErrorMessage, TmpSyncStatus, TmpSyncStatusDet) = await _otherServicesExt.DeleteSyncedDataFromBusy(m_ServiceURL, Convert.ToInt64(m_UID), sc);
            // This mirrors the master cleanup: it runs whether the loop completed or aborted, and
            // its failure is only reported.
            if (!Result)
            {
                await UpdateDownloadStatusToCSLoginServerAsync(m_UID, 3, ErrorMessage, "", 0, sc);
            }

            // Cleared before ProcessingCompleted is raised, so the view's completion handler sees
            // processing as finished.
            m_Processing = false;

            ProcessingCompleted?.Invoke(this, EventArgs.Empty);
        }
        #endregion

        private bool ValidMastEntry(int mastType)
        {
            return true;
        }

        private bool ValidEntry(short vchType)
        {
            return true;
        }

        /// <summary>
        /// Wraps the server status report so that any exception from the call is caught here. A
        /// failed report never breaks a save loop or an open flow. Only the first six values are
        /// chosen by callers; the rest are passed as fixed values.
        /// </summary>
        private async Task UpdateDownloadStatusToCSLoginServerAsync(string uid, int downloadStatus, string downloadStatusDet, string jsonStr, long recordCount, long sc)
        {
            try
            {
                // uid must be numeric, because Convert.ToInt64 throws on other text and the catch
                // below then drops the report.
                await _otherServicesExt.UpdateDownloadStatusToCSLoginServer(Convert.ToInt64(uid), downloadStatus, downloadStatusDet, "", jsonStr, recordCount, sc, 0, "");
            }
            catch (Exception)
            {
            }
        }

        #endregion

        #region "Voucher and Master Open"
        /// <summary>
        /// Opens one voucher row in the voucher form. It first offers to save all pending masters.
        /// It then builds a DTO from the row's JSON and adjusts it by whether the voucher exists
        /// and whether the row is at the top. Finally it raises RequestOpenVoucherForm with a
        /// callback that finishes the import once the form saves.
        /// </summary>
        public async Task OpenVch(int selectedIndex)
        {
            // Returns when there are no voucher rows, so the master prompt below only appears when
            // at least one voucher is loaded.
            if (m_VchCol.Count == 0)
            {
                return;
            }
            
            // Show Question Pop Up
            System.Windows.Input.Cursor previousCursor = Mouse.OverrideCursor;

            // Clears any wait cursor while the question is shown, then restores the caller's
            // cursor once the user answers.
            Mouse.OverrideCursor = null;

            bool yesOption = PopupService.Instance.AskYesNo(
                "Voucher cannot be opened/saved until masters created " +
                "through app are not synced. Do you want to save unsycned masters ?",
                "Master Saving!"
                );

            // Restore cursor
            Mouse.OverrideCursor = previousCursor;

            // Answering No opens nothing, so a voucher can only be opened after a master save
            // attempt.
            if (yesOption)
            {
                await SaveRec1Async();
                // This re-checks the list after awaiting SaveRec1Async, which may itself reset the
                // screen state. selectedIndex must still be within range of m_VchCol for the reads
                // below.
                if (m_VchCol.Count == 0)
                {
                    return;
                }
            }
            else
            {
                return;
            }
            
            short vchType;
            string errStr = "";
            string computerName;
            string compCode;
            int autocode;

            // All fields come from the clicked row, not from row 0. Only canEdit below depends on
            // whether that row is the top one.
            vchType = Convert.ToInt16(m_VchCol[selectedIndex][1]);
            computerName = BusyObj.cl.ComputerName;
            compCode = BusyObj.compCode;
            string bdepId = m_VchCol[selectedIndex][5].ToString();
            string jsonStr = m_VchCol[selectedIndex][6].ToString();
            // The same long-to-int narrowing as in the save loop applies. Out-of-range AutoCode or
            // AutoVchNo values throw here.
            autocode = Convert.ToInt32(m_VchCol[selectedIndex][7]);
            int autovchno = Convert.ToInt32(m_VchCol[selectedIndex][8]);

            // Only the top row is opened for editing. Any other row is opened with canEdit false
            // and skips the reset steps below.
            bool canEdit = selectedIndex == 0 ? true : false;

            if (ValidEntry(vchType))
            {
                errStr = "";
                bool alreadyExist = false;

                // Re-check sync status to prevent stale-list edits after external app import.
                if (_otherServicesExt.GetDownloadSyncStatus(autocode) == 1)
                {
                    // When GetDownloadSyncStatus returns 1 for this AutoCode, the method returns
                    // without any message and the form does not open.
                    return;
                }

                // Parse JSON with custom date parser
                Func<string, DateTime> customDateParser = s =>
                {
                    // Accepts only text that contains a space and matches the "d MMM yyyy" pattern
                    // in the invariant culture. Anything else, including empty text or other
                    // formats, becomes DateTime.MinValue instead of throwing.
                    if (string.IsNullOrEmpty(s) || s.IndexOf(' ') < 0)
                    {
                        return DateTime.MinValue;
                    }
                    try
                    {
                        return DateTime.ParseExact(
                            s.Trim(),
                            "d MMM yyyy",
                            System.Globalization.CultureInfo.InvariantCulture
                        );
                    }
                    catch
                    {
                        return DateTime.MinValue;
                    }
                };

                // The second argument is true, and the custom date parser handles date fields.
                // Errors come back through errStr rather than as exceptions.
                var dto = CloudSyncJsonParser.ParseVoucherData(jsonStr, true, customDateParser, ref errStr);

                // Any non-empty errStr counts as failure, even if a DTO was returned. The status
                // report is sent without awaiting it.
                if (!string.IsNullOrEmpty(errStr))
                {
                    PopupService.Instance.ShowError("Cannot Save!", errStr);
                    UpdateDownloadStatusToCSLoginServerAsync(m_UID, 3, errStr, jsonStr, 0, 0);
                    return;
                }

                // Override values from the JSON
                try
                {
                    // The series is resolved from the DTO's series name to a code. If any lookup
                    // throws, the code falls back to 0 instead of stopping the open.
                    string seriesName = (string)BusyObj.os.Series2MasterName(vchType, dto.VchSeriesName ?? "");
                    dto.tmpVchSeriesCode = (int)BusyObj.ms.MasterName2CodeIfExist(seriesName, MasterConstants.SERIES_MAST);
                }
                catch
                {
                    dto.tmpVchSeriesCode = 0;
                }
                // AutoVchNo from the row overrides whatever the JSON held, so the form gets the
                // value listed in the grid.
                dto.AutoVchNo = autovchno;
                dto.Source = 12;

                // A cancelled voucher goes to the form with no account, item or bill-wise lines
                // and with brokerage turned off.
                if (dto.Cancelled)
                {
                    dto.AccEntries.Clear();
                    dto.ItemEntries.Clear();
                    dto.BSDetails.Clear();
                    dto.BrokerInvolved = false;
                }

                // Check if voucher already exists
                string q = "";
                // Filled by CheckIfVchExist4CSData with the existing voucher's code when a match
                // is found.
                long tmpVchCode = 0;
                // The form opens in mode 2 for an existing voucher and in mode 1 otherwise. A
                // failed existence check falls back to mode 1, with External left as parsed.
                int inputMode = 1;

                try
                {
                    // The match uses type, voucher number and series code. With an empty VchNo the
                    // lookup runs with "".
                    alreadyExist = _otherServicesExt.CheckIfVchExist4CSData(vchType, dto.VchNo ?? "", dto.tmpVchSeriesCode, ref tmpVchCode);
                    if (alreadyExist)
                    {
                        // An existing voucher takes the found code only when the DTO carries none,
                        // so a code already present in the JSON wins.
                        inputMode = 2;
                        if (dto.tmpVchCode == 0)
                        {
                            dto.tmpVchCode = tmpVchCode;
                        }
                    }
                    else
                    {
                        // A new voucher is tagged as external and links back to the sync record
                        // through tmpKeyCode = AutoCode.
                        inputMode = 1;
                        dto.External = true;
                        dto.ExternalData = new ExternalDataDTO()
                        {
                            AppName = "Cloud Sync App",
                            tmpKeyCode = autocode,
                            tmpKeyType = 1,  // AutoNentryCode for voucher
                            CanDeleteKeyData = true,
                            CanEditKeyData = true
                        };
                    }
                }
                catch
                {
                    inputMode = 1;
                }

                // Both canEdit branches clear form issue and receipt status, approvals, account
                // clearing dates and the purchase bill number. Both leave External true and VchNo
                // at its parsed value.
                if (canEdit)
                    {
                    if (alreadyExist)
                    {
                        // Only a sale that already exists is affected, and only while e-way bill
                        // or e-invoice is switched on.
                        if(vchType == VoucherConstants.SALE && dto.tmpVchCode != 0)
                        {
                            try
                            {
                                bool eWayBillReqd = BusyObj.comp.EWayBillReqd;
                                bool eInvoiceReq = BusyObj.comp.EInvoiceReq;
                                if (eWayBillReqd || eInvoiceReq)
                                {
                                    long tmpVchSeriesCode = 0;
                                    // The row's JSON is saved once through the wrapper before the
                                    // form opens. Any exception from that save is caught and
                                    // ignored.
                                    BusyObj.cProcess.SaveVchFromJsonWrapper(vchType, jsonStr ?? "", ref errStr, ref tmpVchSeriesCode, false, bdepId ?? "", false, true, autocode, autovchno, ref alreadyExist, ref q);
                                }
                            }
                            catch
                            {

                            }
                        }
                        dto.tmpOldVchNo = dto.VchNo;
                        dto.FormIssStatus = 0;
                        dto.FormRecStatus = 0;
                        dto.ApprovalDetails = null;
                        foreach (Controller.DTOs.AccDetail accDetail in dto.AccEntries)
                        {
                            accDetail.ClrDate = default(DateTime);
                        }
                        if (dto.VchOtherInfoDetails != null)
                        {
                            dto.VchOtherInfoDetails.PurchaseBillNo = "";
                        }
                        dto.External = true;
                        dto.VchNo = dto.tmpOldVchNo;
                    }
                    else
                    {
                        // A new voucher also has tmpVchCode set to 0, so the form does not point
                        // at an existing record.
                        dto.tmpOldVchNo = dto.VchNo;
                        dto.VchNo = " ";
                        dto.tmpVchCode = 0;
                        dto.FormIssStatus = 0;
                        dto.FormRecStatus = 0;
                        dto.ApprovalDetails = null;
                        dto.External = false;
                        foreach (Controller.DTOs.AccDetail accDetail in dto.AccEntries)
                        {
                            accDetail.ClrDate = default(DateTime);
                        }
                        if (dto.VchOtherInfoDetails != null)
                        {
                            dto.VchOtherInfoDetails.PurchaseBillNo = "";
                        }
                        dto.External = true;
                        dto.VchNo = dto.tmpOldVchNo;
                    }
                }
                else
                {
                    // A row that is not at the top keeps its statuses, approvals and clearing
                    // dates. Only the voucher code is reset and External is set.
                    dto.tmpOldVchNo = dto.VchNo;
                    dto.VchNo = " ";
                    dto.tmpVchCode = 0;
                    dto.External = true;
                    dto.VchNo = dto.tmpOldVchNo;
                }

                // Applies to payment and receipt vouchers only, and only in single-entry mode with
                // more than one account line and a voucher that is not cancelled.
                if (vchType == VoucherConstants.PAYMENT || vchType == VoucherConstants.RECEIPT)
                {
                    if (!CompSettings.DoubleEntry && dto.AccEntries != null && dto.AccEntries.Count > 1 && dto.Cancelled == false) 
                    {
                        // The first account line moves to the end and the new first line becomes
                        // MasterName1. For example, lines [Cash, P1, P2] become [P1, P2, Cash]
                        // with MasterName1 = P1.
                        var firstAcc = dto.AccEntries[0];
                        dto.AccEntries.RemoveAt(0); // remove from index 0
                        dto.AccEntries.Add(firstAcc);
                        dto.MasterName1 = dto.AccEntries[0].AccountName;

                        // The amount signs are forced only for an editable (top) row. Other rows
                        // keep their amounts as parsed after the rotation.
                        if (canEdit)
                        {
                            foreach (var acc in dto.AccEntries)
                            {
                                // On a receipt, AmountType 1 lines become negative, and on a
                                // payment, AmountType 2 lines do. The value is made negative
                                // whatever its sign: 500 and -500 both become -500.
                                if (acc.AmountType == 1 && vchType == VoucherConstants.RECEIPT)
                                {
                                    acc.AmtMainCur = Math.Abs(acc.AmtMainCur) * -1;
                                    acc.AmtAltCur = Math.Abs(acc.AmtAltCur) * -1;
                                }
                                if (acc.AmountType == 2 && vchType == VoucherConstants.PAYMENT)
                                {
                                    acc.AmtMainCur = Math.Abs(acc.AmtMainCur) * -1;
                                    acc.AmtAltCur = Math.Abs(acc.AmtAltCur) * -1;
                                }
                            }
                        }
                    }
                }

                // The callback captures selectedIndex, autocode, errStr and the computer name and
                // company code read earlier, so it acts on this row even if it runs after other
                // changes.
                var args = new CloudSyncVoucherEventArgs
                {
                    DTO = dto,
                    VchType = vchType,
                    CanEdit = canEdit,
                    InputMode = inputMode,
                    AutoCode = autocode,
                    AutoVchNo = autovchno,
                    SelectedIndex = selectedIndex,
                    VchCodeResult = 0,
                    OnCompleted = async vchCode =>
                    {

                            // A voucher code of 0 or less means the form did not save, and the
                            // callback then does nothing.
                            if (vchCode > 0)
                            {

                            // Update Download Status to CS Login Server
                            UpdateDownloadStatusToCSLoginServerAsync(m_UID, 2, errStr, "", 1, 0);

                            // Only the top row is removed and cleaned up. A saved row at any other
                            // index triggers only the status report above and stays in the grid.
                            if (selectedIndex == 0)
                                {
                                    // The local status is updated first, and both lists lose index
                                    // 0 only after it succeeds. This works because a top row was
                                    // opened, so row 0 is the saved voucher.
                                    if (_otherServicesExt.UpdateDownloadStatusInBusy(autocode, 1, 1, errStr, ""))
                                    {
                                        // remove first item
                                        TransactionItems.RemoveAt(0);

                                        // remove first item from voucher arraylist
                                        m_VchCol.RemoveAt(0);

                                        // Update downloadsyncstatus on the cs cloud db
                                        var (Result, ErrorMessage, TmpSyncStatus, TmpSyncStatusDet) = await _otherServicesExt.UpdateVchStatusInCloudDB(1, autocode, m_ServiceURL, m_UID, computerName, compCode, 0);
                                        // When the cloud update fails, the callback returns before
                                        // the local record is deleted. The row is already gone
                                        // from the grid, though.
                                        if (!Result)
                                        {
                                            errStr = "Error Occured While Updating Status in  Mobile App :- " + ErrorMessage;
                                            UpdateDownloadStatusToCSLoginServerAsync(m_UID, 3, errStr, "", 0, 0);
                                            return;
                                        }
                                        else
                                        {
                                            // The second argument 1 marks a voucher here, while
                                            // HandleCloudSyncMasterSaved passes 2 for masters.
                                            if (!_otherServicesExt.DeleteMobileAppVchFromBusy(autocode, 1, errStr))
                                            {
                                                errStr = "Error Occurred While Deleting Voucher from Busy :- " + errStr;
                                                UpdateDownloadStatusToCSLoginServerAsync(m_UID, 3, errStr, "", 0, 0);
                                                return;
                                            }
                                            
                                        }
                                }
                                else
                                {
                                    // Shown when the local status update fails. The row stays in
                                    // the grid, and the cloud is not contacted.
                                    PopupService.Instance.ShowError("Cannot Save!", errStr);
                                    return;
                                }

                                    // Reached after a failed cloud update only when no early
                                    // return happened. Going through the property also runs
                                    // SelectAllItems(false) on the now-empty grids.
                                    if (TransactionItems.Count == 0)
                                    {
                                        CanSaveEnabled = false;
                                        SelectAllChecked = false;
                                    }
                                }

                            
                        }
                    }
                };

                // If no handler is attached, nothing opens, and the row and its callback are
                // simply dropped.
                RequestOpenVoucherForm?.Invoke(this, args);
            }
            else
            {
                // Reached when ValidEntry rejects the type. The message names the voucher type.
                string g1 = "You don't have rights to add " + (string)BusyObj.os.VchType2FullName(vchType) + " voucher.";
                PopupService.Instance.ShowError("Cannot Save!", g1);
            }
        }

        /// <summary>
        /// Opens one master row in the account or item form, chosen by the master type in slot 0. A
        /// master whose name already exists is not opened; it goes straight to
        /// HandleCloudSyncMasterSaved as if it had just been saved.
        /// </summary>
        public void OpenMast(int selectedIndex)
        {
            // An empty list returns early, and any other out-of-range index throws inside the try
            // below and shows the "Failed to open master" popup.
            if (m_MastCol.Count == 0)
            {
                return;
            }
            try
            {
                // Slot 0 holds the type as int and is narrowed to short to match MasterConstants
                // and ValidMastEntry.
                short mastType = Convert.ToInt16(m_MastCol[selectedIndex][0]);

                // As in the save loop, the user name in slot 2 is used as bdepId here.
                string bdepId = m_MastCol[selectedIndex][2].ToString();
                string jsonStr = m_MastCol[selectedIndex][3].ToString();
                int autocode = Convert.ToInt32(m_MastCol[selectedIndex][4]);
                // MasterCode text must be numeric for Convert.ToInt32. It is passed on as
                // MasterCode in the event args and to HandleCloudSyncMasterSaved.
                int compCode1 = Convert.ToInt32(m_MastCol[selectedIndex][5]);

                if (!ValidMastEntry(mastType))
                {
                    string g2 = "You don't have rights to add " + (string)BusyObj.os.MasterType2Name(mastType) + " Master.";
                    PopupService.Instance.ShowError("Cannot Save!", g2);
                    return;
                }

                // Mode 1 is the default. Any exception from the existence check leaves it at 1.
                int inputMode = 1;

                // Check whether the master already exists
                try
                {
                    // The check is passed the type and 0L, and any non-zero result switches the
                    // form to mode 2.
                    if ((int)BusyObj.busyExt.CheckIfMastExist4CSData(mastType, 0L) != 0)
                    {
                        inputMode = 2;
                    }
                }
                catch
                {

                }

                // Only account and item masters have forms. Every other type ends in the
                // unsupported-type popup.
                if (mastType == MasterConstants.ACC_MAST)
                {
                    // account master processing
                    var dto = CloudSyncJsonParser.ParseAccountMaster(jsonStr);
                    // A name already present in the account masters skips the form, and this row
                    // is marked as saved.
                    if (MasterHelper.MasterNameExist(dto.Name, MasterConstants.ACC_MAST))
                    {
                        HandleCloudSyncMasterSaved(autocode, compCode1, selectedIndex);
                        return;
                    }

                    var args = new CloudSyncMasterEventArgs
                    {
                        DTO = dto,
                        OriginalJson = jsonStr,
                        AutoCode = autocode,
                        MasterCode = compCode1,
                        SelectedIndex = selectedIndex,
                        InputMode = inputMode,
                        MasterName = dto.Name
                    };

                    // The account form receives both the parsed DTO and the original JSON. The
                    // form's save path must later call HandleCloudSyncMasterSaved.
                    RequestOpenAccountForm?.Invoke(this, args);
                }
                else if (mastType == MasterConstants.ITEM_MAST)
                {
                    // item master processing
                    var dto = CloudSyncJsonParser.ParseItemMaster(jsonStr);
                    if (MasterHelper.MasterNameExist(dto.Name, MasterConstants.ITEM_MAST))
                    {
                        HandleCloudSyncMasterSaved(autocode, compCode1, selectedIndex);
                        return;
                    }

                    var args = new CloudSyncMasterEventArgs
                    {
                        DTO = dto,
                        OriginalJson = jsonStr,
                        AutoCode = autocode,
                        MasterCode = compCode1,
                        SelectedIndex = selectedIndex,
                        InputMode = inputMode,
                        MasterName = dto.Name
                    };

                    // The item path mirrors the account path, using ParseItemMaster and the item
                    // name check.
                    RequestOpenItemForm?.Invoke(this, args);
                }
                else
                {
                    // The popup names the numeric master type, since no name lookup is made for
                    // unsupported types.
                    PopupService.Instance.ShowError("Unsupported Master Type", $"Master type {mastType} is not supported for Cloud Sync import.");
                }
            }
            catch (Exception ex)
            {
                // This catch covers failures in parsing, the name check and the event handlers.
                // The row stays in the grid.
                PopupService.Instance.ShowError("Failed to open master", ex.Message);
            }
        }


        /// <summary>
        /// Finishes importing one master after it is saved. It reports status 2 to the login server
        /// and marks the local record. It then removes the row at selectedIndex from both lists
        /// together, updates the cloud record and deletes the local copy, and disables Save once no
        /// masters remain.
        /// </summary>
        public async Task HandleCloudSyncMasterSaved(int autoCode, int masterCode, int selectedIndex)
        {
            try
            {
                // Update data in MobileAppDB for this entry
                string errStr = "";
                
        // Update Download Status to CS Login Server
        UpdateDownloadStatusToCSLoginServerAsync(m_UID, 2, "", "", 1, 0);

                // The local update uses 2 as the third argument for masters, the same as in
                // SaveRec1Async. The row is removed only after this succeeds.
                if (_otherServicesExt.UpdateDownloadStatusInBusy(autoCode, 1, 2, errStr, ""))
                {
                    string computerName, compCode;
                    computerName = BusyObj.cl.ComputerName;
                    compCode = BusyObj.compCode;
                    // Both branches remove the same index from MasterItems and m_MastCol, which
                    // keeps them aligned. selectedIndex must still be within range after any
                    // earlier removals.
                    if (selectedIndex == 0)
                    {
                        // remove first item
                        MasterItems.RemoveAt(0);

                        // remove first item from master arraylist
                        m_MastCol.RemoveAt(0);
                    }
                    else
                    {
                        // remove selected item
                        MasterItems.RemoveAt(selectedIndex);

                        // remove selected item from master arraylist
                        m_MastCol.RemoveAt(selectedIndex);
                    }

                    // The cloud record is keyed by AutoCode and sent with the session uid, the
                    // computer name and the company code.
                    var (success, errorMessage, tmpSyncStatus, tmpSyncStatusDet) = await _otherServicesExt.UpdateMasterStatusInCloudDB(1, autoCode, m_ServiceURL, m_UID, computerName, compCode, 0);
                    if (!success)
                    {
                        errStr = "Error Occured While Updating Status in  Mobile App :- " + errorMessage;
                        UpdateDownloadStatusToCSLoginServerAsync(m_UID, 3, errStr, "", 0, 0);
                        return;
                    }
                    else
                    {
                        // When the local delete fails, this returns before the Save check, so Save
                        // can stay enabled after the last master row is removed.
                        if (!_otherServicesExt.DeleteMobileAppVchFromBusy(autoCode, 2, errStr))  // 2-Master
                        {
                            errStr = "Error Occurred While Deleting Voucher from Busy :- " + errStr;
                            UpdateDownloadStatusToCSLoginServerAsync(m_UID, 3, errStr, "", 0, 0);
                            return;
                        }
                        // Only CanSaveEnabled changes. The select-all box stays checked here,
                        // unlike the voucher path.
                        if (MasterItems.Count == 0)
                        {
                            CanSaveEnabled = false;
                        }
                    }

                }
                else
                {
                    // errStr is still "" here, because UpdateDownloadStatusInBusy received it by
                    // value, so the popup shows an empty message.
                    PopupService.Instance.ShowError("Cannot Save!", errStr);
                }
            }
            catch (Exception ex)
            {
                // Failures from the removals or the cloud call are both shown to the user and
                // reported with status 3.
                PopupService.Instance.ShowError("Failed to update Cloud Sync status", ex.Message);
                UpdateDownloadStatusToCSLoginServerAsync(m_UID, 3, ex.Message, "", 0, 0);
            }
        }

        #endregion

        #region "PropertyChanged Event"

        /// <summary>
        /// Raised only through OnPropertyChanged, which SetProperty calls for every property that
        /// changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// When called with no argument from inside a property, the compiler supplies that
        /// property's name. Callers outside a property, such as the save loops, pass nameof
        /// explicitly.
        /// </summary>
        protected void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string name = null)
        {
            // null-conditional operator on event invocation
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
        /// <summary>
        /// Returns true only when the stored value actually changed. SelectAllChecked uses that
        /// result to avoid running the row update again.
        /// </summary>
        protected bool SetProperty<T>(ref T storage, T value, [System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            // Equals compares the old and new values by value, so setting an equal string or bool
            // raises no notification.
            if (Equals(storage, value))
                return false;
            storage = value;
            OnPropertyChanged(propertyName);
            return true;
        }
        #endregion
    }
}
