/*
 * Shows a page for choosing a Balance Sheet tagging and a Profit and Loss tagging for one master.
 * Each tagging uses a list-backed text box fed by option lists on the view model. Setup waits for
 * Loaded: controls are configured first, then the view model loads its data, then the loaded
 * values are copied into the text boxes. F2 triggers the view model's save command.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Presentation.Controls;
using Presentation.ViewModels;

namespace Presentation.Views
{
    public partial class FrmTaggingScheduleIIIAccounts : Page
    {
        private FrmTaggingScheduleIIIAccountsViewModel _vm;

        /// <summary>
        /// Without an argument the view model is built for master code 0.
        /// </summary>
        public FrmTaggingScheduleIIIAccounts() : this(0) { }

        public FrmTaggingScheduleIIIAccounts(int masterCode)
        {
            InitializeComponent();
            // Register key controls with ThemeManager
            Services.ThemeManager.Attach(this);
            // The popups and list boxes are attached alongside the page itself so they share its
            // theme.
            Services.ThemeManager.Attach(PopupBalanceSheetCard);
            Services.ThemeManager.Attach(PopupProfitLossCard);
            Services.ThemeManager.Attach(LstBalanceSheetTagging);
            Services.ThemeManager.Attach(LstProfitLossTagging);
            _vm = new FrmTaggingScheduleIIIAccountsViewModel(masterCode);
            this.DataContext = _vm;
            this.Loaded += FrmTaggingScheduleIIIAccounts_Loaded;
            this.PreviewKeyDown += page_PreviewKeyDown;
        }

        private void page_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // F2 = Save
            if (e.Key == Key.F2 && Keyboard.Modifiers == ModifierKeys.None)
            {
                // The key is marked handled even when saving is not allowed, so F2 never passes
                // through to other handlers.
                if (_vm.SaveCommand?.CanExecute(null) == true)
                    _vm.SaveCommand.Execute(null);

                e.Handled = true;
            }
        }

        private void FrmTaggingScheduleIIIAccounts_Loaded(object sender, RoutedEventArgs e)
        {
            // The order matters. The lists must be bound before loadData runs, and UpdateTextBoxes
            // reads values that exist only after loadData.
            InitializeControls();
            _vm.loadData();       // ✅ Load data after controls are ready
            UpdateTextBoxes();    // ✅ Sync initial values into textbox
            TxtBalanceSheetTagging.Focus();   // Start on first field
        }

        // Sets up options and list configuration
        private void InitializeControls()
        {
            // BS Tagging
            TxtBalanceSheetTagging.BoxType = 4;
            TxtBalanceSheetTagging.MaxChar = 100;
            TxtBalanceSheetTagging.ShowListAtStartup = true;

            // Loaded can fire more than once, so the binding is only made the first time. Items is
            // cleared first because WPF refuses to set ItemsSource while Items holds entries.
            if (LstBalanceSheetTagging.ItemsSource == null)
            {
                LstBalanceSheetTagging.Items.Clear();
                LstBalanceSheetTagging.ItemsSource = _vm.BalanceSheetOptions;
            }

            TxtBalanceSheetTagging.UpdateListBox(LstBalanceSheetTagging);

            // P&L Tagging
            TxtProfitLossTagging.BoxType = 4;
            TxtProfitLossTagging.MaxChar = 100;
            TxtProfitLossTagging.ShowListAtStartup = true;

            if (LstProfitLossTagging.ItemsSource == null)
            {
                LstProfitLossTagging.Items.Clear();
                LstProfitLossTagging.ItemsSource = _vm.ProfitLossOptions;
            }

            TxtProfitLossTagging.UpdateListBox(LstProfitLossTagging);
        }

        // Updates /text in Text Box
        private void UpdateTextBoxes()
        {
            // An empty value from the view model leaves whatever the text box already shows.
            if (!string.IsNullOrEmpty(_vm.BalanceSheetTagging))
            {
                TxtBalanceSheetTagging.Text = _vm.BalanceSheetTagging;
            }

            if (!string.IsNullOrEmpty(_vm.ProfitLossTagging))
            {
                TxtProfitLossTagging.Text = _vm.ProfitLossTagging;
            }
        }
    }
}
