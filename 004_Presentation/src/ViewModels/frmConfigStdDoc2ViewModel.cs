using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Controller.Constants;
using Controller.Printing.Services;
using Domain.DTOs;
using Presentation.Commands;

namespace Presentation.ViewModels
{
    /// <summary>
    /// Accounting voucher print configuration (standard document): the standard format settings of the
    /// report (receipts in receipt mode) read from and saved to the print repository through PrintingService;
    /// the page opens the optional field, bill reference, cost centre and sub-ledger print settings.
    /// </summary>
    public class frmConfigStdDoc2ViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        public event EventHandler RequestClose;
        public event EventHandler NavigateToOptionalFieldPrint;
        public event EventHandler NavigateToBillRefConfig;
        public event EventHandler NavigateToCostCentreConfig;
        public event EventHandler NavigateToSubLedgerConfig;

        private void onPropertyChanged([CallerMemberName] string name = null)
            => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));

        private readonly int _repId;

        /// <summary>Voucher type the format is configured for (0 when opened from the menu).</summary>
        public int VchType { get; }
        public bool IsReceiptMode { get; }
        /// <summary>The report's standard format settings (new defaults when none are saved yet).</summary>
        public StdConfigDTO StdDocConfig { get; }
        public bool IsNewFormat { get; }

        public ObservableCollection<string> PositionList { get; } = new ObservableCollection<string> { "Left", "Right" };
        public ObservableCollection<string> TypeList { get; } = new ObservableCollection<string> { "Logo", "Watermark" };

        public ICommand SaveCommand { get; }
        public ICommand QuitCommand { get; }
        public ICommand OptionalFieldPrintCommand { get; }
        public ICommand BillRefConfigCommand { get; }
        public ICommand BrowseLogoCommand { get; }
        public ICommand CostCentreConfigCommand { get; }
        public ICommand SubLedgerConfigCommand { get; }

        /// <summary>From the menu: the receipt format in receipt mode, else the generic format (report 0).</summary>
        public frmConfigStdDoc2ViewModel(bool isReceiptMode)
            : this(isReceiptMode ? RepIDs.PRID_RECEIPT : 0, 0)
        {
            IsReceiptMode = isReceiptMode;
        }

        /// <summary>The format of one report for a voucher type.</summary>
        public frmConfigStdDoc2ViewModel(int repId, int vchType)
        {
            _repId = repId;
            VchType = vchType;
            IsReceiptMode = repId == RepIDs.PRID_RECEIPT;
            bool notFound = false;
            StdDocConfig = new PrintingService().loadStdConfigDTO(repId, ref notFound, false);
            IsNewFormat = notFound;
            SaveCommand = new RelayCommand(_ => save());
            QuitCommand = new RelayCommand(_ => RequestClose?.Invoke(this, EventArgs.Empty));
            OptionalFieldPrintCommand = new RelayCommand(_ => NavigateToOptionalFieldPrint?.Invoke(this, EventArgs.Empty));
            BillRefConfigCommand = new RelayCommand(_ => NavigateToBillRefConfig?.Invoke(this, EventArgs.Empty));
            BrowseLogoCommand = new RelayCommand(() => { if (FrmConfigStdDocViewModel.browseLogo(StdDocConfig)) onPropertyChanged(nameof(StdDocConfig)); });
            CostCentreConfigCommand = new RelayCommand(_ => NavigateToCostCentreConfig?.Invoke(this, EventArgs.Empty));
            SubLedgerConfigCommand = new RelayCommand(_ => NavigateToSubLedgerConfig?.Invoke(this, EventArgs.Empty));
        }

        private void save()
        {
            new PrintingService().saveStdConfigDTO(StdDocConfig, _repId, false);
            RequestClose?.Invoke(this, EventArgs.Empty);
        }
    }
}
