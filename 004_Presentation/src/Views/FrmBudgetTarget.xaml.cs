/*
 * Hosts the budget-target page: each constructor builds the view model, makes it the binding
 * source, applies the same numeric input settings to the annual box and the twelve monthly boxes,
 * and moves focus to the toggle once the page has loaded. The view model is exposed read-only
 * through ViewModel, and everything beyond input limits and initial focus comes from the XAML
 * bindings to it.
 */
using System.Windows;
using System.Windows.Controls;
using Presentation.ViewModels;
using Presentation.Services;
using Presentation.Models;
using Presentation.Controls;
using Domain.Constants;

using static Presentation.ViewModels.FrmBudgetTargetViewModel;

namespace Presentation.Views
{
    /// <summary>
    /// Interaction logic for FrmBudgetTarget.xaml
    /// </summary>
    public partial class FrmBudgetTarget : Page
    {
        // Fields(s)----------------------------->

        FrmBudgetTargetViewModel vm;

        // Properties(s)-------------------------->

        public FrmBudgetTargetViewModel ViewModel => vm;

        // Constructor(s)-------------------------->

        public FrmBudgetTarget()
        {
            // InitializeComponent must run first, because the named boxes used by
            // initializeControls only exist after the XAML has been loaded.
            this.InitializeComponent();
            this.vm = new FrmBudgetTargetViewModel();
            // Every binding in the XAML resolves against this instance; assigning a new object to
            // vm later would not change DataContext, so the bindings would keep pointing at the
            // old one.
            this.DataContext = vm;
            initializeControls();
            this.Loaded += page_Loaded;
        }

        /// <summary>
        /// Forwards mode and name to the view model; name defaults to an empty string, and what
        /// each mode value selects is decided inside the view model.
        /// </summary>
        public FrmBudgetTarget(int mode, string name = "")
        {
            this.InitializeComponent();
            this.vm = new FrmBudgetTargetViewModel(mode, name);
            this.DataContext = vm;
            initializeControls();
            this.Loaded += page_Loaded;
        }

        // Method(s)-------------------------->

        private void page_Loaded(object sender, RoutedEventArgs e)
        {
            // Focus is set on Loaded rather than in the constructor because a control cannot take
            // keyboard focus before it is part of a live visual tree.
            TglWantToDefineBudgets.Focus();
        }

        private void initializeControls()
        {
            // All thirteen boxes get the same three settings, a BoxType of Num, MaxChar 15 and
            // MaxDecimal 2, so changing one limit means repeating the change for every box.
            TxtAnnualBudget.BoxType = Presentation.Controls.QuaraNex.BoxTypes.Num;
            TxtAnnualBudget.MaxChar = 15;
            TxtAnnualBudget.MaxDecimal = 2;
            TxtApril.BoxType = Presentation.Controls.QuaraNex.BoxTypes.Num;
            TxtApril.MaxChar = 15;
            TxtApril.MaxDecimal = 2;
            TxtMay.BoxType = Presentation.Controls.QuaraNex.BoxTypes.Num;
            TxtMay.MaxChar = 15;
            TxtMay.MaxDecimal = 2;
            TxtJune.BoxType = Presentation.Controls.QuaraNex.BoxTypes.Num;
            TxtJune.MaxChar = 15;
            TxtJune.MaxDecimal = 2;
            TxtJuly.BoxType = Presentation.Controls.QuaraNex.BoxTypes.Num;
            TxtJuly.MaxChar = 15;
            TxtJuly.MaxDecimal = 2;
            TxtAugust.BoxType = Presentation.Controls.QuaraNex.BoxTypes.Num;
            TxtAugust.MaxChar = 15;
            TxtAugust.MaxDecimal = 2;
            TxtSeptember.BoxType = Presentation.Controls.QuaraNex.BoxTypes.Num;
            TxtSeptember.MaxChar = 15;
            TxtSeptember.MaxDecimal = 2;
            TxtOctober.BoxType = Presentation.Controls.QuaraNex.BoxTypes.Num;
            TxtOctober.MaxChar = 15;
            TxtOctober.MaxDecimal = 2;
            TxtNovember.BoxType = Presentation.Controls.QuaraNex.BoxTypes.Num;
            TxtNovember.MaxChar = 15;
            TxtNovember.MaxDecimal = 2;
            TxtDecember.BoxType = Presentation.Controls.QuaraNex.BoxTypes.Num;
            TxtDecember.MaxChar = 15;
            TxtDecember.MaxDecimal = 2;
            TxtJanuary.BoxType = Presentation.Controls.QuaraNex.BoxTypes.Num;
            TxtJanuary.MaxChar = 15;
            TxtJanuary.MaxDecimal = 2;
            TxtFebruary.BoxType = Presentation.Controls.QuaraNex.BoxTypes.Num;
            TxtFebruary.MaxChar = 15;
            TxtFebruary.MaxDecimal = 2;
            TxtMarch.BoxType = Presentation.Controls.QuaraNex.BoxTypes.Num;
            TxtMarch.MaxChar = 15;
            TxtMarch.MaxDecimal = 2;
        }
    }
}
