/*
 * Backs a bank reconciliation landing screen that lists uploaded statements under In Progress and
 * Reconciled tabs, with summary totals. The host passes fetched data to ApplyLanding, which
 * formats the totals and builds one row per statement into the two tab lists. It then copies the
 * active tab's rows into DisplayStatements, the collection the list shows. Import, continue,
 * delete, retry and back only raise events, carrying the clicked row where relevant, for the host
 * to act on. IsBusy, HasStatements and LoadFailedMessage decide which state the screen shows and
 * whether import is allowed.
 */
using Presentation.Commands;
using Presentation.Helpers;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;

namespace Presentation.ViewModels
{
    /// <summary>
    /// Display row for one statement; each text field is formatted once in fillList, so the view
    /// binds to it without conversion.
    /// </summary>
    public class LandingStatementRow
    {
        public int SNo { get; set; }

        // Reconciliation statement id — needed to Continue or Delete the row.
        public long StatementId { get; set; }

        public string DateRange { get; set; }      // single pre-formatted string for the range column
        public string StartDate { get; set; } = "";
        public string EndDate   { get; set; } = "";

        /// <summary>
        /// Trimmed, unmasked account number kept beside the masked AccountNo.
        /// </summary>
        public string RawAccountNo { get; set; } = "";

        public string BankName { get; set; }
        public string AccountNo { get; set; }
        public string StatementName { get; set; }
        public string UnclearedAmount { get; set; }
        public string ReconciledAmount { get; set; }
        /// <summary>
        /// Set from the list the row was built into, not from the statement's own status text.
        /// </summary>
        public bool IsReconciled { get; set; }
    }

   /// <summary>
   /// Implements INotifyPropertyChanged itself; each setter raises its own change and that of any
   /// property computed from it.
   /// </summary>
   public class frmUploadFileViewModel : INotifyPropertyChanged
{
    public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

    public event EventHandler CloseRequested;
    public event EventHandler ImportRequested;

    public frmUploadFileViewModel()
    {
        TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText       = "Smart Bank Reconciliation",
                    UsedForListing  = false,
                    ShowStarButton  = false, StarSource = null,
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource     = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand       = new RelayCommand(backCommandExecute)
                }
            };

        // Import only raises ImportRequested. CanExecute blocks it while IsBusy, and the IsBusy
        // setter asks the command to re-evaluate.
        ImportCommand = new RelayCommand(_ => ImportRequested?.Invoke(this, EventArgs.Empty), _ => !IsBusy);

        InProgressStatements = new ObservableCollection<LandingStatementRow>();
        ReconciledStatements = new ObservableCollection<LandingStatementRow>();
        DisplayStatements    = new ObservableCollection<LandingStatementRow>();
        SelectInProgressCommand = new RelayCommand(_ => setStatementTab(false));
        SelectReconciledCommand = new RelayCommand(_ => setStatementTab(true));

        // Both row-action buttons carry the clicked row (CommandParameter=Row) so
        // Continue/Delete always act on that row's own StatementId.
        ContinueCommand = new RelayCommand(
            r => ContinueRequested?.Invoke(this, asRow(r)));
        DeleteStatementCommand = new RelayCommand(
            r => DeleteRequested?.Invoke(this, asRow(r)));
        RetryCommand = new RelayCommand(
            _ => RetryRequested?.Invoke(this, EventArgs.Empty));

    }

    public event EventHandler<LandingStatementRow> ContinueRequested;
    public event EventHandler<LandingStatementRow> DeleteRequested;
    public event EventHandler RetryRequested;
    public ICommand RetryCommand { get; private set; }

    public ObservableCollection<LandingStatementRow> InProgressStatements { get; }
    public ObservableCollection<LandingStatementRow> ReconciledStatements { get; }
    public ObservableCollection<LandingStatementRow> DisplayStatements { get; }

    public ICommand SelectInProgressCommand { get; }
    public ICommand SelectReconciledCommand { get; }
    // The button's CommandParameter may be the bound row itself or
    // inherit the row through DataContext — handle both.
    private static LandingStatementRow asRow(object o)
    {
        // Yields null when the parameter is neither a row nor an element whose DataContext is a
        // row, so the Continue and Delete handlers can receive a null row.
        return o as LandingStatementRow
            ?? (o as FrameworkElement)?.DataContext as LandingStatementRow;
    }

    public ICommand ContinueCommand { get; }
    public ICommand DeleteStatementCommand { get; }

    /// <summary>
    /// Each amount starts as zero with a rupee sign, and ApplyLanding replaces it using the company
    /// currency settings.
    /// </summary>
    private string totalDeposits = "₹0.00";
    public string TotalDeposits
    {
        get => totalDeposits;
        set { totalDeposits = value; OnPropertyChanged(); }
    }

    private string totalWithdrawals = "₹0.00";
    public string TotalWithdrawals
    {
        get => totalWithdrawals;
        set { totalWithdrawals = value; OnPropertyChanged(); }
    }

    private string reconciledSuccessfully = "₹0.00";
    public string ReconciledSuccessfully
    {
        get => reconciledSuccessfully;
        set { reconciledSuccessfully = value; OnPropertyChanged(); }
    }

    private string unclearedAmount = "₹0.00";
    public string UnclearedAmount
    {
        get => unclearedAmount;
        set { unclearedAmount = value; OnPropertyChanged(); }
    }

    private int inProgressCount;
    public int InProgressCount
    {
        get => inProgressCount;
        set { inProgressCount = value; OnPropertyChanged(); }
    }

    private int reconciledCount;
    public int ReconciledCount
    {
        get => reconciledCount;
        set { reconciledCount = value; OnPropertyChanged(); }
    }

    private bool isInProgressActive = true;
    public bool IsInProgressActive
    {
        get => isInProgressActive;
        set { isInProgressActive = value; OnPropertyChanged(); }
    }

    private bool isReconciledActive;
    public bool IsReconciledActive
    {
        get => isReconciledActive;
        set { isReconciledActive = value; OnPropertyChanged(); }
    }

    private bool hasStatements;
    public bool HasStatements
    {
        get => hasStatements;
        set { hasStatements = value; OnPropertyChanged(); OnPropertyChanged(nameof(ShowEmptyState)); }
    }

    private string loadFailedMessage = "";
    public string LoadFailedMessage
    {
        get => loadFailedMessage;
        // Null is stored as an empty string, so HasLoadFailed stays false. Both dependent flags
        // are re-announced because they are computed from this value.
        set { loadFailedMessage = value ?? ""; OnPropertyChanged(); OnPropertyChanged(nameof(HasLoadFailed));
              OnPropertyChanged(nameof(ShowEmptyState)); }
    }

    public bool HasLoadFailed => !string.IsNullOrEmpty(LoadFailedMessage);
    /// <summary>
    /// The empty-state message shows only when there are no statements and no load error, so a
    /// failed load shows its error rather than the empty message.
    /// </summary>
    public bool ShowEmptyState => !HasStatements && !HasLoadFailed;

    public void ApplyLanding(Controller.BankReco.LandingResult data)
    {
        // A null result is ignored and leaves the current totals and lists in place.
        if (data == null) return;

        Controller.BankReco.LandingAnalytics a = data.AnalyticsAny;
        TotalDeposits         = fmtAmt(a.DepositAny);
        TotalWithdrawals      = fmtAmt(a.WithdrawalAny);
        ReconciledSuccessfully= fmtAmt(a.ReconciledAny);
        UnclearedAmount       = fmtAmt(a.UnclearedAny);

        var statements = data.StatementsAny;
        // When the combined list has entries it is split by status text. Only when it's empty are
        // the separate in-progress and completed lists used, so the two sources are never mixed.
        var inProgressStmts = statements.Count > 0
            ? statements.Where(s => !isCompletedStatus(s.status)).ToList()
            : data.InProgressAny;
        var reconciledStmts = statements.Count > 0
            ? statements.Where(s => isCompletedStatus(s.status)).ToList()
            : data.CompletedAny;

        fillList(InProgressStatements, inProgressStmts, false);
        fillList(ReconciledStatements, reconciledStmts, true);

        InProgressCount = InProgressStatements.Count;
        ReconciledCount = ReconciledStatements.Count;

        // Any non-zero count, from the server totals or the built lists, marks the screen as
        // having statements. The tab call below keeps Reconciled selected only if it was active
        // and still has rows; otherwise it falls back to In Progress. For example, Reconciled
        // active with zero reconciled rows switches to In Progress.
        HasStatements = data.total_count > 0
                        || InProgressCount > 0
                        || ReconciledCount > 0
                        || data.in_progress_count > 0
                        || data.completed_count > 0;

        // Always refill the current tab's row list, even when the tab selection is unchanged.
        setStatementTab(IsReconciledActive && ReconciledCount > 0);
    }

    private static void fillList(ObservableCollection<LandingStatementRow> target,
                                 System.Collections.Generic.List<Controller.BankReco.LandingStatement> src,
                                 bool reconciled)
    {
        // The target is cleared first, so a null source leaves the tab empty rather than showing
        // stale rows.
        target.Clear();
        if (src == null) return;

        int sno = 1;
        foreach (var s in src)
        {
            // Null entries are skipped before numbering, so SNo stays contiguous: entries a, null,
            // b get 1 and 2.
            if (s == null) continue;

            target.Add(new LandingStatementRow
            {
                SNo        = sno++,
                StatementId = s.StatementIdAny,
                DateRange  = joinRange(s.start_date, s.end_date),
                StartDate  = s.start_date ?? "",
                EndDate    = s.end_date   ?? "",
                BankName   = s.BankAny ?? "",
                AccountNo  = maskAcct(s.account_no),   // mask the account no
                RawAccountNo = (s.account_no ?? "").Trim(),
                StatementName = string.IsNullOrWhiteSpace(s.statement_name)
                                    ? "" : "Statement Name: " + s.statement_name,
                UnclearedAmount  = fmtAmt(s.UnclearedAmt),
                ReconciledAmount = fmtAmt(s.ReconciledAmt),
                IsReconciled     = reconciled
            });
        }
    }


    /// <summary>
    /// The tab's rows are copied into DisplayStatements as the same row objects, so a row is shared
    /// by both collections.
    /// </summary>
    private void setStatementTab(bool reconciled)
    {
        IsReconciledActive = reconciled;
        IsInProgressActive = !reconciled;

        DisplayStatements.Clear();
        var src = reconciled ? ReconciledStatements : InProgressStatements;
        foreach (var row in src)
            DisplayStatements.Add(row);
    }

    /// True if the given statement id is currently in the fetched Reconciled list.
    public bool IsStatementReconciled(long statementId)
    {
        // Ids of zero or below are never reported as reconciled.
        return statementId > 0
            && ReconciledStatements.Any(r => r != null && r.StatementId == statementId);
    }

    /// <summary>
    /// Trims both ends and joins with ' to ' only when both sides are present. One blank side
    /// returns the other alone; for example ' A ' and '' gives 'A'.
    /// </summary>
    private static string joinRange(string from, string to)
    {
        from = (from ?? "").Trim();
        to   = (to   ?? "").Trim();
        if (from.Length == 0 && to.Length == 0) return "";
        if (to.Length == 0)   return from;
        if (from.Length == 0) return to;
        return from + " to " + to;
    }

    private static string maskAcct(string acct)
    {
        acct = (acct ?? "").Trim();
        // Values of four characters or fewer are shown whole. Longer ones become a fixed 'xxxx'
        // plus the last four characters, so 1234567890 gives xxxx7890.
        if (acct.Length <= 4) return acct;
        return "xxxx" + acct.Substring(acct.Length - 4);
    }

    private static bool isCompletedStatus(string status)
    {
        // Matches by case-insensitive substring, so 'Completed', 'RECONCILED' and 'Done' all count
        // as finished while 'Pending' does not.
        status = (status ?? "").ToLowerInvariant();
        return status.Contains("complet") || status.Contains("reconcil") || status.Contains("done");
    }

    /// <summary>
    /// Prefixes the company currency symbol to the number formatted with the company's decimal
    /// count; the decimal is converted to double for the formatter.
    /// </summary>
    private static string fmtAmt(decimal v)
        => Controller.Constants.CompSettings.CurSymbol
           + Controller.Helpers.CommonFnc.FormatNum((double)v, 16,
                Controller.Constants.CompSettings.CurDecimal, true, false);

    private bool isBusy;
    public bool IsBusy
    {
        get => isBusy;
        set
        {
            // Returns early when the value is unchanged, so no redundant notification or
            // CanExecute re-evaluation happens.
            if (isBusy == value) return;
            isBusy = value;
            OnPropertyChanged();
            (ImportCommand as RelayCommand)?.RaiseCanExecuteChanged();
        }
    }

    private string noStatementsText = "No bank statements uploaded yet";
    public string NoStatementsText
    {
        get => noStatementsText;
        set { noStatementsText = value; OnPropertyChanged(); }
    }

    private string selectedFileName = "";
    public string SelectedFileName
    {
        get => selectedFileName;
        // HasSelectedFile is computed from this value, so its change is raised here too.
        set { selectedFileName = value; OnPropertyChanged(); OnPropertyChanged(nameof(HasSelectedFile)); }
    }

    public bool HasSelectedFile => !string.IsNullOrEmpty(SelectedFileName);

    public ICommand ImportCommand { get; }

    private void backCommandExecute(object obj)
    {
        CloseRequested?.Invoke(this, EventArgs.Empty);
    }

    public event PropertyChangedEventHandler PropertyChanged;
    private void OnPropertyChanged([CallerMemberName] string prop = null)
        => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(prop));
}
}
