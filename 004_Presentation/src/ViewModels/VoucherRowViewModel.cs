/*
 * Holds one voucher row for display: a selection flag plus the voucher's code, serial, number,
 * date and party name. Each value sits in its own backing field and is written through the
 * inherited SetProperty, which is given a reference to that field.
 */
namespace Presentation.ViewModels
{
    public class VoucherRowViewModel : ViewModelBase
    {
        private bool _isSelected;
        public bool IsSelected
        {
            get { return _isSelected; }
            set { SetProperty(ref _isSelected, value); }
        }

        private int _vchCode;
        public int VchCode
        {
            get { return _vchCode; }
            set { SetProperty(ref _vchCode, value); }
        }

        private string _sn;
        public string SN
        {
            get { return _sn; }
            set { SetProperty(ref _sn, value); }
        }

        private string _voucherNo;
        public string VoucherNo
        {
            get { return _voucherNo; }
            set { SetProperty(ref _voucherNo, value); }
        }

        /// <summary>
        /// The date is kept as text, so any formatting or parsing is left to whoever fills or reads
        /// the row.
        /// </summary>
        private string _date;
        public string Date
        {
            get { return _date; }
            set { SetProperty(ref _date, value); }
        }

        private string _partyName;
        public string PartyName
        {
            get { return _partyName; }
            set { SetProperty(ref _partyName, value); }
        }
    }
}
