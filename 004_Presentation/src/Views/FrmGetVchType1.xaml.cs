/*
 * Code-behind for a page that shows a list of voucher types in LstVoucherTypes and reports the
 * chosen one. It can be built from a current voucher type code, or, for popup use, from a title,
 * an option list and a callback that receives the chosen index. On load it moves keyboard focus to
 * the list and its selected item. Enter, Escape and double-click run the view model's OK and
 * cancel commands. Dialog callers read DialogResult, Result and GetSelectedVoucherType once the
 * page closes.
 */
using Presentation.Services;
using Presentation.ViewModels;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace Presentation.Views
{
    public partial class FrmGetVchType1 : Page
    {
        public FrmGetVchType1ViewModel _vm;

        public FrmGetVchType1()
        {
            InitializeComponent();
            ThemeManager.Attach(this);
            ThemeManager.Attach(LstVoucherTypes);

            // Same setup as the short overload, with a current voucher type of 0.
            _vm = new FrmGetVchType1ViewModel(0);
            DataContext = _vm;
            Loaded += FrmGetVchType1_Loaded;
        }

        public FrmGetVchType1(short currentVchType)
        {
            InitializeComponent();
            ThemeManager.Attach(this);
            ThemeManager.Attach(LstVoucherTypes);

            _vm = new FrmGetVchType1ViewModel(currentVchType);
            DataContext = _vm;
            Loaded += FrmGetVchType1_Loaded;
        }

        // Constructor for popup use (title, options, onSelectedIndex)
        public FrmGetVchType1(string title, IEnumerable<string> options, Action<int> onSelectedIndex)
        {
            InitializeComponent();
            ThemeManager.Attach(this);
            ThemeManager.Attach(LstVoucherTypes);

            _vm = new FrmGetVchType1ViewModel(title, options);
            // Both DialogResult and SelectedIndex are read before the popup is closed. The
            // callback runs only when the user confirmed and an index was selected, so a cancel or
            // an index of -1 never reaches the caller.
            _vm.RequestClose += (s, e) =>
            {
                bool confirmed = _vm.DialogResult;
                int index = _vm.SelectedIndex;
                PopupService.Instance.Close();
                if (confirmed && index >= 0)
                    onSelectedIndex?.Invoke(index);
            };

            DataContext = _vm;
            Loaded += FrmGetVchType1_Loaded;
        }

        private void FrmGetVchType1_Loaded(object sender, RoutedEventArgs e)
        {
            // Focus is deferred to Loaded priority so the list has its items bound first.
            // ScrollIntoView brings the selected row into view so its ListBoxItem container can
            // exist. ContainerFromItem returns null when no container has been generated, and in
            // that case only the list itself keeps focus.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                LstVoucherTypes.Focus();
                Keyboard.Focus(LstVoucherTypes);
                if (LstVoucherTypes.SelectedItem != null)
                {
                    LstVoucherTypes.ScrollIntoView(LstVoucherTypes.SelectedItem);
                    // Focus the ListBoxItem container of the selection
                    if (LstVoucherTypes.ItemContainerGenerator.ContainerFromItem(LstVoucherTypes.SelectedItem) is ListBoxItem listBoxItem)
                        listBoxItem.Focus();
                }
            }), DispatcherPriority.Loaded);
        }

        // For dialogs: retrieve selected type after ShowDialog()
        public string GetSelectedVoucherType() => _vm?.GetSelectedVoucherType();

        // Dialog outcome
        public bool DialogResult => _vm?.DialogResult ?? false;
        /// <summary>
        /// With no view model, Result falls back to 0 and DialogResult to false.
        /// </summary>
        public short Result => _vm?.Result ?? 0;

        private void Page_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Enter and Escape are marked handled, so the list and other controls never receive
            // them.
            if (e.Key == Key.Return)
            {
                _vm?.OkCommand?.Execute(null);
                e.Handled = true;
            }
            else if (e.Key == Key.Escape)
            {
                _vm?.CancelCommand?.Execute(null);
                e.Handled = true;
            }
        }

        // Double-click confirms the selection
        private void LstVoucherTypes_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // A double-click runs the same OK command as Enter.
            _vm?.OkCommand?.Execute(null);
        }
    }
}
