/*
 * Runs one of several bulk maintenance jobs, chosen by a numeric RecType, from a single screen.
 * Initialize must be called before the screen is shown: it stores the mode, sets the title and
 * prompt, and decides which option frames appear. The OK command then validates the date range for
 * partial updates and logs a start entry. It runs the job on a dedicated STA thread through
 * RunOnStaThreadAsync, logs completion and reports the result in a success or warning popup. While
 * a job runs, IsProcessing and the main window's BulkProcessStarted flag block a second start and
 * back navigation.
 */
#nullable enable
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Controller.BusyObjects;
using Controller.Constants;
using Presentation.Commands;
using Presentation.Helpers;
using Presentation.Services;

namespace Presentation.ViewModels
{
    /// <summary>
    /// Holds the state for one screen and one run at a time. Several setters raise extra
    /// PropertyChanged notices for the computed properties that depend on them, so bindings stay in
    /// step without those properties having setters of their own.
    /// </summary>
    public class FrmUpdateMasterBalancesViewModel : INotifyPropertyChanged
    {
        private bool _isProcessing;
        private string? _tmpEventLogStr;
        /// <summary>
        /// Backing field for MasterType. The four radio properties read this value instead of
        /// keeping flags of their own, so it is the only record of the current selection.
        /// </summary>
        private int _masterType;
        private bool _processDone;
        private string? _message;
        private string? _infoText;
        private bool _isFrame1Visible;

        // Partial update fields
        private bool _isFrame2Visible;
        private bool _isOptSTPTVisible;
        /// <summary>
        /// Both dates hold DateTime.MinValue until something assigns them, and the string
        /// properties show that value as an empty text.
        /// </summary>
        private DateTime _startDateVal;
        private DateTime _endDateVal;

        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler? PropertyChanged;
        /// <summary>
        /// CallerMemberName supplies the calling property's name when no argument is given, so a
        /// bare OnPropertyChanged() inside the MasterType setter raises "MasterType".
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string? propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        #region Top Bar
        /// <summary>
        /// Initialize reads and writes TopMenu[0] without checking the count, so the collection
        /// must hold at least one entry before Initialize runs. The constructor puts exactly one
        /// entry in it.
        /// </summary>
        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; } = null!;
        #endregion

        /// <summary>
        /// The process type: 0=Master Balances, 1=Batch Price, 2=Order Price, 3=Regenerate Help (with master selection),
        /// 5=Challan Amount, 8=Regenerate Help, 4=Voucher VAT/GST Summary, 6=Auto BCN, 7=Check Incomplete Vouchers,
        /// 9=Parameter Nett Amount, 10=Call Management Vouchers, 11=Account SrNo in Bill Refs
        /// </summary>
        public int RecType { get; private set; }

        /// <summary>
        /// The master type filter: 0=All Masters, 2=Account Only, 6=Item Only, 13=STPT Only
        /// </summary>
        public int MasterType
        {
            get => _masterType;
            // Besides its own notice, the setter raises one for each Is...Selected property
            // because their getters compare against this value. Without these notices, radio
            // buttons would not refresh when the value changes from code, such as from Initialize
            // or the Select methods.
            set
            {
                _masterType = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(IsAllMasterSelected));
                OnPropertyChanged(nameof(IsAccOnlySelected));
                OnPropertyChanged(nameof(IsItemOnlySelected));
                OnPropertyChanged(nameof(IsSTPTOnlySelected));
            }
        }

        /// <summary>
        /// Set to true only after the chosen branch finishes without an exception, and set to false
        /// in the catch block.
        /// </summary>
        public bool ProcessDone
        {
            get => _processDone;
            private set { _processDone = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// For RecType=4 and RecType=11: Whether this is a partial date-range update
        /// </summary>
        public bool PartialUpdate { get; private set; }

        public string? Message
        {
            get => _message;
            set { _message = value; OnPropertyChanged(); }
        }

        public string? InfoText
        {
            get => _infoText;
            set { _infoText = value; OnPropertyChanged(); }
        }

        public bool IsProcessing
        {
            get => _isProcessing;
            // IsOkEnabled and IsMessageVisible have no setters and are computed from
            // _isProcessing, so this setter must notify them. The constructor and Initialize write
            // the field directly, which raises none of these notices.
            private set { _isProcessing = value; OnPropertyChanged(); OnPropertyChanged(nameof(IsOkEnabled)); OnPropertyChanged(nameof(IsMessageVisible)); }
        }

        public bool IsMessageVisible => !_isProcessing;
        public bool IsOkEnabled => !_isProcessing;

        /// <summary>
        /// Show master type selection frame (visible only for RecType=3)
        /// </summary>
        public bool IsFrame1Visible
        {
            get => _isFrame1Visible;
            set { _isFrame1Visible = value; OnPropertyChanged(); }
        }

        #region Radio Group Properties (Frame 1)
        /// <summary>
        /// Each radio property is a view over MasterType: the getter compares, and the setter acts
        /// only on true. A radio group pushes false to the button that loses selection, and
        /// ignoring that false keeps it from overwriting the new choice.
        /// </summary>
        public bool IsAllMasterSelected
        {
            get => MasterType == 0;
            set { if (value) MasterType = 0; }
        }

        public bool IsAccOnlySelected
        {
            get => MasterType == MasterConstants.ACC_MAST;
            set { if (value) MasterType = MasterConstants.ACC_MAST; }
        }

        public bool IsItemOnlySelected
        {
            get => MasterType == MasterConstants.ITEM_MAST;
            set { if (value) MasterType = MasterConstants.ITEM_MAST; }
        }

        public bool IsSTPTOnlySelected
        {
            get => MasterType == MasterConstants.ST_MAST;
            set { if (value) MasterType = MasterConstants.ST_MAST; }
        }
        #endregion

        #region Frame 2 - Partial Update Controls
        public bool IsFrame2Visible
        {
            get => _isFrame2Visible;
            set { _isFrame2Visible = value; OnPropertyChanged(); }
        }

        public bool IsOptSTPTVisible
        {
            get => _isOptSTPTVisible;
            set { _isOptSTPTVisible = value; OnPropertyChanged(); }
        }

        public DateTime StartDateVal
        {
            get => _startDateVal;
            // Also notifies StartDateStr, because the formatted text is a separate bound property
            // computed from the same field.
            set { _startDateVal = value; OnPropertyChanged(); OnPropertyChanged(nameof(StartDateStr)); }
        }

        public DateTime EndDateVal
        {
            get => _endDateVal;
            set { _endDateVal = value; OnPropertyChanged(); OnPropertyChanged(nameof(EndDateStr)); }
        }

        public string StartDateStr
        {
            // Shows the date as two-digit day, two-digit month and four-digit year, joined by
            // hyphens. DateTime.MinValue is treated as "no date" and shown as an empty string.
            get => _startDateVal == DateTime.MinValue ? "" : _startDateVal.ToString("dd-MM-yyyy");
            set
            {
                // Parsing uses the invariant culture and accepts three layouts: padded with
                // hyphens, unpadded day and month with hyphens, or padded with slashes. Input that
                // matches none of them, including empty text or an impossible day, leaves
                // StartDateVal unchanged.
                if (DateTime.TryParseExact(value, new[] { "dd-MM-yyyy", "d-M-yyyy", "dd/MM/yyyy" }, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime result))
                {
                    StartDateVal = result;
                }
                // The notice is raised even when parsing fails, so anything that re-reads the
                // getter gets the last valid date in padded hyphen form instead of the rejected
                // text.
                OnPropertyChanged(nameof(StartDateStr));
            }
        }

        public string EndDateStr
        {
            get => _endDateVal == DateTime.MinValue ? "" : _endDateVal.ToString("dd-MM-yyyy");
            set
            {
                // Uses the same three layouts as StartDateStr. A failed parse keeps the previous
                // EndDateVal, and the notice below still fires.
                if (DateTime.TryParseExact(value, new[] { "dd-MM-yyyy", "d-M-yyyy", "dd/MM/yyyy" }, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime result))
                {
                    EndDateVal = result;
                }
                OnPropertyChanged(nameof(EndDateStr));
            }
        }
        #endregion

        #region Commands
        public ICommand OkCommand { get; }
        public ICommand QuitCommand { get; }
        #endregion

        #region Constructor
        /// <summary>
        /// Wires both commands and sets defaults that match RecType 0. Initialize later replaces
        /// the title and message for the chosen mode.
        /// </summary>
        public FrmUpdateMasterBalancesViewModel()
        {
            OkCommand = new RelayCommand(executeOkCommand);
            QuitCommand = new RelayCommand(quitCommandExecute);

            ProcessDone = false;
            // Written through the field rather than the property, so no change notice is raised
            // here.
            _isProcessing = false;
            _tmpEventLogStr = "";

            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText = "Update Master Balances",
                    UsedForListing = false,
                    ShowStarButton = false,
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(backCommandExecute)
                }
            };

            Message = "Press 'Ok' Button to Start the Process of Masters Balance Updation";
        }

        /// <summary>
        /// Initialize this VM before showing. 
        /// </summary>
        public void Initialize(int recType, int masterType, bool partialUpdate = false)
        {
            // Assigning through the MasterType property, rather than its field, raises the radio
            // notices so the selection shown matches the value passed in. Only mode 3 shows the
            // master-type frame. The STPT option is shown only when CompSettings.SalesTaxReports
            // is set.
            RecType = recType;
            MasterType = masterType;
            PartialUpdate = partialUpdate;
            // Clears the run flag directly, without a notice, so calling Initialize again on the
            // same instance starts from an idle state.
            _isProcessing = false;
            _tmpEventLogStr = "";

            // Frame 1 (Master Type selection) visibility
            if (RecType == 3)
                IsFrame1Visible = true;
            else
                IsFrame1Visible = false;

            // STPT option visibility
            if (!CompSettings.SalesTaxReports)
                IsOptSTPTVisible = false;
            else
                IsOptSTPTVisible = true;

            // Set title and message based on recType
            if (RecType == 10)
            {
                TopMenu[0].TitleText = "Update Call Management Vouchers";
                Message = "Press OK Button to Start the Process of Call Management Vouchers Updation";
            }
            else if (RecType == 0)
            {
                TopMenu[0].TitleText = "Update Master Balances";
                Message = "Press 'Ok' Button to Start the Process of Masters Balance Updation";
            }
            else if (RecType == 1)
            {
                TopMenu[0].TitleText = "Update Batch Prices";
                Message = "Press OK Button to Start the Process of Batches Price Updation";
            }
            else if (RecType == 2)
            {
                TopMenu[0].TitleText = "Update Order Prices";
                Message = "Press OK Button to Start the Process of Orders Price Updation";
            }
            else if (RecType == 5)
            {
                TopMenu[0].TitleText = "Update Challan Prices";
                Message = "Press OK Button to Start the Process of Challan Price Updation";
            }
            else if (RecType == 3 || RecType == 8)
            {
                TopMenu[0].TitleText = "Regenerate Master Help File";
                Message = "Press OK Button to Start the Process of Regeneration of Help Files";
            }
            else if (RecType == 4)
            {
                // Picks wording by tax type. If SalesTaxType is neither 0 nor 1, neither branch
                // runs, and the title and message set earlier stay in place.
                if (CompSettings.SalesTaxType == 0)
                {
                    TopMenu[0].TitleText = "Update VAT in Vouchers";
                    Message = "Press OK Button to Start the Process of Updating VAT in Vouchers";
                }
                else if (CompSettings.SalesTaxType == 1)
                {
                    TopMenu[0].TitleText = "Updating GST in Vouchers";
                    Message = "Press OK Button to Start the Process of Updating GST in Vouchers";
                }

                // For a partial update, the frame with the two date fields is shown and both
                // fields are filled. Without PartialUpdate, the dates keep their previous values,
                // which are MinValue on a new instance.
                if (PartialUpdate)
                {
                    IsFrame2Visible = true;
                    // Fills both dates with the first voucher date, or with CompSettings.CurFY if
                    // reading that date fails.
                    initializeDateFields();
                }
            }
            else if (RecType == 6)
            {
                TopMenu[0].TitleText = "Auto Generate BCN";
                Message = "Press OK Button to Start the Process of Generating Auto BCN";
            }
            else if (RecType == 7)
            {
                TopMenu[0].TitleText = "Check Incomplete Vouchers";
                Message = "Press OK Button to Start the Process of Checking Incomplete Vouchers";
                // Mode 7 is the only mode that turns on the star button in the top bar.
                TopMenu[0].ShowStarButton = true;
            }
            else if (RecType == 9)
            {
                TopMenu[0].TitleText = "Update Parameter Nett Amount";
                Message = "Press OK Button to Start the Process of Parameter Nett Amount Updation";
            }
            else if (RecType == 11)
            {
                Message = "Press OK Button to Start the Process of Updating Account SrNo in Bill References.";

                // Mode 11 shows the date frame under the same rule as mode 4.
                if (PartialUpdate)
                {
                    IsFrame2Visible = true;
                    initializeDateFields();
                }
            }
        }

        /// <summary>
        /// Returns false and shows a fixed popup when CommonFunctions.ValidDateInCurFY rejects the
        /// start date as outside the current financial year. The popup uses its own text rather
        /// than the errMsg returned by that call.
        /// </summary>
        public bool ValidateStartDate()
        {
            if (!CommonFunctions.ValidDateInCurFY(StartDateVal, "", out string errMsg))
            {
                PopupService.Instance.FieldInvalidMsg("Start Date is going out of Current Financial Year.", "Invalid Date !");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Checks the financial year first, then the order of the two dates. Equal start and end
        /// dates pass. An end date one day before the start fails with the ordering popup.
        /// </summary>
        public bool ValidateEndDate()
        {
            if (!CommonFunctions.ValidDateInCurFY(EndDateVal, "", out string errMsg))
            {
                PopupService.Instance.FieldInvalidMsg("End Date is going out of Current Financial Year.", "Invalid Date !");
                return false;
            }

            if (EndDateVal < StartDateVal)
            {
                PopupService.Instance.FieldInvalidMsg("Ending date should not be before the starting date.", "Invalid Date !");
                return false;
            }

            return true;
        }

        /// <summary>
        /// These methods are the code-side equivalents of the radio setters. Each one goes through
        /// MasterType, so all four radio properties are notified.
        /// </summary>
        public void SelectAllMasters()
        {
            MasterType = 0;
        }

        public void SelectAccOnly()
        {
            MasterType = MasterConstants.ACC_MAST;
        }

        public void SelectItemOnly()
        {
            MasterType = MasterConstants.ITEM_MAST;
        }

        public void SelectSTPTOnly()
        {
            MasterType = MasterConstants.ST_MAST;
        }

        #endregion

        #region Private Methods
        /// <summary>
        /// While a job runs the press is ignored; otherwise only the current content is cleared.
        /// After a run, executeOkCommand calls ClearAll instead.
        /// </summary>
        private void backCommandExecute(object? obj)
        {
            if (!_isProcessing)
                NavigationService.Instance.ClearContent();
        }

        private void quitCommandExecute(object? obj)
        {
            // Behaves the same as the back arrow: nothing happens while a job runs.
            if (!_isProcessing)
                NavigationService.Instance.ClearContent();
        }

        /// <summary>
        /// Runs an action on an STA thread and returns a task.
        /// </summary>
        private Task RunOnStaThreadAsync(Action action)
        {
            // Each call starts a new thread set to the single-threaded apartment, for work that
            // must run in STA. The TaskCompletionSource turns the thread's outcome into an
            // awaitable Task. An exception thrown by the action is stored on the task and rethrown
            // at the await, so it reaches the catch in executeOkCommand.
            var tcs = new TaskCompletionSource<bool>();
            var thread = new Thread(() =>
            {
                try
                {
                    action();
                    tcs.SetResult(true);
                }
                catch (Exception ex)
                {
                    tcs.SetException(ex);
                }
            });
            // The apartment state has to be set before Start; .NET throws if it is changed after
            // the thread has started.
            thread.SetApartmentState(ApartmentState.STA);
            // A new Thread is a foreground thread by default, so the process does not exit while a
            // job is still running on it.
            thread.Start();
            return tcs.Task;
        }

        private string getSalesTaxTypeStr()
        {
            // Maps 0 to "VAT" and 1 to "GST". Any other value gives an empty string, which leaves
            // a double space in the log text around the missing tax name.
            if (CompSettings.SalesTaxType == 0) return "VAT";
            if (CompSettings.SalesTaxType == 1) return "GST";
            return "";
        }

        private string formatDateNow()
        {
            // MMM uses the current culture's abbreviated month name, so the log text depends on
            // the machine's culture. formatTimeNow uses the 24-hour clock.
            return DateTime.Now.ToString("dd-MMM-yyyy");
        }

        private string formatTimeNow()
        {
            return DateTime.Now.ToString("HH:mm:ss");
        }

        private void initializeDateFields()
        {
            try
            {
                // If the value cannot be converted to DateTime, the cast throws. The bare catch
                // also handles any failure while reading the property, so both dates always
                // receive a value.
                DateTime firstVchDate = (DateTime)BusyObj.fi1.GetFirstVchDate;
                StartDateVal = firstVchDate;
                EndDateVal = firstVchDate;
            }
            catch
            {
                // The fallback sets both dates to the same value, so ValidateEndDate's ordering
                // check passes unless the user edits one of them.
                StartDateVal = CompSettings.CurFY;
                EndDateVal = CompSettings.CurFY;
            }
        }

        /// <summary>
        /// The whole run happens in this handler. It validates, marks the run as busy, shows the
        /// overlay, runs the selected branch, and then uses finally to hide the overlay, show the
        /// result popup, clear the flags and close the screen.
        /// </summary>
        private async void executeOkCommand(object? obj)
        {
            // Stops a second run while one is in progress. The bound button is also disabled
            // through IsOkEnabled, and this check also covers calls that do not come from the
            // button.
            if (_isProcessing)
                return;

            string headMsg = "";
            bool skipClearNavigation = false;

            // Capture values before processing starts
            int recType = RecType;
            // Properties are copied into locals before any await. The lambdas running on the STA
            // thread, and the code after each await, then see fixed values even if a binding
            // changes a property during the run.
            int targetMasterType = MasterType;
            bool partialUpdate = PartialUpdate;
            DateTime startDate = StartDateVal;
            DateTime endDate = EndDateVal;

            // Validate dates if partial update
            if (partialUpdate)
            {
                // Only modes 4 and 11 use a date range. Because of short-circuit evaluation, the
                // end date is checked only when the start date is valid. These returns happen
                // before IsProcessing is set, so there is nothing to reset.
                if (recType == 4 || recType == 11)
                {
                    if (!ValidateStartDate() || !ValidateEndDate())
                        return;
                }
            }

            // Regenerate master help
            if (recType == 3)
                recType = 8;

            // Start process
            IsProcessing = true;
            // By this point mode 3 has been turned into 8, so both modes run the help regeneration
            // branch with the selected master type. The main window flag is cleared again in
            // finally.
            MainWindowViewModel.Instance.BulkProcessStarted = true;

            // Uses the title chosen by Initialize, or the default text if the menu is empty or the
            // title is blank. For mode 1 the overlay reads "Update Batch Prices process is
            // running. Please wait...".
            string bulkTitle = TopMenu.Count > 0 && !string.IsNullOrWhiteSpace(TopMenu[0].TitleText)
                ? TopMenu[0].TitleText
                : "Update Master Balances";
            PopupService.Instance.ShowBusyOverlay($"{bulkTitle} process is running. Please wait...",
                "",
                false,
                false);

            _tmpEventLogStr = "";
            // resultTitle and resultMessage stay null unless a branch sets them, and finally shows
            // a popup only when both are set. Mode 7, a mode 4 run whose tax type matches neither
            // known value, and an unmatched mode all finish without a popup.
            string? resultTitle = null;
            string? resultMessage = null;
            bool resultIsSuccess = true;

            try
            {
                #region Update Call Management Vouchers
                if (recType == 10)
                {
                    headMsg = "'Updating Call Management Vouchers' started on " + formatDateNow() + " at " + formatTimeNow();
                    // Each logged mode writes a start entry before the job and a completion entry
                    // after it. If the job throws, only the start entry exists, because control
                    // jumps to the catch.
                    BusyObj.os.SaveAdminTaskUserLog("M06-02", headMsg, "", 3, headMsg);

                    // The job runs on the STA thread. After the await, execution resumes in the
                    // captured context, so the log calls and property updates that follow run
                    // where the handler started.
                    await RunOnStaThreadAsync(() =>
                    {
                        BusyObj.cPWE.UpdateCRMVouchers(true);
                    });

                    headMsg = "'Updating Call Management Vouchers' completed on " + formatDateNow() + " at " + formatTimeNow();
                    BusyObj.os.SaveAdminTaskUserLog("M06-02-13", headMsg, "", 3, headMsg);

                    resultTitle = "Update Call Management Vouchers !";
                    resultMessage = "Call Management Vouchers updated successfully !!!";
                }
                #endregion

                #region Update Master Balances
                else if (recType == 0)
                {
                    headMsg = "'Updating Master Balances' started on " + formatDateNow() + " at " + formatTimeNow();
                    BusyObj.os.SaveAdminTaskUserLog("M06-02", headMsg, "", 3, headMsg);

                    await RunOnStaThreadAsync(() =>
                    {
                        BusyObj.cPWE.UpdateMasterBalances(true);
                    });

                    headMsg = "'Updating Master Balances' completed on " + formatDateNow() + " at " + formatTimeNow();
                    BusyObj.os.SaveAdminTaskUserLog("M06-02", headMsg, "", 3, headMsg);

                    resultTitle = "Update Master Balances !";
                    resultMessage = "Balances Updated Successfully !!!";

                    // Runs only after the job and both log writes have succeeded; any earlier
                    // exception skips it.
                    BusyObj.os1.SaveActionData(0, false);
                }
                #endregion

                #region Update Batch Price
                else if (recType == 1)
                {
                    headMsg = "'Updating Batch Price' started on " + formatDateNow() + " at " + formatTimeNow();
                    BusyObj.os.SaveAdminTaskUserLog("M06-06-01", headMsg, "", 3, headMsg);

                    await RunOnStaThreadAsync(() =>
                    {
                        // The batch, order and challan modes all call UpdatePriceForReferences and
                        // differ only in the integer they pass: 2 here, 4 for orders, 3 for
                        // challans.
                        BusyObj.cPWE.UpdatePriceForReferences(2);
                    });

                    headMsg = "'Updating Batch Price' completed on " + formatDateNow() + " at " + formatTimeNow();
                    BusyObj.os.SaveAdminTaskUserLog("M06-06-01", headMsg, "", 3, headMsg);

                    resultTitle = "Update Batch Prices !";
                    resultMessage = "Prices Updated Successfully !!!";
                }
                #endregion

                #region Update Order Price
                else if (recType == 2)
                {
                    headMsg = "'Updating Order Price' started on " + formatDateNow() + " at " + formatTimeNow();
                    BusyObj.os.SaveAdminTaskUserLog("M06-06-02", headMsg, "", 3, headMsg);

                    await RunOnStaThreadAsync(() =>
                    {
                        BusyObj.cPWE.UpdatePriceForReferences(4);
                    });

                    headMsg = "'Updating Order Price' completed on " + formatDateNow() + " at " + formatTimeNow();
                    BusyObj.os.SaveAdminTaskUserLog("M06-06-02", headMsg, "", 3, headMsg);

                    resultTitle = "Update Order Prices !";
                    resultMessage = "Prices Updated Successfully !!!";
                }
                #endregion

                #region Update Challan Price
                else if (recType == 5)
                {
                    headMsg = "'Updating Challan Amount' started on " + formatDateNow() + " at " + formatTimeNow();
                    BusyObj.os.SaveAdminTaskUserLog("M06-06-03", headMsg, "", 3, headMsg);

                    await RunOnStaThreadAsync(() =>
                    {
                        BusyObj.cPWE.UpdatePriceForReferences(3);
                    });

                    headMsg = "'Updating Challan Amount' completed on " + formatDateNow() + " at " + formatTimeNow();
                    BusyObj.os.SaveAdminTaskUserLog("M06-06-03", headMsg, "", 3, headMsg);

                    resultTitle = "Update Challan Prices !";
                    resultMessage = "Prices Updated Successfully !!!";
                }
                #endregion

                #region Regenerate Master Help Files
                else if (recType == 8)
                {
                    headMsg = "'Regenerating Master Help Files' started on " + formatDateNow() + " at " + formatTimeNow();
                    BusyObj.os.SaveAdminTaskUserLog("M06-03", headMsg, "", 3, headMsg);

                    // strMsg is local to the lambda and passed by ref. Selecting ST_MAST
                    // regenerates ST and then PT. Any other value, including 0 for all masters, is
                    // passed on unchanged in a single call.
                    await RunOnStaThreadAsync(() =>
                    {
                        string strMsg = "";
                        if (targetMasterType == MasterConstants.ST_MAST)
                        {
                            BusyObj.cRewrite.RegenHelp1(ref strMsg, MasterConstants.ST_MAST, true, true);
                            BusyObj.cRewrite.RegenHelp1(ref strMsg, MasterConstants.PT_MAST, true, true);
                        }
                        else
                        {
                            BusyObj.cRewrite.RegenHelp1(ref strMsg, targetMasterType, true, true);
                        }
                    });

                    headMsg = "'Regenerating Master Help Files' completed on " + formatDateNow() + " at " + formatTimeNow();
                    BusyObj.os.SaveAdminTaskUserLog("M06-03", headMsg, "", 3, headMsg);

                    resultTitle = "Regeneration Completed !";
                    resultMessage = "Help Files Regenerated Successfully !!!";

                    BusyObj.os1.SaveActionData(8, false);
                }
                #endregion

                #region Update Voucher VAT/GST Summary
                else if (recType == 4)
                {
                    string taxTypeStr = getSalesTaxTypeStr();

                    if (partialUpdate)
                    {
                        // A partial run's log text includes the range, with both dates in day,
                        // abbreviated month and year form. A complete run names no range.
                        headMsg = "'Updating Partial Voucher " + taxTypeStr + " Summary'";
                        headMsg += " from " + startDate.ToString("dd-MMM-yyyy") + " To " + endDate.ToString("dd-MMM-yyyy");
                    }
                    else
                    {
                        headMsg = "'Updating Complete Voucher " + taxTypeStr + " Summary'";
                    }
                    headMsg += " started on " + formatDateNow() + " at " + formatTimeNow();
                    BusyObj.os.SaveAdminTaskUserLog("M06-04", headMsg, "", 3, headMsg);

                    string strMsg = "";

                    await RunOnStaThreadAsync(() =>
                    {
                        // The four-argument overload is used only for a partial run, so the
                        // partialUpdate it passes is always true there. A complete run uses the
                        // one-argument overload.
                        if (partialUpdate)
                        {
                            BusyObj.cPWE.UpdateVoucherVATGSTSum(true, startDate, endDate, partialUpdate);
                        }
                        else
                        {
                            BusyObj.cPWE.UpdateVoucherVATGSTSum(true);
                        }
                    });

                    headMsg = "'Updating Voucher " + taxTypeStr + " Summary' completed on " + formatDateNow() + " at " + formatTimeNow();
                    BusyObj.os.SaveAdminTaskUserLog("M06-04", headMsg, "", 3, headMsg);

                    // When Country is 1, one combined VAT and GST title is used; otherwise the
                    // title depends on SalesTaxType. In both cases an empty strMsg saves action 4
                    // with false and gives a success popup. A non-empty strMsg saves it with true
                    // and shows strMsg in a warning.
                    if (CompSettings.Country == 1)
                    {
                        if (string.IsNullOrWhiteSpace(strMsg))
                        {
                            resultTitle = "Update Vouchers VAT & GST Summary !";
                            resultMessage = "Vouchers Updated Successfully !!!";
                            BusyObj.os1.SaveActionData(4, false);
                        }
                        else
                        {
                            resultTitle = "Process Cancel !";
                            resultMessage = strMsg;
                            resultIsSuccess = false;
                            BusyObj.os1.SaveActionData(4, true);
                        }
                    }
                    else
                    {
                        if (string.IsNullOrWhiteSpace(strMsg))
                        {
                            BusyObj.os1.SaveActionData(4, false);
                            if (CompSettings.SalesTaxType == 0)
                            {
                                resultTitle = "Update Vouchers VAT Summary !";
                                resultMessage = "Vouchers Updated Successfully !!!";
                            }
                            else if (CompSettings.SalesTaxType == 1)
                            {
                                resultTitle = "Update Vouchers GST Summary !";
                                resultMessage = "Vouchers Updated Successfully !!!";
                            }
                        }
                        else
                        {
                            resultTitle = "Process Cancel !";
                            resultMessage = strMsg;
                            resultIsSuccess = false;
                            BusyObj.os1.SaveActionData(4, true);
                        }
                    }
                }
                #endregion

                #region Auto BCN
                else if (recType == 6)
                {
                    // Two separate STA runs happen in order: the second starts only after the
                    // first completes, and if the first throws, the second is skipped. This mode
                    // writes no admin log entries.
                    await RunOnStaThreadAsync(() =>
                    {
                        BusyObj.cPWE.GenerateAutoBCN();
                    });

                    await RunOnStaThreadAsync(() =>
                    {
                        BusyObj.fi1.RepPendingQtyForGenBCN();
                    });

                    resultTitle = "Auto BCN Generation !";
                    resultMessage = "BCN Generated Successfully !!!";
                }
                #endregion

                #region Check Incomplete Vouchers
                else if (recType == 7)
                {
                    headMsg = "'Checking of Incomplete Vouchers' started on " + formatDateNow() + " at " + formatTimeNow();
                    BusyObj.os.SaveAdminTaskUserLog("M06-09", headMsg, "", 3, headMsg);
                    // Cleared again here even though it was already emptied just before the try
                    // block.
                    _tmpEventLogStr = "";

                    // Reset exclusive mode before launching the report.
                    try
                    {
                        // A failure of this reset is swallowed so the report still launches.
                        BusyObj.fi1.ResetExclusiveMode();
                    }
                    catch
                    {
                        // Ignore failures of this cleanup step.
                    }

                    // Do NOT clear navigation stack here; the report must remain open.
                    skipClearNavigation = true;

                    // Set before the launch, so navigation is left alone even if the launch
                    // throws. Dispatcher.Invoke runs the delegate on the UI thread synchronously
                    // and does not return until it finishes.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        Controller.Reports.ReportLauncher.LaunchByRepID(368, "");
                    });
                }
                #endregion

                #region Update Parameter Nett Amount
                else if (recType == 9)
                {
                    headMsg = "'Updating Parameter Nett Amount' started on " + formatDateNow() + " at " + formatTimeNow();
                    BusyObj.os.SaveAdminTaskUserLog("M06-06-04", headMsg, "", 3, headMsg);

                    await RunOnStaThreadAsync(() =>
                    {
                        BusyObj.cPWE.UpdateItemParamNettAmount();
                    });

                    headMsg = "'Updating Parameter Nett Amount' completed on " + formatDateNow() + " at " + formatTimeNow();
                    BusyObj.os.SaveAdminTaskUserLog("M06-06-04", headMsg, "", 3, headMsg);

                    resultTitle = "Update Parameter Nett Amount !";
                    resultMessage = "Parameter Nett Amount Updated Successfully !!!";
                }
                #endregion

                #region Update Account SrNo in Bill References
                else if (recType == 11)
                {
                    // Uses the date range captured before validation. Unlike the other logged
                    // modes, this branch saves no admin log entry.
                    await RunOnStaThreadAsync(() =>
                    {
                        BusyObj.cPWE.UpdateAccVoucherItemSrNoInBillRefs(true, startDate, endDate);
                    });

                    headMsg = "'Updating Account SrNo in Bill References completed on " + formatDateNow() + " at " + formatTimeNow();
                    resultTitle = "Update Account SrNo !";
                    resultMessage = "Account SrNo Updated Successfully !!!";
                }
                #endregion

                // Success
                ProcessDone = true;

                // Reached after whichever branch ran, including none for an unmatched mode. The
                // return still runs the finally block.
                InfoText = "";
                return;
            }
            catch (Exception ex)
            {
                // Catches any exception from the log calls, the jobs or the report launch. The
                // popup is left to finally, so the warning appears only after the busy overlay has
                // been hidden.
                ProcessDone = false;
                Message = "Process failed.";
                resultTitle = "Error";
                resultMessage = "Error during process: " + ex.Message;
                resultIsSuccess = false;
                return;
            }
            finally
            {
                // Runs on every exit after the overlay was shown, whether by success, failure or
                // return, so the overlay is always hidden before any result popup.
                PopupService.Instance.HideBusyOverlay();

                if (resultTitle != null && resultMessage != null)
                {
                    if (resultIsSuccess)
                    {
                        PopupService.Instance.ShowSuccess(
                            resultTitle,
                            resultMessage);
                    }
                    else
                    {
                        PopupService.Instance.ShowWarning(
                            resultTitle,
                            resultMessage);
                    }
                }

                // Both flags are cleared before navigation, so a later screen does not see the
                // bulk process as still running, and the OK button is enabled again.
                MainWindowViewModel.Instance.BulkProcessStarted = false;
                IsProcessing = false;

                if (!skipClearNavigation)
                {
                    // Every run except mode 7 ends with ClearAll, including failed runs, once
                    // ShowSuccess or ShowWarning has returned. ClearAll is used instead of the
                    // ClearContent called by the back and quit commands.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        NavigationService.Instance.ClearAll();
                    });
                }
            }
        }
        #endregion
    }
}
