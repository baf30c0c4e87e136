using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Presentation.Services;
using Presentation.ViewModels;

namespace Presentation.Views
{
    /// <summary>
    /// This is the screen's plainest working form over
    /// frmAIBankRecoMatchTxnViewModel, the vouchers offered for one statement line (Suggested and All, as the host
    /// hands them in SetCandidates). Match and Close go through the view model's events; Create Voucher asks the host
    /// (CreateVoucherRequested) for a new voucher for the line.
    /// </summary>
    public partial class frmAIBankRecoMatchTxn : Page
    {
        private readonly frmAIBankRecoMatchTxnViewModel viewModel;
        private List<MatchCandidateRow> suggested = new List<MatchCandidateRow>();
        private List<MatchCandidateRow> all = new List<MatchCandidateRow>();

        public event EventHandler CreateVoucherRequested;

        public frmAIBankRecoMatchTxn(frmAIBankRecoMatchTxnViewModel vm)
        {
            InitializeComponent();
            ThemeManager.Attach(this);
            viewModel = vm;
            DataContext = viewModel;
        }

        /// <summary>The vouchers of the two tabs; the Suggested tab shows first when it has any.</summary>
        public void SetCandidates(List<MatchCandidateRow> suggestedRows, List<MatchCandidateRow> allRows)
        {
            suggested = suggestedRows ?? new List<MatchCandidateRow>();
            all = allRows ?? new List<MatchCandidateRow>();
            viewModel.SuggestedCount = suggested.Count;
            viewModel.AllCount = all.Count;
            viewModel.SuggestedCountText = "Suggested (" + suggested.Count + ")";
            viewModel.AllCountText = "All (" + all.Count + ")";
            showTab(suggested.Count > 0 || all.Count == 0 ? "suggested" : "all");
        }

        private void showTab(string tab)
        {
            viewModel.Candidates.Clear();
            foreach (var c in tab == "all" ? all : suggested) viewModel.Candidates.Add(c);
            viewModel.SelectedCandidate = null;
            viewModel.ActiveTab = tab;   // refreshes the empty-state texts
        }

        private void BtnSuggested_Click(object sender, RoutedEventArgs e) => showTab("suggested");

        private void BtnAll_Click(object sender, RoutedEventArgs e) => showTab("all");

        private void BtnCreateVoucher_Click(object sender, RoutedEventArgs e) => CreateVoucherRequested?.Invoke(this, EventArgs.Empty);
    }
}
