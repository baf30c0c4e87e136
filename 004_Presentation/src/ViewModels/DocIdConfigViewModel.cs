/*
 * Holds the state of a tracking-number configuration screen: a title, a top bar and nineteen
 * on/off flags, one per voucher type, all starting enabled. The title and each flag raise
 * PropertyChanged on every set, with no check for an unchanged value. Built in popup mode, the
 * constructor turns the top bar's settings button into a close button that raises RequestClose.
 * Popup mode is applied only once, inside the constructor.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Input;
using Presentation.Commands;
using Presentation.Controls;
using Presentation.Views;

namespace Presentation.ViewModels
{
    public class DocIdConfigViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Set by the constructor through the field, so no change notification fires then; setting
        /// IsPopupMode later changes only the bound value and does not rebuild the top bar.
        /// </summary>
        private bool _isPopupMode;
        private string _titleText;
        /// <summary>
        /// Every voucher-type flag starts true, so a new screen shows all types enabled until a
        /// binding or caller turns one off.
        /// </summary>
        private bool _salesOrderEnabled = true;
        private bool _matRecvdEnabled = true;
        private bool _salesEnabled = true;
        private bool _purchaseEnabled = true;
        private bool _stockTransferEnabled = true;
        private bool _journalEnabled = true;
        private bool _receiptEnabled = true;
        private bool _drNoteEnabled = true;
        private bool _salesQuotationEnabled = true;
        private bool _purchaseIndentEnabled = true;
        private bool _purchaseOrderEnabled = true;
        private bool _matIssuedEnabled = true;
        private bool _salesReturnEnabled = true;
        private bool _purchaseReturnEnabled = true;
        private bool _stockJournalEnabled = true;
        private bool _contraEnabled = true;
        private bool _paymentEnabled = true;
        private bool _crNoteEnabled = true;
        private bool _purchaseQuotationEnabled = true;

        public bool IsPopupMode
        {
            get => _isPopupMode;
            set
            {
                _isPopupMode = value;
                OnPropertyChanged(nameof(IsPopupMode));
            }
        }

        /// <summary>
        /// Raised only by the popup close button; in non-popup mode nothing in this class raises
        /// it, so whoever opens the view must subscribe to close it.
        /// </summary>
        public event EventHandler RequestClose;

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        /// <summary>
        /// Holds a single entry, which configureForPopupMode reaches as TopMenu[0]; replacing the
        /// collection after construction would leave the popup changes on the old entry.
        /// </summary>
        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

        public string TitleText
        {
            get => _titleText;
            set
            {
                _titleText = value;
                OnPropertyChanged(nameof(TitleText));
            }
        }

        /// <summary>
        /// Like every flag below, the setter stores the value and notifies without comparing, so
        /// assigning the current value still raises PropertyChanged.
        /// </summary>
        public bool SalesOrderEnabled
        {
            get => _salesOrderEnabled;
            set
            {
                _salesOrderEnabled = value;
                OnPropertyChanged(nameof(SalesOrderEnabled));
            }
        }

        public bool MatRecvdEnabled
        {
            get => _matRecvdEnabled;
            set
            {
                _matRecvdEnabled = value;
                OnPropertyChanged(nameof(MatRecvdEnabled));
            }
        }

        public bool SalesEnabled
        {
            get => _salesEnabled;
            set
            {
                _salesEnabled = value;
                OnPropertyChanged(nameof(SalesEnabled));
            }
        }

        public bool PurchaseEnabled
        {
            get => _purchaseEnabled;
            set
            {
                _purchaseEnabled = value;
                OnPropertyChanged(nameof(PurchaseEnabled));
            }
        }

        public bool StockTransferEnabled
        {
            get => _stockTransferEnabled;
            set
            {
                _stockTransferEnabled = value;
                OnPropertyChanged(nameof(StockTransferEnabled));
            }
        }

        public bool JournalEnabled
        {
            get => _journalEnabled;
            set
            {
                _journalEnabled = value;
                OnPropertyChanged(nameof(JournalEnabled));
            }
        }

        public bool ReceiptEnabled
        {
            get => _receiptEnabled;
            set
            {
                _receiptEnabled = value;
                OnPropertyChanged(nameof(ReceiptEnabled));
            }
        }

        public bool DrNoteEnabled
        {
            get => _drNoteEnabled;
            set
            {
                _drNoteEnabled = value;
                OnPropertyChanged(nameof(DrNoteEnabled));
            }
        }

        public bool SalesQuotationEnabled
        {
            get => _salesQuotationEnabled;
            set
            {
                _salesQuotationEnabled = value;
                OnPropertyChanged(nameof(SalesQuotationEnabled));
            }
        }

        public bool PurchaseIndentEnabled
        {
            get => _purchaseIndentEnabled;
            set
            {
                _purchaseIndentEnabled = value;
                OnPropertyChanged(nameof(PurchaseIndentEnabled));
            }
        }

        public bool PurchaseOrderEnabled
        {
            get => _purchaseOrderEnabled;
            set
            {
                _purchaseOrderEnabled = value;
                OnPropertyChanged(nameof(PurchaseOrderEnabled));
            }
        }

        public bool MatIssuedEnabled
        {
            get => _matIssuedEnabled;
            set
            {
                _matIssuedEnabled = value;
                OnPropertyChanged(nameof(MatIssuedEnabled));
            }
        }

        public bool SalesReturnEnabled
        {
            get => _salesReturnEnabled;
            set
            {
                _salesReturnEnabled = value;
                OnPropertyChanged(nameof(SalesReturnEnabled));
            }
        }

        public bool PurchaseReturnEnabled
        {
            get => _purchaseReturnEnabled;
            set
            {
                _purchaseReturnEnabled = value;
                OnPropertyChanged(nameof(PurchaseReturnEnabled));
            }
        }

        public bool StockJournalEnabled
        {
            get => _stockJournalEnabled;
            set
            {
                _stockJournalEnabled = value;
                OnPropertyChanged(nameof(StockJournalEnabled));
            }
        }

        public bool ContraEnabled
        {
            get => _contraEnabled;
            set
            {
                _contraEnabled = value;
                OnPropertyChanged(nameof(ContraEnabled));
            }
        }

        public bool PaymentEnabled
        {
            get => _paymentEnabled;
            set
            {
                _paymentEnabled = value;
                OnPropertyChanged(nameof(PaymentEnabled));
            }
        }

        public bool CrNoteEnabled
        {
            get => _crNoteEnabled;
            set
            {
                _crNoteEnabled = value;
                OnPropertyChanged(nameof(CrNoteEnabled));
            }
        }

        public bool PurchaseQuotationEnabled
        {
            get => _purchaseQuotationEnabled;
            set
            {
                _purchaseQuotationEnabled = value;
                OnPropertyChanged(nameof(PurchaseQuotationEnabled));
            }
        }

        public ICommand ProceedCommand { get; }

        /// <summary>
        /// Builds the title, command and top bar before applying popup mode, because
        /// configureForPopupMode indexes TopMenu[0] and would fail on a null collection if run
        /// earlier. Outside popup mode, the top bar keeps its star, back and settings icons, and no
        /// back or settings command is set here.
        /// </summary>
        public DocIdConfigViewModel(bool isPopupMode = false)
        {
            _isPopupMode = isPopupMode;
            // The page title and the top bar title are set separately to the same text, so later
            // changes to TitleText do not reach TopMenu[0].
            TitleText = "Tracking No. Config";
            ProceedCommand = new RelayCommand(_ => proceed());

            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText = "Tracking No. Config",
                    UsedForListing = false,
                    StarSource = Helpers.ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = Helpers.ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = Helpers.ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png")
                }
            };

            // The early return ends the constructor, so any setup added after this block would be
            // skipped in popup mode.
            if (isPopupMode)
            {
                configureForPopupMode();
                return;
            }
        }

        /// <summary>
        /// Rewires the only top-bar entry: the back and star icons are cleared, the settings slot
        /// shows a close icon, and its toggle command calls onCloseClicked.
        /// </summary>
        private void configureForPopupMode()
        {
            TopMenu[0].BackCommandSource = null;
            TopMenu[0].StarSource = null;
            TopMenu[0].SettingSource = Helpers.ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/x.png");
            TopMenu[0].ToggleSettingsCommand = new Commands.RelayCommand(_ => onCloseClicked());
        }

        /// <summary>
        /// Raises RequestClose with empty arguments; closing the popup itself is left to the
        /// subscriber.
        /// </summary>
        private void onCloseClicked()
        {
            RequestClose?.Invoke(this, EventArgs.Empty);
        }

        private void proceed()
        {
        }
    }
}
