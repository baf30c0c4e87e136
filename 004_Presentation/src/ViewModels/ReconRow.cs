/*
 * Holds one bank-statement line for the reconciliation grid, pairing display strings with their
 * raw values and the details of any matched voucher. Only IsSelected raises PropertyChanged; every
 * other property is a plain auto-property, so a bound view is not told when one of them is changed
 * after binding.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Presentation.ViewModels
{
    public class ReconRow : INotifyPropertyChanged
    {
        private bool isSelected;
        public bool IsSelected
        {
            get => isSelected;
            // Notifies only on a real change, so setting the same value again raises no event.
            set { if (isSelected != value) { isSelected = value; OnPropertyChanged(nameof(IsSelected)); } }
        }

        public string Date { get; set; }
        public string Narration { get; set; }
        public string RefNo { get; set; }
        public string Deposit { get; set; }
        public string Withdrawal { get; set; }
        public decimal DepositRaw { get; set; }
        public decimal WithdrawalRaw { get; set; }
        /// <summary>
        /// True only when DepositRaw is strictly positive; a row with zero or negative DepositRaw
        /// counts as a withdrawal side even when WithdrawalRaw is also zero.
        /// </summary>
        public bool IsDeposit => DepositRaw > 0m;
        public bool IsMatched { get; set; }
        public string VoucherActionText { get; set; }

        public string LineKey { get; set; }
        public string ResolvedBy { get; set; }
        public bool VoucherChanged { get; set; }
        public bool ChangedVoucherCleared { get; set; }
        public string StateReason { get; set; }
        public string MatchedDate { get; set; }
        public string PartyName { get; set; }
        public string MatchedAmount { get; set; }
        public bool HasSuggestion { get; set; }

        public long VchCode { get; set; }

        public string MatchedRefNo { get; set; }

        public long TxnId { get; set; }
        public DateTime? ClearDate { get; set; }
        public int MatchedVchId { get; set; }

        public string RawStatus { get; set; }

        public DateTime? MatchedDateRaw { get; set; }

        public decimal MatchedAmountRaw { get; set; }

        public string VoucherStateText { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// IsSelected passes its name explicitly, so the CallerMemberName default is not relied on
        /// here.
        /// </summary>
        private void OnPropertyChanged([CallerMemberName] string prop = null)
            => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(prop));
        
        public ReconRowState State { get; set; }
        public int ResolvedVchCode { get; set; }
        public bool WasAutoMatched {get; set; }
    }
}
