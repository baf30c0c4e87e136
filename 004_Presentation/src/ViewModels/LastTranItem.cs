/*
 * One bindable row of a list of past transactions. Each property stores its value in a backing
 * field and raises PropertyChanged under its own name on every set, so a bound grid refreshes that
 * cell. Nearly all figures, including quantity, prices, discount and amount, are held as display
 * strings, so this class does no arithmetic or formatting. The voucher date is kept twice, as text
 * and as a DateTime, and the voucher code is kept as a long next to the voucher number text.
 */
using System;
using System.ComponentModel;

namespace Presentation.ViewModels
{
    public class LastTranItem : INotifyPropertyChanged
    {
        private int _serialNumber;
        private string _vchDate;
        /// <summary>
        /// Separate from the _vchDate text, and neither setter updates the other, so code that sets
        /// one must set both to keep them in step.
        /// </summary>
        private DateTime _vchDateValue;
        private string _vchNo;
        private string _party;
        private string _itemDetails;
        /// <summary>
        /// From here down, quantities and prices are strings formatted by whoever fills them; any
        /// sort on them compares text, so "10" comes before "9".
        /// </summary>
        private string _quantity;
        private string _unit;
        private string _currency;
        private string _mrp;
        private string _listPrice;
        private string _discountBasis;
        private string _discountAmount;
        private string _netPrice;
        private string _effectivePrice;
        private string _price;
        private string _amount;
        private long _vchCode;

        /// <summary>
        /// Set from outside; this class does not number its rows.
        /// </summary>
        public int SerialNumber
        {
            get => _serialNumber;
            // The setter raises PropertyChanged even when the new value equals the old one.
            set
            {
                _serialNumber = value;
                OnPropertyChanged(nameof(SerialNumber));
            }
        }

        public string VchDate
        {
            get => _vchDate;
            set
            {
                _vchDate = value;
                OnPropertyChanged(nameof(VchDate));
            }
        }

        /// <summary>
        /// Setting VchDateValue notifies only under its own name, so a view that shows VchDate is
        /// not refreshed by it.
        /// </summary>
        public DateTime VchDateValue
        {
            get => _vchDateValue;
            set
            {
                _vchDateValue = value;
                OnPropertyChanged(nameof(VchDateValue));
            }
        }

        public string VchNo
        {
            get => _vchNo;
            set
            {
                _vchNo = value;
                OnPropertyChanged(nameof(VchNo));
            }
        }

        public string Party
        {
            get => _party;
            set
            {
                _party = value;
                OnPropertyChanged(nameof(Party));
            }
        }

        public string ItemDetails
        {
            get => _itemDetails;
            set
            {
                _itemDetails = value;
                OnPropertyChanged(nameof(ItemDetails));
            }
        }

        public string Quantity
        {
            get => _quantity;
            set
            {
                _quantity = value;
                OnPropertyChanged(nameof(Quantity));
            }
        }

        public string Unit
        {
            get => _unit;
            set
            {
                _unit = value;
                OnPropertyChanged(nameof(Unit));
            }
        }

        public string Currency
        {
            get => _currency;
            set
            {
                _currency = value;
                OnPropertyChanged(nameof(Currency));
            }
        }

        public string MRP
        {
            get => _mrp;
            set
            {
                _mrp = value;
                OnPropertyChanged(nameof(MRP));
            }
        }

        public string ListPrice
        {
            get => _listPrice;
            set
            {
                _listPrice = value;
                OnPropertyChanged(nameof(ListPrice));
            }
        }

        public string DiscountBasis
        {
            get => _discountBasis;
            set
            {
                _discountBasis = value;
                OnPropertyChanged(nameof(DiscountBasis));
            }
        }

        public string DiscountAmount
        {
            get => _discountAmount;
            set
            {
                _discountAmount = value;
                OnPropertyChanged(nameof(DiscountAmount));
            }
        }

        public string NetPrice
        {
            get => _netPrice;
            set
            {
                _netPrice = value;
                OnPropertyChanged(nameof(NetPrice));
            }
        }

        public string EffectivePrice
        {
            get => _effectivePrice;
            set
            {
                _effectivePrice = value;
                OnPropertyChanged(nameof(EffectivePrice));
            }
        }

        public string Price
        {
            get => _price;
            set
            {
                _price = value;
                OnPropertyChanged(nameof(Price));
            }
        }

        /// <summary>
        /// Stored as given and not computed from Quantity and Price, so the three can disagree if
        /// they are set separately.
        /// </summary>
        public string Amount
        {
            get => _amount;
            set
            {
                _amount = value;
                OnPropertyChanged(nameof(Amount));
            }
        }

        public long VchCode
        {
            get => _vchCode;
            set
            {
                _vchCode = value;
                OnPropertyChanged(nameof(VchCode));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The setters pass nameof explicitly, so CallerMemberName applies only to a call made
        /// without an argument; with no subscribers the null-conditional call does nothing.
        /// </summary>
        protected void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
