/*
 * Holds one row of entry data (account, an optional date, cheque number, particulars, debit and
 * credit) and raises PropertyChanged from every setter so that bound views refresh.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;


namespace Presentation.ViewModels
{
    public class ExcelEntryItem : INotifyPropertyChanged
    {
        private string _account;
        /// <summary>
        /// The date is nullable, so a row can exist without one.
        /// </summary>
        private DateTime? _date;
        private string _chequeNo;
        private string _particulars;
        /// <summary>
        /// Debit and Credit start at 0 until they are set.
        /// </summary>
        private decimal _debit;
        private decimal _credit;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the calling property's name, so the setters pass nothing. The
        /// event fires on every set, even when the new value equals the old one.
        /// </summary>
        private void onPropertyChanged([CallerMemberName] string name = "")
        {
            PropertyChanged?.Invoke(this,
                new PropertyChangedEventArgs(name));
        }

        public string Account
        {
            get => _account;
            set { _account = value; onPropertyChanged(); }
        }

        public DateTime? Date
        {
            get => _date;
            set { _date = value; onPropertyChanged(); }
        }

        public string ChequeNo
        {
            get => _chequeNo;
            set { _chequeNo = value; onPropertyChanged(); }
        }

        public string Particulars
        {
            get => _particulars;
            set { _particulars = value; onPropertyChanged(); }
        }

        public decimal Debit
        {
            get => _debit;
            set { _debit = value; onPropertyChanged(); }
        }

        public decimal Credit
        {
            get => _credit;
            set { _credit = value; onPropertyChanged(); }
        }
    }
}
