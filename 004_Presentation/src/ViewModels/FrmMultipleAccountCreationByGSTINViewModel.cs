/*
 * Checks a grid of GSTINs against a GST validation service, fills each row with the returned name,
 * dealer type and address, and then saves every row as an account master. The grid belongs to the
 * view: this class reads and writes cells only through the GetGridText, SetGridText and
 * GetGridRowCount delegates, which must be assigned before getEndRowNo, validateGSTINProcess or
 * processAtSaving runs. Validation stores per-GSTIN details in m_GSTINDetCol, keyed by GSTIN, and
 * saving reads them back, so validating first supplies filing period, station and PIN. Both runs
 * set m_Processing, check it on every row so clearing it aborts, and append row errors to a text
 * log under the export folder.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Microsoft.VisualBasic;
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Services;
using Controller.BusyObjects;
using Newtonsoft.Json.Linq;
using Presentation.Commands;
using Presentation.Services;
using Presentation.Helpers;
using System.IO;
using System.Diagnostics;
using System.Windows;

namespace Presentation.ViewModels
{
    public class FrmMultipleAccountCreationByGSTINViewModel : ViewModelBase
    {
        /// <summary>
        /// Starting value for m_MaxRowInGrid, which stays in effect until a caller assigns
        /// MaxRowInGrid.
        /// </summary>
        public const int MAX_ROW_DEFAULT = 128;
        public const int ROW_LIMIT_INGRID = 30001;

        private int m_MaxRowInGrid = MAX_ROW_DEFAULT;
        /// <summary>
        /// Keyed by GSTIN, one udtGeneral per successfully parsed GSTIN; an entry is added only
        /// when CheckItemInColIfExists reports the key absent, so re-validating a GSTIN keeps the
        /// first stored details.
        /// </summary>
        private Collection m_GSTINDetCol = new Collection();
        /// <summary>
        /// Abort flag for the row loops: set true when a run starts, checked before each row, and
        /// reset in finally; the Processing setter lets outside code clear it mid-run to stop after
        /// the current row.
        /// </summary>
        private bool m_Processing;
        private string _parentGroupForNewMaster;

        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

        /// <summary>
        /// Delegates wired by the view; rows and columns are zero-based, and a null cell text is
        /// treated as empty by every caller here.
        /// </summary>
        public Func<int, int, string> GetGridText { get; set; }
        public Action<int, int, string> SetGridText { get; set; }
        public Func<int> GetGridRowCount { get; set; }

        public int MaxRowInGrid
        {
            get => m_MaxRowInGrid;
            set { m_MaxRowInGrid = value; }
        }
        public Microsoft.VisualBasic.Collection GSTINDetCol => m_GSTINDetCol;

        public bool Processing
        {
            get => m_Processing;
            set { m_Processing = value; }
        }

        public string ParentGroupForNewMaster
        {
            get => _parentGroupForNewMaster;
            set => SetProperty(ref _parentGroupForNewMaster, value);
        }

        private bool _isProcessing;
        /// <summary>
        /// Raises change notification, unlike Processing, and drives the can-execute of
        /// ValidateGSTINCommand and CreateCommand; it is true only while a row loop is running.
        /// </summary>
        public bool IsProcessing
        {
            get => _isProcessing;
            set => SetProperty(ref _isProcessing, value);
        }

        public ICommand AddRowsCommand { get; }
        public ICommand DeleteRowsCommand { get; }
        public ICommand ClearAllCommand { get; }
        public ICommand ValidateGSTINCommand { get; }
        public ICommand CreateCommand { get; }
        public ICommand RowInputOkCommand { get; }
        public ICommand RowInputCancelCommand { get; }

        public event EventHandler CloseRequested;
        public event EventHandler ValidateGSTINRequested;
        public event EventHandler AddRowsRequested;
        public event EventHandler DeleteRowsRequested;
        public event EventHandler ClearAllRequested;
        public event EventHandler CreateRequested;
        public event EventHandler RowInputOkRequested;
        public event EventHandler RowInputCancelRequested;
        public event EventHandler SaveCompleted;

        public FrmMultipleAccountCreationByGSTINViewModel()
        {
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText = "Multiple Account Creation By GSTIN",
                    UsedForListing = false,
                    StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(backCommandExecute)
                }
            };

            ParentGroupForNewMaster = "";

            // These commands only raise events; the view decides what to do, such as calling
            // validateGSTINProcess or processAtSaving.
            AddRowsCommand = new RelayCommand(_ => addRows());
            DeleteRowsCommand = new RelayCommand(_ => deleteRows());
            ClearAllCommand = new RelayCommand(_ => clearAll());
            ValidateGSTINCommand = new RelayCommand(_ => validateGSTIN(), _ => !IsProcessing);
            CreateCommand = new RelayCommand(_ => createAccounts(), _ => canCreate());
            RowInputOkCommand = new RelayCommand(_ => RowInputOkRequested?.Invoke(this, EventArgs.Empty));
            RowInputCancelCommand = new RelayCommand(_ => RowInputCancelRequested?.Invoke(this, EventArgs.Empty));
        }

        /// <summary>Returns last row index containing any value (0-based). -1 if none.</summary>
        public int getEndRowNo()
        {
            // Scans upward from the last row and checks columns 1 to 8 only, so text in column 0
            // alone does not count. Example: 10 rows with only row 3 column 5 filled returns 3
            // after checking rows 9 down to 4.
            int rows = GetGridRowCount();
            int cols = 9;
            for (int row = rows - 1; row >= 0; row--)
            {
                for (int col = 1; col < cols; col++)
                {
                    if (!string.IsNullOrEmpty(GetGridText(row, col)))
                        return row;
                }
            }
            return -1;
        }

        public bool checkGSTINIsBlank(int startRow, int endRow)
        {
            // Stops at the first row whose column 1 is blank, so one empty GSTIN between filled
            // rows blocks the whole run; the message shows the row 1-based.
            for (int row = startRow; row <= endRow; row++)
            {
                string gstin = (GetGridText(row, 1) ?? "").Trim();
                if (string.IsNullOrWhiteSpace(gstin))
                {
                    PopupService.Instance.FieldInvalidMsg("GSTIN can not be blank(Row No. - " + (row + 1) + ").", "Alart!!");
                    m_Processing = false;
                    return true;
                }
            }
            return false;
        }

        public void validateGSTINProcess()
        {
            string jsonStr = "", respStr = "", gstin = "", errCode = "";
            int stoppedRow = -1;
            int retStatus = 0, FilPeriod = 0;
            Microsoft.VisualBasic.Collection addrCol = new Microsoft.VisualBasic.Collection();

            // Set before the blank check so the run counts as active; the early return clears it
            // again.
            m_Processing = true;

            int startRow = 0;
            int endRow = getEndRowNo();
            // An empty grid gives -1, clamped to 0, so row 0 is checked and the blank-GSTIN
            // message stops the run.
            if (endRow < 0) endRow = 0;

            if (checkGSTINIsBlank(startRow, endRow)) { m_Processing = false; return; }

            string savePath;
            try
            {
                // A non-empty pathError only warns and keeps the returned path; the application
                // base folder is used only when the call throws.
                savePath = GSTFunc.GetAppPathForExport(out string pathError);
                if (!string.IsNullOrEmpty(pathError))
                    PopupService.Instance.ShowWarning("Export Path", pathError);
            }
            catch
            {
                savePath = AppDomain.CurrentDomain.BaseDirectory;
            }

            // Falls back to the current year when no financial year is set; a year N yields a file
            // suffix "(N-N+1)" after the company code.
            int fy = GlobalVars.curFy;
            if (fy == 0) fy = DateTime.Now.Year;
            string errFilePath = System.IO.Path.Combine(savePath, "ErrorMultipleGSTINValidating " + GlobalVars.compCode + "(" + fy + "-" + (fy + 1) + ").txt");

            StreamWriter sw = null;
            int errCount = 0;
            try
            {
                // An existing log is appended to, so earlier runs remain and each run starts with
                // its own timestamped header.
                if (File.Exists(errFilePath))
                {
                    _ = File.ReadAllLines(errFilePath).Length;
                    sw = new StreamWriter(errFilePath, true);
                }
                else
                {
                    sw = new StreamWriter(errFilePath, false);
                }
                sw.WriteLine(" List Of Errors Encountered During GSTIN Validating " + DateTime.Now.ToString());

                var gstinService = new GSTINValidationService();
                IsProcessing = true;
                for (int curRow = startRow; curRow <= endRow; curRow++)
                {
                    // Checked before each row, so an abort from outside takes effect between
                    // service calls and ends with the "Process Aborted" message.
                    if (!m_Processing) break;
                    gstin = (GetGridText(curRow, 1) ?? "").Trim();
                    if (string.IsNullOrWhiteSpace(gstin)) continue;

                    respStr = "";
                    while (addrCol.Count > 0) addrCol.Remove(1);

                    // A false return stops the whole run rather than logging the row; stoppedRow
                    // drives the warning naming that 1-based row.
                    if (!gstinService.CheckGSTIN(gstin, ref respStr, 0, addrCol, null, false, false))
                    { stoppedRow = curRow; break; }

                    // Items 2, 3 and 4 are read as filing period, response JSON and return status;
                    // item 4 becomes I2 for non-composition dealers.
                    if (addrCol.Count > 0)
                    {
                        Convert.ToInt32(addrCol[1]);
                        FilPeriod = Convert.ToInt32(addrCol[2]);
                        jsonStr = addrCol[3]?.ToString() ?? "";
                        retStatus = Convert.ToInt32(addrCol[4]);
                    }

                    // With neither JSON nor a message there is nothing to log, so the run stops at
                    // this row.
                    if (string.IsNullOrWhiteSpace(jsonStr) && string.IsNullOrWhiteSpace(respStr))
                    { stoppedRow = curRow; break; }

                    if (!string.IsNullOrWhiteSpace(jsonStr))
                    {
                        var udt = new udtGeneral();
                        try
                        {
                            var jsonObj = JObject.Parse(jsonStr);
                            errCode = jsonObj["errorCode"]?.ToString() ?? "";
                            // An errorCode of "5" ends the loop at once, and the message in
                            // respStr is then shown as a warning instead of the completion
                            // message.
                            if (errCode == "5") break;

                            // A non-empty respStr marks the row as failed and is logged even when
                            // JSON came back; details are taken only when respStr is empty and
                            // status is "success".
                            if (string.IsNullOrWhiteSpace(respStr))
                            {
                                string status = jsonObj["status"]?.ToString() ?? "";
                                if (status == "success")
                                {
                                    var dataToken = jsonObj["data"];
                                    JObject responseObj = null;
                                    if (dataToken != null)
                                    {
                                        // The data element may be a JSON string holding the object
                                        // or the object itself; a string that fails to parse
                                        // leaves responseObj null and the row is logged as an
                                        // error.
                                        if (dataToken.Type == JTokenType.String)
                                        {
                                            try { responseObj = JObject.Parse(dataToken.ToString()); } catch { }
                                            responseObj = responseObj?["response"] as JObject;
                                        }
                                        else
                                        {
                                            responseObj = dataToken["response"] as JObject;
                                        }
                                    }

                                    if (responseObj != null)
                                    {
                                        // Trade name is preferred; the legal name is used when the
                                        // trade name is missing or blank.
                                        udt.S1 = responseObj["tradeNam"]?.ToString() ?? "";
                                        if (string.IsNullOrWhiteSpace(udt.S1))
                                            udt.S1 = responseObj["lgnm"]?.ToString() ?? "";

                                        udt.S2 = responseObj["dty"]?.ToString() ?? "";
                                        // Case-insensitive mapping of the registration type to a
                                        // dealer code: Composition 2, Tax Deductor 5, the
                                        // consulate type 3, anything else 1. getDealerStr turns
                                        // the code into the column-4 text, which saveToBusy turns
                                        // back into a code with GetDealerType.
                                        if (string.Compare(udt.S2, "Composition", StringComparison.OrdinalIgnoreCase) == 0) udt.I1 = 2;
                                        else if (string.Compare(udt.S2, "Tax Deductor", StringComparison.OrdinalIgnoreCase) == 0) udt.I1 = 5;
                                        else if (string.Compare(udt.S2, "Consulate or Embassy of Foreign Country", StringComparison.OrdinalIgnoreCase) == 0) udt.I1 = 3;
                                        else udt.I1 = 1;

                                        string dealerStr = CommonFnc.getDealerStr(udt.I1);
                                        // The returned collection is 1-based: items 1 to 4 fill
                                        // address columns 5 to 8, item 9 is kept as the station
                                        // and item 11 as the PIN.
                                        var addr = GSTINValidationService.GetAddressFromGSTINValidateAPINew(jsonStr, true, null, FilPeriod);
                                        if (addr.Count >= 9) udt.S3 = addr[9]?.ToString() ?? "";
                                        if (addr.Count >= 11) udt.S4 = addr[11]?.ToString() ?? "";

                                        bool isComp = string.Compare(responseObj["dty"]?.ToString() ?? "", "Composition", StringComparison.OrdinalIgnoreCase) == 0;
                                        // Composition dealers get 2 as filing period; others take
                                        // the return status from the validation result.
                                        if (isComp) udt.I2 = 2; else udt.I2 = retStatus;

                                        object existing;
                                        if (!CommonFnc.CheckItemInColIfExists(m_GSTINDetCol, gstin, false, out existing))
                                            m_GSTINDetCol.Add(udt, gstin);

                                        // Populate grid row for preview
                                        SetGridText(curRow, 2, udt.S1);
                                        // Column 3, the parent group, is left untouched; the user
                                        // fills it and processAtSaving requires it.
                                        SetGridText(curRow, 4, dealerStr);
                                        if (addr.Count >= 1) SetGridText(curRow, 5, addr[1]?.ToString() ?? "");
                                        if (addr.Count >= 2) SetGridText(curRow, 6, addr[2]?.ToString() ?? "");
                                        if (addr.Count >= 3) SetGridText(curRow, 7, addr[3]?.ToString() ?? "");
                                        if (addr.Count >= 4) SetGridText(curRow, 8, addr[4]?.ToString() ?? "");
                                    }
                                    else
                                    {
                                        // Each failure branch logs the 1-based row, the GSTIN and
                                        // respStr, counts the error and moves on, leaving the
                                        // row's other cells unchanged.
                                        sw.WriteLine("Row Number : " + (curRow + 1) + " GSTIN : " + gstin + " - " + respStr);
                                        errCount++;
                                    }
                                }
                                else
                                {
                                    sw.WriteLine("Row Number : " + (curRow + 1) + " GSTIN : " + gstin + " - " + respStr);
                                    errCount++;
                                }
                            }
                            else
                            {
                                sw.WriteLine("Row Number : " + (curRow + 1) + " GSTIN : " + gstin + " - " + respStr);
                                errCount++;
                            }
                        }
                        catch (Exception ex)
                        {
                            // A malformed JSON reply or a failure while reading it is logged with
                            // the exception text, and the loop continues with the next row.
                            sw.WriteLine("Row Number : " + (curRow + 1) + " GSTIN : " + gstin + " - " + ex.Message);
                            errCount++;
                        }
                    }
                    else
                    {
                        sw.WriteLine("Row Number : " + (curRow + 1) + " GSTIN : " + gstin + " - " + respStr);
                        errCount++;
                    }
                }
                // Message priority: error code 5, then a stopped row, then success while the flag
                // is still set, otherwise abort; the flag is reset only later in finally.
                if (errCode == "5")
                    PopupService.Instance.ShowWarning("GSTIN Validate !!", respStr);
                else if (stoppedRow >= 0)
                    PopupService.Instance.ShowWarning("GSTIN Validate !!", "GSTIN Validation could not be completed (Row No. - " + (stoppedRow + 1) + ").");
                else if (m_Processing)
                    PopupService.Instance.ShowInfo("GSTIN Validated !!", "GSTIN(s) Validated Successfully");
                else
                    PopupService.Instance.ShowInfo("Process Aborted", "Process Aborted by User.");

                sw.WriteLine(" GSTIN Validating Completed " + DateTime.Now.ToString());
                // The log is closed before offering to open it so the file is complete; nulling sw
                // stops finally from closing it twice.
                sw.Flush(); sw.Close(); sw = null;

                if (errCount > 0 && PopupService.Instance.AskYesNo("Some Errors Have Been Encountered During Validating Process. Would You Like to View the Error File ?", "Show Errors !"))
                {
                    // Opens the log with the shell's default program; a failure to launch is
                    // ignored.
                    try { Process.Start(new ProcessStartInfo { FileName = errFilePath, UseShellExecute = true }); } catch { }
                }
            }
            catch (Exception ex)
            {
                PopupService.Instance.ShowError("Error", "Error during GSTIN validation: " + ex.Message);
            }
            finally
            {
                // Runs on success and on any exception, so the commands are re-enabled and the
                // abort flag cleared either way.
                if (sw != null) try { sw.Close(); } catch { }
                IsProcessing = false;
                m_Processing = false;
            }
        }

        /// <summary>Saves all rows to Busy after asking for confirmation.</summary>
        public void processAtSaving()
        {
            m_Processing = true;

            int startRow = 0;
            int endRow = getEndRowNo();
            if (endRow < 0) endRow = 0;

            if (checkGSTINIsBlank(startRow, endRow)) { m_Processing = false; return; }

            // Validate Parent Group filled
            for (int cr = startRow; cr <= endRow; cr++)
            {
                string gstin = (GetGridText(cr, 1) ?? "").Trim();
                if (string.IsNullOrWhiteSpace(gstin)) continue;
                // Every row up to the last filled one must have a parent group; the first missing
                // one stops the run before anything is saved or logged.
                string pg = (GetGridText(cr, 3) ?? "").Trim();
                if (string.IsNullOrWhiteSpace(pg))
                {
                    PopupService.Instance.FieldInvalidMsg(" Specify Parent Group (Row No. - " + (cr + 1) + ").", "Invalid Data !!");
                    m_Processing = false; return;
                }
            }

            // Declining here leaves no log entry and saves nothing.
            if (!PopupService.Instance.AskYesNo("Start Data Saving ?", "Save Data !"))
            { m_Processing = false; return; }

            string savePath;
            try
            {
                savePath = GSTFunc.GetAppPathForExport(out string pathError);
                if (!string.IsNullOrEmpty(pathError))
                    PopupService.Instance.ShowWarning("Export Path", pathError);
            }
            catch
            {
                savePath = AppDomain.CurrentDomain.BaseDirectory;
            }

            int fy = GlobalVars.curFy;
            if (fy == 0) fy = DateTime.Now.Year;
            string errFilePath = System.IO.Path.Combine(savePath, "ErrorMultipleAccCreationByGSTIN " + GlobalVars.compCode + "(" + fy + "-" + (fy + 1) + ").txt");
            StreamWriter sw = null;
            int errCount = 0;
            try
            {
                // As with validation, an existing log is appended to under a separate file name.
                if (File.Exists(errFilePath))
                    sw = new StreamWriter(errFilePath, true);
                else
                    sw = new StreamWriter(errFilePath, false);

                sw.WriteLine(" List Of Errors Encountered During Data Saving " + DateTime.Now.ToString());

                IsProcessing = true;
                var accountService = new AccountService();
                var masterService = new MasterService();

                // Rows are saved one at a time; a failed row is logged with its account name and
                // does not stop later rows, which the abort flag alone can do.
                for (int curRow = startRow; curRow <= endRow; curRow++)
                {
                    if (!m_Processing) break;
                    string errMsg = "";
                    bool ok = saveToBusy(curRow, accountService, masterService, ref errMsg);
                    if (!ok)
                    {
                        string acName = (GetGridText(curRow, 2) ?? "").Trim();
                        sw.WriteLine("Row Number : " + (curRow + 1) + " Account " + acName + " - " + errMsg);
                        errCount++;
                    }
                }

                sw.WriteLine(" Data Saving Completed " + DateTime.Now.ToString());
                sw.Flush(); sw.Close(); sw = null;

                if (errCount > 0 && PopupService.Instance.AskYesNo("Some Errors Have Been Encountered During Saving Process. Would You Like to View the Error File ?", "Show Errors !"))
                {
                    try { Process.Start(new ProcessStartInfo { FileName = errFilePath, UseShellExecute = true }); } catch { }
                }

                try
                {
                    // Writes a usage log entry; any failure is ignored so it cannot turn a
                    // finished save into an error.
                    BusyObj.fi1.SaveUtilitesUserLog("M02-08-39", "", "", 3, "", true);
                }
                catch { }

                // The success message appears only when no row failed, and SaveCompleted is handed
                // to the popup as its callback; with errors only the offer to view the log is
                // shown.
                if (!m_Processing)
                    PopupService.Instance.ShowInfo("Process Aborted", "Process Aborted by User.");
                else if (errCount == 0)
                    PopupService.Instance.ShowInfo("Data Saved!!", "Account Master(s) Created Successfully", () =>
                    {
                        SaveCompleted?.Invoke(this, EventArgs.Empty);
                    });
            }
            catch (Exception ex)
            {
                PopupService.Instance.ShowError("Error", "Error during data saving: " + ex.Message);
            }
            finally
            {
                if (sw != null) try { sw.Close(); } catch { }
                IsProcessing = false;
                m_Processing = false;
            }
        }

        private bool saveToBusy(int row, AccountService accountService, MasterService masterService, ref string errMsg)
        {
            try
            {
                // Reads columns 1 to 8 of the row: GSTIN, name, parent group, dealer text and four
                // address lines; name doubles as print name.
                string gstin = (GetGridText(row, 1) ?? "").Trim();
                string acName = (GetGridText(row, 2)?.Trim() ?? "");
                string parentGrp = (GetGridText(row, 3)?.Trim() ?? "");
                string dealerStr = (GetGridText(row, 4)?.Trim() ?? "");
                string addr1 = (GetGridText(row, 5)?.Trim() ?? "");
                string addr2 = (GetGridText(row, 6)?.Trim() ?? "");
                string addr3 = (GetGridText(row, 7)?.Trim() ?? "");
                string addr4 = (GetGridText(row, 8)?.Trim() ?? "");

                // Converts the dealer text written by validation, or typed by the user, back into
                // the numeric type stored on the account.
                int dealerType = CommonFnc.GetDealerType(dealerStr);

                var dto = new AccountDTO
                {
                    MasterType = MasterConstants.ACC_MAST,
                    Name = acName,
                    PrintName = acName,
                    ParentGroup = parentGrp,
                    GSTType = dealerType,
                    GSTReturnFilingPeriod = 0,
                    Address = new AddressDTO
                    {
                        GSTNo = gstin,
                        Address1 = addr1,
                        Address2 = addr2,
                        Address3 = addr3,
                        Address4 = addr4
                    }
                };

                object udtObj;
                // Rows whose GSTIN was validated in this session get their filing period, station
                // and PIN from the stored details; other rows keep filing period 0 and no station
                // or PIN.
                if (CommonFnc.CheckItemInColIfExists(m_GSTINDetCol, gstin, false, out udtObj))
                {
                    var udt = (udtGeneral)udtObj;
                    dto.GSTReturnFilingPeriod = udt.I2;
                    dto.Address.Station = udt.S3 ?? "";
                    dto.Address.PINCode = udt.S4 ?? "";
                }

                // Derive ITPAN from GSTIN (chars 3-12)
                if (!string.IsNullOrWhiteSpace(gstin) && dealerType != 3 && dealerType != 5 && gstin.Length >= 12)
                    dto.Address.ITPAN = gstin.Substring(2, 10);

                // Derive state from first 2 chars of GSTIN
                if (gstin.Length >= 2)
                {
                    // The state is looked up from the first two GSTIN characters; a null result
                    // leaves StateName empty, and StateCode is set only for a non-blank name.
                    string tinDigit = gstin.Substring(0, 2);
                    string stateName = masterService.GetStateFromTINDigit(tinDigit);
                    dto.Address.StateName = stateName ?? "";
                    if (!string.IsNullOrWhiteSpace(stateName))
                        dto.Address.StateCode = MasterHelper.MasterName2CodeIfExist(stateName, MasterConstants.STATE_MAST);
                }

                // The service's result is returned as is, and its errMsg is what processAtSaving
                // writes to the log; any exception above becomes errMsg with a false result.
                return accountService.saveAccMast4BulkCreationByGSTIN(dto, ref errMsg);
            }
            catch (Exception ex)
            {
                errMsg = ex.Message;
                return false;
            }
        }

        private void backCommandExecute(object obj)
        {
            CloseRequested?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Row editing is left to the view; these handlers only raise the matching events.
        /// </summary>
        private void addRows()
        {
            AddRowsRequested?.Invoke(this, EventArgs.Empty);
        }

        private void deleteRows()
        {
            DeleteRowsRequested?.Invoke(this, EventArgs.Empty);
        }

        private void clearAll()
        {
            ClearAllRequested?.Invoke(this, EventArgs.Empty);
        }

        private void validateGSTIN()
        {
            ValidateGSTINRequested?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Same guard as ValidateGSTINCommand, so neither command can start while a row loop is
        /// running.
        /// </summary>
        private bool canCreate() => !IsProcessing;

        private void createAccounts()
        {
            CreateRequested?.Invoke(this, EventArgs.Empty);
        }
    }
}
