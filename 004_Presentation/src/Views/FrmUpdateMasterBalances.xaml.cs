/*
 * Builds a page around a balances view model, initializes it from the constructor arguments,
 * focuses the OK button once loaded, and lets Escape clear the shown content unless the view model
 * reports it is processing.
 */
using Presentation.ViewModels;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Presentation.Views
{
    public partial class FrmUpdateMasterBalances : Page
    {
        /// <summary>
        /// Defaults to record type 0, master type 0 and no partial update.
        /// </summary>
        public FrmUpdateMasterBalances() : this(0, 0, false)
        {
        }

        public FrmUpdateMasterBalances(int recType, int masterType = 0, bool partialUpdate = false)
        {
            {
                InitializeComponent();
                Services.ThemeManager.Attach(this);
                var vm = new FrmUpdateMasterBalancesViewModel();
                vm.Initialize(recType, masterType, partialUpdate);
                this.DataContext = vm;

                // Focus on the button IMMEDIATELY after load
                this.Loaded += (s, e) =>
                {
                    Keyboard.Focus(BtnOk);
                };

                // Handle Escape key to cancel (navigate away)
                this.PreviewKeyDown += (s, e) =>
                {
                    if (e.Key == Key.Escape)
                    {
                        // Only allow navigation if not processing
                        if (!vm.IsProcessing)
                        {
                            Services.NavigationService.Instance.ClearContent();
                        }
                        // Escape is marked handled even while processing, so it goes no further.
                        e.Handled = true;
                    }
                };
            }
        }
    }
}
