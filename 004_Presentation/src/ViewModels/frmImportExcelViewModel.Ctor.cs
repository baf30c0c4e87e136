using System.Collections.ObjectModel;
using Presentation.Commands;
using Presentation.Helpers;

namespace Presentation.ViewModels
{
	// The constructor the parameterless one chains to (this(6)); the first commit lacks it.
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
	}
}
