using Presentation.ViewModels;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Presentation.Views
{
	public partial class FrmSelectOrderVch : Page
	{
		private SelectOrderVchViewModel _vm;

	    public FrmSelectOrderVch()
	    {
            InitializeComponent();

		    Services.ThemeManager.Attach(this);
			
		    // View model
			_vm = new SelectOrderVchViewModel();

			DataContext = _vm;

			// Keyboard shortcuts
			PreviewKeyDown += page_PreviewKeyDown;

			// DataGrid events
			Loaded += page_Loaded;
			// A tunnelling handler runs before the DataGrid's own click handling. The checkbox
			// binding is OneWay, so IsSelected is only ever flipped in code.
			GrdPendingOrders.PreviewMouseLeftButtonDown += dataGrid_PreviewMouseLeftButtonDown;
			GrdPendingOrders.MouseDoubleClick += dataGrid_MouseDoubleClick;
			// Item-wise columns start hidden until the view model reports ShowItemWiseColumns.
			setItemWiseColumnsVisibility(Visibility.Collapsed);

			// Property change event
			_vm.PropertyChanged += (s, e) =>
			{
				// DataGrid columns sit outside the visual tree and do not inherit DataContext, so
				// the header is copied here instead of bound.
				if (e.PropertyName == nameof(_vm.VchNoColumnHeader))
					ColVchNo.Header = _vm.VchNoColumnHeader;
		        else if (e.PropertyName == nameof(_vm.ShowItemWiseColumns))
		        {
			        // Set the item-wise column visibility from the ViewModel property.
			        setItemWiseColumnsVisibility(_vm.ShowItemWiseColumns
				        ? Visibility.Visible
				        : Visibility.Collapsed);
		        }
		    };
		}

	    private void setItemWiseColumnsVisibility(Visibility visibility)
	    {
		    // The four secondary item-detail columns: Item Name, Qty, Unit, Amount.
		    ColItemName.Visibility = visibility;
		    ColQty.Visibility      = visibility;
		    ColUnit.Visibility     = visibility;
		    ColAmount.Visibility   = visibility;
	    }

	    // Loading

		void page_Loaded(object sender, RoutedEventArgs e)
		{
			// Deferred so the grid has its rows before the first one is selected. With no rows,
			// only focus is set.
			Dispatcher.BeginInvoke(new Action(() =>
			{
				GrdPendingOrders.Focus();
				if (GrdPendingOrders.Items.Count > 0)
				{
					GrdPendingOrders.SelectedIndex = 0;
					GrdPendingOrders.ScrollIntoView(GrdPendingOrders.Items[0]);
				}
			}), System.Windows.Threading.DispatcherPriority.Input);
		}

		// Handle checkbox column clicks - ONLY checkbox column works
		private void dataGrid_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			// Walk up to the CheckBox or DataGridRow that was clicked
			DependencyObject current = e.OriginalSource as DependencyObject;
			// The walk stops at whichever comes first. Reaching the row means the click was
			// outside the checkbox.
			while (current != null && !(current is DataGridRow) && !(current is CheckBox))
				current = VisualTreeHelper.GetParent(current);

			// If we found a CheckBox directly, handle it
			if (current is CheckBox checkBox)
			{
				if (checkBox.DataContext is PendingOrderViewModel vm)
				{
					// Marking the click handled keeps the DataGrid from also acting on it.
					vm.IsSelected = !vm.IsSelected;
					e.Handled = true;
				}
			}

			// Clicks elsewhere on the row are left to the DataGrid.
		}

		// Double-click = Edit
		private void dataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			if (GrdPendingOrders.SelectedItem is PendingOrderViewModel selectedOrder)
			{
				if (_vm?.ModifyVoucherCommand?.CanExecute(selectedOrder) == true)
				{
					_vm.ModifyVoucherCommand.Execute(selectedOrder);
					e.Handled = true;
				}
			}
		}

		// Keyboard Shortcuts

		private void page_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			// F2 - Proceed
			if (e.Key == Key.F2 && Keyboard.Modifiers == ModifierKeys.None)
			{
				if (_vm?.ProceedCommand?.CanExecute(null) == true)
					_vm.ProceedCommand.Execute(null);
				// F2 and Escape are swallowed even when the command cannot run.
				e.Handled = true;
			}
			// Escape - Cancel
			else if (e.Key == Key.Escape)
			{
				if (_vm?.CancelCommand?.CanExecute(null) == true)
					_vm.CancelCommand.Execute(null);
				e.Handled = true;
			}
			// Spacebar - Toggle Selection
			else if (e.Key == Key.Space)
			{
				if (GrdPendingOrders.SelectedItem is PendingOrderViewModel selectedOrder)
				{
					// Space and Enter stay unhandled when no order is selected, so the DataGrid
					// still gets them.
					selectedOrder.IsSelected = !selectedOrder.IsSelected;
					e.Handled = true;
				}
			}
			// Enter - Edit Voucher
			else if (e.Key == Key.Return)
			{
				if (GrdPendingOrders.SelectedItem is PendingOrderViewModel selectedOrder)
				{
					if (_vm?.ModifyVoucherCommand?.CanExecute(selectedOrder) == true)
					{
						_vm.ModifyVoucherCommand.Execute(selectedOrder);
						e.Handled = true;
					}
				}
			}
		}
	}
}
