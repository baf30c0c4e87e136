/*
 * Backs a dialog that lists candidate vouchers for one bank statement transaction and lets the
 * user pick one to match. The caller fills Candidates and sets SuggestedCount and AllCount,
 * IsLoading and LoadErrorMessage, while ActiveTab switches between the "suggested" and "all"
 * lists. The empty-state flags and hint texts are computed on read, and RefreshEmptyState
 * re-announces all of them. Closing and matching only raise events for the view to act on.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Presentation.Commands;

namespace Presentation.ViewModels
{
    /// <summary>
    /// One row in the candidate list, holding display strings alongside raw values; IsRecommended
    /// starts out true.
    /// </summary>
    public class MatchCandidateRow
    {
        public long VoucherId { get; set; }
        public string Date { get; set; }
        public string AccountName { get; set; }
        public string Type { get; set; }
        public string TypeDisplay { get; set; }
        public string Amount { get; set; }
        public decimal? AmountRaw { get; set; }
        public string VchIdRaw { get; set; }
        public string RefNo { get; set; }
        public DateTime? DateRaw { get; set; }
        public bool IsRecommended { get; set; } = true;
    }

    public class frmAIBankRecoMatchTxnViewModel : INotifyPropertyChanged
    {
        public event EventHandler<bool> RequestClose;
        public event EventHandler MatchSelectedRequested;

        public frmAIBankRecoMatchTxnViewModel(string statementId, long txnId, string narration,
              string amount, string date, string refNo, bool hasRecommendation)
        {
            StatementId = statementId;
            TxnId = txnId;
            HasRecommendation = hasRecommendation;
            OriginalNarration = narration ?? "";
            OriginalAmount = amount ?? "";
            OriginalDate = date ?? "";
            OriginalRefNo = refNo ?? "";
            Candidates = new ObservableCollection<MatchCandidateRow>();
            CloseCommand = new RelayCommand(_ => RequestClose?.Invoke(this, false));
            // Matching is enabled only while a candidate is selected; the SelectedCandidate setter
            // re-queries this.
            MatchSelectedCommand = new RelayCommand(_ => MatchSelectedRequested?.Invoke(this, EventArgs.Empty), _ => SelectedCandidate != null);
        }

        public string StatementId { get; }
        public long TxnId { get; }
        public bool HasRecommendation { get; }
        public string OriginalNarration { get; }
        public string OriginalAmount { get; }
        public string OriginalDate { get; }
        public string OriginalRefNo { get; }

        public ObservableCollection<MatchCandidateRow> Candidates { get; }

        string suggestedCountText = "Suggested";
        public string SuggestedCountText { get => suggestedCountText; set { suggestedCountText = value; OnPropertyChanged(); } }
        string allCountText = "All";
        public string AllCountText { get => allCountText; set { allCountText = value; OnPropertyChanged(); } }

        string activeTab = "suggested";
        /// <summary>
        /// Only "suggested" and "all" are recognised; any other value leaves both IsSuggestedActive
        /// and IsAllActive false.
        /// </summary>
        public string ActiveTab { get => activeTab; set { activeTab = value; OnPropertyChanged(); OnPropertyChanged(nameof(IsSuggestedActive)); OnPropertyChanged(nameof(IsAllActive)); RefreshEmptyState(); } }
        public bool IsSuggestedActive => ActiveTab == "suggested";
        public bool IsAllActive => ActiveTab == "all";

        MatchCandidateRow selectedCandidate;
        public MatchCandidateRow SelectedCandidate
        {
            get => selectedCandidate;
            set
            {
                selectedCandidate = value;
                OnPropertyChanged();
                (MatchSelectedCommand as RelayCommand)?.RaiseCanExecuteChanged();
            }
        }

        bool isLoading;
        public bool IsLoading
        {
            get => isLoading;
            set { isLoading = value; OnPropertyChanged(); RefreshEmptyState(); }
        }

        string loadErrorMessage = "";
        public string LoadErrorMessage
        {
            get => loadErrorMessage;
            // A null message is stored as "", so HasLoadError stays false.
            set { loadErrorMessage = value ?? ""; OnPropertyChanged(); RefreshEmptyState(); }
        }

        public bool HasLoadError => !string.IsNullOrEmpty(LoadErrorMessage);
        /// <summary>
        /// Depends on Candidates.Count, which raises no notification here, so RefreshEmptyState
        /// must be called after the collection changes.
        /// </summary>
        public bool HasNoCandidates => !IsLoading && !HasLoadError && Candidates.Count == 0;
        /// <summary>
        /// These counts are plain properties with no change notification; callers must call
        /// RefreshEmptyState after setting them.
        /// </summary>
        public int SuggestedCount { get; set; }
        public int AllCount { get; set; }
        public bool HasNothingToMatch => HasNoCandidates && SuggestedCount == 0 && AllCount == 0;
        /// <summary>
        /// On the All tab this checks the suggested count, and on any other tab the all count, so
        /// the hint points to the list that actually holds vouchers.
        /// </summary>
        public bool HasCandidatesOnOtherTab => HasNoCandidates && (IsAllActive ? SuggestedCount > 0 : AllCount > 0);

        /// <summary>
        /// For example, with the All tab empty and SuggestedCount 3, the text directs the user to
        /// "the Suggested tab (3)".
        /// </summary>
        public string OtherTabHint => IsAllActive
            ? "No unmatched vouchers here. Check the Suggested tab (" + SuggestedCount + ") before creating a new voucher."
            : "No suggestion for this entry. Check the All tab (" + AllCount + ") before creating a new voucher.";

        public string EmptyStateText => IsAllActive
              ? "No unmatched vouchers found for this statement."
              : "No suggested vouchers for this transaction.";

        public string LoadingText => IsAllActive
              ? "Loading vouchers..."
              : "Loading suggested vouchers...";

        /// <summary>
        /// Re-announces every computed empty-state property so the view re-reads them after
        /// loading, tab or count changes.
        /// </summary>
        public void RefreshEmptyState()
        {
            OnPropertyChanged(nameof(HasNoCandidates));
            OnPropertyChanged(nameof(HasLoadError));
            OnPropertyChanged(nameof(EmptyStateText));
            OnPropertyChanged(nameof(LoadingText));
            OnPropertyChanged(nameof(HasNothingToMatch));
            OnPropertyChanged(nameof(HasCandidatesOnOtherTab));
            OnPropertyChanged(nameof(OtherTabHint));
        }

        public ICommand CloseCommand { get; }
        public ICommand MatchSelectedCommand { get; }

        public event PropertyChangedEventHandler PropertyChanged;
        void OnPropertyChanged([CallerMemberName] string prop = null)
            => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(prop));
    }
}
