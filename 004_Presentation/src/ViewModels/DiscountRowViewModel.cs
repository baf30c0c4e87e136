/*
 * Holds one editable row of a discount grid as text-backed properties, so a bound view can show
 * and edit values as they were typed. Each setter hands its field to SetProperty from
 * ViewModelBase. Two read-only properties turn the posting texts into decimals for numeric use.
 */
namespace Presentation.ViewModels
{
    public class DiscountRowViewModel : ViewModelBase
    {
        /// <summary>
        /// Every field except the row number is a string and stays null until its setter runs.
        /// Numeric meaning is recovered only by the parsing properties further down.
        /// </summary>
        private int    _rowNumber;
        private string _discountCaption;
        private string _natureOfDiscount;
        private string _valueCalculatedOn;
        private string _postInSaleAccount;
        private string _accountHeadSale;
        private string _postInPartyAccount;
        private string _accountHeadParty;
        private string _affectsCost;
        private string _postingSale;
        private string _postingParty;
        private string _accountPosting;
        private string _accountParty;

        public int RowNumber
        {
            get => _rowNumber;
            set => SetProperty(ref _rowNumber, value);
        }

        public string DiscountCaption
        {
            get => _discountCaption;
            set => SetProperty(ref _discountCaption, value);
        }

        public string NatureOfDiscount
        {
            get => _natureOfDiscount;
            set => SetProperty(ref _natureOfDiscount, value);
        }

        public string ValueCalculatedOn
        {
            get => _valueCalculatedOn;
            set => SetProperty(ref _valueCalculatedOn, value);
        }

        public string PostInSaleAccount
        {
            get => _postInSaleAccount;
            set => SetProperty(ref _postInSaleAccount, value);
        }

        public string AccountHeadSale
        {
            get => _accountHeadSale;
            set => SetProperty(ref _accountHeadSale, value);
        }

        public string PostInPartyAccount
        {
            get => _postInPartyAccount;
            set => SetProperty(ref _postInPartyAccount, value);
        }

        public string AccountHeadParty
        {
            get => _accountHeadParty;
            set => SetProperty(ref _accountHeadParty, value);
        }

        public string AffectsCost
        {
            get => _affectsCost;
            set => SetProperty(ref _affectsCost, value);
        }

        public string PostingSale
        {
            get => _postingSale;
            set => SetProperty(ref _postingSale, value);
        }

        /// <summary>
        /// Parses PostingSale again on every read rather than caching the result, using the current
        /// culture's number format. Null, empty or non-numeric text yields 0, so "12.50" reads as
        /// 12.50 but "abc" or "" reads as 0. A real zero therefore cannot be told apart from
        /// unparsable input.
        /// </summary>
        public decimal PostingSaleValue
        {
            get => decimal.TryParse(PostingSale, out decimal v) ? v : 0;
        }

        public string PostingParty
        {
            get => _postingParty;
            set => SetProperty(ref _postingParty, value);
        }

        /// <summary>
        /// Applies the same parsing rule to PostingParty. For example, "-3" gives -3, while "3%"
        /// gives 0 because the percent sign makes the parse fail.
        /// </summary>
        public decimal PostingPartyValue
        {
            get => decimal.TryParse(PostingParty, out decimal v) ? v : 0;
        }

        public string AccountPosting
        {
            get => _accountPosting;
            set => SetProperty(ref _accountPosting, value);
        }

        public string AccountParty
        {
            get => _accountParty;
            set => SetProperty(ref _accountParty, value);
        }
    }
}
