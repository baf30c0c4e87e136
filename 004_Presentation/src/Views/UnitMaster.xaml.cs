/*
 * Unit master entry page that checks create or view rights, then binds a UnitMasterViewModel and
 * sets up QuaraNex boxes for the name, alias, print name and three UQC pick lists. The name and
 * alias ValidateEntry handlers let focus leave without checks during a mouse press over the top
 * bar, side bar or window buttons, or right after Shift+Tab or a Backspace in an empty box.
 * Otherwise they ask the view model. Focus requests from the view model are routed to the matching
 * box, the UQC popups close on outside clicks or Escape, and page keys drive quit, paging, copy
 * and delete.
 */
using Domain.Users.Policies;
using Presentation.Controls;
using Presentation.Services;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Presentation.ViewModels;

namespace Presentation.Views
{
    public partial class UnitMaster : System.Windows.Controls.Page
    {
        /// <summary>
        /// Stays null when the constructor returns early on a rights failure, because it is
        /// assigned only after both rights checks pass.
        /// </summary>
        private UnitMasterViewModel vm;

        // Backward navigation flag to allow navigation to previous fields
        private bool _isBackwardNavigation = false;

        // Flag to prevent popup loop
        private bool _isShowingValidationError = false;

        /// <summary>
        /// Rights are checked only for mode 1 (create) and mode 2 (view). Any other mode value goes
        /// straight to setup. mastName is passed to the view model unchanged.
        /// </summary>
        public UnitMaster(short mode = 1, string mastName = "")
        {
            InitializeComponent();
            ThemeManager.Attach(this);

            // RBAC: Check rights before initializing ViewModel
            if (mode == 1 && !MasterPolicy.canCreate(8)())
            {
                PopupService.Instance.ShowError("Can't Proceed !!", "You don't have rights to create this master.");
                // GoBack is queued at Background priority instead of being called here, because
                // Page.NavigationService is null until the page has been navigated to. If it is
                // still null when the action runs, the null-conditional call does nothing.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    NavigationService?.GoBack();
                }), System.Windows.Threading.DispatcherPriority.Background);
                // Returning here leaves vm and DataContext unset and skips InitializeControls and
                // the Loaded hookup.
                return;
            }
            if (mode == 2 && !MasterPolicy.canView(8)())
            {
                PopupService.Instance.ShowError("Can't Proceed !!", "You don't have rights to view this master.");
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    NavigationService?.GoBack();
                }), System.Windows.Threading.DispatcherPriority.Background);
                return;
            }

            vm = new UnitMasterViewModel(inputMode: mode, mastName: mastName);

            this.DataContext = vm;

            // RequestClose goes back through the shared NavigationService singleton, not through
            // Page.NavigationService.
            vm.RequestClose += (s, e) => Presentation.Services.NavigationService.Instance.GoBack();
            // InitializeControls has to run after vm is assigned, because it binds the UQC lists
            // to view-model collections and subscribes to vm.FocusRequested.
            InitializeControls();
            this.Loaded += Page_Loaded;
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // Automatically wire up label clicks inside the grid to focus the matching controls
            QuaraNex.SetupLabelClickToFocus(this);

            // Focus on UnitName field first
            TxtUnitName.Focus();
        }

        private void InitializeControls()
        {
            // UnitName field setup
            TxtUnitName.BoxType = QuaraNex.BoxTypes.STR;
            TxtUnitName.MaxChar = 10;

            // UnitAlias field setup
            TxtUnitAlias.BoxType = QuaraNex.BoxTypes.STR;
            TxtUnitAlias.MaxChar = 10;

            // UnitPrintName field setup
            TxtPrintName.BoxType = QuaraNex.BoxTypes.STR;
            TxtPrintName.MaxChar = 10;

            // UQC fields setup - FilteredListBox (shows on focus) with multiple selection
            LstUQC.Visibility = Visibility.Visible;
            // Items is cleared before ItemsSource is assigned, because WPF throws if ItemsSource
            // is set while the Items collection still holds entries.
            LstUQC.Items.Clear();
            TxtUQC.BoxType = QuaraNex.BoxTypes.LISTBOX;
            TxtUQC.MaxChar = 25;
            TxtUQC.MaxElmt = 3;
            LstUQC.ItemsSource = vm.UqcList;
            // Each UQC box is given its own list box through UpdateListBox after that list's
            // ItemsSource is set. The e-invoice and e-way boxes repeat the same steps with their
            // own view-model collections.
            TxtUQC.UpdateListBox(LstUQC);
            TxtUQC.ShowListAtStartup = true;

            LstUQCEInv.Visibility = Visibility.Visible;
            LstUQCEInv.Items.Clear();
            TxtUQCEInv.BoxType = QuaraNex.BoxTypes.LISTBOX;
            TxtUQCEInv.MaxChar = 25;
            TxtUQCEInv.MaxElmt = 3;
            LstUQCEInv.ItemsSource = vm.UqcListEInvoice;
            TxtUQCEInv.UpdateListBox(LstUQCEInv);
            TxtUQCEInv.ShowListAtStartup = true;

            LstUQCEWay.Visibility = Visibility.Visible;
            LstUQCEWay.Items.Clear();
            TxtUQCEWay.BoxType = QuaraNex.BoxTypes.LISTBOX;
            TxtUQCEWay.MaxChar = 25;
            TxtUQCEWay.MaxElmt = 3;
            LstUQCEWay.ItemsSource = vm.UqcListEWayBill;
            TxtUQCEWay.UpdateListBox(LstUQCEWay);
            TxtUQCEWay.ShowListAtStartup = true;

            // UnitName field focus events
            TxtUnitName.ValidateEntry += TxtUnitName_ValidateEntry;

            // Apply NameRequiredGate to prevent F12 navigation when UnitName is blank
            Presentation.Helpers.NameRequiredGate.Attach(
                this,
                TxtUnitName,
                () => !string.IsNullOrWhiteSpace(vm?.UnitName),
                () => {
                    // This flag is shared with TxtUnitName_ValidateEntry, so a second blank-name
                    // warning can't open while one is already showing. Only the callback passed to
                    // ShowWarning clears it.
                    if (_isShowingValidationError) return;
                    _isShowingValidationError = true;
                    PopupService.Instance.ShowWarning("Validation Error", "Unit Name cannot be blank.", () => {
                        _isShowingValidationError = false;
                    });
                },
                IsNavigationBypass,
                () => vm?.IsPopupOpen ?? false
            );

            // UnitAlias field validation - Validate when leaving field
            TxtUnitAlias.ValidateEntry += TxtUnitAlias_ValidateEntry;

            // Add KeyDown handlers to detect backward navigation
            TxtUnitName.PreviewKeyDown += Control_PreviewKeyDown;
            // Only the name and alias boxes track backward keys, because only their ValidateEntry
            // handlers read _isBackwardNavigation.
            TxtUnitAlias.PreviewKeyDown += Control_PreviewKeyDown;

            // Focus request handler
            vm.FocusRequested += Vm_FocusRequested;
        }

        /// <summary>
        /// Maps the view model's field keys to boxes, and an unknown key is ignored. For the three
        /// UQC boxes, SuppressShowListOnFocus is set before Focus so the value is already in place
        /// when the box receives focus.
        /// </summary>
        private void Vm_FocusRequested(object? sender, string e)
        {
            if (e == "UnitName")
            {
                TxtUnitName.Focus();
            }
            else if (e == "Alias")
            {
                TxtUnitAlias.Focus();
            }
            else if (e == "SelectedUqcGst")
            {
                TxtUQC.SuppressShowListOnFocus = true;
                TxtUQC.Focus();
            }
            else if (e == "SelectedUqcEinv")
            {
                TxtUQCEInv.SuppressShowListOnFocus = true;
                TxtUQCEInv.Focus();
            }
            else if (e == "SelectedUqcEway")
            {
                TxtUQCEWay.SuppressShowListOnFocus = true;
                TxtUQCEWay.Focus();
            }
        }

        /// <summary>
        /// If the silent name check fails when a UQC box gets focus, focus is sent back to the name
        /// box, so it can't settle on a list while the name is invalid. The e-invoice and e-way
        /// handlers below use the same check.
        /// </summary>
        private void TxtUQC_GotFocus(object sender, RoutedEventArgs e)
        {
            // Check UnitName validation
            if (!vm.validateUnitName(showMessage: false))
            {
                TxtUnitName.Focus();
            }
        }

        private void TxtUQC_LostFocus(object sender, RoutedEventArgs e)
        {
        }

        private void TxtUQCEInv_GotFocus(object sender, RoutedEventArgs e)
        {
            // Check UnitName validation
            if (!vm.validateUnitName(showMessage: false))
            {
                TxtUnitName.Focus();
            }
        }

        private void TxtUQCEInv_LostFocus(object sender, RoutedEventArgs e)
        {
        }

        private void TxtUQCEWay_GotFocus(object sender, RoutedEventArgs e)
        {
            // Check UnitName validation
            if (!vm.validateUnitName(showMessage: false))
            {
                TxtUnitName.Focus();
            }
        }

        private void TxtUQCEWay_LostFocus(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Runs on every key in the name or alias box. Shift+Tab, or Backspace while the box holds
        /// only whitespace, sets _isBackwardNavigation, and any other key clears it. For example,
        /// Shift+Tab in the alias box sets the flag, and the alias ValidateEntry handler then
        /// passes and clears it.
        /// </summary>
        private void Control_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Detect Shift+Tab or Backspace (empty) to set backward navigation flag
            var textBox = sender as Controls.QuaraNex;
            // If the sender is not a QuaraNex control, the flag keeps its current value.
            if (textBox != null)
            {
                // Check for Shift+Tab
                if (e.Key == Key.Tab && (Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift)
                {
                    _isBackwardNavigation = true;
                }
                // Check for Backspace when empty
                else if (e.Key == Key.Back && string.IsNullOrWhiteSpace(textBox.Text))
                {
                    _isBackwardNavigation = true;
                }
                else
                {
                    _isBackwardNavigation = false;
                }
            }
        }

        // Validation for UnitName field using the standard ValidateEntry event
        private void TxtUnitName_ValidateEntry(object? sender, ValidateEntryEventArgs e)
        {
            // Check for navigation bypass (Top/Side bar clicks)
            if (IsNavigationBypass())
            {
                // Bypass is tested first and leaves _isBackwardNavigation untouched, so a flag
                // that was already set stays pending for the next validation.
                e.IsValid = true;
                return;
            }

            // Allow navigation if going backward
            if (_isBackwardNavigation)
            {
                // Clearing the flag here lets only one exit through per backward keystroke. The
                // next forward exit is checked again, and even an empty name passes on the
                // backward exit.
                _isBackwardNavigation = false; // Reset the flag
                e.IsValid = true;
                return;
            }

            // Skip validation if F12 Save in progress
            if (vm.SuppressValidation)
            {
                e.IsValid = true;
                return;
            }

            // Check for empty UnitName (mandatory field)
            if (string.IsNullOrWhiteSpace(TxtUnitName.Text))
            {
                // Blank is judged from the box's Text, not from vm.UnitName. The entry is still
                // rejected when no warning is shown because one is already open.
                if (!_isShowingValidationError)
                {
                    _isShowingValidationError = true;
                    PopupService.Instance.ShowWarning("Validation Error", "Unit Name cannot be blank.", () =>
                    {
                        _isShowingValidationError = false;
                    });
                }
                e.IsValid = false;
                return;
            }

            // Check database uniqueness for non-empty UnitName
            e.IsValid = vm.validateUnitName(showMessage: true);
        }

        // Validation for UnitAlias field using the standard ValidateEntry event
        private void TxtUnitAlias_ValidateEntry(object? sender, ValidateEntryEventArgs e)
        {
            // Check for navigation bypass
            if (IsNavigationBypass())
            {
                e.IsValid = true;
                return;
            }

            // Allow navigation if going backward
            if (_isBackwardNavigation)
            {
                _isBackwardNavigation = false;
                e.IsValid = true;
                return;
            }

            // Empty alias is allowed
            if (string.IsNullOrWhiteSpace(TxtUnitAlias.Text))
            {
                // A blank alias passes without calling validateUnitAlias, so only a non-blank
                // alias reaches the view model. Unlike the name handler, this one has no
                // SuppressValidation exit.
                e.IsValid = true;
                return;
            }

            e.IsValid = vm.validateUnitAlias();
        }

        /// <summary>
        /// Returns true only while the left mouse button is down and the element directly under the
        /// mouse sits inside a TopBarMenuMaster, TopBar, SideBar or WindowControlButtons. When the
        /// button is up it returns false without walking any tree.
        /// </summary>
        private bool IsNavigationBypass()
        {
            if (System.Windows.Input.Mouse.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
            {
                var dependencyObject = Mouse.DirectlyOver as DependencyObject;
                while (dependencyObject != null)
                {
                    if (dependencyObject is Controls.TopBarMenuMaster || dependencyObject is TopBar || dependencyObject is SideBar || dependencyObject is Controls.WindowControlButtons)
                    {
                        return true;
                    }
                    // VisualTreeHelper.GetParent accepts only Visual or Visual3D nodes. Other
                    // nodes, such as text elements, are therefore climbed through their logical
                    // parent instead.
                    if (dependencyObject is Visual || dependencyObject is System.Windows.Media.Media3D.Visual3D)
                    {
                        dependencyObject = VisualTreeHelper.GetParent(dependencyObject);
                    }
                    else
                    {
                        dependencyObject = LogicalTreeHelper.GetParent(dependencyObject);
                    }
                }
                // A second pass from the same start climbs only logical parents. This reaches
                // ancestors the mixed walk can't, such as the owner of content hosted in a Popup,
                // whose visual chain stops at the popup root.
                dependencyObject = Mouse.DirectlyOver as DependencyObject;
                while (dependencyObject != null)
                {
                    if (dependencyObject is Controls.TopBarMenuMaster || dependencyObject is TopBar || dependencyObject is SideBar || dependencyObject is Controls.WindowControlButtons)
                    {
                        return true;
                    }
                    dependencyObject = LogicalTreeHelper.GetParent(dependencyObject);
                }
            }
            return false;
        }

        // Close popups when clicking outside them
        private void Grid_PreviewMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Get the element that was clicked
            var originalSource = e.OriginalSource as DependencyObject;

            // Check if click is inside any popup's visual tree
            bool isClickInsidePopup = IsElementInsidePopup(originalSource, PopupUQC) ||
                                       IsElementInsidePopup(originalSource, PopupUQCEInv) ||
                                       IsElementInsidePopup(originalSource, PopupUQCEWay);

            // Check if click is inside each QuaraNex control
            bool isClickInsideUqc = IsElementInsideControl(originalSource, TxtUQC);
            // If the click source isn't a DependencyObject it arrives as null, every helper
            // returns false, and all open popups close.
            bool isClickInsideUqcEInv = IsElementInsideControl(originalSource, TxtUQCEInv);
            bool isClickInsideUqcEWay = IsElementInsideControl(originalSource, TxtUQCEWay);

            // Close each popup if click is outside the popups and its own QuaraNex control
            if (!isClickInsidePopup && !isClickInsideUqc && PopupUQC.IsOpen)
            {
                // A click inside any of the three popups keeps every popup open, while a click on
                // one UQC box closes the popups of the other boxes. For example, clicking TxtUQC
                // while PopupUQCEInv is open closes PopupUQCEInv and leaves PopupUQC as it is.
                PopupUQC.IsOpen = false;
            }
            if (!isClickInsidePopup && !isClickInsideUqcEInv && PopupUQCEInv.IsOpen)
            {
                PopupUQCEInv.IsOpen = false;
            }
            if (!isClickInsidePopup && !isClickInsideUqcEWay && PopupUQCEWay.IsOpen)
            {
                PopupUQCEWay.IsOpen = false;
            }
        }

        // Helper method to check if an element is inside a popup
        private bool IsElementInsidePopup(DependencyObject element, Popup popup)
        {
            // The popup's Child is matched as well as the Popup itself, because a visual walk from
            // content inside the popup climbs past the Child to the popup's root and never reaches
            // the Popup. A null element returns false.
            while (element != null)
            {
                if (element == popup || element == popup.Child)
                {
                    return true;
                }
                // Use VisualTreeHelper for visual elements, LogicalTreeHelper for non-visual
                if (element is Visual || element is System.Windows.Media.Media3D.Visual3D)
                {
                    element = VisualTreeHelper.GetParent(element);
                }
                else
                {
                    element = LogicalTreeHelper.GetParent(element);
                }
            }
            return false;
        }

        // Helper method to check if an element is inside a control
        private bool IsElementInsideControl(DependencyObject element, System.Windows.Controls.Control control)
        {
            // Walks the same mixed visual and logical chain as IsElementInsidePopup and compares
            // each node with control by reference. A null element returns false.
            while (element != null)
            {
                if (element == control)
                {
                    return true;
                }
                // Use VisualTreeHelper for visual elements, LogicalTreeHelper for non-visual
                if (element is Visual || element is System.Windows.Media.Media3D.Visual3D)
                {
                    element = VisualTreeHelper.GetParent(element);
                }
                else
                {
                    element = LogicalTreeHelper.GetParent(element);
                }
            }
            return false;
        }

        // Handle Page-level key events (Escape to quit)
        private void Page_KeyDown(object sender, KeyEventArgs e)
        {
            // Escape closes at most one popup per press, checked in the order PopupUQC,
            // PopupUQCEInv, PopupUQCEWay. Only when all three are shut does it ask to quit.
            if (e.Key == Key.Escape)
            {
                // Close any open popups first
                if (PopupUQC.IsOpen)
                {
                    PopupUQC.IsOpen = false;
                    e.Handled = true;
                    return;
                }
                if (PopupUQCEInv.IsOpen)
                {
                    PopupUQCEInv.IsOpen = false;
                    e.Handled = true;
                    return;
                }
                if (PopupUQCEWay.IsOpen)
                {
                    PopupUQCEWay.IsOpen = false;
                    e.Handled = true;
                    return;
                }

                // No popups open - show quit confirmation
                e.Handled = true;

                // SuppressFieldValidation stays set while the quit dialog is open, whether the
                // answer is yes or no.
                Presentation.Services.NavigationService.Instance.SuppressFieldValidation = true;
                try
                {
                    // On yes, the view model's SuppressValidation is also set, so
                    // TxtUnitName_ValidateEntry passes while the page is being left.
                    if (PopupService.Instance.ToQuitRec("Do you want to quit?", "Confirm"))
                    {
                        // Suppress validation during navigation
                        if (this.DataContext is Presentation.ViewModels.UnitMasterViewModel viewModel)
                        {
                            viewModel.SuppressValidation = true;
                        }
                        Presentation.Services.NavigationService.Instance.GoBack();
                    }
                }
                finally
                {
                    // The reset is queued at ContextIdle instead of done at once, so the flag
                    // stays set until dispatcher work queued at higher priority has run. Because
                    // this is in finally, the reset is queued even if the dialog call throws.
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        Presentation.Services.NavigationService.Instance.SuppressFieldValidation = false;
                    }), System.Windows.Threading.DispatcherPriority.ContextIdle);
                }
            }
            else if (e.Key == Key.Prior && Keyboard.Modifiers == ModifierKeys.None)
            {
                // Page Up - Previous Record
                (this.DataContext as UnitMasterViewModel)?.prevRec();
                // Page Up and Page Down act only with no modifier keys. If DataContext isn't a
                // UnitMasterViewModel, the key is still marked handled but nothing else happens.
                e.Handled = true;
            }
            else if (e.Key == Key.Next && Keyboard.Modifiers == ModifierKeys.None)
            {
                // Page Down - Next Record
                (this.DataContext as UnitMasterViewModel)?.nextRec();
                e.Handled = true;
            }
            else if (e.Key == Key.F12 && Keyboard.Modifiers == ModifierKeys.None)
            {
                // F12 - Copy Record
                if (this.DataContext is IKeyHandler handler && handler.AllowCopyRec)
                {
                    // When copying isn't allowed, F12 is left unhandled, so the key keeps routing
                    // to other handlers.
                    handler.copyRec();
                    e.Handled = true;
                }
            }
            else if (e.Key == Key.F8 && Keyboard.Modifiers == ModifierKeys.None)
            {
                // F8 - Delete Record (update mode only)
                if (this.DataContext is IKeyHandler deleteHandler && deleteHandler.InputMode == 2)
                {
                    // Delete runs only when the handler's InputMode is 2. In any other mode, F8 is
                    // not marked handled.
                    deleteHandler.deleteRec();
                    e.Handled = true;
                }
            }
        }

    }

}
