/*
 * Backs a form that drafts a voucher from one bank statement transaction, given the voucher type,
 * bank, statement and transaction ids and the entry's date, amount, bank name, instrument and
 * narration. Each edit to a required field re-runs the validation chain in BlockedReason, which
 * drives CanSave and the Ok command. Amounts and dates are read through the company's configured
 * decimal, grouping and date settings, falling back to defaults when those settings throw. A
 * snapshot signature taken at the end of construction lets IsDirty and the Quit command's discard
 * confirmation detect edits. Ok and Quit only raise events; the view handles saving and closing.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Controller.Constants;
using Controller.Helpers;
using Presentation.Commands;

namespace Presentation.ViewModels
{
    public class frmAIBankRecoCreateVoucherViewModel : INotifyPropertyChanged
    {
        public event EventHandler<bool> RequestClose;
        public event EventHandler SaveRequested;

        public frmAIBankRecoCreateVoucherViewModel(
            short vchType, string vchTypeName, int bankCode, string statementId,
            long txnId, string date, string amount, string bankName,
            string instrument, string narration, bool isDeposit)
        {
            VchType = vchType;
            VchTypeName = vchTypeName;
            IsDeposit = isDeposit;
            BankCode = bankCode;
            StatementId = statementId;
            TxnId = txnId;

            Date = date ?? "";
            Amount = stripAmount(amount);
            BankName = bankName ?? "";
            Instrument = instrument ?? "";
            Narration = narration ?? "";

            // OkCommand is created after the field setters above have already called raiseOk,
            // which is harmless only because raiseOk reaches the command through a null-tolerant
            // cast.
            OkCommand = new RelayCommand(_ => onOk(), _ => CanSave);
            QuitCommand = new RelayCommand(_ =>
            {
                // If no ConfirmDiscard delegate is set, Quit closes at once without asking; if it
                // returns false, the form stays open.
                if (ConfirmDiscard != null && !ConfirmDiscard()) return;
                RequestClose?.Invoke(this, false);
            });

            // Taken last so that every seeded field is in place and IsDirty starts out false.
            _seeded = signature();
        }

        /// <summary>Set by the view. Returns true if the user may discard unsaved changes.</summary>
        public Func<bool> ConfirmDiscard { get; set; }

        /// <summary>
        /// Snapshot of signature() from construction; IsDirty compares against it.
        /// </summary>
        readonly string _seeded;

        /// <summary>
        /// The unit-separator character keeps adjacent fields from running together, so "ab"+"c"
        /// and "a"+"bc" give different signatures.
        /// </summary>
        string signature() =>
            string.Join("\u001F", Date ?? "", PartyName ?? "", BankName ?? "",
                amountForCompare(), Instrument ?? "", Narration ?? "");

        /// <summary>
        /// A parsable amount is compared by value in round-trip form, so "1000" and "1000.00" both
        /// become "1000" and do not count as an edit; unparsable text (ParsedAmount of -1) is
        /// compared as typed.
        /// </summary>
        string amountForCompare()
        {
            double v = ParsedAmount;
            return v >= 0 ? v.ToString("R", System.Globalization.CultureInfo.InvariantCulture) : Amount ?? "";
        }

        public bool IsDirty => signature() != _seeded;

        public short VchType { get; }
        public int BankCode { get; }
        public string StatementId { get; }
        public long TxnId { get; }
        public bool IsDeposit { get; }

        string vchTypeName;
        public string VchTypeName { get => vchTypeName; set { vchTypeName = value; OnPropertyChanged(); } }

        string date;
        public string Date { get => date; set { date = value; OnPropertyChanged(); raiseOk(); } }

        string partyName = "";
        public string PartyName { get => partyName; set { partyName = value; OnPropertyChanged(); raiseOk(); } }

        string bankName;
        public string BankName { get => bankName; set { bankName = value; OnPropertyChanged(); raiseOk(); } }

        string amount;
        public string Amount { get => amount; set { amount = value; OnPropertyChanged(); raiseOk(); } }

        string instrument;
        /// <summary>
        /// Instrument and Narration do not call raiseOk because they take no part in validation,
        /// though they still count toward IsDirty.
        /// </summary>
        public string Instrument { get => instrument; set { instrument = value; OnPropertyChanged(); } }

        string narration;
        public string Narration { get => narration; set { narration = value; OnPropertyChanged(); } }

        public bool CanSave => string.IsNullOrEmpty(BlockedReason);

        /// <summary>Why saving is not allowed yet; empty when all required fields are valid.</summary>
        public string BlockedReason
        {
            // Checks run in a fixed order and only the first failure is reported;
            // FirstInvalidField follows the same order.
            get
            {
                if (string.IsNullOrWhiteSpace(PartyName)) return "Select a party account.";
                if (string.IsNullOrWhiteSpace(BankName)) return "Select a bank account.";
                if (string.IsNullOrWhiteSpace(Amount)) return "Enter an amount.";

                double a = ParsedAmount;
                // Catches zero, negative input and the -1 that ParsedAmount returns for unparsable
                // text.
                if (a <= 0) return "Enter a valid amount greater than zero.";

                if (string.IsNullOrWhiteSpace(Date)) return "Enter a voucher date (" + DateFormatHint + ").";
                if (ParsedDate == null) return "Enter a valid voucher date (" + DateFormatHint + ").";

                return "";
            }
        }

        public bool HasBlockedReason => !string.IsNullOrEmpty(BlockedReason);

        /// <summary>Name of the first required field that is not yet valid; "" when all are fine.</summary>
        public string FirstInvalidField
        {
            get
            {
                if (string.IsNullOrWhiteSpace(PartyName)) return "Party";
                if (string.IsNullOrWhiteSpace(BankName)) return "Bank";
                if (string.IsNullOrWhiteSpace(Amount) || ParsedAmount <= 0) return "Amount";
                if (string.IsNullOrWhiteSpace(Date) || ParsedDate == null) return "Date";
                return "";
            }
        }

        /// <summary>
        /// Returns 0 for blank input (after removing the rupee sign) and -1 when the text will not
        /// parse, so any value at or below zero means "not valid".
        /// </summary>
        public double ParsedAmount
        {
            get
            {
                string raw = (Amount ?? "").Replace("₹", "").Trim();
                string s = plainNumber(raw);
                if (s.Length == 0) return 0;
                double v;
                // NumberStyles.Any with InvariantCulture also accepts a leading minus sign,
                // parentheses and exponents; a result such as -5 is then rejected by the
                // greater-than-zero check.
                return double.TryParse(s, NumberStyles.Any, CultureInfo.InvariantCulture, out v) ? v : -1;
            }
        }

        /// <summary>Converts a locale-formatted amount (e.g. "19,85,129.16") to InvariantCulture ("1985129.16").</summary>
        static string plainNumber(string s)
        {
            string dec = ".", grp = ",";
            try
            {
                if (!string.IsNullOrEmpty(CompanyConfig.decimalChar)) dec = CompanyConfig.decimalChar;
                grp = CommonFnc.DigitGroupingSymbol ?? ",";
            }
            catch { /* config unavailable — keep defaults */ }

            // With "." as the decimal mark, or with the group and decimal marks the same, only
            // commas are stripped: "19,85,129.16" becomes "1985129.16".
            if (dec == "." || dec == grp) return s.Replace(",", "").Trim();

            // Otherwise the group mark is removed first and the decimal mark is then swapped for
            // ".": with decimal "," and group ".", "1.234,5" becomes "1234,5" and then "1234.5".
            if (grp.Length > 0) s = s.Replace(grp, "");
            return s.Replace(dec, ".").Trim();
        }

        public DateTime? ParsedDate => ParseDate(Date);

        /// <summary>Accepts the company date format, plus the common slash/ISO forms as a fallback.</summary>
        public static DateTime? ParseDate(string raw)
        {
            if (string.IsNullOrWhiteSpace(raw)) return null;
            // Trimming is needed because DateTimeStyles.None rejects surrounding whitespace.
            string s = raw.Trim();

            DateTime d;
            // The company format is tried first, so an input like "03/04" followed by a year is
            // read month-first when the company is set that way, before the day-first fallbacks
            // are reached.
            if (DateTime.TryParseExact(s, companyDateFormats(), CultureInfo.InvariantCulture,
                                        DateTimeStyles.None, out d))
                return d;

            if (DateTime.TryParseExact(s, AcceptedDateFormats, CultureInfo.InvariantCulture,
                                        DateTimeStyles.None, out d))
                return d;

            return null;
        }

        /// <summary>Formats a date in the company's configured date format.</summary>
        public static string FormatDate(DateTime date)
        {
            string sep; bool monthFirst;
            companyDateParts(out sep, out monthFirst);

            // Day and month are zero-padded to two digits, so day 5 and month 3 give "05" and
            // "03".
            string dd = date.Day.ToString("00");
            string mm = date.Month.ToString("00");
            string yyyy = date.Year.ToString("0000");

            return monthFirst ? mm + sep + dd + sep + yyyy
                              : dd + sep + mm + sep + yyyy;
        }

        /// <summary>e.g. "DD/MM/YYYY" — used to tell the user what to type.</summary>
        public static string DateFormatHint
        {
            get
            {
                string sep; bool monthFirst;
                companyDateParts(out sep, out monthFirst);
                return monthFirst ? "MM" + sep + "DD" + sep + "YYYY"
                                  : "DD" + sep + "MM" + sep + "YYYY";
            }
        }

        static void companyDateParts(out string sep, out bool monthFirst)
        {
            // Defaults are "/" and day-first; monthFirst is set only when CompSettings.DateFormat
            // equals 2.
            sep = "/"; monthFirst = false;
            try
            {
                if (!string.IsNullOrEmpty(CompSettings.DateSeperator)) sep = CompSettings.DateSeperator;
                monthFirst = CompSettings.DateFormat == 2;
            }
            catch { /* settings unavailable — keep defaults */ }
        }

        static string[] companyDateFormats()
        {
            string sep; bool monthFirst;
            companyDateParts(out sep, out monthFirst);
            // The separator is quoted so TryParseExact treats it as a literal: with "-" and
            // day-first the formats are "dd'-'MM'-'yyyy" and "d'-'M'-'yyyy".
            string q = "'" + sep + "'";
            return monthFirst
                ? new[] { "MM" + q + "dd" + q + "yyyy", "M" + q + "d" + q + "yyyy" }
                : new[] { "dd" + q + "MM" + q + "yyyy", "d" + q + "M" + q + "yyyy" };
        }

        static readonly string[] AcceptedDateFormats = new[]
        {
            "dd-MM-yyyy", "d-M-yyyy", "dd/MM/yyyy", "d/M/yyyy",
            "dd-MMM-yy", "dd-MMM-yyyy", "d-MMM-yy", "d-MMM-yyyy", "yyyy-MM-dd"
        };

        public ICommand OkCommand { get; }
        public ICommand QuitCommand { get; }

        void onOk()
        {
            // Guards again in case the command runs while its CanExecute state is stale.
            if (!CanSave) return;           // nothing to do until it is valid
            SaveRequested?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Re-announces the derived validation properties and re-queries the Ok command after any
        /// change to a required field.
        /// </summary>
        void raiseOk()
        {
            OnPropertyChanged(nameof(CanSave));
            OnPropertyChanged(nameof(BlockedReason));
            OnPropertyChanged(nameof(HasBlockedReason));
            (OkCommand as RelayCommand)?.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Keeps only digits and ".", so an incoming "₹1,23,456.50" becomes "123456.50"; a minus
        /// sign is dropped as well.
        /// </summary>
        static string stripAmount(string s)
        {
            if (string.IsNullOrWhiteSpace(s)) return "";
            var sb = new System.Text.StringBuilder();
            foreach (char c in s)
                if (char.IsDigit(c) || c == '.') sb.Append(c);
            return sb.ToString();
        }

        public event PropertyChangedEventHandler PropertyChanged;
        void OnPropertyChanged([CallerMemberName] string prop = null)
            => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(prop));
    }
}
