/*
 * Holds the options chosen for printing all ledgers and carries them from one opening of the page
 * to the next through the static kept reference. Back, Cancel and OK all raise CloseRequested, but
 * only OK first stores the current instance in kept. The constructor starts from fixed defaults
 * and then copies any kept values over them.
 */
using Presentation.Commands;
using Presentation.Helpers;
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace Presentation.ViewModels
{
    /// <summary>
    /// Holds the choices for printing all ledgers. OK keeps them for the next opening and raises
    /// CloseRequested; Cancel only raises CloseRequested.
    /// </summary>
    public class FrmAllLedgerOptsViewModel : ViewModelBase
    {
        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

        private string _printingStartFromText;
        public string PrintingStartFromText
        {
            get => _printingStartFromText;
            set => SetProperty(ref _printingStartFromText, value);
        }

        private string _startingAccountText;
        public string StartingAccountText
        {
            get => _startingAccountText;
            set => SetProperty(ref _startingAccountText, value);
        }

        private bool _printCashAC;
        public bool PrintCashAC
        {
            get => _printCashAC;
            set => SetProperty(ref _printCashAC, value);
        }

        private bool _printSalesAC;
        public bool PrintSalesAC
        {
            get => _printSalesAC;
            set => SetProperty(ref _printSalesAC, value);
        }

        private bool _printBankAC;
        public bool PrintBankAC
        {
            get => _printBankAC;
            set => SetProperty(ref _printBankAC, value);
        }

        private bool _printPurcAC;
        public bool PrintPurcAC
        {
            get => _printPurcAC;
            set => SetProperty(ref _printPurcAC, value);
        }

        public ICommand OkCommand { get; }
        public ICommand CancelCommand { get; }

        public event EventHandler CloseRequested;

        public FrmAllLedgerOptsViewModel()
        {
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText = "Printing Option for Ledger Printing",
                    UsedForListing = false,
                    StarSource = ImageLoader.LoadImage(@"Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage(@"Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage(@"Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(backCommandExecute)
                }
            };

            // Set default values
            PrintingStartFromText = "";
            StartingAccountText = "";
            // With no earlier choice, all four account types are ticked and both texts are empty.
            PrintCashAC = true;
            PrintSalesAC = true;
            PrintBankAC = true;
            PrintPurcAC = true;
            // kept stays null until OK is first pressed in the running process. After that, every
            // new instance copies its values, so a page opened later shows the last accepted
            // choices; Cancel and Back leave them as they were.
            if (kept != null)
            {
                PrintingStartFromText = kept.PrintingStartFromText;
                StartingAccountText = kept.StartingAccountText;
                PrintCashAC = kept.PrintCashAC;
                PrintSalesAC = kept.PrintSalesAC;
                PrintBankAC = kept.PrintBankAC;
                PrintPurcAC = kept.PrintPurcAC;
            }

            OkCommand = new RelayCommand(_ => onOk());
            CancelCommand = new RelayCommand(_ => onCancel());
        }
        /// <summary>
        /// Back behaves like Cancel: it closes without touching kept.
        /// </summary>
        private void backCommandExecute(object obj)
        {
            CloseRequested?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>The options OK last kept in this session; the page reopens with them.</summary>
        public static FrmAllLedgerOptsViewModel kept { get; private set; }

        private void onOk()
        {
            // Stores a reference to this instance rather than a copy, so any later change to its
            // properties also shows through kept. Each new page reads the values only once, when
            // it is constructed.
            kept = this;
            CloseRequested?.Invoke(this, EventArgs.Empty);
        }

        private void onCancel()
        {
            CloseRequested?.Invoke(this, EventArgs.Empty);
        }
    }
}
