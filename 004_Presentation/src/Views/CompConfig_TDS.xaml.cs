/*
 * Sets up a page for entering TDS company details: text boxes for TAN, TRACES login, TDS circle
 * and address, plus three pick lists whose items come from the view model. The constructor builds
 * the view model, binds it as DataContext, applies per-box settings and hooks keyboard handling.
 * Each list's selection handler copies the chosen item into its text box and closes that list's
 * popup. Esc steps back through navigation history, or closes the hosting window when there is
 * none.
 */
using Controller.DTOs;
using Presentation.Models;
using Presentation.Services;
using Presentation.ViewModels;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Navigation;

namespace Presentation.Views
{
    /// <summary>
    /// Interaction logic for CompConfig_TDS.xaml
    /// </summary>
    public partial class CompConfig_TDS : Page
    {
        private CompConfig_TDSViewModel _viewModel;
        /// <summary>
        /// InitializeComponent must run first because initializeControls touches the named
        /// controls, and the view model must exist before initializeControls reads its lists.
        /// </summary>
        public CompConfig_TDS()
        {
            InitializeComponent();
            _viewModel = new CompConfig_TDSViewModel();
            this.DataContext = _viewModel;
            initializeControls(_viewModel);
            wireEvents();
        }
        private void wireEvents()
        {
            this.PreviewKeyDown += page_PreviewKeyDown;
        }

        /// <summary>
        /// Runs as a preview (tunnelling) handler on the page, so it sees Esc before the focused
        /// child control does.
        /// </summary>
        private void page_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // --- ESC goes back, or closes the window ---
            if (e.Key == Key.Escape)
            {
                // GetNavigationService returns null when the page is not inside a navigation host
                // such as a Frame or NavigationWindow, which sends control to the window-close
                // branch.
                var nav = System.Windows.Navigation.NavigationService.GetNavigationService(this);

                // --- If hosted with navigation history ---
                if (nav != null && nav.CanGoBack)
                {
                    nav.GoBack();
                }
                else
                {
                    // --- Standalone desktop window (fallback only) ---
                    var window = Window.GetWindow(this);
                    window?.Close();
                }

                // Marking the key handled stops the focused control from also reacting to the same
                // Esc press.
                e.Handled = true;
            }




        }

        /// <summary>
        /// Sets per-box BoxType and MaxChar values and attaches each pick list to its view model
        /// collection; TxtTan, for example, gets a 10-character limit.
        /// </summary>
        private void initializeControls(CompConfig_TDSViewModel vm)
        {
            TxtTan.BoxType = 4;
                TxtTan.MaxChar = 10;

                TxtTracesUsername.BoxType = 4;
                TxtTracesUsername.MaxChar = 50;

                TxtTracesPassword.BoxType = 4;
                TxtTracesPassword.MaxChar = 50;

                TxtTdsCircle.BoxType = 4;
                TxtTdsCircle.MaxChar = 50;

                // WPF throws if ItemsSource is set while Items still holds entries added directly,
                // so each list is emptied before it is bound.
                LstDataEntryMode.Items.Clear();
                LstDataEntryMode.ItemsSource = vm.dataEntryModeList;

                LstDeductorCategory.Items.Clear();
                LstDeductorCategory.ItemsSource = vm.deductorCategoryList;

                LstState.Items.Clear();
                LstState.ItemsSource = vm.stateList;
            
           
                // --- Address ---
                TxtFlatNo.BoxType = 4; 
                TxtFlatNo.MaxChar = 50;

                TxtPremiseBuilding.BoxType = 4; 
                TxtPremiseBuilding.MaxChar = 100;

                TxtRoadStreetLane.BoxType = 4; 
                TxtRoadStreetLane.MaxChar = 100;

                TxtAreaLocation.BoxType = 4; 
                TxtAreaLocation.MaxChar = 100;

                TxtTownCityDistrict.BoxType = 4; 
                TxtTownCityDistrict.MaxChar = 100;
            
                // TxtPincode gets only a length limit here and no BoxType; its digit filter comes
                // from TxtPincode_MyPreviewTextInput.
                TxtPincode.MaxChar = 6;

                TxtStdCode.BoxType = 1;
                TxtStdCode.MaxChar = 6;

                TxtTelNo.BoxType = 4; 
                TxtTelNo.MaxChar = 15;

                TxtEmail.BoxType = 4; 
                TxtEmail.MaxChar = 100;

        }


        private void TxtDataEntryMode_GotFocus(object sender, RoutedEventArgs e)
        {
        }

        private void TxtDataEntryMode_LostFocus(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Selection can become null when the list is cleared or rebound, so text is copied only
        /// for a real item; the item's ToString() is what the user sees in the box.
        /// </summary>
        private void LstDataEntryMode_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (LstDataEntryMode.SelectedItem != null)
            {
                TxtDataEntryMode.Text = LstDataEntryMode.SelectedItem.ToString();
                PopupDataEntryMode.IsOpen = false;
            }
        }
        private void TxtDeductorCategory_GotFocus(object sender, RoutedEventArgs e)
        {
        }

        private void TxtDeductorCategory_LostFocus(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Works like the data-entry-mode handler, writing into TxtDeductorCategory and closing its
        /// popup.
        /// </summary>
        private void LstDeductorCategory_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (LstDeductorCategory.SelectedItem != null)
            {
                TxtDeductorCategory.Text = LstDeductorCategory.SelectedItem.ToString();
                PopupDeductorCategory.IsOpen = false;
            }
        }
        private void TxtState_GotFocus(object sender, RoutedEventArgs e) { }
        private void TxtState_LostFocus(object sender, RoutedEventArgs e) { }
        /// <summary>
        /// Works like the data-entry-mode handler, writing into TxtState and closing its popup.
        /// </summary>
        private void LstState_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (LstState.SelectedItem != null)
            {
                TxtState.Text = LstState.SelectedItem.ToString();
                PopupState.IsOpen = false;
            }
        }
        /// <summary>
        /// Checks the first character of each text input event and marks a non-digit as handled, so
        /// it never reaches the box.
        /// </summary>
        private void TxtPincode_MyPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Only allow digits
            if (!char.IsDigit(e.Text[0]))
                e.Handled = true;
        }

    }
}
