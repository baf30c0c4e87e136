/*
 * Page for entering a person's name, designation, PAN, address and contact details, with a State
 * pick list. Its view model is either created fresh or passed in by the caller, becomes the data
 * context, and supplies StateList for the list. The view model steers focus through its
 * FocusRequested event by naming a field that the page then focuses, and F2 runs the view model's
 * OkCommand when it can execute. Input boxes get their types and character limits in
 * initializeControls.
 */
using Presentation.Controls;
using Presentation.Helpers;
using Presentation.Services;
using Presentation.ViewModels;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace Presentation.Views
{
    public partial class frmTDSPersonDetails : Page
    {
        #region Declarations

        /// <summary>
        /// Exposed so the caller can reach the view model, including one it passed in.
        /// </summary>
        public frmTDSPersonDetailsViewModel ViewModel { get; }

        public frmTDSPersonDetails()
            : this(new frmTDSPersonDetailsViewModel())
        {
        }

        /// <summary>
        /// Order matters here: theme attachment and initializeControls need the named elements
        /// created by InitializeComponent, and the StateList binding needs ViewModel already set.
        /// </summary>
        public frmTDSPersonDetails(frmTDSPersonDetailsViewModel vm)
        {
            InitializeComponent();

            ThemeManager.Attach(this);
            ThemeManager.Attach(PopStateCard);
            ThemeManager.Attach(LstState);

            ViewModel = vm;
            DataContext = ViewModel;
            initializeControls();

            // Subscribed after initializeControls; field names other than the six handled below
            // are ignored.
            ViewModel.FocusRequested += (s, fieldName) =>
            {
                // Queued at Input priority so focus moves only after the code that raised the
                // event, such as a running command, has finished.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    switch (fieldName)
                    {
                        case "Name":
                            TxtName.Focus();
                            break;
                        case "Designation":
                            TxtDesignation.Focus();
                            break;
                        case "PAN":
                            TxtPAN.Focus();
                            break;
                        case "Email":
                            TxtEmail.Focus();
                            break;
                        case "MobileNo":
                            TxtMobileNo.Focus();
                            break;
                        case "AlternateEmail":
                            TxtAlternateEmail.Focus(); 
                            break;
                    }
                }), DispatcherPriority.Input);
            };

            PreviewKeyDown += (s, e) =>
            {
                // Through the null-conditional chain, a missing view model or command, or a
                // command that cannot run, lets F2 pass on unhandled.
                if (e.Key == Key.F2 &&
                    vm?.OkCommand?.CanExecute(null) == true)
                {
                    vm.OkCommand.Execute(null);
                    // Marks F2 handled so controls inside the page, which would receive the key
                    // after this tunnelling event, do not also act on it.
                    e.Handled = true;
                }
            };
        }
        #endregion

        #region Initialize Controls
        private void initializeControls()
        {
            //--- Business Details ---
            TxtName.BoxType = Presentation.Controls.QuaraNex.InputBoxType.Text;
            TxtName.MaxChar = 40;
            TxtSonOf.BoxType = Presentation.Controls.QuaraNex.InputBoxType.Text;
            TxtSonOf.MaxChar = 40;
            TxtDesignation.BoxType = Presentation.Controls.QuaraNex.InputBoxType.Text;
            TxtDesignation.MaxChar = 20;
            TxtPAN.BoxType = Presentation.Controls.QuaraNex.InputBoxType.Text;
            TxtPAN.MaxChar = 20;
            TxtPAN.MakeTextAllCaps = true;

            //--- Address Information ---
            TxtFlatNo.BoxType = Presentation.Controls.QuaraNex.InputBoxType.Text;
            TxtFlatNo.MaxChar = 25;
            TxtPremisesBuilding.BoxType = Presentation.Controls.QuaraNex.InputBoxType.Text;
            TxtPremisesBuilding.MaxChar = 25;
            TxtRoadStreetLane.BoxType = Presentation.Controls.QuaraNex.InputBoxType.Text;
            TxtRoadStreetLane.MaxChar = 25;
            TxtAreaLocation.BoxType = Presentation.Controls.QuaraNex.InputBoxType.Text;
            TxtAreaLocation.MaxChar = 25;
            TxtTownCityDistrict.BoxType = Presentation.Controls.QuaraNex.InputBoxType.Text;
            TxtTownCityDistrict.MaxChar = 25;
            LstState.Visibility = Visibility.Visible;
            // Items must be empty before ItemsSource is set, which WPF otherwise refuses.
            LstState.Items.Clear();
            TxtState.BoxType = Presentation.Controls.QuaraNex.InputBoxType.ListBox;
            TxtState.MaxChar = 50;
            TxtState.MaxElmt = 5;
            LstState.ItemsSource = ViewModel.StateList;
            TxtState.UpdateListBox(LstState);
            TxtState.ShowListAtStartup = true;
            TxtPinCode.BoxType = Presentation.Controls.QuaraNex.InputBoxType.Text;
            TxtPinCode.MaxChar = 10;
            TxtSTDCode.BoxType = Presentation.Controls.QuaraNex.InputBoxType.Text;
            TxtSTDCode.MaxChar = 10;
            TxtTelNo.BoxType = Presentation.Controls.QuaraNex.InputBoxType.Text;
            TxtTelNo.MaxChar = 40;
            TxtMobileNo.BoxType = Presentation.Controls.QuaraNex.InputBoxType.Text;
            TxtMobileNo.MaxChar = 40;
            TxtAlternateSTDCode.BoxType = Presentation.Controls.QuaraNex.InputBoxType.Text;
            TxtAlternateSTDCode.MaxChar = 10;
            TxtAlternateTelNo.BoxType = Presentation.Controls.QuaraNex.InputBoxType.Text;
            TxtAlternateTelNo.MaxChar = 40;
            TxtEmail.BoxType = Presentation.Controls.QuaraNex.InputBoxType.Text;
            TxtEmail.MaxChar = 40;
            TxtEmail.MakeTextAllSmall = true;
            TxtAlternateEmail.BoxType = Presentation.Controls.QuaraNex.InputBoxType.Text;
            TxtAlternateEmail.MaxChar = 40;
            TxtAlternateEmail.MakeTextAllSmall = true;
        }
        #endregion

        #region Control Events
        private void TxtState_GotFocus(object sender, RoutedEventArgs e)
        {

        }

        private void TxtState_LostFocus(object sender, RoutedEventArgs e)
        {

        }
        #endregion
    }
}
