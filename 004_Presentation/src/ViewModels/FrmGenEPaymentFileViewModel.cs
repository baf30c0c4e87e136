/*
 * Backs a screen that lists payment entries and keeps a running total of the ticked ones. The
 * header strings start as fixed display text. Seven empty rows are created with a change handler
 * attached, so ticking a row or editing its amount recomputes TotalAmountDisplay. Generate shows
 * an information box, and Back goes back, closes a secondary window or raises RequestClose.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using Presentation.Commands;
using Presentation.Helpers;

namespace Presentation.ViewModels
{
    public class FrmGenEPaymentFileViewModel : System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// The header texts are plain display strings; nothing in this class recomputes them from
        /// data.
        /// </summary>
        private string _partyInfo = "Party: ALL";
        private string _bankInfo = "Bank: HDFC Bank";
        private string _balanceInfo = "(Balance as per Books: 1,00,000 Cr.)";
        private string _seriesInfo = "Series: ALL";
        private string _dateRangeInfo = "From: 01-04-2025 to 10-04-2025";
        private string _totalAmountDisplay = "Total Amount: 0.00";
        private string _entriesNote = "*Entries highlighted in red have incomplete account information";

        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

        public string PartyInfo { get => _partyInfo; set => setProperty(ref _partyInfo, value); }
        public string BankInfo { get => _bankInfo; set => setProperty(ref _bankInfo, value); }
        public string BalanceInfo { get => _balanceInfo; set => setProperty(ref _balanceInfo, value); }
        public string SeriesInfo { get => _seriesInfo; set => setProperty(ref _seriesInfo, value); }
        public string DateRangeInfo { get => _dateRangeInfo; set => setProperty(ref _dateRangeInfo, value); }
        public string TotalAmountDisplay { get => _totalAmountDisplay; set => setProperty(ref _totalAmountDisplay, value); }
        public string EntriesNote { get => _entriesNote; set => setProperty(ref _entriesNote, value); }

        /// <summary>
        /// Rows shown in the grid. Only the rows created in initializePaymentList have the total
        /// handler attached, so rows added another way do not update the total.
        /// </summary>
        public ObservableCollection<EPaymentDetailViewModel> PaymentList { get; set; }

        public ICommand GenerateCommand { get; }
        public event EventHandler RequestClose;

        public FrmGenEPaymentFileViewModel()
        {
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel()
                {
                    TitleText = "Generate file for E-Payment",
                    UsedForListing = false,
                    StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(backCmdExecute)
                }
            };

            GenerateCommand = new RelayCommand(generateExecute);
            initializePaymentList();
        }

        private void initializePaymentList()
        {
            PaymentList = new ObservableCollection<EPaymentDetailViewModel>();
            for (int i = 0; i < 7; i++)
            {
                var detail = new EPaymentDetailViewModel();
                // This subscription keeps TotalAmountDisplay in step with the rows; a row without
                // it never triggers updateTotalAmount.
                detail.PropertyChanged += paymentDetail_PropertyChanged;
                PaymentList.Add(detail);
            }
        }

        private void paymentDetail_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Other property changes on a row are ignored; only the tick and the amount affect the
            // total.
            if (e.PropertyName == nameof(EPaymentDetailViewModel.IsSelected)
                || e.PropertyName == nameof(EPaymentDetailViewModel.Amount))
            {
                updateTotalAmount();
            }
        }

        /// <summary>
        /// Rescans every row on each change instead of adding or subtracting a difference, so the
        /// total cannot drift when a row is unticked or edited.
        /// </summary>
        private void updateTotalAmount()
        {
            decimal total = 0;
            foreach (var item in PaymentList)
            {
                // Amounts are parsed with the current culture, and a blank or unparsable amount on
                // a ticked row is skipped rather than reported; ticked rows "250", "100.5" and
                // "abc" total 350.5.
                if (item.IsSelected && decimal.TryParse(item.Amount, out decimal amt))
                {
                    total += amt;
                }
            }
            // N2 gives two decimals with the current culture's group separator; 1234.5 shows as
            // "Total Amount: 1,234.50" under an English culture.
            TotalAmountDisplay = string.Format("Total Amount: {0:N2}", total);
        }

        private void backCmdExecute(object obj)
        {
            // Goes back when the navigation host has history; otherwise closes a window other than
            // the main one, then raises RequestClose.
            if (obj is DependencyObject d)
            {
                var nav = System.Windows.Navigation.NavigationService.GetNavigationService(d);
                if (nav != null && nav.CanGoBack)
                {
                    nav.GoBack();
                    return;
                }
                var window = Window.GetWindow(d);
                if (window != Application.Current?.MainWindow) window?.Close();
            }
            RequestClose?.Invoke(this, EventArgs.Empty);
        }

        private void generateExecute(object obj)
        {
            MessageBox.Show("Generate clicked", "Generate file for E-Payment",
                MessageBoxButton.OK, MessageBoxImage.Information);
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        protected void onPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
        protected bool setProperty<T>(ref T storage, T value, [System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            // Uses object.Equals, so setting an equal value raises no PropertyChanged.
            if (object.Equals(storage, value))
            {
                return false;
            }

            storage = value;
            onPropertyChanged(propertyName);
            return true;
        }
    }
}
