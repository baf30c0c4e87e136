/*
 * Drives the dialog that maps bank-statement columns onto five reconciliation fields.
 * ApplyDraftTxn takes the suggested mappings, sample rows and column names, fills the option
 * lists, preselects columns, resolves a Deposit/Withdrawal collision, sets grid headers and builds
 * a small preview. Each column setter then runs swapIfTaken so one column stays on one field,
 * rebuilds the preview and refreshes whether reconciliation may start. StartReconciliationCommand
 * rejects duplicate or missing required columns through ValidationError, otherwise closes with
 * true, after which BuildCurrentMappings returns the edited mapping list. The _suspendPreview and
 * _enforcing flags stop these setters from reacting while values are loaded or swapped.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using System.Linq;
using Controller.BankReco;
using Controller.Helpers;
using Controller.Constants;
using Presentation.Commands;

namespace Presentation.ViewModels
{
    public class frmAIBankRecoMappingViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// These three arrays are parallel by index; labelOf and isRequiredField look up by
        /// position, so reordering one means reordering all three.
        /// </summary>
        private static readonly string[] _fieldProps =
        {
            nameof(DateColText), nameof(NarrationColText), nameof(RefColText),
            nameof(DepositColText), nameof(WithdrawalColText)
        };

        private static readonly string[] _fieldLabels =
        {
            "Txn. Date", "Narration", "Ref. No.", "Deposit", "Withdrawal"
        };

        /// <summary>
        /// allRequiredMapped hardcodes the same four required fields separately, so changing a flag
        /// here does not change the start check.
        /// </summary>
        private static readonly bool[] _fieldRequired =
        {
            true,  // Txn. Date
            true,  // Narration
            false, // Ref. No.   (optional)
            true,  // Deposit
            true   // Withdrawal
        };

        private bool loadFailed;

        /// <summary>
        /// At most PreviewRowLimit rows; null before a load and after a failure, which makes
        /// rebuildPreview do nothing.
        /// </summary>
        private List<DraftTxnRow> _sampleRows;
        /// <summary>
        /// Maps a statement column name, case-insensitively, to the field key whose DraftTxnRow
        /// value cell shows for that column.
        /// </summary>
        private Dictionary<string, string> _colToKey;
        /// <summary>
        /// True while ApplyDraftTxn writes the suggested columns, so those writes neither swap with
        /// other fields nor rebuild the preview each time.
        /// </summary>
        private bool _suspendPreview;
        private const int PreviewRowLimit = 4;
        /// <summary>
        /// The mapping list as received; HasMappings depends on it and BuildCurrentMappings copies
        /// from it.
        /// </summary>
        private List<DraftTxnMapping> _draftMappings;

        private string dateColText;
        private string narrationColText;
        private string refColText;
        private string depositColText;
        private string withdrawalColText;

        /// <summary>
        /// Set while swapIfTaken writes another field, whose setter would otherwise call
        /// swapIfTaken again and recurse.
        /// </summary>
        private bool _enforcing;

        private bool rememberMapping;
        /// <summary>
        /// Grid header defaults, kept until applyHeader finds a non-blank field name for that key.
        /// </summary>
        private string hdrTxnDate = "Txn. Date";
        private string hdrAccountName = "Account Name";
        private string hdrRefNo = "REF No.";
        private string hdrDeposit = "Deposit";
        private string hdrWithdrawal = "Withdrawal";

        public frmAIBankRecoMappingViewModel()
        {
            DateColOptions = new ObservableCollection<string>();
            NarrationColOptions = new ObservableCollection<string>();
            RefColOptions = new ObservableCollection<string>();
            DepositColOptions = new ObservableCollection<string>();
            WithdrawalColOptions = new ObservableCollection<string>();

            PreviewRows = new ObservableCollection<StatementPreviewRow>();

            // Duplicates are checked before required fields, so only one message is shown; either
            // failure stops the close.
            StartReconciliationCommand = new RelayCommand(
                _ =>
                {
                    string dupMsg;
                    if (hasDuplicateMapping(out dupMsg))
                    {
                        ValidationError?.Invoke(this, dupMsg);
                        return;
                    }

                    string reqMsg;
                    if (!allRequiredMapped(out reqMsg))
                    {
                        ValidationError?.Invoke(this, reqMsg);
                        return;
                    }

                    RequestClose?.Invoke(this, true);
                },
                _ => CanStartReconciliation);

            // Closes with false and skips all validation.
            QuitCommand = new RelayCommand(_ => RequestClose?.Invoke(this, false));
        }

        /// <summary>
        /// False until mappings have loaded; it does not test for duplicates, so the button can be
        /// enabled while the command still refuses on a duplicate.
        /// </summary>
        public bool CanStartReconciliation
        {
            get
            {
                string msg;
                return HasMappings && allRequiredMapped(out msg);
            }
        }

        /// <summary>
        /// Ref. No. is not checked. Example: Txn. Date and Deposit blank gives "These fields are
        /// not mapped to a statement column: Txn. Date, Deposit. Reconciliation needs each of
        /// them."
        /// </summary>
        private bool allRequiredMapped(out string message)
        {
            message = null;

            var missing = new List<string>();
            if (String.IsNullOrWhiteSpace(DateColText))        missing.Add("Txn. Date");
            if (String.IsNullOrWhiteSpace(NarrationColText)) missing.Add("Narration");
            if (String.IsNullOrWhiteSpace(DepositColText))  missing.Add("Deposit");
            if (String.IsNullOrWhiteSpace(WithdrawalColText)) missing.Add("Withdrawal");

            if (missing.Count == 0)
                return true;

            message = (missing.Count == 1 ? "The " + missing[0] + " field is" : "These fields are")
                      + " not mapped to a statement column: " + String.Join(", ", missing)
                      + ". Reconciliation needs each of them.";
            return false;
        }

        public event EventHandler<bool> RequestClose;

        /// <summary>
        /// Also raises HasPreviewRows because that property reads LoadFailed; both are raised even
        /// when the value is unchanged.
        /// </summary>
        public bool LoadFailed
        {
            get { return loadFailed; }
            set
            {
                loadFailed = value;
                OnPropertyChanged(nameof(LoadFailed));
                OnPropertyChanged(nameof(HasPreviewRows));
            }
        }

        public bool HasPreviewRows => !LoadFailed && PreviewRows != null && PreviewRows.Count > 0;

        /// <summary>
        /// Example: one preview row gives "Showing first 1 row from your statement."; no rows gives
        /// an empty caption.
        /// </summary>
        public string PreviewCaption =>
            PreviewRows == null || PreviewRows.Count == 0
                ? ""
                : "Showing first " + PreviewRows.Count + (PreviewRows.Count == 1 ? " row" : " rows") + " from your statement.";

        /// <summary>
        /// A null result is ignored and leaves any earlier state untouched.
        /// </summary>
        public void ApplyDraftTxn(DraftTxnResult data)
        {
            if (data == null)
                return;

            _draftMappings = data.mappings;

            // If two mappings name the same column, the later field key wins.
            _colToKey = new Dictionary<string, string>(System.StringComparer.OrdinalIgnoreCase);
            if (data.mappings != null)
                foreach (var m in data.mappings)
                    if (m != null && !String.IsNullOrWhiteSpace(m.possible) && !String.IsNullOrWhiteSpace(m.field_key))
                        _colToKey[m.possible] = m.field_key;

            // Null rows are skipped and do not count toward the four-row limit.
            _sampleRows = new List<DraftTxnRow>();
            if (data.draft_txns != null)
                foreach (var r in data.draft_txns)
                    if (r != null)
                    {
                        _sampleRows.Add(r);
                        if (_sampleRows.Count >= PreviewRowLimit)
                            break;
                    }

            var allCols = data.bank_columns ?? new List<string>();
            // Each option list joins the suggestions of two related keys, dropping blanks and
            // case-insensitive repeats; if both are blank the whole bank_columns list is offered
            // instead. Example: "Date" and "date" give just ["Date"].
            var dateCols = pickCols(data.PossibleFor("transaction_date"), data.PossibleFor("value_date"));
            var amtCols  = pickCols(data.PossibleFor("deposit"), data.PossibleFor("withdrawl"));
            var narrCols = pickCols(data.PossibleFor("narration"), data.PossibleFor("chq_ref_no"));

            setOptions(DateColOptions,       dateCols.Count > 0 ? dateCols : allCols);
            setOptions(NarrationColOptions,  narrCols.Count > 0 ? narrCols : allCols);
            // Ref. No. shares the narration list and Withdrawal shares the deposit list, so paired
            // fields pick from the same columns.
            setOptions(RefColOptions,        narrCols.Count > 0 ? narrCols : allCols);
            setOptions(DepositColOptions,    amtCols.Count  > 0 ? amtCols  : allCols);
            setOptions(WithdrawalColOptions, amtCols.Count  > 0 ? amtCols  : allCols);

            // With previews suspended, swapIfTaken returns early, so suggested columns that
            // collide are kept as given; only the Deposit/Withdrawal case is corrected afterwards.
            _suspendPreview = true;
            applyPossible("transaction_date", data, v => DateColText = v);
            applyPossible("narration",        data, v => NarrationColText = v);
            applyPossible("chq_ref_no",       data, v => RefColText = v);
            applyPossible("deposit",          data, v => DepositColText = v);
            applyPossible("withdrawl",        data, v => WithdrawalColText = v);
            _suspendPreview = false;

            // Runs after the flag is cleared, so its change goes through the normal setter,
            // including swapping.
            fixInitialDuplicates();

            applyHeader("transaction_date", data, v => HdrTxnDate = v);
            applyHeader("narration",        data, v => HdrAccountName = v);
            applyHeader("chq_ref_no",       data, v => HdrRefNo = v);
            applyHeader("deposit",          data, v => HdrDeposit = v);
            applyHeader("withdrawl",        data, v => HdrWithdrawal = v);

            // One rebuild after all columns are set replaces the ones the suspended setters
            // skipped.
            rebuildPreview();
            LoadFailed = false;
            raiseCanStart();
        }

        /// <summary>
        /// Clears the loaded data and preview; option lists, selected column names and _colToKey
        /// keep their previous values.
        /// </summary>
        public void ApplyLoadFailure()
        {
            _draftMappings = null;
            _sampleRows = null;
            PreviewRows.Clear();
            LoadFailed = true;
            OnPropertyChanged(nameof(PreviewCaption));
            raiseCanStart();
        }

        /// <summary>
        /// Raises every property that depends on the column selection or the preview, and asks the
        /// command to re-query CanExecute.
        /// </summary>
        private void raiseCanStart()
        {
            OnPropertyChanged(nameof(CanStartReconciliation));
            OnPropertyChanged(nameof(HasPreviewRows));
            OnPropertyChanged(nameof(PreviewCaption));
            (StartReconciliationCommand as RelayCommand)?.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Keeps the first spelling of each name and the order the names were passed in.
        /// </summary>
        private static List<string> pickCols(params string[] wanted)
        {
            var seen = new HashSet<string>(System.StringComparer.OrdinalIgnoreCase);
            var outCols = new List<string>();
            foreach (var c in wanted)
                if (!String.IsNullOrWhiteSpace(c) && seen.Add(c))
                    outCols.Add(c);
            return outCols;
        }

        /// <summary>
        /// Replaces the whole preview, mapping each sample row through the five currently selected
        /// columns.
        /// </summary>
        private void rebuildPreview()
        {
            if (_suspendPreview || PreviewRows == null || _sampleRows == null)
                return;

            PreviewRows.Clear();
            foreach (var r in _sampleRows)
                PreviewRows.Add(new StatementPreviewRow
                {
                    TxnDate     = cell(r, DateColText),
                    AccountName = cell(r, NarrationColText),
                    RefNo       = cell(r, RefColText),
                    Deposit     = cell(r, DepositColText),
                    Withdrawal  = cell(r, WithdrawalColText),
                });

            OnPropertyChanged(nameof(HasPreviewRows));
            OnPropertyChanged(nameof(PreviewCaption));
        }

        /// <summary>
        /// Returns "" for a blank selection or for a column not named as "possible" in any mapping,
        /// so a column picked from the full bank_columns list shows empty cells. Example: "Chq No"
        /// mapped to chq_ref_no shows row.chq_ref_no.
        /// </summary>
        private string cell(DraftTxnRow row, string colName)
        {
            if (row == null || String.IsNullOrWhiteSpace(colName) || _colToKey == null)
                return "";

            string key;
            if (!_colToKey.TryGetValue(colName, out key))
                return "";

            switch (key)
            {
                case "transaction_date": return formatDate(row.transaction_date);
                case "value_date":       return formatDate(row.value_date);
                case "narration":        return row.narration;
                case "chq_ref_no":       return row.chq_ref_no;
                case "deposit":          return formatAmount(row.deposit);
                case "withdrawl":        return formatAmount(row.withdrawl);
                case "closing_balance":  return formatAmount(row.closing_balance);
                default:                 return "";
            }
        }

        public bool HasMappings => _draftMappings != null && _draftMappings.Count > 0;

        /// <summary>
        /// Builds new mapping objects carrying field_name, field_key and possible, so
        /// _draftMappings itself is not changed, then writes the five current selections into them.
        /// </summary>
        public List<DraftTxnMapping> BuildCurrentMappings()
        {
            var result = new List<DraftTxnMapping>();

            if (_draftMappings != null)
                foreach (var m in _draftMappings)
                {
                    if (m == null)
                        continue;

                    result.Add(new DraftTxnMapping
                    {
                        field_name = m.field_name,
                        field_key  = m.field_key,
                        possible   = m.possible,
                    });
                }

            // A field key missing from the list is not added, and a blank selection is written as
            // it stands.
            setPossible(result, "transaction_date", DateColText);
            setPossible(result, "narration",        NarrationColText);
            setPossible(result, "chq_ref_no",       RefColText);
            setPossible(result, "deposit",          DepositColText);
            setPossible(result, "withdrawl",        WithdrawalColText);

            return result;
        }

        /// <summary>
        /// Only the first entry with a case-insensitively matching key is updated.
        /// </summary>
        private static void setPossible(List<DraftTxnMapping> list, string fieldKey, string value)
        {
            foreach (var m in list)
                if (m != null && String.Equals(m.field_key, fieldKey, System.StringComparison.OrdinalIgnoreCase))
                {
                    m.possible = value;
                    return;
                }
        }

        /// <summary>
        /// Blank column names are left out of the options.
        /// </summary>
        private static void setOptions(ObservableCollection<string> target, List<string> columns)
        {
            target.Clear();
            foreach (var c in columns)
                if (!string.IsNullOrWhiteSpace(c))
                    target.Add(c);
        }

        private static void applyPossible(string fieldKey, DraftTxnResult data, Action<string> assign)
        {
            string s = data.PossibleFor(fieldKey);
            if (!string.IsNullOrWhiteSpace(s))
                assign(s);
        }

        private static void applyHeader(string fieldKey, DraftTxnResult data, Action<string> assign)
        {
            string s = data.FieldNameFor(fieldKey);
            if (!string.IsNullOrWhiteSpace(s))
                assign(s);
        }

        public string HdrTxnDate { get => hdrTxnDate; set { hdrTxnDate = value; OnPropertyChanged(nameof(HdrTxnDate)); } }
        public string HdrAccountName { get => hdrAccountName; set { hdrAccountName = value; OnPropertyChanged(nameof(HdrAccountName)); } }
        public string HdrRefNo { get => hdrRefNo; set { hdrRefNo = value; OnPropertyChanged(nameof(HdrRefNo)); } }
        public string HdrDeposit { get => hdrDeposit; set { hdrDeposit = value; OnPropertyChanged(nameof(HdrDeposit)); } }
        public string HdrWithdrawal { get => hdrWithdrawal; set { hdrWithdrawal = value; OnPropertyChanged(nameof(HdrWithdrawal)); } }

        /// <summary>
        /// Parses with the invariant culture as UTC and shows two-digit day, three-letter month and
        /// two-digit year; text that cannot be parsed is shown unchanged.
        /// </summary>
        private static string formatDate(string raw)
        {
            if (string.IsNullOrWhiteSpace(raw))
                return "";

            DateTime dt;
            if (DateTime.TryParse(raw, CultureInfo.InvariantCulture,
                                  DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out dt))
                return dt.ToString("dd-MMM-yy", CultureInfo.InvariantCulture);

            return raw;
        }

        /// <summary>
        /// A null amount shows as a formatted zero, not as a blank cell.
        /// </summary>
        private static string formatAmount(decimal? value)
        {
            return CommonFnc.FormatNum((double)(value ?? 0m),
                16,
                CompSettings.CurDecimal, true, false);
        }

        public ObservableCollection<string> DateColOptions { get; }
        public ObservableCollection<string> NarrationColOptions { get; }
        public ObservableCollection<string> RefColOptions { get; }
        public ObservableCollection<string> DepositColOptions { get; }
        public ObservableCollection<string> WithdrawalColOptions { get; }

        /// <summary>
        /// The early return compares ordinally, so a change of letter case alone still runs the
        /// setter. The order matters: the value is stored and notified before swapIfTaken so
        /// holderOf skips this field, and the preview is rebuilt after any swap. The other four
        /// column setters follow the same steps.
        /// </summary>
        public string DateColText
        {
            get => dateColText;
            set
            {
                if (dateColText == value) return;
                var oldVal = dateColText;
                dateColText = value;
                OnPropertyChanged(nameof(DateColText));
                swapIfTaken(nameof(DateColText), value, oldVal);
                rebuildPreview();
                raiseCanStart();
            }
        }

        public string NarrationColText
        {
            get => narrationColText;
            set
            {
                if (narrationColText == value) return;
                var oldVal = narrationColText;
                narrationColText = value;
                OnPropertyChanged(nameof(NarrationColText));
                swapIfTaken(nameof(NarrationColText), value, oldVal);
                rebuildPreview();
                raiseCanStart();
            }
        }

        public string RefColText
        {
            get => refColText;
            set
            {
                if (refColText == value) return;
                var oldVal = refColText;
                refColText = value;
                OnPropertyChanged(nameof(RefColText));
                swapIfTaken(nameof(RefColText), value, oldVal);
                rebuildPreview();
                raiseCanStart();
            }
        }

        public string DepositColText
        {
            get => depositColText;
            set
            {
                if (depositColText == value) return;
                var oldVal = depositColText;
                depositColText = value;
                OnPropertyChanged(nameof(DepositColText));
                swapIfTaken(nameof(DepositColText), value, oldVal);
                rebuildPreview();
                raiseCanStart();
            }
        }

        public string WithdrawalColText
        {
            get => withdrawalColText;
            set
            {
                if (withdrawalColText == value) return;
                var oldVal = withdrawalColText;
                withdrawalColText = value;
                OnPropertyChanged(nameof(WithdrawalColText));
                swapIfTaken(nameof(WithdrawalColText), value, oldVal);
                rebuildPreview();
                raiseCanStart();
            }
        }

        /// <summary>
        /// When another field already holds the new column, that field normally takes this field's
        /// old value. Example: Deposit "Amt", Withdrawal "Dr"; choosing "Amt" for Withdrawal moves
        /// Deposit to "Dr". If this field was blank and the holder is required, this field is put
        /// back to blank and an error is raised instead; if the holder is optional, it is simply
        /// emptied.
        /// </summary>
        private void swapIfTaken(string me, string newVal, string oldVal)
        {
            if (_enforcing || _suspendPreview
                || string.IsNullOrWhiteSpace(newVal))
                return;

            var otherProp = holderOf(me, newVal);
            if (otherProp == null)
                return;

            _enforcing = true;
            try
            {
                // The setters run inside the _enforcing block, so their own swapIfTaken calls
                // return at once.
                if (CommonFnc.BlankStr(oldVal) && isRequiredField(otherProp))
                {
                    writeField(me, oldVal);

                    string meLabel = labelOf(me);
                    string otherLabel = labelOf(otherProp);
                    ValidationError?.Invoke(this,
                        otherLabel + " is already mapped to \"" + newVal + "\", and " + otherLabel
                        + " is required. Moving it to " + meLabel + " would leave " + otherLabel + " unmapped.\n\n"
                        + (isRequiredField(me)
                            ? meLabel + " is required too — map " + otherLabel + " to a different column first, then set " + meLabel + " to \"" + newVal + "\"."
                            : meLabel + " is optional — leave it on \"Select\" when the statement has no " + meLabel + " column."));
                    return;
                }

                writeField(otherProp, oldVal);
            }
            finally
            {
                _enforcing = false;
            }
        }

        /// <summary>
        /// Comparison ignores case, and the first holder in _fieldProps order is returned.
        /// </summary>
        private string holderOf(string me, string col)
        {
            foreach (var p in _fieldProps)
                if (p != me && string.Equals(readField(p), col, System.StringComparison.OrdinalIgnoreCase))
                    return p;
            return null;
        }

        /// <summary>
        /// Any name other than the first four reads WithdrawalColText; writeField falls back the
        /// same way.
        /// </summary>
        private string readField(string prop)
        {
            if (prop == nameof(DateColText))        return DateColText;
            if (prop == nameof(NarrationColText)) return NarrationColText;
            if (prop == nameof(RefColText))        return RefColText;
            if (prop == nameof(DepositColText))     return DepositColText;
            return WithdrawalColText;
        }

        private void writeField(string prop, string value)
        {
            if (prop == nameof(DateColText))        DateColText = value;
            else if (prop == nameof(NarrationColText)) NarrationColText = value;
            else if (prop == nameof(RefColText))        RefColText = value;
            else if (prop == nameof(DepositColText))     DepositColText = value;
            else                                         WithdrawalColText = value;
        }

        /// <summary>
        /// An unknown property name is returned as its own label.
        /// </summary>
        private static string labelOf(string prop)
        {
            for (int i = 0; i < _fieldProps.Length; i++)
                if (_fieldProps[i] == prop)
                    return _fieldLabels[i];
            return prop;
        }

        private static bool isRequiredField(string prop)
        {
            for (int i = 0; i < _fieldProps.Length; i++)
                if (_fieldProps[i] == prop)
                    return _fieldRequired[i];
            return false;
        }

        /// <summary>
        /// Only a Deposit column equal to the Withdrawal column is corrected: Deposit moves to the
        /// first deposit option differing from Withdrawal; with no such option both stay equal.
        /// </summary>
        private void fixInitialDuplicates()
        {
            if (!string.IsNullOrWhiteSpace(DepositColText)
                && string.Equals(DepositColText, WithdrawalColText, System.StringComparison.OrdinalIgnoreCase))
            {
                var fix = firstOther(DepositColOptions, WithdrawalColText);
                if (!string.IsNullOrWhiteSpace(fix))
                    DepositColText = fix;
            }
        }

        private static string firstOther(ObservableCollection<string> opts, string exclude)
        {
            if (opts == null) return null;
            foreach (var s in opts)
                if (!string.IsNullOrWhiteSpace(s) && !string.Equals(s, exclude, System.StringComparison.OrdinalIgnoreCase))
                    return s;
            return null;
        }

        public event EventHandler<string> ValidationError;

        /// <summary>
        /// Scans fields in a fixed order and reports the first collision with the earlier field.
        /// Example: Deposit and Withdrawal both "Amount" gives "\"Amount\" is mapped to both
        /// Deposit and Withdrawal. ..."; blank fields are ignored.
        /// </summary>
        private bool hasDuplicateMapping(out string message)
        {
            message = null;

            // Labels repeat _fieldLabels in the same order.
            string[] fields = { "Txn. Date", "Narration", "Ref. No.", "Deposit", "Withdrawal" };
            string[] cols   = { DateColText, NarrationColText, RefColText, DepositColText, WithdrawalColText };

            var used = new Dictionary<string, string>(System.StringComparer.OrdinalIgnoreCase);

            for (int i = 0; i < cols.Length; i++)
            {
                if (string.IsNullOrWhiteSpace(cols[i]))
                    continue;

                string other;
                if (used.TryGetValue(cols[i], out other))
                {
                    message = "\"" + cols[i] + "\" is mapped to both " + other + " and " + fields[i]
                              + ". Please map each statement column to only one field.";
                    return true;
                }

                used[cols[i]] = fields[i];
            }

            return false;
        }

        /// <summary>
        /// Only stored and notified here; this class does not act on it.
        /// </summary>
        public bool RememberMapping
        {
            get => rememberMapping;
            set
            {
                if (rememberMapping == value) return;
                rememberMapping = value;
                OnPropertyChanged(nameof(RememberMapping));
            }
        }
        public ObservableCollection<StatementPreviewRow> PreviewRows { get; }

        public ICommand StartReconciliationCommand { get; }

        public ICommand QuitCommand { get; }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged([CallerMemberName] string prop = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(prop));
        }
    }
}
