/*
 * Builds a page around a Mast_BlockViewModel and wires four entry boxes (type, range, name,
 * vouchers) to their lists. Typed or clicked type and range choices are passed into the view
 * model. The name box gets its browse source only when the view model raises NameBrowseChanged,
 * and F2 runs the save command. The view model must exist before the lists are set up, because the
 * type, range and voucher lists read their items from it.
 */
using Presentation.Controls;
using Presentation.Services;
using Presentation.ViewModels;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace Presentation.Views {
    public partial class Mast_Block : Page {
        /// <summary>
        /// Created once in the constructor; every handler below reads this same instance.
        /// </summary>
        private Mast_BlockViewModel _vm;

        /// <summary>
        /// InitializeComponent must run first, because every later line touches named controls. The
        /// default formMode of 1 is passed straight to the view model.
        /// </summary>
        public Mast_Block(int formMode = 1) {
            InitializeComponent();
            ThemeManager.Attach(this);
            ThemeManager.Attach(PopupTypeCard);
            ThemeManager.Attach(PopupRangeCard);
            ThemeManager.Attach(PopupNameCard);
            ThemeManager.Attach(PopupVouchersCard);
            _vm = new Mast_BlockViewModel(formMode);
            DataContext = _vm;

            LstType.Visibility = Visibility.Visible;
            LstType.Items.Clear();
            // MaxElmt is read from the count of _vm.Type once, here, so later changes to that
            // collection's size do not update it.
            TxtType.BoxType = 4; TxtType.MaxChar = 40; TxtType.MaxElmt = _vm.Type.Count;
            LstType.ItemsSource = _vm.Type;
            TxtType.UpdateListBox(LstType); TxtType.ShowListAtStartup = true;
            TxtType.ValidateEntry += TxtType_ValidateEntry;
            TxtType.EntryDone += TxtType_EntryDone;
            // The preview event runs before the list's own click handling, so the clicked item can
            // be read straight away.
            LstType.PreviewMouseLeftButtonDown += LstType_PreviewMouseDown;

            LstRange.Visibility = Visibility.Visible;
            LstRange.Items.Clear();
            TxtRange.BoxType = 4; TxtRange.MaxChar = 40; TxtRange.MaxElmt = 3;
            LstRange.ItemsSource = _vm.Range;
            TxtRange.UpdateListBox(LstRange); TxtRange.ShowListAtStartup = true;
            TxtRange.ValidateEntry += TxtRange_ValidateEntry;
            TxtRange.EntryDone += TxtRange_EntryDone;
            LstRange.PreviewMouseLeftButtonDown += LstRange_PreviewMouseDown;

            LstName.Visibility = Visibility.Visible;
            TxtName.BoxType = 5; TxtName.MaxChar = 40; TxtName.MaxElmt = 100;
            TxtName.ShowListAtStartup = true;
            TxtName.UpdateListBox(LstName);

            // In deactivate mode the vouchers box and list are left unconfigured by this code.
            if (!_vm.IsDeactivateMode) {
                LstVouchers.Visibility = Visibility.Visible;
                LstVouchers.Items.Clear();
                TxtVouchers.BoxType = 4; TxtVouchers.MaxChar = 40; TxtVouchers.MaxElmt = 3;
                LstVouchers.ItemsSource = _vm.Voucher;
                TxtVouchers.UpdateListBox(LstVouchers); TxtVouchers.ShowListAtStartup = true;
            }

            // Subscribed last, so a browse change can only arrive after all boxes are configured.
            _vm.NameBrowseChanged += OnNameBrowseChanged;
            PreviewKeyDown += page_PreviewKeyDown;
        }

        /// <summary>
        /// F2 is only caught with no modifier keys, so Shift+F2 passes through. It is marked
        /// handled even when the command is null or cannot run, so a bare F2 never reaches other
        /// controls.
        /// </summary>
        private void page_PreviewKeyDown(object sender, KeyEventArgs e) {
            if (e.Key == Key.F2 && Keyboard.Modifiers == ModifierKeys.None) {
                if (_vm.SaveBlockCommand?.CanExecute(null) == true) _vm.SaveBlockCommand.Execute(null);
                e.Handled = true;
            }
        }

        /// <summary>
        /// If either value is 0 the call returns early and the previous browse stays in place.
        /// Otherwise a fresh helper is built on each call, and the binding is set again each time.
        /// </summary>
        private void OnNameBrowseChanged(int effectiveMasterType, int h1RecType) {
            if (effectiveMasterType == 0 || h1RecType == 0) return;
            TxtName.RecType = h1RecType;
            TxtName.MasterType = effectiveMasterType;
            var help = new CBrHelp1();
            help.MaxElmt = 100;
            help.ShowAllMasters = true;
            help.RecType = h1RecType;
            TxtName.UpdateBrowse(help, true);
            TxtName.UpdateListBox(LstName);
            // Two-way with PropertyChanged, so each keystroke in the name box updates
            // SelectedName.
            var binding = new System.Windows.Data.Binding("SelectedName") {
                Source = _vm,
                Mode = System.Windows.Data.BindingMode.TwoWay,
                UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged
            };
            TxtName.SetBinding(QuaraNex.TextProperty, binding);
        }

        /// <summary>
        /// Null, empty or blank text is ignored, so the view model keeps its previous selection.
        /// </summary>
        private void PushTypeToVM() { string t = TxtType.Text?.Trim(); if (!string.IsNullOrEmpty(t)) _vm.SelectedType = t; }
        private void PushRangeToVM() { string t = TxtRange.Text?.Trim(); if (!string.IsNullOrEmpty(t)) _vm.SelectedRange = t; }

        private void TxtType_ValidateEntry(object sender, ValidateEntryEventArgs e) => PushTypeToVM();
        private void TxtType_EntryDone(object sender, EventArgs e) {
            PushTypeToVM();
            // Deferred at Input priority so the box finishes its own entry handling first. Focus
            // goes to the range box when IsRangeVisible, else to the name box.
            Dispatcher.BeginInvoke(new System.Action(() => {
                var next = _vm.IsRangeVisible ? (QuaraNex)TxtRange : TxtName;
                next.Focus();
                System.Windows.Input.Keyboard.Focus(next);
            }), System.Windows.Threading.DispatcherPriority.Input);
        }

        private void TxtRange_ValidateEntry(object sender, ValidateEntryEventArgs e) => PushRangeToVM();
        /// <summary>
        /// Unlike the type box, finishing a range entry does not move focus.
        /// </summary>
        private void TxtRange_EntryDone(object sender, EventArgs e) => PushRangeToVM();

        private void LstType_PreviewMouseDown(object sender, MouseButtonEventArgs e) {
            ListBoxItem item = FindClickedListBoxItem(LstType, e);
            // Only text found in _vm.Type is accepted. The assignment is deferred so the list's
            // own click handling completes first.
            if (item != null) { string text = item.Content?.ToString(); if (!string.IsNullOrEmpty(text) && _vm.Type.Contains(text)) Dispatcher.BeginInvoke(new System.Action(() => { _vm.SelectedType = text; }), System.Windows.Threading.DispatcherPriority.Input); }
        }

        private void LstRange_PreviewMouseDown(object sender, MouseButtonEventArgs e) {
            ListBoxItem item = FindClickedListBoxItem(LstRange, e);
            if (item != null) { string text = item.Content?.ToString(); if (!string.IsNullOrEmpty(text) && _vm.Range.Contains(text)) Dispatcher.BeginInvoke(new System.Action(() => { _vm.SelectedRange = text; }), System.Windows.Threading.DispatcherPriority.Input); }
        }

        /// <summary>
        /// Walks up the visual tree from the clicked element. It returns null when the click is not
        /// inside an item, for example on a scrollbar, or when OriginalSource is not a
        /// DependencyObject.
        /// </summary>
        private static ListBoxItem FindClickedListBoxItem(ListBox listBox, MouseButtonEventArgs e) {
            DependencyObject d = e.OriginalSource as DependencyObject;
            while (d != null && !(d is ListBoxItem)) d = VisualTreeHelper.GetParent(d);
            return d as ListBoxItem;
        }

        private void TxtType_GotFocus(object sender, RoutedEventArgs e) { }
        private void TxtType_LostFocus(object sender, RoutedEventArgs e) { }
        private void TxtRange_GotFocus(object sender, RoutedEventArgs e) { }
        private void TxtRange_LostFocus(object sender, RoutedEventArgs e) { }
        private void TxtName_GotFocus(object sender, RoutedEventArgs e) { }
        private void TxtName_LostFocus(object sender, RoutedEventArgs e) { }
        private void TxtVouchers_GotFocus(object sender, RoutedEventArgs e) { }
        private void TxtVouchers_LostFocus(object sender, RoutedEventArgs e) { }
    }
}
