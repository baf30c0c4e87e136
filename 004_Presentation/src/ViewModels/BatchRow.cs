/*
 * One editable batch line with change notification, converted to and from the controller's
 * BatchReference record. Loading turns the record's numbers into decimals and its dates into text
 * in the company's configured batch date formats. ToBatchReference parses that text back under the
 * same setting and adds prices and a voucher date from its arguments. Both directions read
 * CompSettings, so if the format changes in between, the text is parsed by a different rule.
 */
using Controller.Constants;
using Controller.Helpers;
using System;
using System.ComponentModel;
using System.Globalization;
using System.Runtime.CompilerServices;

namespace Presentation.ViewModels
{
    public class BatchRow : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler? PropertyChanged;
        private void OnChange([CallerMemberName] string? p = null) =>
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(p));

        public int SN { get; set; }

        private string _batchNo;
        public string BatchNo
        {
            get => _batchNo;
            set { _batchNo = value; OnChange(); }
        }

        private decimal _pcs = 0;
        public decimal Pcs
        {
            get => _pcs;
            set { _pcs = value; OnChange(); }
        }

        private decimal _kgs = 0;
        public decimal Kgs
        {
            get => _kgs;
            set { _kgs = value; OnChange(); }
        }

        private decimal _mrp = 0;
        public decimal MRP
        {
            get => _mrp;
            set { _mrp = value; OnChange(); }
        }

        private decimal _salePrice = 0;
        public decimal SalePrice
        {
            get => _salePrice;
            set { _salePrice = value; OnChange(); }
        }

        private string _mfgDate;
        public string MfgDate
        {
            get => _mfgDate;
            set { _mfgDate = value; OnChange(); }
        }

        private string _expDate;
        public string ExpDate
        {
            get => _expDate;
            set { _expDate = value; OnChange(); }
        }


        private string _batchNarration;
        public string BatchNarration
        {
            get => _batchNarration;
            set { _batchNarration = value; OnChange(); }
        }

        public decimal OriginalPendingQty { get; set; }
        public decimal OriginalPendingAltQty { get; set; }

        public void LoadFromBatchReference(Controller.DTOs.BatchReference entry)
        {
            BatchNo = entry.BatchNo;
            // Quantities are kept as magnitudes, so a negative entry shows, and is written back,
            // as positive; casting double to decimal throws OverflowException for NaN, infinity or
            // out-of-range values.
            Pcs = Math.Abs((decimal)entry.Qty);
            Kgs = Math.Abs((decimal)entry.QtyAltUnit);
            MRP = (decimal)entry.ItemMRP;
            SalePrice = (decimal)entry.SalesPrice;
            MfgDate = formatDateForRow(entry.MfgDate, CompSettings.BatchMfgDateFormat);
            ExpDate = formatDateForRow(entry.ExpiryDate, CompSettings.BatchExpDateFormat);
            BatchNarration = entry.BatchNarration;
        }

        /// <summary>
        /// An unset date (DateTime.MinValue) or format code 2 gives empty text, code 1 gives the
        /// month-year text with trailing spaces trimmed, and any other code gives the full date.
        /// </summary>
        private static string formatDateForRow(DateTime date, int dateFormat)
        {
            if (date == DateTime.MinValue || dateFormat == 2) return "";
            if (dateFormat == 1)
                return CommonFnc.convertDate2MonthYear(date).TrimEnd();
            return CommonFnc.formatDate(date, true); // full date
        }

        public Controller.DTOs.BatchReference ToBatchReference(double mainPrice = 0, double altPrice = 0, DateTime vchDate = default)
        {
            // MinValue is what empty text yields, and also unparseable text, because TryParse sets
            // the out value to default(DateTime) on failure; formatDateForRow turns MinValue back
            // into empty text.
            DateTime mfg = DateTime.MinValue, exp = DateTime.MinValue;

            if (!string.IsNullOrEmpty(MfgDate))
            {
                if (CompSettings.BatchMfgDateFormat == 1)
                {
                    // Exact invariant-culture match: a three-letter English month or two-digit
                    // month, a slash or dash, then a four-digit year, with the day set to 1; other
                    // codes use DateTime.TryParse under the current culture.
                    string[] fmts = { "MMM/yyyy", "MMM-yyyy", "MM/yyyy", "MM-yyyy" };
                    DateTime.TryParseExact(MfgDate, fmts, CultureInfo.InvariantCulture, DateTimeStyles.None, out mfg);
                }
                else
                    DateTime.TryParse(MfgDate, out mfg);
            }

            if (!string.IsNullOrEmpty(ExpDate))
            {
                if (CompSettings.BatchExpDateFormat == 1)
                {
                    string[] fmts = { "MMM/yyyy", "MMM-yyyy", "MM/yyyy", "MM-yyyy" };
                    DateTime.TryParseExact(ExpDate, fmts, CultureInfo.InvariantCulture, DateTimeStyles.None, out exp);
                }
                else
                    DateTime.TryParse(ExpDate, out exp);
            }

            // Date falls back to DateTime.Now when vchDate is omitted, since its default is
            // default(DateTime); both unit prices are 0 unless passed.
            return new Controller.DTOs.BatchReference
            {
                BatchNo = BatchNo,
                Qty = (double)Pcs,
                QtyAltUnit = (double)Kgs,
                ItemMRP = (double)MRP,
                SalesPrice = (double)SalePrice,
                MfgDate = mfg,
                ExpiryDate = exp,
                BatchNarration = BatchNarration,
                Date = vchDate != default ? vchDate : DateTime.Now,
                MainUnitPrice = mainPrice,
                AltUnitPrice = altPrice
            };
        }

        public bool CanEditDates { get; set; } = true;
        public bool CanEditMRP { get; set; } = true;


    }

}
