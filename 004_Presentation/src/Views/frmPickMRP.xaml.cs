/*
 * Lets the user pick an MRP, and a sales price when that setting is on, for one item line from a
 * list of pending stock. SetMRPData stores its inputs and then builds the header text, fills the
 * grid, applies setting-driven visibility and preselects the entry that matches the batch's
 * current prices. Each grid row shows pending quantity minus what earlier lines of the same item
 * and price already took. Choosing a row copies its prices into the edit boxes. F2, or Enter in
 * the grid, runs SelectCommand; on confirmation the prices go into the stored BatchDetails,
 * EntryDone is set and the page closes. Escape closes with EntryDone false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Controller.DTOs;
using Controller.Constants;
using Controller.Helpers;
using Presentation.ViewModels;
using Presentation.Services;

namespace Presentation.Views
{
    /// <summary>
    /// Page hosted inside a Window.
    /// </summary>
    public partial class frmPickMRP : Page
    {
        /// <summary>
        /// Built once in the constructor. It holds the grid rows, the editable MRP and sale price,
        /// and the select and close plumbing.
        /// </summary>
        private frmPickMRPViewModel viewModel;
        /// <summary>
        /// The fields from here to vchType are set only by SetMRPData and stay null or zero until
        /// then; the loaders return early when the lists or the batch are null.
        /// </summary>
        private List<MRPDetails> mrpPendingStock;
        private ItemDetail[] itemData;
        /// <summary>
        /// Index into itemData of the line being edited. Only lines before it count toward the
        /// quantity already used.
        /// </summary>
        private int currentRow;
        private string mcName;
        private BatchDetails batchDetails;
        private int vchType;

        public frmPickMRPViewModel ViewModel => viewModel;

        /// <summary>
        /// False by default and after Escape; set true only in ViewModel_OnSelectConfirmed, just
        /// before the close request.
        /// </summary>
        public bool EntryDone { get; set; }

        /// <summary>Row index to select after Loaded.</summary>
        private int _autoSelectedRow = -1;

        public frmPickMRP(string itemName = "", string warehouse = "")
        {
            InitializeComponent();
            ThemeManager.Attach(this);

            viewModel = new frmPickMRPViewModel(itemName, warehouse);
            DataContext = viewModel;
            // Unlike popup-aware pages, every close request here navigates back, whether it comes
            // from Escape or from a confirmed selection.
            viewModel.RequestClose += (s, e) => Presentation.Services.NavigationService.Instance.GoBack();

            initializeControls();

            PreviewKeyDown += page_PreviewKeyDown;

            viewModel.OnSelectConfirmed += ViewModel_OnSelectConfirmed;

            // Loaded runs after SetMRPData has normally filled GridData; the work is queued at
            // ApplicationIdle so the DataGrid has generated its rows before focus and selection
            // are applied.
            Loaded += (s, e) =>
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (GrdMRPData.Items.Count == 0)
                        return;

                    GrdMRPData.Focus();
                    // The preselected row from autoSelectMRPFromList wins if it is in range;
                    // otherwise the first row is chosen unless something is already selected.
                    if (_autoSelectedRow >= 0 && _autoSelectedRow < GrdMRPData.Items.Count)
                        GrdMRPData.SelectedIndex = _autoSelectedRow;
                    else if (GrdMRPData.SelectedIndex < 0)
                        GrdMRPData.SelectedIndex = 0;

                    GrdMRPData.ScrollIntoView(GrdMRPData.SelectedItem);
                    // Setting CurrentCell to the first column gives keyboard navigation a starting
                    // cell, not just a selected row.
                    if (GrdMRPData.Columns.Count > 0)
                        GrdMRPData.CurrentCell = new DataGridCellInfo(GrdMRPData.SelectedItem, GrdMRPData.Columns[0]);
                }), System.Windows.Threading.DispatcherPriority.ApplicationIdle);
            };
        }

        private void page_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // F2 is always marked handled, even when the command cannot run, so it never reaches
            // other handlers; with Ctrl, Alt or Shift held it is ignored here.
            if (e.Key == Key.F2 && Keyboard.Modifiers == ModifierKeys.None)
            {
                if (viewModel?.SelectCommand?.CanExecute(null) == true)
                {
                    viewModel.SelectCommand.Execute(null);
                }
                e.Handled = true;
            }
            else if (e.Key == Key.Escape)
            {
                // Clearing EntryDone before closing tells the caller that no choice was confirmed.
                EntryDone = false;
                viewModel.RaiseRequestClose();
                e.Handled = true;
            }
            else if (e.Key == Key.Return && GrdMRPData.IsKeyboardFocusWithin)
            {
                // Enter is consumed only when it runs the command, so Enter typed outside the
                // grid, or when the command is disabled, keeps its normal behaviour.
                if (viewModel?.SelectCommand?.CanExecute(null) == true)
                {
                    viewModel.SelectCommand.Execute(null);
                    e.Handled = true;
                }
            }
            else if (e.Key == Key.Tab && Keyboard.Modifiers == ModifierKeys.None && GrdMRPData.IsKeyboardFocusWithin)
            {
                // The MRP box exposes its inner TextBox by the name "innerTextBox". If it is not
                // found, Tab is left unhandled and moves focus the default way.
                if (TxtMRP.FindName("innerTextBox") is TextBox innerMRP)
                {
                    innerMRP.Focus();
                    Keyboard.Focus(innerMRP);
                    e.Handled = true;
                }
            }
        }

        private void ViewModel_OnSelectConfirmed()
        {
            // batchDetails is null if SetMRPData was never called; then only EntryDone and the
            // close request happen. The view model's text is parsed with
            // ConvertHelper.string2Double.
            if (batchDetails != null)
            {
                batchDetails.ItemMRP = ConvertHelper.string2Double(viewModel.MRP);
                batchDetails.SalesPrice = ConvertHelper.string2Double(viewModel.SalePrice);
            }
            EntryDone = true;
            viewModel.RaiseRequestClose();
        }

        private void initializeControls()
        {
            // Both price boxes share the same limits: 15 characters, 2 decimal places and BoxType
            // 1.
            TxtMRP.BoxType = 1;
            TxtMRP.MaxChar = 15;
            TxtMRP.MaxDecimal = 2;

            TxtSalePrice.BoxType = 1;
            TxtSalePrice.MaxChar = 15;
            TxtSalePrice.MaxDecimal = 2;
        }

        private void GrdMRPData_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (viewModel == null) return;
            // Empty cells do not overwrite the boxes, so a row with a blank price keeps whatever
            // was typed. Selection set from code (selectGridRow, Loaded) also triggers this copy.
            if (GrdMRPData.SelectedItem is MRPGridRow row)
            {
                if (!string.IsNullOrEmpty(row.ItemMRP))
                    viewModel.MRP = row.ItemMRP;
                if (!string.IsNullOrEmpty(row.SalePricePcs))
                    viewModel.SalePrice = row.SalePricePcs;
            }
        }

        /// <summary>
        /// The order matters: loadMRPData fills the grid first, so selectGridRow inside
        /// autoSelectMRPFromList can find the target row already present and select it straight
        /// away.
        /// </summary>
        public void SetMRPData(List<MRPDetails> pendingStock, ItemDetail[] items, int row, string materialCenter, BatchDetails batch, int voucherType)
        {
            mrpPendingStock = pendingStock;
            itemData = items;
            currentRow = row;
            mcName = materialCenter;
            batchDetails = batch;
            vchType = voucherType;

            loadMRPData();
            applyVisibilityRules();
            autoSelectMRPFromList();
        }

        /// <summary>
        /// Returns the stored batchDetails, whose ItemMRP and SalesPrice are overwritten only when
        /// a selection is confirmed.
        /// </summary>
        public BatchDetails GetMRPData() => batchDetails;

        private double getTotalQtyForMRP(string itemName, double itemMRP, double salesPrice)
        {
            double total = 0;
            for (int row = 0; row < currentRow; row++)
            {
                if (itemData != null && row < itemData.Length &&
                    string.Compare(itemName, itemData[row].ItemName, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    if (CompSettings.MaintainSalesPriceAlso)
                    {
                        if (CommonFnc.equalNums(itemMRP, itemData[row].ItemMRP) &&
                            CommonFnc.equalNums(salesPrice, itemData[row].SalesPrice))
                        {
                            total += itemData[row].QtyMainUnit;
                        }
                    }
                    else if (CommonFnc.equalNums(itemMRP, itemData[row].ItemMRP))
                    {
                        total += itemData[row].QtyMainUnit;
                    }
                }
            }
            return total;
        }

        private void applyVisibilityRules()
        {
            // The sale-price box, its label and its grid column are shown or hidden together, so
            // the grid and the edit area always agree.
            if (!CompSettings.MaintainSalesPriceAlso)
            {
                TxtSalePrice.Visibility = Visibility.Collapsed;
                LblSalePrice.Visibility = Visibility.Collapsed;
                ColSalePrice.Visibility = Visibility.Collapsed;
            }
            else
            {
                TxtSalePrice.Visibility = Visibility.Visible;
                LblSalePrice.Visibility = Visibility.Visible;
                ColSalePrice.Visibility = Visibility.Visible;
            }

            // The warehouse panel appears only with MultiGodown, the same setting under which
            // loadMRPData copies mcName into the view model.
            WarehousePanel.Visibility = CompSettings.MultiGodown ? Visibility.Visible : Visibility.Collapsed;
        }

        private void loadMRPData()
        {
            if (mrpPendingStock == null || itemData == null)
                return;

            // itemData[currentRow] is read directly, so currentRow must be a valid index into
            // itemData.
            var itemMast = getItemMastDataStub(itemData[currentRow].ItemName);

            // The unit label falls back from the item master's main unit, to the line's UnitName,
            // to "Pcs"; for a unit "Box" the headers read "Item MRP(Box)" and "Sale Price(Box)".
            string piecesUnitName = itemData[currentRow].tmpItemMast?.MainUnitName;
            if (string.IsNullOrWhiteSpace(piecesUnitName))
                piecesUnitName = itemData[currentRow].UnitName;
            if (string.IsNullOrWhiteSpace(piecesUnitName))
                piecesUnitName = "Pcs";

            ColItemMRP.Header = "Item MRP(" + piecesUnitName + ")";
            ColSalePrice.Header = "Sale Price(" + piecesUnitName + ")";

            string itemNameStr = itemData[currentRow].ItemName ?? "";
            if (CompSettings.MultiGodown)
                viewModel.Warehouse = mcName ?? "";

            // The quantity line is added only for a nonzero main quantity. For example,
            // BatchMainQty 12 with QtyDecimal 2 adds "\nMain Qty : 12.00". The alternate quantity
            // is appended only inside this branch, so it never shows without the main quantity.
            if (!CommonFnc.ifZero(batchDetails.BatchMainQty))
            {
                itemNameStr += "\nMain Qty : " +
                    batchDetails.BatchMainQty.ToString("F" + CompSettings.QtyDecimal);

                if (itemMast.PackingUnitReq)
                {
                    // The packing text is added in parentheses only when it is non-empty.
                    string packingStr = getPackagingUnitStrStub(
                        itemMast.Code, batchDetails.BatchMainQty, itemMast.MainUnitName, itemMast.PackingUnitName);
                    if (!string.IsNullOrEmpty(packingStr))
                        itemNameStr += " (" + packingStr + ")";
                }

                if (!CommonFnc.ifZero(batchDetails.BatchAltQty))
                {
                    itemNameStr += "; Alt. Qty : " +
                        batchDetails.BatchAltQty.ToString("F" + CompSettings.QtyDecimal);
                }
            }

            viewModel.ItemName = itemNameStr;

            populateMRPGrid();
        }

        private void populateMRPGrid()
        {
            if (mrpPendingStock == null)
                return;

            // Clearing first means that calling SetMRPData again rebuilds the grid instead of
            // appending to it.
            viewModel.GridData.Clear();
            // sno counts only the rows shown, so serial numbers stay consecutive when entries are
            // skipped.
            int sno = 1;
            double totalAmount = 0;

            foreach (var mrpDetail in mrpPendingStock)
            {
                if (isShownInGrid(mrpDetail))
                {
                    // Example: 10 pending at an MRP, with 4 already entered on earlier lines,
                    // gives 6. If earlier lines took more than is pending, the value goes
                    // negative.
                    double availableQty = mrpDetail.QtyInMainUnit -
                        getTotalQtyForMRP(itemData[currentRow].ItemName, mrpDetail.ItemMRP, mrpDetail.SalesPrice);

                    var row = new MRPGridRow
                    {
                        SN = sno.ToString(),
                        ItemMRP = mrpDetail.ItemMRP.ToString("F" + CompSettings.CurDecimal),
                        SalePricePcs = mrpDetail.SalesPrice.ToString("F" + CompSettings.CurDecimal),
                        Quantity = availableQty.ToString("F" + CompSettings.QtyDecimal)
                    };

                    viewModel.GridData.Add(row);
                    // TotalAmount is a sum of available quantities, not of prices.
                    totalAmount += availableQty;
                    sno++;
                }
            }

            viewModel.TotalAmount = totalAmount;
        }

        private void autoSelectMRPFromList()
        {
            if (mrpPendingStock == null || batchDetails == null)
                return;

            bool isMRPFound = false;
            bool isSalesPriceFound = false;

            // Without MaintainSalesPriceAlso, the first entry whose MRP equals the batch's MRP is
            // selected. With it, the flags stay set once found, and the scan stops at the first
            // index by which both an MRP match and a sales-price match have been seen.
            for (int i = 0; i < mrpPendingStock.Count; i++)
            {
                var mrpDetail = mrpPendingStock[i];

                if (CommonFnc.equalNums(mrpDetail.ItemMRP, batchDetails.ItemMRP))
                    isMRPFound = true;

                if (CompSettings.MaintainSalesPriceAlso)
                {
                    if (CommonFnc.equalNums(mrpDetail.SalesPrice, batchDetails.SalesPrice))
                        isSalesPriceFound = true;

                    if (isMRPFound && isSalesPriceFound)
                    {
                        selectGridRow(i);
                        break;
                    }
                }
                else
                {
                    if (isMRPFound)
                    {
                        selectGridRow(i);
                        break;
                    }
                }
            }

            // With no MRP match nothing is selected and the boxes show the batch's own prices. If
            // the MRP matched but the required sales price never did, neither a selection nor this
            // fallback happens.
            if (!isMRPFound)
            {
                viewModel.MRP = batchDetails.ItemMRP.ToString("F" + CompSettings.CurDecimal);
                if (CompSettings.MaintainSalesPriceAlso)
                    viewModel.SalePrice = batchDetails.SalesPrice.ToString("F" + CompSettings.CurDecimal);
            }
        }

        /// <summary>
        /// rowIndex indexes mrpPendingStock; the grid row is found by counting the entries before it
        /// that the grid shows. The grid index is stored for the Loaded handler because the grid may
        /// not hold that many items yet. SelectedIndex is set now only when it does. The prices come
        /// from mrpPendingStock, not from the grid row.
        /// </summary>
        private void selectGridRow(int rowIndex)
        {
            if (rowIndex >= 0 && rowIndex < mrpPendingStock.Count)
            {
                // Example: quantities [5, 0, 3] with zero-quantity rows hidden and rowIndex 2.
                // Take(2) gives [5, 0], one of which is shown, so the grid index is 1.
                int gridIndex = mrpPendingStock.Take(rowIndex).Count(isShownInGrid);
                _autoSelectedRow = gridIndex;
                if (gridIndex < GrdMRPData.Items.Count)
                    GrdMRPData.SelectedIndex = gridIndex;

                var mrpDetail = mrpPendingStock[rowIndex];
                viewModel.MRP = mrpDetail.ItemMRP.ToString("F" + CompSettings.CurDecimal);
                if (CompSettings.MaintainSalesPriceAlso)
                    viewModel.SalePrice = mrpDetail.SalesPrice.ToString("F" + CompSettings.CurDecimal);
            }
        }

        /// <summary>
        /// Whether populateMRPGrid shows this pending-stock entry as a grid row.
        /// </summary>
        private static bool isShownInGrid(MRPDetails mrpDetail)
            => mrpDetail.QtyInMainUnit > 0.000000001 || CompSettings.ShowZeroQtyMRPAlso;

        // Stubs for controller-layer lookups
        private ItemDTO getItemMastDataStub(string itemName)
        {
            // For any name this returns a main unit of "Pcs", empty alternate and packing units,
            // PackingUnitReq false and Code 0.
            return new ItemDTO { Name = itemName, MainUnitName = "Pcs", AltUnitName = "", PackingUnitName = "", PackingUnitReq = false, Code = 0 };
        }

        private string getPackagingUnitStrStub(int tmpCode, double qty, string mainUnitName, string packingUnitName)
        {
            // Returns an empty string for every input, so loadMRPData's non-empty check keeps the
            // packing text out of the header.
            return string.Empty;
        }
    }
}
