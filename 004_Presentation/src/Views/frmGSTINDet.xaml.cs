// Plain view over frmGSTINDetViewModel (GSTIN validation,
// opened from the GST utilities menu, Billing/Shipping and the transport screen).
// The callers hand the stored GSTIN details to the page's fields and read them back with
// GetDataCol.
using System;
using System.Windows.Controls;
using System.Windows.Input;
using Controller.DTOs;
using Microsoft.VisualBasic;
using Presentation.ViewModels;

namespace Presentation.Views
{
    public partial class frmGSTINDet : Page
    {
        public frmGSTINDetViewModel ViewModel { get; }

        // Values the callers set and read back (names as the callers use them).
        public string DetailStr = "";
        public string m_GSTIN = "";
        public int m_FilingMode;
        public int m_FilingMode1;
        public int m_DealerType1;
        public int m_GSPSelected;
        public int RepAPIVersion;
        public bool UpdatedInBWS;
        public bool UpdateFromDb;
        public bool m_RecExistInDb;
        public bool GetDataOnQuit;
        public bool UpdatePinStateDT;
        public DateTime m_LastValidatedDate;
        public Collection AccDetCol;

        private udtGeneral _data;

        public bool UsedForUtility
        {
            get => ViewModel.UsedForUtility;
            set => ViewModel.UsedForUtility = value;
        }

        public bool UsedFromAccMaster
        {
            get => ViewModel.UsedFromAccMaster;
            set => ViewModel.UsedFromAccMaster = value;
        }

        public bool UpdateDetInAcc
        {
            get => ViewModel.UpdateDetInAcc;
            set => ViewModel.UpdateDetInAcc = value;
        }

        public frmGSTINDet()
        {
            InitializeComponent();
            Presentation.Services.ThemeManager.Attach(this);
            ViewModel = new frmGSTINDetViewModel();
            DataContext = ViewModel;
            ViewModel.RequestBack += () => Presentation.Services.NavigationService.Instance.GoBack();
            // The hosts that open it as a dialog subscribe RequestClose themselves; opened from
            // the menu it is the main page and closing goes back.
            ViewModel.RequestClose += (s, e) =>
            {
                m_FilingMode1 = ViewModel.FilingMode1;
                m_DealerType1 = ViewModel.DealerType;
                if (Presentation.Services.NavigationService.Instance.CurrentContent == this)
                    Presentation.Services.NavigationService.Instance.GoBack();
            };
            ViewModel.RequestValidation += () => validateGSTIN(false);
            ViewModel.RequestReValidation += () => validateGSTIN(true);
            // The portal's taxpayer search shows the GSTIN's return filing table for the year.
            ViewModel.RequestFilingStatus += fy => new Controller.Services.GSTINValidationService().SearchGSTINOnPortal(ViewModel.SpecifyGSTIN);
            PreviewKeyDown += page_PreviewKeyDown;
            Loaded += (s, e) =>
            {
                if (string.IsNullOrEmpty(ViewModel.SpecifyGSTIN) && !string.IsNullOrEmpty(m_GSTIN))
                    ViewModel.SpecifyGSTIN = m_GSTIN;
                ViewModel.FilingMode1 = m_FilingMode1;
                ViewModel.DealerType1 = m_DealerType1;
                TxtGSTIN.Focus();
            };
        }

        /// <summary>
        /// Shows GSTIN details already stored in the database: S1 business name, S2-S5 address,
        /// S6 state, I1 filing mode, I2 dealer type (the layout GetDataCol returns).
        /// </summary>
        public void SetData(udtGeneral data, Collection col)
        {
            if (col != null) AccDetCol = col;
            if (data == null) return;
            _data = data;
            ViewModel.SpecifyGSTIN = string.IsNullOrEmpty(m_GSTIN) ? ViewModel.SpecifyGSTIN : m_GSTIN;
            ViewModel.LegalName = data.S1 ?? "";
            ViewModel.TradeName = data.S1 ?? "";
            ViewModel.AddressPrincipalPlace = data.S2 ?? "";
            ViewModel.AddressLine2 = string.Join(" ", new[] { data.S3, data.S4, data.S5 }).Trim();
            ViewModel.State = data.S6 ?? "";
            if (data.I1 != 0) ViewModel.FilingMode = data.I1;
            ViewModel.DealerType1 = data.I2;
            if (m_LastValidatedDate != DateTime.MinValue && m_LastValidatedDate != default(DateTime))
                ViewModel.LastValidatedOn = m_LastValidatedDate.ToString("dd-MM-yyyy");
        }

        /// <summary>
        /// The details for the caller: item 1 is a udtGeneral with S1 business name, S2-S5
        /// address lines, S6 state, I1 filing mode and I2 dealer type. Empty when nothing was
        /// shown.
        /// </summary>
        public Collection GetDataCol()
        {
            var col = new Collection();
            if (_data == null && string.IsNullOrWhiteSpace(ViewModel.LegalName) && string.IsNullOrWhiteSpace(ViewModel.TradeName))
                return col;
            var d = _data ?? new udtGeneral();
            d.S1 = string.IsNullOrWhiteSpace(ViewModel.LegalName) ? ViewModel.TradeName : ViewModel.LegalName;
            d.S2 = ViewModel.AddressPrincipalPlace;
            d.S3 = ViewModel.AddressLine2;
            d.S6 = ViewModel.State;
            d.I1 = ViewModel.FilingMode1;
            d.I2 = ViewModel.DealerType;
            col.Add(d);
            return col;
        }

        /// <summary>
        /// Validate shows the details kept for the GSTIN when there are any; Re-validate (and
        /// Validate without kept details) asks the GST portal through the GSTIN check and shows what
        /// it keeps after that, or the check's message.
        /// </summary>
        private void validateGSTIN(bool fromPortal)
        {
            string gstin = (ViewModel.SpecifyGSTIN ?? "").Trim();
            var stored = new udtGeneral();
            var masterService = new Controller.Services.MasterService();
            if (!fromPortal && masterService.checkGSTINStatusDetInBusyDB(gstin, ref stored)) { SetData(stored, null); return; }
            string err = "";
            var details = new Collection();
            if (!new Controller.Services.GSTINValidationService().CheckGSTIN(gstin, ref err, 0, details, new Collection(), false, false)
                || !string.IsNullOrWhiteSpace(err))
            {
                Presentation.Services.PopupService.Instance.ShowWarning("GSTIN Validate !!", string.IsNullOrWhiteSpace(err) ? "Invalid GSTIN." : err);
                return;
            }
            stored = new udtGeneral();
            if (masterService.checkGSTINStatusDetInBusyDB(gstin, ref stored)) SetData(stored, null);
            else Presentation.Services.PopupService.Instance.ShowInfo("GSTIN Validate !!", "The GSTIN is in the right form; no details of it came from the GST portal.");
        }

        private void page_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // While Additional Details shows in the overlay, Escape is left to it (it closes itself).
            if (e.Key == Key.Escape && !ViewModel.IsPopupOpen)
            {
                if (ViewModel.HasCloseWithoutDataSubscribers())
                    ViewModel.RaiseRequestCloseWithoutData();
                else
                    Presentation.Services.NavigationService.Instance.GoBack();
                e.Handled = true;
            }
        }
    }
}
