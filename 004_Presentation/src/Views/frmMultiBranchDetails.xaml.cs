/*
 * Runs the page that edits a branch record: it wires its view model, the field validators, a
 * warehouse (material centre) grid and the page hotkeys. Most field validators let focus move on
 * and leave errors to Save, and they skip their work whenever isNavigationBypass reports that the
 * user is leaving the page. Column 1 of the grid and vm.MaterialCentreNames are synced both ways:
 * edits and row deletions rebuild the list from the grid, and refreshMaterialCentreGrid writes the
 * list back into the grid. When the user returns from a child page or closes a popup, page_Loaded
 * and the popup-close handler put focus back on the launching control through a deferred
 * dispatcher call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Controller.Helpers;
using Presentation.ViewModels;
using Controller;
using Newtonsoft.Json;
using System.Windows.Threading;
using Presentation.Services;
using Presentation.Data;
using Presentation.Controls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Navigation;
using Controller.Constants;

namespace Presentation.Views
{
    public partial class frmMultiBranchDetails : Page
    {

        /// <summary>
        /// Created in the constructor before initializeControls runs, because the control setup
        /// reads vm.StateList and vm.MaterialCentreNames.
        /// </summary>
        frmMultiBranchDetailsViewModel vm;
        /// <summary>
        /// The grid gets exactly this many rows, numbered 1 to 999. List entries past this count
        /// are never shown in the grid.
        /// </summary>
        private const int MAX_ROW_INGRID_MC = 999;

        /// <summary>
        /// Nothing here clears it once it is set. While it is true, isNavigationBypass returns
        /// true, so the validators stay quiet while the page goes back.
        /// </summary>
        private bool _isClosing;   // set by Escape handler

        // Guards the PopupBranchName.IsOpen = false we issue after a toolbar
        // button return. Closing the popup can yank keyboard focus off the page,
        // and that LostFocus+validation must not re-run or reopen the popup.
        private bool _restoringButtonFocus;

        /// <summary>
        /// Order matters: InitializeComponent creates the named controls, and the view model must
        /// exist before initializeControls reads its lists.
        /// </summary>
        public frmMultiBranchDetails()
        {
            InitializeComponent();
            ThemeManager.Attach(this);

            vm = new frmMultiBranchDetailsViewModel();
            this.DataContext = vm;

            // Go back when the view model asks to close.
            vm.RequestClose += (s, e) => Presentation.Services.NavigationService.Instance.GoBack();

            // The view model asks for the grid to be rewritten from MaterialCentreNames, for
            // example after branch-name validation changes that list.
            vm.RequestMaterialCentreGridRefresh += (s, e) => refreshMaterialCentreGrid();

            // Return from an assist popup: focus the branch-name field.
            vm.RequestFocusBranchName += (s, e) => TxtBranchName.Focus();

            // Initialize controls
            initializeControls();


            TxtShortName.ValidateEntry += TxtShortName_ValidateEntry;
            TxtBranchName.ValidateEntry += TxtBranchName_ValidateEntry;
            grdMaterialCentre.MyGridTextChanged += MaterialCentre_TextChanged;
            TxtCompanyName.ValidateEntry += TxtCompanyName_ValidateEntry;
            TxtAlias.ValidateEntry += TxtAlias_ValidateEntry;
            grdMaterialCentre.ValidateCol += grdMaterialCentre_ValidateCol;
            grdMaterialCentre.MyRowDeleted += grdMaterialCentre_MyRowDeleted;
            // Leaving the grid re-checks the warning. MaterialCentre_TextChanged skips the
            // re-check once the list is empty, and this covers that case.
            grdMaterialCentre.LostFocus += (s, e) => vm.reCheckMCWarning();
            //page-level Tunnel PreviewKeyDown hotkeys
            PreviewKeyDown += page_PreviewKeyDown;

            // Restore focus when the page is shown again.
            Loaded += page_Loaded;

            // Return focus to the triggering assist button after its popup closes.
            vm.PropertyChanged += (s, e) =>
            {
                // Reacts only when IsPopupOpen changes to false, not when a popup opens.
                if (e.PropertyName == nameof(vm.IsPopupOpen) && !vm.IsPopupOpen)
                {
                    // ADD is the mode that Alt+M starts from the branch-name field, so focus goes
                    // straight back there.
                    if (vm.BranchPopupInputMode == frmMultiBranchDetailsViewModel.BPInputMode.ADD)
                    {
                        // Inline Branch Master popup: return to the branch-name field.
                        TxtBranchName.Focus();
                    }
                    else
                    {
                        // Any other mode returns focus to the Add Branch Master button, deferred
                        // so the popup has settled first.
                        focusButtonAfterReturn(BtnAddBranchMaster);
                    }
                }
            };

        }

        private void TxtCompanyName_ValidateEntry(object sender, ValidateEntryEventArgs e)
        {
            // Always allow focus to move — error shows on Save.
            e.IsValid = true;
            // On a bypass, IsValid is already true and the lost-focus processing is skipped.
            if (isNavigationBypass()) return;
            vm.txtCompName_MyLostFocus();
        }

        private void TxtAlias_ValidateEntry(object sender, ValidateEntryEventArgs e)
        {
            if (isNavigationBypass()) { e.IsValid = true; return; }
            // Unlike the company and branch name fields, the alias result can stop focus from
            // leaving the field.
            e.IsValid = vm.txtBranchCode_ValidateEntry();
        }

        private void grdMaterialCentre_ValidateCol(object sender, BusyGrid.ValidateColEventArgs e)
        {
            // Only column 1, the warehouse name, is checked. Blank cells always pass.
            if (e.p_ColNo != 1) return;

            var val = grdMaterialCentre.GetGridText(e.p_RowNo, 1);
            if (string.IsNullOrWhiteSpace(val)) return;

            // The trimmed text must name an existing MC_MAST master; "  Main " is looked up as
            // "Main". If it does not, the edit is cancelled and the message is shown.
            if (!MasterHelper.MasterNameExist(val.Trim(), MasterConstants.MC_MAST, false))
            {
                e.Cancel = true;
                e.ErrorMessage = "Invalid Warehouse.";
            }
        }//grdMaterialCentre_ValidateCol


        private void grdMaterialCentre_MyRowDeleted(object sender, BusyGrid.MyRowDeletedEventArgs e)
        {
            // Rebuilds the list from every row and drops blank cells, so list positions can differ
            // from grid rows. For example, rows "A", "", "B" give the list [A, B].
            vm.MaterialCentreNames.Clear();
            for (int r = 0; r < grdMaterialCentre.RowCount; r++)
            {
                var val = grdMaterialCentre.GetGridText(r, 1);
                if (!string.IsNullOrWhiteSpace(val))
                    vm.MaterialCentreNames.Add(val.Trim());
            }
            // The warning is re-checked even when the list ends up empty, unlike on a text edit.
            vm.reCheckMCWarning();
        }//grdMaterialCentre_MyRowDeleted


        private void TxtBranchName_ValidateEntry(object sender, ValidateEntryEventArgs e)
        {
            e.IsValid = true;   // always allow focus to move — error shows on Save
            if (isNavigationBypass()) return;

            // Branch validation can change MaterialCentreNames, so the grid is refreshed from the
            // list afterwards.
            vm.validateBranchName();
            refreshMaterialCentreGrid();
        }

        // Fires whenever a MC cell is edited by any means (typing, paste, clear).
        // Keeps the observable list in sync so OnPropertyChanged can react.
        private void MaterialCentre_TextChanged(object sender, BusyGrid.MyGridTextChangedEventArgs e)
        {
            // Uses the same full rescan as row deletion, over all RowCount rows, on every edit.
            vm.MaterialCentreNames.Clear();
            for (int r = 0; r < grdMaterialCentre.RowCount; r++)
            {
                var val = grdMaterialCentre.GetGridText(r, 1);
                if (!string.IsNullOrWhiteSpace(val))
                    vm.MaterialCentreNames.Add(val.Trim());
            }
            // When the last name is cleared, the re-check is skipped here; the grid's LostFocus
            // handler runs it instead.
            if (vm.MaterialCentreNames.Count > 0)
                vm.reCheckMCWarning();
        }//MaterialCentre_TextChanged

        private void refreshMaterialCentreGrid()
        {
            // Detached so the writes below do not re-enter MaterialCentre_TextChanged and rebuild
            // the list while it is being read. The finally block reattaches the handler even if a
            // write throws.
            grdMaterialCentre.MyGridTextChanged -= MaterialCentre_TextChanged;
            try
            {
                for (int r = 0; r < grdMaterialCentre.RowCount; r++)
                {
                    // Row r takes list entry r, and rows past the end of the list are blanked. For
                    // example, the list [A, B] writes A, B and then "" into every row from 2
                    // onward. Null entries become "".
                    string newVal =
                        r < vm.MaterialCentreNames.Count
                            ? vm.MaterialCentreNames[r] ?? ""
                            : "";

                    grdMaterialCentre.SetGridText(r, 1, newVal);
                }
            }
            finally
            {
                grdMaterialCentre.MyGridTextChanged += MaterialCentre_TextChanged;
            }
        }//refreshMaterialCentreGrid

        private void TxtShortName_ValidateEntry(object sender, ValidateEntryEventArgs e)
        {
            if (isNavigationBypass()) { e.IsValid = true; return; }
            // The short-name result can stop focus from leaving the field.
            e.IsValid = vm.validateShortName();
        }

        // True while the user is navigating away by clicking a toolbar / sidebar.
        // Skip all per-field popups so only the final validation message shows.
        private bool isNavigationBypass()
        {
            // Escape-driven closing and the focus moves this page makes itself both count as
            // bypasses.
            if (_isClosing) return true;
            if (_restoringButtonFocus) return true;   // our own post-return focus change
            // A mouse click that is still in progress is taken as the cause of the focus loss. The
            // code walks up the visual tree from the element under the pointer, and any ancestor
            // that is a top bar, side bar or window button counts as navigating away.
            if (Mouse.LeftButton == MouseButtonState.Pressed)
            {
                var target = Mouse.DirectlyOver as DependencyObject;
                while (target != null)
                {
                    if (target is TopBarMenuMaster || target is TopBar ||
                        target is SideBar || target is WindowControlButtons)
                        return true;
                    target = VisualTreeHelper.GetParent(target);
                }
            }
            return false;
        }



        private void page_Loaded(object sender, RoutedEventArgs e)
        {
            // Consume the no-focus flag FIRST so it can never leak into the
            // next visit, whichever branch below runs.
            bool suppressFocus = MasterFormHelper.SuppressPageFocusOnReturn;
            MasterFormHelper.SuppressPageFocusOnReturn = false;

            frmMultiBranchDetailsViewModel.tagLog(
                $"page_Loaded: suppress={suppressFocus} VatGst={vm.FocusVatGstOnNextLoad} " +
                $"VchSeries={vm.FocusVchSeriesBtnOnNextLoad} MastSeries={vm.FocusMasterSeriesBtnOnNextLoad} " +
                $"CreateSeries={vm.FocusCreateSeriesBtnOnNextLoad} CreateUser={vm.FocusCreateUserBtnOnNextLoad} " +
                $"CreateMc={vm.FocusCreateMcBtnOnNextLoad}");

            // At most one return target is used per load, in this order. Each branch clears only
            // its own flag, so any other flags stay set for the next load.
            if (vm.FocusVatGstOnNextLoad)
            {
                vm.FocusVatGstOnNextLoad = false;
                focusButtonAfterReturn(BtnConfigureGST);
            }
            else if (vm.FocusVchSeriesBtnOnNextLoad)
            {
                vm.FocusVchSeriesBtnOnNextLoad = false;
                focusButtonAfterReturn(BtnSelectVoucherSeriesGroup);
            }
            else if (vm.FocusMasterSeriesBtnOnNextLoad)
            {
                vm.FocusMasterSeriesBtnOnNextLoad = false;
                focusButtonAfterReturn(BtnSelectMasterSeriesGroup);
            }
            else if (vm.FocusCreateSeriesBtnOnNextLoad)
            {
                vm.FocusCreateSeriesBtnOnNextLoad = false;
                // Falls back to the Add Branch Master button when the create button is hidden.
                focusButtonAfterReturn(BtnCreateSeriesGroup, BtnAddBranchMaster);
            }
            else if (vm.FocusCreateUserBtnOnNextLoad)
            {
                vm.FocusCreateUserBtnOnNextLoad = false;
                focusButtonAfterReturn(BtnCreateUser, BtnAddBranchMaster);
            }
            else if (vm.FocusCreateMcBtnOnNextLoad)
            {
                vm.FocusCreateMcBtnOnNextLoad = false;
                focusButtonAfterReturn(BtnCreateMaterialCentre, BtnAddBranchMaster);
            }
            else if (suppressFocus)
            {
                // Keep the current focus; do NOT move to TxtBranchName.
                return;
            }
            else
            {
                // The default on a plain load is the branch-name field.
                TxtBranchName.Focus();
            }
        }

        // Put focus on the button the user last clicked once this page is on
        // screen again. ContextIdle runs only after layout and the launched
        // popup have settled. Then close the leftover branch-name popup.
        private void focusButtonAfterReturn(UIElement target, UIElement fallback = null)
        {
            // ContextIdle priority makes this run after pending layout and input work.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                // Set around Focus and the popup close, so the ValidateEntry handlers they trigger
                // take the bypass path. Cleared in finally.
                _restoringButtonFocus = true;
                try
                {
                    // A hidden target gives way to the fallback. With no fallback, the hidden
                    // target is still tried, and the log records whether Focus succeeded.
                    UIElement b = target.IsVisible ? target : (fallback ?? target);
                    bool focused = b.Focus();
                    PopupBranchName.IsOpen = false;
                    frmMultiBranchDetailsViewModel.tagLog(
                        $"focusButtonAfterReturn: target={(b as FrameworkElement)?.Name} ok={focused} " +
                        $"focused={(Keyboard.FocusedElement as FrameworkElement)?.Name ?? Keyboard.FocusedElement?.GetType().Name ?? "<none>"}");
                }
                finally { _restoringButtonFocus = false; }
            }), System.Windows.Threading.DispatcherPriority.ContextIdle);
        }


        /// <summary>
        /// Field limits are set through MaxChar, and the master-backed fields get their browse list
        /// and list box attached.
        /// </summary>
        private void initializeControls()
        {
            // Branch Name
            TxtBranchName.BoxType = 5;
            TxtBranchName.MaxChar = 20;
            TxtBranchName.MasterType = MasterConstants.BRANCH_MAST;
            TxtBranchName.UpdateBrowse(new CBrHelp1 { MaxElmt = 5, ShowAllMasters = false, RecType = 59 }, false);
            TxtBranchName.UpdateListBox(LstBranchName);

            // Address fields
            TxtAlias.BoxType = 0;
            TxtAlias.MaxChar = 5;

            TxtCompanyName.BoxType = 0;
            TxtCompanyName.MaxChar = 40;

            TxtPrintName.BoxType = 0;
            TxtPrintName.MaxChar = 60;

            TxtShortName.BoxType = 0;
            TxtShortName.MaxChar = 10;


            TxtAddress1.BoxType = 0;
            TxtAddress1.MaxChar = 40;

            TxtAddress2.BoxType = 0;
            TxtAddress2.MaxChar = 40;

            TxtAddress3.BoxType = 0;
            TxtAddress3.MaxChar = 40;

            TxtAddress4.BoxType = 0;
            TxtAddress4.MaxChar = 40;

            // IT PAN, Ward, Phone, Fax, Email
            TxtITPAN.BoxType = 0;
            TxtITPAN.MaxChar = 20;

            TxtWard.BoxType = 0;
            TxtWard.MaxChar = 20;

            TxtTelNo.BoxType = 0;
            TxtTelNo.MaxChar = 40;

            TxtFax.BoxType = 0;
            TxtFax.MaxChar = 30;

            TxtEmail.BoxType = 0;
            TxtEmail.MaxChar = 80;
            // Specify State list
            TxtSpecifyState.BoxType = 4;
            TxtSpecifyState.MaxChar = 40;
            // The element count is taken from StateList as it stands when the page is built.
            TxtSpecifyState.MaxElmt = vm.StateList.Count;

            LstSpecifyState.Visibility = Visibility.Visible;
            // WPF throws if ItemsSource is set while Items still holds entries, so Items is
            // cleared first.
            LstSpecifyState.Items.Clear();
            LstSpecifyState.ItemsSource = vm.StateList;
            TxtSpecifyState.UpdateListBox(LstSpecifyState);
            TxtSpecifyState.ShowListAtStartup = true;

            // Series groups
            TxtVoucherSeriesGroup.BoxType = 5;
            TxtVoucherSeriesGroup.MaxChar = 40;
            TxtVoucherSeriesGroup.MasterType = MasterConstants.VCH_SERIES_GRP_MAST;
            TxtVoucherSeriesGroup.UpdateBrowse(new CBrHelp1 { MaxElmt = 5, ShowAllMasters = false, RecType = 51 }, false);
            TxtVoucherSeriesGroup.UpdateListBox(LstVoucherSeriesGroup);




            TxtMasterSeriesGroup.BoxType = 5;
            TxtMasterSeriesGroup.MaxChar = 40;
            TxtMasterSeriesGroup.MasterType = MasterConstants.MAST_SERIES_GRP_MAST;
            TxtMasterSeriesGroup.UpdateBrowse(new CBrHelp1 { MaxElmt = 5, ShowAllMasters = false, RecType = 58 }, false);
            TxtMasterSeriesGroup.UpdateListBox(LstMasterSeriesGroup);


            // Material Centre grid
            setupMaterialCentreGrid();
        }

        private void setupMaterialCentreGrid()
        {

            grdMaterialCentre.FixedCols = 1;
            grdMaterialCentre.GridHeight = 320;

            var colDefs = new List<GridColDef>
            {
                new GridColDef { Name = "#", Width = 60, IsReadOnly = true },
                new GridColDef
                {
                    Name = "Warehouse Name", Width = 240,
                    EditorType = "QuaraNex",
                    Hint = "Enter warehouse name",
                    BoxType = 5,
                    HasList = true,
                    MasterType = MasterConstants.MC_MAST,
                    RecType = 10,
                    MaxElmt = 5,
                    ShowAllMasters = false,
                    ShowListAtStartup = true,
                    MaxChar = 40
                }
            };

            // Rows are added before the columns are loaded, and the row count is fixed here.
            grdMaterialCentre.AddRows(MAX_ROW_INGRID_MC);
            // GetRange(1, Count - 1) skips the "#" definition, so only the warehouse column is
            // loaded. Column 0 is the fixed column and its header and width are set separately.
            grdMaterialCentre.LoadColumns(colDefs.GetRange(1, colDefs.Count - 1));

            grdMaterialCentre.SetColumnHeader(0, "#");
            grdMaterialCentre.SetColumnWidth(0, 60);

            for (int row = 0; row < MAX_ROW_INGRID_MC; row++)
            {
                // Writes the row numbers 1 to 999 and seeds column 1 from whatever list the view
                // model holds when the page is built.
                grdMaterialCentre.SetGridText(row, 0, (row + 1).ToString());
                if (row < vm.MaterialCentreNames.Count)
                    grdMaterialCentre.SetGridText(row, 1, vm.MaterialCentreNames[row] ?? "");
            }

            var editors = new List<QuaraNex>
            {
                new QuaraNex { Hint = "Enter material centre name" }
            };
            grdMaterialCentre.AssignEditors(editors);
        }

        /// <summary>
        /// PreviewKeyDown tunnels, so the page sees these keys before the focused control does.
        /// </summary>
        private void page_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                // The first Escape closes an open popup. Escape with no popup open marks the page
                // as closing and goes back.
                if (vm.IsPopupOpen)
                {
                    vm.ClosePopup(); e.Handled = true;
                }
                else
                {
                    // Set before GoBack so the validators triggered by focus loss during
                    // navigation take the bypass path.
                    _isClosing = true;
                    Presentation.Services.NavigationService.Instance.GoBack();
                }
                e.Handled = true;
                return;
            }
            // While a popup is open, every key other than Escape is left to the popup.
            if (vm.IsPopupOpen) return;

            // Runs on every key press that reaches this point, before any hotkey is handled.
            vm.recomputeBranchCode();

            if (e.Key == Key.F2)
            {
                // Validates the branch name first when focus is in that field, because its
                // ValidateEntry has not run yet.
                if (TxtBranchName.IsKeyboardFocusWithin)
                    vm.validateBranchName();
                vm.saveRecPublic();
                e.Handled = true;
            }
            else if (e.Key == Key.F8)
            {
                vm.delRec();
                e.Handled = true;
            }
            else if (e.SystemKey == Key.M && (Keyboard.Modifiers & ModifierKeys.Alt) == ModifierKeys.Alt)
            {
                // With Alt held, WPF reports the key in SystemKey. Alt+M opens the inline branch
                // popup only from the branch-name field.
                if (TxtBranchName.IsKeyboardFocusWithin)
                {
                    vm.maintainBranchMaster(frmMultiBranchDetailsViewModel.BPInputMode.ADD);
                    e.Handled = true;
                }
                else if (!grdMaterialCentre.IsKeyboardFocusWithin)
                {
                    // Outside the grid Alt+M is swallowed; the grid handles its own.
                    e.Handled = true;
                }
            }
            else if (e.Key == Key.F3)
            {
                // F3 is swallowed in these three master fields and passes through everywhere else.
                if (TxtBranchName.IsKeyboardFocusWithin ||
                    TxtVoucherSeriesGroup.IsKeyboardFocusWithin ||
                    TxtMasterSeriesGroup.IsKeyboardFocusWithin)
                    e.Handled = true;
            }
        }

        private void BtnClosePopup_Click(object sender, RoutedEventArgs e)
        {
            vm.ClosePopup();
        }
    }
}
