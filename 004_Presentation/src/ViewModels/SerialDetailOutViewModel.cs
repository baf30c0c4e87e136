/*
 * Holds one serial-numbered item's details as text, plus a selection flag, and raises
 * PropertyChanged so that bound views refresh. Each setter compares the incoming value with the
 * stored one and acts only on a change: it stores the value, then raises the event with that
 * property's name. Nothing is validated or converted, so quantity, prices and date stay exactly as
 * assigned, including null. Each instance keeps its own fields and shares no state with other
 * instances.
 */
using System.ComponentModel;

namespace Presentation.ViewModels
{
    public class SerialDetailOutViewModel: INotifyPropertyChanged
    {
        /// <summary>
        /// When name is omitted, CallerMemberName fills in the calling member's name. The setters
        /// pass nameof explicitly, so the raised name always matches the property even if this is
        /// called from elsewhere.
        /// </summary>
        private void onPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string name = "")
        {
            // The event field is null while nobody has subscribed, and invoking it then would
            // throw a NullReferenceException, so the event is raised only when a handler exists.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        /// <summary>
        /// Binding targets subscribe here and re-read the property named in the event arguments.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// These backing fields start as false and null until a setter runs, so a fresh instance
        /// reports no selection and null text.
        /// </summary>
        private bool _isSelected;
        private string _itemSerialNumber;
        private string _date;
        private string _altQty;
        private string _mrp;
        private string _salePrice;
        private string _wm;
        private string _description1;
        private string _description2;
        private string _description3;
        private string _description4;
        private string _description5;
        private string _description6;
        private string _description7;
        private string _description8;
        private string _description9;
        private string _description10;

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                // This guard stops a repeat assignment from raising the event. Setting true twice
                // raises one notification, which avoids redundant refreshes and loops between
                // two-way bindings.
                if (_isSelected != value)
                {
                    _isSelected = value;
                    onPropertyChanged(nameof(IsSelected));
                }
            }
        }

        public string ItemSerialNumber
        {
            get { return _itemSerialNumber; }
            set
            {
                // String inequality compares contents, not references. An equal string held in a
                // different instance raises nothing, while changing null to "" counts as a change
                // and notifies.
                if (_itemSerialNumber != value)
                {
                    _itemSerialNumber = value;
                    onPropertyChanged(nameof(ItemSerialNumber));
                }
            }
        }

        /// <summary>
        /// The date is compared as plain text, so two spellings of the same day are treated as
        /// different values and raise the event.
        /// </summary>
        public string Date
        {
            get { return _date; }
            set
            {
                if (_date != value)
                {
                    _date = value;
                    onPropertyChanged(nameof(Date));
                }
            }
        }

        public string AltQty
        {
            get { return _altQty; }
            set
            {
                // Quantity is kept as text, so "1" and "1.0" are unequal and switching between
                // them notifies even though the numbers match.
                if (_altQty != value)
                {
                    _altQty = value;
                    onPropertyChanged(nameof(AltQty));
                }
            }
        }

        public string MRP
        {
            get { return _mrp; }
            set
            {
                // Prices follow the same text rule: replacing "10.50" with "10.5" stores the new
                // string and raises the event.
                if (_mrp != value)
                {
                    _mrp = value;
                    onPropertyChanged(nameof(MRP));
                }
            }
        }

        public string SalePrice
        {
            get { return _salePrice; }
            set
            {
                if (_salePrice != value)
                {
                    _salePrice = value;
                    onPropertyChanged(nameof(SalePrice));
                }
            }
        }

        public string WM
        {
            get { return _wm; }
            set
            {
                // Follows the same compare, store and notify pattern as the other text fields.
                if (_wm != value)
                {
                    _wm = value;
                    onPropertyChanged(nameof(WM));
                }
            }
        }

        public string Description1
        {
            get { return _description1; }
            set
            {
                // Description1 to Description10 are independent slots. Setting one raises only its
                // own name, so a view bound to another slot does not refresh.
                if (_description1 != value)
                {
                    _description1 = value;
                    onPropertyChanged(nameof(Description1));
                }
            }
        }

        public string Description2
        {
            get { return _description2; }
            set
            {
                if (_description2 != value)
                {
                    _description2 = value;
                    onPropertyChanged(nameof(Description2));
                }
            }
        }

        public string Description3
        {
            get { return _description3; }
            set
            {
                if (_description3 != value)
                {
                    _description3 = value;
                    onPropertyChanged(nameof(Description3));
                }
            }
        }

        public string Description4
        {
            get { return _description4; }
            set
            {
                if (_description4 != value)
                {
                    _description4 = value;
                    onPropertyChanged(nameof(Description4));
                }
            }
        }

        public string Description5
        {
            get { return _description5; }
            set
            {
                if (_description5 != value)
                {
                    _description5 = value;
                    onPropertyChanged(nameof(Description5));
                }
            }
        }

        public string Description6
        {
            get { return _description6; }
            set
            {
                if (_description6 != value)
                {
                    _description6 = value;
                    onPropertyChanged(nameof(Description6));
                }
            }
        }

        public string Description7
        {
            get { return _description7; }
            set
            {
                if (_description7 != value)
                {
                    _description7 = value;
                    onPropertyChanged(nameof(Description7));
                }
            }
        }

        public string Description8
        {
            get { return _description8; }
            set
            {
                if (_description8 != value)
                {
                    _description8 = value;
                    onPropertyChanged(nameof(Description8));
                }
            }
        }

        public string Description9
        {
            get { return _description9; }
            set
            {
                if (_description9 != value)
                {
                    _description9 = value;
                    onPropertyChanged(nameof(Description9));
                }
            }
        }

        public string Description10
        {
            get { return _description10; }
            set
            {
                // This is the last slot. Adding another needs a new field, a new property, and a
                // matching nameof in its setter so that bindings resolve the right name.
                if (_description10 != value)
                {
                    _description10 = value;
                    onPropertyChanged(nameof(Description10));
                }
            }
        }
    }
}
