/*
 * Backs the Bulk Payment page. Page-level choices such as payment mode, series, date and PDC
 * settings are plain properties, and the rows live in PaymentRows, which starts with ten blank
 * lines. Clear and Settle All rewrite each row's paid amount. Save turns the rows that have a
 * party and a paid amount into payment vouchers through InvoiceService, and paymentLine builds
 * each party's debit line with its bill reference. RequestClose is raised by the back command, and
 * by a Save in which every voucher was created.
 */
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Interfaces;
using Controller.Registry;
using Controller.Services;
using Presentation.Commands;
using Presentation.Helpers;
using Presentation.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using System.Windows.Markup.Localizer;

namespace Presentation.ViewModels
{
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
        /// <summary>
        /// Read by Save only while IsPDC is on; if left empty, it falls back to the voucher date.
        /// </summary>
        public DateTime? PDCDate { get; set; }

        public ObservableCollection<BulkPaymentRowVM> PaymentRows { get; } =
            new ObservableCollection<BulkPaymentRowVM>();

        public int RecordCount
        {
            get => _recordCount;
            set { _recordCount = value; Notify("RecordCount"); }
        }

        public ICommand ClearPaidAmountCommand { get; private set; }
        public ICommand SettleAllCommand { get; private set; }
        public ICommand SaveCommand { get; private set; }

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

            // The page opens with ten blank rows numbered 1 to 10.
            for (int i = 0; i < 10; i++)
            {
                PaymentRows.Add(new BulkPaymentRowVM
                {
                    SerialNo = i + 1
                });
            }

            RecordCount = PaymentRows.Count;
            // Keeps RecordCount in step with rows that are added or removed later.
            PaymentRows.CollectionChanged += (s, e) => RecordCount = PaymentRows.Count;
            initializeCommands();
        }

        private void initializeCommands()
        {
            ClearPaidAmountCommand = new RelayCommand(ClearPaidAmount);
            SettleAllCommand = new RelayCommand(SettleAll);
            SaveCommand = new RelayCommand(Save);
        }

        void ClearPaidAmount()
        {
            foreach (var row in PaymentRows)
                row.PaidAmount = 0;
        }

        /// <summary>
        /// Copies Balance into PaidAmount on every row, including rows with no party; Save skips
        /// those rows.
        /// </summary>
        void SettleAll()
        {
            foreach (var row in PaymentRows)
                row.PaidAmount = row.Balance;
        }

        /// <summary>
        /// Saves the rows with a party and a paid amount as payment vouchers through InvoiceService, as the payment
        /// screens save theirs: on the page's series and date (a PDC with its date), the payment mode's credit line
        /// and a debit line for each row with its narration; one voucher for each row when Post Separate Voucher is
        /// on, else one for them all. Under bill-by-bill, a Bill row adjusts the party's pending bill of its Ref. No.
        /// and an Advance row opens a new reference under it. Saved rows are emptied; when all are saved the page
        /// closes, else the rows not saved are named with the reason.
        /// </summary>
        private void Save()
        {
            // Only rows with a non-blank party and a positive paid amount are posted, so negative
            // or zero amounts are ignored.
            var paid = PaymentRows.Where(r => !string.IsNullOrWhiteSpace(r.Party) && r.PaidAmount > 0).ToList();
            if (string.IsNullOrWhiteSpace(PaymentMode) || paid.Count == 0)
            {
                PopupService.Instance.ShowError("Bulk Payment", string.IsNullOrWhiteSpace(PaymentMode)
                    ? "Select the payment mode (the cash or bank account paid from)." : "No row has a party and a paid amount.");
                return;
            }
            // An empty voucher date means today.
            DateTime date = VoucherDate ?? DateTime.Today;
            var invoices = new InvoiceService();
            var errors = new List<string>();
            // With Post Separate Voucher on, three paid rows give three vouchers with one debit
            // line each; with it off, they give one voucher with three debit lines.
            foreach (var rows in PostSeparateVoucher ? paid.Select(r => new List<BulkPaymentRowVM> { r }) : new[] { paid }.AsEnumerable())
            {
                // TranType 1 marks a PDC, whose date falls back to the voucher date. A voucher
                // that is not a PDC carries DateTime.MinValue.
                var dto = new InvoiceDTO
                {
                    VchType = VoucherConstants.PAYMENT, VchSeriesName = Series ?? "", Date = date, MasterName1 = PaymentMode.Trim(),
                    TranType = (short)(IsPDC ? 1 : 0), PDCDate = IsPDC ? PDCDate ?? date : DateTime.MinValue
                };
                // The credit to the payment mode is the sum of the group's paid amounts, so it
                // balances the debits. For example, rows of 500 and 250 give a credit of 750
                // against debits of 500 and 250.
                dto.AccEntries.Add(new AccDetail { AccountName = PaymentMode.Trim(), AmountType = VoucherConstants.CREDIT, AmtMainCur = (double)rows.Sum(r => r.PaidAmount) });
                foreach (var row in rows)
                    dto.AccEntries.Add(paymentLine(row, date));
                string err = "";
                long code = 0;
                // On success the group's rows are cleared of party and amount. On failure, the
                // serial numbers and parties of the rows are recorded with the error text.
                if (invoices.createInvoice(dto, ref err, false, 0, ref code))
                    rows.ForEach(r => { r.Party = null; r.PaidAmount = 0; });
                else
                    errors.Add(string.Join(", ", rows.Select(r => r.SerialNo + " " + r.Party)) + ": " + err);
            }
            // At most ten failure lines are listed in the popup, and the page stays open so those
            // rows can be corrected.
            if (errors.Count == 0)
                RequestClose?.Invoke(this, EventArgs.Empty);
            else
                PopupService.Instance.ShowError("Bulk Payment", "Not saved:\n" + string.Join("\n", errors.Take(10)));
        }

        /// <summary>The row's debit line to its party, with its bill reference under bill-by-bill.</summary>
        private static AccDetail paymentLine(BulkPaymentRowVM row, DateTime date)
        {
            // Save calls this only for rows with a non-blank party, so trimming Party here is done
            // on a value that is present.
            var line = new AccDetail { AccountName = row.Party.Trim(), AmountType = VoucherConstants.DEBIT, AmtMainCur = (double)row.PaidAmount, ShortNar = row.Narration ?? "" };
            // Without bill-by-bill, or when the row has no Ref. No., the line is posted without
            // any bill reference.
            if (!CompSettings.BillByBill || string.IsNullOrWhiteSpace(row.RefNo))
                return line;
            // A missing Type counts as Bill. Any type other than Advance, Bill or empty adds no
            // reference.
            string type = (row.Type ?? "Bill").Trim();
            if (type.Equals("Advance", StringComparison.OrdinalIgnoreCase))
            {
                // An Advance opens a new reference valued at minus the paid amount. Its due date
                // falls back to the reference date, then to the voucher date.
                line.BillRefs.Add(new ReferenceDTO { Method = VoucherConstants.METHOD_NEWREF, No = row.RefNo.Trim(), Date = row.RefDate ?? date,
                    DueDate = row.DueDate ?? row.RefDate ?? date, Value1 = -(double)row.PaidAmount, tmpRecType = 1 });
            }
            else if (type.Equals("Bill", StringComparison.OrdinalIgnoreCase) || type.Length == 0)
            {
                // A payment's debit line adjusts the party's credit bills (side -1), as the bill-by-bill popup lists them.
                var refs = new BillReferenceService(ServiceRegistry.Resolve<IInvoiceRepository>());
                // The bill is matched by trimmed Ref. No., ignoring case, among the party's
                // pending references on side -1. The first match wins.
                var bill = refs.GetPendingReferencesForDisplay(CommonFnc.masterName2Code(line.AccountName, MasterConstants.ACC_MAST), -1, null, 0, 0, 0, false)
                    .Select(p => p.reference).FirstOrDefault(b => string.Equals(b.No?.Trim(), row.RefNo.Trim(), StringComparison.OrdinalIgnoreCase));
                // When no pending bill matches, the line is still posted, only without a
                // reference.
                if (bill != null)
                {
                    // The adjustment is taken against the matched bill for minus the paid amount,
                    // with no other references in the same entry.
                    var adjustment = refs.adjustmentAgainst(bill, -(double)row.PaidAmount, Enumerable.Empty<ReferenceDTO>());
                    adjustment.tmpRecType = 1;
                    line.BillRefs.Add(adjustment);
                }
            }
            return line;
        }

        private void BackCommandExecute(object obj)
        {
            RequestClose?.Invoke(this, EventArgs.Empty);
        }
    }
}
