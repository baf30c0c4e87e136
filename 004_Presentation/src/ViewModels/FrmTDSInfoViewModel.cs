using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Controller;
using Controller.Interfaces;
using Controller.Registry;
using Controller.Services;
using Domain;
using Presentation.Commands;

namespace Presentation.ViewModels
{
    /// <summary>
    /// ViewModel for FrmTDSInfo popup.
    /// Variables Information (TDS fields) +
    /// Section and other Information (Payee Category, IT Return, 115BAC).
    /// </summary>
    public class FrmTDSInfoViewModel : System.ComponentModel.INotifyPropertyChanged, System.ComponentModel.IDataErrorInfo
    {
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        protected void onPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string name = null)
            => PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(name));

        private readonly bool isPopupMode;
        /// <summary>
        /// The title starts from the company caption read at construction. SetAccountName later
        /// replaces it.
        /// </summary>
        private string _titleText = string.Concat(Controller.Constants.CompSettings.TDSCaption, " Info.");
        public string TitleText { get => _titleText; set { _titleText = value; onPropertyChanged(); } }

        // Payee Category dropdown list
        public ObservableCollection<string> PayeeCategoryList { get; set; }

        // ── Visibility control ──
        // Section is only visible when TDS module is active (CompSettings.TDSReports)
        public bool IsTDSFieldsVisible => Controller.Constants.CompSettings.TDSReports;
        // Zero Amt TDS References is visible only when Skip TDS References is OFF AND TDS On Expense Booking = "Y"
        public bool IsZeroAmtVisible => Controller.Constants.CompSettings.TDSReports && !Controller.Constants.CompSettings.SkipTDSRefs && TDSOnExpenseBooking == "Y";

        // ── TDS fields (in Section GroupBox) ──
        // TDS On Expense Booking — "Y"/"N"
        private string tdsOnExpenseBooking = "N";
        /// <summary>
        /// "Y" is the only value that shows the Zero Amt option. Any other value, including
        /// lowercase "y", hides it.
        /// </summary>
        public string TDSOnExpenseBooking
        {
            get => tdsOnExpenseBooking;
            set
            {
                tdsOnExpenseBooking = value;
                onPropertyChanged();
                onPropertyChanged(nameof(IsZeroAmtVisible)); // re-evaluate Zero Amt visibility
            }
        }

        // Zero Amt TDS References — "Y"/"N"
        private string zeroAmtTDSReferences = "N";
        public string ZeroAmtTDSReferences { get => zeroAmtTDSReferences; set { zeroAmtTDSReferences = value; onPropertyChanged(); } }

        // Payee Category — dropdown value
        private string payeeCategory = string.Empty;
        public string PayeeCategory { get => payeeCategory; set { payeeCategory = value; onPropertyChanged(); } }

        // Income Tax Return Not Filed — "Y"/"N" (checkbox checked = "Y")
        private string incomeTaxReturnNotFiled = "N";
        public string IncomeTaxReturnNotFiled { get => incomeTaxReturnNotFiled; set { incomeTaxReturnNotFiled = value; onPropertyChanged(); } }

        // Taxation Applicable under Section 115BAC — "Y"/"N" (checkbox checked = "Y")
        private string taxationApplicable115BAC = "N";
        public string TaxationApplicable115BAC { get => taxationApplicable115BAC; set { taxationApplicable115BAC = value; onPropertyChanged(); } }

        // ── Commands ──
        public ICommand OkCommand { get; private set; }

        public event EventHandler RequestClose;
        public event EventHandler<TDSInfoData> SaveRequested;
        public event EventHandler CloseRequested;

        public FrmTDSInfoViewModel() : this(false) { }

        /// <summary>
        /// Constructor with popup mode support
        /// </summary>
        public FrmTDSInfoViewModel(bool isPopup)
        {
            // Popup mode decides which events OK and close raise. It is fixed for the life of the
            // view model.
            isPopupMode = isPopup;
            initializeLists();
            OkCommand = new RelayCommand(executeOk);
        }

        private void initializeLists()
        {
            // The payee category list is read once at construction. A new instance is needed to
            // pick up changes.
            var tdsSvc = new TDSService();
            // Convert to ObservableCollection for binding
            PayeeCategoryList = new ObservableCollection<string>(tdsSvc.getTDSDeducteeCategoryList());
        }

        /// <summary>
        /// Set initial TDS values
        /// </summary>
        public void SetData(TDSInfoData data)
        {
            // A null argument leaves all current values unchanged. Null or empty flags fall back
            // to "N" and a null payee category to an empty string, so bindings never see null.
            if (data == null) return;
            TDSOnExpenseBooking = string.IsNullOrEmpty(data.TDSOnExpenseBooking) ? "N" : data.TDSOnExpenseBooking;
            ZeroAmtTDSReferences = string.IsNullOrEmpty(data.ZeroAmtTDSReferences) ? "N" : data.ZeroAmtTDSReferences;
            PayeeCategory = data.PayeeCategory ?? string.Empty;
            IncomeTaxReturnNotFiled = string.IsNullOrEmpty(data.IncomeTaxReturnNotFiled) ? "N" : data.IncomeTaxReturnNotFiled;
            TaxationApplicable115BAC = string.IsNullOrEmpty(data.TaxationApplicable115BAC) ? "N" : data.TaxationApplicable115BAC;
        }

        public void SetAccountName(string name)
        {
            // A blank or null name gives the plain "Info." title. Otherwise the account name is
            // appended.
            string baseCaption = Controller.Constants.CompSettings.TDSCaption;
            string title = string.IsNullOrWhiteSpace(name)
                ? baseCaption + " Info."
                : baseCaption + " Info. for Acc. - " + name;
            TitleText = title;
        }

        /// <summary>
        /// A popup listens on CloseRequested, and a hosted screen listens on RequestClose. Only one
        /// of them is ever raised per call.
        /// </summary>
        public void RaiseCloseRequested()
        {
            if (isPopupMode)
            {
                CloseRequested?.Invoke(this, EventArgs.Empty);
            }
            else
            {
                RequestClose?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// In popup mode OK only hands a snapshot of the current values to SaveRequested, and the
        /// caller decides when to close. Otherwise OK only closes, and no values are passed back.
        /// </summary>
        private void executeOk(object parameter)
        {
            if (isPopupMode)
            {
                SaveRequested?.Invoke(this, new TDSInfoData
                {
                    TDSOnExpenseBooking = TDSOnExpenseBooking,
                    ZeroAmtTDSReferences = ZeroAmtTDSReferences,
                    PayeeCategory = PayeeCategory,
                    IncomeTaxReturnNotFiled = IncomeTaxReturnNotFiled,
                    TaxationApplicable115BAC = TaxationApplicable115BAC
                });
            }
            else
            {
                RequestClose?.Invoke(this, EventArgs.Empty);
            }
        }

        // IDataErrorInfo
        public string Error => null;
        /// <summary>
        /// Every property, including PayeeCategory, is reported valid because result stays null.
        /// </summary>
        public string this[string columnName] { get { string result = null; switch (columnName) { case nameof(PayeeCategory): break; } return result; } }
    }

    /// <summary>
    /// Data class to transfer TDS info values back to the caller
    /// </summary>
    public class TDSInfoData
    {
        /// <summary>
        /// The flag properties carry "Y" or "N" strings. SetData treats null or empty as "N".
        /// </summary>
        public string TDSOnExpenseBooking { get; set; }
        public string ZeroAmtTDSReferences { get; set; }
        public string PayeeCategory { get; set; }
        public string IncomeTaxReturnNotFiled { get; set; }
        public string TaxationApplicable115BAC { get; set; }
    }
}
