/*
 * Backs a grid where a stock quantity is split into rows of up to five parameter values, each row
 * with its own quantity, prices, amount and barcode number (BCN). GetGridColumnDefinitions lays
 * out the columns, and the row accessors read and write ParamRows by index. The dropdown toggles
 * load pending parameter stock and raise OnDropdownModeChanged. GenerateBCNForRow builds barcodes
 * from an auto number or from a component structure. The fill helpers write values into ParamRows
 * and push the formatted text back through OnSetGridTextRequested. The shared state is ParamRows,
 * _paramStockInput, the CompSettings flags, the cached _bcnAutoGenConfig and _autoBCNCounter.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Threading;
using System.Windows.Controls;
using System.Linq;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Collections.ObjectModel;
using System.Xml.Serialization;
using Presentation.Commands;
using Presentation.Controls;
using Presentation.Helpers;
using Presentation.Services;
using Presentation.Data;
using Controller.Services;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Interfaces;
using Controller.Constants;
using Controller.Registry;

namespace Presentation.ViewModels
{
	public partial class MultiStockParamInputViewModel : INotifyPropertyChanged, IDataErrorInfo
	{
		#region Input And Output Pass/Fail Methods

		// =============================================================
		// PackingUnitStr — port of StockParamInput.frm:PackingUnitStr
		// Format: "{packQty} {packUnit} {mainQty} {mainUnit}"
		// =============================================================
		private string GetPackagingUnitStr(long itemCode, double balMain, string mainUnit, string packingUnit)
		{
			// Works on copies because ChangeItemStockForPackingUnit rewrites its ref arguments.
			// The caller's balMain stays unchanged, and the packing count starts at zero in case
			// the split is skipped.
			double balMainLocal = balMain;
			double balPackLocal = 0;
			ChangeItemStockForPackingUnit(itemCode, ref balMainLocal, ref balPackLocal);
			// The packing part comes first, then the leftover main-unit part, both formatted to
			// CompSettings.QtyDecimal. A split of 2 packs and 1 piece reads as "2 {packingUnit} 1
			// {mainUnit}".
			return CommonFnc.FormatNum(balPackLocal, CONTROL_BCN_PURC, CompSettings.QtyDecimal, true, false)
				+ " " + packingUnit + " "
				+ CommonFnc.FormatNum(balMainLocal, CONTROL_BCN_PURC, CompSettings.QtyDecimal, true, false)
				+ " " + mainUnit;
		}

		// =============================================================
		// ChangeItemStockForPackingUnit — port of StockParamInput.frm:ChangeItemStockForPackingUnit
		// balMain => main qty; balPacking => packing qty
		// =============================================================
		private void ChangeItemStockForPackingUnit(long itemCode, ref double balMain, ref double balPacking)
		{
			// Any failure, including a missing repository, leaves balMain as it was and sets
			// balPacking to 0, so callers always get a usable pair.
			try
			{
				IMasterServiceRepository svc = ServiceRegistry.Resolve<IMasterServiceRepository>();
				if (svc == null) { balPacking = 0; return; }
				double conversion = svc.getItemConversionFactor(itemCode);
				// A factor of 0 becomes 1, which puts the whole integer part into packs. For
				// example, 25.5 gives 25 packs and trunc(25.5 - 25) = 0 main units.
				if (conversion == 0) conversion = 1;
				// Factors below 1 (for example 0.5) cannot make whole packs from main units, so
				// balMain is kept and no packs are reported.
				if (conversion >= 1)
				{
					double trasaction1 = balMain;
					// Whole packs are the truncated quotient and the remainder goes to main units.
					// For 25 with factor 12, the quotient 2.08 gives 2 packs and trunc(25 - 24) =
					// 1 left in main units. Truncation moves toward zero, so -25 gives -2 packs
					// and -1 main unit.
					double packing = Math.Truncate(CommonFnc.DivideNum(trasaction1, conversion, -1));
					double pcs = Math.Truncate(trasaction1 - Math.Round(packing * conversion));
					balMain = pcs;
					balPacking = packing;
				}
				else
				{
					balPacking = 0;
				}
			}
			catch (Exception)
			{
				balPacking = 0;
			}
		}

		public List<ParamStockDetails> GetParamStockDetails()
		{
			return _existingParamStockArr;
		}

		public List<Controller.Constants.StockParamDetail> GetStockParamCol()
		{
			// The instance's own parameter list wins whenever it has entries. An empty or null
			// list falls back to the company-wide definition.
			if (_stockParamCol != null && _stockParamCol.Count > 0)
			{
				return _stockParamCol;
			}

			return CompSettings.StockParamCol;
		}

		public bool GetEnableBCN()
		{
			return _enableBCN;
		}

		// =============================================================
		// GetGridColumnDefinitions — Port of getGridColList in StockParamInput.frm
		// Builds column definitions for the PBCN_Purc BusyGrid
		// =============================================================
		public List<GridColDef> GetGridColumnDefinitions(
			out int qtyColWidth, out int altQtyColWidth, out int amountColWidth, out int widthBeforeQtyCol)
		{
			List<Controller.Constants.StockParamDetail> stockParamCol = GetStockParamCol();
			if (stockParamCol == null)
			{
				stockParamCol = CompSettings.StockParamCol;
			}

			_ = IsQtyIn();
			bool altCurUnitReq = AltCurUnitReq;
			bool hasBatch = _enableBCN;
			bool maintainMrp = CompSettings.MaintainMRPwithParam;
			bool maintainSpr = CompSettings.MaintainSalesPricewithParam;
			bool pickSpr    = CompSettings.InputPriceValueForParam;
			bool hasDisc    = CompSettings.EnableParamDisc;
			bool hasMarkup  = CompSettings.EnableParamMarkup;
			// The count of visible parameter columns follows the same source as GetStockParamCol
			// and is at least 1, so the first parameter column always shows.
			int noParams = _stockParamCol != null && _stockParamCol.Count > 0
				? _stockParamCol.Count
				: CompSettings.NoOfStockParam;
			if (noParams <= 0) noParams = 1;
			// The Alt. Qty column appears when either the input requires the alternate unit or the
			// company keeps alternate quantities with parameters.
			bool hasAltQty = altCurUnitReq || CompSettings.MaintainAltQtyWithParam;

			var cols = new List<GridColDef>();

			// ── 1. Sr. No. ──
			cols.Add(new GridColDef { Name = "#", Width = 50, IsReadOnly = true });

			// ── 2. Barcode No. (BCN) ──
			int bcnBoxType = _dropdownMode && _colVisibleBCNSale
				? 4
				: 0;
			// The sale-side barcode column becomes a list box that opens at startup only when
			// dropdown mode is on and the column is visible. Otherwise it stays a plain box.
			bool bcnShowList = _dropdownMode && _colVisibleBCNSale;
			cols.Add(new GridColDef
			{
				Name = "Barcode No.",
				Width = _colVisibleBCNSale ? 100 : 0,
				EditorType = "QuaraNex",
				BoxType = bcnBoxType,
				HasList = _colVisibleBCNSale,
				ShowListAtStartup = bcnShowList,
				MaxChar = 20
			});

			// ── 3-7. Parameters (5 placeholders, visible based on noParams) ──
			for (int i = 0; i < 5; i++)
			{
				string defaultName = $"Parameter {i + 1}";
				int maxChar = 20;
				int boxType = 0;
				var fixedList = new List<string>();
				bool paramVisible = i < noParams;

				if (stockParamCol != null && i < stockParamCol.Count)
				{
					var param = stockParamCol[i];
					if (param != null)
					{
						if (!string.IsNullOrEmpty(param.ParamName))
							defaultName = param.ParamName;
						if (param.ParamMaxChar > 0)
							maxChar = param.ParamMaxChar;

						// Value-type parameters become list boxes whose fixed items are every
						// non-empty value followed by its non-empty alias. A value with an alias
						// therefore contributes two entries.
						if (param.ParamType == Controller.Constants.StockParamType.Value)
						{
							boxType = 4;
							if (param.ParamValues != null && param.ParamValues.Count > 0)
							{
								foreach (Controller.Constants.StockParamValue pv in param.ParamValues)
								{
									if (!string.IsNullOrEmpty(pv.Value)) fixedList.Add(pv.Value);
									if (!string.IsNullOrEmpty(pv.Alias)) fixedList.Add(pv.Alias);
								}
							}
						}
					}
				}

				bool hasList = true;
				cols.Add(new GridColDef
				{
					Name = defaultName,
					Width = paramVisible ? 120 : 0,
					EditorType = "QuaraNex",
					Hint = "Enter " + defaultName,
					BoxType = boxType,
					HasList = hasList,
					ShowListAtStartup = boxType == 4,
					MaxChar = maxChar,
					FixedListItems = fixedList
				});
			}

			// ── 8. MRP ──
			cols.Add(new GridColDef { Name = ColHeaderMRP, Width = _colVisibleMRP ? 100 : 0, EditorType = "QuaraNex", Hint = "0.00", BoxType = 1, HasList = false });

			// ── 9. SPR ──
			cols.Add(new GridColDef { Name = ColHeaderSalePrice, Width = _colVisibleSalePrice ? 100 : 0, EditorType = "QuaraNex", Hint = "0.00", BoxType = 1, HasList = false });

			// Sums the widths of every column before Qty, hidden ones counting 0. With two visible
			// parameters and all optional columns shown, this is 50 + 100 + 2×120 + 100 + 100 =
			// 590.
			widthBeforeQtyCol = 0;
			foreach (GridColDef c in cols)
			{
				widthBeforeQtyCol += (int)c.Width;
			}

			// ── Qty ──
			qtyColWidth = 90;
			cols.Add(new GridColDef { Name = "Qty.", Width = qtyColWidth, EditorType = "QuaraNex", Hint = "0.00", BoxType = 1, HasList = false, MaxDecimal = CompSettings.QtyDecimal });

			// ── Alt. Qty ──
			altQtyColWidth = hasAltQty ? 90 : 0;
			cols.Add(new GridColDef { Name = "Alt. Qty.", Width = altQtyColWidth, EditorType = "QuaraNex", Hint = "0.00", BoxType = 1, HasList = false, MaxDecimal = CompSettings.QtyDecimal });

			// ── LP ──
			cols.Add(new GridColDef { Name = ColHeaderListPrice, Width = _colVisibleListPrice ? 100 : 0, EditorType = "QuaraNex", Hint = "0.00", BoxType = 1, HasList = false });

			// ── Disc. ──
			cols.Add(new GridColDef { Name = "Disc.", Width = _colVisibleDisc ? 80 : 0, EditorType = "QuaraNex", Hint = "0.00", BoxType = _discBoxType, HasList = false, Alignment = TextAlignment.Right });

			// ── Mkp. ──
			cols.Add(new GridColDef { Name = "Mkp.", Width = _colVisibleMarkup ? 80 : 0, EditorType = "QuaraNex", Hint = "0.00", BoxType = _markupBoxType, HasList = false, Alignment = TextAlignment.Right });

			// ── Price ──
			cols.Add(new GridColDef { Name = ColHeaderPrice, Width = _colVisiblePrice ? 100 : 0, EditorType = "QuaraNex", Hint = "0.00", BoxType = 1, HasList = false });

			// ── Amount ──
			amountColWidth = _colVisibleAmount ? 100 : 0;
			cols.Add(new GridColDef { Name = ColHeaderAmount, Width = amountColWidth, EditorType = "QuaraNex", Hint = "0.00", BoxType = 1, HasList = false });

			// ── Barcode No. (BCN) ──
			cols.Add(new GridColDef
			{
				Name = "Barcode No.",
				Width = _colVisibleBCNPurc ? 100 : 0,
				EditorType = "QuaraNex",
				BoxType = 0,
				HasList = false,
				MaxChar = 20
			});

			return cols;
		}

		public string GetRowBCN(int rowNo)
		{
			// Indices outside ParamRows give an empty string, and a null barcode also reads as
			// empty.
			if (rowNo >= 0 && rowNo < ParamRows.Count)
			{
				return ParamRows[rowNo].BarcodeNo ?? string.Empty;
			}
			return string.Empty;
		}

		public void SetRowBCN(int rowNo, string bcn)
		{
			// Writes to rows outside the range are silently ignored.
			if (rowNo >= 0 && rowNo < ParamRows.Count)
			{
				ParamRows[rowNo].BarcodeNo = bcn;
			}
		}

		public string GetRowParam(int rowNo, int paramNumber)
		{
			if (rowNo < 0 || rowNo >= ParamRows.Count) return string.Empty;
			var row = ParamRows[rowNo];
			// Parameter numbers are 1-based. Anything outside 1 to 5, or an invalid row, returns
			// an empty string rather than throwing.
			switch (paramNumber)
			{
				case 1: return row.Param1 ?? string.Empty;
				case 2: return row.Param2 ?? string.Empty;
				case 3: return row.Param3 ?? string.Empty;
				case 4: return row.Param4 ?? string.Empty;
				case 5: return row.Param5 ?? string.Empty;
				default: return string.Empty;
			}
		}

		private void initializeTopMenu()
		{
			TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
			{
				new TopBarMenuMasterViewModel
				{
					TitleText = "Parameterized Details (Purchase Voucher)",
					UsedForListing = false,
					StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
					BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
					SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
					BackCommand = new RelayCommand(executeBack)
				}
			};
		}

		private void executeBack(object parameter)
		{
			// The back arrow does not close the window itself. It raises RequestClose and leaves
			// closing to whoever subscribed.
			RequestClose?.Invoke(this, System.EventArgs.Empty);
		}

	private void initializeCommands()
	{
		BCNImageCommand = new RelayCommand(executeBCNImage);
		EnableDropdownCommand = new RelayCommand(executeEnableDropdown);
		EnableManualModeCommand = new RelayCommand(executeEnableManualMode);
		RegenerateBCNCommand = new RelayCommand(executeRegenerateBCN);
		OkCommand = new RelayCommand(executeOk);
	}
		private void updateItemWarehouseText()
		{
			// Rebuilds the header label from the current name properties, so it must be called
			// again after ItemName or WarehouseName change.
			ItemWarehouseText = $"Item: {ItemName} ; Warehouse: {WarehouseName}";
		}

		private void updateQtyText()
		{
			string mainUnit = !string.IsNullOrEmpty(MainUnitName) ? MainUnitName : "";
			string altUnit = !string.IsNullOrEmpty(AltUnitName) ? AltUnitName : "";

			// The alternate quantity is shown only when the company uses alternate units and this
			// item has an alternate unit name. An example is "Qty: 100.00 Pcs , ( 8.33 Box )".
			if (CompSettings.AlternateUnit && !string.IsNullOrEmpty(altUnit))
			{
				QtyText = $"Qty: {Qty:0.00} {mainUnit} , ( {AltQtyHeader:0.00} {altUnit} )";
			}
			else
			{
				QtyText = $"Qty: {Qty:0.00} {mainUnit}";
			}
		}

		private void initializeDefaults()
		{
			// Each value is filled only when empty or zero, so values set before this call are
			// kept.
			if (string.IsNullOrEmpty(ItemName)) ItemName = "Shirt";
			if (string.IsNullOrEmpty(WarehouseName)) WarehouseName = "Main Store";
			if (Qty == 0) Qty = 100.00m;

			updateItemWarehouseText();
			updateQtyText();

			TotalQty = 0.00m;
			TotalAltQty = 0.00m;
			TotalAmount = 0.00m;

			// Replaces the collection with five blank rows numbered 1 to 5. Totals are zeroed
			// first so CalculateTotalMargins starts from a clean state.
			ParamRows = new ObservableCollection<ParamRowViewModel>();
			for (int i = 0; i < 5; i++)
			{
				ParamRows.Add(new ParamRowViewModel { SN = i + 1 });
			}
			CalculateTotalMargins();
		}

		/// <summary>
		/// Takes an image for the barcode shown (else the first row's barcode) and keeps it where
		/// GetBCNImagePath looks for it: the item image folder, under the item's name, as the BCN.
		/// </summary>
		private void executeBCNImage(object parameter)
		{
			// The first pass picks the row whose barcode equals the shown label "( bcn )". The
			// second pass, run only if the first found nothing, takes the first row with any
			// barcode.
			int row = -1;
			for (int i = 0; i < ParamRows.Count && row < 0; i++)
				if (!string.IsNullOrEmpty(ParamRows[i].BarcodeNo) && BCNLabelText == $"( {ParamRows[i].BarcodeNo} )") row = i;
			for (int i = 0; i < ParamRows.Count && row < 0; i++)
				if (!string.IsNullOrEmpty(ParamRows[i].BarcodeNo)) row = i;
			if (row < 0)
			{
				PopupService.Instance.ShowWarning("Barcode Image", "No row has a barcode number.");
				return;
			}
			// Both checks run before the file dialog, so the user is not asked for a file that
			// could not be stored.
			if (string.IsNullOrEmpty(Controller.Constants.CompSettings.ItemMastImageFolderPath))
			{
				PopupService.Instance.ShowWarning("Barcode Image", "The item image folder is not set in the configuration.");
				return;
			}
			var dialog = new Microsoft.Win32.OpenFileDialog { Filter = "Image files (*.jpg;*.jpeg;*.png;*.bmp;*.gif)|*.jpg;*.jpeg;*.png;*.bmp;*.gif" };
			if (dialog.ShowDialog() != true) return;
			// Creates the per-item folder if needed; an existing folder is left as is.
			string folder = System.IO.Path.Combine(Controller.Constants.CompSettings.ItemMastImageFolderPath, ItemName ?? "");
			System.IO.Directory.CreateDirectory(folder);
			string bcn = ParamRows[row].BarcodeNo;
			string old = GetBCNImagePath(ItemName, ItemAlias, bcn);
			// The previous image for this barcode is deleted first so a file with a different
			// extension does not survive next to the new one. The new file is then named bcn plus
			// the lowercased source extension, overwriting any same-named file.
			if (!string.IsNullOrEmpty(old)) System.IO.File.Delete(old);
			System.IO.File.Copy(dialog.FileName, System.IO.Path.Combine(folder, bcn + System.IO.Path.GetExtension(dialog.FileName).ToLowerInvariant()), true);
			// Refreshes the row's image path after the copy so the view picks up the new file.
			UpdateBCNImagePath(row);
		}

		/// <summary>
		/// Port of VB EnableDropdownCom_Click logic.
		/// Toggles dropdown mode — when ON, Parameter columns show dropdown list controls.
		/// </summary>
	private void executeEnableDropdown(object parameter)
	{
		// In pick-from-barcode mode the toggle does nothing, and neither dropdown flag changes.
		if (_pickFromBarCode) return;

		// Two flags are kept: _dropdownMode when IsQtyIn is false, and _dropdownModeQtyIn
		// otherwise. Each branch toggles only its own flag.
		if (!IsQtyIn())
		{
			// rbParamStockIn - Stock Input mode
			if (!_dropdownMode)
			{
				_dropdownMode = true;
				// Pending stock is loaded and narrowed to the current row before any event is
				// raised, so handlers receive the up-to-date display list.
				LoadMasterPendingParamStock();
				int currentRow = GetCurrentGridRow();
				UpdatePendingParamStock(currentRow);
				
				// Port of VB EnableDropdownBCNCom_Click: only auto-open BCN dropdown if
				// BCN generation applies. Otherwise activate normal party column dropdown.
				if (_enableParamBCNGeneration && !IsSaleOrder() && !IsPurcOrder() && !_ifConsumedGoods)
				{
					OnDropdownModeChanged?.Invoke(1, true, _showAIB, _pendingParamDisplayList);
				}
				else
				{
					// For non-BCN grids (e.g. Sales Order/Purchase Order), still auto-open the normal column (Param 1)
					OnDropdownModeChanged?.Invoke(2, true, _showAIB, _pendingParamDisplayList);
				}
				
				// Port of VB EnableDropdownParamCom_Click: Show the dropdown for Param 1 (type 2)
				if (_enableParamBCNGeneration && !IsSaleOrder() && !IsPurcOrder() && !_ifConsumedGoods)
				{
					OnDropdownModeChanged?.Invoke(2, false, false, null);
				}
				
				// Runs after the events so the per-parameter dropdown state is reset once the
				// handlers have opened their lists.
				ClearParamDropdowns();
			}
			else
			{
				_dropdownMode = false;
				// Turning the mode off rebuilds the parameter list instead of reloading pending
				// stock.
				UpdateParamList();
			}
			onPropertyChanged(nameof(DropdownModeButtonText));
			return;
		}

		// With IsQtyIn true, barcode generation on and not consumed goods, the command is a no-op.
		if (_enableParamBCNGeneration && !_ifConsumedGoods)
		{
			// rbParamBCNIn
			return;
		}

		// rbParamStockOut - Stock Output mode
		if (!_dropdownModeQtyIn)
		{
			_dropdownModeQtyIn = true;
			LoadMasterPendingParamStock();
			int currentRow = GetCurrentGridRow();
			UpdatePendingParamStock(currentRow);
			OnDropdownModeChanged?.Invoke(2, true, _showAIB, _pendingParamDisplayList);
			ClearParamDropdowns();
		}
		else
		{
			_dropdownModeQtyIn = false;
			UpdateParamList();
		}
			
		// Sync our visual state with the underlying check
		DropdownMode = _dropdownModeQtyIn;
		onPropertyChanged(nameof(DropdownModeButtonText));
	}

	/// <summary>
		/// Initialises param pending dropdown if DropdownMode is enabled when BusyGrid
		/// is initialized and the window opening is complete.
		/// Ported from VB BusyGridPBCN_Purc_Initialized
		/// </summary>
	public void InitDropdownIfActive()
	{
		// Does nothing unless one of the dropdown flags is already set. It also stays silent when
		// the pending list for row 0 is empty, so no empty dropdown opens.
		if (_dropdownMode || _dropdownModeQtyIn)
		{
			UpdatePendingParamStock(0);
			if (_pendingParamDisplayList != null && _pendingParamDisplayList.Count > 0)
			{
				// Uses the same event order as executeEnableDropdown: selector 1 then 2 for the
				// barcode case, otherwise selector 2 alone.
				if (_dropdownMode && _enableParamBCNGeneration && !IsSaleOrder() && !IsPurcOrder() && !_ifConsumedGoods)
				{
					OnDropdownModeChanged?.Invoke(1, true, _showAIB, _pendingParamDisplayList);
					OnDropdownModeChanged?.Invoke(2, false, false, null);
				}
				else
				{
					OnDropdownModeChanged?.Invoke(2, true, _showAIB, _pendingParamDisplayList);
				}
				ClearParamDropdowns();
			}
		}
	}
	// ── New properties / methods added for grid integration ─────────────────

	/// <summary>Voucher type.</summary>
	public short GetVchType() { return _vchType; }

	/// <summary>Whether pick-from-barcode mode.</summary>
	public bool PickFromBarCode { get { return _pickFromBarCode; } }

	/// <summary>Whether alt unit is required.</summary>
	public bool AltCurUnitReq { get { return _paramStockInput?.AltCurUnitReq ?? false; } }

	/// <summary>Whether consumed goods mode.</summary>
	public bool IsConsumedGoods() { return _ifConsumedGoods; }

	/// <summary>Current dropdown mode for grid sync.</summary>
	public bool CheckDropDownQtyIn() { return _dropdownModeQtyIn; }

	/// <summary>Main qty.</summary>
	public double GetInputMainQty() { return _mainQty; }

	/// <summary>Alt curr unit required.</summary>
	public bool GetAltCurUnitReq() { return _paramStockInput?.AltCurUnitReq ?? false; }

	/// <summary>Apply price on alt unit.</summary>
	public bool GetApplyPriceOnAltUnit() { return _paramStockInput?.ApplyPriceOnAltUnit ?? false; }

	/// <summary>Get pending auto BCN for a given index.</summary>
	public long GetPendingAutoBCN(int index)
	{
		// Returns 0 for a null list or an index outside it, the same value used for rows with no
		// auto number.
		if (_pendingParamStock != null && index >= 0 && index < _pendingParamStock.Count)
			return _pendingParamStock[index].AutoBCN;
		return 0;
	}

	/// <summary>Per-row alt qty zero check.</summary>
	public bool IsRowAltQtyZero(int rowNo)
	{
		// A row outside ParamRows counts as zero. The value is converted to double and compared
		// against 1e-9 rather than exactly 0.
		if (rowNo < 0 || rowNo >= ParamRows.Count) return true;
		return Math.Abs((double)ParamRows[rowNo].AltQty) < 1e-9;
	}

	/// <summary>Per-row amount zero check.</summary>
	public bool IsRowAmountZero(int rowNo)
	{
		if (rowNo < 0 || rowNo >= ParamRows.Count) return true;
		return Math.Abs((double)ParamRows[rowNo].Amount) < 1e-9;
	}

	/// <summary>Per-row price zero check.</summary>
	public bool IsRowPriceZero(int rowNo)
	{
		if (rowNo < 0 || rowNo >= ParamRows.Count) return true;
		return Math.Abs((double)ParamRows[rowNo].Price) < 1e-9;
	}

	/// <summary>Check if total qty matches main qty (ignoring sign).</summary>
	public bool IsQtyComplete(int rowNo)
	{
		// Signs are ignored and the difference is rounded to CompSettings.QtyDecimal. With 2
		// decimals, a main qty of -10 and a total of 9.999 give 0.001, which rounds to 0.00 and
		// counts as complete.
		double mainAbs = Math.Abs(_mainQty);
		double totalAbs = Math.Abs(GetTotQty(rowNo));
		return Math.Abs(Math.Round(mainAbs - totalAbs, CompSettings.QtyDecimal)) < 1e-9;
	}

	/// <summary>Auto-fill the remaining/unallocated amount in the Amount column.</summary>
	public void CalculateRemainingAmount(int rowNo, int amountColIndex, BusyGrid grid)
	{
		if (rowNo < 0 || rowNo >= ParamRows.Count) return;
		// The input amount is taken as absolute. TotalAmount already includes this row's current
		// amount, so the row is overwritten with the gap. With 1000 against a total of 600, the
		// row becomes 400.
		double mainAmount = Math.Abs(_paramStockInput?.Amount ?? 0);
		double totAmount = (double)TotalAmount;
		double diffAmount = mainAmount - totAmount;
		
		// A negative gap (the rows already exceed the input amount) leaves the row and grid
		// untouched.
		if (diffAmount >= 0)
		{
			ParamRows[rowNo].Amount = (decimal)Math.Abs(diffAmount);
			OnSetGridTextRequested?.Invoke(rowNo, amountColIndex, Math.Abs(diffAmount).ToString("0.00"));
		}
	}

	/// <summary>Calculates amount for the row from price and quantities.</summary>
	public void CalculateRowAmountFromPrice(int rowNo, int amountColIndex, BusyGrid grid)
	{
		if (rowNo < 0 || rowNo >= ParamRows.Count) return;
		var row = ParamRows[rowNo];
		double newAmount;
		// The alternate price applies only when both ApplyPriceOnAltUnit and AltCurUnitReq are
		// set. Every other combination prices the main quantity.
		if (_paramStockInput?.ApplyPriceOnAltUnit ?? false)
		{
			if (_paramStockInput?.AltCurUnitReq ?? false)
			{
				// Free quantity is deducted only on the first row. With MainPrice 50, Qty 10 and
				// MainFreeQty 2, row 0 gets 400 while any other row with Qty 10 gets 500.
				double altFreeQty = rowNo == 0 ? _paramStockInput?.AltFreeQty ?? 0 : 0;
				newAmount = (_paramStockInput?.AltPrice ?? 0) * ((double)row.AltQty - altFreeQty);
			}
			else
			{
				double mainFreeQty = rowNo == 0 ? _paramStockInput?.MainFreeQty ?? 0 : 0;
				newAmount = (_paramStockInput?.MainPrice ?? 0) * ((double)row.Qty - mainFreeQty);
			}
		}
		else
		{
			double mainFreeQty = rowNo == 0 ? _paramStockInput?.MainFreeQty ?? 0 : 0;
			newAmount = (_paramStockInput?.MainPrice ?? 0) * ((double)row.Qty - mainFreeQty);
		}
		
		// The model and the grid cell are updated together, the grid getting the value formatted
		// with two decimals.
		row.Amount = (decimal)newAmount;
		OnSetGridTextRequested?.Invoke(rowNo, amountColIndex, newAmount.ToString("0.00"));
	}

	/// <summary>
	/// Generate BCN for a row, ported from VB GenerateBCN_SPEntry/GenerateBCN_PBCNStock.
	/// </summary>
	public string GenerateBCNForRow(int rowNo)
	{
		// Every guard returns an empty string without touching the row. Generation needs BCN
		// generation on, mode 0, quantity-in, non-manual mode and a voucher that is neither a sale
		// nor a purchase order.
		if (rowNo < 0 || rowNo >= ParamRows.Count) return string.Empty;
		if (!_enableParamBCNGeneration) return string.Empty;
		if (CompSettings.BCNGenerationMode != 0) return string.Empty;
		if (!IsQtyIn()) return string.Empty;
		if (_manualMode) return string.Empty;
		if (IsSaleOrder() || IsPurcOrder()) return string.Empty;

		string barcodeNo;
		long autoBCN;

		// Check BCN generation options
		if (CommonFnc.bcnGenerationBasisName2Code(CompSettings.BCNGenerationBasis) == 0)
		{
			// Auto number based
			if (ParamRows[rowNo].AutoBCN == 0)
			{
				autoBCN = GenAutoNo(rowNo);
				barcodeNo = GenerateBCNFromAutoNo(autoBCN);
			}
			else
			{
				autoBCN = ParamRows[rowNo].AutoBCN;
				barcodeNo = ParamRows[rowNo].BarcodeNo;
			}
		}
		else
		{
			// Item param values based
			DateTime vchDate = _vchType == VoucherConstants.OP_BAL ? CompSettings.CurFY : (_paramStockInput?.VchDate ?? CompSettings.CurFY);
			barcodeNo = GenerateBCNFromItemParamVal(rowNo, vchDate);
			autoBCN = 0;
		}

		// The auto number is always written, and structure-based barcodes reset it to 0. The
		// barcode itself is replaced only when the new one is non-empty.
		ParamRows[rowNo].AutoBCN = autoBCN;
		if (!string.IsNullOrEmpty(barcodeNo))
		{
			ParamRows[rowNo].BarcodeNo = barcodeNo;
		}

		return barcodeNo;
	}
	// ── GenAutoNo: collect highest auto BCN from saved + pending + temp data ──
	private long GenAutoNo(int rowNo)
	{
		// Start from the last auto BCN saved in the database
		long tmpLastAutoNo = GetLastParamAutoBCN();

		// Scan current ParamRows for max AutoBCN >= tmpLastAutoNo
		foreach (var row in ParamRows)
		{
			// Each value at or above the running number pushes it to that value plus one. Database
			// 100 with rows holding 100 and 105 yields 106. If nothing scanned reaches the
			// database value, the result is that value itself.
			if (!IsBlankEntry(row) && row.AutoBCN >= tmpLastAutoNo)
				tmpLastAutoNo = row.AutoBCN + 1;
		}

		// Scan other items with parametrized stock
		if (_otherItemsParamStockArr != null && _otherItemsParamStockArr.Count > 0)
		{
			foreach (var itemStock in _otherItemsParamStockArr)
			{
				// Other items' rows are scanned without the blank-row filter used above; only null
				// entries are skipped.
				if (itemStock == null) continue;
				foreach (var stockRow in itemStock)
				{
					if (stockRow != null && stockRow.AutoBCN >= tmpLastAutoNo)
						tmpLastAutoNo = stockRow.AutoBCN + 1;
				}
			}
		}

		// For purchase: also scan temp item master
		if (_vchType == VoucherConstants.OP_BAL && _tmpItemMastArr != null)
		{
			foreach (var itemStock in _tmpItemMastArr)
			{
				if (itemStock == null) continue;
				foreach (var stockRow in itemStock)
				{
					if (stockRow != null && stockRow.AutoBCN >= tmpLastAutoNo)
						tmpLastAutoNo = stockRow.AutoBCN + 1;
				}
			}
		}

		return tmpLastAutoNo;
	}

	// ── GetLastParamAutoBCN: last auto BCN from the database, kept in the in-memory counter ──
	private long GetLastParamAutoBCN()
	{
		try
		{
			long dbLastAutoNo = ServiceRegistry.Resolve<IMasterServiceRepository>().getLastParamAutoBCN();
			// Raises _autoBCNCounter to the database value but never lowers it, so the counter
			// keeps the highest number seen.
			if (dbLastAutoNo > _autoBCNCounter)
				_autoBCNCounter = dbLastAutoNo;
			return dbLastAutoNo;
		}
		catch (Exception)
		{
			// If the repository call fails, the in-memory counter is used, or 1 when it has never
			// been set.
			return _autoBCNCounter > 0 ? _autoBCNCounter : 1;
		}
	}

	// ── IsBlankEntry: row has no params, no qty ──
	private bool IsBlankEntry(ParamRowViewModel row)
	{
		// A null row counts as blank. Otherwise the row must have all five parameters empty and a
		// quantity of exactly zero.
		if (row == null) return true;
		return string.IsNullOrEmpty(row.Param1) &&
			   string.IsNullOrEmpty(row.Param2) &&
			   string.IsNullOrEmpty(row.Param3) &&
			   string.IsNullOrEmpty(row.Param4) &&
			   string.IsNullOrEmpty(row.Param5) &&
			   row.Qty == 0m;
	}

	// ── AutoFillRemainingQty: ported from VB getParamQty ──
	// Fills remaining qty into column 9 (Qty)
	public void AutoFillRemainingQty(int rowNo)
	{
		if (rowNo < 0 || rowNo >= ParamRows.Count) return;
		var row = ParamRows[rowNo];
		// Rows that already hold any non-zero quantity, including a negative one, are left alone.
		if (row.Qty != 0m) return; // already has qty

		decimal otherQty = 0m;
		for (int i = 0; i < ParamRows.Count; i++)
		{
			if (i != rowNo)
				otherQty += ParamRows[i].Qty;
		}
		// The gap is the header Qty minus every other row. With Qty 100 and other rows of 30 and
		// 45, this row gets 25. A gap of zero or less writes nothing.
		decimal remaining = Qty - otherQty;
		if (remaining > 0m)
		{
			row.Qty = remaining;
			// Column 9 is the Qty column in the layout built by GetGridColumnDefinitions. The text
			// uses CompSettings.QtyDecimal fixed decimals.
			OnSetGridTextRequested?.Invoke(rowNo, 9, remaining.ToString($"F{CompSettings.QtyDecimal}"));
		}
	}

	/// <summary>
	/// Generate BCN from item parameter values - ported from VB GenerateBCNFromItemParamVal.
	/// </summary>
	private string GenerateBCNFromItemParamVal(int rowNo, DateTime vchDate)
	{
		if (rowNo < 0 || rowNo >= ParamRows.Count) return string.Empty;

		var row = ParamRows[rowNo];
		// Date codes for concatenation
		_ = vchDate.Day;
		int mm = vchDate.Month;
		// Year is kept as its last two digits, and neither month nor year is zero-padded here.
		// Padding comes only from a component's width settings in GetPaddedStr.
		int yy = vchDate.Year % 100;

		// 1. Load structure
		string structureName = _paramStockInput?.BCNStructure;
		
		// If no structure specified, try getting it from the item group
		if (string.IsNullOrEmpty(structureName))
		{
			// The group lookup runs only when the input carries a non-zero group code. A found
			// group without its own structure, a missing group or any exception all fall back to
			// CompSettings.BCNItemParamStructure.
			if (_paramStockInput != null && _paramStockInput.tmpItemGrpCode != 0)
			{
				try
				{
					var groupService = new Controller.Services.GroupService();
					var group = groupService.GetGroupByName(5, _paramStockInput?.ItemGroupName);
					if (group != null && !string.IsNullOrEmpty(group.Name))
					{
						// Check if there is a specific BCN structure setting in GroupMast or CompSettings
						if (!string.IsNullOrEmpty(group.BCNStructure))
						{
							structureName = group.BCNStructure;
						}
						else
						{
							// Try getting from CompSettings
							structureName = CompSettings.BCNItemParamStructure; // Fallback
						}
					}
					else
					{
						structureName = CompSettings.BCNItemParamStructure; // Fallback
					}
				}
				catch
				{
					structureName = CompSettings.BCNItemParamStructure; // Fallback
				}
			}
			else
			{
				structureName = CompSettings.BCNItemParamStructure; // Fallback
			}
		}

		// Force structureName to use global standard fallback if still empty
		if (string.IsNullOrEmpty(structureName))
		{
			structureName = CompSettings.BCNItemParamStructure;
		}

		// With no structure name anywhere, the barcode comes from GenerateBCN instead.
		if (string.IsNullOrEmpty(structureName))
		{
			return GenerateBCN();
		}

		// 2. Cache load or reload
		if (_bcnAutoGenConfig == null || _bcnAutoGenConfig.StructureName != structureName)
		{
			_bcnAutoGenConfig = LoadBCNAutoStructConfig(structureName);
		}

		if (_bcnAutoGenConfig == null || _bcnAutoGenConfig.ComponentEntries == null || _bcnAutoGenConfig.ComponentEntries.Count == 0)
		{
			// Fallback if structure not found or empty: join non-empty param row values
			var fallbackParts = new List<string>();
			// Without usable components, the non-empty parameter values are joined with "-", for
			// example "Red" and "XL" give "Red-XL". Only when all five are empty does it fall back
			// to GenerateBCN.
			if (!string.IsNullOrEmpty(row.Param1)) fallbackParts.Add(row.Param1);
			if (!string.IsNullOrEmpty(row.Param2)) fallbackParts.Add(row.Param2);
			if (!string.IsNullOrEmpty(row.Param3)) fallbackParts.Add(row.Param3);
			if (!string.IsNullOrEmpty(row.Param4)) fallbackParts.Add(row.Param4);
			if (!string.IsNullOrEmpty(row.Param5)) fallbackParts.Add(row.Param5);
			
			if (fallbackParts.Count == 0)
			{
				return GenerateBCN();
			}
			return string.Join("-", fallbackParts);
		}

		// 3. Assemble component parts with padding
		var sb = new StringBuilder();
		foreach (var comp in _bcnAutoGenConfig.ComponentEntries)
		{
			// Components are appended in stored order, each padded or cut to its width. An
			// all-empty result falls back to GenerateBCN.
			string rawVal = GetComponentValueByNumber(comp.Component, row, mm, yy);
			string paddedVal = GetPaddedStr(rawVal, comp.Width, comp.PadAlign, comp.PadChar);
			sb.Append(paddedVal);
		}

		string barcodeNo = sb.ToString();
		if (!string.IsNullOrEmpty(barcodeNo))
		{
			return barcodeNo;
		}

		return GenerateBCN();
	}

	/// <summary>
	/// Load BCN auto structure configuration for a structure name.
	/// </summary>
	private BCNAutoGenConfig LoadBCNAutoStructConfig(string structName)
	{
		// Always returns a config object with a non-null component list. An empty name or a failed
		// load yields zero components, which callers treat as "no structure".
		var cfg = new BCNAutoGenConfig();
		cfg.StructureName = structName;
		cfg.ComponentEntries = new List<StructComponentDetails>();

		if (string.IsNullOrEmpty(structName)) return cfg;

		try
		{
			var dto = ServiceRegistry.Resolve<IBCNAutoStructRepository>().loadBCNAutoStructConfig(structName);
			if (dto != null && dto.ComponentEntries != null)
			{
				foreach (var comp in dto.ComponentEntries)
				{
					cfg.ComponentEntries.Add(new StructComponentDetails
					{
						Component = comp.Component.ToString(),
						Width = comp.Width,
						PadChar = comp.PadChar,
						PadAlign = comp.PadAlign
					});
				}
			}
		}
		catch (Exception)
		{
			// Defaults already empty
		}

		return cfg;
	}

	/// <summary>
	/// Apply custom padding character and alignment rules.
	/// </summary>
	private string GetPaddedStr(string value, int width, int padAlign, string padChar)
	{
		if (string.IsNullOrEmpty(value)) value = string.Empty;
		// A width of 0 or less returns the value unpadded and uncut.
		if (width <= 0) return value;

		// Only the first character of padChar is used, and an empty one pads with spaces.
		char padChr = !string.IsNullOrEmpty(padChar) ? padChar[0] : ' ';

		// Longer values keep their leftmost characters, so "ABCDE" at width 3 becomes "ABC".
		if (value.Length >= width)
		{
			// Truncate to width
			return value.Substring(0, width);
		}

		// Pad
		if (padAlign == 1) // Right Align
		{
			return value.PadLeft(width, padChr);
		}
		else // Left Align
		{
			return value.PadRight(width, padChr);
		}
	}

	/// <summary>
	/// Retrieve the value of a custom component dynamically by component ID.
	/// </summary>
	private string GetComponentValueByNumber(string componentType, ParamRowViewModel row, int mm, int yy)
	{
		if (string.IsNullOrEmpty(componentType)) return string.Empty;

		int compId = 0;
		// A non-numeric id parses to 0 and falls to the default case, giving an empty string.
		int.TryParse(componentType, out compId);

		switch (compId)
		{
			case 1: return row.Param1 ?? string.Empty;
			case 2: return row.Param2 ?? string.Empty;
			case 3: return row.Param3 ?? string.Empty;
			case 4: return row.ParamAlias1 ?? string.Empty;
			case 5: return row.ParamAlias2 ?? string.Empty;
			case 6: return row.ParamAlias3 ?? string.Empty;
			case 7: return ItemName ?? string.Empty;
			case 8: return ItemAlias ?? string.Empty;
			case 9: return _paramStockInput?.ItemGroupName ?? string.Empty;
			case 10: return _paramStockInput?.ItemGroupAlias ?? string.Empty;
			case 11:
				double conFactor = _paramStockInput?.ConFactor ?? 0.0;
				return conFactor.ToString();
			case 12: return mm.ToString();
			case 13: return yy.ToString();
			case 14:
				// The alternate-to-main quantity ratio of the row, computed through
				// CommonFnc.DivideNum.
				double factor = CommonFnc.DivideNum((double)row.AltQty, (double)row.Qty, 2);
				return factor.ToString();
			case 15: return row.Param4 ?? string.Empty;
			case 16: return row.Param5 ?? string.Empty;
			case 17: return row.ParamAlias4 ?? string.Empty;
			case 18: return row.ParamAlias5 ?? string.Empty;
			default: return string.Empty;
		}
	}

	/// <summary>
	/// Helper method - get the value of a custom component for the BCN displayed.
	/// Falls back to legacy hard-coded mappings if referenced as string names.
	/// </summary>
	private string GetComponentValue(string componentType, ParamRowViewModel row)
	{
		if (string.IsNullOrEmpty(componentType)) return string.Empty;

		int compNum = 0;
		// Numeric ids reuse the numbered mapping but take month and year from today's date instead
		// of a voucher date.
		if (int.TryParse(componentType, out compNum))
		{
			return GetComponentValueByNumber(componentType, row, DateTime.Today.Month, DateTime.Today.Year % 100);
		}

		// Legacy string mapping fall back
		switch (componentType.ToUpper())
		{
			case "ITEMNAME": return ItemName ?? string.Empty;
			case "ITEMALIAS": return ItemAlias ?? string.Empty;
			case "PARAMVALUE1":
			case "PARAM1": return row.Param1 ?? string.Empty;
			case "PARAMVALUE2":
			case "PARAM2": return row.Param2 ?? string.Empty;
			case "PARAMVALUE3":
			case "PARAM3": return row.Param3 ?? string.Empty;
			case "PARAMVALUE4":
			case "PARAM4": return row.Param4 ?? string.Empty;
			case "PARAMVALUE5":
			case "PARAM5": return row.Param5 ?? string.Empty;
			case "MRP": return row.MRP.ToString();
			case "SALESPRICE": return row.SalesPrice.ToString();
			default: return string.Empty;
		}
	}

		public void UpdateTotals()
		{
			decimal totQty = 0m;
			decimal totAltQty = 0m;
			decimal totAmount = 0m;

			// Sums every row, blank ones included, then assigns the three totals once each.
			foreach (var row in ParamRows)
			{
				totQty += row.Qty;
				totAltQty += row.AltQty;
				totAmount += row.Amount;
			}

			TotalQty = totQty;
			TotalAltQty = totAltQty;
			TotalAmount = totAmount;
		}

	/// <summary>
	/// Returns collected grid data as List of ParamStockDetails.
	/// Wrapper around CollectGridData() for external callers.
	/// </summary>
	public List<ParamStockDetails> GetCollectedData()
	{
		return CollectGridData();
	}

	/// <summary>
	/// Handlers receive a selector (1 or 2 in the calls here), a flag, a third flag and a display
	/// list. The calls here pass either _showAIB with the pending list or false with null.
	/// </summary>
	public event Action<int, bool, bool, List<string>> OnDropdownModeChanged;

	private int GetCurrentGridRow()
	{
		return 0;
	}
		#endregion
	}
}
