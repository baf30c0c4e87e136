/*
 * Holds one bulk-payment grid row. Only Balance, PaidAmount and Settle raise PropertyChanged, so
 * changes to the other properties after binding are not pushed to the view.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Presentation.ViewModels
{
    public class BulkPaymentRowVM : INotifyPropertyChanged
    {
        private decimal _balance;
        private decimal _paidAmount;
        private string _settle;

        public event PropertyChangedEventHandler PropertyChanged;
        private void Notify([CallerMemberName] string p = null) =>
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(p));

        public int SerialNo { get; set; }
        public string Party { get; set; }
        public string RefNo { get; set; }

        // ✅ DateTime? (NO VALUE convention)
        public DateTime? RefDate { get; set; }
        public DateTime? DueDate { get; set; }

        public string Type { get; set; }
        public decimal PendingAmount { get; set; }
        public decimal DiscountAmount { get; set; }

        // ✅ REACTIVE
        public decimal Balance
        {
            get => _balance;
            set { _balance = value; Notify(); }
        }

        /// <summary>
        /// The page's Clear and Settle All commands rewrite this value, and Save sets it to zero on
        /// rows it has saved.
        /// </summary>
        public decimal PaidAmount
        {
            get => _paidAmount;
            set { _paidAmount = value; Notify(); }
        }

        public string Settle
        {
            get => _settle;
            set { _settle = value; Notify(); }
        }

        public string Narration { get; set; }
    }
}
