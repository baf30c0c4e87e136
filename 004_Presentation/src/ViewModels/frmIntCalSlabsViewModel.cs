/*
 * View model for an interest calculation slab window whose basis, amount or day, is fixed at
 * construction and picks its titles. Save runs an optional ProcessAtVchSavingHandler and raises
 * RequestClose only when the handler is absent or returns true, while Back raises RequestClose
 * unconditionally.
 */
using Presentation.Commands;
using Presentation.Helpers;
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Controller.DTOs;

namespace Presentation.ViewModels
{
    public class frmIntCalSlabsViewModel : ViewModelBase
    {
        private readonly int _basis;

        public int Basis { get { return _basis; } }
        public bool IsAmountBasis { get { return _basis == BankIntCalSlabDTO.BasisAmount; } }

        private string _titleText;
        public string TitleText
        {
            get { return _titleText; }
            set { SetProperty(ref _titleText, value); }
        }

        private string _subTitleText;
        public string SubTitleText
        {
            get { return _subTitleText; }
            set { SetProperty(ref _subTitleText, value); }
        }

        public ObservableCollection<string> TypeList { get; set; }

        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

        private bool _isPopupMode;
        public bool IsPopupMode
        {
            get => _isPopupMode;
            set
            {
                SetProperty(ref _isPopupMode, value);
                // SetProperty notifies IsPopupMode only, so ShowTopBar is raised here as well,
                // even when the value did not change.
                OnPropertyChanged(nameof(ShowTopBar));
            }
        }

        public bool ShowTopBar => !_isPopupMode;

        public ICommand SaveCommand { get; }

        public Func<bool> ProcessAtVchSavingHandler { get; set; }

        public event EventHandler RequestClose;

        /// <summary>
        /// Without an argument the day basis is used.
        /// </summary>
        public frmIntCalSlabsViewModel() : this(BankIntCalSlabDTO.BasisDay) { }

        public frmIntCalSlabsViewModel(int basis)
        {
            // Any value other than BasisAmount, such as 7, falls back to the day basis, so Basis
            // is always one of the two.
            _basis = basis == BankIntCalSlabDTO.BasisAmount ? BankIntCalSlabDTO.BasisAmount : BankIntCalSlabDTO.BasisDay;
            TitleText = IsAmountBasis ? "Interest Calculation Slab - Amount Basis" : "Interest Calculation Slab - Day Basis";
            SubTitleText = IsAmountBasis ? "Amount Basis" : "Day Basis";

            TypeList = new ObservableCollection<string>
            {
                "Upto",
                "Above"
            };

            SaveCommand = new RelayCommand(_ => save());

            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    // Takes the title already set above; changing TitleText later does not update
                    // this menu entry.
                    TitleText = TitleText,
                    UsedForListing = false,
                    StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(_ => RequestClose?.Invoke(this, EventArgs.Empty))
                }
            };
        }

        private void save()
        {
            // A handler returning false keeps the window open; with no handler, Save just closes.
            if (ProcessAtVchSavingHandler != null && !ProcessAtVchSavingHandler())
                return;

            RequestClose?.Invoke(this, EventArgs.Empty);
        }
    }
}
