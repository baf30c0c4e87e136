using System.Windows.Controls;
using Presentation.Controls;
using Presentation.ViewModels;

namespace Presentation.Views
{
    public partial class FrmOptions : Page
    {
        FrmOptionsViewModel vm;
        /// <summary>
        /// Button texts are left as the view model's defaults.
        /// </summary>
        public FrmOptions(bool isPopupMode = false)
        {
            InitializeComponent();
            Services.ThemeManager.Attach(this);
            vm = new FrmOptionsViewModel(isPopupMode);
            DataContext = vm;
            // A popup host closes the popup itself (RequestClose); on a page, closing goes back.
            if (!isPopupMode) vm.CloseRequested += (s, e) => Presentation.Services.NavigationService.Instance.GoBack();

            // Set focus to the first button after the page is fully loaded
            Loaded += (s, e) =>
            {
                BtnOption1.Focus();
            };

        }

        /// <summary>
        /// Two-choice prompt: the third button is hidden and its grid columns are shrunk to zero.
        /// </summary>
        public FrmOptions(string title, string option1, string option2, bool isPopupMode = false)
        {
            InitializeComponent();
            Services.ThemeManager.Attach(this);
            
            // Set the title
            Title = title;

            vm = new FrmOptionsViewModel(isPopupMode);
            vm.Option1Text = option1;
            vm.Option2Text = option2;

            DataContext = vm;
            // A popup host closes the popup itself (RequestClose); on a page, closing goes back.
            if (!isPopupMode) vm.CloseRequested += (s, e) => Presentation.Services.NavigationService.Instance.GoBack();

            // For two-option scenarios, center the two buttons at the center of the flyout
            BtnOption3.Visibility = System.Windows.Visibility.Collapsed;
            // Gives the second button the secondary style with no arrow.
            BtnOption2.ButtonStyleType = ButtonStyleType.Secondary;
            BtnOption2.ShowArrow = false;
            
            Loaded += (s, e) =>
            {
                // Hide the empty columns and adjust button spacing for center alignment
                var grid = BtnOption3.Parent as Grid;
                // Indexes follow the column order in the XAML: column 3 holds BtnOption3 and
                // column 4 is the trailing 10-wide spacer, so reordering columns means changing
                // these. Zeroing both keeps the two remaining buttons centred in the
                // centre-aligned grid.
                if (grid != null)
                {
                    // Hide the separator columns and BtnOption3 column
                    grid.ColumnDefinitions[3].Width = new System.Windows.GridLength(0); // BtnOption3 column
                    grid.ColumnDefinitions[4].Width = new System.Windows.GridLength(0); // Separator column
                }
                
                // Set focus to the first button after the page is fully loaded
                BtnOption1.Focus();
            };
        }

        /// <summary>
        /// Three-choice prompt: all buttons stay visible with their default styles.
        /// </summary>
        public FrmOptions(string title, string option1, string option2, string option3, bool isPopupMode = false)
        {
            InitializeComponent();
            Services.ThemeManager.Attach(this);
            
            // Set the title
            Title = title;

            vm = new FrmOptionsViewModel(isPopupMode);
            vm.Option1Text = option1;
            vm.Option2Text = option2;
            vm.Option3Text = option3;

            DataContext = vm;
            // A popup host closes the popup itself (RequestClose); on a page, closing goes back.
            if (!isPopupMode) vm.CloseRequested += (s, e) => Presentation.Services.NavigationService.Instance.GoBack();

            // Set focus to the first button after the page is fully loaded
            Loaded += (s, e) =>
            {
                BtnOption1.Focus();
            };
        }
    }
}
