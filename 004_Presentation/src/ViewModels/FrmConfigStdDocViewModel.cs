using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Controller.Interfaces;
using Controller.Printing.Services;
using Domain.DTOs;
using Presentation.Commands;

namespace Presentation.ViewModels
{
    /// <summary>
    /// Standard document print configuration of one report (callers pass the report id, e.g. the report
    /// options screen and master modification): its standard format settings are read from and saved to
    /// the print repository through PrintingService, as frmConfigStdDoc1/2 do; a sub-page opened in the
    /// overlay is tracked by IsPopupOpen.
    /// </summary>
    public class FrmConfigStdDocViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        public event EventHandler RequestClose;

        private void onPropertyChanged([CallerMemberName] string name = null)
            => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));

        private readonly int _repId;

        /// <summary>The report's standard format settings (new defaults when none are saved yet).</summary>
        public StdConfigDTO StdDocConfig { get; }
        public bool IsNewFormat { get; }

        /// <summary>
        /// Headings the invoice can print under. No code in the tree lists them; these are the GST
        /// document headings (a taxable supply's tax invoice, an exempt supply's bill of supply).
        /// </summary>
        public ObservableCollection<string> InvoiceHeadingOptions { get; } = new ObservableCollection<string> { "Tax Invoice", "Bill of Supply", "Invoice" };
        /// <summary>Single or double body (PrintSettingsDTO.enableDoubleBody).</summary>
        public ObservableCollection<string> BodyOptions { get; } = new ObservableCollection<string> { "Single", "Double" };
        /// <summary>Whether the tax summary is printed (PrintSettingsDTO's ShowTaxSummary).</summary>
        public ObservableCollection<string> PrintTaxSummaryOptions { get; } = new ObservableCollection<string> { "Yes", "No" };
        /// <summary>Where the logo is printed beside the heading (as in frmConfigStdDoc1/2).</summary>
        public ObservableCollection<string> PositionOptions { get; } = new ObservableCollection<string> { "Left", "Right" };
        /// <summary>How the logo is printed (as in frmConfigStdDoc1/2).</summary>
        public ObservableCollection<string> PrintTypeOptions { get; } = new ObservableCollection<string> { "Logo", "Watermark" };

        private bool _isPopupOpen;
        /// <summary>True while a sub-page is shown in the page's overlay.</summary>
        public bool IsPopupOpen
        {
            get => _isPopupOpen;
            set { if (_isPopupOpen == value) return; _isPopupOpen = value; onPropertyChanged(); }
        }

        /// <summary>"Yes" when the tax summary is printed (StdDocConfig.ShowTaxSummary).</summary>
        public string PrintTaxSummary
        {
            get => StdDocConfig.ShowTaxSummary ? "Yes" : "No";
            set => StdDocConfig.ShowTaxSummary = value == "Yes";
        }

        /// <summary>Header and footer on every page and the party balance are the report's additional print fields.</summary>
        private readonly HeaderFooterDTO _additional;
        public bool HeaderOnEveryPage { get => _additional.PrintHeaderOnEveryPage; set => _additional.PrintHeaderOnEveryPage = value; }
        public bool FooterOnEveryPage { get => _additional.PrintFooterOnEveryPage; set => _additional.PrintFooterOnEveryPage = value; }
        public bool PartyBalance { get => _additional.PrintPartyBalance == true; set => _additional.PrintPartyBalance = value; }

        public ICommand SaveCommand { get; }
        public ICommand BrowseImageCommand { get; }
        public ICommand BodyConfigCommand { get; }
        public ICommand QuotationConfigCommand { get; }
        public ICommand PartyDetailsConfigCommand { get; }
        public ICommand BillSundryConfigCommand { get; }
        public ICommand OptionalFieldsCommand { get; }

        /// <summary>A Configure button's switches, for the view to show in its overlay.</summary>
        public event EventHandler<StdDocOptionsViewModel> OpenOptions;
        public event EventHandler NavigateToOptionalFieldPrint;

        public FrmConfigStdDocViewModel() : this(0) { }

        public FrmConfigStdDocViewModel(int repId)
        {
            _repId = repId;
            bool notFound = false;
            var printing = new PrintingService();
            StdDocConfig = printing.loadStdConfigDTO(repId, ref notFound, false);
            IsNewFormat = notFound;
            _additional = printing.getAdditionalFldsForSyteRia(repId) ?? new HeaderFooterDTO();
            SaveCommand = new RelayCommand(_ => save());
            BrowseImageCommand = new RelayCommand(() => { if (browseLogo(StdDocConfig)) onPropertyChanged(nameof(StdDocConfig)); });
            var c = StdDocConfig;
            BodyConfigCommand = options("Body", new StdDocOption("Multiple Tax Rates in Items", () => c.MultiTaxRI, v => c.MultiTaxRI = v));
            QuotationConfigCommand = options("Quotation / Order / Challan",
                new StdDocOption("Quotation No.", () => c.PrintQuotationNoCont, v => c.PrintQuotationNoCont = v),
                new StdDocOption("Order No.", () => c.PrintOrderNoCont, v => c.PrintOrderNoCont = v),
                new StdDocOption("Challan No.", () => c.PrintChallanNoCont, v => c.PrintChallanNoCont = v));
            PartyDetailsConfigCommand = options("Party Details",
                new StdDocOption("PAN No.", () => c.PrintPartyPANNO, v => c.PrintPartyPANNO = v),
                new StdDocOption("E-Mail ID", () => c.PrintPartyEMailID, v => c.PrintPartyEMailID = v),
                new StdDocOption("Mobile No.", () => c.PrintPartyMobileNo, v => c.PrintPartyMobileNo = v),
                new StdDocOption("Aadhaar No.", () => c.PrintPartyAadhaarNo, v => c.PrintPartyAadhaarNo = v),
                new StdDocOption("State Separately", () => c.PrintPartyStateSep, v => c.PrintPartyStateSep = v));
            BillSundryConfigCommand = options("Bill Sundry Details",
                new StdDocOption("Zero Value Bill Sundries", () => c.PrintZeroBS, v => c.PrintZeroBS = v),
                new StdDocOption("Non-Impact Bill Sundries", () => c.PrintNonImpactBS, v => c.PrintNonImpactBS = v),
                new StdDocOption("Skip Sub-Totals", () => c.SkipBSSubTotals, v => c.SkipBSSubTotals = v));
            OptionalFieldsCommand = new RelayCommand(() => NavigateToOptionalFieldPrint?.Invoke(this, EventArgs.Empty));
        }

        private ICommand options(string title, params StdDocOption[] switches)
            => new RelayCommand(() => OpenOptions?.Invoke(this, new StdDocOptionsViewModel(title, switches)));

        /// <summary>Asks for the logo image file; true when one was chosen (config.LogoPath then names it).</summary>
        internal static bool browseLogo(StdConfigDTO config)
        {
            var dlg = new Microsoft.Win32.OpenFileDialog { Title = "Select Logo", Filter = "Image files (*.bmp;*.jpg;*.jpeg;*.png;*.gif)|*.bmp;*.jpg;*.jpeg;*.png;*.gif|All files (*.*)|*.*" };
            if (dlg.ShowDialog() != true) return false;
            config.LogoPath = dlg.FileName;
            return true;
        }

        public void ClosePopup() => IsPopupOpen = false;

        private void save()
        {
            var printing = new PrintingService();
            printing.saveStdConfigDTO(StdDocConfig, _repId, false);
            printing.saveAdditionalFldsForSyteRia(_repId, HeaderOnEveryPage, FooterOnEveryPage, _additional.PrintPartyBalance, _additional.Amount1, _additional.Amount2);
            RequestClose?.Invoke(this, EventArgs.Empty);
        }
    }
}
