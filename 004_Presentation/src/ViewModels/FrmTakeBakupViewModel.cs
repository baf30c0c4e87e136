/*
 * Drives a backup prompt with two mutually exclusive choices, cancel or proceed, and starts with
 * cancel selected. Setting either flag to true clears the other. OkCommand acts on whichever flag
 * is set: cancel raises CloseRequested for the hosting view, and proceed navigates to the backup
 * screen through the shared NavigationService instance.
 */
using Presentation.Commands;
using Presentation.Helpers;
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace Presentation.ViewModels
{
    public class FrmTakeBakupViewModel : ViewModelBase
    {
		private bool _cancelOperation;
		private bool _proceedWithBackup;

		#region collection
		public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }
		#endregion

		#region Properties
		/// <summary>
		/// Only a true value clears the other flag, so the chain stops after one step: setting
		/// CancelOperation true sets ProceedWithBackup false, whose setter does nothing more.
		/// </summary>
		public bool CancelOperation { get { return _cancelOperation; } set { SetProperty(ref _cancelOperation, value); if (value) { ProceedWithBackup = false; } } }
		public bool ProceedWithBackup { get { return _proceedWithBackup; } set { SetProperty(ref _proceedWithBackup, value); if (value) { CancelOperation = false; } } }
		#endregion

		#region Command
		public ICommand OkCommand { get; }
		#endregion

		public event EventHandler CloseRequested;

		#region Constructor
		public FrmTakeBakupViewModel()
		{
			TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
			{
				new TopBarMenuMasterViewModel
				{
					TitleText = "Please Take Backup",
					UsedForListing = false,
					StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
					BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
					SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
					BackCommand = new RelayCommand(backCommandExecute)
				}
			};
			CancelOperation = true;
			ProceedWithBackup = false;
			OkCommand = new RelayCommand(_ => { confirmSelection(); });
		}
		#endregion

		#region Back Command
		/// <summary>
		/// The header's back arrow closes the prompt the same way a cancel confirmation does.
		/// </summary>
		private void backCommandExecute(object obj)
		{
			CloseRequested?.Invoke(this, EventArgs.Empty);
		}
		#endregion

		/// <summary>
		/// Cancel is checked first; if neither flag is true, nothing happens.
		/// </summary>
		private void confirmSelection()
		{
			if (CancelOperation) { CloseRequested?.Invoke(this, EventArgs.Empty); }
			else if (ProceedWithBackup) { Services.NavigationService.Instance.NavigateTo(new Views.frmBackupMaster()); }
		}
	}
}
