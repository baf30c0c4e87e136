using Presentation.ViewModels;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Presentation.Services;
using Presentation.Controls;
using System.Linq;
using Presentation.Models;
using Presentation.Data;
using Controller.Constants;

namespace Presentation.Views
{
    public partial class frmBulkAcc : Page
    {
        private frmBulkAccViewModel vm;
        /// <summary>
        /// Set only when Escape closes the page; isNavigationBypass then lets every navigation
        /// through.
        /// </summary>
        private bool isClosing = false;
        /// <summary>
        /// Guards the single ApplyClicked subscription made in BtnFilterIcon_Click.
        /// </summary>
        private bool _filterAppliedWired = false;

        public frmBulkAcc()
        {
            InitializeComponent();

            // Apply theme colours + repaint any open popups (Master list /
            // Bulk filter / etc.) backed by this Page when theme switches.
            ThemeManager.Attach(this);
            // Popup content lives in its own visual tree, so attaching the Page alone would leave
            // the tax-category card unthemed.
            ThemeManager.Attach(PopupDefaultTaxCategoryCard);

            // The view model must exist before initializeGrid, which reads AccountList and sets
            // the view model's grid delegates.
            vm = new frmBulkAccViewModel();
            this.DataContext = vm;

            initializeGrid();
            
            // Wire up loading progress events
            vm.StartLoadingProgress += (duration) =>
            {
                DataLoadPG.Visibility = Visibility.Visible;
                DataLoadPG.Start(duration, true);
                // Start UI at "Fetching..." stage (10%)
                DataLoadPG.SetStageProgress(10);
            };
            
            vm.UpdateLoadingProgress += (percent) =>
            {
                if (this.Dispatcher.CheckAccess())
                {
                    // Use real progress from controller; only allow monotonic updates (never backward)
                    if (percent > DataLoadPG.Value)
                        DataLoadPG.SetStageProgress(percent);
                }
                else
                {
                    // Invoke blocks the raising thread until the bar is updated, so progress from
                    // one thread is applied in order.
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        if (percent > DataLoadPG.Value)
                            DataLoadPG.SetStageProgress(percent);
                    }));
                }
            };
            
            // This touches DataLoadPG without the dispatcher, so the event must be raised on the
            // UI thread.
            vm.CompleteLoadingProgress += () =>
            {
                DataLoadPG.Complete();
                DataLoadPG.Visibility = Visibility.Collapsed;
            };
            
            // Started only after the progress handlers are subscribed; events raised earlier would
            // reach no handler.
            vm.loadItemsWithOverlay();

            // Back button (via vm.RequestClose) → cancel a running load, then close.
            vm.RequestClose += (s, e) =>
            {
                // A running load is cancelled before leaving, so it does not keep working for a
                // page that is gone.
                if (vm.IsLoadInProgress)
                {
                    vm.cancelLoad();
                }
                Presentation.Services.NavigationService.Instance.GoBack();
            };


            this.Loaded += page_Loaded;
            // Leaving the page any other way also cancels a running load.
            this.Unloaded += (s, ev) => { if (vm.IsLoadInProgress) vm.cancelLoad(); };
            
            // Add PreviewKeyDown handler to capture F2 and ESC even when grid has focus
            this.PreviewKeyDown += page_PreviewKeyDown;
        }

        private void initializeGrid()
        {
            TxtHSNDate.BoxType = 2;
            GrdBulkAcc.FixedCols = 1;
            GrdBulkAcc.GridWidth = 800;
            GrdBulkAcc.GridHeight = 400;

            // Load columns:
            //  - Name          (read-only)
            //  - HSN Code      (editable)
            //  - Tax Category  (editable via Master List popup; BoxType 5)
            var cols = new List<GridColDef>
            {
                new GridColDef
                {
                    Name = "Name",
                    Width = 320,
                    EditorType = "QuaraNex",
                    Hint = "Enter name",
                    BoxType = 0,   // Normal
                    MaxChar = 50,
                    IsReadOnly = true,
                },
                new GridColDef
                {
                    Name = "HSN Code",
                    Width = 200,
                    EditorType = "QuaraNex",
                    Hint = "Enter HSN code",
                    BoxType = 0,   // Normal
                    MaxChar = 8,
                },
                new GridColDef
                {
                    Name = "Tax Category",
                    Width = 220,
                    EditorType = "QuaraNex",
                    Hint = "Select tax category",
                    HasList = true,            // shows menu/list button
                    BoxType = 5,               // opens Master List popup
                    MaxChar = 40,
                    MasterType = MasterConstants.TAX_CATEGORY_MAST,
                    RecType = 60,
                    MaxElmt = 5,
                    ShowAllMasters = false,
                    ShowListAtStartup = true
                }
            };


            // Column 0 sits before the three defined columns and holds the row counter, so Name is
            // column 1, HSN Code 2 and Tax Category 3.
            GrdBulkAcc.LoadColumns(cols);
            // Add rows based on AccountList
            int rows = vm.AccountList.Count;
            GrdBulkAcc.AddRows(rows);

            GrdBulkAcc.SetColumnHeader(0, "#");
            GrdBulkAcc.SetColumnWidth(0, 60);
            for (int i = 0; i < rows; i++)
            {
                var item = vm.AccountList[i];
                // Row numbers are 1-based: row 0 shows "1", row 9 shows "10".
                GrdBulkAcc.SetGridText(i, 0, (i + 1).ToString());
                GrdBulkAcc.SetGridText(i, 1, item.Name);
                GrdBulkAcc.SetGridText(i, 2, item.HSNCode);
                GrdBulkAcc.SetGridText(i, 3, item.TaxCategory);
            }

            // Assign pre-created editors
            var editors = new List<QuaraNex>
            {
                new QuaraNex { Hint = "Enter name", BoxType = 0, MaxChar = 50 },
                new QuaraNex { Hint = "Enter HSN code", BoxType = 0, MaxChar = 8 },
                new QuaraNex
                {
                    Hint = "Select tax category"
                }
            };
            // Editors follow the same order as the column definitions: name, HSN code, tax
            // category.
            GrdBulkAcc.AssignEditors(editors);

            // Wire view-model actions so bottom-bar Update All + Save can touch the grid
            vm.ApplyHSNToAllRows = applyHSNToAllRows;
            vm.ApplyTaxCategoryToAllRows = applyTaxCategoryToAllRows;
            vm.GetGridText = (row, col) => GrdBulkAcc.GetGridText(row, col);
            vm.CommitGridEdits = () => GrdBulkAcc.ForceCommitCurrentEditor();
            vm.RefreshGrid = repopulateGrid;

            // Lock Name column from editing
            GrdBulkAcc.MyCanEditCol += GrdBulkAcc_MyCanEditCol;
            // Save row data to model when a row is deleted
            GrdBulkAcc.MyRowDeleted += GrdBulkAcc_MyRowDeleted;

            // Wire the Effective Date commit handler so the view-model knows when
            // the user finished editing.
            TxtHSNDate.ValidateEntry += (s, e) => vm.onEffectiveDateCommitted();
        }

        private void BtnClosePopup_Click(object sender, RoutedEventArgs e)
        {
            vm.closeOverlay();
        }

        /// <summary>
        /// ColNo 1 is Name because column 0 holds the row number; HSN Code and Tax Category stay
        /// editable.
        /// </summary>
        private void GrdBulkAcc_MyCanEditCol(object? sender, BusyGrid.MyCanEditColEventArgs e)
        {
            // Lock the Name column (non-editable)
            if (e.ColNo == 1)
                e.Cancel = true;
        }

        /// <summary>
        /// The model row is removed first so the loop counts only the rows left; with 5 rows,
        /// deleting one renumbers 1 to 4.
        /// </summary>
        private void GrdBulkAcc_MyRowDeleted(object? sender, BusyGrid.MyRowDeletedEventArgs e)
        {
            // Remove from the view model
            vm.removeRow(e.RowNo);
            
            // Renumber the # column after deletion
            for (int i = 0; i < vm.AccountList.Count; i++)
                GrdBulkAcc.SetGridText(i, 0, (i + 1).ToString());
        }

        private void BtnFilterIcon_Click(object sender, RoutedEventArgs e)
        {
            // Always refresh controls so stale controls from a previous ledger type are replaced
            vm.RepOptionsVM.RefreshOptionControls();
            
            // Rebinding on every open picks up the option controls just refreshed.
            FilterOptionsControl.SetViewModel(vm.RepOptionsVM);

            // Wire Apply once. Subscribing a fresh closure on every popup open
            // would accumulate handlers and run ApplyFromRepOptions multiple
            // times, so ApplyClicked is wired exactly once across the lifetime
            // of this Page instance.
            if (!_filterAppliedWired)
            {
                FilterOptionsControl.ApplyClicked += (s2, args) =>
                {
                    // The popup is closed before the filter runs.
                    FilterOptionsPopup.IsOpen = false;
                    vm.ApplyFromRepOptions();
                };
                _filterAppliedWired = true;
            }
            
            FilterOptionsPopup.IsOpen = true;
        }

        /// <summary>
        /// Only grid cells change here; AccountList is untouched. A null value clears the column.
        /// </summary>
        private void applyHSNToAllRows(string hsn)
        {
            for (int i = 0; i < vm.AccountList.Count; i++)
                GrdBulkAcc.SetGridText(i, 2, hsn ?? string.Empty);
        }

        /// <summary>
        /// Rebuilds rows and cell text from AccountList; column definitions, the "#" header and
        /// editors set in initializeGrid are not reapplied.
        /// </summary>
        private void repopulateGrid()
        {
            int rows = vm.AccountList.Count;
            GrdBulkAcc.AddRows(rows);
            for (int i = 0; i < rows; i++)
            {
                var item = vm.AccountList[i];
                GrdBulkAcc.SetGridText(i, 0, (i + 1).ToString());
                GrdBulkAcc.SetGridText(i, 1, item.Name);
                GrdBulkAcc.SetGridText(i, 2, item.HSNCode);
                GrdBulkAcc.SetGridText(i, 3, item.TaxCategory);
            }
        }

        /// <summary>
        /// Same rule as applyHSNToAllRows, for the Tax Category column.
        /// </summary>
        private void applyTaxCategoryToAllRows(string taxCategory)
        {
            for (int i = 0; i < vm.AccountList.Count; i++)
                GrdBulkAcc.SetGridText(i, 3, taxCategory ?? string.Empty);
        }

        private void page_Loaded(object sender, RoutedEventArgs e)
        {
            // Focus starts in the grid so typing goes straight into it.
            GrdBulkAcc.Focus();
        }

        /// <summary>
        /// Runs in the tunnelling phase, so F2 and Escape arrive here before the focused grid cell
        /// can consume them. With a popup open the key is left unhandled for the popup.
        /// </summary>
        private void page_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Check if any popup is open before handling keys
            // ESC and F2 should NOT work when any popup is open
            if (vm.IsPopupOpen)
                return;
            
            // ESC — abort op if running (with confirmation); otherwise close page
            if (e.Key == Key.Escape)
            {
                // While saving, Escape never leaves the page; it is consumed whether the user
                // confirms the abort or not.
                if (vm.IsSaveInProgress)
                {
                    if (PopupService.Instance.AskYesNo("Do you want to abort the operation", "Abort confirmation !"))
                        vm.RequestAbort();
                    e.Handled = true;
                    return;
                }
                if (vm.IsLoadInProgress)
                    vm.cancelLoad();
                // Set before GoBack so isNavigationBypass already reports closing during the
                // navigation.
                isClosing = true;
                Presentation.Services.NavigationService.Instance.GoBack();
                e.Handled = true;
                return;
            }
            
            // F2 - Save action (only if no popup is open)
            if (e.Key == Key.F2 && Keyboard.Modifiers == ModifierKeys.None)
            {
                // F2 is consumed even when save cannot run, so it never reaches the grid; F2 with
                // any modifier is left alone.
                if (vm.SaveCommand?.CanExecute(null) == true)
                {
                    vm.SaveCommand.Execute(null);
                }
                e.Handled = true;
            }
        }
        
        /// <summary>
        /// True while the page is closing, or while the left button is pressed over window chrome.
        /// </summary>
        private bool isNavigationBypass()
        {
            // Bypass popup protection if we're closing the page
            if (isClosing)
                return true;

            // Bypass protection when the cursor is directly over system chrome
            // (TopBar / SideBar / WindowControlButtons / TopBarMenu). Clicking
            // those positions is the user's intent to navigate or manipulate
            // the window — a modal must not hijack it.
            if (Mouse.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
            {
                // Walks from the element under the mouse up through its visual parents, so a click
                // on any child of those bars counts.
                for (var src = Mouse.DirectlyOver as DependencyObject; src != null;
                     src = System.Windows.Media.VisualTreeHelper.GetParent(src))
                {
                    if (src is TopBarMenuMaster
                        || src is TopBar
                        || src is SideBar
                        || src is WindowControlButtons)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
