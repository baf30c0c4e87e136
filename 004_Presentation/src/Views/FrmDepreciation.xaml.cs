/*
 * Hosts the depreciation page: the view model becomes the binding source, four amount boxes get
 * length and decimal limits, and focus starts in the annual-rate box. When built with the
 * parameterless constructor, plain F2 also runs the view model's OkCommand.
 */
using System.Windows;
using System.Windows.Controls;
using Presentation.ViewModels;
using System.Windows.Input;
using Presentation.Services;
using Presentation.Models;
using Presentation.Controls;
using Domain.Constants;

using static Presentation.ViewModels.FrmDepreciationViewModel;

namespace Presentation.Views
{
    /// <summary>
    /// Interaction logic for FrmDepreciation.xaml
    /// </summary>
    public partial class FrmDepreciation : Page
    {
        // Fields(s)----------------------------->

        FrmDepreciationViewModel vm;

        // Properties(s)-------------------------->

        public FrmDepreciationViewModel ViewModel => vm;

        // Constructor(s)-------------------------->

        public FrmDepreciation()
        {
            this.InitializeComponent();
            this.vm = new FrmDepreciationViewModel();
            this.DataContext = this.vm;
            initializeControls();
            this.Loaded += page_Loaded;
            this.PreviewKeyDown += page_PreviewKeyDown;
        }

        /// <summary>
        /// Plain F2 runs OkCommand only when it exists and CanExecute allows it, yet the key is
        /// marked handled either way so it never reaches later handlers; Shift+F2 or Ctrl+F2 pass
        /// through untouched.
        /// </summary>
        private void page_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.F2 && Keyboard.Modifiers == ModifierKeys.None)
            {
                if (vm.OkCommand?.CanExecute(null) == true)
                {
                    vm.OkCommand.Execute(null);
                }

                e.Handled = true;
            }
        }
        /// <summary>
        /// Unlike the parameterless constructor, this one does not subscribe page_PreviewKeyDown,
        /// so F2 is not routed to OkCommand on pages created this way.
        /// </summary>
        public FrmDepreciation(int mode, string name = "")
        {
            this.InitializeComponent();
            this.vm = new FrmDepreciationViewModel(mode, name);
            this.DataContext = vm;
            initializeControls();
            this.Loaded += page_Loaded;
        }

        // Method(s)-------------------------->

        private void page_Loaded(object sender, RoutedEventArgs e)
        {
            TxtAnnualRateOfDepreciation.Focus();
        }

        private void initializeControls()
        {
            // Each box is an AmountBox; the three rate boxes share MaxChar 6 and MaxDecimal 2,
            // while the opening balance gets MaxChar 20 with the same two decimals.
            TxtAnnualRateOfDepreciation.BoxType = VBControlType.AmountBox;
            TxtAnnualRateOfDepreciation.MaxChar = 6;
            TxtAnnualRateOfDepreciation.MaxDecimal = 2;
            TxtHalfYearlyRateOfDepreciation.BoxType = VBControlType.AmountBox;
            TxtHalfYearlyRateOfDepreciation.MaxChar = 6;
            TxtHalfYearlyRateOfDepreciation.MaxDecimal = 2;
            TxtOpeningBalance.BoxType = VBControlType.AmountBox;
            TxtOpeningBalance.MaxChar = 20;
            TxtOpeningBalance.MaxDecimal = 2;
            TxtRateOfDepreciation.BoxType = VBControlType.AmountBox;
            TxtRateOfDepreciation.MaxChar = 6;
            TxtRateOfDepreciation.MaxDecimal = 2;
        }
    }
}
