using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Windows.Input;
using System.Windows.Media;
using Presentation.Commands;
using Controller.Helpers;
using Controller.Constants;

namespace Presentation.ViewModels
{
    /// <summary>
    /// Bank Statement Detail entry screen.
    /// Fields: Bank Name / Branch / Bank A/c No / Start Date / End Date / Statement Name.
    /// Dates are kept as DateTime? and can also be typed as DD-MM-YYYY text.
    /// Save&Next is enabled only when Bank Name, valid dates, Statement Name and a known bank account are filled.
    /// </summary>
    public class frmBankRecoDetailsViewModel : INotifyPropertyChanged
    {
        private ImageSource previewSource;
        private string bankName;
        private string branch;
        private string accountNo;
        private string ifscInfoText;
        private string detectionNoticeText;
        private string statementName;
        private string _detectedBankName;
        private string _detectedBranch;
        private string _detectedAccountNo;
        private string _detectedStatementName;

        public event EventHandler<bool> RequestClose;

        /// <summary>Bank Name choices offered for this statement.</summary>
        public ObservableCollection<string> BankNameOptions { get; } = new ObservableCollection<string>();
        public event EventHandler BankNamesLoaded;
        public void ApplyBankNames(IEnumerable<string> names)
        {
            BankNameOptions.Clear();
            // A null list only clears the choices. Blank names are skipped and the rest are
            // trimmed, but duplicates are kept.
            if (names != null)
                foreach (var n in names)
                    if (!n.BlankStr()) BankNameOptions.Add(n.Trim());
            OnPropertyChanged(nameof(HasBankNameOptions));
            // Raised after HasBankNameOptions, so listeners see the final list.
            BankNamesLoaded?.Invoke(this, EventArgs.Empty);
        }
        public bool HasBankNameOptions => BankNameOptions.Count > 0;

        /// <summary>Bank accounts offered by the Bank A/c No combo. Names map to their ids.</summary>
        public ObservableCollection<string> BankAccounts { get; } = new ObservableCollection<string>();
        private readonly Dictionary<string, int> _bankAccountCodes =
            new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
        private string selectedBankAccount = "";

        #region Preview panel
        // Start date defaults to the active FY start (or stays blank when no FY window is available);
        // the end date is left for the user / statement headers to fill.
        public frmBankRecoDetailsViewModel(string filePath = null)
        {
            FilePath = filePath;
            BankName = string.Empty;
            Branch = string.Empty;
            IfscInfoText = string.Empty;
            StartDate = fyBeginOrNull();
            EndDate = null;                    // user must enter end date
            // Defaults the statement name to the file name without its extension, or leaves it
            // blank when there is no path.
            StatementName = string.IsNullOrWhiteSpace(filePath) ? string.Empty : Path.GetFileNameWithoutExtension(filePath);
            loadBankAccounts();

            // Save & Next and Quit both close the screen through RequestClose: true means save and
            // continue, false means quit.
            SaveNextCommand = new RelayCommand(_ => RequestClose?.Invoke(this, true), _ => CanSaveNext);
            QuitCommand = new RelayCommand(_ => RequestClose?.Invoke(this, false));
        }

        /// <summary>
        /// The Bank A/c No picker = bank accounts under groups 112 and 128.
        /// </summary>
        private void loadBankAccounts()
        {
            // Order matters: names already added from group 112 are not re-added from group 128.
            addBankAccounts(112);
            addBankAccounts(128);
        }

        private void addBankAccounts(int groupCode)
        {
            try
            {
                List<(string, int)> rows = new Controller.Services.MasterService()
                    .getBankAccountsUnderGroup(groupCode);
                // A null list adds nothing for this group.
                if (rows == null) return;

                foreach (var r in rows)
                {
                    if (string.IsNullOrWhiteSpace(r.Item1)) continue;
                    string nm = r.Item1.Trim();
                    // The first group loaded wins when the same name, ignoring case, appears
                    // again, so group 112's id is kept over group 128's.
                    if (_bankAccountCodes.ContainsKey(nm)) continue;
                    _bankAccountCodes[nm] = r.Item2;
                    BankAccounts.Add(nm);
                }
            }
            catch { }
        }

        /// <summary>
        /// Constructor used when the extract-ifsc API backed this screen. The API's
        /// draft_statement_id + file_type are stored for later use.
        /// </summary>
        public frmBankRecoDetailsViewModel(string filePath, ExtractIfscResult extracted)
            : this(filePath)
        {
            // Runs after the base constructor, so IFSC text from the API replaces the blank
            // default.
            ApplyExtractResult(extracted);
        }

        /// <summary>Local file being reconciled.</summary>
        public string FilePath { get; }

        /// <summary>Draft statement id returned by the extract-ifsc API, if any.</summary>
        public string DraftStatementId { get; private set; }

        /// <summary>file_type reported by extract-ifsc. Empty when unknown.</summary>
        public string FileType { get; private set; }

        /// <summary>Merge an API result into the editable form.</summary>
        public void ApplyExtractResult(ExtractIfscResult result)
        {
            if (result is null) return;

            if (!string.IsNullOrWhiteSpace(result.ifsc_code))
                IfscInfoText = $"IFSC {result.ifsc_code} detected. Bank details auto-filled using IFSC code.";
            addDetectionNotice(result.InfoNotice);

            DraftStatementId      = result.draft_statement_id;
            FileType              = result.file_type;
        }

        /// <summary>
        /// Merge headers extracted from the statement into the form and remember them as the
        /// detected values.
        /// </summary>
        public void ApplyBankHeaders(BankHeadersResult headers)
        {
            if (headers is null) return;

            addDetectionNotice(headers.InfoNotice);
            if (!string.IsNullOrWhiteSpace(headers.BankAny))      BankName = headers.BankAny;
            if (!string.IsNullOrWhiteSpace(headers.BranchAny))    Branch = headers.BranchAny;
            if (!string.IsNullOrWhiteSpace(headers.account_no))   AccountNo = headers.account_no;
            if (!string.IsNullOrWhiteSpace(headers.statement_name)) StatementName = headers.statement_name;
            // Snapshot what THIS file detected, so HeadersChanged can tell whether the user edited.
            _detectedBankName = BankName; _detectedBranch = Branch;
            _detectedAccountNo = AccountNo; _detectedStatementName = StatementName;
            _detectedStart = parseDate(headers.start_date);
            _detectedEnd = parseDate(headers.end_date);
            _detectedCaptured = true;
            DetectedBankName = string.IsNullOrWhiteSpace(headers.BankAny) ? null : headers.BankAny.Trim();
            // A typed end date wins over a detected one. The detected end date is applied only
            // while the user has not touched the End date box, and an unparsable header date
            // leaves EndDate as it was.
            if (!_endDateEditedByUser)
            {
                var end = parseDate(headers.end_date);
                if (end.HasValue) EndDate = end;
            }
            if (!_startDateEditedByUser)
            {
                // Only a blank start date is refilled, and only from the FY window. The
                // statement's own start date is kept in _detectedStart but never copied into
                // StartDate.
                if (!StartDate.HasValue) StartDate = fyBeginOrNull();
            }

            string ifsc = headers.IfscAny;
            if (!string.IsNullOrWhiteSpace(ifsc))
                IfscInfoText = $"IFSC {ifsc} detected. Bank details auto-filled using IFSC code.";
            else if (!string.IsNullOrWhiteSpace(headers.BankAny) || !string.IsNullOrWhiteSpace(headers.BranchAny))
                IfscInfoText = "Bank details auto-filled from the statement.";
        }

        public ImageSource PreviewSource
        {
            get => previewSource;
            // HasPreview is raised together with the preview image so the bound visibility stays
            // in step with it.
            set { previewSource = value; OnPropertyChanged(nameof(PreviewSource)); OnPropertyChanged(nameof(HasPreview)); }
        }
        public bool HasPreview => PreviewSource != null;

        public string BankName
        {
            get => bankName;
            set { bankName = value; OnPropertyChanged(nameof(BankName)); raiseCanSaveNext(); }
        }
        public string DetectedBankName { get; private set; }
        /// <summary>
        /// A warning is shown only when both names are non-blank, they differ from each other
        /// ignoring case and outer spaces, and the user has not already confirmed this exact name.
        /// </summary>
        public bool BankNameDiffersFromDetected =>
            !string.IsNullOrWhiteSpace(DetectedBankName) && !string.IsNullOrWhiteSpace(BankName)
            && !same(DetectedBankName, BankName) && !same(_bankNameConfirmed, BankName);
        private string _bankNameConfirmed;
        /// <summary>
        /// The confirmation covers only the current name. A later different edit raises the
        /// difference again.
        /// </summary>
        public void ConfirmBankName() { _bankNameConfirmed = BankName; }

        public string Branch
        {
            get => branch;
            set { branch = value; OnPropertyChanged(nameof(Branch)); }
        }

        public string SelectedBankAccount
        {
            get => selectedBankAccount;
            set
            {
                // The early return avoids raising change events again when the combo writes back
                // the same value.
                if (selectedBankAccount == value) return;
                selectedBankAccount = value;
                OnPropertyChanged(nameof(SelectedBankAccount));
                raiseCanSaveNext();
            }
        }

        public int SelectedBankAccountCode
        {
            get
            {
                if (string.IsNullOrWhiteSpace(SelectedBankAccount)) return 0;

                string acc = SelectedBankAccount.Trim();
                // Trimmed, case-insensitive match against the names loaded from groups 112 and
                // 128.
                if (_bankAccountCodes.TryGetValue(acc, out int cachedCode)) return cachedCode;

                // Only names typed outside the loaded list reach this lookup. A result of 0 or
                // less blocks Save & Next, with the reason "not found in this company".
                return CommonFnc.masterName2Code(acc, MasterConstants.ACC_MAST);
            }
        }

        public string AccountNo
        {
            get => accountNo;
            set { accountNo = value; OnPropertyChanged(nameof(AccountNo)); }
        }

        /// <summary>Info text shown below Bank Name when details were auto-filled.
        /// Empty when nothing was detected (the UI binds Visibility to Has...).</summary>
        public string IfscInfoText
        {
            get => ifscInfoText;
            // HasAutoFilledDetails is raised together with the info text so the bound visibility
            // stays in step with it.
            set { ifscInfoText = value; OnPropertyChanged(nameof(IfscInfoText)); OnPropertyChanged(nameof(HasAutoFilledDetails)); }
        }
        public bool HasAutoFilledDetails => !string.IsNullOrWhiteSpace(IfscInfoText);

        public string DetectionNoticeText
        {
            get => detectionNoticeText;
            set { detectionNoticeText = value; OnPropertyChanged(nameof(DetectionNoticeText)); OnPropertyChanged(nameof(HasDetectionNotice)); }
        }
        public bool HasDetectionNotice => !string.IsNullOrWhiteSpace(DetectionNoticeText);

        private void addDetectionNotice(string notice)
        {
            if (string.IsNullOrWhiteSpace(notice)) return;
            notice = notice.Trim();
            // Notices are appended one per line. A notice already contained in the text, ignoring
            // case, is not repeated, so re-applying the same result adds nothing.
            if (string.IsNullOrWhiteSpace(DetectionNoticeText))
                DetectionNoticeText = notice;
            else if (DetectionNoticeText.IndexOf(notice, StringComparison.OrdinalIgnoreCase) < 0)
                DetectionNoticeText = DetectionNoticeText + Environment.NewLine + notice;
        }
        public DateTime? StartDate
        {
            get => startDate;
            set { startDate = value; OnPropertyChanged(nameof(StartDate)); OnPropertyChanged(nameof(StartDateText)); OnPropertyChanged(nameof(DateRange)); raiseCanSaveNext(); }
        }
        public DateTime? EndDate
        {
            get => endDate;
            set { endDate = value; OnPropertyChanged(nameof(EndDate)); OnPropertyChanged(nameof(EndDateText)); OnPropertyChanged(nameof(DateRange)); raiseCanSaveNext(); }
        }

        // ── Manual date entry ──
        // Typed text is parsed against AcceptedDateFormats; non-date text leaves the date empty
        // (no exception) and Save & Next is blocked until a valid date is entered.
        public const string DateFormat = "dd-MM-yyyy";

        /// <summary>The date format accepted from the user, shown as help text near the fields.</summary>
        public string DateFormatHint => "DD-MM-YYYY";

        /// <summary>
        /// Flipped to true the moment the user types in the Start date box, so a later
        /// auto-fill (ApplyBankHeaders) doesn't touch what they entered.
        /// </summary>
        private bool _startDateEditedByUser;
        // Same for End date — stop taking the detected end date once the user types.
        private bool _endDateEditedByUser;

        private DateTime? startDate;
        private DateTime? endDate;

        /// <summary>
        /// The raw date box text, held while it doesn't parse to a date.
        /// </summary>
        private string startDateRaw;
        private string endDateRaw;

        /// <summary>
        /// The Start date box value — DD-MM-YYYY when a real date is held, the raw typed text
        /// otherwise (so the user can keep typing; <see cref="StartDate"/> stays null). Setting it
        /// re-parses into <see cref="StartDate"/>.
        /// </summary>
        public string StartDateText
        {
            get => startDateRaw ?? fmtDate(StartDate);
            set
            {
                // Set before parsing, so even a failed or empty entry locks out later auto-fill of
                // this date.
                _startDateEditedByUser = true;
                var d = parseDate(value);
                // startDateRaw must be cleared before StartDate is set. The getter then formats
                // the parsed date, so "1-4-2024" is shown back as "01-04-2024".
                if (d.HasValue) { startDateRaw = null; StartDate = d; }
                else { StartDate = null; startDateRaw = value; OnPropertyChanged(nameof(StartDateText)); }
            }
        }

        /// <summary>End date box value — <see cref="StartDateText"/>'s counterpart.</summary>
        public string EndDateText
        {
            get => endDateRaw ?? fmtDate(EndDate);
            set
            {
                _endDateEditedByUser = true;
                var d = parseDate(value);
                if (d.HasValue) { endDateRaw = null; EndDate = d; }
                else { EndDate = null; endDateRaw = value; OnPropertyChanged(nameof(EndDateText)); }
            }
        }

        /// <summary>
        /// Parse a typed date string. Returns null when the input isn't a valid date.
        /// Fixed formats are tried first (invariant culture), then a general invariant-culture parse.
        /// </summary>
        private static DateTime? parseDate(string raw)
        {
            if (string.IsNullOrWhiteSpace(raw)) return null;
            raw = raw.Trim();

            DateTime tmp;
            // Exact formats come first so that day-first input like "03/04/2024" reads as 3 April.
            // The general invariant parse used below is month-first and would read the same text
            // as 4 March.
            if (DateTime.TryParseExact(raw, AcceptedDateFormats, System.Globalization.CultureInfo.InvariantCulture,
                System.Globalization.DateTimeStyles.None, out tmp))
                return tmp.Date;

            // Final fallback: culture-independent parsing for unusual but still date-shaped text.
            if (DateTime.TryParse(raw,
                System.Globalization.CultureInfo.InvariantCulture,
                System.Globalization.DateTimeStyles.AdjustToUniversal, out tmp))
                return tmp.Date;

            return null;
        }

        /// <summary>Format a date the same way the manual-entry fields accept it: DD-MM-YYYY.</summary>
        private static string fmtDate(DateTime? d) => d.HasValue ? d.Value.ToString(DateFormat, System.Globalization.CultureInfo.InvariantCulture) : "";

        /// <summary>StartDate - EndDate as one line.</summary>
        public string DateRange
        {
            get
            {
                string a = fmtDate(StartDate), b = fmtDate(EndDate);
                // With a single date, that date is shown on its own, without " to ".
                if (string.IsNullOrWhiteSpace(a) && string.IsNullOrWhiteSpace(b)) return "";
                if (string.IsNullOrWhiteSpace(b)) return a;
                if (string.IsNullOrWhiteSpace(a)) return b;
                return a + " to " + b;
            }
        }
        public string StatementName
        {
            get => statementName;
            set { statementName = value; OnPropertyChanged(nameof(StatementName)); raiseCanSaveNext(); }
        }

        /// <summary>True = Bank Name, dates, Statement Name and A/c are all valid → Save & Next enabled.</summary>
        public bool CanSaveNext
        {
            get
            {
                return !string.IsNullOrWhiteSpace(BankName)
                    && StartDate.HasValue
                    && EndDate.HasValue
                    && EndDate.Value.Date >= StartDate.Value.Date
                    && !string.IsNullOrWhiteSpace(StatementName)
                    && !string.IsNullOrWhiteSpace(SelectedBankAccount)
                    && SelectedBankAccountCode > 0;
            }
        }

        /// <summary>Human-readable reason the Save & Next action is blocked (blank when fine).</summary>
        public string SaveNextBlockedReason
        {
            get
            {
                // The checks run in the same order as CanSaveNext, so the first failing rule is
                // the one reported. This text is blank exactly when CanSaveNext is true.
                if (string.IsNullOrWhiteSpace(BankName)) return "Bank Name is required.";
                if (!StartDate.HasValue) return "Enter a valid start date (" + DateFormatHint + ").";
                if (!EndDate.HasValue) return "Enter a valid end date (" + DateFormatHint + ").";
                if (EndDate.Value.Date < StartDate.Value.Date) return "End date cannot be before the start date.";
                if (string.IsNullOrWhiteSpace(StatementName)) return "Statement Name is required.";
                if (string.IsNullOrWhiteSpace(SelectedBankAccount)) return "Please map a bank account.";
                if (SelectedBankAccountCode <= 0) return "That bank account was not found in this company.";
                return "";
            }
        }

        public ICommand SaveNextCommand { get; }
        public ICommand QuitCommand { get; }

        /// <summary>
        /// Any property that feeds CanSaveNext must call this. Otherwise the command's enabled
        /// state and the blocked reason go stale.
        /// </summary>
        private void raiseCanSaveNext()
        {
            OnPropertyChanged(nameof(CanSaveNext));
            OnPropertyChanged(nameof(SaveNextBlockedReason));
            (SaveNextCommand as RelayCommand)?.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Active FY start via <see cref="TryOpenFyWindow"/>, or null.
        /// </summary>
        private static DateTime? fyBeginOrNull()
        {
            if (!TryOpenFyWindow(out DateTime s, out _)) return null;
            return s;
        }

        /// <summary>Formats accepted for statement and typed dates.</summary>
        private static readonly string[] AcceptedDateFormats = new string[]
        {
            "dd-MM-yyyy", "d-M-yyyy", "dd/MM/yyyy", "d/M/yyyy", "dd.MM.yyyy",
            "dd-MM-yy", "d-M-yy", "dd/MM/yy", "d/M/yy",
            "yyyy-MM-dd", "yyyy-MM-ddTHH:mm:ss", "yyyy-MM-ddTHH:mm:ssZ",
            "dd-MMM-yyyy", "dd-MMM-yy", "d-MMM-yyyy", "d-MMM-yy",
        };

        /// <summary>True once statement headers have been detected.</summary>
        private bool _detectedCaptured;

        /// <summary>
        /// Have the detected headers been edited by the user (or none were detected)?
        /// </summary>
        public bool HeadersChanged
        {
            get
            {
                // Until ApplyBankHeaders has run there is nothing to compare against, so the form
                // always counts as edited. Only the end date is compared; the start date never
                // affects this result.
                if (!_detectedCaptured) return true;        // nothing detected yet → counts as changed
                return !(same(_detectedBankName, BankName)
                       && same(_detectedBranch, Branch) && same(_detectedAccountNo, AccountNo)
                       && same(_detectedStatementName, StatementName)
                       && ((_detectedEnd.HasValue) == EndDate.HasValue)
                       && (!_detectedEnd.HasValue || _detectedEnd.Value == EndDate.Value));
            }
        }
        public DateTime? StatementStartDate => _detectedStart;   // start date detected in the statement
        public DateTime? StatementEndDate   => _detectedEnd;     // end date detected in the statement

        private DateTime? _detectedStart, _detectedEnd;

        private static bool same(string a, string b) =>
            string.Equals((a ?? "").Trim(), (b ?? "").Trim(), StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// Active FY window (settings begin month .. +1y-1d), or false when no valid
        /// company FY is selected.
        /// </summary>
        public static bool TryOpenFyWindow(out DateTime start, out DateTime end)
        {
            start = end = default(DateTime);
            try
            {
                int cy = Controller.Constants.GlobalVars.curFy;              // "current year" (internal key)
                // A curFy outside 1900..3000 is treated as no FY selected, so no start date is
                // defaulted.
                if (cy < 1900 || cy > 3000) return false;
                // A BegFY month outside 1..12 falls back to April. With curFy 2024 and April, the
                // window is 01-04-2024 to 31-03-2025.
                int m = Controller.Constants.CompSettings.BegFY != DateTime.MinValue
                        ? Controller.Constants.CompSettings.BegFY.Month : 4;  // default April
                if (m < 1 || m > 12) m = 4;
                start = new DateTime(cy, m, 1);
                // Adding one year and subtracting one day gives the last day of the twelfth month,
                // whatever the begin month is.
                end = start.AddYears(1).AddDays(-1);
                return true;
            }
            catch { return false; }
        }
        #endregion

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string prop = null)
        { PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(prop)); }
    }

    /// <summary>One data row shown in the Preview DataGrid.</summary>
    public class StatementPreviewRow
    {
        public string TxnDate { get; set; }
        public string AccountName { get; set; }
        public string RefNo { get; set; }
        public string Deposit { get; set; }
        public string Withdrawal { get; set; }
    }
}
