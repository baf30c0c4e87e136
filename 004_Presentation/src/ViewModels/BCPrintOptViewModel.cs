/*
 * Holds the options for printing item barcodes: the format, item range and copy count the view
 * binds to, plus the title bar and its back action. The constructor fills the two choice lists,
 * preselects the range and copy count and wires the commands. OK checks the three values in order
 * and stops at the first bad one with a warning. Only when all pass does it show a summary message
 * using the parsed copy count.
 */
using Presentation.Commands;
using Presentation.Helpers;
using Presentation.Services;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;

namespace Presentation.ViewModels
{
    public class BCPrintOptViewModel : ViewModelBase
    {
        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }
        public ObservableCollection<string> FormatList { get; set; }
        public ObservableCollection<string> ItemRangeList { get; set; }

        private string? _format;
        public string? Format
        {
            get => _format;
            set => SetProperty(ref _format, value);
        }

        private string? _itemRange;
        public string? ItemRange
        {
            get => _itemRange;
            set => SetProperty(ref _itemRange, value);
        }

        private string? _noOfCopies;
        public string? NoOfCopies
        {
            get => _noOfCopies;
            set => SetProperty(ref _noOfCopies, value);
        }

        public ICommand OkCommand { get; }
        public ICommand BackCommand { get; }

        public BCPrintOptViewModel()
        {
            // Built before TopMenu because the title-bar entry below reuses this same command
            // instance for its back button.
            BackCommand = new RelayCommand(backExecute);

            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText = "Print Bar-Code from Item Master",
                    ShowStarButton = false,
                    UsedForListing = false,
                    StarSource = "Assets/Icons/Black_Color_Icons/star-empty.png".LoadImage(),
                    BackCommandSource = "Assets/Icons/Black_Color_Icons/arrow-left.png".LoadImage(),
                    SettingSource = "Assets/Icons/Black_Color_Icons/settings.png".LoadImage(),
                    BackCommand = BackCommand
                }
            };

            FormatList = new ObservableCollection<string>
            {
                "Standard", "EAN-13", "EAN-8", "Code-128", "Code-39", "QR Code"
            };
            ItemRangeList = new ObservableCollection<string>
            {
                "All Items", "Group of Items", "One Item", "Selected Item"
            };

            // Format gets no default, so OK warns until the user picks one; range and copies start
            // at "All Items" and 1.
            ItemRange = "All Items";
            NoOfCopies = "1";

            OkCommand = new RelayCommand(okExecute);
        }

        private void okExecute(object? obj)
        {
            if (string.IsNullOrWhiteSpace(Format))
            {
                MessageBox.Show("Please select a Format.", "Validation", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            if (string.IsNullOrWhiteSpace(ItemRange))
            {
                MessageBox.Show("Please select an Item Range.", "Validation", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // Copies arrives as text: int.TryParse accepts surrounding whitespace but not decimals
            // or letters, so " 5 " passes as 5 while "2.5", "0" and "1000" each show the warning;
            // copies is only read after this check has succeeded.
            if (string.IsNullOrWhiteSpace(NoOfCopies) || !int.TryParse(NoOfCopies, out int copies) || copies < 1 || copies > 999)
            {
                MessageBox.Show("Please enter a valid number of copies (1-999).", "Validation", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            MessageBox.Show($"Printing {copies} copies of barcode in {Format} format for {ItemRange}.", "Print Bar-Code", MessageBoxButton.OK, MessageBoxImage.Information);
        }

        private void backExecute(object? obj)
        {
            // Leaves the page without keeping any of the values entered here.
            NavigationService.Instance.GoBack();
        }
    }
}
