/*
 * Backs a PDC carry-forward screen with a top bar, four yes/no options for narration, bank name
 * and voucher date, and a regularize command. Each option is a plain property that raises change
 * notification, and all four start as false. The regularize command and the back button each show
 * a message box and change no other state.
 */
using Presentation.Commands;
using Presentation.Helpers;
using Presentation.ViewModels;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;

namespace Presentation.ViewModels
{
    public class frmCarryPDCFromLastYearViewModel : INotifyPropertyChanged
    {
        #region Event & Methods
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// The name defaults to the calling member's name, and the setters here also pass it
        /// explicitly with nameof.
        /// </summary>
        private void onPropertyChanged([CallerMemberName] string name = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }
        #endregion

        #region Properties

        private bool _savePDCDateInNarration;
        public bool SavePDCDateInNarration
        {
            get => _savePDCDateInNarration;
            set
            {
                _savePDCDateInNarration = value;
                onPropertyChanged(nameof(SavePDCDateInNarration));
            }
        }
        private bool _saveChqRcvdDateInNarration;
        public bool SaveChqRcvdDateInNarration
        {
            get => _saveChqRcvdDateInNarration;
            set
            {
                _saveChqRcvdDateInNarration = value;
                onPropertyChanged(nameof(SaveChqRcvdDateInNarration));
            }
        }
        private bool _selectBankNameForReceivedVouchers;
        public bool SelectBankNameForReceivedVouchers
        {
            get => _selectBankNameForReceivedVouchers;
            set
            {
                _selectBankNameForReceivedVouchers = value;
                onPropertyChanged(nameof(SelectBankNameForReceivedVouchers));
            }
        }
        private bool _retainVoucherDate;
        public bool RetainVoucherDate
        {
            get => _retainVoucherDate;
            set
            {
                _retainVoucherDate = value;
                onPropertyChanged(nameof(RetainVoucherDate));
            }
        }
        #endregion

        #region Commands
        public ICommand RegularizeCommand { get; set; }
        #endregion

        #region Constructor
        public frmCarryPDCFromLastYearViewModel()
        {
            // Star and settings icons are loaded, but only the back button gets a command here.
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText = "PDC Details",
                    UsedForListing = false,
                    StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(backCmdExecute)
                }
            };

            // Defaults are set before the command exists; each assignment raises PropertyChanged
            // even though nothing is subscribed yet during construction.
            initializeDefaults();
            RegularizeCommand = new RelayCommand(regularize);
        }

        #endregion
        private void initializeDefaults()
        {
            SavePDCDateInNarration = false;
            SaveChqRcvdDateInNarration = false;
            SelectBankNameForReceivedVouchers = false;
            RetainVoucherDate = false;

        }

        private void regularize(object obj)
        {
            // The success message is shown without reading any of the four options; the catch only
            // reports exceptions raised inside this block.
            try
            {
                MessageBox.Show("PDC regularized successfully!", "Success", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Error regularizing PDC: {ex.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void backCmdExecute(object obj)
        {
            // Shows a plain message box rather than calling NavigationService as the bulk upload
            // screen's back command does.
            MessageBox.Show("Back Command Executed");
        }
    }
}
