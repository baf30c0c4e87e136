/*
 * Code-behind for a WPF page that edits warning settings through a WarningConfigViewModel set as
 * its DataContext. The view model's progress events drive the BusyPG control, and its close
 * request navigates back in the hosting frame. Key handling maps F2 to save and Escape to back,
 * and each QuaraNex text box is paired with a ListBox holding a fixed list of choices.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Presentation.Controls;
using Presentation.Services;
using Presentation.ViewModels;

namespace Presentation.Views
{
    public partial class WarningConfigPage : Page
    {
        /// <summary>
        /// Both arrays are shared by every dropdown that uses them; WarningOptions backs sixteen
        /// text boxes and StockBasisOptions backs one.
        /// </summary>
        private static readonly string[] WarningOptions = { "No Action", "Warning Only", "Don't Allow" };
        private static readonly string[] StockBasisOptions  = { "Main Qty", "Alt. Qty", "Main and Alt. Qty", "Main or Alt. Qty" };
        private WarningConfigViewModel viewModel;

        public WarningConfigPage()
        {
            InitializeComponent();
            ThemeManager.Attach(this);
            viewModel = new WarningConfigViewModel();
            DataContext = viewModel;

            viewModel.StartProgressRequested += (d) => BusyPG.Start(d, false);
            viewModel.CompleteProgressRequested += () => BusyPG.Complete();
            viewModel.RequestClose += ViewModel_RequestClose;

            // F2 = save, Esc = back
            PreviewKeyDown += (s, e) =>
            {
                // When SaveCommand is missing, the null-conditional yields null and the comparison
                // with true fails, so F2 falls through without saving; after a save, return skips
                // the Escape check.
                if (e.Key == Key.F2 && viewModel?.SaveCommand?.CanExecute(null) == true)
                { viewModel.SaveCommand.Execute(null); e.Handled = true; return; }
                // Escape goes through the application's NavigationService singleton, not the
                // page's own NavigationService property that ViewModel_RequestClose uses.
                if (e.Key == Key.Escape)
                { Presentation.Services.NavigationService.Instance.GoBack(); e.Handled = true; }
            };

            // This must run after InitializeComponent, because the named text boxes and list boxes
            // are null until it has run.
            WireWarningDropdowns();
        }

        // "XxxWarning" textboxes use the Warning Options dropdown; Stock Basis uses its own options.
        private void WireWarningDropdowns()
        {
            ConfigureWarningDropdown(TxtNegativeCashWarning,    LstNegativeCashWarning,           WarningOptions);
            ConfigureWarningDropdown(TxtNegativeStockWarning,   LstNegativeStockWarning,          WarningOptions);
            ConfigureWarningDropdown(TxtMinLevel,               LstMinimumLevelWarning,           WarningOptions);
            ConfigureWarningDropdown(TxtReorderLevel,           LstReorderLevelWarning,           WarningOptions);
            ConfigureWarningDropdown(TxtInvalidTaxRate,         LstInvalidTaxRateWarning,         WarningOptions);
            ConfigureWarningDropdown(TxtSalePriceMRP,           LstSalePriceMRPWarning,           WarningOptions);
            ConfigureWarningDropdown(TxtPanTran,                LstWithoutPANWarning,             WarningOptions);
            ConfigureWarningDropdown(TxtCashTran,               LstCashTransactionWarning,        WarningOptions);
            ConfigureWarningDropdown(TxtMinSalesPrice,          LstMininumSalesPriceWarning,      WarningOptions);
            ConfigureWarningDropdown(TxtCreditLimit,            LstCreditLimitWarning,            WarningOptions);
            ConfigureWarningDropdown(TxtDueBills,               LstDueBillsWarning,               WarningOptions);
            ConfigureWarningDropdown(TxtDeletionForAutoNoVch,   LstDeletionAutoVoucherWarning,    WarningOptions);
            ConfigureWarningDropdown(TxtMaxLevel,               LstMaximumLevelWarning,           WarningOptions);
            ConfigureWarningDropdown(TxtSaleWithoutDL,          LstSaleWithoutDLWarning,          WarningOptions);
            ConfigureWarningDropdown(TxtBudgeLimit,             LstBudgeLimitWarning,             WarningOptions);
            ConfigureWarningDropdown(TxtHSN,                    LstHSNBlankWarning,               WarningOptions);

            // Stock Basis has its own 4-option dropdown.
            ConfigureWarningDropdown(TxtStockBasis, LstStockBasisWarning, StockBasisOptions);
        }

        private static void ConfigureWarningDropdown(QuaraNex txt, ListBox lst, IList<string> items)
        {
            txt.BoxType = 4;
            txt.MaxChar = 50;
            // MaxElmt follows the option count, giving 3 for the warning lists and 4 for Stock
            // Basis.
            txt.MaxElmt = items.Count;
            txt.ShowListAtStartup = true;
            // The ListBox gets its items before it is passed to UpdateListBox.
            lst.ItemsSource = items;
            txt.UpdateListBox(lst);
        }

        private void ViewModel_RequestClose(object sender, EventArgs e)
        {
            // The page's NavigationService is null when the page is not hosted in a navigation
            // container, and CanGoBack is false with no history; either way the close request does
            // nothing.
            if (NavigationService != null && NavigationService.CanGoBack)
            {
                NavigationService.GoBack();
            }
        }
    }
}
