/*
 * Hosts the automatic bank reconciliation page: it creates its view model, makes it the binding
 * context, and sets the account QuaraNex box up as a picklist backed by a list shown in a popup.
 * Focus on the box opens the popup. Losing focus closes it unless keyboard focus has moved into
 * the list. Picking an item copies its text into the box and closes the popup.
 */
namespace Presentation.Views
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using Presentation.Controls;
    using Presentation.Services;
    using Presentation.ViewModels;

    /// <summary>
    /// Automatic Bank Reconciliation screen. Imports external bank statement (Excel/CSV),
    /// auto-matches against system bank entries, and creates/updates bank transactions.
    /// </summary>
    public partial class AutoBankReconciliation : Page
    {
        private AutoBankReconciliationViewModel vm;

        public AutoBankReconciliation()
        {
            InitializeComponent();

            this.vm = new AutoBankReconciliationViewModel();
            this.DataContext = this.vm;

            this.initializeControls();
        }

        /// <summary>
        /// Configure bank account QuaraNex + picklist.
        /// </summary>
        private void initializeControls()
        {
            // Configure bank account QuaraNex for picklist mode
            this.TxtAccount.BoxType = QuaraNex.BoxTypes.Picklist;
            this.LstAccount.Items.Clear();
            // The list is emptied before it is handed to the box, so the picklist starts with no
            // stale entries.
            this.TxtAccount.UpdateListBox(this.LstAccount);
            this.TxtAccount.AutoResizeList = true;
            this.TxtAccount.MaxElmt = 6;
            this.TxtAccount.ShowListAtStartup = true;
        }

        #region Account Control

        private void TxtAccount_GotFocus(object sender, RoutedEventArgs e)
        {
            this.PopupAccount.IsOpen = true;
        }

        private void TxtAccount_LostFocus(object sender, RoutedEventArgs e)
        {
            // The check is queued at Background priority so focus has finished moving first;
            // checked at once, a click into the list could still see focus outside it and close
            // the popup before the pick lands.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!this.LstAccount.IsKeyboardFocusWithin)
                {
                    this.PopupAccount.IsOpen = false;
                }
            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        private void LstAccount_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectedItem is null when the selection is cleared, and then the box text is left
            // alone.
            if (this.LstAccount.SelectedItem != null)
            {
                this.TxtAccount.Text = this.LstAccount.SelectedItem.ToString()!;
                this.PopupAccount.IsOpen = false;
            }
        }

        #endregion
    }
}
