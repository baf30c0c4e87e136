using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;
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

        public ICommand SaveCommand { get; }

        public FrmConfigStdDocViewModel() : this(0) { }

        public FrmConfigStdDocViewModel(int repId)
        {
            _repId = repId;
            bool notFound = false;
            StdDocConfig = new PrintingService().loadStdConfigDTO(repId, ref notFound, false);
            IsNewFormat = notFound;
            SaveCommand = new RelayCommand(_ => save());
        }

        public void ClosePopup() => IsPopupOpen = false;

        private void save()
        {
            new PrintingService().saveStdConfigDTO(StdDocConfig, _repId, false);
            RequestClose?.Invoke(this, EventArgs.Empty);
        }
    }
}
