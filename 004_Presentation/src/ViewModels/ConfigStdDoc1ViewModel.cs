/*
 * Holds the receipt print layout settings for a configuration page. The header and company text,
 * address, terms, signatory and logo values are notifying string properties, and a set of Y/N
 * flags sits beside them, with the top bar built in the constructor. No loading or saving happens
 * in this class, so values start at their defaults until the view or another caller sets them.
 * Those defaults are RECEIPT for the header, a placeholder for the company name, N for every flag,
 * and null for the rest.
 */
using Presentation.Commands;
using Presentation.Helpers;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Presentation.ViewModels
{
    public class ConfigStdDoc1ViewModel : INotifyPropertyChanged
    {
        // ---------------- TOP BAR ----------------
        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

        // ---------------- PROPERTY CHANGE ----------------
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName fills in the calling property's name, so each setter calls Notify()
        /// with no argument.
        /// </summary>
        private void Notify([CallerMemberName] string prop = null)
            => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(prop));

        // ✅ HEADER TEXT
        private string _headerText = "RECEIPT";
        public string HeaderText
        {
            get => _headerText;
            set
            {
                _headerText = value;
                Notify();
            }
        }

        // ✅ COMPANY NAME
        private string _companyName = "Company Name";
        public string CompanyName
        {
            get => _companyName;
            set { _companyName = value; Notify(); }
        }

        // ✅ CHECKBOXES (Y/N strings)
        public string CopyTitle { get; set; } = "N";
        /// <summary>
        /// The flags from CopyTitle down are auto-properties that hold strings rather than bools
        /// and raise no PropertyChanged. A value set in code after binding therefore does not reach
        /// the view, and nothing here restricts them to Y or N.
        /// </summary>
        public string BillReference { get; set; } = "N";
        public string UserSign { get; set; } = "N";
        public string TCSAmount { get; set; } = "N";
        public string PartyAddress { get; set; } = "N";
        public string TaxSummary { get; set; } = "N";
        public string CancelledStamp { get; set; } = "N";
        public string EjectPage { get; set; } = "N";
        public string LogoEnabled { get; set; } = "N";

        // ✅ ADDRESS
        private string _addressLeft;
        public string AddressLeft
        {
            get => _addressLeft;
            set { _addressLeft = value; Notify(); }
        }

        private string _addressRight;
        public string AddressRight
        {
            get => _addressRight;
            set { _addressRight = value; Notify(); }
        }

        // ✅ TERMS
        private string _termsShort;
        public string TermsShort
        {
            get => _termsShort;
            set { _termsShort = value; Notify(); }
        }

        private string _termsLong;
        public string TermsLong
        {
            get => _termsLong;
            set { _termsLong = value; Notify(); }
        }

        // ✅ SIGNATORY
        private string _signatoryCompany;
        public string SignatoryCompany
        {
            get => _signatoryCompany;
            set { _signatoryCompany = value; Notify(); }
        }

        private string _authorisedSignatory;
        public string AuthorisedSignatory
        {
            get => _authorisedSignatory;
            set { _authorisedSignatory = value; Notify(); }
        }

        // ✅ LOGO
        private string _logoPosition;
        public string LogoPosition
        {
            get => _logoPosition;
            set { _logoPosition = value; Notify(); }
        }

        private string _logoType;
        public string LogoType
        {
            get => _logoType;
            set { _logoType = value; Notify(); }
        }

        /// <summary>
        /// Logo height and width are kept as strings, and no parsing or range check happens in this
        /// class.
        /// </summary>
        private string _logoHeight;
        public string LogoHeight
        {
            get => _logoHeight;
            set { _logoHeight = value; Notify(); }
        }

        private string _logoWidth;
        public string LogoWidth
        {
            get => _logoWidth;
            set { _logoWidth = value; Notify(); }
        }

        private string _logoPath;
        public string LogoPath
        {
            get => _logoPath;
            set { _logoPath = value; Notify(); }
        }

        private string _TitleText;
        public string TitleText
        {
            get => _TitleText;
            set { _TitleText = value; Notify(); }
        }
        // ---------------- CONSTRUCTOR ----------------
        public ConfigStdDoc1ViewModel()
        {
            // Set while constructing, before any view can subscribe, so this notification reaches
            // no handler; the view reads the value when it binds.
            TitleText = "Receipt Printing";

            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText = "Receipt Printing",
                    UsedForListing = false,
                    StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),

                    BackCommand = new RelayCommand(backExecute)
                }
            };
        }

        private void backExecute(object param)
        {
        }
    }
}
