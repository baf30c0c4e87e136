using System;
using System.Collections.Generic;
using System.Windows;
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Interfaces;
using Presentation.ViewModels;

namespace Presentation.Views
{
    /// <summary>
    /// Item Serial No Qty Out Page
    /// </summary>
    public partial class FrmItemSNQtyOut
    {
        #region Private Fields

        private ItemSNQtyOutViewModel _vm;
        private ItemSerialNoInputDTO _inputData;
        private ItemDTO _itemMast;

        #endregion

        #region Constructors

        /// <summary>
        /// Parameterless constructor for XAML instantiation
        /// </summary>
        public FrmItemSNQtyOut()
        {
            InitializeComponent();
            Services.ThemeManager.Attach(this);
            
            _vm = new ItemSNQtyOutViewModel();
            DataContext = _vm;
            
            initializeControls();
            wireUpViewModelEvents();
        }

        /// <summary>
        /// Constructor with input data
        /// </summary>
        /// <param name="input">Input data for serial number selection</param>
        /// <param name="itemMast">Item master data</param>
        /// <param name="vchConfig">Voucher configuration</param>
        public FrmItemSNQtyOut(ItemSerialNoInputDTO input, ItemDTO itemMast, VchConfigDTO vchConfig)
        {
            InitializeComponent();
            Services.ThemeManager.Attach(this);
            
            _vm = new ItemSNQtyOutViewModel();
            DataContext = _vm;
            
            initializeControls();
            // Events are wired before SetData, so messages or confirmations raised while loading
            // reach their handlers.
            wireUpViewModelEvents();
            
            _inputData = input;
            _itemMast = itemMast;
            
            _vm.SetData(input, itemMast, vchConfig);
            loadListView();
        }

        /// <summary>
        /// Constructor with master repository for production use
        /// </summary>
        /// <param name="input">Input data for serial number selection</param>
        /// <param name="itemMast">Item master data</param>
        /// <param name="vchConfig">Voucher configuration</param>
        /// <param name="masterRepository">Repository for database operations</param>
        public FrmItemSNQtyOut(
            ItemSerialNoInputDTO input,
            ItemDTO itemMast,
            VchConfigDTO vchConfig,
            IMasterServiceRepository masterRepository)
        {
            InitializeComponent();
            Services.ThemeManager.Attach(this);
            
            // Only this constructor hands a repository to the view model. The others build it with
            // its parameterless constructor.
            _vm = new ItemSNQtyOutViewModel(masterRepository);
            DataContext = _vm;
            
            initializeControls();
            wireUpViewModelEvents();
            
            _inputData = input;
            _itemMast = itemMast;
            
            _vm.SetData(input, itemMast, vchConfig);
            loadListView();
        }

        #endregion

        #region Initialize Controls

        /// <summary>
        /// Initialize control properties that cannot be set in XAML
        /// </summary>
        private void initializeControls()
        {
            // QuaraNex configurations
            TxtWarrantyMonths.BoxType = Presentation.Controls.QuaraNex.InputBoxType.Numeric;
            // Three numeric characters allow warranty values up to 999 months.
            TxtWarrantyMonths.MaxChar = 3;

            TxtItemSerialNumber.BoxType = Presentation.Controls.QuaraNex.InputBoxType.Text;
            TxtItemSerialNumber.MaxChar = 50;
        }

        #endregion

        #region Wire Up ViewModel Events

        /// <summary>
        /// Wire up ViewModel events to Page handlers
        /// </summary>
        private void wireUpViewModelEvents()
        {
            // Subscribe to ViewModel events
            _vm.RequestClose += OnViewModelRequestClose;
            _vm.ShowMessage += OnViewModelShowMessage;
            _vm.AskConfirmation += OnViewModelAskConfirmation;
            _vm.RequestOpenDescPopup += OnViewModelRequestOpenDescPopup;
            
            // Wire QuaraNex ValidateEntry events for Enter key handling
            TxtItemSerialNumber.ValidateEntry += TxtItemSerialNumber_ValidateEntry;
            TxtTotalSerialNo.ValidateEntry += TxtTotalSerialNo_ValidateEntry;
        }

        /// <summary>
        /// Handle serial number entry Enter key press
        /// </summary>
        private void TxtItemSerialNumber_ValidateEntry(object sender, Presentation.Controls.ValidateEntryEventArgs e)
        {
            // Enter is forwarded only when the command allows it. Otherwise the key press does
            // nothing here.
            if (_vm?.SerialNoEnterCommand?.CanExecute(null) == true)
            {
                _vm.SerialNoEnterCommand.Execute(null);
            }
        }

        /// <summary>
        /// Handle total serial number entry ValidateEntry
        /// </summary>
        private void TxtTotalSerialNo_ValidateEntry(object sender, Presentation.Controls.ValidateEntryEventArgs e)
        {
            if (_vm?.TotalSerialNoValidateCommand?.CanExecute(null) == true)
            {
                _vm.TotalSerialNoValidateCommand.Execute(null);
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Set data for the serial number selection form
        /// </summary>
        /// <param name="input">Input data for serial number selection</param>
        /// <param name="itemMast">Item master data</param>
        /// <param name="vchConfig">Voucher configuration</param>
        public void SetData(ItemSerialNoInputDTO input, ItemDTO itemMast, VchConfigDTO vchConfig)
        {
            _inputData = input;
            _itemMast = itemMast;
            
            _vm.SetData(input, itemMast, vchConfig);
            loadListView();
        }

        #endregion

        #region Load ListView

        /// <summary>
        /// Load ListView - show/hide columns based on company settings
        /// </summary>
        private void loadListView()
        {
            // Without input data, every optional column keeps the Collapsed visibility declared in
            // XAML.
            if (_inputData == null) return;

            // Alt Unit Qty column
            if (_inputData.AltCurUnitReq && CompSettings.MaintainItemSNAltUnitAlso)
            {
                ColAltQty.Visibility = Visibility.Visible;
            }

            // Get display unit names
            string pricesUnitName;
            // Prices use the alternate unit name only when DefaultPricesAppliedOnSales is 1 and an
            // alternate unit is required. In every other case they use the main unit.
            if (_inputData.DefaultPricesAppliedOnSales == 1 && _inputData.AltCurUnitReq)
            {
                pricesUnitName = _inputData.AltCurUnitName;
            }
            else
            {
                pricesUnitName = _inputData.MainCurUnitName;
            }

            // Determine unit name suffix for MRP header
            string unitNameStr = "";
            if (_itemMast != null)
            {
                // The MRP header has no unit suffix when mode is 1, or when mode is 2 with a zero
                // main SalePrice and a non-zero SalePriceDU. Otherwise " (main unit)" is appended,
                // giving e.g. "MRP (Pcs)". Without item master data the suffix is always added.
                if (_inputData.DefaultPricesAppliedOnSales == 1 || 
                    (_inputData.DefaultPricesAppliedOnSales == 2 && 
                     (CommonFnc.ifZero(_itemMast.SalePrice) && 
                      !CommonFnc.ifZero(_itemMast.SalePriceDU))))
                {
                    // Keep empty
                }
                else
                {
                    unitNameStr = " (" + _inputData.MainCurUnitName + ")";
                }
            }
            else
            {
                unitNameStr = " (" + _inputData.MainCurUnitName + ")";
            }

            // MRP column
            if (CompSettings.MaintainMRPwithSrNo)
            {
                ColMRP.Header = "MRP" + unitNameStr;
                ColMRP.Visibility = Visibility.Visible;
            }

            // Sales Price column
            if (CompSettings.MaintainSalesPricewithSrNo)
            {
                ColSalePrice.Header = "Sales Price (" + pricesUnitName + ")";
                ColSalePrice.Visibility = Visibility.Visible;
            }

            // Warranty column
            if (_inputData.WarrantyRequired)
            {
                ColWM.Visibility = Visibility.Visible;
            }

            // Description columns
            if (CompSettings.MaintainItemSerialNoDescAlso)
            {
                var descColumns = new[] { ColDesc1, ColDesc2, ColDesc3, ColDesc4, ColDesc5,
                                          ColDesc6, ColDesc7, ColDesc8, ColDesc9, ColDesc10 };
                
                int descLines = CompSettings.ItemSNDescLines;
                // The loop stops at 10 because only ten description columns exist. Zero or a
                // negative ItemSNDescLines shows none. descColumns is 0-based while the setting
                // index is 1-based, hence i - 1.
                for (int i = 1; i <= descLines && i <= 10; i++)
                {
                    var col = descColumns[i - 1];
                    col.Visibility = Visibility.Visible;
                    
                    // A missing or empty configured title leaves the XAML header "Description n"
                    // in place.
                    if (CompSettings.ItemSNDesc != null && 
                        CompSettings.ItemSNDesc.Length > i && 
                        !string.IsNullOrEmpty(CompSettings.ItemSNDesc[i]))
                    {
                        col.Header = CompSettings.ItemSNDesc[i];
                    }
                }
            }
        }

        #endregion

        #region Get Data / Entry Done

        /// <summary>
        /// Get the data from the form
        /// </summary>
        /// <param name="updatedInput">Updated input data</param>
        /// <returns>List of selected serial numbers</returns>
        public List<ItemSerialNoDataDTO> GetData(out ItemSerialNoInputDTO updatedInput)
        {
            return _vm.GetData(out updatedInput);
        }

        /// <summary>
        /// Check if entry was done
        /// </summary>
        public bool EntryDone
        {
            get { return _vm.EntryDone; }
        }

        #endregion

        #region ViewModel Event Handlers

        /// <summary>
        /// Handle close request from ViewModel
        /// </summary>
        private void OnViewModelRequestClose(object sender, bool result)
        {
            // In this Page-based approach, the parent window handles navigation
        }

        /// <summary>
        /// Handle show message from ViewModel
        /// </summary>
        private void OnViewModelShowMessage(object sender, string message)
        {
            Services.PopupService.Instance.ShowInfo("Serial Number Selection", message, null);
        }

        /// <summary>
        /// Handle confirmation dialog from ViewModel
        /// </summary>
        /// <param name="message">Confirmation message</param>
        /// <param name="title">Dialog title</param>
        /// <returns>True if user confirms</returns>
        private bool OnViewModelAskConfirmation(string message, string title)
        {
            return Services.PopupService.Instance.AskYesNo(message, title);
        }

        /// <summary>
        /// Handle open description popup request from ViewModel - shows inline.
        /// </summary>
        private void OnViewModelRequestOpenDescPopup(object sender, UpdateItemDescEventArgs e)
        {
            // Build the ItemDescInput for frmItemDesc
            var itemDescInput = new ItemDescInputDTO
            {
                ItemName = _itemMast?.Name ?? "",
                AFName = e.SerialNo,
                ItemSerialNoDescRequired = true,
                ItemWiseDesc = true,
                ItemWiseAF = false,
                CanBeChangedItemDesc = true,
                SrNo = e.RowIndex + 1,
                
                // Single Item Desc DTO for initial values
                ItemDesc = new ItemDescInfoDTO
                {
                    Description1 = e.Description1,
                    Description2 = e.Description2,
                    Description3 = e.Description3,
                    Description4 = e.Description4,
                    Description5 = e.Description5,
                    Description6 = e.Description6,
                    Description7 = e.Description7,
                    Description8 = e.Description8,
                    Description9 = e.Description9,
                    Description10 = e.Description10
                },
                
                ItemDescConfig = new ItemDescConfigDTO
                {
                    NoOfLines = e.DescLineCount > 10 ? 10 : e.DescLineCount,
                    Titles = new string[21]
                }
            };
            
            // Set titles from CompSettings
            for (int i = 1; i <= 10; i++)
            {
                if (CompSettings.ItemSNDesc != null && 
                    i < CompSettings.ItemSNDesc.Length && 
                    !string.IsNullOrEmpty(CompSettings.ItemSNDesc[i]))
                {
                    itemDescInput.ItemDescConfig.Titles[i] = CompSettings.ItemSNDesc[i];
                }
                else
                {
                    itemDescInput.ItemDescConfig.Titles[i] = $"Description {i}";
                }
            }
            
            // Initialize the Desc array for the DTO's GetData mapping
            itemDescInput.ItemDesc.Desc = new string[21];
            itemDescInput.ItemDesc.Desc[1] = e.Description1;
            itemDescInput.ItemDesc.Desc[2] = e.Description2;
            itemDescInput.ItemDesc.Desc[3] = e.Description3;
            itemDescInput.ItemDesc.Desc[4] = e.Description4;
            itemDescInput.ItemDesc.Desc[5] = e.Description5;
            itemDescInput.ItemDesc.Desc[6] = e.Description6;
            itemDescInput.ItemDesc.Desc[7] = e.Description7;
            itemDescInput.ItemDesc.Desc[8] = e.Description8;
            itemDescInput.ItemDesc.Desc[9] = e.Description9;
            itemDescInput.ItemDesc.Desc[10] = e.Description10;

            // Reuse the frmItemDesc popup — create and configure
            var descPage = new frmItemDesc();
            descPage.SetData(itemDescInput);

            // Sync the title from the configured VM
            var descVm = descPage.DataContext as frmItemDescViewModel;
            descPage.Title = string.IsNullOrEmpty(descVm?.TitleText) ? "Item - Serial No. Description" : descVm.TitleText;

            // Guard against double result handling (Done/Cancel both fire RequestClose then ClosePopup)
            bool resultHandled = false;

            // Capture focus before opening popup so it can be restored on close
            System.Windows.IInputElement prevFocus = System.Windows.Input.Keyboard.FocusedElement;

            // If the popup page's DataContext is not a frmItemDescViewModel, no close handler is
            // attached. Escape then does nothing, and only the X button's ClosePopup fallback can
            // close the popup.
            if (descVm != null)
            {
                // The flag and prevFocus are captured per popup, so each opened popup gets its own
                // guard. A second RequestClose from the same page is ignored, so the row is
                // updated and the popup closed only once.
                descVm.RequestClose += (s, args) =>
                {
                    if (resultHandled) return;
                    resultHandled = true;
                    // The result is applied before ClosePopup so the row's descriptions are
                    // updated before the overlay is dismissed. descPage stays reachable here
                    // through the captured local.
                    applyDescPopupResult(descPage, itemDescInput, e);
                    _vm.ClosePopup();
                    
                    // Restore focus to where it was before popup opened
                    if (prevFocus != null)
                    {
                        // Focus is restored through the dispatcher, so it runs after this handler
                        // returns and the popup close has been processed, not while the overlay is
                        // still shown.
                        Dispatcher.BeginInvoke(new Action(() =>
                        {
                            System.Windows.Input.Keyboard.Focus(prevFocus);
                        }), System.Windows.Threading.DispatcherPriority.Input);
                    }
                };
            }

            _vm.CurrentPopupPage = descPage;
            _vm.IsPopupOpen = true;
            
            // Clear focus so no grid/control shows highlighted behind the popup
            System.Windows.Input.Keyboard.ClearFocus();

            // Focus first field in the popup
            Action focusChild = () =>
            {
                // This check runs again because the action executes later, and the page may have
                // been unloaded by then.
                if (descPage.IsLoaded)
                {
                    System.Windows.Input.Keyboard.Focus(descPage);
                    descPage.MoveFocus(new System.Windows.Input.TraversalRequest(
                        System.Windows.Input.FocusNavigationDirection.First));
                }
            };
            // If the page is already loaded, focus is queued at once. Otherwise it waits for
            // Loaded, because moving focus into a page that is not yet in the tree has no effect.
            // ApplicationIdle lets layout finish first.
            if (descPage.IsLoaded)
                Dispatcher.BeginInvoke(focusChild, System.Windows.Threading.DispatcherPriority.ApplicationIdle);
            else
                descPage.Loaded += (s, args) =>
                    Dispatcher.BeginInvoke(focusChild, System.Windows.Threading.DispatcherPriority.ApplicationIdle);
        }

        /// <summary>
        /// Process the result of the description popup (OK or Cancel).
        /// </summary>
        private void applyDescPopupResult(Views.frmItemDesc descPage, 
            ItemDescInputDTO itemDescInput, UpdateItemDescEventArgs e)
        {
            // When the popup is cancelled (IsSaved false), nothing is sent to the view model and
            // the row keeps its previous descriptions.
            if (descPage.IsSaved)
            {
                // User clicked OK — extract the updated data
                var updatedInput = descPage.GetData(itemDescInput);

                // Build the event args for the VM callback
                var args = new UpdateItemDescEventArgs
                {
                    SerialNo = e.SerialNo,
                    RowIndex = e.RowIndex,
                    Description1 = updatedInput.ItemDesc.Description1 ?? updatedInput.ItemDesc.Desc?[1] ?? "",
                    Description2 = updatedInput.ItemDesc.Description2 ?? updatedInput.ItemDesc.Desc?[2] ?? "",
                    Description3 = updatedInput.ItemDesc.Description3 ?? updatedInput.ItemDesc.Desc?[3] ?? "",
                    Description4 = updatedInput.ItemDesc.Description4 ?? updatedInput.ItemDesc.Desc?[4] ?? "",
                    Description5 = updatedInput.ItemDesc.Description5 ?? updatedInput.ItemDesc.Desc?[5] ?? "",
                    Description6 = updatedInput.ItemDesc.Description6 ?? updatedInput.ItemDesc.Desc?[6] ?? "",
                    Description7 = updatedInput.ItemDesc.Description7 ?? updatedInput.ItemDesc.Desc?[7] ?? "",
                    Description8 = updatedInput.ItemDesc.Description8 ?? updatedInput.ItemDesc.Desc?[8] ?? "",
                    Description9 = updatedInput.ItemDesc.Description9 ?? updatedInput.ItemDesc.Desc?[9] ?? "",
                    Description10 = updatedInput.ItemDesc.Description10 ?? updatedInput.ItemDesc.Desc?[10] ?? "",
                    DescLineCount = e.DescLineCount,
                    EntryDone = true
                };

                _vm.HandleDescPopupResult(args);
            }
        }

        #endregion

        #region Popup Event Handlers

        /// <summary>
        /// Handle close popup button click
        /// </summary>
        private void BtnClosePopup_Click(object sender, RoutedEventArgs e)
        {
            // Call the popup page's Cancel to handle result + focus restore
            var descVm = (_vm?.CurrentPopupPage as Views.frmItemDesc)?.DataContext as frmItemDescViewModel;
            // Cancel goes through the popup's RequestClose handler, so the result guard and focus
            // restore run. Other page types are simply closed.
            if (descVm != null) descVm.Cancel();
            else _vm?.ClosePopup();
        }

        #endregion

        #region Double-Click Handler

        /// <summary>
        /// Handle double-click on grid row to open Update Item Description
        /// </summary>
        private void GrdSerialDetails_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            var selectedRow = GrdSerialDetails.SelectedItem as SerialDetailOutViewModel;
            // Only a checked row opens the description editor, and only when serial number
            // descriptions are maintained.
            if (selectedRow != null && selectedRow.IsSelected && CompSettings.MaintainItemSerialNoDescAlso)
            {
                _vm.UpdateItemDescCommand?.Execute(selectedRow);
            }
        }

        /// <summary>
        /// Toggle selection state for all rows in the list when header checkbox is clicked.
        /// </summary>
        private void ChkHeaderSelectAll_Click(object sender, RoutedEventArgs e)
        {
            if (!(sender is System.Windows.Controls.CheckBox chk))
                return;

            // Clicking the header fires once per state change (on → off → on),
            // so sync the dataset state with the checkbox's new value exactly once.
            if (chk.IsChecked == true)
            {
                if (_vm?.SelectAllCommand?.CanExecute(null) == true)
                    _vm.SelectAllCommand.Execute(null);
            }
            else
            {
                if (_vm?.ClearAllCommand?.CanExecute(null) == true)
                    _vm.ClearAllCommand.Execute(null);
            }
        }

        #endregion

        #region Keyboard Shortcuts

        /// <summary>
        /// Handle keyboard shortcuts for the page
        /// </summary>
        protected override void OnPreviewKeyDown(System.Windows.Input.KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);

            // With Alt held, WPF reports Key.System and puts the real key in SystemKey. Alt+F7
            // therefore arrives as System plus F7.
            var key = e.Key == System.Windows.Input.Key.System ? e.SystemKey : e.Key;
            bool altPressed = e.Key == System.Windows.Input.Key.System ||
                              (System.Windows.Input.Keyboard.Modifiers & System.Windows.Input.ModifierKeys.Alt) == System.Windows.Input.ModifierKeys.Alt;

            // F2 / Escape are routed by the open modal — inline popup takes priority.
            if (_vm != null && _vm.IsPopupOpen)
            {
                var descVm = (_vm.CurrentPopupPage as Views.frmItemDesc)?.DataContext as frmItemDescViewModel;
                if (descVm != null)
                {
                    // Alt+F2 is not treated as Done. Plain F2 returns even when Done cannot
                    // execute, so the page's OK never fires while the popup is open.
                    if (key == System.Windows.Input.Key.F2 && !altPressed)
                    {
                        if (descVm.DoneCommand?.CanExecute(null) == true)
                        {
                            descVm.DoneCommand.Execute(null);
                            e.Handled = true;
                        }
                        return;
                    }
                    else if (key == System.Windows.Input.Key.Escape)
                    {
                        descVm.Cancel();
                        e.Handled = true;
                        return;
                    }
                }
                // This also applies when the popup page is not a frmItemDesc: page shortcuts stay
                // blocked and the keys are left unhandled.
                return;
            }

            switch (key)
            {
                case System.Windows.Input.Key.F2:
                    // OK
                    if (_vm.OkCommand?.CanExecute(null) == true)
                    {
                        _vm.OkCommand.Execute(null);
                        e.Handled = true;
                    }
                    break;

                case System.Windows.Input.Key.F7:
                    // Alt+F7 = Next Serial No, F7 = Repeat Serial No
                    if (altPressed)
                    {
                        if (_vm.GenerateNextSerialNoCommand?.CanExecute(null) == true)
                        {
                            _vm.GenerateNextSerialNoCommand.Execute(null);
                            e.Handled = true;
                        }
                    }
                    else
                    {
                        if (_vm.RepeatSerialNoCommand?.CanExecute(null) == true)
                        {
                            _vm.RepeatSerialNoCommand.Execute(null);
                            e.Handled = true;
                        }
                    }
                    break;

                case System.Windows.Input.Key.Escape:
                    // Cancel
                    if (_vm.CancelCommand?.CanExecute(null) == true)
                    {
                        _vm.CancelCommand.Execute(null);
                        e.Handled = true;
                    }
                    break;
            }
        }

        #endregion
    }
}
