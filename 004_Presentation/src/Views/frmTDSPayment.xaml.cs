/*
 * Runs the screen for recording a TDS payment: category, quarter ended, references, bank,
 * interest, penalty and challan details. The constructor picks up an injected view model or
 * creates one, makes it the DataContext and subscribes to its close and focus requests. It then
 * gives every input box its type and length limit and connects the list and browse sources taken
 * from that view model. On load the page sets its title, shows or hides the cess columns and
 * focuses the category box. Leaving the category or bank box calls the view model's validation
 * hooks, Escape closes open popups before quitting, and F2 runs the OK command.
 */
using Controller;
using Domain;
using Presentation.ViewModels;
using Presentation.Services;
using Presentation.Controls;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Navigation;

namespace Presentation.Views
{
    public partial class frmTDSPayment
    {
        // Master and browse codes under the names this page uses: the TDS category master, the bank
        // (an account master) and the bank-accounts browse (MasterConstants).
        private static class EMasterType
        {
            public const int TDSCategory = Controller.Constants.MasterConstants.TDS_MAST;
            public const int BankMaster = Controller.Constants.MasterConstants.ACC_MAST;
        }
        /// <summary>
        /// Bank record type, used by both the bank browse helper and the bank input box in
        /// initializeControls.
        /// </summary>
        private static class ERecType { public const int Bank = Controller.Constants.MasterConstants.H1_BANK; }

        /// <summary>
        /// Events and DataContext are wired to the instance held here during construction, so
        /// assigning a different view model later does not rebind the page.
        /// </summary>
        public frmTDSPaymentViewModel vm
        {
            get; set;
        }
        /// <summary>
        /// Passes null, so the other constructor creates its own view model.
        /// </summary>
        public frmTDSPayment() : this(null) { }

        public frmTDSPayment(frmTDSPaymentViewModel injected)
        {
            // Must run first: the named controls used below are null until the XAML is loaded.
            InitializeComponent();

            // The page and each popup card and its list are attached one by one, four popups in
            // all.
            ThemeManager.Attach(this);
            ThemeManager.Attach(PopupTDSCategoryCard);
            ThemeManager.Attach(LstTDSCategory);
            ThemeManager.Attach(PopupQuarterEndedCard);
            ThemeManager.Attach(LstQuarterEnded);
            ThemeManager.Attach(PopupRefsToBeSelectedCard);
            ThemeManager.Attach(LstRefsToBeSelected);
            ThemeManager.Attach(PopupBankWhereTaxDepositedCard);
            ThemeManager.Attach(LstBankWhereTaxDeposited);

            // The view model must be set before initializeControls, which reads its list
            // collections.
            this.vm = injected ?? new frmTDSPaymentViewModel();
            DataContext = vm;

            vm.RequestClose += vm_RequestClose;
            vm.RequestFocusField += vm_RequestFocusField;
            this.Loaded += page_Loaded;
            this.PreviewKeyDown += page_PreviewKeyDown;

            initializeControls();
        }
        /// <summary>
        /// Forwards to the view model's IsPopupMode, which vm_RequestClose reads to decide whether
        /// to navigate back.
        /// </summary>
        public bool IsHostedAsPopup
        {
            get => vm.IsPopupMode;
            set => vm.IsPopupMode = value;
        }

        /// <summary>
        /// Set on the first close request and never reset, so repeated RequestClose events cannot
        /// call GoBack twice.
        /// </summary>
        private bool _isClosing;
        private void vm_RequestClose(object sender, EventArgs e)
        {
            if (_isClosing)
                return;

            _isClosing = true;

            // Only navigate back when hosted as a normal page (not popup/window)
            if (vm == null || !vm.IsPopupMode)
                Presentation.Services.NavigationService.Instance.GoBack();
        }

        /// <summary>
        /// Maps a field name raised by the view model to its input box, so "PaymentForQuarterEnded"
        /// focuses TxtQuarterEnded. Unknown names leave target null and are ignored. Focus is
        /// queued on the dispatcher at Input priority so it runs after the current event finishes.
        /// </summary>
        private void vm_RequestFocusField(object sender, string field)
        {
            Control target = null;
            switch (field)
            {
                case "TDSCategory":
                    target = TxtTDSCategory;
                    break;
                case "PaymentForQuarterEnded":
                    target = TxtQuarterEnded;
                    break;
                case "BankWhereTaxDeposited":
                    target = TxtBankWhereTaxDeposited;
                    break;
            }

            if (target != null)
                Dispatcher.BeginInvoke(new Action(() => target.Focus()), System.Windows.Threading.DispatcherPriority.Input);
        }

        /// <summary>
        /// Sets the type, character limit and list source of each input box. The three list-driven
        /// boxes share one pattern: make the list visible, bind its items from the view model, hand
        /// it to the box and open it on startup.
        /// </summary>
        private void initializeControls()
        {
            LstTDSCategory.Visibility = Visibility.Visible;
            TxtTDSCategory.BoxType = 4;
            TxtTDSCategory.MaxChar = 50;
            TxtTDSCategory.MaxElmt = 5;
            TxtTDSCategory.MasterType = (Int32)EMasterType.TDSCategory;
            LstTDSCategory.ItemsSource = vm.TDSCategoryList;
            TxtTDSCategory.UpdateListBox(LstTDSCategory);
            TxtTDSCategory.ShowListAtStartup = true;

            LstQuarterEnded.Visibility = Visibility.Visible;
            TxtQuarterEnded.BoxType = 4;
            TxtQuarterEnded.MaxChar = 20;
            TxtQuarterEnded.MaxElmt = 5;
            LstQuarterEnded.ItemsSource = vm.QuarterEndedList;
            TxtQuarterEnded.UpdateListBox(LstQuarterEnded);
            TxtQuarterEnded.ShowListAtStartup = true;

            LstRefsToBeSelected.Visibility = Visibility.Visible;
            TxtRefsToBeSelected.BoxType = 4;
            TxtRefsToBeSelected.MaxChar = 30;
            TxtRefsToBeSelected.MaxElmt = 5;
            LstRefsToBeSelected.ItemsSource = vm.RefsToBeSelectedList;
            TxtRefsToBeSelected.UpdateListBox(LstRefsToBeSelected);
            TxtRefsToBeSelected.ShowListAtStartup = true;

            // Browse helper for the bank box, limited to bank records through RecType.
            CBrHelp1 objBrowse = new CBrHelp1();
            objBrowse.MaxElmt = 4; objBrowse.RecType = (int)ERecType.Bank;

            LstBankWhereTaxDeposited.Visibility = Visibility.Visible;
            TxtBankWhereTaxDeposited.BoxType = Presentation.Controls.QuaraNex.InputBoxType.Masters;
            TxtBankWhereTaxDeposited.MaxChar = 40;
            TxtBankWhereTaxDeposited.MasterType = (Int32)EMasterType.BankMaster;
            TxtBankWhereTaxDeposited.RecType = (Int32)ERecType.Bank;
            // The bank box gets both the browse helper and a list, and it resizes that list
            // automatically, unlike the other list boxes.
            TxtBankWhereTaxDeposited.UpdateBrowse(objBrowse, false);
            TxtBankWhereTaxDeposited.UpdateListBox(LstBankWhereTaxDeposited);
            TxtBankWhereTaxDeposited.ShowListAtStartup = true;
            TxtBankWhereTaxDeposited.AutoResizeList = true;

            TxtInterest.BoxType = Presentation.Controls.QuaraNex.InputBoxType.Numeric;
            TxtInterest.MaxChar = 16;

            TxtPenalty.BoxType = Presentation.Controls.QuaraNex.InputBoxType.Numeric;
            TxtPenalty.MaxChar = 16;

            TxtDateOfTaxDeposited.BoxType = Presentation.Controls.QuaraNex.InputBoxType.Date;
            TxtDateOfTaxDeposited.MaxChar = 10;

            TxtChallanNo.BoxType = Presentation.Controls.QuaraNex.InputBoxType.Text;
            TxtChallanNo.MaxChar = 20;

            TxtChequeNo.BoxType = Presentation.Controls.QuaraNex.InputBoxType.Text;
            TxtChequeNo.MaxChar = 20;

            TxtDated.BoxType = Presentation.Controls.QuaraNex.InputBoxType.Date;
            TxtDated.MaxChar = 10;

            TxtBSRCode.BoxType = Presentation.Controls.QuaraNex.InputBoxType.Text;
            TxtBSRCode.MaxChar = 7;

            // Labels follow the company's TDS caption. A caption of "TDS" gives "TDS Category",
            // "TDS Amt" and the bank alias note.
            var TDSCaption = Controller.Constants.CompSettings.TDSCaption;
            LblTDSCategory.Text = TDSCaption + " Category";
            ColTDSAmt.Header = TDSCaption + " Amt";
            LblBankNote.Text = "(Alias of this Bank A/c would be shown as BSR Code in " + TDSCaption + " Reports)";

        }

        /// <summary>
        /// The title also uses the caption, giving "Adjust TDS References" for that example. Both
        /// cess columns follow the one IsSHECessEnabled flag. Initial focus is deferred like the
        /// view model's focus requests so it lands after loading completes.
        /// </summary>
        private void page_Loaded(object sender, RoutedEventArgs e)
        {
            var TDSCaption = Controller.Constants.CompSettings.TDSCaption;
            this.Title = "Adjust " + TDSCaption + " References";
            var gridcolVis = vm.IsSHECessEnabled ? Visibility.Visible : Visibility.Collapsed;
            ColEduCess.Visibility = gridcolVis;
            ColSHECess.Visibility = gridcolVis;

            Dispatcher.BeginInvoke(new Action(() => TxtTDSCategory.Focus()), System.Windows.Threading.DispatcherPriority.Input);
        }
        private void TxtTDSCategory_GotFocus(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Leaving the category box asks the view model to validate the choice. Nothing happens
        /// when no view model is set.
        /// </summary>
        private void TxtTDSCategory_LostFocus(object sender, RoutedEventArgs e)
        {
            vm?.onTDSCategoryValidated();
        }

        private void TxtQuarterEnded_GotFocus(object sender, RoutedEventArgs e)
        {
        }

        private void TxtQuarterEnded_LostFocus(object sender, RoutedEventArgs e)
        {
        }

        private void TxtRefsToBeSelected_GotFocus(object sender, RoutedEventArgs e)
        {
        }

        private void TxtRefsToBeSelected_LostFocus(object sender, RoutedEventArgs e)
        {
        }

        private void TxtBankWhereTaxDeposited_GotFocus(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Leaving the bank box runs the view model's bank validation the same way.
        /// </summary>
        private void TxtBankWhereTaxDeposited_LostFocus(object sender, RoutedEventArgs e)
        {
            vm?.onBankValidated();
        }

        /// <summary>
        /// Double-clicking the BSR code opens the chosen bank master for editing, but only when the
        /// view model allows it. The bank note label says the bank's alias serves as the BSR code
        /// in reports.
        /// </summary>
        private void TxtBSRCode_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (vm != null && vm.canModifyBankMasterFromBSR())
            {
                TxtBankWhereTaxDeposited.ModifyMasterByName();
            }
        }

        /// <summary>
        /// Enter opens the category list only while its popup is closed, and is marked handled so
        /// the box does not also act on it. With the popup open, Enter passes through to the box.
        /// </summary>
        private void TxtTDSCategory_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                if (PopupTDSCategory != null && !PopupTDSCategory.IsOpen)
                {
                    TxtTDSCategory.ShowList(false);
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Same Enter handling for the quarter-ended list.
        /// </summary>
        private void TxtQuarterEnded_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                if (PopupQuarterEnded != null && !PopupQuarterEnded.IsOpen)
                {
                    TxtQuarterEnded.ShowList(false);
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Same Enter handling for the references list.
        /// </summary>
        private void TxtRefsToBeSelected_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                if (PopupRefsToBeSelected != null && !PopupRefsToBeSelected.IsOpen)
                {
                    TxtRefsToBeSelected.ShowList(false);
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Same Enter handling for the bank list.
        /// </summary>
        private void TxtBankWhereTaxDeposited_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                if (PopupBankWhereTaxDeposited != null && !PopupBankWhereTaxDeposited.IsOpen)
                {
                    TxtBankWhereTaxDeposited.ShowList(false);
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Handled in preview at page level, so the keys apply whichever control has focus. Escape
        /// closes one open popup per press, checked in a fixed order: with both the category and
        /// bank popups open, the first press closes only the category popup. With no popup open,
        /// Escape runs Quit if it can execute.
        /// </summary>
        private void page_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                // Close any open popups first
                if (PopupTDSCategory != null && PopupTDSCategory.IsOpen)
                {
                    PopupTDSCategory.IsOpen = false;
                    e.Handled = true;
                    return;
                }
                if (PopupQuarterEnded != null && PopupQuarterEnded.IsOpen)
                {
                    PopupQuarterEnded.IsOpen = false;
                    e.Handled = true;
                    return;
                }
                if (PopupRefsToBeSelected != null && PopupRefsToBeSelected.IsOpen)
                {
                    PopupRefsToBeSelected.IsOpen = false;
                    e.Handled = true;
                    return;
                }
                if (PopupBankWhereTaxDeposited != null && PopupBankWhereTaxDeposited.IsOpen)
                {
                    PopupBankWhereTaxDeposited.IsOpen = false;
                    e.Handled = true;
                    return;
                }
                if (vm?.QuitCommand != null && vm.QuitCommand.CanExecute(null))
                    vm.QuitCommand.Execute(null);
                // Escape is marked handled even when Quit cannot run.
                e.Handled = true;
            }
            else if (e.Key == Key.F2)
            {
                if (vm?.OkCommand != null && vm.OkCommand.CanExecute(null))
                    vm.OkCommand.Execute(null);
                e.Handled = true;
            }
        }
    }
}
