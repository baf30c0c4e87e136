/*
 * Sets up a print configuration page whose fields bind to a view model created for one report id.
 * It gives each input box its kind, character limit and tab order, and turns the view model's
 * close and navigation events into page navigation. The view model must exist and be the
 * DataContext before InitializeControls runs, because the Position and Type lists come from it.
 * The logo path box is checked against the file system when its entry is validated. F2 and Escape
 * are caught at page level before the focused control sees them.
 */
using Controller.Helpers;
using Microsoft.Win32;
using Presentation.ViewModels;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Presentation.Views
{
    /// <summary>
    /// Code-behind for frmConfigStdDoc1.xaml (Voucher Print Configuration).
    /// Wires BusyControls to their counterparts in frmConfigStdDoc1ViewModel,
    /// handles the typeahead lists for Position and Type, validates the logo path,
    /// and handles the F2 / Escape keys.
    /// </summary>
    public partial class frmConfigStdDoc1 : Page
    {
        /// <summary>
        /// Created once in the constructor; it supplies the Position and Type lists, the Save
        /// command and the StdDocConfig handed to the optional field page.
        /// </summary>
        private frmConfigStdDoc1ViewModel vm;
      /// <summary>
      /// Kept so the Optional Field printing page can be opened for the same report id.
      /// </summary>
      private int                     _repId;

        /// <summary>
        /// Used where no report is given; the report id becomes 0.
        /// </summary>
        public frmConfigStdDoc1() : this(0)
        {
        }

        public frmConfigStdDoc1(int repId)
        {
            InitializeComponent();
            Presentation.Services.ThemeManager.Attach(this);
   _repId = repId;
     vm            = new frmConfigStdDoc1ViewModel(repId);
      this.DataContext = vm;

            // These subscriptions decide where the page goes when the view model asks to close or
            // to move to another page.
            vm.RequestClose += ViewModel_RequestClose;
            vm.NavigateToOptionalFieldPrint += ViewModel_NavigateToOptionalFieldPrint;
            vm.NavigateToBillRefConfig += ViewModel_NavigateToBillRefConfig;

            InitializeControls();

          TxtLogoPath.ValidateEntry += TxtLogoPath_ValidateEntry;

            // PreviewKeyDown tunnels from the page down, so the page sees F2 and Escape before the
            // focused box does.
            this.PreviewKeyDown += Page_PreviewKeyDown;
  // Focus is deferred to Loaded because a control cannot take keyboard focus before the page is in
  // the visual tree.
  this.Loaded += (s, e) => TxtHeader.Focus();
        }

        private void ViewModel_RequestClose(object sender, EventArgs e)
   {
            // Goes back through the shared navigation service instead of the page's own frame.
            Presentation.Services.NavigationService.Instance.GoBack();
        }

        // Page-nav cross-route: opens the Optional Field printing page for this report.
      private void ViewModel_NavigateToOptionalFieldPrint(object sender, EventArgs e)
   {
      // Passes the report id and the view model's current StdDocConfig; 0L, true and null are
      // passed as they stand.
      Presentation.Services.NavigationService.Instance.NavigateTo(new FrmOFPrinting(_repId, 0L, true, vm.StdDocConfig, null));
        }

        // Page-nav cross-route: Bill Reference mode.
        private void ViewModel_NavigateToBillRefConfig(object sender, EventArgs e)
        {
       // Uses the page's own NavigationService, which is null when the page is not hosted by a
       // navigator; the ?. then makes this call do nothing.
       NavigationService?.Navigate(new frmItemSNPrintDet(Controller.Enum.PrintConfigMode.BillReferenceDocuments));
        }

        private void InitializeControls()
        {
            // ── Header fields ──
        TxtHeader.BoxType = (int)Presentation.Controls.QuaraNex.BoxTypes.Text;
            TxtHeader.MaxChar = 50;
 TxtAddressLeft.BoxType = (int)Presentation.Controls.QuaraNex.BoxTypes.Text;
   TxtAddressLeft.MaxChar = 100;

            TxtChequeSubject.BoxType = (int)Presentation.Controls.QuaraNex.BoxTypes.Text;
     TxtChequeSubject.MaxChar = 60;
       TxtEnterTAndC.BoxType = (int)Presentation.Controls.QuaraNex.BoxTypes.Text;
          TxtEnterTAndC.MaxChar = 60;

            // ── Logo Position (Intellisense4, popup list with Enter to select) ──
        TxtPosition.BoxType           = (int)Presentation.Controls.QuaraNex.BoxTypes.LISTBOX;
       TxtPosition.MaxChar           = 20;
 TxtPosition.MaxElmt           = 5;
  TxtPosition.ShowListAtStartup = true;
// The list is filled from the view model before UpdateListBox links it to the box.
LstPosition.ItemsSource       = vm.PositionList;
     TxtPosition.UpdateListBox(LstPosition);

         // ── Logo Type (Intellisense4, popup list with Enter to select) ──
            TxtType.BoxType               = (int)Presentation.Controls.QuaraNex.BoxTypes.LISTBOX;
TxtType.MaxChar               = 20;
            TxtType.MaxElmt               = 5;
          TxtType.ShowListAtStartup     = true;
            LstType.ItemsSource           = vm.TypeList;
      TxtType.UpdateListBox(LstType);

       // ── Numeric Height field, Company and right-hand Address ──
        TxtHeight.BoxType = (int)Presentation.Controls.QuaraNex.BoxTypes.Integer;
            TxtHeight.MaxChar = 5;
      TxtCompany.BoxType = (int)Presentation.Controls.QuaraNex.BoxTypes.Text;
      TxtCompany.MaxChar = 60;
  TxtAddressRight.BoxType = (int)Presentation.Controls.QuaraNex.BoxTypes.Text;
            TxtAddressRight.MaxChar = 100;

            // ── Signatory Info ──
            TxtForCompanyName.BoxType = (int)Presentation.Controls.QuaraNex.BoxTypes.Text;
            TxtForCompanyName.MaxChar = 60;
       TxtAuthorisedSignatory.BoxType = (int)Presentation.Controls.QuaraNex.BoxTypes.Text;
            TxtAuthorisedSignatory.MaxChar = 100;

   // ── Logo Path + Width ──
TxtLogoPath.BoxType = (int)Presentation.Controls.QuaraNex.BoxTypes.Text;
           TxtLogoPath.MaxChar = 255;
       TxtWidth.BoxType = (int)Presentation.Controls.QuaraNex.BoxTypes.Integer;
       TxtWidth.MaxChar = 5;

          // ── TabIndex order ──
            // Header  > CompanyName > Address (L) > Address (R) > 6 Toggles > Cheque
            //         > ForCompany > TnC > AuthSignatory > LogoCol1 > LogoCol2
            TxtHeader.TabIndex                = 1;
  TxtCompany.TabIndex               = 2;
        TxtAddressLeft.TabIndex           = 3;
          TxtAddressRight.TabIndex          = 4;
            TglCopyTitle.TabIndex             = 5;
            TglBillReference.TabIndex         = 6;
            TglPartyAddress.TabIndex          = 7;
            TglTaxSummary.TabIndex            = 8;
      TglCancelledStamp.TabIndex        = 9;
TglEjectPage.TabIndex             = 10;
     TxtChequeSubject.TabIndex         = 11;
            TxtForCompanyName.TabIndex        = 12;
            TxtEnterTAndC.TabIndex            = 13;
            TxtAuthorisedSignatory.TabIndex   = 14;
     // Image section: Logo > Position > Path > Type > Height > Width
       TglLogo.TabIndex                  = 15;
  TxtPosition.TabIndex              = 16;
   TxtLogoPath.TabIndex              = 17;
 TxtType.TabIndex                  = 18;
     TxtHeight.TabIndex                = 19;
       TxtWidth.TabIndex                 = 20;
        }

     /// <summary>
     /// Empty or whitespace paths pass, so a logo is optional. Only a non-empty path that names no
     /// existing file is rejected: for example, a path to a deleted file shows a warning and sets
     /// e.IsValid to false.
     /// </summary>
     private void TxtLogoPath_ValidateEntry(object sender, Presentation.Controls.ValidateEntryEventArgs e)
   {
            string path = TxtLogoPath.Text;
            if (!string.IsNullOrWhiteSpace(path) && !System.IO.File.Exists(path))
         {
        Presentation.Services.PopupService.Instance.ShowWarning("Validation Error", "The specified logo path does not exist. Please select a valid file.", null);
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

    private void Page_PreviewKeyDown(object sender, KeyEventArgs e)
 {
          // F2 saves only when the command exists and CanExecute allows it, but the key is marked
          // handled either way, so it never reaches the focused box.
          if (e.Key == Key.F2)
            {
                if (vm.SaveCommand?.CanExecute(null) == true)
                {
        vm.SaveCommand.Execute(null);
            }
   e.Handled = true;
       }
            else if (e.Key == Key.Escape)
 {
 // Escape asks for confirmation first; answering no leaves the page open, and the key is still
 // handled.
 if (Presentation.Services.PopupService.Instance.AskYesNo("Would you like to close the form?", "Confirm"))
       {
      // Closes the page by its type through the shared navigation service.
      Presentation.Services.NavigationService.Instance.ClosePage(typeof(frmConfigStdDoc1));
     }
     e.Handled = true;
            }
  }
    }
}
