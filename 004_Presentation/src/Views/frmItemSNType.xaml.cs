/*
 * Hosts the serial-number settings page, backed by frmItemSNTypeViewModel. The page has a
 * numbering type, a renumbering frequency and a structure name, each a text box paired with a
 * popup list, plus warranty toggles and numeric boxes. A caller passes in an item through
 * SetItemDTO, which lets the view model load its state before the lists are refilled and the
 * controls are copied from it. When the view model raises RequestConfigureStructure, a
 * FrmItemSNStruct form is placed in PopupFrame. While that form is shown, F2, F8 and Escape are
 * routed to it, and closing it feeds its structure names back into the view model and the
 * structure list.
 */
using System;
using System.Collections.Generic;
using Controller.DTOs;
using Presentation;
using System.Windows;
using System.Windows.Controls;
using Presentation.Controls;
using Presentation.ViewModels;

namespace Presentation.Views
{
    public partial class frmItemSNType : Page
    {
        /// <summary>
        /// Created once in the constructor and never replaced, so the DataContext, the event
        /// subscription and the ViewModel property all refer to the same instance.
        /// </summary>
        private frmItemSNTypeViewModel vm;

        public frmItemSNType()
        {
            InitializeComponent();
            Services.ThemeManager.Attach(this);
            Services.ThemeManager.Attach(PopupNumberingTypeCard);
            Services.ThemeManager.Attach(LstNumberingType);
            Services.ThemeManager.Attach(PopupRenumberingFrequencyCard);
            Services.ThemeManager.Attach(LstRenumberingFrequency);
            Services.ThemeManager.Attach(PopupStructureNameCard);
            Services.ThemeManager.Attach(LstStructureName);
            // The view model must exist before initializeDropdowns, which reads its
            // NumberingTypeList and RenumberingFrequencyList, and before the
            // RequestConfigureStructure subscription below.
            vm = new frmItemSNTypeViewModel();
            this.DataContext = vm;
            vm.RequestConfigureStructure += onRequestConfigureStructure;
            initializeDropdowns();
            setInputControls();
            this.Loaded += Page_Loaded;
            // Keys are caught in the tunneling preview phase, so the page sees them before the
            // focused control does; only presses with no modifier keys are acted on.
            this.PreviewKeyDown += (s, ev) =>
            {
                if (ev.Key == System.Windows.Input.Key.F2 && System.Windows.Input.Keyboard.Modifiers == System.Windows.Input.ModifierKeys.None)
                {
                    // While the structure popup is open, F2 belongs to the inner form: it first
                    // gets its own HandleF2 chance, and its SaveCommand runs only if that returns
                    // false.
                    if (vm.IsPopupOpen)
                    {
                        var innerForm = PopupFrame.Content as FrmItemSNStruct;
                        if (innerForm != null)
                        {
                            if (innerForm.HandleF2()) { ev.Handled = true; return; }
                            if (innerForm.ViewModel.SaveCommand?.CanExecute(null) == true)
                            { innerForm.ViewModel.SaveCommand.Execute(null); ev.Handled = true; }
                        }
                    }
                    else
                    {
                        // Without the popup, F2 runs OkCommand when allowed, and the key is marked
                        // handled even when the command cannot execute.
                        if (vm.OkCommand?.CanExecute(null) == true)
                            vm.OkCommand.Execute(null);
                        ev.Handled = true;
                    }
                }
                else if (ev.Key == System.Windows.Input.Key.F8 && System.Windows.Input.Keyboard.Modifiers == System.Windows.Input.ModifierKeys.None)
                {
                    // F8 acts only while the structure popup is open; otherwise it passes through
                    // unhandled.
                    if (vm.IsPopupOpen)
                    {
                        var innerForm = PopupFrame.Content as FrmItemSNStruct;
                        if (innerForm != null)
                        {
                            // If the inner form has a popup of its own open, the key is left
                            // unhandled so the inner form can deal with it.
                            if (innerForm.ViewModel?.IsPopupOpen == true) return;
                            if (innerForm.ViewModel?.DeleteStructureCommand?.CanExecute(null) == true)
                            {
                                innerForm.ViewModel.DeleteStructureCommand.Execute(null);
                                ev.Handled = true;
                            }
                        }
                    }
                }
                else if (ev.Key == System.Windows.Input.Key.Escape && System.Windows.Input.Keyboard.Modifiers == System.Windows.Input.ModifierKeys.None)
                {
                    // Like F8, Escape is ignored here when the structure popup is closed.
                    if (vm.IsPopupOpen)
                    {
                        var innerForm = PopupFrame.Content as FrmItemSNStruct;
                        if (innerForm != null)
                        {
                            if (innerForm.ViewModel?.IsPopupOpen == true) return;
                        }
                        closeStructurePopup();
                        ev.Handled = true;
                        // closeStructurePopup focuses TxtStructureName at once; this deferred call
                        // runs afterwards at Input priority, so after Escape the focus ends on
                        // TxtNumberingType instead.
                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            TxtNumberingType?.Focus();
                            System.Windows.Input.Keyboard.Focus(TxtNumberingType);
                        }), System.Windows.Threading.DispatcherPriority.Input);
                    }
                }
            };
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // Focus is queued at Loaded priority rather than set directly, so it runs after
            // dispatcher work already queued at higher priority.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                TxtNumberingType.Focus();
                System.Windows.Input.Keyboard.Focus(TxtNumberingType);
            }), System.Windows.Threading.DispatcherPriority.Loaded);
        }

        public frmItemSNTypeViewModel ViewModel => vm;

        /// <summary>
        /// Order matters: the view model takes the item and mode first, the two fixed lists are
        /// refilled from it, the structure names are loaded, and only then are the controls copied
        /// from the view model. usedForBatch and inputMode are passed through unchanged.
        /// </summary>
        public void SetItemDTO(ItemDTO dto, bool usedForBatch = false, int inputMode = 1)
        {
            vm.SetItemDTO(dto, usedForBatch, inputMode);
            configureDropdownsForMode();
            loadStructuresInList();
            syncControlsWithViewModel();
        }

        /// <summary>
        /// Text boxes are overwritten only when the view model string is non-empty, so a null or
        /// empty value leaves the existing text in place. The three warranty number boxes instead
        /// fall back to "0" when the value is null, and the toggles always take the view model
        /// value.
        /// </summary>
        private void syncControlsWithViewModel()
        {
            if (TxtNumberingType != null && !string.IsNullOrEmpty(vm.NumberingType))
                TxtNumberingType.Text = vm.NumberingType;
            if (TxtRenumberingFrequency != null && !string.IsNullOrEmpty(vm.RenumberingFrequency))
                TxtRenumberingFrequency.Text = vm.RenumberingFrequency;
            if (TxtStructureName != null && !string.IsNullOrEmpty(vm.StructureName))
                TxtStructureName.Text = vm.StructureName;
            if (TxtStartingAutoNumber != null && !string.IsNullOrEmpty(vm.StartingAutoNumber))
                TxtStartingAutoNumber.Text = vm.StartingAutoNumber;
            if (TglTrackPurchaseWarranty != null)
                TglTrackPurchaseWarranty.IsChecked = vm.TrackPurchaseWarranty;
            if (TglTrackSaleWarranty != null)
                TglTrackSaleWarranty.IsChecked = vm.TrackSaleWarranty;
            if (TglTrackInstallationWarranty != null)
                TglTrackInstallationWarranty.IsChecked = vm.TrackInstallationWarranty;
            if (TxtPurchaseWarrantyMonths != null)
                TxtPurchaseWarrantyMonths.Text = vm.PurchaseWarrantyMonths ?? "0";
            if (TxtPolicyPeriod != null)
                TxtPolicyPeriod.Text = vm.PolicyPeriod ?? "0";
            if (TxtInstallWarrantyMonths != null)
                TxtInstallWarrantyMonths.Text = vm.InstallWarrantyMonths ?? "0";
        }

        /// <summary>
        /// Reflects this page's view model flag; the inner structure form keeps its own separate
        /// IsConfirmed.
        /// </summary>
        public bool IsConfirmed => vm.IsConfirmed;

        // --- Nested Escape Handler (delegate to inner form) ---

        public bool HandleNestedEscape()
        {
            // Returns true when Escape was consumed, either because the inner form closed a popup
            // of its own or because the structure popup itself was closed. Returns false when no
            // popup is open or when PopupFrame holds something other than FrmItemSNStruct.
            if (vm.IsPopupOpen)
            {
                var innerForm = PopupFrame.Content as FrmItemSNStruct;
                if (innerForm != null)
                {
                    // If inner form has nested popups, let it handle Escape itself
                    if (innerForm.HandleNestedEscape())
                        return true;
                    // Otherwise inner form is focused - close it
                    closeStructurePopup();
                    return true;
                }
            }
            return false;
        }

        // --- Input Controls Setup ---

        private void setInputControls()
        {
            // Each numeric box gets BoxType 1 with MaxDecimal 0; the starting auto number gets a
            // MaxChar of 5, and the two warranty boxes and the policy period box get 2.
            if (TxtStartingAutoNumber != null)
            {
                TxtStartingAutoNumber.BoxType = 1;
                TxtStartingAutoNumber.MaxDecimal = 0;
                TxtStartingAutoNumber.MaxChar = 5;
            }
            if (TxtPurchaseWarrantyMonths != null)
            {
                TxtPurchaseWarrantyMonths.BoxType = 1;
                TxtPurchaseWarrantyMonths.MaxDecimal = 0;
                TxtPurchaseWarrantyMonths.MaxChar = 2;
            }
            if (TxtPolicyPeriod != null)
            {
                TxtPolicyPeriod.BoxType = 1;
                TxtPolicyPeriod.MaxDecimal = 0;
                TxtPolicyPeriod.MaxChar = 2;
            }
            if (TxtInstallWarrantyMonths != null)
            {
                TxtInstallWarrantyMonths.BoxType = 1;
                TxtInstallWarrantyMonths.MaxDecimal = 0;
                TxtInstallWarrantyMonths.MaxChar = 2;
            }
        }

        // --- Dropdown Initialization ---

        private void initializeDropdowns()
        {
            // Each call clears and refills the numbering type and frequency lists, so running it
            // again through configureDropdownsForMode does not duplicate items.
            if (TxtNumberingType != null && LstNumberingType != null)
            {
                LstNumberingType.Visibility = Visibility.Visible;
                LstNumberingType.Items.Clear();
                foreach (var item in vm.NumberingTypeList)
                {
                    LstNumberingType.Items.Add(item);
                }
                TxtNumberingType.BoxType = 4;
                TxtNumberingType.MaxElmt = 2;
                TxtNumberingType.UpdateListBox(LstNumberingType);
                TxtNumberingType.ShowListAtStartup = true;
            }

            if (TxtRenumberingFrequency != null && LstRenumberingFrequency != null)
            {
                LstRenumberingFrequency.Visibility = Visibility.Visible;
                LstRenumberingFrequency.Items.Clear();
                foreach (var item in vm.RenumberingFrequencyList)
                {
                    LstRenumberingFrequency.Items.Add(item);
                }
                TxtRenumberingFrequency.BoxType = 4;
                TxtRenumberingFrequency.MaxElmt = 3;
                TxtRenumberingFrequency.UpdateListBox(LstRenumberingFrequency);
                TxtRenumberingFrequency.ShowListAtStartup = true;
            }

            // The structure list is not filled here; refreshStructureDropdown adds its items once
            // the view model has loaded them and links the list with UpdateListBox.
            if (TxtStructureName != null && LstStructureName != null)
            {
                LstStructureName.Visibility = Visibility.Visible;
                TxtStructureName.BoxType = 4;
                TxtStructureName.MaxChar = 30;
                TxtStructureName.MaxElmt = 4;
                TxtStructureName.ShowListAtStartup = true;
            }
        }

        /// <summary>
        /// Reruns the full dropdown setup after SetItemDTO, repopulating both fixed lists from the
        /// view model's current state.
        /// </summary>
        private void configureDropdownsForMode()
        {
            initializeDropdowns();
        }

        // --- Structure Popup ---

        private void onRequestConfigureStructure(object sender, EventArgs e)
        {
            int frequencyInt = vm.GetCurrentFrequencyInt();
            // A frequency of 0 is replaced by 3, the value getFrequencyInt gives for "Yearly"; for
            // example, when GetCurrentFrequencyInt returns 0, the inner form receives 3.
            if (frequencyInt == 0)
                frequencyInt = 3;
            // A null structure name is passed on as an empty string.
            string existingStructureName = vm.StructureName ?? "";
            bool isBatchMode = vm.UsedForBatchAutoNum;
            long itemCode = vm.GetItemCode();

            var structWindow = new FrmItemSNStruct();
            structWindow.SetPopupMode(true);
            structWindow.SetData(frequencyInt, existingStructureName, itemCode, isBatchMode);
            // The inner form's RequestClose leads to the same closeStructurePopup path as the
            // close button and Escape, so the list refresh happens however the form is closed.
            structWindow.ViewModel.RequestClose += (s, args) =>
            {
                closeStructurePopup();
            };
            PopupFrame.Content = structWindow;

            // Setting IsPopupOpen makes the key handler and HandleNestedEscape route keys to the
            // inner form.
            vm.IsPopupOpen = true;
        }

        /// <summary>
        /// Maps "Daily", "Monthly" and "Yearly" to 1, 2 and 3; any other string, including null,
        /// gives 0, and matching is exact and case-sensitive.
        /// </summary>
        private int getFrequencyInt(string frequency)
        {
            switch (frequency)
            {
                case "Daily": return 1;
                case "Monthly": return 2;
                case "Yearly": return 3;
                default: return 0;
            }
        }

        private void loadStructuresInList()
        {
            vm.LoadStructuresInList();
            refreshStructureDropdown();
        }

        private void refreshStructureDropdown()
        {
            if (TxtStructureName != null && LstStructureName != null)
            {
                // The list is cleared before it is refilled, so repeated refreshes do not
                // duplicate names; UpdateListBox and ResetFilterCache then run against the new
                // items.
                LstStructureName.Items.Clear();
                foreach (var item in vm.StructureNameList)
                {
                    LstStructureName.Items.Add(item);
                }
                TxtStructureName.UpdateListBox(LstStructureName);
                TxtStructureName.ResetFilterCache();
            }
        }

        // --- Dropdown Event Handlers ---

        private void TxtNumberingType_GotFocus(object sender, RoutedEventArgs e)
        {
            PopupNumberingType.IsOpen = true;
        }

        private void TxtNumberingType_LostFocus(object sender, RoutedEventArgs e)
        {
            // The close is deferred to Background priority so that it runs after focus has moved;
            // if focus went into the list, for example when an entry was clicked, the popup stays
            // open.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!LstNumberingType.IsKeyboardFocusWithin)
                {
                    PopupNumberingType.IsOpen = false;
                }
            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        private void LstNumberingType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        private void TxtRenumberingFrequency_GotFocus(object sender, RoutedEventArgs e)
        {
            PopupRenumberingFrequency.IsOpen = true;
        }

        private void TxtRenumberingFrequency_LostFocus(object sender, RoutedEventArgs e)
        {
            // Same deferred check as TxtNumberingType_LostFocus, applied to the frequency list.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!LstRenumberingFrequency.IsKeyboardFocusWithin)
                {
                    PopupRenumberingFrequency.IsOpen = false;
                }
            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        private void LstRenumberingFrequency_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        private void TxtStructureName_GotFocus(object sender, RoutedEventArgs e)
        {
            PopupStructureName.IsOpen = true;
        }

        private void TxtStructureName_LostFocus(object sender, RoutedEventArgs e)
        {
            // Same deferred check, applied to the structure name list.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!LstStructureName.IsKeyboardFocusWithin)
                {
                    PopupStructureName.IsOpen = false;
                }
            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        private void LstStructureName_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        // --- Popup Buttons ---

        private void BtnConfigure_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void BtnClosePopup_Click(object sender, RoutedEventArgs e)
        {
            closeStructurePopup();
        }

        /// <summary>
        /// Closes the structure definition popup, refreshes the dropdown with
        /// saved structures, and selects the one that was just saved.
        /// </summary>
        private void closeStructurePopup()
        {
            // If PopupFrame does not hold the structure form, the refresh is skipped, but the
            // frame is still cleared and the popup closed.
            var structForm = PopupFrame.Content as FrmItemSNStruct;
            if (structForm != null)
            {
                // The name stays null unless the inner form was confirmed, so a cancelled form
                // still refreshes the list but passes no name to select.
                string confirmedStructureName = null;
                if (structForm.IsConfirmed)
                {
                    confirmedStructureName = structForm.GetSelectedStructureName();
                }

                // The option names are copied into a new list before the inner form is detached
                // from PopupFrame.
                var existingNames = new List<string>(structForm.ViewModel.NumberingStructureOptions);
                vm.RefreshStructureList(existingNames, confirmedStructureName);
                refreshStructureDropdown();
            }

            PopupFrame.Content = null;
            vm.ClosePopup();

            TxtStructureName.Focus();
            System.Windows.Input.Keyboard.Focus(TxtStructureName);
        }
    }
}
