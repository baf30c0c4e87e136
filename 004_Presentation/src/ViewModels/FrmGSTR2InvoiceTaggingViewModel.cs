/*
 * Backs a WPF form that sets the ITC claimed status, claimed return period, GSTR-2B status and
 * GSTR-2B period for a batch of vouchers, then writes them through IGSTRepository. The caller
 * passes an eleven-item list to SetData. SetData splits the packed defaults, stores the selected
 * and pending voucher lists, and calls setData4Opt to fill the combo selections for one mode.
 * After that, toggling IsSelectedVoucher or IsAllPendingVoucher reruns setData4Opt for the other
 * list. Assigning a status shows or hides and clears its period through enableDisableMonth or
 * enableDisableGSTR2BMonth, so statuses must be set before their periods. SaveRec converts the
 * selections back to codes and financial months, fills _oCol for GetData, and updates each voucher
 * code in turn, reporting failures through PopupService.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Collections.ObjectModel;
using Controller.Constants;
using Controller.Helpers;
using Controller.Interfaces;
using Controller.Registry;
using Heimdall;
using Presentation.Commands;
using Presentation.Helpers;
using Presentation.Services;
using Presentation.ViewModels;

namespace Presentation.ViewModels
{
    /// <summary>
    /// The active voucher pair is _codeCol and _vchNumDateCol, and SaveRec reads only those two;
    /// after SetData they point at whichever lists setData4Opt last chose.
    /// </summary>
    public class FrmGSTR2InvoiceTaggingViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Taken from SetData item [7]; when true the form opens in pending-voucher mode instead of
        /// selected-voucher mode.
        /// </summary>
        private bool _isAltF4Mode;
        private string _defStatusStr;
        private string _defGSTR2BStatusStr;
        /// <summary>
        /// Claimed month from the packed header; when non-zero it overrides _defMonthVal in
        /// selected mode.
        /// </summary>
        private int _defClaimedMonth;
        /// <summary>
        /// Only compared with zero. When it is zero and the GSTR-2B status is Found or empty, the
        /// period comes from _defGSTR2BRetPd instead of _defGSTR2BMonthStr.
        /// </summary>
        private int _defGSTR2BMonth;
        /// <summary>
        /// Financial month used to preselect the return period; a value outside 1 to 12 yields an
        /// empty selection.
        /// </summary>
        private int _defMonthVal;
        private string _defGSTR2BRetPd;
        private string _defGSTR2BMonthStr;
        private string _selectITCStatus;

        /// <summary>
        /// Voucher codes that SaveRec updates; setData4Opt points this at either _selCodeCol or
        /// _penCodeCol.
        /// </summary>
        private List<long> _codeCol = new List<long>();
        /// <summary>
        /// Packed per-voucher details matched to _codeCol by index. Each entry is split on char 253
        /// into prefix/suffix, voucher date, financial year, a second date and a flag field.
        /// </summary>
        private List<string> _vchNumDateCol = new List<string>();
        private List<string> _oCol = new List<string>();
        private List<long> _penCodeCol = new List<long>();
        private List<string> _penVchNumDateCol = new List<string>();
        /// <summary>
        /// Keeps the codes received in SetData, so returning to selected mode after pending mode
        /// can restore _codeCol.
        /// </summary>
        private List<long> _selCodeCol = new List<long>();
        private List<string> _selVchNumDateCol = new List<string>();
        /// <summary>
        /// Invoice date from SetData; validateMonthEntry skips its check when this is MinValue.
        /// </summary>
        private System.DateTime _vchDate;
        private bool _isSelectedVoucher = true;
        private string _formTitle = "ITC Claimed Status";
        /// <summary>
        /// Stays false if SetData rejects its input, so the mode properties then only flip the flag
        /// without reloading any selections.
        /// </summary>
        private bool _isDataLoaded;                                   // ignore combo changes before data load
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Callers in this class pass the name explicitly with nameof, so CallerMemberName only
        /// supplies it when the argument is omitted.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
            => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

        #region Properties

        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

        /// <summary>
        /// Same list instance that SaveRec clears and refills and that GetData returns.
        /// </summary>
        public List<string> OCol { get { return _oCol; } }

        /// <summary>
        /// Becomes true only after every code in a SaveRec call has been written, and nothing
        /// resets it to false.
        /// </summary>
        public bool Saved { get; private set; }

        // ITC Claimed Status options
        public ObservableCollection<String> SelectITCStatusList { get; set; }
        // Return Period month options
        public ObservableCollection<String> SelectReturnPeriodList { get; set; }
        // GSTR-2B status options
        public ObservableCollection<String> SelectGSTR2BStatusList { get; set; }
        // GSTR-2B return period options
        public ObservableCollection<String> SelectGSTR2BPeriodList { get; set; }

        /// <summary>
        /// IsSelectedVoucher and IsAllPendingVoucher share _isSelectedVoucher, so each setter
        /// raises both notifications to keep a pair of radio buttons in step.
        /// </summary>
        public bool IsSelectedVoucher
        {
            get { return _isSelectedVoucher; }
            set
            {
                if (_isSelectedVoucher == value)
                    return;
                _isSelectedVoucher = value;
                OnPropertyChanged(nameof(IsSelectedVoucher));
                OnPropertyChanged(nameof(IsAllPendingVoucher));
                // Recursion stops here: setData4Opt assigns IsSelectedVoucher the same value
                // again, which hits the equality check above and returns.
                if (_isDataLoaded)
                    setData4Opt(value);
            }
        }

        public bool IsAllPendingVoucher
        {
            get { return !_isSelectedVoucher; }
            set
            {
                // Compares with the negated value because this property is the inverse of the
                // stored flag; for example, setting true while _isSelectedVoucher is false changes
                // nothing.
                if (_isSelectedVoucher == !value)
                    return;
                _isSelectedVoucher = !value;
                OnPropertyChanged(nameof(IsAllPendingVoucher));
                OnPropertyChanged(nameof(IsSelectedVoucher));
                if (_isDataLoaded)
                    setData4Opt(!value);
            }
        }

        public string SelectITCStatus
        {
            get { return _selectITCStatus; }
            set
            {
                _selectITCStatus = value;
                OnPropertyChanged(nameof(SelectITCStatus));
                // Return-period visibility is recomputed only in selected mode; in pending mode
                // the status changes without showing or clearing the return period.
                if (IsSelectedVoucher)
                    enableDisableMonth();
            }
        }

        public bool IsReturnPeriodVisible
        {
            get { return _isReturnPeriodVisible; }
            set
            {
                _isReturnPeriodVisible = value;
                OnPropertyChanged(nameof(IsReturnPeriodVisible));
            }
        }

        public string SelectReturnPeriod
        {
            get { return _selectReturnPeriod; }
            set
            {
                _selectReturnPeriod = value;
                OnPropertyChanged(nameof(SelectReturnPeriod));
            }
        }

        public string SelectGSTR2BStatus
        {
            get { return _selectGSTR2BStatus; }
            set
            {
                _selectGSTR2BStatus = value;
                OnPropertyChanged(nameof(SelectGSTR2BStatus));
                // Runs on every assignment, including those from setData4Opt, and clears
                // SelectGSTR2BPeriod unless the status is Found.
                enableDisableGSTR2BMonth();
            }
        }

        public bool IsGSTR2BPeriodVisible
        {
            get { return _isGSTR2BPeriodVisible; }
            set
            {
                _isGSTR2BPeriodVisible = value;
                OnPropertyChanged(nameof(IsGSTR2BPeriodVisible));
            }
        }

        public string SelectGSTR2BPeriod
        {
            get { return _selectGSTR2BPeriod; }
            set
            {
                _selectGSTR2BPeriod = value;
                OnPropertyChanged(nameof(SelectGSTR2BPeriod));
            }
        }

        public string FormTitle
        {
            get { return _formTitle; }
            set
            {
                _formTitle = value;
                OnPropertyChanged(nameof(FormTitle));
            }
        }

        private bool _isReturnPeriodVisible;
        private string _selectReturnPeriod;
        private string _selectGSTR2BStatus;
        private bool _isGSTR2BPeriodVisible;
        private string _selectGSTR2BPeriod;

        #endregion

        #region Constructor

        public FrmGSTR2InvoiceTaggingViewModel()
        {
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    // This title is independent of _formTitle; changing FormTitle does not update
                    // this menu item.
                    TitleText = "ITC Claimed Status",
                    UsedForListing = false,
                    StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(backCommandExecute)
                }
            };

            // The option lists are built once here from CompSettings.CurFY, so the period choices
            // reflect the financial year current at construction.
            initializeLists();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Receives the dialog input:
        ///   [0] _defStatusStr|_defGSTR2BStatusStr|_defClaimedMonth|_defGSTR2BMonth
        ///   [1] _codeCol List<long>
        ///   [2] _defMonthVal int
        ///   [3] _vchNumDateCol List<String>
        ///   [4] _penCodeCol List<long>
        ///   [5] _penVchNumDateCol List<String>
        ///   [6] (unused param)
        ///   [7] _isAltF4Mode bool
        ///   [8] _defGSTR2BRetPd String
        ///   [9] _defGSTR2BMonthStr String
        ///   [10] _vchDate Date
        /// </summary>
        public void SetData(List<object> iCol)
        {
            // Fewer than eleven items leaves all state at its defaults and _isDataLoaded false.
            if (iCol == null || iCol.Count < 11)
                return;

            // [0] ITC status info separated by ý
            char sep = Convert.ToChar(253);
            // A null item 0 becomes an empty string, which splits into one empty part; missing or
            // non-numeric month parts fall back to 0.
            var statusParts = (iCol[0]?.ToString() ?? "").Split(sep);
            _defStatusStr = statusParts.Length > 0 ? statusParts[0] : "";
            _defGSTR2BStatusStr = statusParts.Length > 1 ? statusParts[1] : "";
            _defClaimedMonth = statusParts.Length > 2 ? (int.TryParse(statusParts[2], out int cm) ? cm : 0) : 0;
            _defGSTR2BMonth = statusParts.Length > 3 ? (int.TryParse(statusParts[3], out int gm) ? gm : 0) : 0;

            // Each item is checked by type, so a wrong type or null gives an empty list, 0, false
            // or MinValue rather than an exception. Item [6] is not read.
            _codeCol = iCol[1] as List<long> ?? new List<long>();
            _defMonthVal = iCol[2] is int m ? m : 0;
            _vchNumDateCol = iCol[3] as List<string> ?? new List<string>();
            _penCodeCol = iCol[4] as List<long> ?? new List<long>();
            _penVchNumDateCol = iCol[5] as List<string> ?? new List<string>();
            // Stores the same list references, so pending mode can swap _codeCol and
            // _vchNumDateCol away and selected mode can point back to them.
            _selCodeCol = _codeCol;
            _selVchNumDateCol = _vchNumDateCol;
            _isAltF4Mode = iCol[7] is bool b ? b : false;
            _defGSTR2BRetPd = iCol[8]?.ToString() ?? "";
            _defGSTR2BMonthStr = iCol[9]?.ToString() ?? "";
            _vchDate = iCol[10] is DateTime dt ? dt : DateTime.MinValue;

            // Alt mode starts in pending mode. _isDataLoaded is set only after this call, so the
            // IsSelectedVoucher assignment inside setData4Opt does not start a second load.
            setData4Opt(!_isAltF4Mode);
            _isDataLoaded = true;
        }

        // fills the combo selections for selected or pending vouchers
        private void setData4Opt(bool selectedVch)
        {
            // Brings the radio flag in line when called from SetData; when called from the setters
            // the value already matches and the setter returns at once.
            IsSelectedVoucher = selectedVch;

            if (selectedVch)
            {
                _codeCol = _selCodeCol;
                _vchNumDateCol = _selVchNumDateCol;
                // ── Selected vouchers mode ──────────────────────────────────
                int statusInt = getStatusStr2Int(_defStatusStr);
                // Default statuses 2 to 5 are shown as they are. Pending, Claimed, All Ineligible
                // and unrecognised text (codes 0, 1 and 6) fall through to the rules below.
                if (statusInt == 2 || statusInt == 3 || statusInt == 4 || statusInt == 5)
                {
                    // Status is assigned before the return period further down, because in
                    // selected mode this setter may clear SelectReturnPeriod through
                    // enableDisableMonth.
                    SelectITCStatus = _defStatusStr;
                }
                else
                {
                    int claimStatus = 0;
                    // Only the first voucher decides the status. Its fifth field is read as a
                    // code: "4" goes through getInputTypeStr to "Section 16(4)-ITC None"; 0, 2, 3
                    // or a missing field give Claimed; any other value leaves SelectITCStatus
                    // unchanged.
                    if (getStatusStr2Int(_defStatusStr) != 1 && _vchNumDateCol.Count > 0)
                    {
                        char sep = Convert.ToChar(253);
                        var vchParts = _vchNumDateCol[0].Split(sep);
                        if (vchParts.Length > 4) int.TryParse(vchParts[4], out claimStatus);
                        switch (claimStatus)
                        {
                            case 1:
                            case 5:
                            case 4:
                                int vchType = 0;
                                if (_codeCol.Count > 0)
                                {
                                    string validAlt;
                                    // A non-empty validation message is only shown, and the status
                                    // is still chosen. For codes 1, 4 and 5, getInputTypeStr
                                    // ignores vchType, so the result depends only on claimStatus.
                                    vchType = ServiceRegistry.Resolve<IGSTRepository>().getVchTypeFromVchCode(_codeCol[0], out validAlt);
                                    if (!string.IsNullOrEmpty(validAlt))
                                        PopupService.Instance.ShowError("Error", validAlt);
                                }
                                SelectITCStatus = getInputTypeStr(vchType, claimStatus);
                                break;
                            case 0:
                            case 2:
                            case 3:
                                SelectITCStatus = getStatusInt2Str(1);
                                break;
                        }
                    }
                    else
                    {
                        SelectITCStatus = getStatusInt2Str(1);
                    }
                }

                // claimed month handling
                if (_defClaimedMonth != 0)
                {
                    _defMonthVal = _defClaimedMonth;
                }

                // Set before the GSTR-2B period below, because this setter clears the period when
                // the status is not Found.
                SelectGSTR2BStatus = _defGSTR2BStatusStr;

            }
            else
            {
                // ── Pending vouchers mode ────────────────────────────────────
                _codeCol = _penCodeCol;
                // The pending lists replace the selected ones until selected mode is chosen
                // again, which restores the original codes.
                _vchNumDateCol = _penVchNumDateCol;

                // Pending mode starts with an empty GSTR-2B status (code 0 maps to an empty
                // string), which hides and clears the period.
                SelectGSTR2BStatus = getGSTR2BStatusInt2Str(0);
                // Overwrites the stored default, so switching back to selected mode afterwards
                // shows Claimed rather than the status received in SetData.
                _defStatusStr = getStatusInt2Str(1);
                // In pending mode this assignment leaves return-period visibility untouched,
                // because IsSelectedVoucher is false.
                SelectITCStatus = _defStatusStr;

            }

            // Return Period combo
            SelectReturnPeriod = getMonthInt2Str(_defMonthVal);

            // GSTR-2B Period combo
            if (_defGSTR2BMonth == 0)
            {
                // With no stored GSTR-2B month and a Found or empty status, the period is taken
                // from _defGSTR2BRetPd as it is, and the reformatting below is skipped.
                if (getGSTR2BStatusStr2Int(SelectGSTR2BStatus) == 1 || string.IsNullOrEmpty(SelectGSTR2BStatus))
                {
                    SelectGSTR2BPeriod = _defGSTR2BRetPd;
                    return;
                }
            }
            // Reached when a GSTR-2B month is stored or the status is anything other than Found or
            // empty; an empty _defGSTR2BMonthStr leaves the period as the status setter left it.
            if (!string.IsNullOrEmpty(_defGSTR2BMonthStr))
            {
                // e.g. "Apr-25"
                var parts = _defGSTR2BMonthStr;
                if (parts.Length >= 3)
                {
                    var month = parts.Substring(0, 3);
                    // The first three characters become the month, and "20" is prefixed to the
                    // last two. A string of three or four characters gives an empty year, so "Apr"
                    // becomes "Apr - ".
                    var year = parts.Length >= 5 ? "20" + parts.Substring(parts.Length - 2) : "";
                    SelectGSTR2BPeriod = month + " - " + year;           // e.g. "Apr-25" → "Apr - 2025"
                }
            }
        }

        // oCol { status|gstr2bStatus, monthStr|gstr2bMonStr, claimMonth|gstr2bMonth, S/P }
        public List<string> GetData()
        {
            // Returns the live list. It holds the four entries from the last SaveRec that reached
            // the voucher loop, even if that save then failed, and is empty before then.
            return _oCol;
        }

        public bool SaveRec()
        {
            try
            {
                string statusStr = SelectITCStatus ?? "";
                int statusInt = getStatusStr2Int(statusStr);
                int base1Month = 0;
                string claimedMonthStr = "";
                // Pending (code 0) stores month 0 and an empty month string. Statuses 1 to 6 read
                // the return period: with CurFY.Year 2025, "Jan - 2026" gives financial month 10
                // and the suffix "-26" from getYearFromMonth.
                if (statusInt >= 1 && statusInt <= 6)
                {
                    base1Month = getMonthStr2Int(SelectReturnPeriod);
                    int fyMonth = CommonFnc.Fin2ActualMonth(base1Month, CompSettings.CurFY, 0);  // financial month → calendar month
                    claimedMonthStr = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.GetAbbreviatedMonthName(fyMonth) + getYearFromMonth(base1Month);
                }

                // Round-trips the text through its code, so "<---Not Required--->" or any unknown
                // text is written as an empty string.
                int gstr2bStatusInt = getGSTR2BStatusStr2Int(SelectGSTR2BStatus);
                var gstr2bStatusStr = getGSTR2BStatusInt2Str(gstr2bStatusInt);

                int base1Gstr2bMonth = 0;
                int gstr2bPeriodYear = 0;                     // 4-digit year parsed from "MMM - YYYY"
                string gstr2bMonStr = "";
                // Only Found records a GSTR-2B month and year; a period whose last four characters
                // are not a number leaves the year at 0.
                if (gstr2bStatusInt == 1)
                {
                    base1Gstr2bMonth = getMonthStr2Int(SelectGSTR2BPeriod);
                    int gstr2bFyMonth = CommonFnc.Fin2ActualMonth(base1Gstr2bMonth, CompSettings.CurFY, 0); // financial month → calendar month
                    var gstr2bPeriod = SelectGSTR2BPeriod ?? "";           // e.g. "Apr - 2026"
                    gstr2bPeriodYear = 0;
                    if (gstr2bPeriod.Length >= 4) int.TryParse(gstr2bPeriod.Substring(gstr2bPeriod.Length - 4), out gstr2bPeriodYear);
                    gstr2bMonStr = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.GetAbbreviatedMonthName(gstr2bFyMonth) + "-" + (gstr2bPeriod.Length >= 2 ? gstr2bPeriod.Substring(gstr2bPeriod.Length - 2) : "");           // e.g. "Apr-26"
                }

                // no records — nothing to update
                if (_codeCol.Count == 0) return false;

                var sep = Convert.ToChar(253);
                // _oCol is cleared only once there are codes to save, so an empty voucher list
                // leaves both the previous output and Saved untouched.
                _oCol.Clear();
                _oCol.Add(statusStr + sep + gstr2bStatusStr);
                _oCol.Add(claimedMonthStr + sep + gstr2bMonStr);
                _oCol.Add(base1Month.ToString() + sep + base1Gstr2bMonth.ToString());
                // S marks a save of the selected vouchers, P a save of the pending list.
                _oCol.Add(IsSelectedVoucher ? "S" : "P");

                var repo = ServiceRegistry.Resolve<IGSTRepository>();
                string errExec = null;
                // A voucher without a matching _vchNumDateCol entry is saved with an empty prefix
                // and year, MinValue dates, and isSameMon false.
                for (int i = 0; i < _codeCol.Count; i++)
                {
                    long code = _codeCol[i];

                    int vchType = repo.getVchTypeFromVchCode(code, out string validAlt);
                    if (!string.IsNullOrEmpty(validAlt))
                    {
                        // Any validation message stops the loop and Saved stays false; codes
                        // earlier in the list have already been sent to
                        // updateITCClaimedStatusInTable.
                        PopupService.Instance.ShowError("Error", validAlt);
                        return false;
                    }

                    string prefSuf = "", fyear = "";
                    var vchDate = DateTime.MinValue;
                    var gstr2bPeriodDate = DateTime.MinValue;
                    bool isSameMon = false;
                    if (i < _vchNumDateCol.Count)
                    {
                        // Fields 0 to 3 are used only when at least four exist. A failed date
                        // parse leaves MinValue, because TryParse sets its out value to default on
                        // failure.
                        var vchParts = _vchNumDateCol[i].Split(sep);
                        if (vchParts.Length >= 4)
                        {
                            prefSuf = (vchParts[0] ?? "").Trim();
                            DateTime.TryParse(vchParts[1], out vchDate);
                            fyear = (vchParts[2] ?? "").Trim();
                            DateTime.TryParse(vchParts[3], out gstr2bPeriodDate);
                        }
                        // Field 4 counts as set only when it is exactly "1".
                        if (vchParts.Length >= 5)
                            isSameMon = vchParts[4] == "1";
                    }

                    // Purchase and purchase-return vouchers are flagged for the repository; every
                    // other type is passed with isPos false.
                    bool isPos = vchType == VoucherConstants.PURCHASE || vchType == VoucherConstants.PURCHASE_RETURN;

                    repo.updateITCClaimedStatusInTable(isPos, vchType, code,
                        prefSuf, vchDate, fyear, gstr2bPeriodDate,
                        statusInt, base1Month,
                        isSameMon, gstr2bStatusInt, base1Gstr2bMonth,
                        gstr2bPeriodYear,
                        out errExec);
                    // A repository error stops the loop the same way as a validation message,
                    // leaving earlier codes already updated.
                    if (!string.IsNullOrEmpty(errExec))
                    {
                        PopupService.Instance.ShowError("Error", errExec);
                        return false;
                    }
                }

                Saved = true;
                return true;
            }
            catch (Exception ex)
            {
                // Any exception, including one from the repository or a month-name lookup, ends up
                // here; _oCol may already hold the new values at that point.
                PopupService.Instance.ShowError("Error", "Error updating ITC status: " + ex.Message);
                return false;
            }
        }

        private void enableDisableGSTR2BMonth()
        {
            // Any status but Found, including an empty one, hides the period and blanks it.
            if (getGSTR2BStatusStr2Int(SelectGSTR2BStatus) == 1)
            {
                IsGSTR2BPeriodVisible = true; // shown when "Found"
            }
            else
            {
                IsGSTR2BPeriodVisible = false;
                SelectGSTR2BPeriod = "";
            }
        }

        private void enableDisableMonth()
        {
            // status codes 1-6 need claimed month
            int statusInt = getStatusStr2Int(SelectITCStatus);
            // Only Pending or unrecognised text (both map to code 0) hides and clears the return
            // period.
            if (statusInt >= 1 && statusInt <= 6)
            {
                IsReturnPeriodVisible = true;
            }
            else
            {
                IsReturnPeriodVisible = false;
                SelectReturnPeriod = "";
            }
        }

        #endregion

        #region Initialization Methods

        private void initializeLists()
        {
            // The list order is not the numeric order used by getStatusStr2Int (index 3 is code
            // 4), so bindings and conversions must go by text, not by index.
            SelectITCStatusList = new ObservableCollection<string>
            {
                "Pending", "Claimed", "Section 17(5)-ITC None", "Section 16(4)-ITC None",
                "ITC Restricted Due To Pos Rules", "Not to be Claimed", "All Ineligible"
            };

            // This order does match the getGSTR2BStatusStr2Int codes 0, 1 and 2.
            SelectGSTR2BStatusList = new ObservableCollection<string>
            {
                "<---Not Required--->", "Found", "Not Found"
            };

            // current FY months
            SelectReturnPeriodList = buildMonthList();

            // previous and current FY months
            SelectGSTR2BPeriodList = buildGSTR2BMonthList();
        }

        private ObservableCollection<string> buildMonthList()
        {
            // Twelve entries for financial months 1 to 12 of CurFY; getMonthInt2Str gives entries
            // whose calendar month is before April the following calendar year.
            var observableCollection = new ObservableCollection<string>();
            for (int m = 1; m <= 12; m++)
            {
                observableCollection.Add(getMonthInt2Str(m));
            }
            return observableCollection;
        }

        private ObservableCollection<string> buildGSTR2BMonthList()
        {
            var observableCollection = new ObservableCollection<string>();
            // Twenty-six entries. With CurFY.Year 2025, these are a header "<---F.Y. 2024-25--->",
            // twelve months with previousYear set, a header "<---F.Y. 2025-26--->", then twelve
            // current months. Headers start with '<' so isValidMonthSelection rejects them.
            int currentYear = CompSettings.CurFY.Year;

            observableCollection.Add("<---F.Y. " + (currentYear - 1).ToString() + "-" + (currentYear % 100).ToString("D2") + "--->");
            for (int m = 1; m <= 12; m++)
                observableCollection.Add(getMonthInt2Str(m, previousYear: true));

            observableCollection.Add("<---F.Y. " + currentYear.ToString() + "-" + ((currentYear + 1) % 100).ToString("D2") + "--->");
            for (int m = 1; m <= 12; m++)
                observableCollection.Add(getMonthInt2Str(m));

            return observableCollection;
        }

        #endregion

        #region Helper Methods

        // Status codes: Pending=0 ... All Ineligible=6
        private int getStatusStr2Int(string status)
        {
            // Null, empty and unknown text all map to 0, the same code as Pending.
            if (string.IsNullOrEmpty(status)) return 0;
            switch (status)
            {
                case "Pending": return 0;
                case "Claimed": return 1;
                case "Section 17(5)-ITC None": return 2;
                case "Not to be Claimed": return 3;
                case "Section 16(4)-ITC None": return 4;
                case "ITC Restricted Due To Pos Rules": return 5;
                case "All Ineligible": return 6;
                default: return 0;
            }
        }

        private string getStatusInt2Str(int status)
        {
            // Inverse of getStatusStr2Int; out-of-range codes give Pending.
            switch (status)
            {
                case 0: return "Pending";
                case 1: return "Claimed";
                case 2: return "Section 17(5)-ITC None";
                case 3: return "Not to be Claimed";
                case 4: return "Section 16(4)-ITC None";
                case 5: return "ITC Restricted Due To Pos Rules";
                case 6: return "All Ineligible";
                default: return "Pending";
            }
        }

        private string getInputTypeStr(int vchType, int inputType)
        {
            // Codes 1, 4 and 5 give the same text in both tables. Other codes use the shorter
            // wording for purchase and purchase-return vouchers: code 2 gives "Capital Goods"
            // there and "Capital Goods/Services" otherwise. Unknown codes give an empty string.
            if (inputType == 1 || inputType == 4 || inputType == 5)
                return itcType2StringForHeader(inputType);

            if (vchType == VoucherConstants.PURCHASE || vchType == VoucherConstants.PURCHASE_RETURN)
                return itcType2String(inputType);

            return itcType2StringForHeader(inputType);
        }

        private string itcType2StringForHeader(int inputType)
        {
            switch (inputType)
            {
                case 1: return "Section 17(5)-ITC None";
                case 2: return "Capital Goods/Services";
                case 0: return "Input Goods/Services";
                case 3: return "Input Services";
                case 4: return "Section 16(4)-ITC None";
                case 5: return "ITC Restricted Due To Pos Rules";
                default: return "";
            }
        }

        private string itcType2String(int inputType)
        {
            switch (inputType)
            {
                case 1: return "Section 17(5)-ITC None";
                case 2: return "Capital Goods";
                case 0: return "Input Goods";
                case 3: return "Input Services";
                case 4: return "Section 16(4)-ITC None";
                case 5: return "ITC Restricted Due To Pos Rules";
                default: return "";
            }
        }

        // 1-based finMonth. 1=Apr, 2=May, ..., 12=Mar (Indian financial month)
        private string getMonthInt2Str(int finMonth, bool previousYear = false)
        {
            if (finMonth <= 0 || finMonth > 12) return "";
            var fyStart = CompSettings.CurFY;
            var actualMonth = CommonFnc.Fin2ActualMonth(finMonth, fyStart, 0);
            // With previousYear the base year is CurFY.Year - 1. A calendar month of April or
            // later keeps the base year, while January to March add one, so for 2025 the January
            // entry ends in 2026.
            int calendarYear = previousYear ? fyStart.Year - 1 : fyStart.Year;
            int yearPart = actualMonth >= 4 ? calendarYear : calendarYear + 1;
            // The abbreviation follows CurrentCulture, and getMonthStr2Int can read it back only
            // when it contains the English three-letter abbreviation.
            var monthName = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.GetAbbreviatedMonthName(actualMonth);
            return monthName + " - " + yearPart.ToString();
        }

        // returns 0-based index into SelectGSTR2BStatusList (["<---Not Required--->","Found","Not Found"])
        public int getGSTR2BStatusStr2Int(string status)
        {
            // Null, empty, the Not Required header and unknown text all give 0.
            if (string.IsNullOrEmpty(status)) return 0;
            switch (status)
            {
                case "Found": return 1;
                case "Not Found": return 2;
                case "<---Not Required--->": return 0;
                default: return 0;
            }
        }

        private string getGSTR2BStatusInt2Str(int status)
        {
            // Code 0 gives an empty string rather than the Not Required text, so a round trip
            // through getGSTR2BStatusStr2Int blanks that choice.
            switch (status)
            {
                case 0: return "";
                case 1: return "Found";
                case 2: return "Not Found";
                default: return "";
            }
        }

        // recovers the financial month code from "Apr - 2026" format
        private int getMonthStr2Int(string monthStr)
        {
            if (string.IsNullOrEmpty(monthStr)) return 0;
            // Matches by substring in order from April to March, ignoring case, and returns the
            // first hit; headers and other text without a month abbreviation give 0.
            if (monthStr.IndexOf("Apr", StringComparison.OrdinalIgnoreCase) >= 0) return 1;
            if (monthStr.IndexOf("May", StringComparison.OrdinalIgnoreCase) >= 0) return 2;
            if (monthStr.IndexOf("Jun", StringComparison.OrdinalIgnoreCase) >= 0) return 3;
            if (monthStr.IndexOf("Jul", StringComparison.OrdinalIgnoreCase) >= 0) return 4;
            if (monthStr.IndexOf("Aug", StringComparison.OrdinalIgnoreCase) >= 0) return 5;
            if (monthStr.IndexOf("Sep", StringComparison.OrdinalIgnoreCase) >= 0) return 6;
            if (monthStr.IndexOf("Oct", StringComparison.OrdinalIgnoreCase) >= 0) return 7;
            if (monthStr.IndexOf("Nov", StringComparison.OrdinalIgnoreCase) >= 0) return 8;
            if (monthStr.IndexOf("Dec", StringComparison.OrdinalIgnoreCase) >= 0) return 9;
            if (monthStr.IndexOf("Jan", StringComparison.OrdinalIgnoreCase) >= 0) return 10;
            if (monthStr.IndexOf("Feb", StringComparison.OrdinalIgnoreCase) >= 0) return 11;
            if (monthStr.IndexOf("Mar", StringComparison.OrdinalIgnoreCase) >= 0) return 12;
            return 0;
        }

        // returns "-YY" for the calendar year of a financial month
        private string getYearFromMonth(int finMonth, bool ifNextYear = false)
        {
            int year;
            // Financial months 10 to 12 fall in the next calendar year. With CurFY.Year 2025,
            // month 11 gives "-26" and month 3 gives "-25"; ifNextYear adds one more year.
            if (finMonth == 10 || finMonth == 11 || finMonth == 12)
                year = CompSettings.CurFY.Year + 1;
            else
                year = CompSettings.CurFY.Year;
            if (ifNextYear)
                year++;
            return "-" + (year % 100).ToString("D2");
        }

        // "Apr - 2026" style period from a date
        private string getGSTR2BRetPd(DateTime pbd)
        {
            // default(DateTime) equals MinValue, so both tests check the same value. A date in
            // April 2026 gives the abbreviated April name followed by " - 2026".
            if (pbd == default(DateTime) || pbd == DateTime.MinValue)
                return "";
            return System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.GetAbbreviatedMonthName(pbd.Month) + " - " + pbd.Year.ToString();
        }

        // Returns true if the selected period is not before the invoice month, or the user confirms.
        // Empty selection or missing invoice date always returns true.
        public bool validateMonthEntry(string monthStr, Func<string, string, bool> askYesNo)
        {
            // Both tests are the same MinValue check; without an invoice date no warning is
            // possible.
            if (_vchDate == default(DateTime) || _vchDate == DateTime.MinValue)
                return true;

            int vchMonth = _vchDate.Month;                                  // month of the invoice date
            int vchYear = _vchDate.Year;                                   // year of the invoice date
            int GSTR2BMon = getMonthStr2Int(monthStr);
            if (GSTR2BMon == 0) return true;                               // empty combo — no check needed
            // "Apr - 2026" gives financial month 1 and calendar month 4. For an invoice dated May
            // 2026, the years are equal and 5 > 4, so the user is asked.
            int convMon = GSTR2BMon >= 10 ? GSTR2BMon - 9 : GSTR2BMon + 3;  // financial month → calendar month
            int GSTR2BYear = 0;
            var GSTR2BPeriod = monthStr ?? "";
            // If the last four characters are not a number the year stays 0, so any real invoice
            // year counts as later and the prompt is shown.
            if (GSTR2BPeriod.Length >= 4) int.TryParse(GSTR2BPeriod.Substring(GSTR2BPeriod.Length - 4), out GSTR2BYear);   // 4-digit year from "X - YYYY"

            if ((vchYear > GSTR2BYear) || (vchYear == GSTR2BYear && vchMonth > convMon))
            {
                string invoiceMonthName = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(vchMonth);
                string selectedMonthName = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(convMon);
                string msg = "Your Invoice date is in the month of " + invoiceMonthName + "-" + vchYear.ToString()
                    + ", but you are tagging its status for the " + selectedMonthName + "-" + GSTR2BYear.ToString()
                    + " return period, whereas you should tag it for " + invoiceMonthName + "-" + vchYear.ToString()
                    + " or later. Would you like to continue ?";
                // A null callback counts as No and returns false.
                return askYesNo != null && askYesNo(msg, "Invalid selection!!");
            }
            return true;
        }

        // True if the user picked an actual month
        public bool isValidMonthSelection(string monthStr)
        {
            if (string.IsNullOrEmpty(monthStr)) return false;
            if (monthStr.StartsWith("<")) return false; // category headers start with '<'
            return true;
        }

        #endregion

        /// <summary>
        /// Expects the command parameter to be an element inside the view; anything else does
        /// nothing. Navigating back a page is preferred, and the containing window is closed only
        /// when no back entry exists.
        /// </summary>
        private void backCommandExecute(object obj)
        {
            if (obj is DependencyObject current)
            {
                var navigationService = System.Windows.Navigation.NavigationService.GetNavigationService(current);
                if (navigationService?.CanGoBack == true)
                {
                    navigationService.GoBack();
                    return;
                }

                var window = Window.GetWindow(current);
                window?.Close();
            }
        }

    }
}
