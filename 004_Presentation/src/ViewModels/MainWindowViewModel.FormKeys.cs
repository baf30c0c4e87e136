/*
 * Builds permission-filtered pickers for the settings, data import and query screens, and routes
 * key presses from the active form to its save, delete, copy, browse and print actions. It also
 * guards locking and user switching, and opens shortcut help that matches the current page. Each
 * picker filters a fixed option list through MenuService. It shows nothing when no option
 * survives, and otherwise passes the names and an index callback to a popup. Key handling tries
 * the global handler first, then rules chosen by the form's FormTag, then a plain F2 save.
 */
using Presentation.Views;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Presentation.ViewModels
{
	public partial class MainWindowViewModel : INotifyPropertyChanged
	{
		#region Actions - Import Export
		private void openSettingPicker()
		{

			// Each tuple holds a caption, the action to run, a menu key and a menu item type, and
			// the list order is the order shown in the picker.
			var options = new List<(string Name, Action Open, string MenuKey, int MenuItemType)>
				{
					("Regional Settings", openCompConfigGeneral, "M11-02-01", 21),

					("General", openGeneralSettings, "M11-02-02", 22),
					("Accounts", openFrmCompConfigAccounts, "M11-02-03", 23),
					("Inventory", openFrmCompConfigInv, "M11-02-04", 24),
					("GST / VAT", openVatGstConfigPage, "M11-02-05", 25),
					(Controller.Constants.CompSettings.TDSCaption, openCompConfigTDS, "M11-02-06", 26),
					("Enterprise", openFrmCompConfigEnterpriseFeatures, "M11-02-07", 27),
					("Series Configuration", openVoucherSeriesConfig, "M11-03-01", 31),
					("Master Configuration", openMastConfigPage, "M11-04", 40),
					("Printer Configuration", openHardwareConfigPage, "M11-05", 41),
					("Email Configuration", openEmailConfig, "M11-06", 42),
					("WA / SMS Configuration", openfrmConfigSMS, "M11-07", 43),
					("Warning Configuration", openWarningConfiguration, "M11-09", 45)
				};

			var menu = new Presentation.Authorization.MenuService();
			// The feature gate applies only to the TDS entry: with the gate off, that row is
			// dropped even when showNode allows it, while every other row depends on showNode
			// alone.
			var visible = options
				.Where(o => menu.showNode(o.MenuKey, Domain.Enums.EntityType.SETTINGS_MENU, o.MenuItemType))
				.Where(o => o.MenuKey != "M11-02-06" || Controller.Constants.FeatureGate.IsEnabled("BMG_TDS_TCS_SUMMARY"))
				.ToList();

			// When every entry is filtered out, nothing opens and no message is shown.
			if (visible.Count == 0)
				return;

			// The callback indexes the filtered list, not the full one. If only General and
			// Inventory survive, index 1 opens Inventory, so the names and actions stay aligned
			// because both come from the same list.
			var picker = new Presentation.Views.FrmGetVchType1(
				"Select Setting",
				visible.Select(o => o.Name),
				idx => visible[idx].Open()
			);

			Services.PopupService.Instance.Show(picker);
		}
		private void openDataExportImportPicker()
		{

			// Unlike the settings picker, these entries navigate in the main frame instead of
			// opening their own setting pages, and the permission check passes no menu item type.
			var options = new List<(string Name, Action Open, string MenuKey)>
				{
					("Items",    () => navigationService.NavigateTo(new Presentation.Views.frmImportExcel(6)), "M10-11-01-01"),
					("Accounts", () => navigationService.NavigateTo(new Presentation.Views.frmImportExcel(2)), "M10-11-01-02"),
					("Vouchers", () => navigationService.NavigateTo(new Presentation.Views.FrmImportInvVch()) , "M10-11-01-04")
				};

			var menu = new Presentation.Authorization.MenuService();
			var visible = options
				.Where(o => menu.showNode(o.MenuKey, Domain.Enums.EntityType.MENU))
				.ToList();

			if (visible.Count == 0)
				return;

			var picker = new Presentation.Views.FrmGetVchType1(
				"Data Import",
				visible.Select(o => o.Name),
				idx => visible[idx].Open()
			);

			Services.PopupService.Instance.Show(picker);
		}
		private void openQuerySystemPicker()
		{
			var options = new List<(string Name, Action Open, string MenuKey)>
			{
				("Search Party", openFrmSearchParty, "M09-17-01"),
				("Query on Masters", openFrmQueryMaster, "M09-17-02")
			};

			var menu = new Presentation.Authorization.MenuService();
			// The parent query node is checked first, and if it is hidden, no child entry is
			// considered.
			if (!menu.showNode("M09-17", Domain.Enums.EntityType.MENU))
				return;
			var visible = options
				.Where(o => menu.showNode(o.MenuKey, Domain.Enums.EntityType.MENU))
				.ToList();

			if (visible.Count == 0)
				return;

			var picker = new Presentation.Views.FrmGetVchType1(
				"Select Query System",
				visible.Select(o => o.Name),
				idx => visible[idx].Open()
			);

			Services.PopupService.Instance.Show(picker);
		}

		#endregion

		#region EventsHandler & Logic for handling global Events
		#region KeyPresses
		/// <summary>
		/// Returns true when the key was consumed. When the global handler takes the key, the form
		/// handler is never touched, and a null form handler only gets that global pass.
		/// </summary>
		public bool formKeyDownHandler(Key key, ModifierKeys modifiers, Services.IKeyHandler keyHandler)
		{
			// 1) First: main‐window‐level keys (e.g. F11/F12/ESC can be handled globally)
			if (globalKeyDownHandler(key, modifiers, keyHandler))
				return true;

			if (keyHandler is null)
				return false;

			// Navigation keys leave KeyPressed unchanged, while every other key marks the form as
			// having received input.
			switch (key)
			{
				case Key.Up:
				case Key.Down:
				// these two + navigation keys will be set in the case statement below..
				case Key.PageUp:
				case Key.PageDown:
				case Key.Home:
				case Key.End:
				case Key.Enter:
				case Key.Escape:
					// these are considered navigation keys and not key press...so don't activate it
					break;
				default:
					keyHandler.KeyPressed = true;
					break;
			}

			bool alt = (modifiers & ModifierKeys.Alt) != 0;
			bool ctrl = (modifiers & ModifierKeys.Control) != 0;
			bool shift = (modifiers & ModifierKeys.Shift) != 0;

			// MASTER and VOUCHER forms share record shortcuts, but only while FormState is
			// REGULAR. In any other state they fall through to the generic F2 save below.
			if (keyHandler.FormTag == "MASTER" || keyHandler.FormTag == "VOUCHER")
			{//We want basic Save, Delete functionality Globally In all Master and Voucher Data Entry Screens, Instead of Making individual code to handle it
			 //For this add 1 virutal property FormTag in each Screen where you want it.

				if (keyHandler.FormState == Controller.GenObjects.FormState.REGULAR)
				{
					// This needs exactly no modifiers, so Shift+F2 or Ctrl+F8 skip these
					// shortcuts.
					if (modifiers == ModifierKeys.None)
					{
						switch (key)
						{
							// Delete runs only in browse mode, whereas F2 below saves in any input
							// mode.
							case Key.F8 when keyHandler.InputMode == Controller.GenObjects.InputMode.BROWSE:
								keyHandler.deleteRec();
								return true;

							case Key.F2:
								keyHandler.saveRec();
								return true;

							case Key.F12 when keyHandler.AllowCopyRec:
								keyHandler.copyRec();
								return true;

							// PageUp and PageDown move between records only in browse mode and
							// when the form allows it. If either condition fails, the key is not
							// consumed here.
							case Key.PageUp when keyHandler.InputMode == Controller.GenObjects.InputMode.BROWSE && keyHandler.AllowPrevRec:
								keyHandler.prevRec();
								return true;

							case Key.PageDown when keyHandler.InputMode == Controller.GenObjects.InputMode.BROWSE && keyHandler.AllowNextRec:
								keyHandler.nextRec();
								return true;
						}
					}
					else if ((alt || ctrl) && !shift)
					{
						// Print
						if (key == Key.P
							&& keyHandler.FormTag == "VOUCHER"
							&& keyHandler.InputMode == Controller.GenObjects.InputMode.BROWSE
							&& keyHandler.AllowPrintRec)
						{
							// Alt or Ctrl (or both) with P, without Shift, prints a VOUCHER form
							// in browse mode. MASTER forms never print through this path.
							keyHandler.printRec();
							return true;
						}
					}
				}
			}
			else if (keyHandler.FormTag == "FULLFORMWITHDELETE")
			{
				// Group Attribute Update etc - prev/next browse + F8 delete when in browse mode
				if (modifiers == ModifierKeys.None)
				{
					// FULLFORMWITHDELETE forms get browse and delete without any FormState check,
					// but they have no copy or print.
					switch (key)
					{
						case Key.PageUp when keyHandler.InputMode == Controller.GenObjects.InputMode.BROWSE && keyHandler.AllowPrevRec:
							keyHandler.prevRec();
							return true;
						case Key.PageDown when keyHandler.InputMode == Controller.GenObjects.InputMode.BROWSE && keyHandler.AllowNextRec:
							keyHandler.nextRec();
							return true;
						case Key.F8 when keyHandler.InputMode == Controller.GenObjects.InputMode.BROWSE:
							keyHandler.deleteRec();
							return true;
					}
				}
			}

			// Save on any form with F2
			if (modifiers == ModifierKeys.None && key == Key.F2)
			{
				// F2 saves on any form with a key handler, including MASTER and VOUCHER forms
				// outside the REGULAR state.
				keyHandler.saveRec();
				return true;
			}

			// Returning false leaves the key to the caller's own handling.
			return false;
		}
		#endregion
		#endregion
		#region Security Related Tasks
		/// <summary>
		/// Does nothing until a user session exists.
		/// </summary>
		private void lockBusy()
		{ 
			if(!Domain.Users.Core.UserSession.isInitialized)
				return;
			var userContext = Domain.Users.Core.UserSession.userContext;
			var profile = userContext.profile;

			var isLogInDetailsRequired = profile.loginDetRequired;
			var isSuperUser = profile.isSuperUser;

			// Locking is allowed when login details are required or the user is not a super user.
			// A super user without required login details gets an error instead.
			if(isLogInDetailsRequired || !isSuperUser)
				navigationService.NavigateTo(new Presentation.Views.frmLockBusy(false));
			else
				Services.PopupService.Instance.ShowError("Can't Lock !!","You are not allowed to Lock as 'User Authentication' has been disabled.");
		}
		/// <summary>
		/// Blocking sync and exclusive operations are checked before any user lookup, and either
		/// one cancels the switch silently.
		/// </summary>
		private void switchLoginUser()
		{
			if (TopBarViewModel.isBusyMagicSyncBlocking())
				return;

			if (TopBarViewModel.exclusiveOperationInProgress())
				return;


			var repo = new Controller.Authorization.AuthServices.UserService();
			if(!repo.isAuthEnabledInCompany())
			{
				Services.PopupService.Instance.ShowWarning("User Error", "Kindly enable authentication in your company in order to switch user");
				return;
			}
			// At least two users from getUserList(true, false) are needed, since the current one
			// alone leaves no one to switch to.
			if (repo.getUserList(true, false).Count < 2)
			{
				Services.PopupService.Instance.ShowWarning("User Error", "You do not have another user to switch to");
				return;
			}

			// The same lock form opens with true here and with false in lockBusy, so one form
			// serves both switching and locking.
			Presentation.Services.NavigationService.Instance.NavigateTo(new Presentation.Views.frmLockBusy(true));
		}
		#endregion
		#region Actions - Miscellaneous
		private void addNewMasterAny()
		{

		}
		#endregion
		#region Show Form Shortcut
		/// <summary>
		/// Uses MASTER shortcuts when FormTag is MASTER, account-voucher shortcuts for the two
		/// account voucher pages, and voucher shortcuts otherwise. Voucher shortcuts and an empty
		/// title also apply when no page is shown.
		/// </summary>
		private void showHelp()
		{
			// Default to voucher shortcuts
			var shortcuts = FrmHelpShortcutViewModel.GetVoucherShortcuts();
			string title = "";

			// Determine current form type and get appropriate shortcuts
			if (navigationService?.CurrentContent is Page currentPage)
			{
				if (currentPage.DataContext is Services.IKeyHandler keyHandler)
				{
					// Check if it's a master form (all master forms use FormTag="MASTER")
					if (keyHandler.FormTag == "MASTER")
					{
						shortcuts = FrmHelpShortcutViewModel.GetMasterShortcuts();
					}
			// Check if it's account voucher form
			// (CreateAccVchSingleEntry / CreateAccVchDoubleEntry use runtime styling,
			// so their FormTag stays "VOUCHER" — they need the account-voucher keymap.)
			else if (currentPage is Presentation.Views.CreateAccVchSingleEntry
				|| currentPage is Presentation.Views.CreateAccVchDoubleEntry)
			{
				shortcuts = FrmHelpShortcutViewModel.GetAccountVoucherShortcuts();
			}
			// Otherwise it's an inventory voucher form (default)
			else
			{
				shortcuts = FrmHelpShortcutViewModel.GetVoucherShortcuts();
			}
				}

				// Use the page's Title as the window title
				title = currentPage.Title ?? "";
			}

			var helpDialog = new Views.FrmHelpShortcut(title, shortcuts);
			Services.PopupService.Instance.Show(helpDialog);
		}
		#endregion
	}
	/// <summary>
	/// This is a plain data holder with no behaviour. ParamStockList stays null until it is
	/// assigned.
	/// </summary>
	public class MultiParamStockResult
	{
		public List<Controller.DTOs.ParamStockDetails> ParamStockList { get; set; }
		public double MainQty { get; set; }
		public double AltQty { get; set; }
		public double Amount { get; set; }
		public double ListAmount { get; set; }
		public double ConFactor { get; set; }
		public bool Changed { get; set; }
		public bool QtyMismatch { get; set; }
		public bool AltQtyMismatch { get; set; }
	}
}
