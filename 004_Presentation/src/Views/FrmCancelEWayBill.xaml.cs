using Domain;
using Presentation.Controls;
using Presentation.Services;
using Presentation.ViewModels;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Presentation.Views
{
	public partial class FrmCancelEWayBill : Page
	{
		private readonly FrmCancelEWayBillViewModel vm;

		public FrmCancelEWayBill()
		{
			InitializeComponent();
			ThemeManager.Attach(this);
			ThemeManager.Attach(PopupReasonCard);

			vm = new FrmCancelEWayBillViewModel();
			DataContext = vm;

			InitializeControls();

			PreviewKeyDown += Page_PreviewKeyDown;
			Loaded += FrmCancelEWayBill_Loaded;
			// Focus is queued on the dispatcher at Input priority instead of being set here, so it
			// runs on the UI thread after pending input is processed.
			vm.SearchCompleted += (s, found) =>
			{
				Dispatcher.BeginInvoke(new Action(() =>
				{
					// found = true  → search succeeded → move to Reason
					// found = false → search failed    → stay on EWayBillNo
					if (found)
					{
						txtReason.Focus();
					}
					else
					{
						txtEWayBillNo.Focus();
					}
				}), System.Windows.Threading.DispatcherPriority.Input);
			};
		}

		private void FrmCancelEWayBill_Loaded(object sender, RoutedEventArgs e)
		{
			// Focus the EWayBillNo as soon as the page is visible.
			Dispatcher.BeginInvoke(new Action(() => { txtEWayBillNo.Focus(); }),
			                       System.Windows.Threading.DispatcherPriority.Input);
		}

		private void InitializeControls()
		{
			// EWayBill No
			txtEWayBillNo.BoxType = QuaraNex.BoxTypes.Text;
			txtEWayBillNo.MaxChar = 20;

			// Remarks — any text
			txtRemarks.BoxType = QuaraNex.BoxTypes.Text;
			txtRemarks.MaxChar = 40;

			// Reason — dropdown, auto-show popup on focus
			txtReason.BoxType         = QuaraNex.BoxTypes.LISTBOX;
			txtReason.MaxChar         = 40;
			txtReason.MaxElmt         = 4;
			txtReason.ShowListAtStartup = true;

			foreach (var item in vm.ReasonList)
				LstReason.Items.Add(item);

			// LstReason is filled from vm.ReasonList once, at construction, before it is handed to
			// txtReason.
			txtReason.UpdateListBox(LstReason);
		}

		private void TxtReason_GotFocus(object sender, RoutedEventArgs e)
		{
			PopupReason.IsOpen = true;
		}

		private void TxtReason_LostFocus(object sender, RoutedEventArgs e)
		{
			// Deferred to Background priority so focus has settled. If focus moved into LstReason,
			// the popup stays open so a reason can still be picked.
			Dispatcher.BeginInvoke(new Action(() =>
			{
				if (!LstReason.IsKeyboardFocusWithin)
					PopupReason.IsOpen = false;
			}), System.Windows.Threading.DispatcherPriority.Background);
		}

		private void Page_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			// While the view model is processing, none of the shortcuts below run and the key is
			// left unhandled.
			var processing = vm != null && vm.IsProcessing;

			// ESC — close popup first, then back navigation
			if (e.Key == Key.Escape && !processing)
			{
				if (PopupReason.IsOpen)
					PopupReason.IsOpen = false;
				else if (Services.NavigationService.Instance.CanGoBack)
					Services.NavigationService.Instance.GoBack();
				// Escape is swallowed even when there is no popup to close and no page to go back
				// to.
				e.Handled = true;
				return;
			}

			// Enter key — fires Search when focus is anywhere inside the
			// EWayBillNo QuaraNex control.
			if (e.Key == Key.Return && !processing
			    && txtEWayBillNo.IsKeyboardFocusWithin)
			{
				executeIfPossible(vm?.SearchCommand);
				e.Handled = true;
				return;
			}

			// F2 — Search
			if (e.Key == Key.F2 && Keyboard.Modifiers == ModifierKeys.None && !processing)
			{
				executeIfPossible(vm?.SearchCommand);
				e.Handled = true;
				return;
			}

		    // F4 — Cancel E-Way Bill (only when popup is closed)
			if (e.Key == Key.F4 && Keyboard.Modifiers == ModifierKeys.None
			                    && !processing && !PopupReason.IsOpen)
			{
				executeIfPossible(vm?.CancelEWayBillCommand);
				e.Handled = true;
			}
		}

		/// <summary>
		/// Runs the command only when it exists and CanExecute(null) is true. The callers mark the
		/// key handled either way.
		/// </summary>
		private static void executeIfPossible(System.Windows.Input.ICommand command)
		{
			if (command != null && command.CanExecute(null))
				command.Execute(null);
		}
	}
}
