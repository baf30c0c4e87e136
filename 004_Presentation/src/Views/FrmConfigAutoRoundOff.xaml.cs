/*
 * Edits the automatic round-off settings of a voucher configuration: the round-off mode, an upper
 * and a lower bill sundry account, and a nearest-to rounding value, all held in
 * FrmConfigAutoRoundOffViewModel. The constructor creates the view model before
 * initializeControls, which fills the mode list from it and writes the defaults "Automatic",
 * "Rounded Off (+)" and "Rounded Off (-)" into both the controls and the view model. MyTextChanged
 * handlers copy each edited box back into its view-model property, and a mode change also updates
 * which bill sundry boxes are visible. The parent page calls SetData to load stored values. F2
 * runs OK, and Escape looks up the visual tree for an enclosing configuration page with an open
 * popup and closes it.
 */
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Presentation.Services;
using Presentation.ViewModels;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Presentation.Views
{
    public partial class FrmConfigAutoRoundOff : Page
    {
        /// <summary>
        /// Set once in the constructor and never replaced, so the null checks in the handlers below
        /// only matter if the field is cleared.
        /// </summary>
        private FrmConfigAutoRoundOffViewModel vm;

        public FrmConfigAutoRoundOff()
        {
            this.InitializeComponent();

            Presentation.Services.ThemeManager.Attach(this);

            // Must come before initializeControls, which reads vm.RoundOffModeList and writes
            // defaults into vm.
            vm = new FrmConfigAutoRoundOffViewModel();
            this.DataContext = vm;

            // Make page focusable to receive keyboard events
            this.Focusable = true;

            // Add PreviewKeyDown handler for F2 and Escape
            this.PreviewKeyDown += Page_PreviewKeyDown;

            initializeControls();

            // Focus on first control when page loads
            this.Loaded += (s, e) =>
            {
                // Input priority runs after the page is loaded. If the mode box is hidden, the
                // page itself takes keyboard focus so its PreviewKeyDown handler can still receive
                // F2 and Escape.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (TxtRoundOffMode.IsVisible)
                    {
                        TxtRoundOffMode.Focus();
                    }
                    else
                    {
                        this.Focus();
                        System.Windows.Input.Keyboard.Focus(this);
                    }
                }), System.Windows.Threading.DispatcherPriority.Input);
            };
        }

        private void Page_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // F2 - Trigger OK button
            if (e.Key == Key.F2)
            {
                // Any modifier combination is accepted with F2. The key is marked handled only
                // when OK actually runs; otherwise it passes through.
                if (vm?.OkCommand?.CanExecute(null) == true)
                {
                    vm.OkCommand.Execute(null);
                    e.Handled = true;
                }
                return;
            }

            // Escape - Close the parent's popup
            if (e.Key == Key.Escape)
            {
                // Walks parents until it reaches the first enclosing Page whose view model has an
                // open popup; pages that do not match are skipped. If none is found, Escape is
                // left unhandled.
                DependencyObject ancestor = System.Windows.Media.VisualTreeHelper.GetParent(this);
                while (ancestor != null)
                {
                    if (ancestor is Page ancestorPage)
                    {
                        if (ancestorPage.DataContext is FrmVchConfigChildViewModel childVm &&
                            childVm.IsPopupOpen)
                        {
                            // The flag stays set while the popup closes and any focus changes that
                            // follow are processed, and is cleared only once the dispatcher
                            // reaches ContextIdle.
                            Presentation.Services.NavigationService.Instance.SuppressFieldValidation = true;
                            this.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                Presentation.Services.NavigationService.Instance.SuppressFieldValidation = false;
                            }), System.Windows.Threading.DispatcherPriority.ContextIdle);
                            
                            childVm.ClosePopup();
                            e.Handled = true;
                            return;
                        }
                    }
                    
                    ancestor = System.Windows.Media.VisualTreeHelper.GetParent(ancestor);
                }
            }
        }

        /// <summary>
        /// The round-off mode is set up first because its default sets the visibility of both bill
        /// sundry controls.
        /// </summary>
        private void initializeControls()
        {
            initializeRoundOffMode();

            // Initialize Bill Sundry Upper
            initializeBillSundryUpper();

            // Initialize Bill Sundry Lower
            initializeBillSundryLower();

            // Initialize Rounding Off Nearest
            initializeRoundingOffNearest();
        }

        private void initializeRoundOffMode()
        {
            // Round Off Mode list
            LstRoundOffMode.Visibility = Visibility.Visible;
            // Items must be empty before ItemsSource is assigned, or WPF throws
            // InvalidOperationException.
            LstRoundOffMode.Items.Clear();
            TxtRoundOffMode.BoxType = 4;
            TxtRoundOffMode.MaxElmt = 3;
            LstRoundOffMode.ItemsSource = vm.RoundOffModeList;
            TxtRoundOffMode.UpdateListBox(LstRoundOffMode);
            TxtRoundOffMode.ShowListAtStartup = true;

            // Initialize visibility of Bill Sundry controls based on round off mode
            TxtRoundOffMode.MyTextChanged += (s, e) => {
                if (vm != null)
                {
                    vm.RoundOffMode = TxtRoundOffMode.Text;
                    UpdateBillSundryVisibility(TxtRoundOffMode.Text);
                }
            };
            TxtRoundOffMode.Text = "Automatic";
            vm.RoundOffMode = "Automatic";
            UpdateBillSundryVisibility("Automatic");
        }

        private void TxtRoundOffMode_GotFocus(object sender, RoutedEventArgs e)
        {
        }

        private void TxtRoundOffMode_LostFocus(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Matching is exact and case-sensitive. For example, "Always Lower" still shows only the
        /// upper box, relabelled "Bill Sundry", and any other text, including an empty string,
        /// shows both boxes.
        /// </summary>
        private void UpdateBillSundryVisibility(string roundOffMode)
        {
            if (roundOffMode == "Automatic")
            {
                // Automatic - show both
                lblBillSundryUpr.Text = "Bill Sundry ( Upper )";
                lblBillSundryUpr.Visibility = Visibility.Visible;
                TxtBillSundryUpper.Visibility = Visibility.Visible;
                lblBillSundryLwr.Visibility = Visibility.Visible;
                TxtBillSundryLower.Visibility = Visibility.Visible;
            }
            else if (roundOffMode == "Always Upper" || roundOffMode == "Always Lower")
            {
                // Always Upper or Always Lower - show only Upper, hide Lower
                lblBillSundryUpr.Text = "Bill Sundry";
                lblBillSundryUpr.Visibility = Visibility.Visible;
                TxtBillSundryUpper.Visibility = Visibility.Visible;
                lblBillSundryLwr.Visibility = Visibility.Collapsed;
                TxtBillSundryLower.Visibility = Visibility.Collapsed;
            }
            else
            {
                // Default: show both
                lblBillSundryUpr.Text = "Bill Sundry ( Upper )";
                lblBillSundryUpr.Visibility = Visibility.Visible;
                TxtBillSundryUpper.Visibility = Visibility.Visible;
                lblBillSundryLwr.Visibility = Visibility.Visible;
                TxtBillSundryLower.Visibility = Visibility.Visible;
            }
        }

        private void initializeBillSundryUpper()
        {
            // Bill Sundry (Upper) ComboBox
            LstBillSundryUpper.Visibility = Visibility.Visible;
            LstBillSundryUpper.Items.Clear();
            TxtBillSundryUpper.BoxType = 5;
            TxtBillSundryUpper.MaxChar = 40;
            TxtBillSundryUpper.MaxElmt = 10;
            TxtBillSundryUpper.ShowListAtStartup = true;

            TxtBillSundryUpper.MasterType = MasterConstants.BS_MAST;
            // The same browse settings, list size 10 and RecType 9, are used for both bill sundry
            // boxes, so both offer the same set of masters.
            CBrHelp1 cBrHelp1 = new CBrHelp1();
            cBrHelp1.MaxElmt = 10;
            cBrHelp1.ShowAllMasters = false;
            cBrHelp1.RecType = 9;
            TxtBillSundryUpper.UpdateBrowse(cBrHelp1);
            TxtBillSundryUpper.UpdateListBox(LstBillSundryUpper);

            // Set initial value
            TxtBillSundryUpper.MyTextChanged += (s, e) => {
                if (vm != null)
                {
                    vm.BillSundryUpper = TxtBillSundryUpper.Text;
                }
            };
            // Default shown until SetData supplies a stored account; the view model is given the
            // same value in case the text change does not reach it.
            TxtBillSundryUpper.Text = "Rounded Off (+)";
            if (vm != null)
            {
                vm.BillSundryUpper = "Rounded Off (+)";
            }

            // Only clears the local variable; UpdateBrowse has already received the object.
            cBrHelp1 = null;
        }

        private void TxtBillSundryUpper_GotFocus(object sender, RoutedEventArgs e)
        {
        }

        private void TxtBillSundryUpper_LostFocus(object sender, RoutedEventArgs e)
        {
        }

        private void initializeBillSundryLower()
        {
            // Bill Sundry (Lower) ComboBox
            LstBillSundryLower.Visibility = Visibility.Visible;
            LstBillSundryLower.Items.Clear();
            TxtBillSundryLower.BoxType = 5;
            TxtBillSundryLower.MaxChar = 40;
            TxtBillSundryLower.MaxElmt = 10;
            TxtBillSundryLower.ShowListAtStartup = true;

            TxtBillSundryLower.MasterType = MasterConstants.BS_MAST;
            CBrHelp1 cBrHelp1 = new CBrHelp1();
            cBrHelp1.MaxElmt = 10;
            cBrHelp1.ShowAllMasters = false;
            cBrHelp1.RecType = 9;
            TxtBillSundryLower.UpdateBrowse(cBrHelp1);
            TxtBillSundryLower.UpdateListBox(LstBillSundryLower);

            // Set initial value
            TxtBillSundryLower.MyTextChanged += (s, e) => {
                if (vm != null)
                {
                    vm.BillSundryLower = TxtBillSundryLower.Text;
                }
            };
            // Default for the lower box, mirroring the upper box with "Rounded Off (-)".
            TxtBillSundryLower.Text = "Rounded Off (-)";
            if (vm != null)
            {
                vm.BillSundryLower = "Rounded Off (-)";
            }

            cBrHelp1 = null;
        }

        private void TxtBillSundryLower_GotFocus(object sender, RoutedEventArgs e)
        {
        }

        private void TxtBillSundryLower_LostFocus(object sender, RoutedEventArgs e)
        {
        }

        private void initializeRoundingOffNearest()
        {
            TxtRoundingOffNearest.BoxType = 1; // Integer type
            // Three characters allow values up to 999; the lost-focus check narrows that to the
            // range the form accepts.
            TxtRoundingOffNearest.MaxChar = 3;
        }

        // Method to be called from the parent page when data needs to be set
        public void SetData(VchConfigDTO dto, long vsCode, string currencySymbol)
        {
            // Without a view model the call does nothing and the controls keep their defaults.
            if (vm == null) return;

            // The view model is loaded first, and the controls are then filled from it, so they
            // show the stored values rather than the startup defaults.
            vm.SetData(dto, vsCode, currencySymbol); // Set all values at once

            // Explicitly update UI controls
            TxtRoundOffMode.Text = vm.RoundOffMode ?? "Automatic";
            // A null stored mode falls back to "Automatic" for both the text and the visibility,
            // keeping the two in step.
            UpdateBillSundryVisibility(vm.RoundOffMode ?? "Automatic");

            // Update BillSundry controls - use VM values if available, otherwise use defaults
            if (!string.IsNullOrEmpty(vm.BillSundryUpper))
            {
                TxtBillSundryUpper.Text = vm.BillSundryUpper;
            }
            if (!string.IsNullOrEmpty(vm.BillSundryLower))
            {
                TxtBillSundryLower.Text = vm.BillSundryLower;
            }

            // Update Rounding Off Nearest
            TxtRoundingOffNearest.Text = vm.RoundingOffNearest ?? "1";
        }

        // Validation for Rounding Off Nearest
        private void TxtRoundingOffNearest_LostFocus(object sender, RoutedEventArgs e)
        {
            // Reads the view-model value, not the box text. Blank or non-integer input is left as
            // it is. For example, 150 or 0 shows a message and resets the value to "1", while 25
            // is kept.
            if (!string.IsNullOrWhiteSpace(vm.RoundingOffNearest) && int.TryParse(vm.RoundingOffNearest, out int value))
            {
                if (value > 100)
                {
                    Presentation.Services.PopupService.Instance.FieldInvalidMsg("Round off nearest-to value cannot be greater than 100.", "Invalid Data !");
                    vm.RoundingOffNearest = "1";
                }
                else if (value == 0)
                {
                    Presentation.Services.PopupService.Instance.FieldInvalidMsg("Round off nearest-to value cannot be 0.", "Invalid Data !");
                    vm.RoundingOffNearest = "1";
                }
            }
        }
    }
}
