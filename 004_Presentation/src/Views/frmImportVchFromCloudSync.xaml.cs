/*
 * Shows the masters and vouchers received through cloud sync in two grids (lvMasters and
 * lvTransactions), lets the user tick rows for saving, and opens any row in its own edit form. The
 * view model raises request events; the page handles them by navigating to an account, item or
 * voucher page, first storing in its fields what must happen when that page returns. Page_Loaded
 * runs again when navigation comes back to this page. It consumes the stored state and hands the
 * result to the view model or to the voucher callback, and only reloads the lists when nothing is
 * pending. The checkbox handlers keep the ticked rows of each grid a contiguous block starting at
 * the top row.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Presentation.Controls;
using Presentation.Services;
using Presentation.ViewModels;
using Controller.Constants;

namespace Presentation.Views
{
    public partial class frmImportVchFromCloudSync : Page
    {
        private ImportVchFromCloudSyncViewModel viewModel;
        /// <summary>
        /// Ensures the automatic save in ViewModel_DataLoaded runs only on the first data load in
        /// this page's lifetime, not after every reload.
        /// </summary>
        private bool m_AutoDownloaded = false;
        /// <summary>
        /// Set just before navigating to a voucher form and consumed, then cleared, by Page_Loaded
        /// when that form returns here.
        /// </summary>
        private Func<long, Task> _pendingVoucherCallback;
        private Action<int, int, int> _pendingMasterCallback;
        /// <summary>
        /// The three pending values are stored when a master form is opened and overwritten by that
        /// form's save callback; Page_Loaded passes them to the view model.
        /// </summary>
        private int _pendingMasterAutoCode;
        private int _pendingMasterCode;
        private int _pendingMasterSelectedIndex;
        /// <summary>
        /// True once the opened master form has reported a save, or at once for a form opened in
        /// input mode 2; Page_Loaded reads it to choose between reporting the master and reloading.
        /// </summary>
        private bool _masterSaved;
        /// <summary>
        /// Guards that keep the row PropertyChanged subscriptions from being added twice across
        /// repeated DataLoaded events.
        /// </summary>
        private bool _masterCheckboxHandlersWired;
        private bool _transactionCheckboxHandlersWired;

        /// <summary>
        /// Invoked by QuitRec before the page navigates back or closes, so the owner hears of the
        /// close first.
        /// </summary>
        public Action OnFormClosed { get; set; }

        public frmImportVchFromCloudSync()
        {
            InitializeComponent();
            ThemeManager.Attach(this);

            // The settings are read once, here, so the extra columns are added after the columns
            // declared in XAML and do not change for the life of the page.
            if (Controller.Constants.CompSettings.Brokers)
            {
                lvTransactions.Columns.Add(new DataGridTextColumn
                {
                    Width = new DataGridLength(200),
                    Binding = new System.Windows.Data.Binding("BrokerName"),
                    Header = "Broker Name"
                });
            }

            // One column serves both settings; it is added once even when both settings are on.
            if (Controller.Constants.CompSettings.EWayBillReqd ||
                Controller.Constants.CompSettings.EInvoiceReq)
            {
                lvTransactions.Columns.Add(new DataGridTextColumn
                {
                    Width = new DataGridLength(180),
                    Binding = new System.Windows.Data.Binding("EInvEWayStatus"),
                    Header = "E-Way/E-Inv"
                });
            }

            // The view model is bound as DataContext before any handler is attached, so its events
            // can only reach this page after construction completes.
            viewModel = new ImportVchFromCloudSyncViewModel();
            DataContext = viewModel;

            viewModel.RequestClose += ViewModel_RequestClose;
            viewModel.DataLoaded += ViewModel_DataLoaded;
            // The wait cursor while the received masters and vouchers are saved.
            viewModel.ProcessingStarted += (s, e) => Mouse.OverrideCursor = Cursors.Wait;
            // Resets the cursor that ProcessingStarted set, returning the default cursor.
            viewModel.ProcessingCompleted += (s, e) => Mouse.OverrideCursor = null;
            viewModel.RequestOpenAccountForm += ViewModel_RequestOpenAccountForm;
            viewModel.RequestOpenItemForm += ViewModel_RequestOpenItemForm;
            viewModel.RequestOpenVoucherForm += ViewModel_RequestOpenVoucherForm;

            // Loaded fires again each time navigation returns to this page, and Page_Loaded relies
            // on this to pick up results from the forms it opened.
            Loaded += Page_Loaded;

            // PreviewKeyDown on the page tunnels before the grids' own handlers, so F2, F5 and
            // Escape work whichever grid has focus.
            this.PreviewKeyDown += Page_PreviewKeyDown;
        }

        /// <summary>
        /// Only forwards the values to the view model.
        /// </summary>
        public void SetUIDAndServiceURL(string uid, string serviceURL)
        {
            if (viewModel != null)
            {
                viewModel.UID = uid;
                viewModel.ServiceURL = serviceURL;
            }
        }

        /// <summary>
        /// Stores the received JSON text on the view model.
        /// </summary>
        public void SetVchJSONStr(string vchJSONStr)
        {
            if (viewModel != null)
            {
                viewModel.VchJSONStr = vchJSONStr;
            }
        }

        /// <summary>
        /// Handles three cases in priority order: a pending voucher callback, then a saved master,
        /// then a plain reload. Each of the first two returns, so coming back from a form never
        /// rebuilds the lists.
        /// </summary>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            if (_pendingVoucherCallback != null)
            {
                // The callback is cleared before it is invoked, so a later Loaded event cannot run
                // it a second time.
                var callback = _pendingVoucherCallback;
                _pendingVoucherCallback = null;

                // The static code is read and then zeroed together with OverrideSource, so the
                // next voucher form starts clean. If the user left the form without saving, the
                // code is still the 0 set before navigating, and the callback receives 0.
                var savedVchCode = Controller.Services.InvoiceService.LastSavedVchCode;
                Controller.Services.InvoiceService.LastSavedVchCode = 0;
                Controller.Services.InvoiceService.OverrideSource = 0;

                callback?.Invoke(savedVchCode);
                return;
            }

            if (_masterSaved)
            {
                // Cleared first so that the next Loaded without a new save falls through to a
                // reload.
                _masterSaved = false;
                int pendingAC = _pendingMasterAutoCode;
                int pendingMC = _pendingMasterCode;
                int pendingSI = _pendingMasterSelectedIndex;
                viewModel.HandleCloudSyncMasterSaved(pendingAC, pendingMC, pendingSI);
                return;
            }

            // Reached on the first load, or when the user returns from a form with nothing
            // pending.
            viewModel.ReloadCommand.Execute(null);
        }

        private void Page_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // F2 saves only while saving is enabled; otherwise the key is left unhandled.
            if (e.Key == Key.F2 && viewModel.CanSaveEnabled)
            {
                viewModel.SaveCommand.Execute(null);
                e.Handled = true;
            }
            else if (e.Key == Key.F5)
            {
                viewModel.ReloadCommand.Execute(null);
                e.Handled = true;
            }
            else if (e.Key == Key.Escape)
            {
                // While processing, Escape does not leave the page. After confirmation it sets
                // Processing to false; declining changes nothing.
                if (viewModel.Processing)
                {
                    if (PopupService.Instance.AskYesNo("Do you want to abort Operation ?", "Stop !!"))
                    {
                        viewModel.Processing = false;
                    }
                }
                else
                {
                    QuitRec();
                }
                e.Handled = true;
            }
        }

        /// <summary>
        /// Navigates back when the navigation service has history, and otherwise closes the popup.
        /// This lets the page work both as a navigated page and as a popup.
        /// </summary>
        private void QuitRec()
        {
            OnFormClosed?.Invoke();
            var navService = Presentation.Services.NavigationService.Instance;
            if (navService.CanGoBack)
                navService.GoBack();
            else
                PopupService.Instance.Close();
        }

        private void ViewModel_DataLoaded(object sender, EventArgs e)
        {
            // Focus goes to the first master row when there is one, and otherwise to the first
            // voucher row; with both grids empty, focus is left unchanged.
            if (viewModel.MasterItems.Count > 0)
            {
                lvMasters.Focus();
                lvMasters.SelectedIndex = 0;
            }
            else if (viewModel.TransactionItems.Count > 0)
            {
                lvTransactions.Focus();
                lvTransactions.SelectedIndex = 0;
            }

            // Wiring runs only once a grid has rows, and the flags inside each method make it
            // one-time.
            if (viewModel.MasterItems.Count > 0)
            {
                WireMasterCheckboxHandlers();
            }
            if (viewModel.TransactionItems.Count > 0)
            {
                WireTransactionCheckboxHandlers();
            }

            // Each handler is removed before it is added, so however many times DataLoaded fires,
            // every grid event has exactly one subscription.
            lvMasters.MouseDoubleClick -= LvMasters_MouseDoubleClick;
            lvMasters.MouseDoubleClick += LvMasters_MouseDoubleClick;
            lvMasters.PreviewKeyDown -= LvMasters_PreviewKeyDown;
            lvMasters.PreviewKeyDown += LvMasters_PreviewKeyDown;
            lvTransactions.MouseDoubleClick -= LvTransactions_MouseDoubleClick;
            lvTransactions.MouseDoubleClick += LvTransactions_MouseDoubleClick;
            lvTransactions.PreviewKeyDown -= LvTransactions_PreviewKeyDown;
            lvTransactions.PreviewKeyDown += LvTransactions_PreviewKeyDown;

            // With the auto-download setting on, the first load saves at once without any user
            // action; m_AutoDownloaded is set before Execute so that a load raised during the save
            // does not start another one.
            if (Controller.Constants.CompSettings.AutoDownloadCSVch && !m_AutoDownloaded)
            {
                m_AutoDownloaded = true;
                viewModel.SaveCommand.Execute(null);
            }
        }


        private void ViewModel_RequestClose(object sender, EventArgs e)
        {
            QuitRec();
        }

        /// <summary>
        /// Accepts only an AccountDTO and reports an error for any other type. Exceptions thrown
        /// while building or navigating are shown as a popup error rather than propagated.
        /// </summary>
        private void ViewModel_RequestOpenAccountForm(object sender, CloudSyncMasterEventArgs e)
        {
            try
            {
                var dto = e.DTO as Controller.DTOs.AccountDTO;
                if (dto == null)
                {
                    PopupService.Instance.ShowError("Failed to open Account form", "Invalid DTO type", null);
                    return;
                }

                // The DTO's parent group code is preferred. Only when it is 0 and a parent group
                // name is present is the name looked up as a group master. For example, a code of
                // 0 with a named group uses the looked-up code, and a nonzero code skips the
                // lookup.
                long parentGrpCode = dto.tmpParentGrpCode;
                if (parentGrpCode == 0 && !string.IsNullOrEmpty(dto.ParentGroup))
                {
                    parentGrpCode = Controller.Helpers.MasterHelper.MasterName2CodeIfExist(dto.ParentGroup, MasterConstants.AGRP_MAST);
                }

                // Parent group codes 116 and 117 open CustomerMast; any other code, including 0
                // from a failed lookup, opens FrmAccountOther.
                bool isCustomerType = (parentGrpCode == 116 || parentGrpCode == 117);

                // The event's values are stored before navigating, so Page_Loaded has them even if
                // the form's callback never fires.
                _masterSaved = false;
                _pendingMasterAutoCode = e.AutoCode;
                _pendingMasterCode = e.MasterCode;
                _pendingMasterSelectedIndex = e.SelectedIndex;

                Page targetPage;

                // In input mode 2 the existing master is opened by name, and _masterSaved is set
                // up front. On return, Page_Loaded reports the event's values whether or not
                // anything was saved.
                if (e.InputMode == 2)
                {
                    _masterSaved = true;
                    if (isCustomerType)
                    {
                        targetPage = new CustomerMast("Account", 2, e.MasterName ?? "");
                    }
                    else
                    {
                        targetPage = new FrmAccountOther("Account", 2, e.MasterName ?? "");
                    }
                }
                else
                {
                    if (isCustomerType)
                    {
                        var frm = new CustomerMast("Account", 1, "");
                        frm.LoadFromCloudSyncDTO(dto, e.OriginalJson, e.AutoCode, e.MasterCode, e.SelectedIndex);
                        // In input mode 1 the form is prefilled from the DTO and its original
                        // JSON. Only a save sets _masterSaved, so leaving the form without saving
                        // ends in a reload.
                        frm.SubscribeToCloudSyncSaveEvent((int autoCode, int masterCode, int selectedIndex) =>
                        {
                            _masterSaved = true;
                            _pendingMasterAutoCode = autoCode;
                            _pendingMasterCode = masterCode;
                            _pendingMasterSelectedIndex = selectedIndex;
                        });
                        targetPage = frm;
                    }
                    else
                    {
                        var frm = new FrmAccountOther("Account", 1, "");
                        frm.LoadFromCloudSyncDTO(dto, e.OriginalJson, e.AutoCode, e.MasterCode, e.SelectedIndex);
                        frm.SubscribeToCloudSyncSaveEvent((int autoCode, int masterCode, int selectedIndex) =>
                        {
                            _masterSaved = true;
                            _pendingMasterAutoCode = autoCode;
                            _pendingMasterCode = masterCode;
                            _pendingMasterSelectedIndex = selectedIndex;
                        });
                        targetPage = frm;
                    }
                }

                // Navigation is the last step, after all pending state has been recorded.
                Presentation.Services.NavigationService.Instance.NavigateTo(targetPage);
            }
            catch (Exception ex)
            {
                PopupService.Instance.ShowError("Failed to open Account form", ex.Message, null);
            }
        }

        /// <summary>
        /// Follows the same pattern as the account handler, but with ItemDTO and a single ItemMast
        /// form.
        /// </summary>
        private void ViewModel_RequestOpenItemForm(object sender, CloudSyncMasterEventArgs e)
        {
            try
            {
                var dto = e.DTO as Controller.DTOs.ItemDTO;
                if (dto == null)
                {
                    PopupService.Instance.ShowError("Failed to open Item form", "Invalid DTO type", null);
                    return;
                }

                _masterSaved = false;
                _pendingMasterAutoCode = e.AutoCode;
                _pendingMasterCode = e.MasterCode;
                _pendingMasterSelectedIndex = e.SelectedIndex;

                Page targetPage;
                if (e.InputMode == 2)
                {
                    // As for accounts, mode 2 marks the master as saved before the form opens.
                    _masterSaved = true;
                    targetPage = new ItemMast(2, e.MasterName ?? "");
                }
                else
                {
                    var frm = new ItemMast(1, "");
                    frm.LoadFromCloudSyncDTO(dto, e.OriginalJson, e.AutoCode, e.MasterCode, e.SelectedIndex);
                    // The save callback replaces the stored values with those the item form passes
                    // back.
                    frm.SubscribeToCloudSyncSaveEvent((int autoCode, int masterCode, int selectedIndex) =>
                    {
                        _masterSaved = true;
                        _pendingMasterAutoCode = autoCode;
                        _pendingMasterCode = masterCode;
                        _pendingMasterSelectedIndex = selectedIndex;
                    });
                    targetPage = frm;
                }

                Presentation.Services.NavigationService.Instance.NavigateTo(targetPage);
            }
            catch (Exception ex)
            {
                PopupService.Instance.ShowError("Failed to open Item form", ex.Message, null);
            }
        }

        /// <summary>
        /// Chooses the form from the voucher type. Payment and receipt follow the double-entry
        /// setting; journal, debit note, credit note and contra always use double entry; stock
        /// journal has its own page; production and unassemble are refused; every other type opens
        /// the invoice form.
        /// </summary>
        private void ViewModel_RequestOpenVoucherForm(object sender, CloudSyncVoucherEventArgs e)
        {
            try
            {
                short vchType = e.VchType;
                Page targetPage = null;

                if (vchType == VoucherConstants.PAYMENT || vchType == VoucherConstants.RECEIPT)
                {
                    if (Controller.Constants.CompSettings.DoubleEntry)
                    {
                        targetPage = CreateDoubleEntryPage(vchType, e);
                    }
                    else
                    {
                        targetPage = CreateSingleEntryPage(vchType, e);
                    }
                }
                else if (vchType == VoucherConstants.JOURNAL || vchType == VoucherConstants.DR_NOTE || vchType == VoucherConstants.CR_NOTE || vchType == VoucherConstants.CONTRA)
                {
                    targetPage = CreateDoubleEntryPage(vchType, e);
                }
                else if (vchType == VoucherConstants.STOCK_JOURNAL)
                {
                    int inputMode = e.InputMode;
                    // The existing voucher code is passed only in input mode 2 with a DTO;
                    // otherwise 0 is passed.
                    long vchCode = (inputMode == 2 && e.DTO != null) ? e.DTO.tmpVchCode : 0;
                    targetPage = new frmStockJournalVch(inputMode, vchCode);
                    // Preloading needs both the expected view model type and a DTO; without them
                    // the page still opens, but empty.
                    var vm = targetPage.DataContext as frmStockJournalVchViewModel;
                    if (vm != null && e.DTO != null)
                    {
                        vm.QuitAfterSaving = true;
                        vm.loadPreDefinedVchData(e.DTO);
                    }
                }
                else if (vchType == VoucherConstants.PRODUCTION || vchType == VoucherConstants.UNASSEMBLE)
                {
                    // The voucher is refused without navigating. VchCodeResult becomes 0 and no
                    // callback is stored.
                    PopupService.Instance.ShowError("Not Supported", "Production / Unassemble voucher type is not yet supported in the new UI. Please use batch save.", null);
                    e.VchCodeResult = 0;
                    return;
                }
                else
                {
                    targetPage = CreateInvoicePage(vchType, e);
                }

                // The factories return null when the page's DataContext is not the expected view
                // model; in that case nothing opens and the result is 0.
                if (targetPage == null)
                {
                    e.VchCodeResult = 0;
                    return;
                }

                if (e.DTO != null)
                {
                    // The DTO's source is published for the opened form to use; Page_Loaded resets
                    // it to 0 when the form returns.
                    Controller.Services.InvoiceService.OverrideSource = e.DTO.Source;
                }

                // Zeroed before navigating so that a code left over from an earlier save cannot be
                // reported for this voucher.
                Controller.Services.InvoiceService.LastSavedVchCode = 0;
                // Stored so that Page_Loaded can deliver the saved code when this page is shown
                // again.
                _pendingVoucherCallback = e.OnCompleted;
                Presentation.Services.NavigationService.Instance.NavigateTo(targetPage);
            }
            catch (Exception ex)
            {
                PopupService.Instance.ShowError("Failed to open Voucher form", ex.Message, null);
                e.VchCodeResult = 0;
            }
        }

        /// <summary>
        /// Input mode is cast to short for this constructor. Invoices always set
        /// LoadDataFromCSMobileApp, and a row that cannot be edited opens in view-only mode.
        /// </summary>
        private Page CreateInvoicePage(short vchType, CloudSyncVoucherEventArgs e)
        {
            var frm = new CreateInvoice(vchType, (short)e.InputMode);
            var vm = frm.DataContext as CreateInvoiceViewModel;
            if (vm == null)
                return null;

            // QuitAfterSaving is set on every voucher form opened here, so a save leaves the form
            // and brings Loaded back to this page.
            vm.QuitAfterSaving = true;
            vm.LoadDataFromCSMobileApp = true;
            if (!e.CanEdit)
                vm.IsViewOnlyMode = true;

            vm.loadPreDefinedVchData(e.DTO);
            return frm;
        }

        /// <summary>
        /// Unlike invoices, LoadDataFromCSMobileApp is set only for receipts.
        /// </summary>
        private Page CreateDoubleEntryPage(short vchType, CloudSyncVoucherEventArgs e)
        {
            var frm = new CreateAccVchDoubleEntry(vchType, e.InputMode);
            var vm = frm.DataContext as CreateAccVchDoubleEntryViewModel;
            if (vm == null)
                return null;

            vm.QuitAfterSaving = true;
            if (vchType == VoucherConstants.RECEIPT)
                vm.LoadDataFromCSMobileApp = true;

            vm.loadPreDefinedVchData(e.DTO);
            return frm;
        }

        /// <summary>
        /// Mirrors CreateDoubleEntryPage, using the single-entry form and view model.
        /// </summary>
        private Page CreateSingleEntryPage(short vchType, CloudSyncVoucherEventArgs e)
        {
            var frm = new CreateAccVchSingleEntry(vchType, e.InputMode);
            var vm = frm.DataContext as CreateAccVchSingleEntryViewModel;
            if (vm == null)
                return null;

            vm.QuitAfterSaving = true;
            if (vchType == VoucherConstants.RECEIPT)
                vm.LoadDataFromCSMobileApp = true;

            vm.loadPreDefinedVchData(e.DTO);
            return frm;
        }

        private void WireMasterCheckboxHandlers()
        {
            // DataLoaded calls this after every reload and refresh. Once wired, rows added later
            // get the handler through CollectionChanged, so wiring again would make one tick
            // run the ordering check, and its prompt, more than once.
            if (_masterCheckboxHandlersWired) return;
            _masterCheckboxHandlersWired = true;
            // Rows already present are subscribed one by one, and rows added later are subscribed
            // by the CollectionChanged handler. Removed rows keep their handler, but IndexOf then
            // returns -1 and their changes are ignored.
            foreach (var row in viewModel.MasterItems)
            {
                row.PropertyChanged += MasterItem_PropertyChanged;
            }
            viewModel.MasterItems.CollectionChanged += (s, e) =>
            {
                if (e.NewItems != null)
                {
                    foreach (MasterImportItem row in e.NewItems)
                    {
                        row.PropertyChanged += MasterItem_PropertyChanged;
                    }
                }
            };
        }

        private void WireTransactionCheckboxHandlers()
        {
            // Same one-time guard and wiring as for masters, applied to the voucher rows.
            if (_transactionCheckboxHandlersWired) return;
            _transactionCheckboxHandlersWired = true;
            foreach (var row in viewModel.TransactionItems)
            {
                row.PropertyChanged += TransactionItem_PropertyChanged;
            }
            viewModel.TransactionItems.CollectionChanged += (s, e) =>
            {
                if (e.NewItems != null)
                {
                    foreach (TransactionImportItem row in e.NewItems)
                    {
                        row.PropertyChanged += TransactionItem_PropertyChanged;
                    }
                }
            };
        }

        private void MasterItem_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Reacts only to IsSelected changes, and passes the row's current position in the list
            // to the ordering check.
            if (e.PropertyName == nameof(MasterImportItem.IsSelected))
            {
                var masterItem = sender as MasterImportItem;
                if (masterItem == null) return;
                int rowIndex = viewModel.MasterItems.IndexOf(masterItem);
                if (rowIndex < 0) return;
                HandleMasterCheckboxChange(rowIndex);
            }
        }

        private void TransactionItem_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(TransactionImportItem.IsSelected))
            {
                var txItem = sender as TransactionImportItem;
                if (txItem == null) return;
                int rowIndex = viewModel.TransactionItems.IndexOf(txItem);
                if (rowIndex < 0) return;
                HandleVoucherCheckboxChange(rowIndex);
            }
        }

        private void LvMasters_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Double-click opens the selected master. The finally block restores the cursor even
            // when OpenMast throws.
            if (lvMasters.SelectedIndex >= 0)
            {
                Mouse.OverrideCursor = Cursors.Wait;
                try
                {
                    viewModel.OpenMast(lvMasters.SelectedIndex);
                }
                finally
                {
                    Mouse.OverrideCursor = null;
                }
            }
        }

        private void LvMasters_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Return does the same as a double-click and marks the key as handled.
            if (e.Key == Key.Return && lvMasters.SelectedIndex >= 0)
            {
                Mouse.OverrideCursor = Cursors.Wait;
                try
                {
                    viewModel.OpenMast(lvMasters.SelectedIndex);
                }
                finally
                {
                    Mouse.OverrideCursor = null;
                }
                e.Handled = true;
            }
        }

        /// <summary>
        /// Awaits OpenVch, so the wait cursor stays until the returned task completes or faults.
        /// </summary>
        private async void LvTransactions_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (lvTransactions.SelectedIndex >= 0)
            {
                Mouse.OverrideCursor = Cursors.Wait;
                try
                {
                    await viewModel.OpenVch(lvTransactions.SelectedIndex);
                }
                finally
                {
                    Mouse.OverrideCursor = null;
                }
            }
        }

        /// <summary>
        /// Keyboard counterpart of the voucher double-click.
        /// </summary>
        private async void LvTransactions_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return && lvTransactions.SelectedIndex >= 0)
            {
                Mouse.OverrideCursor = Cursors.Wait;
                try
                {
                    await viewModel.OpenVch(lvTransactions.SelectedIndex);
                }
                finally
                {
                    Mouse.OverrideCursor = null;
                }
                e.Handled = true;
            }
        }

        /// <summary>
        /// Keeps the ticked masters a prefix of the list. Ticking row 3 while row 2 is unticked
        /// asks first: yes ticks rows 0 to 2, no unticks row 3 again. Auto-ticking goes top-down,
        /// so each re-entered call finds every row above already ticked and asks nothing.
        /// </summary>
        private void HandleMasterCheckboxChange(int rowIndex)
        {
            if (rowIndex < 0 || rowIndex >= viewModel.MasterItems.Count)
                return;

            if (viewModel.MasterItems[rowIndex].IsSelected)
            {
                for (int i = rowIndex - 1; i >= 0; i--)
                {
                    if (!viewModel.MasterItems[i].IsSelected)
                    {
                        if (PopupService.Instance.AskYesNo("All entries above this need to be selected first for selecting this. Do you want to do it automatically ?", "Invalid Selection!"))
                        {
                            for (int j = 0; j < rowIndex; j++)
                                viewModel.MasterItems[j].IsSelected = true;
                            break;
                        }
                        viewModel.MasterItems[rowIndex].IsSelected = false;
                        return;
                    }
                }
            }
            else
            {
                // Unticking is the mirror case. Unticking row 1 while row 3 is ticked asks first:
                // yes unticks from the last row up to row 2, no re-ticks row 1.
                for (int i = rowIndex + 1; i < viewModel.MasterItems.Count; i++)
                {
                    if (viewModel.MasterItems[i].IsSelected)
                    {
                        if (PopupService.Instance.AskYesNo("All entries below this need to be unselected first for unselecting this. Do you want to do it automatically ?", "Invalid Selection!"))
                        {
                            for (int j = viewModel.MasterItems.Count - 1; j > rowIndex; j--)
                                viewModel.MasterItems[j].IsSelected = false;
                            break;
                        }
                        viewModel.MasterItems[rowIndex].IsSelected = true;
                        return;
                    }
                }
            }

            // Any ticked master enables save. Save is disabled only when no master is ticked and
            // VchCol is empty, so entries in VchCol keep save enabled even with every master
            // unticked.
            bool atLeastOneSelected = false;
            for (int i = 0; i < viewModel.MasterItems.Count; i++)
            {
                if (viewModel.MasterItems[i].IsSelected)
                {
                    atLeastOneSelected = true;
                    viewModel.CanSaveEnabled = true;
                    break;
                }
            }
            if (!atLeastOneSelected && viewModel.VchCol.Count == 0)
            {
                viewModel.CanSaveEnabled = false;
                viewModel.SelectAllChecked = false;
            }
        }

        /// <summary>
        /// Applies the same prefix rule to the voucher rows, with the same prompts and reversals as
        /// for masters.
        /// </summary>
        private void HandleVoucherCheckboxChange(int rowIndex)
        {
            if (rowIndex < 0 || rowIndex >= viewModel.TransactionItems.Count)
                return;

            if (viewModel.TransactionItems[rowIndex].IsSelected)
            {
                for (int i = rowIndex - 1; i >= 0; i--)
                {
                    if (!viewModel.TransactionItems[i].IsSelected)
                    {
                        if (PopupService.Instance.AskYesNo("All entries above this need to be selected first for selecting this. Do you want to do it automatically ?", "Invalid Selection!"))
                        {
                            for (int j = 0; j < rowIndex; j++)
                                viewModel.TransactionItems[j].IsSelected = true;
                            break;
                        }
                        viewModel.TransactionItems[rowIndex].IsSelected = false;
                        return;
                    }
                }
            }
            else
            {
                for (int i = rowIndex + 1; i < viewModel.TransactionItems.Count; i++)
                {
                    if (viewModel.TransactionItems[i].IsSelected)
                    {
                        if (PopupService.Instance.AskYesNo("All entries below this need to be unselected first for unselecting this. Do you want to do it automatically ?", "Invalid Selection!"))
                        {
                            for (int j = viewModel.TransactionItems.Count - 1; j > rowIndex; j--)
                                viewModel.TransactionItems[j].IsSelected = false;
                            break;
                        }
                        viewModel.TransactionItems[rowIndex].IsSelected = true;
                        return;
                    }
                }
            }

            // With no voucher row and no master row ticked, save is disabled and the select-all
            // box is cleared.
            bool atLeastOneSelected = false;
            for (int i = 0; i < viewModel.TransactionItems.Count; i++)
            {
                if (viewModel.TransactionItems[i].IsSelected)
                {
                    atLeastOneSelected = true;
                    viewModel.CanSaveEnabled = true;
                    break;
                }
            }
            if (!atLeastOneSelected && !viewModel.MasterItems.Any(m => m.IsSelected))
            {
                viewModel.CanSaveEnabled = false;
                viewModel.SelectAllChecked = false;
            }
        }

        /// <summary>
        /// Both header boxes share these two handlers, and ApplySelectAll tells them apart by the
        /// sender.
        /// </summary>
        private void ChkSelectAllHeader_Checked(object sender, RoutedEventArgs e)
        {
            ApplySelectAll(true, sender as CheckBox);
        }

        private void ChkSelectAllHeader_Unchecked(object sender, RoutedEventArgs e)
        {
            ApplySelectAll(false, sender as CheckBox);
        }

        /// <summary>
        /// The source is compared by reference with the two named header boxes; any other sender,
        /// including null, changes nothing.
        /// </summary>
        private void ApplySelectAll(bool isChecked, CheckBox source)
        {
            if (viewModel == null) return;

            if (source == ChkSelectAllMastersHeader)
            {
                // Rows are ticked from top to bottom and unticked from bottom to top. When ticking,
                // each row's predecessors are therefore already ticked by the time its change
                // handler checks them.
                for (int k = 0; k < viewModel.MasterItems.Count; k++)
                {
                    // For example, with 3 rows, ticking visits indexes 0, 1, 2 and unticking
                    // visits 2, 1, 0, so the ordering check never needs to prompt.
                    var item = viewModel.MasterItems[isChecked ? k : viewModel.MasterItems.Count - 1 - k];
                    item.IsSelected = isChecked;
                }
            }
            else if (source == ChkSelectAllTransactionsHeader)
            {
                // Same ordering for voucher rows, so unticking goes from the last row upward and
                // each row's successors are already clear.
                for (int k = 0; k < viewModel.TransactionItems.Count; k++)
                {
                    var item = viewModel.TransactionItems[isChecked ? k : viewModel.TransactionItems.Count - 1 - k];
                    item.IsSelected = isChecked;
                }
            }
        }
    }
}
