using System.Collections.ObjectModel;
using Presentation.Commands;
using Presentation.Helpers;

namespace Presentation.ViewModels
{
	// The constructor the parameterless one chains to (this(6)).
	public partial class frmImportExcelViewModel
	{
		/// <summary>
		/// Import masters of <paramref name="masterType"/> (6 items, 2 accounts, ...) from Excel
		/// or a Google Sheet: builds the lists, opens the engine's field catalog, restores the
		/// saved configuration and sets the visibility of the type-dependent inputs.
		/// </summary>
		public frmImportExcelViewModel(short masterType)
		{
			_loading = true;
			MasterType = masterType;
			TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
			{
				new TopBarMenuMasterViewModel()
				{
					TitleText = "Import Masters from Excel",
					UsedForListing = false,
					StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
					BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
					SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
					BackCommand = new RelayCommand(backCommandExecute)
				}
			};
			ImportCommand = new RelayCommand(import);
			DownloadSampleCommand = new RelayCommand(downloadSample);
			AddFieldCommand = new RelayCommand(addField);
			RemoveFieldCommand = new RelayCommand(removeField);

			Controller.BusyObjects.BusyObj.initCom(ref _cPRScripts, "BM2L.CPRScripts");
			initializeCollections();
			loadFieldCatalogFromCom();
			IsExcelSelected = true;
			loadConfigFromDb();
			_loading = false;

			updateVisibilityBasedOnImportFrom();
			applyBusyOnlineMode();
			refreshDefaultFieldVisibility();
		}

		public System.Windows.Input.ICommand AddFieldCommand { get; }
		public System.Windows.Input.ICommand RemoveFieldCommand { get; }

		/// <summary>
		/// Maps the field in the Field box to the column in the Excel Column box: both leave their lists (each is
		/// mapped once), the boxes clear and the default inputs the mapping supplies hide.
		/// </summary>
		public void addField(object obj)
		{
			string field = resolveItemFieldCanonical(SelectedItemField), col = resolveExcelFieldCanonical(ExcelField);
			if (field.Length == 0 || col.Length == 0) return;
			PickedFields.Add(new PickedFieldItem { PickedField = field, Col = col });
			ItemFieldsOptions.Remove(field);
			ExcelFieldOptions.Remove(col);
			SelectedItemField = ExcelField = null;
			refreshDefaultFieldVisibility();
		}

		/// <summary>Takes a mapping (the picked row) off again: its field and column return to the lists.</summary>
		public void removeField(object obj)
		{
			if (!(obj is PickedFieldItem item) || !PickedFields.Remove(item)) return;
			ItemFieldsOptions.Add(item.PickedField);
			ExcelFieldOptions.Add(item.Col);
			refreshDefaultFieldVisibility();
		}
	}
}
