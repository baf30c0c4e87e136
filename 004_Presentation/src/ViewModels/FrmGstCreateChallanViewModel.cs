/*
 * Backs a create-challan form with a reason, a total amount and that amount in words, a payment
 * mode and a top bar. Every property is set through SetProperty so bound controls are notified.
 * The constructor builds the top bar, fills defaults and wires CreateChallanCommand to
 * createChallan.
 */
using System.Windows;
using System.Windows.Input;
using Presentation.Commands;
using Presentation.Helpers;

namespace Presentation.ViewModels
{
    public class FrmGSTCreateChallanViewModel : ViewModelBase
    {
        // ==========================
        // PROPERTIES
        // ==========================
        private string _reasonForChallan;
        public string ReasonForChallan
        {
            get => _reasonForChallan;
            set => SetProperty(ref _reasonForChallan, value);
        }

        private string _totalChallanAmount;
        /// <summary>
        /// The amount is held as text, so any number parsing is left to whoever reads it.
        /// </summary>
        public string TotalChallanAmount
        {
            get => _totalChallanAmount;
            set => SetProperty(ref _totalChallanAmount, value);
        }

        private string _totalChallanAmountInWords;
        public string TotalChallanAmountInWords
        {
            get => _totalChallanAmountInWords;
            set => SetProperty(ref _totalChallanAmountInWords, value);
        }

        private string _paymentMode;
        public string PaymentMode
        {
            get => _paymentMode;
            set => SetProperty(ref _paymentMode, value);
        }

        // Top Menu
        private TopBarMenuMasterViewModel _topMenu;
        /// <summary>
        /// A single top bar object, set through SetProperty so replacing it notifies the view.
        /// </summary>
        public TopBarMenuMasterViewModel TopMenu
        {
            get => _topMenu;
            set => SetProperty(ref _topMenu, value);
        }

        // ==========================
        // COMMANDS
        // ==========================
        public ICommand CreateChallanCommand { get; }

        // ==========================
        // CONSTRUCTOR
        // ==========================
        public FrmGSTCreateChallanViewModel()
        {
            initializeTopBar();
            initializeDefaults();
            // The command ignores its parameter.
            CreateChallanCommand = new RelayCommand(_ => createChallan());
        }

        // ==========================
        // INITIALIZATION METHODS
        // ==========================
        private void initializeTopBar()
        {
            TopMenu = new TopBarMenuMasterViewModel
            {
                TitleText = "Create Challan",
                UsedForListing = false
            };
        }

        private void initializeDefaults()
        {
            // The amount and its wording start as a matching pair, "0" and "Zero", so the form
            // opens consistent.
            TotalChallanAmount = "0";
            TotalChallanAmountInWords = "Zero";
        }

        // ==========================
        // CHALLAN CREATION METHOD
        // ==========================
        private void createChallan()
        {
        }
    }
}
