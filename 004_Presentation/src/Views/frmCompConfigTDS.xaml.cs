/*
 * Sets up the TDS company-configuration page. The constructor builds a frmCompConfigTDSViewModel,
 * binds it as DataContext, and wires its close and progress events to navigation and a
 * ListingProgress overlay before it configures the input boxes. initializeControls sets length
 * limits and casing on each text box, and binds the payer-category and state list boxes to the
 * view model's lists, so the view model must exist before it runs. In the two list boxes, Enter
 * opens the list when its popup is closed. The page routes Esc and F2 to the view model's popup
 * while IsPopupOpen is set, and otherwise lets Esc navigate back.
 */
using Controller;
using Controller.Constants;
using Controller.Helpers;
using Domain;
using Heimdall;
using Presentation.Controls;
using Presentation.Services;
using Presentation.ViewModels;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace Presentation.Views
{
    public partial class frmCompConfigTDS : Page
    {
        /// <summary>
        /// Created once in the constructor and used as the DataContext; initializeControls and
        /// Page_KeyDown both read it, so it must be assigned before initializeControls is called.
        /// </summary>
        private frmCompConfigTDSViewModel vm;

        public frmCompConfigTDS()
        {
            InitializeComponent();
            ThemeManager.Attach(this);
            ThemeManager.Attach(PopPayerCategoryCard);
            ThemeManager.Attach(LstPayerCategory);
            ThemeManager.Attach(PopStateCard);
            ThemeManager.Attach(LstState);
            vm = new frmCompConfigTDSViewModel();
            DataContext = vm;
            // RequestClose goes back through the application's NavigationService singleton,
            // whereas Esc in Page_KeyDown uses the page's own WPF NavigationService.
            vm.RequestClose += (s, e) => Presentation.Services.NavigationService.Instance.GoBack();
            // The save's "Please Wait" progress.
            var progress = new ListingProgress(Content as Panel);
            // The view model only raises start and complete requests, and the overlay built on the
            // page's root content answers them, so the view model drives the overlay through
            // events alone.
            vm.StartProgressRequested += progress.StartTimed;
            vm.CompleteProgressRequested += progress.Complete;
            initializeControls();
            // Focus is queued on the Dispatcher at Input priority instead of being set directly in
            // Loaded, so it runs after work already queued at higher priority and the TAN box
            // receives the first keystrokes.
            Loaded += (s, e) => { Dispatcher.BeginInvoke(new Action(() => { TxtTANNo.Focus(); }), DispatcherPriority.Input); };
        }


        private void initializeControls()
        {
            // A blank company caption falls back to "TDS". With a caption of "XYZ", the button
            // reads "Create Default XYZ Categories" and the last label reads "Skip XYZ Reference
            // Creation". Every caption-dependent label below is built from this one value, which
            // TxtTDSCaption limits to 3 characters.
            string strCaption = CommonFnc.BlankStr(CompSettings.TDSCaption) ? "TDS" : CompSettings.TDSCaption;

            LblTDS.Text = strCaption;
            BtnCreateTDSCategories.ButtonText = "Create Default " + strCaption + " Categories";
            LblCompanyAddress.Text = "Company Address for e-" + strCaption;
            LblEduSHECess.Text = "Enable Edu./SHE Cess on " + strCaption;
            LblSkipTDSReferences.Text = "Skip " + strCaption + " Reference Creation";

            TxtTDSCaption.BoxType = Presentation.Controls.QuaraNex.BoxTypes.Text;
            TxtTDSCaption.MaxChar = 3;

            TxtTANNo.BoxType = Presentation.Controls.QuaraNex.BoxTypes.Text;
            TxtTANNo.MaxChar = 15;
            // TAN input is forced to upper case, while both email boxes further down are forced to
            // lower case.
            TxtTANNo.MakeTextAllCaps = true;

            TxtCircle.BoxType = Presentation.Controls.QuaraNex.BoxTypes.Text;
            TxtCircle.MaxChar = 10;

            LstPayerCategory.Visibility = Visibility.Visible;
            // Items must be empty before ItemsSource is set, or WPF throws, so the list is cleared
            // first.
            LstPayerCategory.Items.Clear();

            TxtPayerCategory.BoxType = Presentation.Controls.QuaraNex.BoxTypes.LISTBOX;
            TxtPayerCategory.MaxChar = 80;
            TxtPayerCategory.MaxElmt = 5;
            // ItemsSource is assigned before UpdateListBox, so the text box is linked to a list
            // that already holds vm.PayerCategoryList.
            LstPayerCategory.ItemsSource = vm.PayerCategoryList;
            TxtPayerCategory.UpdateListBox(LstPayerCategory);
            TxtPayerCategory.ShowListAtStartup = true;
            TxtFlatNo.BoxType = Presentation.Controls.QuaraNex.BoxTypes.Text;
            TxtFlatNo.MaxChar = 25;

            TxtPremisesBuilding.BoxType = Presentation.Controls.QuaraNex.BoxTypes.Text;
            TxtPremisesBuilding.MaxChar = 25;

            TxtRoadStreetLane.BoxType = Presentation.Controls.QuaraNex.BoxTypes.Text;
            TxtRoadStreetLane.MaxChar = 25;

            TxtAreaLocation.BoxType = Presentation.Controls.QuaraNex.BoxTypes.Text;
            TxtAreaLocation.MaxChar = 25;

            TxtTownCityDistrict.BoxType = Presentation.Controls.QuaraNex.BoxTypes.Text;
            TxtTownCityDistrict.MaxChar = 25;

            LstState.Visibility = Visibility.Visible;
            LstState.Items.Clear();

            TxtState.BoxType = Presentation.Controls.QuaraNex.BoxTypes.LISTBOX;
            TxtState.MaxChar = 50;
            TxtState.MaxElmt = 5;
            // Same order as the payer category: the list is bound to vm.StateList before
            // UpdateListBox links it to TxtState.
            LstState.ItemsSource = vm.StateList;
            TxtState.UpdateListBox(LstState);
            TxtState.ShowListAtStartup = true;

            TxtPinCode.BoxType = Presentation.Controls.QuaraNex.BoxTypes.Text;
            TxtPinCode.MaxChar = 10;

            TxtSTDCode.BoxType = Presentation.Controls.QuaraNex.BoxTypes.Text;
            TxtSTDCode.MaxChar = 10;

            TxtTelNo.BoxType = Presentation.Controls.QuaraNex.BoxTypes.Text;
            TxtTelNo.MaxChar = 40;

            TxtAlternateSTDCode.BoxType = Presentation.Controls.QuaraNex.BoxTypes.Text;
            TxtAlternateSTDCode.MaxChar = 10;

            TxtAlternateTelNo.BoxType = Presentation.Controls.QuaraNex.BoxTypes.Text;
            TxtAlternateTelNo.MaxChar = 40;

            TxtEmail.BoxType = Presentation.Controls.QuaraNex.BoxTypes.Text;
            TxtEmail.MaxChar = 40;
            TxtEmail.MakeTextAllSmall = true;

            TxtAlternateEmail.BoxType = Presentation.Controls.QuaraNex.BoxTypes.Text;
            TxtAlternateEmail.MaxChar = 40;
            TxtAlternateEmail.MakeTextAllSmall = true;
        }

        private void TxtPayerCategory_GotFocus(object sender, RoutedEventArgs e)
        {
        }

        private void TxtPayerCategory_LostFocus(object sender, RoutedEventArgs e)
        {
        }

        private void TxtState_GotFocus(object sender, RoutedEventArgs e)
        {
        }

        private void TxtState_LostFocus(object sender, RoutedEventArgs e)
        {
        }

        private void TxtPayerCategory_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                // Enter opens the list only when its popup is missing or closed, and is then
                // marked handled so it goes no further; with the popup open, Enter stays unhandled
                // for the open list to process.
                if (PopPayerCategory is null || !PopPayerCategory.IsOpen)
                {
                    TxtPayerCategory.ShowList(false);
                    e.Handled = true;
                }
            }
        }

        private void TxtState_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                // Mirrors the payer-category handler, using PopState and TxtState.
                if (PopState is null || !PopState.IsOpen)
                {
                    TxtState.ShowList(false);
                    e.Handled = true;
                }
            }
        }



        private void Page_KeyDown(object sender, KeyEventArgs e)
        {
            // While the view model reports an open popup, Esc and unmodified F2 are consumed here
            // and never reach the back-navigation check below; any other key falls through and,
            // not being Esc, does nothing.
            if (vm.IsPopupOpen)
            {
                // Handle Esc/F2 while the popup is open
                if (e.Key == Key.Escape)
                {
                    vm.ClosePopup();
                    e.Handled = true;
                    // Returning here keeps the same Esc from also navigating the page back.
                    return;
                }

                if (e.Key == Key.F2 && Keyboard.Modifiers == ModifierKeys.None)
                {
                    // F2 is re-raised on the page inside PopupFrame with the original device,
                    // source and timestamp. It goes first as a tunnelling PreviewKeyDown and then,
                    // only if that stayed unhandled, as KeyDown, matching WPF's
                    // preview-then-bubble order.
                    if (PopupFrame.Content is Page p)
                    {
                        var kd1 = new KeyEventArgs(e.KeyboardDevice,
                                                   e.InputSource,
                                                   e.Timestamp,
                                                   Key.F2)
                        { RoutedEvent = Keyboard.PreviewKeyDownEvent };

                        p.RaiseEvent(kd1);          // preview – page can set kd1.Handled = true

                        if (!kd1.Handled)
                        {
                            var kd2 = new KeyEventArgs(e.KeyboardDevice,
                                                       e.InputSource,
                                                       e.Timestamp,
                                                       Key.F2)
                            { RoutedEvent = Keyboard.KeyDownEvent };

                            p.RaiseEvent(kd2);      // bubble – usual key handling
                        }
                    }

                    // Marked handled whether or not the popup holds a Page, so this page never
                    // acts on F2 while a popup is open.
                    e.Handled = true;
                    return;
                }
            }

            // Esc goes back only when no popup is open
            if (e.Key == Key.Escape && this.NavigationService != null && this.NavigationService.CanGoBack)
            {
                // CanGoBack guards the case where this page is the first entry in the hosting
                // frame's journal.
                this.NavigationService.GoBack();
                e.Handled = true;
            }
        }

        private void BtnClosePopup_Click(object sender, RoutedEventArgs e)
        {
            // Closes the popup through the view model, the same call Esc makes in Page_KeyDown.
            vm?.ClosePopup();
        }
    }
}
