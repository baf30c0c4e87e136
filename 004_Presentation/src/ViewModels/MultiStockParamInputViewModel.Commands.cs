using System;
using System.Linq;
using Controller.Constants;
using Controller.Helpers;

namespace Presentation.ViewModels
{
    /// <summary>
    /// The dialog's buttons (OK, manual BCN mode, regenerate BCNs) and the grid helpers the other pieces call.
    /// </summary>
    public partial class MultiStockParamInputViewModel
    {
        /// <summary>The rows in use: those above the first blank entry.</summary>
        private System.Collections.Generic.IEnumerable<int> usedRowIndexes()
        {
            for (int r = 0; r < ParamRows.Count; r++)
            {
                if (IsBlankEntry(ParamRows[r])) yield break;
                yield return r;
            }
        }

        /// <summary>Whether the parameter BCNs of inward stock are generated for this entry (not for orders or consumed goods).</summary>
        private bool bcnGenerationApplies()
            => _enableParamBCNGeneration && IsQtyIn() && !IsSaleOrder() && !IsPurcOrder() && !_ifConsumedGoods;

        /// <summary>A unique BCN for each unit is asked when the company wants one per quantity and BCNs are generated here.</summary>
        private bool CheckForBCNSplitQty() => CompSettings.BCNForEachQty && bcnGenerationApplies() && !_manualMode;

        /// <summary>A split is possible when a row in use holds more than one unit.</summary>
        private bool CanSplitQty() => usedRowIndexes().Any(r => ParamRows[r].Qty > 1);

        /// <summary>Whether every row in use already carries a BCN.</summary>
        private bool IsBCNAllocated() => usedRowIndexes().All(r => !CommonFnc.BlankStr(ParamRows[r].BarcodeNo));

        /// <summary>Asks the view to show every cell of the row again from the row's values.</summary>
        private void UpdateAllGridCellsForRow(int rowIndex, ParamRowViewModel row)
        {
            if (rowIndex < 0 || rowIndex >= ParamRows.Count || !ReferenceEquals(ParamRows[rowIndex], row)) return;
            OnUpdateRowInGridRequested?.Invoke(rowIndex);
        }

        /// <summary>Empties the parameter value lists, the counterpart of UpdateParamList while the pending list is shown.</summary>
        private void ClearParamDropdowns()
        {
            _param1Values.Clear();
            _param2Values.Clear();
            _param3Values.Clear();
            _param4Values.Clear();
            _param5Values.Clear();
            onPropertyChanged(nameof(Param1Values));
            onPropertyChanged(nameof(Param2Values));
            onPropertyChanged(nameof(Param3Values));
            onPropertyChanged(nameof(Param4Values));
            onPropertyChanged(nameof(Param5Values));
        }

        /// <summary>
        /// Switches between BCNs keyed in by hand and generated ones; the grid shows the sale-side BCN column in
        /// manual mode and the purchase-side one otherwise. Leaving manual mode gives rows without a BCN a
        /// generated one.
        /// </summary>
        private void executeEnableManualMode(object parameter)
        {
            ManualMode = !ManualMode;
            if (!bcnGenerationApplies() || _vchType == (short)(int)VchType.PURC_ORDER_RECEIPT) return;
            _colVisibleBCNSale = _manualMode;
            _colVisibleBCNPurc = !_manualMode;
            onPropertyChanged(nameof(ColVisibleBCNSale));
            onPropertyChanged(nameof(ColVisibleBCNPurc));
            if (_manualMode) return;
            foreach (int r in usedRowIndexes().ToList())
            {
                if (!CommonFnc.BlankStr(ParamRows[r].BarcodeNo)) continue;
                GenerateBCNForRow(r);
                OnUpdateBCNInGridRequested?.Invoke(r, CONTROL_BCN_PURC);
            }
        }

        /// <summary>Gives every row in use a newly generated BCN, numbered on from the last stored one.</summary>
        private void executeRegenerateBCN(object parameter)
        {
            if (!bcnGenerationApplies() || _manualMode) return;
            var rows = usedRowIndexes().ToList();
            foreach (int r in rows)
            {
                ParamRows[r].AutoBCN = 0;
                ParamRows[r].BarcodeNo = string.Empty;
            }
            foreach (int r in rows)
            {
                GenerateBCNForRow(r);
                OnUpdateBCNInGridRequested?.Invoke(r, CONTROL_BCN_PURC);
            }
        }

        /// <summary>
        /// Confirms the entry: BCNs are allocated (per unit when asked), each BCN must be unique, and the rows go
        /// back with their totals; a total that differs from the entered quantity is flagged for the caller.
        /// </summary>
        private void executeOk(object parameter)
        {
            BeforeSave?.Invoke(this, EventArgs.Empty);
            if (!AllocateBCNForEachQty()) return;

            foreach (int r in usedRowIndexes().ToList())
            {
                string bcn = ParamRows[r].BarcodeNo;
                if (!CommonFnc.BlankStr(bcn) && !ValidateBCN(bcn, r))
                {
                    OnSetGridFocusRequested?.Invoke(r, IsQtyIn() && !_manualMode ? CONTROL_BCN_PURC : CONTROL_BCN_SALE);
                    return;
                }
            }

            calculateTotals();
            var rowsUsed = usedRowIndexes().Select(r => ParamRows[r]).ToList();
            var result = new MultiParamStockResult
            {
                ParamStockList = CollectGridData(),
                MainQty = (double)TotalQty,
                AltQty = (double)TotalAltQty,
                Amount = (double)TotalAmount,
                ListAmount = rowsUsed.Sum(p => (double)(p.ListPrice * p.Qty)),
                ConFactor = _paramStockInput?.ConFactor ?? 0,
                Changed = true,
                QtyMismatch = !CommonFnc.equalNums((double)TotalQty, _mainQty, -1),
                AltQtyMismatch = !CommonFnc.equalNums((double)TotalAltQty, _altQty, -1),
            };

            _entryDone = true;
            IsConfirmed = true;
            ResultConfirmed?.Invoke(this, result);
            RequestClose?.Invoke(this, EventArgs.Empty);
        }
    }
}
