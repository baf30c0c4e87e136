/*
 * Hosts a settlement settings page that leaves its data work to its view model. The host passes
 * values in through SetVchType, SetSeriesCode and SetData, and reads the result back with GetData.
 * F2 runs the view model's OK command, and the page re-raises the view model's save-completed
 * event as its own OnSaveCompleted. During construction the page sets static MasterFormHelper
 * values, then sets up five account-name boxes that pick from account masters and two boxes that
 * pick from the view model's lists.
 */
using Controller;
using Controller.DTOs;
using Presentation.Controls;
using Presentation.Services;
using Presentation.ViewModels;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using Controller.Constants;
using Key   = System.Windows.Input.Key;
using TextBox = System.Windows.Controls.TextBox;

namespace Presentation.Views
{
	public partial class FrmSettlementConfig : Page
	{
		// MasterFormHelper.AddAccountFormMode codes (MasterFormHelper.OpenAddMasterForm: 1 voucher Alt+M, 2 any grid,
		// 3 voucher grid); the settlement screen adds accounts through the plain add form, as frmTDSHelp's 0 does.
		private static class AccountFormType { public const int SettlementDll = 0; }

		/// <summary>
		/// Created once in the constructor. The four public setters and GetData pass straight
		/// through to it.
		/// </summary>
		private FrmSettlementConfigViewModel viewModel;

		/// <summary>
		/// Raised only through onSaveCompleted, which is hooked to the view model's own
		/// OnSaveCompleted. The null-conditional call means having no subscribers is harmless.
		/// </summary>
		public event Action OnSaveCompleted;

		private void onSaveCompleted() { OnSaveCompleted?.Invoke(); }

		public void SetData(VchConfigDTO vchConfig)
		{
			viewModel.SetData(vchConfig);
		}

		public SettlementConfigDTO GetData()
		{
			 return viewModel.GetData();
		}

		public void SetVchType(int vchType)
		{
			viewModel.SetVchType(vchType);
		}

		public void SetSeriesCode(long seriesCode)
		{
			viewModel.SetSeriesCode(seriesCode);
		}

		public FrmSettlementConfig()
		{
			InitializeComponent();
			ThemeManager.Attach(this);

			viewModel   = new FrmSettlementConfigViewModel();
			DataContext = viewModel;

			// If the command is missing, the ?? false treats it as not executable. e.Handled is
			// set only when the command actually runs, so an F2 press that is refused keeps
			// routing.
			PreviewKeyDown += (s, e) =>
			{
				// F2 - Save and close
				if (e.Key == Key.F2 && (viewModel?.OkCommand?.CanExecute(null) ?? false))
				{
					viewModel.OkCommand.Execute(null);
					e.Handled = true;
				}
			};

			initializeControls();
			viewModel.OnSaveCompleted += onSaveCompleted;

			// The focus call is queued on the dispatcher at Input priority rather than run
			// directly inside Loaded.
			Loaded += (s, e) =>
			{
				Dispatcher.BeginInvoke(new Action(() =>
				{
					TglCashAllow.Focus();
				}), System.Windows.Threading.DispatcherPriority.Input);
			};
		}

		/// <summary>
		/// MasterFormHelper's members are static, so these three values apply to any form opened
		/// through the helper afterwards, not only to this page. They are set before the text boxes
		/// are configured.
		/// </summary>
		private void initializeControls()
		{
			// Set up Account Master form variables
			MasterFormHelper.AddAccountFormMode     = AccountFormType.SettlementDll;
			MasterFormHelper.ShowPopupInVoucherOverlay = null;
			MasterFormHelper.IsPurchaseVoucher      = false;

			// Configure Account Name textboxes with popups
			configureAccountNameTextBox(TxtCashAccName,        LstCashAccName,        "CashAccName");
			configureAccountNameTextBox(TxtCreditCard1AccName, LstCreditCard1AccName, "CreditCard1AccName");
			configureAccountNameTextBox(TxtCreditCard2AccName, LstCreditCard2AccName, "CreditCard2AccName");
			configureAccountNameTextBox(TxtCreditCard3AccName, LstCreditCard3AccName, "CreditCard3AccName");
			configureAccountNameTextBox(TxtChequeAccName,      LstChequeAccName,      "ChequeAccName");

			// The default mode and print format boxes pick from the view model's lists
			configureListTextBox(TxtDefaultSettlementMode, LstDefaultSettlementMode, viewModel.DefaultSettlementModes);
			configureListTextBox(TxtPrintFormat,           LstPrintFormat,           viewModel.PrintFormatList);
		}

		/// <summary>
		/// ItemsSource is filled before UpdateListBox hands the list to the box, so the
		/// ListBox-type box picks from the view model's items.
		/// </summary>
		private void configureListTextBox(QuaraNex textBox, ListBox listBox, System.Collections.IEnumerable items)
		{
			listBox.Visibility = Visibility.Visible;
			listBox.ItemsSource = items;
			textBox.BoxType = Presentation.Controls.QuaraNex.InputBoxType.ListBox;
			textBox.UpdateListBox(listBox);
			textBox.ShowListAtStartup = true;
		}

		/// <summary>
		/// Sets the box to pick from account masters (ACC_MAST, record type 1, up to 100 entries),
		/// attaches a matching CBrHelp1 browse helper and its list, and binds the box's text to the
		/// named view model property.
		/// </summary>
		private void configureAccountNameTextBox(QuaraNex textBox, ListBox listBox, string bindingPropertyName)
		{
			// Configure ListBox
			listBox.Visibility = Visibility.Visible;

			// Configure QuaraNex
			textBox.BoxType           = Presentation.Controls.QuaraNex.InputBoxType.Masters;
			textBox.MaxChar           = 40;
			textBox.MaxElmt           = 100;
			textBox.ShowListAtStartup = true;
			textBox.RecType           = 1;
			textBox.MasterType        = MasterConstants.ACC_MAST;

			// Configure Help
			CBrHelp1 help = new CBrHelp1();
			help.MaxElmt       = 100;
			help.ShowAllMasters = false;
			help.RecType       = 1;

			// Update QuaraNex properties
			textBox.UpdateBrowse(help, false);
			textBox.UpdateListBox(listBox);
			// The path is a plain string, so a misspelled property name causes no compile error.
			// TwoWay with the PropertyChanged trigger writes each change straight back to the view
			// model.
			Binding binding = new Binding(bindingPropertyName)
			{
				Source = viewModel,
				Mode   = BindingMode.TwoWay,
				UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
			};
			textBox.SetBinding(QuaraNex.TextProperty, binding);
		}

		// ── Focus event handlers ─────────────────────────────────────────────

		private void TxtCashAccName_GotFocus(object sender, RoutedEventArgs e)
		{
		}

		private void TxtCashAccName_LostFocus(object sender, RoutedEventArgs e)
		{
		}

		private void TxtCreditCard1AccName_GotFocus(object sender, RoutedEventArgs e)
		{
		}

		private void TxtCreditCard1AccName_LostFocus(object sender, RoutedEventArgs e)
		{
		}

		private void TxtCreditCard2AccName_GotFocus(object sender, RoutedEventArgs e)
		{
		}

		private void TxtCreditCard2AccName_LostFocus(object sender, RoutedEventArgs e)
		{
		}

		private void TxtCreditCard3AccName_GotFocus(object sender, RoutedEventArgs e)
		{
		}

		private void TxtCreditCard3AccName_LostFocus(object sender, RoutedEventArgs e)
		{
		}
		private void TxtChequeAccName_GotFocus(object sender, RoutedEventArgs e)
		{
		}

		private void TxtChequeAccName_LostFocus(object sender, RoutedEventArgs e)
		{
		}

		private void TxtDefaultSettlementMode_GotFocus(object sender, RoutedEventArgs e)
		{
		}

		private void TxtDefaultSettlementMode_LostFocus(object sender, RoutedEventArgs e)
		{
		}
	}
}
