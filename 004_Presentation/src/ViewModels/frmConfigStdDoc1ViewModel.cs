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
    /// Voucher print configuration (standard document) of one report: its standard format settings are
    /// read from and saved to the print repository through PrintingService; the page opens the optional
    /// field and bill reference print settings of the same format.
    /// </summary>
    public class frmConfigStdDoc1ViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        public event EventHandler RequestClose;
        public event EventHandler NavigateToOptionalFieldPrint;
        public event EventHandler NavigateToBillRefConfig;

        private void onPropertyChanged([CallerMemberName] string name = null)
            => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));

        private readonly int _repId;

        /// <summary>The report's standard format settings (new defaults when none are saved yet).</summary>
        public StdConfigDTO StdDocConfig { get; }
        /// <summary>True when the report had no saved standard format.</summary>
        public bool IsNewFormat { get; }

        /// <summary>Where the logo is printed beside the heading.</summary>
        public ObservableCollection<string> PositionList { get; } = new ObservableCollection<string> { "Left", "Right" };
        /// <summary>How the logo is printed.</summary>
        public ObservableCollection<string> TypeList { get; } = new ObservableCollection<string> { "Logo", "Watermark" };

        public ICommand SaveCommand { get; }
        public ICommand QuitCommand { get; }
        public ICommand OptionalFieldPrintCommand { get; }
        public ICommand BillRefConfigCommand { get; }
        public ICommand BrowseLogoCommand { get; }

        public frmConfigStdDoc1ViewModel() : this(0) { }

        public frmConfigStdDoc1ViewModel(int repId)
        {
            _repId = repId;
            bool notFound = false;
            StdDocConfig = new PrintingService().loadStdConfigDTO(repId, ref notFound, false);
            IsNewFormat = notFound;
            SaveCommand = new RelayCommand(_ => save());
            QuitCommand = new RelayCommand(_ => RequestClose?.Invoke(this, EventArgs.Empty));
            OptionalFieldPrintCommand = new RelayCommand(_ => NavigateToOptionalFieldPrint?.Invoke(this, EventArgs.Empty));
            BillRefConfigCommand = new RelayCommand(_ => NavigateToBillRefConfig?.Invoke(this, EventArgs.Empty));
            BrowseLogoCommand = new RelayCommand(() => { if (FrmConfigStdDocViewModel.browseLogo(StdDocConfig)) onPropertyChanged(nameof(StdDocConfig)); });
        }

        private void save()
        {
            new PrintingService().saveStdConfigDTO(StdDocConfig, _repId, false);
            RequestClose?.Invoke(this, EventArgs.Empty);
        }
    }
}
