/*
 * Code-behind for the soft-lock registration form. initializeControls sets up the GSTIN, company,
 * pincode and city boxes, and binds the country and state pop-up lists to the view model's
 * CountryList and StateList. Focusing the country or state box opens its pop-up. Losing focus
 * closes it unless focus moved into the list. Picking an item copies its text to both the box and
 * the view model, then closes the pop-up. Once loaded, focus starts in the GSTIN box.
 */
using System;
using Presentation.Controls;
using Presentation.ViewModels;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Presentation.Views
{
    /// <summary>
    /// Interaction logic for frmSoftLockReg.xaml
    /// </summary>
    public partial class frmSoftLockReg : Page
    {
        private frmSoftLockRegViewModel vm;

        public frmSoftLockReg()
        {
            InitializeComponent();
            this.DataContext = new frmSoftLockRegViewModel();
            vm = (frmSoftLockRegViewModel)this.DataContext;

            // Runs after DataContext is set, because the list boxes read vm.CountryList and
            // vm.StateList.
            initializeControls();


            this.Loaded += (s, e) => 
            {
                this.Dispatcher.BeginInvoke(
                    new Action(() => { TxtGstin.Focus(); }),
                    System.Windows.Threading.DispatcherPriority.Input);
            };
        }
        private void initializeControls()
        {
            TxtGstin.BoxType = Presentation.Controls.QuaraNex.InputBoxType.Text;
            // GSTIN input filtering is done by the shared helper; no MaxChar is set here.
            Helpers.CommonFunctions.AttachGSTINInputFilter(TxtGstin);

            TxtCompanyName.BoxType = Presentation.Controls.QuaraNex.InputBoxType.Text;
            TxtCompanyName.MaxChar = 100;

            // Pincode gets only a length limit here; typed characters are restricted to digits by
            // TxtPincode_MyPreviewTextInput.
            TxtPincode.MaxChar = 10;

            LstCountry.Visibility = Visibility.Visible;
            // WPF forbids setting ItemsSource while Items holds entries, so the list is cleared
            // first.
            LstCountry.Items.Clear();
            TxtCountry.BoxType = Presentation.Controls.QuaraNex.InputBoxType.ListBox;
            TxtCountry.MaxChar = 50;
            TxtCountry.MaxElmt = 10;
            LstCountry.ItemsSource = vm.CountryList;
            // The box is linked to the list only after the list's ItemsSource is assigned.
            TxtCountry.UpdateListBox(LstCountry);
            TxtCountry.ShowListAtStartup = true;

            LstState.Visibility = Visibility.Visible;
            LstState.Items.Clear();
            TxtState.BoxType = Presentation.Controls.QuaraNex.InputBoxType.ListBox;
            TxtState.MaxChar = 50;
            TxtState.MaxElmt = 10;
            LstState.ItemsSource = vm.StateList;
            TxtState.UpdateListBox(LstState);
            TxtState.ShowListAtStartup = true;

            TxtCity.BoxType = Presentation.Controls.QuaraNex.InputBoxType.Text;
            TxtCity.MaxChar = 50;
        }

        private void TxtCountry_GotFocus(object sender, RoutedEventArgs e)
        {
            PopupCountry.IsOpen = true;
        }
        private void TxtCountry_LostFocus(object sender, RoutedEventArgs e)
        {
            // Deferred at Background priority because LostFocus fires before the list gets focus;
            // checking afterwards keeps the pop-up open when the user moves into the list.
            this.Dispatcher.BeginInvoke(
               new Action(() =>
               {
                   if (!LstCountry.IsKeyboardFocusWithin)
                       PopupCountry.IsOpen = false;
               }),
               System.Windows.Threading.DispatcherPriority.Background);
        }
        private void LstCountry_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectionChanged also fires when the selection is cleared, which is why a null item
            // is ignored.
            if (LstCountry.SelectedItem != null)
            {
                TxtCountry.Text = LstCountry.SelectedItem.ToString();
                PopupCountry.IsOpen = false;
                // The item's ToString text is what the view model stores, so list items must
                // render as the wanted country name.
                vm.Country = LstCountry.SelectedItem.ToString();
            }
        }


        private void TxtState_GotFocus(object sender, RoutedEventArgs e)
        {
            PopupState.IsOpen = true;
        }
        private void TxtState_LostFocus(object sender, RoutedEventArgs e)
        {
            this.Dispatcher.BeginInvoke(
              new Action(() =>
              {
                  // Same deferral as for country: the state pop-up closes only if focus did not
                  // land in LstState.
                  if (!LstState.IsKeyboardFocusWithin)
                      PopupState.IsOpen = false;
              }),
              System.Windows.Threading.DispatcherPriority.Background);
        }
        private void LstState_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (LstState.SelectedItem != null)
            {
                TxtState.Text = LstState.SelectedItem.ToString();
                PopupState.IsOpen = false;
                // As with country, the view model stores the selected item's string form.
                vm.State = LstState.SelectedItem.ToString();
            }
        }


        private void TxtPincode_MyPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Only the first character of the composed text is tested. For example, '5' passes and
            // 'a' is dropped, since Handled cancels that whole input.
            if(!char.IsDigit(e.Text[0]))
            {
                e.Handled = true;
            }
        }
    }
}
