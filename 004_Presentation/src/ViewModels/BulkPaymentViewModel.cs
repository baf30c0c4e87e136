using Presentation.Commands;
using Presentation.Helpers;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using System.Windows.Markup.Localizer;

namespace Presentation.ViewModels
{
    /// <summary>
    /// View model for the bulk payment grid: a fixed set of blank rows, plus helpers that settle
    /// every row in full or clear what was paid.
    /// </summary>
    public class BulkPaymentViewModel : INotifyPropertyChanged
    {
        private string _titleText;
        private int _recordCount;
        private int _mode;

        public event PropertyChangedEventHandler PropertyChanged;
        private void Notify([CallerMemberName] string prop = null) =>
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(prop));

        public event EventHandler RequestClose;

        public string TitleText
        {
            get => _titleText;
            set
            {
                _titleText = value;
                Notify("TitleText");
            }
        }

        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; }

        // ✅ SAME AS BILL
        public ObservableCollection<string> AmountBasisData { get; set; }
        public string AmountBasis { get; set; }

        public DateTime? BillStatusOn { get; set; }

        public bool IsSalesman { get; set; }

        public string VoucherType { get; set; }
        public DateTime? VoucherDate { get; set; }

        public string TypeOfBills { get; set; }

        // ✅ SAME AS BILL
        public string VoucherSeriesGroup { get; set; }
        public string PartyName { get; set; }
        public string Series { get; set; }
        public string PaymentMode { get; set; }

        public bool PostSeparateVoucher { get; set; }
        public bool EnterPartyManually { get; set; }

        // ✅ SAME AS BILL
        public string Group { get; set; }
        public bool IsRefGroup { get; set; }
        public bool IsPDC { get; set; }
        public DateTime? PDCDate { get; set; }

        public ObservableCollection<BulkPaymentRowVM> PaymentRows { get; } =
            new ObservableCollection<BulkPaymentRowVM>();

        public int RecordCount
        {
            get => _recordCount;
            set { _recordCount = value; Notify("RecordCount"); }
        }

        public ICommand ClearPaidAmountCommand { get; }
        public ICommand SettleAllCommand { get; }
        public ICommand SaveCommand { get; }

        public BulkPaymentViewModel()
        {
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText = "Bulk Payment",
                    UsedForListing = false,
                    StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(BackCommandExecute)
                }
            };

            // ✅ SAME AS BILL → AmountBasis Data
            AmountBasisData = new ObservableCollection<string>
            {
                "DD-MM-YYYY",
                "MM-YY",
                "Not Required"
            };

            // Starts with ten blank rows, numbered 1 to 10.
            for (int i = 0; i < 10; i++)
            {
                PaymentRows.Add(new BulkPaymentRowVM
                {
                    SerialNo = i + 1
                });
            }

            RecordCount = PaymentRows.Count;
            // Keeps RecordCount in step when rows are added or removed; edits within a row do not
            // change it.
            PaymentRows.CollectionChanged += (s, e) => RecordCount = PaymentRows.Count;
        }

        /// <summary>
        /// Sets every row's paid amount to zero, including rows with no party.
        /// </summary>
        void ClearPaidAmount()
        {
            foreach (var row in PaymentRows)
                row.PaidAmount = 0;
        }

        /// <summary>
        /// Pays each row its full current Balance; a negative or zero balance is copied as it is.
        /// </summary>
        void SettleAll()
        {
            foreach (var row in PaymentRows)
                row.PaidAmount = row.Balance;
        }

        private void Save()
        {

        }

        private void BackCommandExecute(object obj)
        {
            RequestClose?.Invoke(this, EventArgs.Empty);
        }
    }
}
