using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using ClosedXML.Excel;
using Controller.BusyObjects;
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Interfaces;
using Controller.Registry;
using Controller.Services;
using Domain.Users.Policies;
using Presentation.Commands;
using Presentation.Helpers;
using Presentation.Services;

namespace Presentation.ViewModels
{
	// Item Op Param Ref Import : imports the parameter-wise opening stock breakdown of items
	// from an Excel workbook or a Google Sheet - many rows per item, grouped by item name
	// and warehouse, each item's batch written in one pass.
	public class frmImportItemParamOpRefViewModel : INotifyPropertyChanged
    {
		public event PropertyChangedEventHandler PropertyChanged;

		protected void onPropertyChanged([CallerMemberName] string prop = null)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(prop));
		}

		private readonly ItemService _itemService;
		private readonly MCMastService _mcMastService;
		private readonly MasterService _masterService;

		private Dictionary<int, List<StockParamDetail>> _paramConfigCache;
		private HashSet<int> _dirtyParamConfigGroups;

		private bool _isProcessing;

		public bool IsProcessing
		{
			get => _isProcessing;
			set { _isProcessing = value; onPropertyChanged(nameof(IsProcessing)); }
		}

		private string _statusText = "";
		public string StatusText
		{
			get => _statusText;
			set { _statusText = value; onPropertyChanged(nameof(StatusText)); }
		}

		private double _progressValue;
		public double ProgressValue
		{
			get => _progressValue;
			set { _progressValue = value; onPropertyChanged(nameof(ProgressValue)); }
		}

		private CancellationTokenSource _abortCts;

		public bool RequestAbort()
		{
			// Returns true when a prompt was shown, even if the user declined the abort. false
			// means no import is running or an abort is already pending.
			if (!IsProcessing || _abortCts == null || _abortCts.IsCancellationRequested)
				return false;
			if (PopupService.Instance.AskYesNo("Do you want to abort the operation?", "Abort confirmation !"))
			{
				// Only signals the token. The row loop stops at its next check, after the row
				// currently being processed.
				_abortCts.Cancel();
				StatusText = "Data Import Terminated";
			}
			return true;
		}

		public TopBarMenuMasterViewModel TopMenu { get; set; }

		// ===== Properties =====
		private string _importFrom;
		public string ImportFrom
		{
			get => _importFrom;
			set
			{
				string previous = _importFrom;
				_importFrom = value;
				onPropertyChanged(nameof(ImportFrom));
				onPropertyChanged(nameof(IsExcelSelected));
				onPropertyChanged(nameof(IsGoogleSheetSelected));
				updateVisibilityBasedOnImportFrom();

				// Nothing below applies while the saved configuration is being loaded.
				if (_loading)
					return;

				// Switching source : preserve what the user typed for each source instead of
				// letting Google Sheet silently replace their Excel filename (or vice-versa).
				if (!string.Equals(previous, _importFrom, StringComparison.OrdinalIgnoreCase))
				{
					// Save the source being left.
					if (previous == "Google Sheet")
						_googleSheetLinkCache = ExcelFilePath ?? "";
					else if (previous == "Excel")
						_excelFilePathCache = ExcelFilePath ?? "";

					// Restore what was last typed for the source being entered.
					if (_importFrom == "Google Sheet")
						ExcelFilePath = _googleSheetLinkCache ?? "";
					else
						ExcelFilePath = _excelFilePathCache ?? "";
				}

				// Google Sheet instructions : shown when the Google Sheet source is selected,
				// deferred to the dispatcher and with only one instruction dialog queued at a time.
				if (_importFrom == "Google Sheet" && !_googleSheetPopupQueued)
				{
					_googleSheetPopupQueued = true;
					Application.Current.Dispatcher.BeginInvoke((Action)(() =>
					{
						// Cleared inside the callback, so the next selection of Google Sheet can
						// queue the dialog again.
						_googleSheetPopupQueued = false;
						PopupService.Instance.ShowInfo(
							"Import Google Sheet!!",
							"To Import from Google Sheet. Please refer to the following steps :-\n\n" +
							"1. Go to your Google Drive and open 'Busy Images and Documents' folder.\n" +
							"2. Open the 'Company Code' folder in 'Busy Import Files' folder followed by Sheet named 'Import Sheet'.\n" +
							"3. Access sheet named 'Import Sheet' available in respective company folder.\n" +
							"4. Now Copy Google Sheet URL path from the address bar of your browser and paste it in the Google Sheet path in Busy.\n" +
							"5. Specify Start and End rows and Press Import Button.");
					}), System.Windows.Threading.DispatcherPriority.ContextIdle);
				}
			}
		}

		// Cached last-typed values so switching sources can restore each source's own entry.
		private string _excelFilePathCache;
		private string _googleSheetLinkCache;
		// Guards against queueing more than one Google Sheet instructions popup at a time.
		private bool _googleSheetPopupQueued;

		public ObservableCollection<string> ImportFromOptions { get; set; }

		public bool IsExcelSelected
		{
			// Any value other than Google Sheet counts as Excel, null included, so exactly one of
			// the two flags is true.
			get => !string.Equals(ImportFrom, "Google Sheet", StringComparison.OrdinalIgnoreCase);
			set
			{
				if (value && !string.Equals(ImportFrom, "Excel", StringComparison.OrdinalIgnoreCase))
					ImportFrom = "Excel";
				onPropertyChanged(nameof(IsExcelSelected));
				onPropertyChanged(nameof(IsGoogleSheetSelected));
			}
		}

		public bool IsGoogleSheetSelected
		{
			get => string.Equals(ImportFrom, "Google Sheet", StringComparison.OrdinalIgnoreCase);
			set
			{
				if (value && !string.Equals(ImportFrom, "Google Sheet", StringComparison.OrdinalIgnoreCase))
					ImportFrom = "Google Sheet";
				onPropertyChanged(nameof(IsGoogleSheetSelected));
				onPropertyChanged(nameof(IsExcelSelected));
			}
		}

		public ObservableCollection<string> ExcelFieldOptions { get; set; }

		private string _excelField;
		public string ExcelField
		{
			get => _excelField;
			set { _excelField = value; onPropertyChanged(nameof(ExcelField)); }
		}

		public ObservableCollection<string> FieldsInBusyOptions { get; set; }

		private string _selectedFieldInBusy;
		public string SelectedFieldInBusy
		{
			get => _selectedFieldInBusy;
			set { _selectedFieldInBusy = value; onPropertyChanged(nameof(SelectedFieldInBusy)); }
		}

		private string _parentGroup;
		public string ParentGroup
		{
			get => _parentGroup;
			set { _parentGroup = value; onPropertyChanged(nameof(ParentGroup)); }
		}
		public ObservableCollection<string> ParentGroupOptions { get; set; }

		private string _unit;
		public string Unit
		{
			get => _unit;
			set { _unit = value; onPropertyChanged(nameof(Unit)); }
		}
		public ObservableCollection<string> UnitOptions { get; set; }

		private string _altUnit;
		public string AltUnit
		{
			get => _altUnit;
			set { _altUnit = value; onPropertyChanged(nameof(AltUnit)); }
		}
		public ObservableCollection<string> AltUnitOptions { get; set; }

		private string _conType;
		public string ConType
		{
			get => _conType;
			set { _conType = value; onPropertyChanged(nameof(ConType)); }
		}
		public ObservableCollection<string> ConTypeOptions { get; set; }

		private bool _overwriteStockValue = true;
		public bool OverwriteStockValue
		{
			get => _overwriteStockValue;
			set { _overwriteStockValue = value; onPropertyChanged(nameof(OverwriteStockValue)); }
		}

		private string _warehouse;
		public string Warehouse
		{
			get => _warehouse;
			set { _warehouse = value; onPropertyChanged(nameof(Warehouse)); }
		}
		public ObservableCollection<string> WarehouseOptions { get; set; }

		private bool _deleteParamOpRefForOtherWarehouses;
		public bool DeleteParamOpRefForOtherWarehouses
		{
			get => _deleteParamOpRefForOtherWarehouses;
			set { _deleteParamOpRefForOtherWarehouses = value; onPropertyChanged(nameof(DeleteParamOpRefForOtherWarehouses)); }
		}

		private string _excelFilePath;
		public string ExcelFilePath
		{
			get => _excelFilePath;
			set { _excelFilePath = value; onPropertyChanged(nameof(ExcelFilePath)); }
		}

		private string _excelSheetNo = "1";
		public string ExcelSheetNo
		{
			get => _excelSheetNo;
			set { _excelSheetNo = value; onPropertyChanged(nameof(ExcelSheetNo)); }
		}

		private string _startRow = "1";
		public string StartRow
		{
			get => _startRow;
			set { _startRow = value; onPropertyChanged(nameof(StartRow)); }
		}

		private string _endRow = "0";
		public string EndRow
		{
			get => _endRow;
			set { _endRow = value; onPropertyChanged(nameof(EndRow)); }
		}

		private bool _isAltUnitVisible = true;
		public bool IsAltUnitVisible
		{
			get => _isAltUnitVisible;
			set { _isAltUnitVisible = value; onPropertyChanged(nameof(IsAltUnitVisible)); }
		}

		private bool _isConTypeVisible = true;
		public bool IsConTypeVisible
		{
			get => _isConTypeVisible;
			set { _isConTypeVisible = value; onPropertyChanged(nameof(IsConTypeVisible)); }
		}

		private bool _isWarehouseVisible = true;
		public bool IsWarehouseVisible
		{
			get => _isWarehouseVisible;
			set { _isWarehouseVisible = value; onPropertyChanged(nameof(IsWarehouseVisible)); }
		}

		private bool _isExcelSheetNoVisible = true;
		public bool IsExcelSheetNoVisible
		{
			get => _isExcelSheetNoVisible;
			set { _isExcelSheetNoVisible = value; onPropertyChanged(nameof(IsExcelSheetNoVisible)); }
		}

		private bool _isBrowseButtonVisible = true;
		public bool IsBrowseButtonVisible
		{
			get => _isBrowseButtonVisible;
			set { _isBrowseButtonVisible = value; onPropertyChanged(nameof(IsBrowseButtonVisible)); }
		}

		private string _excelFilePathLabel = "Excel FilePath";
		public string ExcelFilePathLabel
		{
			get => _excelFilePathLabel;
			set { _excelFilePathLabel = value; onPropertyChanged(nameof(ExcelFilePathLabel)); }
		}

		public ObservableCollection<PickedFieldItem> PickedFields { get; set; }

		public ICommand ImportCommand { get; }

		public event EventHandler<string> FocusRequested;

		// ===== Constructor =====
		private bool _loading = true;

		public frmImportItemParamOpRefViewModel()
		{
			TopMenu = new TopBarMenuMasterViewModel
			{
				TitleText = "Import Opening Parameter Wise Details From Excel/Google sheet",
				UsedForListing = false,
				StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
				BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
				SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
				BackCommand = new RelayCommand(backCommandExecute),
			};

			_itemService = new ItemService();
			_mcMastService = new MCMastService();
			_masterService = new MasterService();

			initializeCollections();
			updateWarehouseVisibility();
			applyCompanyConfigVisibility();
			loadSavedConfig();
			applyGoogleSheetRestrictions();

			ImportCommand = new RelayCommand(import);

			// Cleared last, so the ImportFrom setter behaves normally only after setup and the
			// config load are done.
			_loading = false;
		}

		// When the company doesn't keep its documents in Google Drive, the Google Sheet source
		// is removed outright (and a saved config pointing at it is bounced back to Excel).
		private void applyGoogleSheetRestrictions()
		{
			// Runs after loadSavedConfig so a saved Google Sheet source is switched back to Excel.
			// _loading is still true then, so the cached path swap does not happen.
			if (!CompSettings.EnableDocsInGoogleDrive)
			{
				ImportFromOptions?.Remove("Google Sheet");
				if (ImportFrom == "Google Sheet")
					ImportFrom = "Excel";
			}
		}

		// ===== Command Methods =====
		private void backCommandExecute(object obj)
		{
		}

		// ===== Initialization =====
		private void initializeCollections()
		{
			ImportFromOptions = new ObservableCollection<string>
			{
				"Excel",
				"Google Sheet",
			};

			ExcelFieldOptions = new ObservableCollection<string>(generateExcelColumns(256));

			FieldsInBusyOptions = new ObservableCollection<string>
			{
				"ITEM_NAME/ITEM_ALIAS",
				"MC_NAME",
				"PARAM1",
				"PARAM2",
				"PARAM3",
				"PARAM4",
				"PARAM5",
				"MRP",
				"SALE_PRICE",
				"QUANTITY",
				"ALT_QUANTITY",
				"AMOUNT",
				"BCN",
			};

			ConTypeOptions = new ObservableCollection<string>
			{
				"Alt./Main",
				"Main/Alt."
			};

			PickedFields = new ObservableCollection<PickedFieldItem>();

			ParentGroupOptions = new ObservableCollection<string>(loadItemGroupNames());
			UnitOptions = new ObservableCollection<string>(loadUnitNames());
			AltUnitOptions = new ObservableCollection<string>(loadUnitNames());
			WarehouseOptions = new ObservableCollection<string>(loadWarehouseNames());
		}

		// Restores the last-saved import configuration inputs (file path, start/end
		// rows, import-from source, mapped fields and master defaults). A missing
		// entry just leaves that control at its default instead of throwing.
		private void loadSavedConfig()
		{
			try
			{
				var repo = ServiceRegistry.Resolve<IImportExcelConfigRepository>();
				if (repo == null) return;
				var dto = repo.Read(MasterConstants.ITEM_MAST, (short)81);
				if (dto == null) return;

				// Go through the int cast so the stored doubles render as whole numbers.
				if (dto.StartingRow > 0) StartRow = ((int)dto.StartingRow).ToString();
				// Restored even when 0, because 0 means the end row is detected automatically.
				EndRow = ((int)dto.EndingRow).ToString();
				if (dto.ExcelSheetNo > 0) ExcelSheetNo = dto.ExcelSheetNo.ToString();
				if (!string.IsNullOrEmpty(dto.ExcelFilePath)) ExcelFilePath = dto.ExcelFilePath;
				// Sets ImportFrom while _loading is true, so the source-switch caching and the
				// Google Sheet popup are both skipped during load.
				ImportFrom = (dto.ImportType == 1) ? "Google Sheet" : "Excel";

				if (dto.ParentGroup > 0)
				{
					string n = MasterHelper.masterCode2NameIfExist(dto.ParentGroup);
					if (!string.IsNullOrEmpty(n)) ParentGroup = n;
				}
				if (dto.Unit > 0)
				{
					string n = MasterHelper.masterCode2NameIfExist(dto.Unit);
					if (!string.IsNullOrEmpty(n)) Unit = n;
				}
				if (dto.AltUnit > 0)
				{
					string n = MasterHelper.masterCode2NameIfExist(dto.AltUnit);
					if (!string.IsNullOrEmpty(n)) AltUnit = n;
				}
				if (dto.MCCode > 0)
				{
					string n = MasterHelper.masterCode2NameIfExist(dto.MCCode);
					if (!string.IsNullOrEmpty(n)) Warehouse = n;
				}

				if (dto.CFMode == 1) ConType = "Alt./Main";
				else if (dto.CFMode == 2) ConType = "Main/Alt.";

				if (dto.ConnectedStrings != null && dto.ConnectedStrings.Count > 0 && PickedFields != null)
				{
					// Cleared only when the saved data has mappings, so the defaults stay when
					// nothing was saved.
					PickedFields.Clear();
					foreach (string chunk in dto.ConnectedStrings)
					{
						if (string.IsNullOrWhiteSpace(chunk)) continue;
						foreach (string pair in chunk.Split(','))
						{
							if (string.IsNullOrWhiteSpace(pair)) continue;
							// Field name is left-justified to 28 chars, then col is right-justified
							// into the final 2 chars - so the boundary is found by locating the
							// first internal blank, not by a fixed offset.
							int sep = pair.IndexOf(' ');
							if (sep <= 0) continue;
							string pickedField = pair.Substring(0, sep).Trim();
							// Assumes a column of at most two letters, as saveConfig pads it to 2.
							// Example: "QUANTITY" padded to 28 then " C" gives col "C".
							string col = pair.Length >= 2 ? pair.Substring(pair.Length - 2).Trim() : "";
							if (string.IsNullOrEmpty(pickedField) || string.IsNullOrEmpty(col)) continue;

							PickedFields.Add(new PickedFieldItem { PickedField = pickedField, Col = col });
							// Drop each restored field from its dropdown so the user
							// can't pick the same binding twice.
							FieldsInBusyOptions?.Remove(pickedField);
							ExcelFieldOptions?.Remove(col);
						}
					}
				}

				updateWarehouseVisibility();
			}
			catch { }
		}

		// Persists the inputs above so the next import pre-fills from them.
		private void saveConfig()
		{
			try
			{
				var repo = ServiceRegistry.Resolve<IImportExcelConfigRepository>();
				if (repo == null) return;

				var builtPicked = new List<string>();
				if (PickedFields != null && PickedFields.Count > 0)
				{
					const int VISIBLE_CHUNK_TARGET = 8;
					var sb = new StringBuilder();
					int pairsInString = 0;
					foreach (var pf in PickedFields)
					{
						// Each pair is a 28-character field name plus a 2-character column,
						// matching how loadSavedConfig parses it back.
						string pickStr = (pf.PickedField ?? "").PadRight(28);
						string colStr = (pf.Col ?? "").PadLeft(2);
						if (sb.Length > 0) sb.Append(',');
						sb.Append(pickStr).Append(colStr);
						pairsInString++;
						// Eight pairs per stored string. Example: 11 mapped fields give one string
						// with 8 pairs and one with 3.
						if (pairsInString == VISIBLE_CHUNK_TARGET)
						{
							builtPicked.Add(sb.ToString());
							sb.Clear();
							pairsInString = 0;
						}
					}
					if (sb.Length > 0) builtPicked.Add(sb.ToString());
				}

				// Names that don't resolve are saved as code 0; loadSavedConfig skips codes ≤ 0,
				// so those controls load empty next time.
				int parsedParentGroup = (!string.IsNullOrWhiteSpace(ParentGroup)) ? MasterHelper.masterName2CodeIfExist(ParentGroup.Trim(), MasterConstants.IGRP_MAST) : 0;
				int parsedUnit = (!string.IsNullOrWhiteSpace(Unit)) ? MasterHelper.masterName2CodeIfExist(Unit.Trim(), MasterConstants.UNIT_MAST) : 0;
				int parsedAltUnit = (!string.IsNullOrWhiteSpace(AltUnit)) ? MasterHelper.masterName2CodeIfExist(AltUnit.Trim(), MasterConstants.UNIT_MAST) : 0;
				int parsedWarehouse = (!string.IsNullOrWhiteSpace(Warehouse)) ? MasterHelper.masterName2CodeIfExist(Warehouse.Trim(), MasterConstants.MC_MAST) : 0;

				int parsedConFactor = 0;
				if (!string.IsNullOrWhiteSpace(ConType))
					parsedConFactor = ConType.StartsWith("Main", StringComparison.OrdinalIgnoreCase) ? 2 : 1;

				// An unparsable entry saves as 0. On load a start row of 0 is skipped, while an
				// end row of 0 is restored and means the end row is detected automatically.
				int.TryParse(StartRow, out int startRowBuf);
				int.TryParse(EndRow, out int endRowBuf);
				short.TryParse(ExcelSheetNo, out short sheetNoBuf);
				short importTypeBuf = (ImportFrom == "Google Sheet") ? (short)1 : (short)0;

				var dto = new ImportExcelConfigDTO
				{
					MasterType = MasterConstants.ITEM_MAST,
					EndingRow = endRowBuf,
					ExcelFilePath = ExcelFilePath ?? "",
					ImportType = importTypeBuf,
					ParentGroup = parsedParentGroup,
					Unit = parsedUnit,
					AltUnit = parsedAltUnit,
					MCCode = parsedWarehouse,
					CFMode = (short)parsedConFactor,
					DocName = "STANDARD",
					ConnectedStrings = builtPicked,
				};
				dto.StartingRow = startRowBuf;
				dto.ExcelSheetNo = sheetNoBuf;

				repo.Write(dto, (short)81);
			}
			catch { }
		}

		private static IEnumerable<string> generateExcelColumns(int count)
		{
			for (int i = 1; i <= count; i++)
				yield return indexToExcelColumn(i);
		}

		private static string indexToExcelColumn(int n)
		{
			var col = "";
			while (n > 0)
			{
				// The decrement before each digit makes this bijective base 26 with no zero digit.
				// Example: 28 → 27 → "B", then 1 → 0 → "A", giving "AB".
				n--;
				col = (char)('A' + n % 26) + col;
				n /= 26;
			}
			return col;
		}

		private void applyCompanyConfigVisibility()
		{
			IsAltUnitVisible = CompSettings.AlternateUnit;
			IsConTypeVisible = CompSettings.AlternateUnit;
			updateWarehouseVisibility();
		}

		// ===== Helper Methods =====
		private List<string> loadItemGroupNames()
		{
			try
			{
				return new MastListingService()
					.getMastListPaged(MasterConstants.IGRP_MAST, 0, 5000, null, null, null, null, "Name", true)
					.Item1
					.Select(d => d.C1)
					.Where(n => !string.IsNullOrWhiteSpace(n))
					.OrderBy(n => n)
					.ToList();
			}
			catch (Exception)
			{
				return new List<string>();
			}
		}

		private List<string> loadUnitNames()
		{
			try
			{
				return new MastListingService()
					.getMastListPaged(MasterConstants.UNIT_MAST, 0, 5000, null, null, null, null, "Name", true)
					.Item1
					.Select(d => d.C1)
					.Where(n => !string.IsNullOrWhiteSpace(n))
					.OrderBy(n => n)
					.ToList();
			}
			catch (Exception)
			{
				return new List<string>();
			}
		}

		private List<string> loadWarehouseNames()
		{
			try
			{
				return new MastListingService()
					.getMastListPaged(MasterConstants.MC_MAST, 0, 5000, null, null, null, null, "Name", true)
					.Item1
					.Select(d => d.C1)
					.Where(n => !string.IsNullOrWhiteSpace(n))
					.OrderBy(n => n)
					.ToList();
			}
			catch (Exception)
			{
				return new List<string>();
			}
		}

		private void updateVisibilityBasedOnImportFrom()
		{
			if (string.IsNullOrEmpty(ImportFrom)) return;

			bool isGoogleSheet = ImportFrom == "Google Sheet";
			IsExcelSheetNoVisible = !isGoogleSheet;
			IsBrowseButtonVisible = !isGoogleSheet;
			ExcelFilePathLabel = isGoogleSheet ? "Google Sheet URL" : "Excel FilePath";
		}

		private void updateWarehouseVisibility()
		{
			bool isMcFieldMapped = isMcNameFieldSelected();
			IsWarehouseVisible = !isMcFieldMapped;
		}

		public bool isMcNameFieldSelected()
		{
			return PickedFields.Any(f => string.Equals(f.PickedField, "MC_NAME", StringComparison.OrdinalIgnoreCase));
		}

		public void refreshWarehouseVisibility()
		{
			updateWarehouseVisibility();
		}

		private bool validateInputs()
		{
			bool isGoogleSheet = ImportFrom == "Google Sheet";

			if (string.IsNullOrWhiteSpace(ExcelFilePath))
			{
				PopupService.Instance.ShowWarning(
					"Validation",
					isGoogleSheet ? "Please provide the url for google sheet !" : "Please specify the Excel file path.");
				return false;
			}

			if (!isGoogleSheet)
			{
				if (!File.Exists(ExcelFilePath))
				{
					PopupService.Instance.ShowWarning("Validation", "File specified does not exist.");
					return false;
				}
				if (!int.TryParse(ExcelSheetNo, out int sheetNo) || sheetNo <= 0)
				{
					PopupService.Instance.ShowWarning("Validation", "Excel Sheet No. must be a valid number greater than zero.");
					return false;
				}
			}
			else
			{
				var spreadSheetId = GoogleSheetHelpers.GetSpreadSheetIdFromLink(ExcelFilePath);
				if (string.IsNullOrEmpty(spreadSheetId))
				{
					PopupService.Instance.ShowWarning("Validation", "Please provide a valid Google Sheet URL.");
					return false;
				}
			}

			if (!int.TryParse(StartRow, out int startRow) || startRow <= 0)
			{
				PopupService.Instance.ShowWarning("Validation", "Starting Row Cannot Be Zero.");
				return false;
			}

			// 0, or a value that doesn't parse, means the end row is detected automatically.
			if (int.TryParse(EndRow, out int endRow) && endRow > 0 && endRow < startRow)
			{
				PopupService.Instance.ShowWarning("Validation", "End Row should be greater than Starting Row.");
				return false;
			}

			if (PickedFields == null || PickedFields.Count == 0)
			{
				PopupService.Instance.ShowWarning("Validation", "No fields mapped. Please map at least ITEM_NAME/ITEM_ALIAS.");
				return false;
			}

			if (!isFieldMapped("ITEM_NAME/ITEM_ALIAS"))
			{
				PopupService.Instance.ShowWarning("Validation", "Select Item Name Field.");
				return false;
			}

			// Require a source column for every Param supported by company settings.
			int requiredParamCount = Math.Min(getConfiguredParamCount(), 5);
			for (int pi = 1; pi <= requiredParamCount; pi++)
			{
				if (!isFieldMapped("PARAM" + pi.ToString()))
				{
					PopupService.Instance.ShowWarning("Validation", "Select Param" + pi.ToString() + " Field.");
					return false;
				}
			}

			// Resolution is checked as well as emptiness, because free text that isn't a real
			// master would fail later at item creation.
			if (string.IsNullOrWhiteSpace(ParentGroup) || !masterNameResolves(ParentGroup, MasterConstants.IGRP_MAST))
			{
				PopupService.Instance.FieldInvalidMsg("Specify Parent Group.", "Invalid Data !!");
				FocusRequested?.Invoke(this, nameof(ParentGroup));
				return false;
			}

			if (string.IsNullOrWhiteSpace(Unit) || !masterNameResolves(Unit, MasterConstants.UNIT_MAST))
			{
				PopupService.Instance.FieldInvalidMsg("Specify Unit.", "Invalid Data !!");
				return false;
			}

			if (IsAltUnitVisible)
			{
				if (string.IsNullOrWhiteSpace(AltUnit) || !masterNameResolves(AltUnit, MasterConstants.UNIT_MAST))
				{
					PopupService.Instance.FieldInvalidMsg("Specify Alternate Unit.", "Invalid Data !!");
					return false;
				}
			}

			if (IsConTypeVisible && string.IsNullOrWhiteSpace(ConType))
			{
				PopupService.Instance.FieldInvalidMsg("Specify Conversion Factor Type.", "Invalid Data !!");
				return false;
			}

			// Hidden when MC_NAME is mapped, so no default warehouse is demanded then.
			if (IsWarehouseVisible && string.IsNullOrWhiteSpace(Warehouse))
			{
				PopupService.Instance.FieldInvalidMsg("Specify Default Warehouse.", "Invalid Data !!");
				return false;
			}

			return true;
		}

		// A name that merely fails to resolve leaves the text box holding what was typed,
		// so check for an actual master match too rather than only for a non-empty string.
		private static bool masterNameResolves(string name, int masterType)
		{
			var code = MasterHelper.masterName2CodeIfExist(name.Trim(), masterType);
			if (code <= 0) return false;
			return !string.IsNullOrEmpty(MasterHelper.masterCode2NameIfExist(code));
		}

		private bool isFieldMapped(string fieldName)
		{
			return PickedFields.Any(f => string.Equals(f.PickedField, fieldName, StringComparison.OrdinalIgnoreCase));
		}

		// Number of Param columns configured for the company's stock parameters.
		private int getConfiguredParamCount()
		{
			try
			{
				// No configured list counts as one parameter, so PARAM1 is still required.
				return CompSettings.StockParamCol?.Count ?? 1;
			}
			catch { return 1; }
		}

		// Asks for confirmation only when the selected file is 50 MB or larger.
		private bool confirmLargeFileImport()
		{
			try
			{
				// Only sizes a local file; a missing path or a Google Sheet link skips the prompt.
				if (string.IsNullOrWhiteSpace(ExcelFilePath) || !File.Exists(ExcelFilePath))
					return true;
				long bytes = new FileInfo(ExcelFilePath).Length;
				if (bytes < 50L * 1024L * 1024L)
					return true;
				double mb = bytes / (1024.0 * 1024.0);
				return PopupService.Instance.AskYesNo(
					string.Format("The selected file is {0:F1} MB. Importing a very large workbook can use a lot of memory and may take several minutes. Continue?", mb),
					"Large File Warning");
			}
			catch { return true; }
		}

		private void applyValidPath()
		{
			if (string.IsNullOrWhiteSpace(ExcelFilePath))
				return;

			if (ImportFrom == "Google Sheet")
				return;

			// A path without an extension gets ".xls" before validation, so File.Exists checks the
			// completed name.
			if (!Path.HasExtension(ExcelFilePath))
				ExcelFilePath += ".xls";
		}

		// Runs the action on the UI thread, synchronously.
		private static void RunOnUI(Action action)
		{
			if (action == null) return;
			var dispatcher = Application.Current?.Dispatcher;
			// Invoke blocks the worker until the UI thread has run the action, so values it sets,
			// such as the AskYesNo result, are ready when it returns.
			if (dispatcher != null && !dispatcher.CheckAccess())
			{
				dispatcher.Invoke(action);
				return;
			}
			action();
		}

		// Runs the work on a dedicated background STA thread and completes when it finishes.
		private static Task RunOnStaThreadAsync(Action work)
		{
			// Continuations run asynchronously so the code awaiting this task doesn't resume on
			// the STA worker thread.
			var tcs = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
			var thread = new Thread(() =>
			{
				try
				{
					work();
					tcs.TrySetResult(true);
				}
				catch (Exception ex)
				{
					tcs.TrySetException(ex);
				}
			});
			// Set to STA before Start, as the apartment state cannot be changed once the thread is
			// running.
			thread.SetApartmentState(ApartmentState.STA);
			thread.IsBackground = true;
			thread.Start();
			return tcs.Task;
		}

		// ===== Main Import Logic =====
		private async void import(object obj)
		{
			try
			{
				applyValidPath();

				if (!PopupService.Instance.AskYesNo("Start Data Import?", "Confirm Import"))
					return;

				if (!validateInputs()) return;
				if (ImportFrom != "Google Sheet" && !confirmLargeFileImport()) return;

				IsProcessing = true;
				StatusText = "Please Wait ..... Opening Files For Import";
				ProgressValue = 0;
				_abortCts?.Dispose();
				_abortCts = new CancellationTokenSource();

				// Let the busy indicator actually paint before we kick off the import work.
				await Application.Current.Dispatcher.InvokeAsync(() => { }, System.Windows.Threading.DispatcherPriority.ContextIdle);

				try
				{
					// Saved only AFTER validateInputs() passes, so a rejected attempt never
					// overwrites a previously-working saved configuration with bad values.
					saveConfig();
					bool isGoogleSheet = ImportFrom == "Google Sheet";
					// The import itself runs on a dedicated STA thread so the UI thread stays
					// free; every touch of the UI from there goes through RunOnUI.
					Controller.Helpers.ComMessageFilter.Register();
					try
					{
						await RunOnStaThreadAsync(() =>
						{
							// The readers set StatusText and ProgressValue from this worker
							// thread; only the dialogs go through RunOnUI.
							if (isGoogleSheet) importFromGoogleSheet();
							else importFromExcel();
						});
					}
					finally
					{
						Controller.Helpers.ComMessageFilter.Revoke();
					}

					// Best-effort : a failed log write should never mask a successful import.
					try
					{
						BusyObj.os.SaveDataImportExportUserLog("M10-11-02-03", "", 1, "Parameter References - Imported via " + ImportFrom);
					}
					catch { }
				}
				finally
				{
					IsProcessing = false;
					StatusText = "";
					_abortCts?.Dispose();
					_abortCts = null;
				}
			}
			catch (Exception ex)
			{
				// If a fatal error escaped the inner try/finally, the busy indicator must
				// not be left spinning on this modal.
				IsProcessing = false;
				StatusText = "";
				PopupService.Instance.ShowError("Could Not Import !", "Could not read/open input file (" + ex.Message + ").");
			}
		}

		// ===== Excel/GSheet readers =====
		// Both readers load the requested rows into memory and hand processDataRows a
		// (1-based row, 1-based column) -> string callback.

		// Excel reader : COM -> in-memory reader.
		private void importFromExcel()
		{
			int sheetNo = 1; int.TryParse(ExcelSheetNo, out sheetNo);
			int startRow = 1; int.TryParse(StartRow, out startRow);
			int endRow = 0; int.TryParse(EndRow, out endRow);

			if (sheetNo <= 0) sheetNo = 1;

			// Max Pick Col is computed from the user's own mapping rather than hardcoded.
			int maxField = 1;
			foreach (var pf in PickedFields)
			{
				int colIdx = excelColumnToIndex(pf.Col);
				if (colIdx > maxField) maxField = colIdx;
			}
			if (maxField < 1) maxField = 10;

			MemoryExcelReader mem;
			using (var reader = new ExcelComReader())
			{
				reader.Open(ExcelFilePath, sheetNo);
				// Compared after opening the workbook, because the sheet count is only known then.
				if (sheetNo > reader.SheetCount)
				{
					RunOnUI(() => PopupService.Instance.ShowWarning("Import", "Invalid Sheet Number."));
					return;
				}

				if (endRow == 0)
				{
					// DetectEndRow only runs when no end row was given.
					endRow = reader.DetectEndRow(startRow, maxField);
					if (endRow < startRow)
					{
						RunOnUI(() => PopupService.Instance.ShowInfo("Import", "No data rows found starting from the specified Start Row."));
						return;
					}
				}

				mem = reader.ReadAllToMemory(startRow, endRow, maxField);
			}

			// Disposed after processing, while the COM reader is already closed, so Excel is
			// released before the long item loop.
			using (mem)
			{
				processDataRows((r, c) => mem.GetCell(r, c), startRow, endRow, "Excel");
			}
		}

		private void importFromGoogleSheet()
		{
			StatusText = "Please Wait ..... Accessing Google Sheet For Import";

			int startRow = 1; int.TryParse(StartRow, out startRow);
			int endRow = 0; int.TryParse(EndRow, out endRow);

			string fetchError = null;
			// endRow is passed by ref because the helper may replace it, for example an end of 0
			// with the last row it fetched.
			var memReader = GoogleSheetHelpers.FetchAsMemoryReader(
				ExcelFilePath,
				startRow,
				ref endRow,
				ref fetchError,
				(msg, title) =>
				{
					bool result = false;
					RunOnUI(() => result = PopupService.Instance.AskYesNo(msg, title));
					return result;
				});

			using (memReader)
			{
				// A null reader in using is allowed; the null check comes inside so the error is
				// still shown.
				if (memReader == null)
				{
					RunOnUI(() => PopupService.Instance.ShowError("Google Sheet Import",
						string.IsNullOrEmpty(fetchError) ? "Unable to read data from the specified Google Sheet URL." : fetchError));
					return;
				}

				if (endRow < startRow)
				{
					RunOnUI(() => PopupService.Instance.ShowInfo("Import", "No data rows found starting from the specified Start Row."));
					return;
				}

				processDataRows((r, c) => memReader.GetCell(r, c), startRow, endRow, "Google Sheet");
			}
		}

		// ===== Core data-processing loop =====
		// Shared by importFromExcel and importFromGoogleSheet (both expose a
		// row/col -> string callback).
		//
		// This import produces MANY rows per item. Rows are accumulated into an in-memory
		// list until the next distinct item name shows up; only then is that item's full
		// batch flushed in one pass. A blank ITEM_NAME inherits the previous non-blank
		// row's name.
		private void processDataRows(Func<int, int, string> readCellFn, int startRow, int endRow, string sourceLabel)
		{
			// Both caches are recreated for every run, so values added to parameter lists in one
			// import never carry into the next.
			_paramConfigCache = new Dictionary<int, List<StockParamDetail>>();
			_dirtyParamConfigGroups = new HashSet<int>();

			int itemNameCol = getColumnIndexForField("ITEM_NAME/ITEM_ALIAS");
			int param1Col = getColumnIndexForField("PARAM1");
			int param2Col = getColumnIndexForField("PARAM2");
			int param3Col = getColumnIndexForField("PARAM3");
			int param4Col = getColumnIndexForField("PARAM4");
			int param5Col = getColumnIndexForField("PARAM5");
			int qtyCol = getColumnIndexForField("QUANTITY");
			int altQtyCol = getColumnIndexForField("ALT_QUANTITY");
			int amountCol = getColumnIndexForField("AMOUNT");
			int mrpCol = getColumnIndexForField("MRP");
			int salePriceCol = getColumnIndexForField("SALE_PRICE");
			int mcNameCol = getColumnIndexForField("MC_NAME");
			int bcnCol = getColumnIndexForField("BCN");

			using (var log = new ImportErrorLogger())
			{
				log.Begin();

				int createdCount = 0;
				int updatedCount = 0;
				string lastItemName = null;
				var pending = new List<ParamStockRow>();
				string lastResolvedMc = null;

				// Clamped to at least 1 so the progress division never divides by zero. Example:
				// rows 5 to 1004 give 1000 rows and a step of 10, so the status updates about 100
				// times.
				int totalRowsInRange = Math.Max(1, endRow - startRow + 1);
				int progressStep = Math.Max(1, totalRowsInRange / 100);

				bool aborted = false;

				// One pass beyond endRow flushes the last item's batch.
				for (int i = startRow; i <= endRow + 1; i++)
				{
					// Cancellation is checked before the boundary flush, so an abort drops the
					// pending batch of the current item. Items already flushed stay saved.
					if (_abortCts != null && _abortCts.IsCancellationRequested)
					{
						aborted = true;
						break;
					}

					string nameAtRow = null;
					if (i <= endRow)
					{
						nameAtRow = readCellFn(i, itemNameCol)?.Trim();
						if (string.IsNullOrEmpty(nameAtRow))
							nameAtRow = lastItemName;
					}

					// A boundary is a change of item name, compared case-insensitively, so "Shirt"
					// and "SHIRT" on consecutive rows form one batch. A name that reappears later
					// in the file starts a fresh batch, and that item is saved a second time.
					bool atBoundary = i > endRow
						|| (!string.IsNullOrEmpty(lastItemName)
							&& !string.Equals(nameAtRow, lastItemName, StringComparison.OrdinalIgnoreCase));

					if (atBoundary && !string.IsNullOrEmpty(lastItemName))
					{
						// boundaryRow is the last row of the batch being flushed; it appears in
						// the log messages for this item.
						int flushEnd = i > endRow ? endRow : (i - 1);
						processItemParamRows(lastItemName, pending, log, ref createdCount, ref updatedCount, flushEnd, sourceLabel);
						pending = new List<ParamStockRow>();
					}

					if (i > endRow)
						break;

					// Throttle status/progress updates so heavy imports don't flood WPF messages.
					if (i == startRow || (i - startRow) % progressStep == 0 || i == endRow)
					{
						StatusText = string.Format("Importing Row Number : {0}", i);
						ProgressValue = ((i - startRow + 1) / (double)totalRowsInRange) * 100.0;
					}

					// Updated only after the flush above, so lastItemName still names the batch
					// being flushed when the boundary is detected.
					if (!string.IsNullOrEmpty(nameAtRow))
						lastItemName = nameAtRow;

					// No item in scope yet - the row is skipped.
					if (string.IsNullOrEmpty(lastItemName))
						continue;

					string param1Str = readCellFn(i, param1Col);
					// A row without Param1 is logged and dropped but keeps the item in scope. A
					// blank item-name cell on the next row still inherits this name.
					if (string.IsNullOrEmpty(param1Str?.Trim()))
					{
						log.WriteLine(string.Format("Item -Couldn't import Param Ref at( Row No.-{0} Of {1}) as invalid Param Value", i, sourceLabel));
						continue;
					}

					double qty = parseNumeric(readCellFn(i, qtyCol));
					double altQty = parseNumeric(readCellFn(i, altQtyCol));
					double amount = parseNumeric(readCellFn(i, amountCol));
					double mrp = parseNumeric(readCellFn(i, mrpCol));
					double salePrice = parseNumeric(readCellFn(i, salePriceCol));

					// An empty or zero ALT_QUANTITY falls back to the main quantity. Example: qty
					// 12 with no alt column gives AltQty 12.
					if (altQty == 0) altQty = qty;

					string mcName;
					if (!CompSettings.MultiGodown)
					{
						// Single-warehouse company : every row goes to the warehouse with master code 201.
						mcName = MasterHelper.masterCode2NameIfExist(201);
					}
					else if (mcNameCol > 0)
					{
						// Per-row warehouse comes straight from the sheet; an empty cell falls back
						// to the last non-empty MC_NAME seen, and only then to the selected warehouse.
						string cellVal = readCellFn(i, mcNameCol)?.Trim();
						if (!string.IsNullOrEmpty(cellVal))
						{
							mcName = cellVal;
							lastResolvedMc = cellVal;
						}
						else
						{
							// The fallback is carried across item boundaries, since lastResolvedMc
							// is never reset when a new item starts.
							mcName = lastResolvedMc;
							if (string.IsNullOrEmpty(mcName))
								mcName = Warehouse?.Trim();
						}
					}
					else
					{
						// MC_NAME not mapped : every row goes to the selected warehouse.
						mcName = Warehouse?.Trim();
					}
					// Canonicalizing here, before rows are grouped, keeps differently cased
					// spellings from splitting one warehouse into two groups later.
					mcName = canonicalizeMcName(mcName);

					var bcn = readCellFn(i, bcnCol)?.Trim() ?? "";

					var row = new ParamStockRow
					{
						SrNo = pending.Count + 1,
						Param1 = truncate(readCellFn(i, param1Col), 20),
						Param2 = truncate(readCellFn(i, param2Col), 20),
						Param3 = truncate(readCellFn(i, param3Col), 20),
						Param4 = truncate(readCellFn(i, param4Col), 20),
						Param5 = truncate(readCellFn(i, param5Col), 20),
						MainQty = qty,
						AltQty = altQty,
						NettAmount = amount,
						MRP = mrp,
						SalePrice = salePrice,
						BCN = bcn,
						MCName = mcName,
						VchType = VoucherConstants.OP_BAL,
						Date = CompSettings.CurFY,
					};

					pending.Add(row);
				}

				// Persist any ParamValues newly added during the run - done once at the
				// end rather than per row.
				if (_dirtyParamConfigGroups != null && _dirtyParamConfigGroups.Count > 0)
				{
					foreach (int gc in _dirtyParamConfigGroups)
					{
						try
						{
							var cfg = _paramConfigCache[gc];
							_masterService.saveStockParamConfig(gc, cfg);
							// Key 0 stands for the config cloned from the company default and is
							// saved without a group footprint deletion.
							if (gc > 0)
								CommonFnc.DeleteMastFootPrint((long)gc);
						}
						catch (Exception ex)
						{
							// Persistence failure shouldn't kill the whole import - the data itself
							// is still written, only the picker list misses the added values.
							log.WriteLine(string.Format("Warning - Could not persist restricted-param config for group {0}: {1}", gc, ex.Message));
						}
					}
				}

				bool hasErrors = log.End(false);
				string errorFilePath = log.FilePath;
				string successMsg = aborted ? "Data Import Terminated" : "Item Param Opening References Imported Successfully";
				RunOnUI(() => PopupService.Instance.ShowSuccess("Data Import", successMsg, () =>
				{
					if (hasErrors && !string.IsNullOrEmpty(errorFilePath) && File.Exists(errorFilePath)
						&& PopupService.Instance.AskYesNo("Some Errors Have Been Encountered During Import Process. Would You Like to View the Error File ?", "Show Errors !"))
					{
						try { System.Diagnostics.Process.Start(errorFilePath); }
						catch { }
					}
				}));
			}
		}

		// Flushes every op-stock row accumulated for one distinct item name:
		// ensures the warehouses exist, optionally drops references for any warehouse
		// NOT in this batch, replaces or adds one opening-stock row per warehouse,
		// stamps the item-level totals, then creates or modifies the item master.
		private void processItemParamRows(string itemName, List<ParamStockRow> rawRows, ImportErrorLogger log, ref int createdCount, ref int updatedCount, int boundaryRow, string sourceLabel)
		{
			string errStr = "";

			// Warehouses are created before the item is saved so every MCName in the batch can be
			// resolved to a code below. A failure is logged and the batch goes on.
			foreach (var wName in rawRows.Select(r => r.MCName).Where(n => !string.IsNullOrWhiteSpace(n)).Distinct(StringComparer.OrdinalIgnoreCase).ToList())
			{
				try
				{
					ensureMcExists(wName, ref errStr);
					if (!string.IsNullOrEmpty(errStr))
					{
						log.WriteLine($"Warning - MC '{wName}': {errStr}");
						errStr = "";
					}
				}
				catch (Exception ex)
				{
					// One bad warehouse must not abort the whole batch/file.
					log.WriteLine($"Warning - Could not create Warehouse '{wName}': {ex.Message}");
				}
			}

			string trimmedItemName = (itemName ?? "").Trim();
			ItemDTO existingItem = null;
			try { existingItem = _itemService.getItemByName(trimmedItemName); }
			catch (Exception) { existingItem = null; }

			// An item found without a name is treated as new.
			bool isNew = existingItem == null || string.IsNullOrWhiteSpace(existingItem.Name);
			// For an existing item, use its stored name rather than the spelling in the sheet.
			if (!isNew && !string.Equals(existingItem.Name, trimmedItemName, StringComparison.Ordinal))
			{
				itemName = existingItem.Name;
			}
			else
			{
				itemName = trimmedItemName;
			}
			// An existing item with no rows is left untouched. A new item is still created even
			// with no rows.
			if (rawRows.Count == 0 && !isNew) return;

			ItemDTO dto = isNew ? buildNewItemDto(itemName) : existingItem;
			dto.EnableMultiParamStock = true;
			if (rawRows.Any(r => !string.IsNullOrEmpty(r.BCN))) dto.EnableBCN = true;

			if (dto.OPStockDetails == null)
				dto.OPStockDetails = new List<OPMCStockDetail>();
			// Rows are grouped per warehouse case-insensitively, matching canonicalizeMcName, so
			// "Main Store" and "MAIN STORE" rows land in one opening-stock row. Example: three
			// rows for "Main Store" (qty 2, 3, 5) and one for "Annex" (qty 4) give two groups with
			// main totals 10 and 4.
			var rowsByMc = rawRows
				.GroupBy(r => r.MCName ?? "", StringComparer.OrdinalIgnoreCase)
				.ToDictionary(g => g.Key, g => g.ToList(), StringComparer.OrdinalIgnoreCase);

			// Runs before the per-warehouse loop, so it only removes warehouses that have no rows
			// in this item's batch. A warehouse present in the file is kept and then has its
			// parameter entries replaced below.
			if (DeleteParamOpRefForOtherWarehouses)
				dto.OPStockDetails.RemoveAll(d => !rowsByMc.ContainsKey(d.MCName));

			// New warehouse rows are numbered after the highest existing SrNo, not the count, so
			// gaps left by removed rows never produce a duplicate number. Example: existing SrNos
			// 1 and 4 give 5 as the next number.
			int nextSrNo = (dto.OPStockDetails.Count > 0) ? dto.OPStockDetails.Max(d => d.SrNo) + 1 : 1;

			foreach (var kv in rowsByMc)
			{
				string mcName = kv.Key;
				var warehouseRows = kv.Value;
				// Resolved after ensureMcExists ran, so a warehouse created for this batch already
				// has a code here.
				long mcCode = MasterHelper.masterName2CodeIfExist(mcName, MasterConstants.MC_MAST);

				double totalMainQty = 0, totalAltQty = 0, totalNettOpValue = 0;
				var paramEntries = new List<ParamStockDetails>();
				int paramSrNo = 1;
				foreach (var r in warehouseRows)
				{
					var paramDto = new ParamStockDetails
					{
						SrNo = paramSrNo++,
						Param1 = r.Param1, Param2 = r.Param2, Param3 = r.Param3, Param4 = r.Param4, Param5 = r.Param5,
						MainQty = r.MainQty, AltQty = r.AltQty, NettAmount = r.NettAmount,
						MRP = r.MRP, SalesPrice = r.SalePrice, BCN = r.BCN, AutoBCN = 0, BCNMode = 1,
						VchType = (short)r.VchType, Date = r.Date, MCCode = mcCode,
					};
					paramEntries.Add(paramDto);

					totalMainQty += r.MainQty;
					totalAltQty += r.AltQty;
					totalNettOpValue += r.NettAmount;
				}

				var existingRow = dto.OPStockDetails.FirstOrDefault(d => string.Equals(d.MCName, mcName, StringComparison.OrdinalIgnoreCase));
				if (existingRow != null)
				{
					// The warehouse's parameter entries are replaced wholesale, not merged.
					// Parameter rows imported earlier for this warehouse and missing from this
					// file are dropped.
					existingRow.ParamStockEntries = paramEntries;
					existingRow.OPStockMainUnit = totalMainQty;
					existingRow.OPStockAltUnit = totalAltQty;
					// The stored amount is replaced only when overwriting is on and this
					// file carries a non-zero amount for the warehouse.
					if (OverwriteStockValue && totalNettOpValue != 0)
						existingRow.Amount = totalNettOpValue;
				}
				else
				{
					dto.OPStockDetails.Add(new OPMCStockDetail
					{
						SrNo = nextSrNo++,
						MCName = mcName,
						OPStockMainUnit = totalMainQty,
						OPStockAltUnit = totalAltQty,
						Amount = totalNettOpValue,
						ParamStockEntries = paramEntries,
					});
				}
			}

			// Item-level totals are summed over every warehouse row, including warehouses this
			// file did not touch, so untouched warehouses still count. Example: an existing 10 in
			// one warehouse plus 14 imported elsewhere gives an opening main stock of 24.
			double totalMain = dto.OPStockDetails.Sum(d => d.OPStockMainUnit);
			double totalAlt = dto.OPStockDetails.Sum(d => d.OPStockAltUnit);
			double totalAmount = dto.OPStockDetails.Sum(d => d.Amount);
			dto.OPStockInMainUnit = totalMain.ToString("G");
			dto.OPStockInAltUnit = totalAlt.ToString("G");
			dto.OPAmount = totalAmount;
			// The conversion factor is only recomputed when both totals are non-zero, which avoids
			// a division by zero; otherwise the item keeps its current factor. For "Main/Alt." (cf
			// 2) the result is the reciprocal of main/alt, which is alt/main, the same number as
			// the other branch. Example: main 10 and alt 40 give 4 either way.
			if (totalMain != 0 && totalAlt != 0)
			{
				int cf = 1;
				if (!string.IsNullOrWhiteSpace(ConType) && ConType.StartsWith("Main", StringComparison.OrdinalIgnoreCase))
					cf = 2;
				if (cf == 2)
					dto.ConFactor = totalMain / totalAlt == 0 ? 0 : (1.0 / (totalMain / totalAlt));
				else
					dto.ConFactor = totalAlt / totalMain;
			}

			// Must run after the per-warehouse loop so the flat list reflects the replaced entries
			// of every warehouse.
			collectParamStockEntries(dto);

			if (isNew)
			{
				if (!MasterPolicy.canCreate(MasterConstants.ITEM_MAST)())
				{
					log.WriteLine(string.Format("Item -You are not allowed to create Item master( Row No.-{0} Of {1})", boundaryRow, sourceLabel));
					return;
				}
				bool created;
				try { created = _itemService.createItem(dto, ref errStr); }
				catch (Exception)
				{
					log.WriteLine(string.Format("Item -Master does not exist.( Row No.-{0} Of {1})", boundaryRow, sourceLabel));
					return;
				}

				if (!created)
				{
					string reason = string.IsNullOrWhiteSpace(errStr) ? "Master does not exist." : errStr;
					log.WriteLine(string.Format("Item -{0}( Row No.-{1} Of {2})", reason, boundaryRow, sourceLabel));
					// Fall back to creating the bare item without its opening stock.
					try
					{
						var leanDto = buildNewItemDto(itemName);
						string leanErr = "";
						if (_itemService.createItem(leanDto, ref leanErr))
							createdCount++;
					}
					catch (Exception) { }
					return;
				}
				createdCount++;
			}
			else
			{
				if (!MasterPolicy.canModify(MasterConstants.ITEM_MAST)())
				{
					log.WriteLine(string.Format("Item -You are not allowed to modify Item master( Row No.-{0} Of {1})", boundaryRow, sourceLabel));
					return;
				}
				bool modified;
				try { modified = _itemService.modifyItem(itemName, dto, ref errStr); }
				catch (Exception ex)
				{
					log.WriteLine(string.Format("Item -{0}( Row No.-{1} Of {2})", ex.Message, boundaryRow, sourceLabel));
					return;
				}
				if (!modified)
				{
					log.WriteLine(string.Format("Item -{0}( Row No.-{1} Of {2})", errStr, boundaryRow, sourceLabel));
					return;
				}
				updatedCount++;
			}

			// Only reached after a successful create or modify, so values are added to a parameter
			// list only for items that were actually saved.
			applyRestrictedParamAutoPop(dto, rawRows, log);
		}

		// For every restricted parameter of the item's group (or of the company default
		// when no group config exists), adds the values imported for it to that
		// parameter's value list so they are accepted later.
		private void applyRestrictedParamAutoPop(ItemDTO item, List<ParamStockRow> rawRows, ImportErrorLogger log)
		{
			if (rawRows == null || rawRows.Count == 0) return;
			if (_paramConfigCache == null) return;

			try
			{
				// Resolve item's parent group -> master code.
				string parentGroupName = item?.ParentGroup ?? item?.ParentGrpName ?? "";
				int groupCode = 0;
				if (!string.IsNullOrWhiteSpace(parentGroupName))
				{
					long parsedCode = MasterHelper.masterName2CodeIfExist(parentGroupName.Trim(), MasterConstants.IGRP_MAST);
					if (parsedCode > 0) groupCode = (int)parsedCode;
				}

				// Group's own config first, then the cached global one, then loaded from
				// the group or cloned from the company default.
				List<StockParamDetail> paramCol;
				int groupKeyUsed;
				// Lookup order: the group's cached config, then the group's stored config, then the
				// company-default copy already cached under key 0, and only then a fresh clone of
				// the company default. A group with no config of its own shares key 0 with the
				// company-default clone.
				if (groupCode > 0 && _paramConfigCache.TryGetValue(groupCode, out List<StockParamDetail> groupCfg))
				{
					paramCol = groupCfg;
					groupKeyUsed = groupCode;
				}
				else if (_paramConfigCache.TryGetValue(0, out List<StockParamDetail> globalCfg) && groupCode == 0)
				{
					paramCol = globalCfg;
					groupKeyUsed = 0;
				}
				else
				{
					int noOfParam = Math.Max(1, CompSettings.NoOfStockParam);
					List<StockParamDetail> loaded = null;
					if (groupCode > 0)
					{
						try { loaded = _masterService.loadStockParamConfig(groupCode, noOfParam); }
						catch { loaded = null; }
					}
					if (loaded != null && loaded.Count > 0)
					{
						paramCol = loaded;
						groupKeyUsed = groupCode;
					}
					else if (_paramConfigCache.TryGetValue(0, out List<StockParamDetail> sharedCfg))
					{
						paramCol = sharedCfg;
						groupKeyUsed = 0;
					}
					else
					{
						paramCol = cloneParamCol(CompSettings.StockParamCol);
						groupKeyUsed = 0;
					}
					// Cached so later items of the same group edit the same list, and the dirty
					// set saves each group once at the end.
					_paramConfigCache[groupKeyUsed] = paramCol;
				}

				if (paramCol == null || paramCol.Count == 0) return;

				bool changed = false;
				// Capped at 5 because ParamStockRow only carries Param1..Param5.
				int paramsToCheck = Math.Min(paramCol.Count, 5);
				for (int pIdx = 0; pIdx < paramsToCheck; pIdx++)
				{
					var detail = paramCol[pIdx];
					if (detail == null || detail.ParamType != StockParamType.Restricted) continue;

					if (detail.ParamValues == null) detail.ParamValues = new List<StockParamValue>();

					// Track values already present so duplicates don't each append a
					// redundant ParamValues entry.
					var present = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
					foreach (var v in detail.ParamValues)
						if (!string.IsNullOrEmpty(v?.Value)) present.Add(v.Value.Trim());

					foreach (var r in rawRows)
					{
						string raw = paramValueAtIndex(r, pIdx + 1); // pIdx is 0-based, Param1..5 are 1-based
						if (string.IsNullOrWhiteSpace(raw)) continue;
						raw = raw.Trim();
						// HashSet.Add returns false for a value already listed, compared
						// case-insensitively and after trimming, so each new value is added once.
						if (!present.Add(raw)) continue;

						detail.ParamValues.Add(new StockParamValue { Value = raw, Alias = raw, ConFactor = 0 });
						changed = true;
					}
				}

				// Only the key is recorded here; the list itself is saved after the whole file has
				// been read.
				if (changed) _dirtyParamConfigGroups.Add(groupKeyUsed);
			}
			catch (Exception ex)
			{
				// Never let a param-config edge case mask the item side of the save - the
				// data rows themselves are still written.
				log?.WriteLine("Warning - Restricted-param auto-pop skipped for item '" + item?.Name + "': " + ex.Message);
			}
		}

		// Param1..Param5 plain-property access - explicit switch rather than Reflection
		// (ParamStockRow only ever has Param1..5).
		private static string paramValueAtIndex(ParamStockRow r, int oneBased)
		{
			switch (oneBased)
			{
				case 1: return r.Param1;
				case 2: return r.Param2;
				case 3: return r.Param3;
				case 4: return r.Param4;
				case 5: return r.Param5;
				default: return null;
			}
		}

		// Deep copy of the global default StockParamCol so auto-added ParamValues never
		// leak back onto the shared static CompSettings.StockParamCol.
		private static List<StockParamDetail> cloneParamCol(List<StockParamDetail> src)
		{
			var dst = new List<StockParamDetail>();
			if (src == null) return dst;
			foreach (var d in src)
			{
				// A null entry becomes an empty detail instead of being skipped, so Param1..Param5
				// keep their positions in the list.
				if (d == null) { dst.Add(new StockParamDetail()); continue; }
				var nd = new StockParamDetail
				{
					ParamName = d.ParamName,
					ParamType = d.ParamType,
					TreatPValueAsCF = d.TreatPValueAsCF,
					ParamMaxChar = d.ParamMaxChar,
					ParamValues = new List<StockParamValue>(),
				};
				if (d.ParamValues != null)
					foreach (var v in d.ParamValues)
						nd.ParamValues.Add(new StockParamValue { Value = v?.Value, Alias = v?.Alias, ConFactor = v?.ConFactor ?? 0 });
				dst.Add(nd);
			}
			return dst;
		}

		private ItemDTO buildNewItemDto(string itemName)
		{
			int cf = 1;
			if (!string.IsNullOrWhiteSpace(ConType) &&
				ConType.StartsWith("Main", StringComparison.OrdinalIgnoreCase))
			{
				cf = 2;
			}

			var dto = new ItemDTO
			{
				MasterType = MasterConstants.ITEM_MAST,
				Name = itemName,
				PrintName = itemName,
				ParentGroup = ParentGroup?.Trim() ?? "",
				ParentGrpName = ParentGroup?.Trim() ?? "",
				MainUnit = Unit?.Trim() ?? "",
				MainUnitName = Unit?.Trim() ?? "",
				AltUnit = AltUnit?.Trim() ?? "",
				AltUnitName = AltUnit?.Trim() ?? "",
				AltUnitReq = !string.IsNullOrWhiteSpace(AltUnit),
				ConFactorType = (short)cf,
				EnableMultiParamStock = true,
				OPStockDetails = new List<OPMCStockDetail>(),
			};

			return dto;
		}

		// Aggregates every warehouse row's ParamStockDetails into the item's single
		// flat MultiParamStockOpDet collection.
		private static void collectParamStockEntries(ItemDTO dto)
		{
			if (dto.OPStockDetails == null) return;
			dto.MultiParamStockOpDet = new List<ParamStockDetails>();
			foreach (var d in dto.OPStockDetails)
			{
				if (d.ParamStockEntries != null && d.ParamStockEntries.Count > 0)
					dto.MultiParamStockOpDet.AddRange(d.ParamStockEntries);
			}
		}

		// Looks the warehouse up first and creates it with just its name on a miss.
		private void ensureMcExists(string mcName, ref string errStr)
		{
			if (string.IsNullOrWhiteSpace(mcName)) return;
			MCMastDTO existing = null;
			// A failed lookup is treated as missing, so the warehouse will be saved as new.
			try { existing = _mcMastService.getMCMasterByName((short)11, mcName); }
			catch (Exception) { existing = null; }
			if (existing != null && !string.IsNullOrWhiteSpace(existing.Name)) return;

			var dto = new MCMastDTO
			{
				MasterType = MasterConstants.MC_MAST,
				Name = mcName,
				PrintName = mcName,
				StockBelongsToYou = true,
			};
			// Failures come back through errStr rather than an exception; the caller logs them and
			// clears the string.
			try { _mcMastService.saveMCMaster(dto, ref errStr); }
			catch (Exception ex) { errStr = "saveMCMaster threw: " + ex.Message; }
		}

		private int getColumnIndexForField(string fieldName)
		{
			if (PickedFields == null) return 0;
			foreach (var f in PickedFields)
			{
				if (string.Equals(f.PickedField, fieldName, StringComparison.OrdinalIgnoreCase))
					return excelColumnToIndex(f.Col);
			}
			return 0;
		}

		private static int excelColumnToIndex(string col)
		{
			if (string.IsNullOrWhiteSpace(col)) return 0;
			col = col.Trim().ToUpperInvariant();
			int result = 0;
			foreach (char c in col)
			{
				// Any non-letter, such as a digit, makes the column invalid and returns 0. Column
				// 0 is read as unmapped.
				if (c < 'A' || c > 'Z') return 0;
				// Bijective base-26 conversion. Example: "AB" = 1 × 26 + 2 = 28.
				result = result * 26 + (c - 'A' + 1);
			}
			return result;
		}

		// Resolves a sheet cell value onto its master's canonical Name so a differently-
		// cased/padded spelling of the same warehouse doesn't fork a duplicate - "main store"
		// finds the existing "MAIN STORE" rather than creating a second, case-distinct row.
		// Anything that can't be resolved falls back to the trimmed value from the sheet.
		private static string canonicalizeMcName(string mcName)
		{
			// A blank name is returned unchanged, null included. Grouping then puts such rows
			// under a blank key.
			if (string.IsNullOrWhiteSpace(mcName)) return mcName;
			string typed = mcName.Trim();
			try
			{
				// Anything the lookup cannot resolve, or that throws, keeps the trimmed sheet
				// spelling, and that name is created as a new warehouse later.
				long code = MasterHelper.masterName2CodeIfExist(typed, MasterConstants.MC_MAST);
				if (code <= 0) return typed;
				string canonical = MasterHelper.masterCode2NameIfExist(code);
				return string.IsNullOrEmpty(canonical) ? typed : canonical;
			}
			catch { return typed; }
		}

		private static string truncate(string value, int maxLen)
		{
			// Null and empty both become "", so parameter fields are never null.
			if (string.IsNullOrEmpty(value)) return "";

			var sb = new System.Text.StringBuilder(value.Length);
			foreach (char c in value)
			{
				// Strip tab/newline and other non-printable control chars that Excel/Google
				// Sheets can capture from text merged across cells.
				if (!char.IsControl(c))
					sb.Append(c);
			}
			string trimmed = sb.ToString().Trim();

			if (trimmed.Length <= maxLen) return trimmed;
			// Cut after trimming and after control characters are removed. Example: a 25-character
			// value keeps its first 20.
			return trimmed.Substring(0, maxLen);
		}

		/// <summary>
		/// Whether the value parsed is discarded; unparseable text simply becomes 0.
		/// </summary>
		private static double parseNumeric(string s)
		{
			bool _;
			return parseNumericInternal(s, out _);
		}

		// General-purpose numeric parse: tries invariant then current culture, then
		// strips everything but digits, sign, decimal point and exponent before parsing;
		// falls back to 0 on anything genuinely unparseable.
		private static double parseNumericInternal(string s, out bool parsed)
		{
			// Blank input counts as a successful 0, so an empty quantity cell is not treated as an
			// error.
			if (string.IsNullOrWhiteSpace(s)) { parsed = true; return 0; }
			s = s.Trim();

			// Invariant culture first, so "1.5" is 1.5 whatever the machine culture is. Current
			// culture is tried only when that fails.
			if (double.TryParse(s, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out var parsed1)) { parsed = true; return parsed1; }
			if (double.TryParse(s, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.CurrentCulture, out var parsed2)) { parsed = true; return parsed2; }

			// Example: "Rs 1,250.00" fails both culture parses, is stripped to "1250.00", and
			// parses as 1250.
			var cleaned = System.Text.RegularExpressions.Regex.Replace(s, @"[^\d.\-eE+]", "");
			if (cleaned.Length > 0 && double.TryParse(cleaned, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out var parsed3)) { parsed = true; return parsed3; }

			parsed = false;
			return 0;
		}
	}
}
