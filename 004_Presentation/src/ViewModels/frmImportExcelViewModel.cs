/*
 * Backs a WPF screen that imports master records of the type in MasterType from an Excel file or a
 * Google Sheet link. The user maps importable field names to spreadsheet columns in PickedFields,
 * chooses add and/or modify, and fills default values whose visibility the testFor methods
 * recompute from master type, company settings, user rights and the fields already mapped. A saved
 * configuration is loaded into these properties and written back, and the _config fields keep the
 * last saved values so switching source restores them. import validates in a fixed order, then
 * runs ImportExcelProcessor on a worker thread and reports through popups and an audit row.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Presentation.Helpers;
using Controller.Constants;

namespace Presentation.ViewModels
{
	public partial class frmImportExcelViewModel : INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// CallerMemberName fills prop with the calling property's name, so setters call
		/// onPropertyChanged() with no argument; dependent computed properties are notified by
		/// passing nameof explicitly.
		/// </summary>
		protected void onPropertyChanged([CallerMemberName] string prop = null)
			=> PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(prop));

		/// <summary>
		/// COM object used late-bound by loadFieldCatalogFromCom for field-name lookups; cleanup
		/// releases it, so it must not be used after cleanup.
		/// </summary>
		object _cPRScripts;
		/// <summary>
		/// While true, the source setters skip restoring saved values and the Google Sheet popup,
		/// and AddNewMasters and ModifyExistingMasters skip their visibility refreshes.
		/// </summary>
		bool _loading;
		public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

		private bool _isExcelSelected;
		public bool IsExcelSelected
		{
			get => _isExcelSelected;
			// Excel and Google Sheet are kept mutually exclusive: selecting Excel clears Google
			// Sheet through its setter, which raises its own notification; that setter only clears
			// Excel when given true, so the two setters do not recurse.
			set
			{
				_isExcelSelected = value;
				onPropertyChanged();
				if (value && _isGoogleSheetSelected)
					IsGoogleSheetSelected = false;

				// Visibility follows the source on every change, including while loading.
				updateVisibilityBasedOnImportFrom();
				// Only a switch to Excel outside loading pulls the saved Excel path and rows back
				// in; clearing the flag changes nothing else.
				if (!_loading && value) applyExcelToggleValues();
			}
		}

		/// <summary>
		/// Set while the Google Sheet instructions popup is posted but not yet shown, so repeated
		/// selections before the dispatcher runs post only one popup.
		/// </summary>
		private bool _googleSheetPopupQueued;
		private bool _isGoogleSheetSelected;
		public bool IsGoogleSheetSelected
		{
			get => _isGoogleSheetSelected;
			set
			{
				_isGoogleSheetSelected = value;
				onPropertyChanged();
				if (value && _isExcelSelected)
					IsExcelSelected = false;

				updateVisibilityBasedOnImportFrom();

				if (!_loading && value) applyGoogleSheetToggleValues();
				if (!_loading && value && !_googleSheetPopupQueued)
				{
					_googleSheetPopupQueued = true;
					// Posted at ContextIdle priority, so the popup appears after the dispatcher's
					// current work such as binding updates; the flag is cleared inside the
					// callback before showing, letting a later selection queue it again.
					System.Windows.Application.Current.Dispatcher.BeginInvoke(
						System.Windows.Threading.DispatcherPriority.ContextIdle,
						new Action(() =>
						{
							_googleSheetPopupQueued = false;
							Presentation.Services.PopupService.Instance.ShowInfo(
								"Import Google Sheet!!",
								"To Import from Google Sheet. Please refer to the following steps :-\n\n1. Go to your Google Drive and open 'Busy Images and Documents' folder.\n2. Open the 'Company Code' folder in 'Busy Import Files' folder followed by Sheet named 'Import Sheet'.\n3. Access sheet named 'Import Sheet' available in respective company folder.\n4. Now Copy Google Sheet URL path from the address bar of your browser and paste it in the Google Sheet path in Busy.\n5. Specify Start and End rows and Press Import Button.");
						}));
				}
			}
		}

		/// <summary>
		/// Derived from IsGoogleSheetSelected alone; when neither source is selected it reads
		/// Excel.
		/// </summary>
		public string ImportFrom => IsGoogleSheetSelected ? "Google Sheet" : "Excel";

		bool _addNewMasters;
		public bool AddNewMasters
		{
			get => _addNewMasters;
			set
			{
				_addNewMasters = value;
				onPropertyChanged();
				// Adding masters changes which default-value fields are needed, so every
				// visibility test reruns.
				if (!_loading) refreshDefaultFieldVisibility();
			}
		}

		bool _modifyExistingMasters;
		public bool ModifyExistingMasters
		{
			get => _modifyExistingMasters;
			set
			{
				_modifyExistingMasters = value;
				onPropertyChanged();
				// Only the key-field and category controls depend on modify mode, so just
				// testForKeyFields reruns.
				if (!_loading) testForKeyFields();
			}
		}

		/// <summary>
		/// Recomputes the default-field visibility flags from AddNewMasters, MasterType, company
		/// settings and PickedFields; call it after any of those change. Salary mode is only tested
		/// for employee masters, so for other types IsSalaryModeVisible keeps its prior value.
		/// </summary>
		public void refreshDefaultFieldVisibility()
		{
			testForGroup();
			testForUnit();
			testForAltUnit();
			testForConType();
			testForPackingUnit();
			testForMSGroup();
			testForDateFields();
			testForKeyFields();
			if (MasterType == MasterConstants.EMPLOYEE_MAST) testForSalaryMode();
		}

		private void testForDateFields()
		{
			// Date-wise pricing needs add mode, item masters and the company setting; date-wise
			// HSN needs add mode, item or account masters and the GST setting.
			IsDateWisePricingEnabled = AddNewMasters && MasterType == MasterConstants.ITEM_MAST
				&& Controller.Constants.CompSettings.EnableDatewisePricing;
			IsDateWiseHSNEnabled = AddNewMasters && (MasterType == MasterConstants.ITEM_MAST || MasterType == MasterConstants.ACC_MAST)
				&& Controller.Constants.CompSettings.ApplicableGSTIndia;
		}

		/// <summary>
		/// Linear, case-sensitive scan of PickedFields; a null collection counts as not picked.
		/// </summary>
		private bool isFieldPicked(string fieldName)
		{
			if (PickedFields == null) return false;
			foreach (var item in PickedFields)
			{
				if (item.PickedField == fieldName) return true;
			}
			return false;
		}

		private void testForGroup()
		{
			// Defaults are only needed when adding. Each master type has its own group field, and
			// once that field is mapped to a column the default group is hidden because the sheet
			// supplies it. Broker, author, BOM and other types never show a default group.
			if (!AddNewMasters) { IsGroupVisible = false; return; }
			string fieldName;
			switch (MasterType)
			{
				case MasterConstants.ACC_MAST: fieldName = "ACC_GROUP"; break;
				case MasterConstants.ITEM_MAST: fieldName = "ITEM_GROUP"; break;
				case MasterConstants.EMPLOYEE_MAST: fieldName = "EMP_GROUP_NAME"; break;
				case MasterConstants.CONTACT_MAST: fieldName = "CONTACT_GROUP"; break;
				default: IsGroupVisible = false; return;
			}
			IsGroupVisible = !isFieldPicked(fieldName);
		}

		private void testForUnit()
		{
			// The main unit default applies only to item masters in add mode and hides once
			// ITEM_MAIN_UNIT is mapped.
			if (MasterType != MasterConstants.ITEM_MAST || !AddNewMasters) { IsUnitVisible = false; return; }
			IsUnitVisible = !isFieldPicked("ITEM_MAIN_UNIT");
		}

		private void testForAltUnit()
		{
			if (MasterType != MasterConstants.ITEM_MAST || !AddNewMasters) { IsAltUnitVisible = false; return; }
			// The alternate unit additionally requires the company AlternateUnit setting.
			if (!Controller.Constants.CompSettings.AlternateUnit) { IsAltUnitVisible = false; return; }
			IsAltUnitVisible = !isFieldPicked("ITEM_ALT_UNIT");
		}

		private void testForConType()
		{
			if (MasterType != MasterConstants.ITEM_MAST || !AddNewMasters) { IsConTypeVisible = false; return; }
			// The conversion type depends on the same AlternateUnit setting, not a separate one.
			if (!Controller.Constants.CompSettings.AlternateUnit) { IsConTypeVisible = false; return; }
			IsConTypeVisible = !isFieldPicked("CON_FACTOR_TYPE");
		}

		private void testForPackingUnit()
		{
			if (MasterType != MasterConstants.ITEM_MAST || !AddNewMasters) { IsPackagingUnitVisible = false; return; }
			// The packing unit requires the PackagingUnit company setting.
			if (!Controller.Constants.CompSettings.PackagingUnit) { IsPackagingUnitVisible = false; return; }
			IsPackagingUnitVisible = !isFieldPicked("ITEM_PACKING_UNIT_NAME");
		}

		private void testForMSGroup()
		{
			if (!AddNewMasters) { IsMasterSeriesGrpVisible = false; return; }
			try
			{
				// Three outcomes: tagging enabled for this type and no group on the current user
				// shows the picker unless MASTER_SERIES_GROUP is mapped; tagging enabled with a
				// user group fills MasterSeriesGrp with that group's name and hides the picker;
				// otherwise it is hidden. Any exception from these calls also hides it.
				bool tagEnabled = Controller.BusyObjects.BusyObj.os.IfMasterSeriesTaggingEnableInMasterType((int)MasterType);
				int userGrpCode = Controller.BusyObjects.BusyObj.ms.GetMasterSeriesGrpCodeForCurUser();
				if (tagEnabled && userGrpCode == 0)
					IsMasterSeriesGrpVisible = !isFieldPicked("MASTER_SERIES_GROUP");
				else if (tagEnabled && userGrpCode != 0)
				{
					MasterSeriesGrp = Controller.Helpers.MasterHelper.masterCode2NameIfExist(userGrpCode);
					IsMasterSeriesGrpVisible = false;
				}
				else
					IsMasterSeriesGrpVisible = false;
			}
			catch
			{
				IsMasterSeriesGrpVisible = false;
			}
		}

		private void testForKeyFields()
		{
			// Key-field options need modify rights (super user, or MasterPolicy.canModify, whose
			// result is a delegate invoked here) and modify mode; otherwise every key-field and
			// category control is reset and OnTheBasisOf is cleared.
			if (!((Domain.Users.Core.UserSession.userContext?.profile?.isSuperUser ?? false)
				|| Domain.Users.Policies.MasterPolicy.canModify(MasterType)())
				|| !ModifyExistingMasters)
			{
				IsKeyFieldVisible = false;
				OnTheBasisOf = "";
				IsRetainMSGCodeEnabled = false;
				IsAccCategoryEnabled = false;
				IsItemCategoryEnabled = false;
				return;
			}

			bool hasNameField = false;
			bool hasAliasField = false;
			bool hasMSGField = false;
			bool hasAccCatField = false;
			bool hasItemCatField = false;
			// Name and alias field names for all master types, the same lists canBeSaved uses;
			// EMP_CODE plays the alias role for employees.
			string[] nameFields = { "ACC_NAME", "ITEM_NAME", "BROKER_NAME", "AUTHOR_NAME", "EMP_NAME", "CONTACT_NAME", "BOM_NAME" };
			string[] aliasFields = { "ACC_ALIAS", "ITEM_ALIAS", "BROKER_ALIAS", "AUTHOR_ALIAS", "EMP_CODE", "CONTACT_ALIAS", "BOM_ALIAS" };

			if (PickedFields != null)
			{
				foreach (var item in PickedFields)
				{
					if (Array.IndexOf(nameFields, item.PickedField) >= 0) hasNameField = true;
					if (Array.IndexOf(aliasFields, item.PickedField) >= 0) hasAliasField = true;
					if (item.PickedField == "MASTER_SERIES_GROUP") hasMSGField = true;
					if (item.PickedField == "ACC_CATEGORY") hasAccCatField = true;
					if (item.PickedField == "ITEM_CATEGORY") hasItemCatField = true;
				}
			}

			// The Name/Alias key choice is shown only when both a name and an alias field are
			// mapped; mapping ITEM_NAME without ITEM_ALIAS hides it.
			IsKeyFieldVisible = hasNameField && hasAliasField;

			try
			{
				int userGrpCode = Controller.BusyObjects.BusyObj.ms.GetMasterSeriesGrpCodeForCurUser();
				// Retaining existing master series groups is offered only when MASTER_SERIES_GROUP
				// is mapped and the user has no group of their own, and when offered it is
				// switched on. A failure of the lookup disables it.
				IsRetainMSGCodeEnabled = hasMSGField && userGrpCode == 0;
				if (IsRetainMSGCodeEnabled)
					RetainExistingMasterSeriesGrp = true;
			}
			catch { IsRetainMSGCodeEnabled = false; }

			// The category overwrite options follow whether ACC_CATEGORY or ITEM_CATEGORY is
			// mapped, whatever the master type.
			IsAccCategoryEnabled = hasAccCatField;
			IsItemCategoryEnabled = hasItemCatField;
		}

		private void testForSalaryMode()
		{
			if (!AddNewMasters) { IsSalaryModeVisible = false; return; }
			// Visible in add mode unless SALARY_MODE is mapped, then hidden again when the
			// salary-mode configuration call returns 0 or throws.
			IsSalaryModeVisible = !isFieldPicked("SALARY_MODE");
			try
			{
				int currentMode = 0;
				// currentMode is passed as 0; only whether the returned value is 0 is used here.
				long curModes = Controller.BusyObjects.BusyObj.busyExt.GetSelectedSalaryModesFromConfig(currentMode);
				if (curModes == 0)
					IsSalaryModeVisible = false;
			}
			catch { IsSalaryModeVisible = false; }
		}

		private void backCommandExecute(object obj)
		{
			// Does nothing when navigation has nothing to return to.
			if (Presentation.Services.NavigationService.Instance.CanGoBack)
				Presentation.Services.NavigationService.Instance.GoBack();
		}

		string _selectedItemField;
		public string SelectedItemField
		{
			get => _selectedItemField;
			set { _selectedItemField = value; onPropertyChanged(); }
		}

		/// <summary>
		/// Column letters offered for mapping, built by initializeCollections and pruned by
		/// loadConfigFromDb for columns already mapped.
		/// </summary>
		public ObservableCollection<string> ExcelFieldOptions { get; set; }
		/// <summary>
		/// Importable field names for the current master type; loadFieldCatalogFromCom replaces the
		/// whole collection and raises the notification itself.
		/// </summary>
		public ObservableCollection<string> ItemFieldsOptions { get; set; }
		public ObservableCollection<string> ParentGroupOptions { get; set; }
		public ObservableCollection<string> MainUnitOptions { get; set; }
		public ObservableCollection<string> AltUnitOptions { get; set; }
		public ObservableCollection<string> ConTypeOptions { get; set; }
		public ObservableCollection<string> PackagingUnitOptions { get; set; }
		public ObservableCollection<string> MasterSeriesGrpOptions { get; set; }
		public ObservableCollection<string> OnTheBasisOfOptions { get; set; }
		/// <summary>
		/// The field-to-column mappings; each entry is saved as "field col" by saveConfigToDb and
		/// turned into a column number by import.
		/// </summary>
		public ObservableCollection<PickedFieldItem> PickedFields { get; set; }

		private string _itemFieldsFilter;
		public string ItemFieldsFilter
		{
			get => _itemFieldsFilter;
			set { _itemFieldsFilter = value; onPropertyChanged(); }
		}

		private string _excelField;
		public string ExcelField
		{
			get => _excelField;
			set { _excelField = value; onPropertyChanged(); }
		}

		private string _parentGroup;
		public string ParentGroup
		{
			get => _parentGroup;
			set { _parentGroup = value; onPropertyChanged(); }
		}

		private string _mainUnit;
		public string MainUnit
		{
			get => _mainUnit;
			set { _mainUnit = value; onPropertyChanged(); }
		}

		private string _dateWiseHSNText;
		public string DateWiseHSNText
		{
			get => _dateWiseHSNText;
			set { _dateWiseHSNText = value; onPropertyChanged(); }
		}

		private bool _saveHSNOnDate;
		/// <summary>
		/// Changing this also notifies IsDateWiseHSNDateVisible, which depends on it.
		/// </summary>
		public bool SaveHSNOnDate
		{
			get => _saveHSNOnDate;
			set
			{
				_saveHSNOnDate = value;
				onPropertyChanged();
				onPropertyChanged(nameof(IsDateWiseHSNDateVisible));
			}
		}
		/// <summary>
		/// The HSN date input shows only when date-wise HSN is available and the user chose to save
		/// HSN on a date; both source setters notify this property.
		/// </summary>
		public bool IsDateWiseHSNDateVisible => IsDateWiseHSNEnabled && SaveHSNOnDate;

		private string _altUnit;
		public string AltUnit
		{
			get => _altUnit;
			set { _altUnit = value; onPropertyChanged(); }
		}

		private string _conType;
		public string ConType
		{
			get => _conType;
			set { _conType = value; onPropertyChanged(); }
		}

		private string _packagingUnit;
		public string PackagingUnit
		{
			get => _packagingUnit;
			set { _packagingUnit = value; onPropertyChanged(); }
		}

		private string _masterSeriesGrp;
		public string MasterSeriesGrp
		{
			get => _masterSeriesGrp;
			set { _masterSeriesGrp = value; onPropertyChanged(); }
		}

		private string _dateWisePricingText;
		public string DateWisePricingText
		{
			get => _dateWisePricingText;
			set { _dateWisePricingText = value; onPropertyChanged(); }
		}

		private string _onTheBasisOf;
		public string OnTheBasisOf
		{
			get => _onTheBasisOf;
			set { _onTheBasisOf = value; onPropertyChanged(); }
		}

		private bool _retainExistingMasterSeriesGrp;
		public bool RetainExistingMasterSeriesGrp
		{
			get => _retainExistingMasterSeriesGrp;
			set { _retainExistingMasterSeriesGrp = value; onPropertyChanged(); }
		}

		private bool _overwriteExistingItemCategory;
		public bool OverwriteExistingItemCategory
		{
			get => _overwriteExistingItemCategory;
			set { _overwriteExistingItemCategory = value; onPropertyChanged(); }
		}

		private string _excelFilePath;
		/// <summary>
		/// Holds either a local Excel path or a Google Sheet URL, depending on the selected source;
		/// validPath may append .xls before import.
		/// </summary>
		public string ExcelFilePath
		{
			get => _excelFilePath;
			set { _excelFilePath = value; onPropertyChanged(); }
		}

		private string _excelSheetNo;
		/// <summary>
		/// ExcelSheetNo, StartRow and EndRow are kept as text for binding and parsed separately by
		/// validateForm, saveConfigToDb and import, each with its own fallback.
		/// </summary>
		public string ExcelSheetNo
		{
			get => _excelSheetNo;
			set { _excelSheetNo = value; onPropertyChanged(); }
		}

		private string _startRow;
		public string StartRow
		{
			get => _startRow;
			set { _startRow = value; onPropertyChanged(); }
		}

		private string _endRow;
		public string EndRow
		{
			get => _endRow;
			set { _endRow = value; onPropertyChanged(); }
		}

		private bool _saveCurrentConfig;
		/// <summary>
		/// When true, import writes the configuration through saveConfigToDb before running and
		/// stops if that fails.
		/// </summary>
		public bool SaveCurrentConfig
		{
			get => _saveCurrentConfig;
			set { _saveCurrentConfig = value; onPropertyChanged(); }
		}

		private bool _isExcelSheetNoVisible;
		public bool IsExcelSheetNoVisible
		{
			get => _isExcelSheetNoVisible;
			set { _isExcelSheetNoVisible = value; onPropertyChanged(); }
		}

		private bool _isBrowseButtonVisible;
		public bool IsBrowseButtonVisible
		{
			get => _isBrowseButtonVisible;
			set { _isBrowseButtonVisible = value; onPropertyChanged(); }
		}

		private string _excelFilePathLabel;
		public string ExcelFilePathLabel
		{
			get => _excelFilePathLabel;
			set { _excelFilePathLabel = value; onPropertyChanged(); }
		}

		private bool _isGroupVisible;
		public bool IsGroupVisible
		{
			get => _isGroupVisible;
			set { _isGroupVisible = value; onPropertyChanged(); }
		}

		private bool _isUnitVisible;
		public bool IsUnitVisible
		{
			get => _isUnitVisible;
			set { _isUnitVisible = value; onPropertyChanged(); }
		}

		private bool _isAltUnitVisible;
		public bool IsAltUnitVisible
		{
			get => _isAltUnitVisible;
			set { _isAltUnitVisible = value; onPropertyChanged(); }
		}

		/// <summary>
		/// These label flags depend only on MasterType; the master series group label, for example,
		/// shows for account, item, employee and BOM masters.
		/// </summary>
		public bool IsAltUnitLabelVisible => MasterType == MasterConstants.ITEM_MAST;
		public bool IsConTypeLabelVisible => MasterType == MasterConstants.ITEM_MAST;
		public bool IsPackagingUnitLabelVisible => MasterType == MasterConstants.ITEM_MAST;
		public bool IsDateWisePricingLabelVisible => MasterType == MasterConstants.ACC_MAST || MasterType == MasterConstants.ITEM_MAST;
		public bool IsDateWiseHSNLabelVisible => MasterType == MasterConstants.ACC_MAST || MasterType == MasterConstants.ITEM_MAST;
		public bool IsMasterSeriesGrpLabelVisible => MasterType == MasterConstants.ACC_MAST || MasterType == MasterConstants.ITEM_MAST || MasterType == MasterConstants.EMPLOYEE_MAST || MasterType == MasterConstants.BOM_MAST;
		public bool IsKeyFieldLabelVisible => true;
		public bool IsPredefinedMastersWarningVisible => MasterType == MasterConstants.ACC_MAST;

		/// <summary>
		/// Header for the field list, one per master type with a generic fallback.
		/// </summary>
		public string FieldsLabel => MasterType switch
		{
			MasterConstants.ACC_MAST => "Account Fields",
			MasterConstants.ITEM_MAST => "Item Fields",
			MasterConstants.BROKER_MAST => "Broker Fields",
			MasterConstants.AUTHOR_MAST => "Author Fields",
			MasterConstants.EMPLOYEE_MAST => "Employee Fields",
			MasterConstants.CONTACT_MAST => "Contact Fields",
			MasterConstants.BOM_MAST => "BOM Fields",
			_ => "Fields"
		};

		private bool _isConTypeVisible;
		public bool IsConTypeVisible
		{
			get => _isConTypeVisible;
			set { _isConTypeVisible = value; onPropertyChanged(); }
		}

		private bool _isPackagingUnitVisible;
		public bool IsPackagingUnitVisible
		{
			get => _isPackagingUnitVisible;
			set { _isPackagingUnitVisible = value; onPropertyChanged(); }
		}

		private bool _isMasterSeriesGrpVisible;
		public bool IsMasterSeriesGrpVisible
		{
			get => _isMasterSeriesGrpVisible;
			set { _isMasterSeriesGrpVisible = value; onPropertyChanged(); }
		}

		private bool _isKeyFieldVisible;
		public bool IsKeyFieldVisible
		{
			get => _isKeyFieldVisible;
			set { _isKeyFieldVisible = value; onPropertyChanged(); }
		}

		private bool _isRetainMSGCodeEnabled;
		public bool IsRetainMSGCodeEnabled
		{
			get => _isRetainMSGCodeEnabled;
			set { _isRetainMSGCodeEnabled = value; onPropertyChanged(); }
		}

		private bool _isAccCategoryEnabled;
		public bool IsAccCategoryEnabled
		{
			get => _isAccCategoryEnabled;
			set { _isAccCategoryEnabled = value; onPropertyChanged(); }
		}

		private bool _overwriteExistingAccCategory;
		public bool OverwriteExistingAccCategory
		{
			get => _overwriteExistingAccCategory;
			set { _overwriteExistingAccCategory = value; onPropertyChanged(); }
		}

		private bool _isItemCategoryEnabled;
		public bool IsItemCategoryEnabled
		{
			get => _isItemCategoryEnabled;
			set { _isItemCategoryEnabled = value; onPropertyChanged(); }
		}

		private bool _isGoogleSheetEnabled;
		public bool IsGoogleSheetEnabled
		{
			get => _isGoogleSheetEnabled;
			set { _isGoogleSheetEnabled = value; onPropertyChanged(); }
		}

		private bool _isSalaryModeVisible;
		public bool IsSalaryModeVisible
		{
			get => _isSalaryModeVisible;
			set { _isSalaryModeVisible = value; onPropertyChanged(); }
		}

		private bool _isDateWisePricingEnabled;
		public bool IsDateWisePricingEnabled
		{
			get => _isDateWisePricingEnabled;
			set { _isDateWisePricingEnabled = value; onPropertyChanged(); }
		}

		private bool _isDateWiseHSNEnabled;
		public bool IsDateWiseHSNEnabled
		{
			get => _isDateWiseHSNEnabled;
			set
			{
				_isDateWiseHSNEnabled = value;
				onPropertyChanged();
				onPropertyChanged(nameof(IsDateWiseHSNDateVisible));
			}
		}

		private string _salaryMode;
		public string SalaryMode
		{
			get => _salaryMode;
			set { _salaryMode = value; onPropertyChanged(); }
		}

		/// <summary>
		/// Compared with MasterConstants values throughout; visibility rules, catalog choice,
		/// validation and messages all switch on it.
		/// </summary>
		public short MasterType { get; set; }
		/// <summary>
		/// Message shown after an import; import overrides it in modify mode for some types and
		/// abortImport replaces it when the user aborts.
		/// </summary>
		public string SuccessMessage { get; private set; }

		public ICommand ImportCommand { get; }
		public ICommand DownloadSampleCommand { get; }

		private bool _processing;
		/// <summary>
		/// Set while the processor runs. The processor reads it through ImportOptions.IsProcessing,
		/// so abortImport clearing it is how an abort reaches the worker.
		/// </summary>
		public bool IsProcessing
		{
			get => _processing;
			set { _processing = value; onPropertyChanged(); }
		}

		private string _statusText;
		public string StatusText
		{
			get => _statusText;
			set { _statusText = value; onPropertyChanged(); }
		}

		/// <summary>
		/// Chains to the overload that takes one argument, passing 6.
		/// </summary>
		public frmImportExcelViewModel() : this(6) { }

		public void cleanup()
		{
			// Releases the COM object held in _cPRScripts; it is passed by ref so the helper can
			// update the field.
			Controller.BusyObjects.BusyObj.releaseCom(ref _cPRScripts);
		}

		// ---------------------------------------------------------------
		// Load field catalog directly from COM — no DB dependency.
		// ---------------------------------------------------------------
		private bool loadFieldCatalogFromCom()
		{
			// Item and account masters take their lists from static definitions without touching
			// COM; other types query the COM object. Returns false only when the COM lookups yield
			// no names, and true for master types missing from the switch, leaving
			// ItemFieldsOptions as it was.
			if (MasterType == MasterConstants.ITEM_MAST)
			{
				var fieldNames = Controller.Helpers.ItemFieldDefinitions.ImportableNames;
				ItemFieldsOptions = new ObservableCollection<string>(fieldNames);
				onPropertyChanged(nameof(ItemFieldsOptions));
				return true;
			}

			// Account master: the two fixed address lines (ACC_ADD(2_LINE)_LINE1/LINE2) are hidden.
			if (MasterType == MasterConstants.ACC_MAST)
			{
				var fieldNames = Controller.Helpers.AccountFieldDefinitions.ImportableNames
					.Where(n => n != "ACC_ADD(2_LINE)_LINE1" && n != "ACC_ADD(2_LINE)_LINE2");
				ItemFieldsOptions = new ObservableCollection<string>(fieldNames);
				onPropertyChanged(nameof(ItemFieldsOptions));
				return true;
			}

			try
			{
				int fCount;
				switch (MasterType)
				{
					case MasterConstants.ACC_MAST:  fCount = 200; break;
					case MasterConstants.BROKER_MAST: fCount = 206; break;
					case MasterConstants.AUTHOR_MAST: fCount = 207; break;
					case MasterConstants.EMPLOYEE_MAST: fCount = 205; break;
					case MasterConstants.CONTACT_MAST: fCount = 208; break;
					case MasterConstants.BOM_MAST: fCount = 213; break;
					default: return true;
				}
				// Used late-bound, so a missing method or property surfaces at run time as an
				// exception caught below.
				dynamic cPR = _cPRScripts;
				var values = new List<string>();

				try
				{
					// First attempt is a semicolon-joined string; "BROKER_NAME; BROKER_ALIAS;;"
					// gives BROKER_NAME and BROKER_ALIAS once empty entries are dropped and items
					// trimmed.
					string joined = cPR.GetPRFieldNamesForImport(fCount, 2, true);
					if (!string.IsNullOrEmpty(joined))
					{
						foreach (var item in joined.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
						{
							var f = item.Trim();
							// Skip fixed hidden fields
							if (f == "ACC_ADD(2_LINE)_LINE1" || f == "ACC_ADD(2_LINE)_LINE2")
								continue;
							if (!string.IsNullOrEmpty(f))
								values.Add(f);
						}
					}
				}
				catch
				{
					// Fallback to legacy array method
					values.Clear();
					try
					{
						// Fallback collection is 1-based, read through Count and Item(idx); values
						// was cleared first so names from a partly read string are not duplicated.
						dynamic arrObj = cPR.GenPRFieldsArr(fCount, 2, true);
						for (int idx = 1; idx <= (int)arrObj.Count; idx++)
						{
							dynamic entry = arrObj.Item(idx);
							string f = entry.Name;
							bool usedForImport = true;
							// An entry without a readable UsedForImport is kept, because the flag
							// starts true and the binder exception is swallowed.
							try { usedForImport = entry.UsedForImport; } catch { }
							if (usedForImport && f != "ACC_ADD(2_LINE)_LINE1" && f != "ACC_ADD(2_LINE)_LINE2")
								values.Add(f);
						}
					}
					catch { }
				}

				// For BOM master type, also add the item-type field names.
				if (MasterType == MasterConstants.BOM_MAST)
				{
					try
					{
						// BOM masters append a second list from the same calls with 3 in place of
						// 2, using the same string-then-array fallback; the address-line names are
						// not filtered in this part.
						string itemTypeJoined = cPR.GetPRFieldNamesForImport(fCount, 3, true);
						if (!string.IsNullOrEmpty(itemTypeJoined))
						{
							foreach (var item in itemTypeJoined.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
							{
								var f = item.Trim();
								if (!string.IsNullOrEmpty(f))
									values.Add(f);
							}
						}
					}
					catch
					{
						try
						{
							dynamic arrItem = cPR.GenPRFieldsArr(fCount, 3, true);
							for (int idx = 1; idx <= (int)arrItem.Count; idx++)
							{
								dynamic entry = arrItem.Item(idx);
								string f = entry.Name;
								bool usedForImport = true;
								try { usedForImport = entry.UsedForImport; } catch { }
								if (usedForImport) values.Add(f);
							}
						}
						catch { }
					}
				}

				// A non-empty result replaces ItemFieldsOptions with a new collection; the
				// explicit notification is needed because the property setter raises none.
				if (values.Count > 0)
				{
					ItemFieldsOptions = new ObservableCollection<string>(values);
					onPropertyChanged(nameof(ItemFieldsOptions));
					return true;
				}

				// Final fallback: use full item field catalog
				if (MasterType == MasterConstants.ITEM_MAST)
				{
					var fieldNames = Controller.Helpers.ItemFieldDefinitions.ImportableNames;
					if (fieldNames != null && fieldNames.Count > 0)
					{
						ItemFieldsOptions = new ObservableCollection<string>(fieldNames);
						onPropertyChanged(nameof(ItemFieldsOptions));
						return true;
					}
				}
				// An empty result keeps the options built by initializeCollections and reports
				// false.
				return false;
			}
			catch
			{
				// Any exception outside the inner fallbacks lands here and reports false unless
				// the static item list applies.
				if (MasterType == MasterConstants.ITEM_MAST)
				{
					var fieldNames = Controller.Helpers.ItemFieldDefinitions.ImportableNames;
					if (fieldNames != null && fieldNames.Count > 0)
					{
						ItemFieldsOptions = new ObservableCollection<string>(fieldNames);
						onPropertyChanged(nameof(ItemFieldsOptions));
						return true;
					}
				}
				return false;
			}
		}

		// ---------------------------------------------------------------
		// Load saved configuration from DB
		// ---------------------------------------------------------------
		private void loadConfigFromDb()
		{
			try
			{
				// Resolved from the service registry on each call; a null repository or config
				// leaves every property untouched. Everything below sits in a catch-all, so a
				// failure partway keeps whatever was already assigned.
				var repo = Controller.Registry.ServiceRegistry.Resolve<Controller.Interfaces.IImportExcelConfigRepository>();
				if (repo == null) return;

				// The same (short)20 is passed to Write in saveConfigToDb, so both address the
				// same stored configuration.
				var config = repo.Read(MasterType, (short)20);
				if (config == null) return;

				// A configuration counts as saved only when it has column mappings; without them
				// the add/modify flags, defaults and mappings are not restored, but rows, sheet,
				// path and source still are.
				bool hasSaved = config.ConnectedStrings != null && config.ConnectedStrings.Count > 0;

				if (hasSaved)
				{
					AddNewMasters        = config.AddMasters;
					ModifyExistingMasters = config.ModifyMasters;
				}

				// Start row and sheet number fall back to "1" when stored as 0 or less; the end
				// row is copied as is, 0 included.
				StartRow     = config.StartingRow > 0 ? config.StartingRow.ToString() : "1";
				EndRow       = config.EndingRow.ToString();
				ExcelSheetNo = config.ExcelSheetNo > 0 ? config.ExcelSheetNo.ToString() : "1";
				if (!string.IsNullOrEmpty(config.ExcelFilePath))
					ExcelFilePath = config.ExcelFilePath;
				// The toggle baseline is captured before the source flags are set, so any toggle
				// restore those setters run reads the saved path and rows rather than defaults.
				_configImportType     = config.ImportType;
				if (config.ImportType == 0)
					_configExcelFilePath = config.ExcelFilePath ?? "";
				else
					_configGoogleSheetLink = config.ExcelFilePath ?? "";
				_configStartRow       = StartRow;
				_configEndRow         = EndRow;
				// For ImportType 1 the second setter clears Excel again; for any value other than
				// 0 or 1 both flags end up false.
				IsExcelSelected       = config.ImportType == 0;
				IsGoogleSheetSelected = config.ImportType == 1;

				if (hasSaved) restoreDefaultFieldValues(config);

				if (hasSaved && PickedFields != null)
				{
					PickedFields.Clear();
					var tokens = new List<string>();
					foreach (var mapping in config.ConnectedStrings)
					{
						if (string.IsNullOrEmpty(mapping)) continue;
						// Stored mappings come in two shapes: strings longer than 33 characters
						// hold comma-separated pairs, of which only pieces of at least 30
						// characters are kept; strings of 33 characters or fewer are taken whole.
						if (mapping.Length > 33)
						{
							// Multiple field-column pairs separated by commas
							int start = 0;
							while (start < mapping.Length)
							{
								int commaIdx = mapping.IndexOf(',', start);
								string tok;
								if (commaIdx >= 0) { tok = mapping.Substring(start, commaIdx - start); start = commaIdx + 1; }
								else { tok = mapping.Substring(start); start = mapping.Length; }
								if (tok.Length >= 30) tokens.Add(tok);
							}
						}
						else
						{
							string tok = mapping.Length >= 33
								? mapping.Substring(mapping.Length - 33)
								: mapping;
							if (tok.Length > 0) tokens.Add(tok);
						}
					}

					// Each token splits at its first space into the field name, and its last two
					// characters, trimmed, become the column: "ITEM_NAME AB" gives ITEM_NAME and
					// AB, while "ITEM_NAME A" ends in " A", trimmed to A. Tokens with no space or
					// a leading space are skipped.
					foreach (var tok in tokens)
					{
						if (string.IsNullOrWhiteSpace(tok)) continue;
						int spaceIdx = tok.IndexOf(' ');
						if (spaceIdx <= 0) continue;
						string field  = tok.Substring(0, spaceIdx).Trim();
						string colRef = tok.Length >= 2 ? tok.Substring(tok.Length - 2).Trim() : "";
						if (!string.IsNullOrEmpty(field) && !string.IsNullOrEmpty(colRef))
							PickedFields.Add(new PickedFieldItem { PickedField = field, Col = colRef });
					}

					// Remove already-picked items from the available lists
					foreach (var item in PickedFields)
					{
						// ObservableCollection.Remove ignores values not present, so saved names
						// missing from the current options cause no error.
						ItemFieldsOptions?.Remove(item.PickedField);
						ExcelFieldOptions?.Remove(item.Col);
					}
				}
			}
			catch
			{
			}
		}

		// ---------------------------------------------------------------
		// Restore default field values from DB config
		// ---------------------------------------------------------------
		private void restoreDefaultFieldValues(Controller.DTOs.ImportExcelConfigDTO cfg)
		{
			// Each nonzero stored code is turned back into a master name and its control is forced
			// visible, even if the visibility tests had hidden it; a zero code leaves the field
			// and its visibility as they were.
			if (cfg.ParentGroup != 0)
			{
				ParentGroup = Controller.Helpers.MasterHelper.masterCode2NameIfExist(cfg.ParentGroup);
				IsGroupVisible = true;
			}
			if (cfg.MSGroup != 0)
			{
				MasterSeriesGrp = Controller.Helpers.MasterHelper.masterCode2NameIfExist(cfg.MSGroup);
				IsMasterSeriesGrpVisible = true;
			}

			if (cfg.Unit != 0)
			{
				MainUnit = Controller.Helpers.MasterHelper.masterCode2NameIfExist(cfg.Unit);
				IsUnitVisible = true;
			}
			if (cfg.AltUnit != 0)
			{
				AltUnit = Controller.Helpers.MasterHelper.masterCode2NameIfExist(cfg.AltUnit);
				IsAltUnitVisible = true;
			}
			if (cfg.PackingUnit != 0)
			{
				PackagingUnit = Controller.Helpers.MasterHelper.masterCode2NameIfExist(cfg.PackingUnit);
				IsPackagingUnitVisible = true;
			}
			// A conversion type that cannot be turned into text clears ConType but still shows the
			// control, so saveConfigToDb reports it as missing.
			if (cfg.CFMode != 0)
			{
				try { ConType = Controller.BusyObjects.BusyObj.cl.ConversionTypeNum2Str((int)cfg.CFMode); }
				catch { ConType = null; }
				IsConTypeVisible = true;
			}
			// Salary mode is restored only with payroll enabled and a stored mode; when the
			// salary-mode configuration call returns 0 nothing is set and visibility stays as it
			// was, while the other paths hide the control.
			if (Controller.Constants.CompSettings.EnablePayroll && cfg.EmpSalaryMode != 0)
			{
				try
				{
					int currentMode = 0;
					long curModes = Controller.BusyObjects.BusyObj.busyExt.GetSelectedSalaryModesFromConfig(currentMode);
					if (curModes != 0)
					{
						SalaryMode = Controller.BusyObjects.BusyObj.busyExt.SalaryModeNum2String(cfg.EmpSalaryMode);
						IsSalaryModeVisible = true;
					}
				}
				catch { IsSalaryModeVisible = false; }
			}
			else
			{
				IsSalaryModeVisible = false;
			}

			// Stored key field 2 is shown as "Code" for employees and "Alias" otherwise, 1 as
			// "Name"; any other value leaves OnTheBasisOf and IsKeyFieldVisible unchanged.
			if (cfg.KeyField == 2)
			{
				OnTheBasisOf = (MasterType == MasterConstants.EMPLOYEE_MAST) ? "Code" : "Alias";
				IsKeyFieldVisible = true;
			}
			else if (cfg.KeyField == 1)
			{
				OnTheBasisOf = "Name";
				IsKeyFieldVisible = true;
			}
		}

		// ---------------------------------------------------------------
		// Save current configuration to DB
		// ---------------------------------------------------------------
		private bool saveConfigToDb()
		{
			try
			{
				// Builds a fresh DTO from the screen, validating defaults along the way; any
				// failed check shows a message and returns false before anything is written.
				var config = new Controller.DTOs.ImportExcelConfigDTO();
				config.MasterType       = MasterType;
				config.AddMasters       = AddNewMasters;
				config.ModifyMasters     = ModifyExistingMasters;
				config.ConnectedStrings = new List<string>();
				config.DocName = Controller.Helpers.VchHelper.GenStdDocName();

				double startRow, endRow;
				// Rows are parsed as doubles; an unparsable or zero start row leaves StartingRow
				// at the DTO's default, while an unparsable end row is stored as 0.
				startRow = double.TryParse(StartRow, out var sr) ? sr : 0;
				if (startRow != 0) config.StartingRow = startRow;
				endRow = double.TryParse(EndRow, out var er) ? er : 0;
				config.EndingRow = endRow;

				// Key field codes: Name is 1, Alias or Code is 2, a hidden control is 0. A visible
				// control with any other text is rejected with the blank message.
				if (IsKeyFieldVisible)
				{
					if (!string.IsNullOrEmpty(OnTheBasisOf))
					{
						if (OnTheBasisOf == "Name") config.KeyField = 1;
						else if (OnTheBasisOf == "Alias" || OnTheBasisOf == "Code") config.KeyField = 2;
						else
						{
							Presentation.Services.PopupService.Instance.FieldInvalidMsg("Key Field Is Blank.", "Invalid Data !!");
							return false;
						}
					}
					else
					{
						Presentation.Services.PopupService.Instance.FieldInvalidMsg("Key Field Is Blank.", "Invalid Data !!");
						return false;
					}
				}
				else config.KeyField = 0;

				if (MasterType == MasterConstants.ACC_MAST)
				{
					// Account
					if (IsGroupVisible)
					{
						if (string.IsNullOrEmpty(ParentGroup))
						{
							Presentation.Services.PopupService.Instance.FieldInvalidMsg("Specify Parent Group.", "Invalid Data !!");
							return false;
						}
						// masterName2Code requires a group of the matching type, so a typed name
						// that is not an account group gives 0 and gets the same message as a
						// blank one.
						int grpCode = masterName2Code(ParentGroup, MasterConstants.AGRP_MAST);
						if (grpCode == 0)
						{
							Presentation.Services.PopupService.Instance.FieldInvalidMsg("Specify Parent Group.", "Invalid Data !!");
							return false;
						}
						config.ParentGroup = grpCode;
					}
					// The master series group is not validated: an unresolved or blank name is
					// stored as 0.
					config.MSGroup = IsMasterSeriesGrpVisible ? masterName2Code(MasterSeriesGrp, MasterConstants.MAST_SERIES_GRP_MAST) : 0;
				}
				else if (MasterType == MasterConstants.ITEM_MAST)
				{
					// Item
					if (IsGroupVisible)
					{
						if (string.IsNullOrEmpty(ParentGroup))
						{
							Presentation.Services.PopupService.Instance.FieldInvalidMsg("Specify Parent Group.", "Invalid Data !!");
							return false;
						}
						int grpCode = masterName2Code(ParentGroup, MasterConstants.IGRP_MAST);
						if (grpCode == 0)
						{
							Presentation.Services.PopupService.Instance.FieldInvalidMsg("Specify Parent Group.", "Invalid Data !!");
							return false;
						}
						config.ParentGroup = grpCode;
					}
					config.MSGroup = IsMasterSeriesGrpVisible ? masterName2Code(MasterSeriesGrp, MasterConstants.MAST_SERIES_GRP_MAST) : 0;
					if (IsUnitVisible)
					{
						if (string.IsNullOrEmpty(MainUnit))
						{
							Presentation.Services.PopupService.Instance.FieldInvalidMsg("Specify Unit.", "Invalid Data !!");
							return false;
						}
						int unitCode = masterName2Code(MainUnit, MasterConstants.UNIT_MAST);
						if (unitCode == 0)
						{
							Presentation.Services.PopupService.Instance.FieldInvalidMsg("Specify Unit.", "Invalid Data !!");
							return false;
						}
						config.Unit = unitCode;
					}
					if (IsAltUnitVisible)
					{
						if (string.IsNullOrEmpty(AltUnit))
						{
							Presentation.Services.PopupService.Instance.FieldInvalidMsg("Specify Alternate Unit.", "Invalid Data !!");
							return false;
						}
						int altCode = masterName2Code(AltUnit, MasterConstants.UNIT_MAST);
						if (altCode == 0)
						{
							Presentation.Services.PopupService.Instance.FieldInvalidMsg("Specify Alternate Unit.", "Invalid Data !!");
							return false;
						}
						config.AltUnit = altCode;
					}
					if (IsPackagingUnitVisible)
					{
						if (string.IsNullOrEmpty(PackagingUnit))
						{
							Presentation.Services.PopupService.Instance.FieldInvalidMsg("Specify Packing Unit.", "Invalid Data !!");
							return false;
						}
						int packCode = masterName2Code(PackagingUnit, MasterConstants.UNIT_MAST);
						if (packCode == 0)
						{
							Presentation.Services.PopupService.Instance.FieldInvalidMsg("Specify Packing Unit.", "Invalid Data !!");
							return false;
						}
						config.PackingUnit = packCode;
					}
					if (IsConTypeVisible)
					{
						if (string.IsNullOrEmpty(ConType))
						{
							Presentation.Services.PopupService.Instance.FieldInvalidMsg("Specify Conversion Factor Type.", "Invalid Data !!");
							return false;
						}
						// ImportFieldMapper turns the text into its number; the offered texts are
						// "Alt./Main" and "Main/Alt.".
						config.CFMode = (short)Controller.Helpers.ImportFieldMapper.ConversionTypeStr2Num(ConType);
					}
				}
				else if (MasterType == MasterConstants.EMPLOYEE_MAST)
				{
					// Employee
					if (IsGroupVisible)
					{
						if (string.IsNullOrEmpty(ParentGroup))
						{
							Presentation.Services.PopupService.Instance.FieldInvalidMsg("Specify Parent Group.", "Invalid Data !!");
							return false;
						}
						int grpCode = masterName2Code(ParentGroup, MasterConstants.EMP_GRP_MAST);
						if (grpCode == 0)
						{
							Presentation.Services.PopupService.Instance.FieldInvalidMsg("Specify Parent Group.", "Invalid Data !!");
							return false;
						}
						config.ParentGroup = grpCode;
					}
					if (IsSalaryModeVisible)
					{
						if (string.IsNullOrEmpty(SalaryMode))
						{
							Presentation.Services.PopupService.Instance.FieldInvalidMsg("Specify Salary Mode.", "Invalid Data !!");
							return false;
						}
						try
						{
							// A salary mode that cannot be converted is stored as 0 rather than
							// failing the save.
							config.EmpSalaryMode = (short)(int)Controller.BusyObjects.BusyObj.busyExt.SalaryModeString2Num(SalaryMode);
						}
						catch { config.EmpSalaryMode = 0; }
					}
				}
				else if (MasterType == MasterConstants.CONTACT_MAST)
				{
					if (IsGroupVisible)
					{
						if (string.IsNullOrEmpty(ParentGroup))
						{
							Presentation.Services.PopupService.Instance.FieldInvalidMsg("Specify Parent Group.", "Invalid Data !!");
							return false;
						}
						int grpCode = masterName2Code(ParentGroup, MasterConstants.CONT_GRP_MAST);
						if (grpCode == 0)
						{
							Presentation.Services.PopupService.Instance.FieldInvalidMsg("Specify Parent Group.", "Invalid Data !!");
							return false;
						}
						config.ParentGroup = grpCode;
					}
					config.MSGroup = IsMasterSeriesGrpVisible ? masterName2Code(MasterSeriesGrp, MasterConstants.MAST_SERIES_GRP_MAST) : 0;
				}
				else if (MasterType == MasterConstants.BOM_MAST)
				{
					// BOM
					config.MSGroup = IsMasterSeriesGrpVisible ? masterName2Code(MasterSeriesGrp, MasterConstants.MAST_SERIES_GRP_MAST) : 0;
				}

				// Column mappings — "fieldName Col"
				if (PickedFields != null)
				{
					// Each mapping is stored as field, space, column, e.g. "ITEM_NAME AB", the
					// form loadConfigFromDb parses back.
					foreach (var item in PickedFields)
						config.ConnectedStrings.Add(item.PickedField + " " + item.Col);
				}

				if (IsExcelSelected)
				{
					config.ImportType    = 0;
					// The sheet number is stored only for Excel, with unparsable text becoming 0;
					// for Google Sheet the DTO's default stays.
					config.ExcelSheetNo  = short.TryParse(ExcelSheetNo, out var sn) ? sn : (short)0;
				}
				else if (IsGoogleSheetSelected)
				{
					config.ImportType = 1;
				}

				// Store whichever file/URL the user picked.
				config.ExcelFilePath = ExcelFilePath ?? "";

				// Written only after every check passed; a missing repository returns false with
				// no message.
				var repo = Controller.Registry.ServiceRegistry.Resolve<Controller.Interfaces.IImportExcelConfigRepository>();
				if (repo == null) return false;
				repo.Write(config, (short)20);

				// Update committed baseline so subsequent toggles use the saved values
				_configImportType = config.ImportType;
				// Only the selected source's saved path is refreshed; the other source keeps its
				// earlier baseline.
				if (IsExcelSelected)
					_configExcelFilePath = config.ExcelFilePath;
				else if (IsGoogleSheetSelected)
					_configGoogleSheetLink = config.ExcelFilePath;
				_configStartRow = StartRow;
				_configEndRow = EndRow;

				return true;
			}
			catch { return false; }
		}

		/// <summary>
		/// Resolves a name to a code and back to a name, returning the code only when both
		/// directions succeed. A blank name, type 0, or a name with no master of that type gives 0,
		/// which callers treat as invalid.
		/// </summary>
		private int masterName2Code(string name, short mastType)
		{
			if (string.IsNullOrEmpty(name) || mastType == 0) return 0;
			int code = Controller.Helpers.MasterHelper.MasterName2CodeIfExist(name, mastType);
			if (code == 0) return 0;
			var foundName = Controller.Helpers.MasterHelper.masterCode2NameIfExist(code);
			return !string.IsNullOrEmpty(foundName) ? code : 0;
		}

		private short getGroupMastType()
		{
			// Group master type for the current master type; 0 for types without groups, which
			// validGroup treats as nothing to look up.
			return MasterType switch
			{
				MasterConstants.ACC_MAST  => MasterConstants.AGRP_MAST,
				MasterConstants.ITEM_MAST  => MasterConstants.IGRP_MAST,
				MasterConstants.EMPLOYEE_MAST => MasterConstants.EMP_GRP_MAST,
				MasterConstants.CONTACT_MAST => MasterConstants.CONT_GRP_MAST,
				_  => (short)0,
			};
		}

		private string getFormTitle(short masterType)
		{
			// Window title per master type with a generic fallback.
			return masterType switch
			{
				MasterConstants.ACC_MAST  => "Import Account Masters From Excel/Google Sheet",
				MasterConstants.ITEM_MAST  => "Import Item Masters From Excel/Google Sheet",
				MasterConstants.BROKER_MAST => "Import Broker Masters From Excel/Google Sheet",
				MasterConstants.AUTHOR_MAST => "Import Author Masters From Excel/Google Sheet",
				MasterConstants.EMPLOYEE_MAST => "Import Employee Masters From Excel/Google Sheet",
				MasterConstants.CONTACT_MAST => "Import Contact Masters From Excel/Google Sheet",
				MasterConstants.BOM_MAST => "Import BOM Masters From Excel/Google Sheet",
				_  => "Import From Excel/Google Sheet",
			};
		}

		private string getSuccessMessage(short masterType)
		{
			// Success text per master type; import and abortImport may override SuccessMessage
			// later.
			return masterType switch
			{
				MasterConstants.ACC_MAST  => "Accounts Masters Imported Successfully",
				MasterConstants.ITEM_MAST  => "Item Masters Imported Successfully",
				MasterConstants.BROKER_MAST => "Broker Masters Imported Successfully",
				MasterConstants.AUTHOR_MAST => "Author Masters Imported Successfully",
				MasterConstants.EMPLOYEE_MAST => "Employee Masters Imported Successfully",
				MasterConstants.CONTACT_MAST => "Contact Masters Imported Successfully.",
				MasterConstants.BOM_MAST => "BOM Masters Imported Successfully.",
				_  => "Masters Imported Successfully",
			};
		}

		/// <summary>Resolve typed text → canonical value from ItemFieldsOptions.</summary>
		public string resolveItemFieldCanonical(string typed) =>
			resolveCanonical(typed, ItemFieldsOptions);

		/// <summary>Resolve typed text → canonical value from ExcelFieldOptions.</summary>
		public string resolveExcelFieldCanonical(string typed) =>
			resolveCanonical(typed, ExcelFieldOptions);

		/// <summary>
		/// Case-insensitive exact match that returns the option's own spelling, so "item_name"
		/// becomes "ITEM_NAME". Blank input, a null list or no match gives an empty string, never
		/// null.
		/// </summary>
		private static string resolveCanonical(string typed, IEnumerable<string> options)
		{
			if (string.IsNullOrWhiteSpace(typed) || options == null) return string.Empty;
			foreach (var option in options)
			{
				if (string.Equals(option, typed, StringComparison.OrdinalIgnoreCase))
					return option;
			}
			return string.Empty;
		}

		private void applyGoogleSheetRestrictions()
		{
			// With Drive documents allowed by the company setting, the Google Sheet option is
			// enabled; otherwise it is disabled and Excel is selected, whose setter also clears
			// any Google Sheet selection.
			if (Controller.Constants.CompSettings.EnableDocsInGoogleDrive)
			{
				IsGoogleSheetEnabled = true;
				return;
			}
			IsGoogleSheetEnabled = false;
			IsExcelSelected = true;
		}

		private void applyBusyOnlineMode()
		{
			// Only hides the browse button when the global flag is set;
			// updateVisibilityBasedOnImportFrom can show it again when the source changes.
			if (Controller.Constants.GlobalVars.BusyOnline)
				IsBrowseButtonVisible = false;
		}

		private void initializeCollections()
		{
			ExcelFieldOptions = new ObservableCollection<string>();
			// Columns offered: A to Z, then AA to HZ and IA to IV, so 26 + 8 × 26 + 22 = 256 in
			// all.
			for (char c = 'A'; c <= 'Z'; c++)
				ExcelFieldOptions.Add(c.ToString());

			string[] prefixes = { "A", "B", "C", "D", "E", "F", "G", "H", "I" };
			foreach (var prefix in prefixes)
			{
				char end = prefix == "I" ? 'V' : 'Z';
				for (char c = 'A'; c <= end; c++)
					ExcelFieldOptions.Add(prefix + c);
			}

			ItemFieldsOptions = new ObservableCollection<string>();
			try
			{
				// Account masters read the account catalog and every other type reads the item
				// catalog, whose keys become the options; a failure leaves the list empty for the
				// fallback below.
				System.Collections.Generic.IReadOnlyDictionary<string, int> fieldCatalog =
					MasterType == MasterConstants.ACC_MAST
						? Controller.Helpers.AccountFieldCatalog.GetAll()
						: Controller.Helpers.ItemFieldCatalog.GetAll();
				if (fieldCatalog != null && fieldCatalog.Count > 0)
					foreach (var key in fieldCatalog.Keys)
						ItemFieldsOptions.Add(key);
			}
			catch { }

			// Used only when the catalog yields nothing; non-account types get the item list.
			if (ItemFieldsOptions.Count == 0)
			{
				var defaultFields = MasterType == MasterConstants.ACC_MAST
					? new[] { "ACC_NAME", "ACC_ALIAS", "ACC_PRINT_NAME", "ACC_GROUP", "ACC_OP_BAL",
					          "ACC_ADD1", "ACC_CITY", "ACC_STATE", "ACC_PIN", "ACC_GSTIN", "ACC_MOBILE",
					          "ACC_EMAIL", "ACC_HSN" }
					: new[] { "ITEM_NAME", "ITEM_ALIAS", "ITEM_PRINT_NAME", "ITEM_MAIN_UNIT",
					          "ITEM_ALT_UNIT", "ITEM_SALE_PRICE", "ITEM_PURC_PRICE", "ITEM_MRP",
					          "ITEM_GROUP", "ITEM_OP_STOCK_MAIN_UNIT", "ITEM_OP_AMOUNT", "ITEM_HSN",
					          "ITEM_CON_FACTOR", "ITEM_MIN_SALE_PRICE", "ITEM_SELFVAL_PRICE", "ITEM_PACKING_UNIT_NAME" };
				foreach (var field in defaultFields)
					ItemFieldsOptions.Add(field);
			}

			// loadUnitNames is called once per picker, so the three unit lists are independent
			// collections.
			ParentGroupOptions = new ObservableCollection<string>(loadParentGroupNames());
			MainUnitOptions = new ObservableCollection<string>(loadUnitNames());
			AltUnitOptions = new ObservableCollection<string>(loadUnitNames());
			ConTypeOptions = new ObservableCollection<string>
			{
				"Alt./Main", "Main/Alt."
			};
			PackagingUnitOptions = new ObservableCollection<string>(loadUnitNames());
			// The series group options are fixed strings, not loaded from masters.
			MasterSeriesGrpOptions = new ObservableCollection<string>
			{
				"Default Series", "Series A", "Series B"
			};
			OnTheBasisOfOptions = new ObservableCollection<string>
			{
				"Name", "Alias"
			};
			// Name is the default key basis; testForKeyFields clears it when key fields are not
			// allowed.
			OnTheBasisOf = "Name";

			PickedFields = new ObservableCollection<PickedFieldItem>();
		}

		private List<string> loadParentGroupNames()
		{
			// Any master type other than account, employee and contact lists item groups.
			short grpType = MasterType switch
			{
				MasterConstants.ACC_MAST => MasterConstants.AGRP_MAST,    // Account master
				MasterConstants.EMPLOYEE_MAST => MasterConstants.EMP_GRP_MAST,	// Employee master
				MasterConstants.CONTACT_MAST => MasterConstants.CONT_GRP_MAST,	// Contact master
				_ => MasterConstants.IGRP_MAST,    // Item master
			};

			try
			{
				// Take C1 (the Name column) from each row of the paged master list.
				var (rows, _) = new Controller.Services.MastListingService()
					.getMastListPaged(grpType, 0, 5000, null, null, null, null, "Name", true);
				// Blank names are dropped and the rest sorted with the default string comparer;
				// the second tuple element is ignored. Any exception gives an empty list rather
				// than throwing.
				return rows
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
				// Take C1 (the Name column) from each row of the paged master list.
				var (rows, _) = new Controller.Services.MastListingService()
					.getMastListPaged(MasterConstants.UNIT_MAST, 0, 5000, null, null, null, null, "Name", true);
				// Same filtering and sorting as loadParentGroupNames, over unit masters; each call
				// queries again.
				return rows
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
			// Called from both source setters; with neither source selected the Excel controls
			// show.
			bool isGoogleSheet = IsGoogleSheetSelected;
			IsExcelSheetNoVisible = !isGoogleSheet;
			IsBrowseButtonVisible = !isGoogleSheet;
			ExcelFilePathLabel = isGoogleSheet ? "Google Sheet URL :" : "Excel File Path :";
		}

		/// <summary>
		/// Baseline from the last load or save: saved source type, the path for each source, and
		/// the row range. The toggle methods restore from it; the defaults mean Excel with rows 1
		/// to 0.
		/// </summary>
		string _configExcelFilePath = "";
		string _configGoogleSheetLink = "";
		string _configStartRow = "1";
		string _configEndRow = "0";
		int _configImportType = 0;

		private void applyExcelToggleValues()
		{
			// Restore saved Excel values (or defaults) for ExcelFilePath/StartRow/EndRow
			if (_configImportType == 0)
			{
				ExcelFilePath = _configExcelFilePath ?? "";
				StartRow      = _configStartRow;
				EndRow        = _configEndRow;
			}
			else
			{
				ExcelFilePath = "";
				ExcelSheetNo = "1";
				StartRow     = "1";
				EndRow       = "0";
			}
		}

		private void applyGoogleSheetToggleValues()
		{
			// Restore saved Google Sheet values (or defaults) for ExcelFilePath/StartRow/EndRow
			if (_configImportType == 1)
			{
				ExcelFilePath = _configGoogleSheetLink ?? "";
				StartRow      = _configStartRow;
				EndRow        = _configEndRow;
			}
			else
			{
				ExcelFilePath = "";
				StartRow = "1";
				EndRow = "0";
			}
		}

		private void validPath()
		{
			// Applies only to Excel: a path with no extension gets .xls, so "C:\data\items"
			// becomes "C:\data\items.xls" before validateForm checks the file on disk.
			if (!string.IsNullOrWhiteSpace(ExcelFilePath) && IsExcelSelected)
			{
				string ext = System.IO.Path.GetExtension(ExcelFilePath);
				if (string.IsNullOrEmpty(ext))
					ExcelFilePath += ".xls";
			}
		}

		private bool validateForm()
		{
			// Checks stop at the first failure with a popup: a source chosen, a link or existing
			// file, a spreadsheet ID found in the link, path length, sheet number range, start
			// row, then end row.
			if (!IsExcelSelected && !IsGoogleSheetSelected)
			{
				Presentation.Services.PopupService.Instance.ShowWarning("Validation", "Please select either Excel or Google Sheet.");
				return false;
			}

			if (IsGoogleSheetSelected)
			{
				if (string.IsNullOrEmpty(ExcelFilePath))
				{
					Presentation.Services.PopupService.Instance.FieldInvalidMsg("Please provide the url for google sheet !", "Invalid Data !!");
					return false;
				}
			}

			if (IsExcelSelected)
			{
				if (string.IsNullOrEmpty(ExcelFilePath) || !System.IO.File.Exists(ExcelFilePath))
				{
					Presentation.Services.PopupService.Instance.ShowWarning("Invalid File Path", "File Specified Does Not Exist");
					return false;
				}
			}

			if (IsGoogleSheetSelected && !string.IsNullOrEmpty(ExcelFilePath))
			{
				string spreadsheetId = Controller.Helpers.GoogleSheetHelpers.GetSpreadSheetIdFromLink(ExcelFilePath);
				if (string.IsNullOrEmpty(spreadsheetId))
				{
					Presentation.Services.PopupService.Instance.ShowWarning("Validation", "Please provide a valid Google Sheet URL.");
					return false;
				}
			}

			if (IsExcelSelected && !string.IsNullOrEmpty(ExcelFilePath) && ExcelFilePath.Length > 200)
			{
				Presentation.Services.PopupService.Instance.ShowWarning("Validation", "File path exceeds maximum length of 200 characters.");
				return false;
			}

			// The sheet number is checked only when it parses; unparsable text passes and import
			// falls back to sheet 1.
			if (int.TryParse(ExcelSheetNo, out int sheetNo))
			{
				if (sheetNo < 0 || sheetNo > 99999)
				{
					Presentation.Services.PopupService.Instance.ShowWarning("Validation", "Excel Sheet Number must be between 0 and 99999.");
					return false;
				}
			}

			// Start row must parse to a positive integer; "abc" and "0" both get the zero message.
			if (!int.TryParse(StartRow, out int startRow) || startRow <= 0)
			{
				Presentation.Services.PopupService.Instance.FieldInvalidMsg("Starting Row Can Not Be Zero.", "Invalid Data !!");
				return false;
			}

			if (startRow > 99999)
			{
				Presentation.Services.PopupService.Instance.ShowWarning("Validation", "Start Row must be between 0 and 99999.");
				return false;
			}

			// An end row of 0 is accepted and skips the ordering check; otherwise it must be at
			// least the start row, so start 5 with end 3 fails.
			if (int.TryParse(EndRow, out int endRow))
			{
				if (endRow < 0 || endRow > 99999)
				{
					Presentation.Services.PopupService.Instance.ShowWarning("Validation", "End Row must be between 0 and 99999.");
					return false;
				}
				if (int.TryParse(StartRow, out int startRowCheck) && endRow > 0 && endRow < startRowCheck)
				{
					Presentation.Services.PopupService.Instance.ShowWarning("Validation", "End row should be greater than starting row.");
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Being async void, its exceptions cannot reach a caller, so the outer catch clears the
		/// processing state and shows the message.
		/// </summary>
		private async void import(object obj)
		{
			try
			{
				// Add mode needs create rights and modify mode needs modify rights unless the user
				// is a super user; the policy calls return delegates that are invoked.
				bool isSuperUser = Domain.Users.Core.UserSession.userContext?.profile?.isSuperUser ?? false;
				if ((AddNewMasters && !isSuperUser && !Domain.Users.Policies.MasterPolicy.canCreate(MasterType)())
					|| (ModifyExistingMasters && !isSuperUser && !Domain.Users.Policies.MasterPolicy.canModify(MasterType)()))
				{
					Presentation.Services.PopupService.Instance.ShowWarning("Access Denied", "You are not allowed to import masters.");
					return;
				}
				if (!Presentation.Services.PopupService.Instance.AskYesNo("Start Data Import ?", "Data Import !"))
					return;

				// Validators run in this order and any failure stops after its own popup.
				// validPath must come before validateForm, because it may add .xls to the path
				// validateForm checks on disk.
				if (!validDate()) return;
				if (!validGroup()) return;
				if (!validUnit()) return;
				if (!validAltUnit()) return;
				if (!validPackingUnit()) return;
				if (!validKey()) return;
				if (!canBeSaved()) return;
				validPath();
				if (!validateForm()) return;

				// Saving happens before the run, so the configuration is stored even if the import
				// itself fails; a failed save stops the import.
				if (SaveCurrentConfig && !saveConfigToDb()) return;

				// Modify mode overrides the message for broker, author, employee, contact and BOM;
				// account and item keep the existing SuccessMessage.
				if (ModifyExistingMasters)
				{
					switch (MasterType)
					{
						case MasterConstants.BROKER_MAST: SuccessMessage = "Broker Masters Modified Successfully"; break;
						case MasterConstants.AUTHOR_MAST: SuccessMessage = "Author Masters Modified Successfully"; break;
						case MasterConstants.EMPLOYEE_MAST: SuccessMessage = "Employee Masters Modified Successfully"; break;
						case MasterConstants.CONTACT_MAST: SuccessMessage = "Contact Masters Modified Successfully."; break;
						case MasterConstants.BOM_MAST: SuccessMessage = "BOM Masters Modified Successfully."; break;
					}
				}

				var mappings = new List<Controller.Services.ImportExcelProcessor.Mapping>();
				foreach (var item in PickedFields)
				{
					// Column letters become numbers through ExcelColumnNameToNumber; entries with
					// a number of 0 or less or no field name are skipped, so the count can reach
					// zero even after canBeSaved passed.
					int colNum = Controller.Services.ImportExcelProcessor.ExcelColumnNameToNumber(item.Col);
					if (colNum > 0 && !string.IsNullOrEmpty(item.PickedField))
						mappings.Add(new Controller.Services.ImportExcelProcessor.Mapping
						{
							FieldName = item.PickedField,
							ExcelColumn = colNum
						});
				}

				if (mappings.Count == 0)
				{
					Presentation.Services.PopupService.Instance.FieldInvalidMsg("No Field To Be Imported.", "Invalid Data !!");
					return;
				}

				// Parsed again with fallbacks: a missing, unparsable or non-positive sheet or
				// start row becomes 1, and an unparsable end row becomes 0.
				int sheetNo = int.TryParse(ExcelSheetNo, out int sn) ? (sn <= 0 ? 1 : sn) : 1;
				int startRow = int.TryParse(StartRow, out int sr) ? (sr <= 0 ? 1 : sr) : 1;
				int endRow = int.TryParse(EndRow, out int er) ? er : 0;

				IsProcessing = true;
				var proc = new Controller.Services.ImportExcelProcessor();

				// Dates use day-month-year with dashes; blank or unparsable text leaves
				// DateTime.MinValue, since TryParseExact sets its output to MinValue on failure.
				DateTime dateWisePricingDate = DateTime.MinValue;
				if (!string.IsNullOrEmpty(DateWisePricingText))
					DateTime.TryParseExact(DateWisePricingText, "dd-MM-yyyy",
						System.Globalization.CultureInfo.InvariantCulture,
						System.Globalization.DateTimeStyles.None, out dateWisePricingDate);

				DateTime dateWiseHSNDate = DateTime.MinValue;
				if (!string.IsNullOrEmpty(DateWiseHSNText))
					DateTime.TryParseExact(DateWiseHSNText, "dd-MM-yyyy",
						System.Globalization.CultureInfo.InvariantCulture,
						System.Globalization.DateTimeStyles.None, out dateWiseHSNDate);

				// Marshal status / progress updates back to the UI thread so the
				// VM property setter can safely raise PropertyChanged.
				var uiDispatcher = System.Windows.Application.Current?.Dispatcher;
				// Both callbacks set StatusText directly when already on the UI thread and
				// otherwise post it with BeginInvoke; the percentage is ignored. The dispatcher is
				// captured beforehand, so worker calls use it rather than Application.Current.
				Action<string> onStatus = (msg) =>
				{
					if (uiDispatcher == null || uiDispatcher.CheckAccess())
						StatusText = msg ?? "";
					else
						uiDispatcher.BeginInvoke(new Action(() => StatusText = msg ?? ""));
				};
				Action<string, int> onProgress = (msg, _pct) =>
				{
					if (uiDispatcher == null || uiDispatcher.CheckAccess())
						StatusText = msg ?? "";
					else
						uiDispatcher.BeginInvoke(new Action(() => StatusText = msg ?? ""));
				};

				// The processor receives the option values as they are now, but reads IsProcessing
				// through a delegate, so abortImport can stop it mid-run.
				var importOptions = new Controller.Services.ImportExcelProcessor.ImportOptions
				{
					RetainMSGCode = RetainExistingMasterSeriesGrp,
					OverwriteAccCategory = OverwriteExistingAccCategory,
					OverwriteItemCategory = OverwriteExistingItemCategory,
					DateWisePricingDate = dateWisePricingDate,
					DateWiseHSNDate = dateWiseHSNDate,
					SaveHSNOnDate = SaveHSNOnDate,
					KeyField = OnTheBasisOf ?? "",
					IsProcessing = () => IsProcessing,
					OnStatus = onStatus,
					OnProgress = onProgress,
				};

				Controller.Services.ImportExcelProcessor.ImportResult result;
				if (IsGoogleSheetSelected)
				{
					// The processor asks from the worker thread; the popup is a window, so it is asked on the UI thread.
					Func<string, string, bool> askYesNo = (msg, title) => uiDispatcher == null || uiDispatcher.CheckAccess()
						? Presentation.Services.PopupService.Instance.AskYesNo(msg, title)
						: uiDispatcher.Invoke(() => Presentation.Services.PopupService.Instance.AskYesNo(msg, title));
					// The Google Sheet run passes start and end rows but no sheet number. Both
					// runs execute on the thread pool, and after the await the method continues on
					// the UI thread's context, so the property updates below run there.
					result = await System.Threading.Tasks.Task.Run(() =>
						proc.RunFromGoogleSheet(
							MasterType, ExcelFilePath, startRow, endRow,
							AddNewMasters, ModifyExistingMasters, mappings,
							ParentGroup, MainUnit, AltUnit, PackagingUnit,
							MasterSeriesGrp, ConType, importOptions, askYesNo));
				}
				else
				{
					result = await System.Threading.Tasks.Task.Run(() =>
						proc.Run(
							MasterType, ExcelFilePath, sheetNo, startRow, endRow,
							AddNewMasters, ModifyExistingMasters, mappings,
							ParentGroup, MainUnit, AltUnit, PackagingUnit,
							MasterSeriesGrp, ConType, importOptions));
				}

				// wasAborted is true when IsProcessing was still set on return, that is when
				// abortImport did not clear it; the branches below use it in that sense.
				bool wasAborted = IsProcessing;
				IsProcessing = false;
				StatusText = "";

				// Audit log: one row per import session.
				saveAuditLog(result);

				// The error prompt needs both a log file on disk and HasErrors from the result.
				bool hasErrorFile = !string.IsNullOrEmpty(result.ErrorLogPath)
					&& System.IO.File.Exists(result.ErrorLogPath);
				bool showErrorPrompt = hasErrorFile && result.HasErrors;

				// Asks before opening and does nothing if the file is missing; Process.Start hands
				// the path to the shell, and a failure there is ignored.
				Action<string, string, string> offerErrorFileOpen = (path, message, title) =>
				{
					if (string.IsNullOrEmpty(path) || !System.IO.File.Exists(path)) return;
					if (!Presentation.Services.PopupService.Instance.AskYesNo(message, title)) return;
					try { System.Diagnostics.Process.Start(path); } catch { }
				};

				// With wasAborted set and zero succeeded rows, a failure is shown instead of
				// success, with a hint depending on whether the log path is empty, missing on disk
				// or present; the method returns before the success popup.
				if (wasAborted && result.Succeeded == 0)
				{
					// No rows processed at all. Surface that explicitly so the user knows it
					// isn't the same as "import succeeded with 0 records".
					string logHint;
					if (string.IsNullOrEmpty(result.ErrorLogPath))
						logHint = "\n\n(Log file was not created — import may have failed before reaching the row loop.)";
					else if (!System.IO.File.Exists(result.ErrorLogPath))
						logHint = $"\n\n(Log file path: {result.ErrorLogPath} — file not found on disk.)";
					else
						logHint = $"\n\nLog file: {result.ErrorLogPath}";

					if (hasErrorFile)
					{
						offerErrorFileOpen(result.ErrorLogPath,
							"No masters were imported." + logHint + "\n\nWould you like to view the error file ?",
							"Import Failed");
					}
					else
					{
						Presentation.Services.PopupService.Instance.ShowError(
							"Import Failed",
							"No masters were imported. Please verify the Excel file path, sheet number, start row, and field mappings." + logHint);
					}
					return;
				}

				// With wasAborted set the count is prefixed, so 12 and "Item Masters Imported
				// Successfully" give "12 Item Masters Imported Successfully"; otherwise
				// SuccessMessage is shown alone.
				string doneMsg = wasAborted
					? $"{result.Succeeded} {SuccessMessage}"
					: SuccessMessage;

				Presentation.Services.PopupService.Instance.ShowSuccess("Data Import!!", doneMsg);

				if (showErrorPrompt)
				{
					offerErrorFileOpen(result.ErrorLogPath,
						"Some Errors Have Been Encountered During Import Process. Would You Like to View the Error File ?",
						"Show Errors !");
				}
			}
			catch (Exception ex)
			{
				// Reset here too, so an exception from validation, saving or the processor does
				// not leave the screen in processing state.
				IsProcessing = false;
				StatusText = "";
				Presentation.Services.PopupService.Instance.ShowError("Could Not Import !",
					$"Could not read/open input file ({ex.Message}).");
			}
		}

		private bool validDate()
		{
			// Checked only when date-wise pricing is enabled and the text parses, so blank or
			// unparsable text passes. A date outside the current financial year resets the text to
			// CurFY and fails.
			if (Controller.Constants.CompSettings.EnableDatewisePricing
				&& DateTime.TryParseExact(DateWisePricingText, "dd-MM-yyyy",
					System.Globalization.CultureInfo.InvariantCulture,
					System.Globalization.DateTimeStyles.None, out var dt))
			{
				if (!Presentation.Helpers.CommonFunctions.ValidDateInCurFY(dt, "w.e.f Date", out var msg))
				{
					DateWisePricingText = Controller.Constants.CompSettings.CurFY.ToString("dd-MM-yyyy");
					Presentation.Services.PopupService.Instance.FieldInvalidMsg(msg, "Invalid Data !!");
					return false;
				}
			}
			return true;
		}

		private bool validGroup()
		{
			// Same check as the group part of saveConfigToDb but run on every import; types with
			// no group master type pass once a name is entered.
			if (!IsGroupVisible) return true;
			if (string.IsNullOrEmpty(ParentGroup))
			{
				Presentation.Services.PopupService.Instance.FieldInvalidMsg("Specify Parent Group.", "Invalid Data !!");
				return false;
			}

			short grpMastType = getGroupMastType();
			if (grpMastType == 0) return true;
			int groupCode = masterName2Code(ParentGroup, grpMastType);
			if (groupCode == 0)
			{
				Presentation.Services.PopupService.Instance.FieldInvalidMsg("Specify Parent Group.", "Invalid Data !!");
				return false;
			}
			return true;
		}

		private bool validUnit()
		{
			// Same pattern as validGroup for the main unit, looked up among unit masters.
			if (!IsUnitVisible) return true;
			if (string.IsNullOrEmpty(MainUnit))
			{
				Presentation.Services.PopupService.Instance.FieldInvalidMsg("Specify Unit.", "Invalid Data !!");
				return false;
			}
			int unitCode = masterName2Code(MainUnit, MasterConstants.UNIT_MAST);
			if (unitCode == 0)
			{
				Presentation.Services.PopupService.Instance.FieldInvalidMsg("Specify Unit.", "Invalid Data !!");
				return false;
			}
			return true;
		}

		private bool validAltUnit()
		{
			// Same pattern for the alternate unit.
			if (!IsAltUnitVisible) return true;
			if (string.IsNullOrEmpty(AltUnit))
			{
				Presentation.Services.PopupService.Instance.FieldInvalidMsg("Specify Alternate Unit.", "Invalid Data !!");
				return false;
			}
			int unitCode = masterName2Code(AltUnit, MasterConstants.UNIT_MAST);
			if (unitCode == 0)
			{
				Presentation.Services.PopupService.Instance.FieldInvalidMsg("Specify Alternate Unit.", "Invalid Data !!");
				return false;
			}
			return true;
		}

		private bool validPackingUnit()
		{
			// Same pattern for the packing unit.
			if (!IsPackagingUnitVisible) return true;
			if (string.IsNullOrEmpty(PackagingUnit))
			{
				Presentation.Services.PopupService.Instance.FieldInvalidMsg("Specify Packing Unit.", "Invalid Data !!");
				return false;
			}
			int unitCode = masterName2Code(PackagingUnit, MasterConstants.UNIT_MAST);
			if (unitCode == 0)
			{
				Presentation.Services.PopupService.Instance.FieldInvalidMsg("Specify Packing Unit.", "Invalid Data !!");
				return false;
			}
			return true;
		}

		private bool validKey()
		{
			if (!IsKeyFieldVisible) return true;
			if (string.IsNullOrEmpty(OnTheBasisOf))
			{
				Presentation.Services.PopupService.Instance.FieldInvalidMsg("Key Field Is Blank.", "Invalid Data !!");
				return false;
			}
			// Accepts only Name, Alias or Code; any other text also gets the blank message.
			if (OnTheBasisOf != "Name" && OnTheBasisOf != "Alias" && OnTheBasisOf != "Code")
			{
				Presentation.Services.PopupService.Instance.FieldInvalidMsg("Key Field Is Blank.", "Invalid Data !!");
				return false;
			}
			return true;
		}

		private bool canBeSaved()
		{
			string[] nameFields = { "ACC_NAME", "ITEM_NAME", "BROKER_NAME", "AUTHOR_NAME", "EMP_NAME", "CONTACT_NAME", "BOM_NAME" };
			string[] aliasFields = { "ACC_ALIAS", "ITEM_ALIAS", "BROKER_ALIAS", "AUTHOR_ALIAS", "EMP_CODE", "CONTACT_ALIAS", "BOM_ALIAS" };
			string[] begFYOnly = { "ACC_OP_BAL", "ACC_PY_BAL", "ACC_OP_BAL_CR", "ACC_OP_BAL_DR",
				"ITEM_OP_AMOUNT", "ITEM_OP_STOCK_MAIN_UNIT", "ITEM_OP_STOCK_ALT_UNIT",
				"ACC_UNCLR_ISS_AMT", "ACC_UNCLR_DEP_AMT" };

			// Checks the mappings against the add/modify choice, beginning-year-only fields, row
			// order and the series group rule, returning false after one message.
			if (PickedFields == null || PickedFields.Count == 0)
			{
				Presentation.Services.PopupService.Instance.FieldInvalidMsg("No Field To Be Imported.", "Invalid Data !!");
				return false;
			}

			var pickedFieldList = PickedFields.Select(p => p.PickedField).ToList();

			bool hasNameField = pickedFieldList.Any(f => nameFields.Contains(f));
			bool hasAliasField = pickedFieldList.Any(f => aliasFields.Contains(f));

			// Adding, alone or with modify, needs a name field; modify alone needs a name or an
			// alias field; choosing neither mode is rejected.
			if (AddNewMasters && !ModifyExistingMasters)
			{
				if (!hasNameField)
				{
					Presentation.Services.PopupService.Instance.FieldInvalidMsg("Select Name Field.", "Invalid Data !!");
					return false;
				}
			}
			else if (ModifyExistingMasters && !AddNewMasters)
			{
				if (!hasNameField && !hasAliasField)
				{
					Presentation.Services.PopupService.Instance.FieldInvalidMsg("Select Either Name Or Alias Field.", "Invalid Data !!");
					return false;
				}
			}
			else if (AddNewMasters && ModifyExistingMasters)
			{
				if (!hasNameField)
				{
					Presentation.Services.PopupService.Instance.FieldInvalidMsg("Select Name Field.", "Invalid Data !!");
					return false;
				}
			}
			else
			{
				Presentation.Services.PopupService.Instance.FieldInvalidMsg("Whether Add Or Modify Masters ?", "Invalid Data !!");
				return false;
			}

			foreach (var field in pickedFieldList)
			{
				// Fields in begFYOnly are refused unless CurFY equals BegFY; the first such field
				// is named in the message.
				if (begFYOnly.Contains(field) && Controller.Constants.CompSettings.CurFY != Controller.Constants.CompSettings.BegFY)
				{
					Presentation.Services.PopupService.Instance.FieldInvalidMsg(field + " Can't be Configured, Since it is Not the Beginning F.Y.", "Invalid Data !!");
					return false;
				}
			}

			// Same ordering rule as validateForm, parsed as doubles; an unparsable end row counts
			// as 0 and skips the check.
			double endRowVal = double.TryParse(EndRow, out var er) ? er : 0;
			double startRowVal = double.TryParse(StartRow, out var sr) ? sr : 0;
			if (endRowVal != 0 && endRowVal < startRowVal)
			{
				Presentation.Services.PopupService.Instance.FieldInvalidMsg("EndRow Should Be Greater Than Starting Row.", "Invalid Data !!");
				return false;
			}

			try
			{
				bool tagEnabled = Controller.BusyObjects.BusyObj.os.IfMasterSeriesTaggingEnableInMasterType((int)MasterType);
				int userGrpCode = Controller.BusyObjects.BusyObj.ms.GetMasterSeriesGrpCodeForCurUser();
				// A user with a master series group cannot map MASTER_SERIES_GROUP when tagging is
				// enabled for this type; a failure of these lookups lets the check pass.
				if (tagEnabled && userGrpCode != 0 && pickedFieldList.Contains("MASTER_SERIES_GROUP"))
				{
					Presentation.Services.PopupService.Instance.FieldInvalidMsg("MASTER_SERIES_GROUP Can't be Configured, Since it is logged in by a user with master series group tagged.", "Invalid Data !!");
					return false;
				}
			}
			catch { }

			return true;
		}

		public void abortImport()
		{
			// Ignored unless an import is running. On confirmation it clears IsProcessing, which
			// the running processor and the post-run code observe, and sets the message import
			// shows afterwards.
			if (!IsProcessing) return;
			if (Presentation.Services.PopupService.Instance.AskYesNo("Do you want to abort the operation", "Abort confirmation !"))
			{
				IsProcessing = false;
				// Account, item, employee and contact get one abort text; other types get another.
				if (MasterType == MasterConstants.ACC_MAST || MasterType == MasterConstants.ITEM_MAST || MasterType == MasterConstants.EMPLOYEE_MAST || MasterType == MasterConstants.CONTACT_MAST)
					SuccessMessage = "Data Import Terminated";
				else
					SuccessMessage = "Process Aborted by User.";
			}
		}

		// Persist a single audit-log row for this import session.
		// Failures are swallowed — audit logging shouldn't break the import itself.
		private void saveAuditLog(Controller.Services.ImportExcelProcessor.ImportResult result)
		{
			try
			{
				string actionCode;
				string masterName;
				// Unknown master types write no log; the action code and the 3 are passed as
				// given.
				switch (MasterType)
				{
					case MasterConstants.ACC_MAST:  actionCode = "M02-05-01-02-02"; masterName = "Account";  break;
					case MasterConstants.ITEM_MAST:  actionCode = "M02-05-01-02-01"; masterName = "Item";     break;
					case MasterConstants.BROKER_MAST: actionCode = "M02-05-01-02-03"; masterName = "Broker";   break;
					case MasterConstants.AUTHOR_MAST: actionCode = "M02-05-01-02-04"; masterName = "Author";   break;
					case MasterConstants.EMPLOYEE_MAST: actionCode = "M02-05-01-02-05"; masterName = "Employee"; break;
					case MasterConstants.CONTACT_MAST: actionCode = "M02-05-01-02-06"; masterName = "Contact";  break;
					case MasterConstants.BOM_MAST: actionCode = "M02_05_01_02_06"; masterName = "BOM";      break;
					default: return;
				}

				// Summary text, e.g. "Item - Processed:10 Succeeded:8 Failed:2".
				string markInfo = $"{masterName} - Processed:{result.Processed} Succeeded:{result.Succeeded} Failed:{result.Failed}";

				Controller.BusyObjects.BusyObj.os.SaveDataImportExportUserLog(actionCode, "", 3, markInfo);
			}
			catch
			{
				// Audit log failures are non-fatal.
			}
		}

		// Download sample excel
		private void downloadSample(object obj)
		{
			try
			{
				string url;
				string message;
				// Samples are offered only for item and account masters; other types return
				// without a prompt.
				if (MasterType == MasterConstants.ITEM_MAST) // ItemMaster
				{
					// The URL is the Files service base from ApiConfig followed by the sample file
					// path.
					url = CrossCutting.Configuration.ApiConfig.getUrl(CrossCutting.Configuration.ApiServiceType.Files) + "DownExcelFile/Sample_ItemMaster.xlsx";
					message = "Sample for Item Master.Would you like to Download?";
				}
				else if (MasterType == MasterConstants.ACC_MAST) // AccMaster
				{
					url = CrossCutting.Configuration.ApiConfig.getUrl(CrossCutting.Configuration.ApiServiceType.Files) + "DownExcelFile/Sample_AccMaster.xlsx";
					message = "Sample for Account Master.Would you like to Download?";
				}
				else return;

				// With NoInternet set the feature is refused; otherwise, after confirmation,
				// Process.Start hands the URL to the shell.
				if (!Controller.Constants.GlobalVars.NoInternet)
				{
					if (Presentation.Services.PopupService.Instance.AskYesNo(message, "Download Sample!!"))
					{
						System.Diagnostics.Process.Start(url);
					}
				}
				else
				{
					Presentation.Services.PopupService.Instance.ShowError("No Internet", "You have been restricted to use this feature.");
				}
			}
			catch (Exception ex)
			{
				// Errors from building the URL or starting the process are shown with their
				// message.
				Presentation.Services.PopupService.Instance.ShowError("Error", "Error during download: " + ex.Message);
			}
		}
	}
}
