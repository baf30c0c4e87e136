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

        public frmTDSPersonDetailsViewModel ViewModel { get; }

        /// <summary>
        /// Builds its own view model; the other constructor takes one from the caller.
        /// </summary>
        public frmTDSPersonDetails()
            : this(new frmTDSPersonDetailsViewModel())
        {
        }

        public frmTDSPersonDetails(frmTDSPersonDetailsViewModel vm)
        {
            InitializeComponent();

            ThemeManager.Attach(this);
            ThemeManager.Attach(PopStateCard);
            ThemeManager.Attach(LstState);

            // ViewModel must be set before initializeControls, which reads ViewModel.StateList.
            ViewModel = vm;
            DataContext = ViewModel;
            initializeControls();

            // Field names must match the strings the view model raises; any other name is ignored.
            // Focus is queued on the dispatcher, so it moves only after the current handler
            // returns.
            ViewModel.FocusRequested += (s, fieldName) =>
            {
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

            // PreviewKeyDown tunnels, so F2 is seen here before the focused box gets it. The
            // command runs only when CanExecute allows, and the key is marked handled only then.
            PreviewKeyDown += (s, e) =>
            {
                if (e.Key == Key.F2 &&
                    vm?.OkCommand?.CanExecute(null) == true)
                {
                    vm.OkCommand.Execute(null);
                    e.Handled = true;
                }
            };
        }
        #endregion

        #region Initialize Controls
        private void initializeControls()
        {
            //--- Business Details ---
            TxtName.BoxType = KeyBoardType.SmallAlpha;
            TxtName.MaxChar = 40;
            TxtSonOf.BoxType = KeyBoardType.SmallAlpha;
            TxtSonOf.MaxChar = 40;
            TxtDesignation.BoxType = KeyBoardType.SmallAlpha;
            TxtDesignation.MaxChar = 20;
            TxtPAN.BoxType = KeyBoardType.SmallAlpha;
            TxtPAN.MaxChar = 20;
            // PAN entry is forced to upper case.
            TxtPAN.MakeTextAllCaps = true;

            //--- Address Information ---
            TxtFlatNo.BoxType = KeyBoardType.SmallAlpha;
            TxtFlatNo.MaxChar = 25;
            TxtPremisesBuilding.BoxType = KeyBoardType.SmallAlpha;
            TxtPremisesBuilding.MaxChar = 25;
            TxtRoadStreetLane.BoxType = KeyBoardType.SmallAlpha;
            TxtRoadStreetLane.MaxChar = 25;
            TxtAreaLocation.BoxType = KeyBoardType.SmallAlpha;
            TxtAreaLocation.MaxChar = 25;
            TxtTownCityDistrict.BoxType = KeyBoardType.SmallAlpha;
            TxtTownCityDistrict.MaxChar = 25;
            LstState.Visibility = Visibility.Visible;
            // WPF throws if Items is non-empty when ItemsSource is set, so the list is cleared
            // first.
            LstState.Items.Clear();
            TxtState.BoxType = KeyBoardType.CustomAlpha;
            TxtState.MaxChar = 50;
            TxtState.MaxElmt = 5;
            LstState.ItemsSource = ViewModel.StateList;
            TxtState.UpdateListBox(LstState);
            TxtState.ShowListAtStartup = true;
            TxtPinCode.BoxType = KeyBoardType.SmallAlpha;
            TxtPinCode.MaxChar = 10;
            TxtSTDCode.BoxType = KeyBoardType.SmallAlpha;
            TxtSTDCode.MaxChar = 10;
            TxtTelNo.BoxType = KeyBoardType.SmallAlpha;
            TxtTelNo.MaxChar = 40;
            TxtMobileNo.BoxType = KeyBoardType.SmallAlpha;
            TxtMobileNo.MaxChar = 40;
            TxtAlternateSTDCode.BoxType = KeyBoardType.SmallAlpha;
            TxtAlternateSTDCode.MaxChar = 10;
            TxtAlternateTelNo.BoxType = KeyBoardType.SmallAlpha;
            TxtAlternateTelNo.MaxChar = 40;
            TxtEmail.BoxType = KeyBoardType.SmallAlpha;
            TxtEmail.MaxChar = 40;
            // Both email fields are forced to lower case.
            TxtEmail.MakeTextAllSmall = true;
            TxtAlternateEmail.BoxType = KeyBoardType.SmallAlpha;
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
