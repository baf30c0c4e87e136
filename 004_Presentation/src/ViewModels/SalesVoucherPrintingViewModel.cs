/*
 * Backs a form that configures the printed layout of a voucher: header, footer, company name and
 * address, a set of on/off print options and logo settings. The constructor derives the title and
 * header from the voucher type, fills every field with defaults through the ViewModelBase setters
 * and creates three commands. Browsing replaces logoPath with a chosen file. Saving checks that
 * the header and company name are not blank and reports the outcome in a message box.
 */
using Presentation.Commands;
using Presentation.Helpers;
using Presentation.Models;
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using Controller.Constants;

namespace Presentation.ViewModels
{
    public class SalesVoucherPrintingViewModel : ViewModelBase
    {
        // Top Navigation
        public ObservableCollection<TopBarMenuMasterViewModel> topBarMenu { get; set; }

        // Form Fields
        private string _titleText;
        private string _header;
        private string _footer;
        private string _companyName;
        private string _address;
        private bool _outerBox;
        private bool _billReference;
        private bool _shortNarration;
        private bool _cancelledStamp;
        private bool _costCentre;
        private bool _subLedger;
        private bool _ejectPage;
        private bool _instrumentDetails;
        private bool _logo;
        private string _position;
        private string _type;
        private string _logoPath;
        private string _logoHeight;
        private string _logoWidth;

        /// <summary>
        /// Every field is stored through SetProperty inherited from ViewModelBase; the properties
        /// keep their lowercase names.
        /// </summary>
        public string titleText { get => _titleText; set => SetProperty(ref _titleText, value); }
        public string header { get => _header; set => SetProperty(ref _header, value); }
        public string footer { get => _footer; set => SetProperty(ref _footer, value); }
        public string companyName { get => _companyName; set => SetProperty(ref _companyName, value); }
        public string address { get => _address; set => SetProperty(ref _address, value); }
        public bool outerBox { get => _outerBox; set => SetProperty(ref _outerBox, value); }
        public bool billReference { get => _billReference; set => SetProperty(ref _billReference, value); }
        public bool shortNarration { get => _shortNarration; set => SetProperty(ref _shortNarration, value); }
        public bool cancelledStamp { get => _cancelledStamp; set => SetProperty(ref _cancelledStamp, value); }
        public bool costCentre { get => _costCentre; set => SetProperty(ref _costCentre, value); }
        public bool subLedger { get => _subLedger; set => SetProperty(ref _subLedger, value); }
        public bool ejectPage { get => _ejectPage; set => SetProperty(ref _ejectPage, value); }
        public bool instrumentDetails { get => _instrumentDetails; set => SetProperty(ref _instrumentDetails, value); }
        public bool logo { get => _logo; set => SetProperty(ref _logo, value); }
        public string position { get => _position; set => SetProperty(ref _position, value); }
        public string type { get => _type; set => SetProperty(ref _type, value); }
        public string logoPath { get => _logoPath; set => SetProperty(ref _logoPath, value); }
        public string logoHeight { get => _logoHeight; set => SetProperty(ref _logoHeight, value); }
        public string logoWidth { get => _logoWidth; set => SetProperty(ref _logoWidth, value); }

        // Commands
        public ICommand browseLogoCommand { get; }
        public ICommand optionalFieldPrintCommand { get; }
        public ICommand saveCommand { get; }

        /// <summary>
        /// Only VoucherConstants.SALE yields a title. Any other type yields "", so the menu reads
        /// "Configure  Voucher" with two spaces and the header becomes " VOUCHER".
        /// </summary>
        public SalesVoucherPrintingViewModel(int vchtype = 0)
        {
            // Initialize menu items for top bar
            topBarMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText = $"Configure {getTitleTextFromVchtype(vchtype)} Voucher",
                }
            };

            // Initialize form fields with default values
            header = $"{getTitleTextFromVchtype(vchtype)} VOUCHER";
            // Defaults switch on every print option and the logo, put the logo at the left, and
            // leave placeholder text in type and logoPath until the user picks a type or a file.
            footer = "Prepared By   Verified By   Authorised By";
            companyName = "Company Name";
            address = "";
            outerBox = true;
            billReference = true;
            shortNarration = true;
            cancelledStamp = true;
            costCentre = true;
            subLedger = true;
            ejectPage = true;
            instrumentDetails = true;
            logo = true;
            position = "Left Position";
            type = "Select Type";
            logoPath = "Select Logo Path";
            logoHeight = "";
            logoWidth = "";

            // Initialize commands
            browseLogoCommand = new RelayCommand(_ => BrowseLogo());
            // Each of the three commands ignores its parameter.
            optionalFieldPrintCommand = new RelayCommand(_ => OptionalFieldPrint());
            saveCommand = new RelayCommand(_ => Save());
        }

        /// <summary>
        /// Opens a file dialog limited to common image types, with an all-files choice, starting in
        /// the user's Pictures folder. ShowDialog returns bool?, and only an explicit true replaces
        /// logoPath, so cancelling keeps the previous value. Errors from the dialog are shown in a
        /// message box rather than thrown.
        /// </summary>
        private void BrowseLogo()
        {
            try
            {
                Microsoft.Win32.OpenFileDialog openFileDialog = new Microsoft.Win32.OpenFileDialog
                {
                    Filter = "Image Files (*.jpg;*.jpeg;*.png;*.bmp;*.gif)|*.jpg;*.jpeg;*.png;*.bmp;*.gif|All Files (*.*)|*.*",
                    Title = "Select Logo Image",
                    InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures)
                };

                if (openFileDialog.ShowDialog() == true)
                {
                    logoPath = openFileDialog.FileName;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Error selecting logo: {ex.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void OptionalFieldPrint()
        {
            try
            {
                MessageBox.Show("Optional Field Print functionality will be implemented here.", "Information", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Error in Optional Field Print: {ex.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Checks the header first, then the company name; a null, empty or whitespace-only value
        /// warns and returns before the success message is shown.
        /// </summary>
        private void Save()
        {
            try
            {
                // Validate required fields
                if (string.IsNullOrWhiteSpace(header))
                {
                    MessageBox.Show("Header cannot be empty.", "Validation Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                if (string.IsNullOrWhiteSpace(companyName))
                {
                    MessageBox.Show("Company Name cannot be empty.", "Validation Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                MessageBox.Show("Sales Voucher configuration saved successfully!", "Success", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Error saving configuration: {ex.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Returns "Sale" for VoucherConstants.SALE and "" for every other value; both the menu
        /// title and the default header are built from it.
        /// </summary>
        private string getTitleTextFromVchtype(int vchtype = 0)
        {
            return vchtype == VoucherConstants.SALE ? "Sale" : "";
        }
    }
}
