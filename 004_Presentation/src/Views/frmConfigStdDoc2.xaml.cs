/*
 * Code-behind for a WPF page that edits a standard document print setup, with its field values
 * held by a view model set as the page's data context. Either constructor builds the view model,
 * subscribes to its close and navigation events, and then configures the input boxes, which read
 * lists from that view model. The view model raises events, and the handlers here turn them into
 * page changes. The page itself handles the F2 and Escape keys, and it checks the logo path
 * whenever that entry is validated.
 */
using Presentation.Controls;
using Presentation.Services;
using Presentation.ViewModels;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Presentation.Views
{
    public partial class frmConfigStdDoc2 : Page
    {
        /// <summary>
        /// Created in each constructor before initializeControls runs, since that method reads
        /// PositionList and TypeList from it.
        /// </summary>
        private frmConfigStdDoc2ViewModel vm;
        private int _repId;

        /// <summary>
        /// Chains to the bool constructor with false, so a parameterless page is built the same way
        /// as one made with isReceiptMode false.
        /// </summary>
        public frmConfigStdDoc2() : this(false) { }

        public frmConfigStdDoc2(bool isReceiptMode)
        {
            InitializeComponent();
            ThemeManager.Attach(this);
            ThemeManager.Attach(PopupPositionCard);
            ThemeManager.Attach(PopupTypeCard);

            vm = new frmConfigStdDoc2ViewModel(isReceiptMode);
            this.DataContext = vm;

            // Subscribe to ViewModel events
            vm.RequestClose += viewModel_RequestClose;
            vm.NavigateToOptionalFieldPrint += viewModel_NavigateToOptionalFieldPrint;
            vm.NavigateToBillRefConfig += viewModel_NavigateToBillRefConfig;
            vm.NavigateToCostCentreConfig += viewModel_NavigateToCostCentreConfig;
            vm.NavigateToSubLedgerConfig += viewModel_NavigateToSubLedgerConfig;

            initializeControls();
            TxtLogoPath.ValidateEntry += TxtLogoPath_ValidateEntry;
            this.PreviewKeyDown += Page_PreviewKeyDown;
            // Focus goes to TxtHeader on load, which matches its TabIndex of 1 in the tab order.
            this.Loaded += (s, e) => TxtHeader.Focus();
        }

        /// <summary>
        /// Same setup as the bool constructor, except that the record id is stored in _repId and
        /// both values go to the view model.
        /// </summary>
        public frmConfigStdDoc2(int repId, int vchtype)
        {
            InitializeComponent();
            ThemeManager.Attach(this);
            ThemeManager.Attach(PopupPositionCard);
            ThemeManager.Attach(PopupTypeCard);

            _repId = repId;
            vm = new frmConfigStdDoc2ViewModel(repId, vchtype);
            this.DataContext = vm;

            // Subscribe to ViewModel events
            vm.RequestClose += viewModel_RequestClose;
            vm.NavigateToOptionalFieldPrint += viewModel_NavigateToOptionalFieldPrint;
            vm.NavigateToBillRefConfig += viewModel_NavigateToBillRefConfig;
            vm.NavigateToCostCentreConfig += viewModel_NavigateToCostCentreConfig;
            vm.NavigateToSubLedgerConfig += viewModel_NavigateToSubLedgerConfig;

            initializeControls();
            TxtLogoPath.ValidateEntry += TxtLogoPath_ValidateEntry;
            this.PreviewKeyDown += Page_PreviewKeyDown;
            this.Loaded += (s, e) => TxtHeader.Focus();
        }

        #region ViewModel Event Handlers

        /// <summary>
        /// Closing goes through the shared navigation service singleton rather than this page's own
        /// NavigationService.
        /// </summary>
        private void viewModel_RequestClose(object sender, EventArgs e)
        {
            // Page is closing, navigate back
            Presentation.Services.NavigationService.Instance.GoBack();
        }

        private void viewModel_NavigateToOptionalFieldPrint(object sender, EventArgs e)
        {
             // Passes the view model's current StdDocConfig object to the optional field printing
             // page, together with the stored record id.
             Presentation.Services.NavigationService.Instance.NavigateTo(new Presentation.Views.FrmOFPrinting(_repId, 0, true, vm.StdDocConfig, null));
        }

        /// <summary>
        /// The null-conditional call means nothing happens if the page is not hosted in a
        /// navigation container.
        /// </summary>
        private void viewModel_NavigateToBillRefConfig(object sender, EventArgs e)
        {
            // Navigate to Item SNo Print Det page configured for Bill Reference
            this.NavigationService?.Navigate(new Views.frmItemSNPrintDet(Controller.Enum.PrintConfigMode.BillReferenceDocuments));
        }

        private void viewModel_NavigateToCostCentreConfig(object sender, EventArgs e)
        {
            // Navigate to Item SNo Print Det page configured for Cost Centre
            this.NavigationService?.Navigate(new Views.frmItemSNPrintDet(Controller.Enum.PrintConfigMode.CostCentreDetailsDocuments));
        }

        private void viewModel_NavigateToSubLedgerConfig(object sender, EventArgs e)
        {
            // Navigate to Item SNo Print Det page configured for Sub-Ledger
            this.NavigationService?.Navigate(new Views.frmItemSNPrintDet(Controller.Enum.PrintConfigMode.SubLedgerDetailsDocuments));
        }

        #endregion

        #region Control Initialization

        private void initializeControls()
        {
            // Text boxes with ListView suggestions
            TxtHeader.BoxType = Presentation.Controls.QuaraNex.BoxTypes.Text;
            TxtHeader.MaxChar = 50;

            TxtFooter.BoxType = Presentation.Controls.QuaraNex.BoxTypes.Text;
            TxtFooter.MaxChar = 100;

            TxtCompany.BoxType = Presentation.Controls.QuaraNex.BoxTypes.Text;
            TxtCompany.MaxChar = 60;

            TxtAddress1.BoxType = Presentation.Controls.QuaraNex.BoxTypes.Text;
            TxtAddress1.MaxChar = 100;

            TxtAddress2.BoxType = Presentation.Controls.QuaraNex.BoxTypes.Text;
            TxtAddress2.MaxChar = 100;

            // A LISTBOX-type box allows up to 20 characters, with MaxElmt 5, and it opens its list
            // at startup.
            TxtPosition.BoxType = Presentation.Controls.QuaraNex.BoxTypes.LISTBOX;
            TxtPosition.MaxChar = 20;
            TxtPosition.MaxElmt = 5;
            TxtPosition.ShowListAtStartup = true;
            // The items source is assigned before UpdateListBox, so the box is handed a list that
            // already holds the view model's entries.
            LstPosition.ItemsSource = vm.PositionList;
            TxtPosition.UpdateListBox(LstPosition);

            TxtType.BoxType = Presentation.Controls.QuaraNex.BoxTypes.LISTBOX;
            TxtType.MaxChar = 20;
            TxtType.MaxElmt = 5;
            TxtType.ShowListAtStartup = true;
            LstType.ItemsSource = vm.TypeList;
            TxtType.UpdateListBox(LstType);

            TxtLogoPath.BoxType = Presentation.Controls.QuaraNex.BoxTypes.Text;
            TxtLogoPath.MaxChar = 255;

            TxtHeight.BoxType = Presentation.Controls.QuaraNex.BoxTypes.Num;
            TxtHeight.MaxChar = 5;

            TxtWidth.BoxType = Presentation.Controls.QuaraNex.BoxTypes.Num;
            TxtWidth.MaxChar = 5;

            // Set tab indices for navigation
            TxtHeader.TabIndex = 1;
            TxtFooter.TabIndex = 2;
            TxtCompany.TabIndex = 3;
            TxtAddress1.TabIndex = 4;
            TxtAddress2.TabIndex = 5;
            TglOuterBox.TabIndex = 6;
            TglBillReference.TabIndex = 7;
            TglShortNarration.TabIndex = 8;
            TglCancelledStamp.TabIndex = 9;
            TglEjectPage.TabIndex = 10;
            TglInstrumentDet.TabIndex = 11;
            TglLogo.TabIndex = 12;
            TxtPosition.TabIndex = 13;
            TxtType.TabIndex = 14;
            TxtLogoPath.TabIndex = 15;
            TxtHeight.TabIndex = 16;
            TxtWidth.TabIndex = 17;
        }

        #endregion

        #region Event Handlers

        private void TxtLogoPath_ValidateEntry(object sender, ValidateEntryEventArgs e)
        {
            string logoPath = TxtLogoPath.Text;
            
            // A blank or whitespace-only path passes, so the logo stays optional; only a non-blank
            // path that matches no existing file is rejected.
            if (!string.IsNullOrWhiteSpace(logoPath) && !System.IO.File.Exists(logoPath))
            {
                // Path is invalid - show warning
                PopupService.Instance.ShowWarning("Validation Error", 
                    "The specified logo path does not exist. Please select a valid file.");
                
                // Marking the entry invalid reports the failure back through the event args; a
                // valid path leaves IsValid as it was.
                e.IsValid = false;
            }
        }

        private void TxtPosition_GotFocus(object sender, RoutedEventArgs e)
        {
        }

        private void TxtPosition_LostFocus(object sender, RoutedEventArgs e)
        {
        }

        private void TxtType_GotFocus(object sender, RoutedEventArgs e)
        {
        }

        private void TxtType_LostFocus(object sender, RoutedEventArgs e)
        {
        }

        #endregion

        #region Keyboard Shortcuts

        private void Page_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // F2 saves only when the command exists and CanExecute returns true, and otherwise it
            // does nothing.
            if (e.Key == Key.F2)
            {
                // Call command directly.
                if (vm.SaveCommand?.CanExecute(null) == true)
                {
                    vm.SaveCommand.Execute(null);
                }
                // The key is marked handled even when no save ran, so F2 does not reach the
                // focused control.
                e.Handled = true;
            }
            else if (e.Key == Key.Escape)
            {
                // Escape asks for confirmation first; if the answer is no, the page stays open but
                // the key is still consumed.
                if (PopupService.Instance.AskYesNo("Would you like to close the form?", "Confirm"))
                {
                    // Closes the page by its type through the shared service rather than calling
                    // GoBack as RequestClose does.
                    Presentation.Services.NavigationService.Instance.ClosePage(typeof(frmConfigStdDoc2));
                }
                e.Handled = true;
            }
        }

        #endregion
    }
}
