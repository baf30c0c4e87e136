/*
 * Code-behind for a WPF page that edits up to five stock parameters, each with a type dropdown and
 * a predefined-values box built from QuaraNex controls paired with ListBoxes and popups. The
 * constructor creates the view model with the requested count and popup mode and makes it the
 * DataContext. It then wires each box to its list and subscribes to the view model's five
 * filter-value collections. Keys are handled both at page level (F2, ESC, Alt+M, F8) and on each
 * predefined-values box and list (Alt+M, F8). Both routes find the target parameter from keyboard
 * focus or an open popup before calling the view model.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Presentation.Controls;
using Presentation.Services;
using Presentation.ViewModels;

namespace Presentation.Views
{
    public partial class Config_StockParam : Page
    {

        /// <summary>
        /// Default is 5, the same as the constructor default. WPF calls OnParameterCountChanged
        /// only when the value really changes, so assigning 5 to a fresh page never reaches the
        /// view model.
        /// </summary>
        public static readonly DependencyProperty ParameterCountProperty =
            DependencyProperty.Register(nameof(ParameterCount), typeof(int), typeof(Config_StockParam),
                new PropertyMetadata(5, OnParameterCountChanged));

        /// <summary>
        /// parameterCount goes straight to the view model here without the 1..5 clamp that the
        /// ParameterCount property applies. isPopupMode is passed through untouched.
        /// </summary>
        public Config_StockParam(int parameterCount = 5, bool isPopupMode = false)
        {
            InitializeComponent();
            
            // Attach theme manager to page and popup cards for real-time theme updates
            ThemeManager.Attach(this);
            ThemeManager.Attach(PopupType1Card);
            ThemeManager.Attach(LstType1);
            ThemeManager.Attach(PopupType2Card);
            ThemeManager.Attach(LstType2);
            ThemeManager.Attach(PopupType3Card);
            ThemeManager.Attach(LstType3);
            ThemeManager.Attach(PopupType4Card);
            ThemeManager.Attach(LstType4);
            ThemeManager.Attach(PopupType5Card);
            ThemeManager.Attach(LstType5);
            ThemeManager.Attach(PopupPredefinedValues1Card);
            ThemeManager.Attach(LstPredefinedValues1);
            ThemeManager.Attach(PopupPredefinedValues2Card);
            ThemeManager.Attach(LstPredefinedValues2);
            ThemeManager.Attach(PopupPredefinedValues3Card);
            ThemeManager.Attach(LstPredefinedValues3);
            ThemeManager.Attach(PopupPredefinedValues4Card);
            ThemeManager.Attach(LstPredefinedValues4);
            ThemeManager.Attach(PopupPredefinedValues5Card);
            ThemeManager.Attach(LstPredefinedValues5);
            
            // DataContext must be set before InitializePredefinedValuesControls, because that
            // method reads Vm. If the order were swapped, Vm would be null and none of the
            // collection subscriptions would be made.
            var viewModel = new Config_StockParamViewModel(parameterCount, isPopupMode);
            DataContext = viewModel;
            
            // Initialize predefined values controls
            InitializePredefinedValuesControls();

            // Registered on the page, so this preview handler runs before the per-box handlers
            // added in InitializePredefinedValuesControls for keys routed through the page.
            PreviewKeyDown += new KeyEventHandler(Page_PreviewKeyDown);
            Loaded += Config_StockParam_Loaded;
        }
        
        /// <summary>
        /// Runs once the page is loaded, but focus is still deferred to the dispatcher at Input
        /// priority. That lets pending binding and layout work finish before Parameter 1 takes
        /// keyboard focus.
        /// </summary>
        private void Config_StockParam_Loaded(object sender, RoutedEventArgs e)
        {
            // Focus Parameter 1 as soon as form is loaded (after bindings applied)
            Dispatcher.BeginInvoke(new Action(() => {
                TxtParameter1.Focus();
                // Keyboard.Focus is called in addition to Focus() so that keyboard focus, not only
                // logical focus, lands on the first parameter box.
                Keyboard.Focus(TxtParameter1);
            }), System.Windows.Threading.DispatcherPriority.Input);
        }
        
        /// <summary>
        /// Every predefined-values box and its ListBox share one PreviewKeyDown handler. That
        /// handler resolves which parameter is meant from focus or open popups, not from the
        /// sender.
        /// </summary>
        private void InitializePredefinedValuesControls()
        {

            // Attach KeyDown handlers to TextBoxes and ListBoxes for popup handling
            TxtPredefinedValues1.PreviewKeyDown += PredefinedValuesList_PreviewKeyDown;
            TxtPredefinedValues2.PreviewKeyDown += PredefinedValuesList_PreviewKeyDown;
            TxtPredefinedValues3.PreviewKeyDown += PredefinedValuesList_PreviewKeyDown;
            TxtPredefinedValues4.PreviewKeyDown += PredefinedValuesList_PreviewKeyDown;
            TxtPredefinedValues5.PreviewKeyDown += PredefinedValuesList_PreviewKeyDown;
            
            LstPredefinedValues1.PreviewKeyDown += PredefinedValuesList_PreviewKeyDown;
            LstPredefinedValues2.PreviewKeyDown += PredefinedValuesList_PreviewKeyDown;
            LstPredefinedValues3.PreviewKeyDown += PredefinedValuesList_PreviewKeyDown;
            LstPredefinedValues4.PreviewKeyDown += PredefinedValuesList_PreviewKeyDown;
            LstPredefinedValues5.PreviewKeyDown += PredefinedValuesList_PreviewKeyDown;


            // Box 1 receives the same property values and call order as boxes 2 to 5 and the type
            // dropdowns. UpdateListBox pairs the QuaraNex box with its ListBox.
            TxtPredefinedValues1.BoxType = 4;
            TxtPredefinedValues1.MaxChar = 50;
            TxtPredefinedValues1.MaxElmt = 3;
            TxtPredefinedValues1.UpdateListBox(LstPredefinedValues1);
            TxtPredefinedValues1.ShowListAtStartup = true;
            
            // Connect predefined values ListBox to collection
            if (Vm != null)
            {
                // On the first change of the collection, ItemsSource is still null, so the list's
                // Items are cleared and the collection becomes ItemsSource. WPF throws if
                // ItemsSource is set while Items still has entries. Later changes only reset the
                // box's filter cache, because ItemsSource already tracks the collection.
                Vm.Parameter1FilterValues.CollectionChanged += (s, e) => {
                    if (LstPredefinedValues1.ItemsSource == null)
                    {
                        LstPredefinedValues1.Items.Clear();
                        LstPredefinedValues1.ItemsSource = Vm.Parameter1FilterValues;
                    }
                    TxtPredefinedValues1.ResetFilterCache();
                };
            }

            TxtPredefinedValues2.BoxType = 4;
            TxtPredefinedValues2.MaxChar = 50;
            TxtPredefinedValues2.MaxElmt = 3;
            TxtPredefinedValues2.UpdateListBox(LstPredefinedValues2);
            TxtPredefinedValues2.ShowListAtStartup = true;

            TxtPredefinedValues3.BoxType = 4;
            TxtPredefinedValues3.MaxChar = 50;
            TxtPredefinedValues3.MaxElmt = 3;
            TxtPredefinedValues3.UpdateListBox(LstPredefinedValues3);
            TxtPredefinedValues3.ShowListAtStartup = true;

            TxtPredefinedValues4.BoxType = 4;
            TxtPredefinedValues4.MaxChar = 50;
            TxtPredefinedValues4.MaxElmt = 3;
            TxtPredefinedValues4.UpdateListBox(LstPredefinedValues4);
            TxtPredefinedValues4.ShowListAtStartup = true;

            TxtPredefinedValues5.BoxType = 4;
            TxtPredefinedValues5.MaxChar = 50;
            TxtPredefinedValues5.MaxElmt = 3;
            TxtPredefinedValues5.UpdateListBox(LstPredefinedValues5);
            TxtPredefinedValues5.ShowListAtStartup = true;
            
            // Connect all predefined values ListBoxes to their collections
            if (Vm != null)
            {
                // Same lazy binding as parameter 1: the first change attaches
                // Parameter2FilterValues, and every change clears the filter cache.
                Vm.Parameter2FilterValues.CollectionChanged += (s, e) => {
                    if (LstPredefinedValues2.ItemsSource == null)
                    {
                        LstPredefinedValues2.Items.Clear();
                        LstPredefinedValues2.ItemsSource = Vm.Parameter2FilterValues;
                    }
                    TxtPredefinedValues2.ResetFilterCache();
                };
                
                // Parameter 3 follows the same lazy-bind-then-reset pattern.
                Vm.Parameter3FilterValues.CollectionChanged += (s, e) => {
                    if (LstPredefinedValues3.ItemsSource == null)
                    {
                        LstPredefinedValues3.Items.Clear();
                        LstPredefinedValues3.ItemsSource = Vm.Parameter3FilterValues;
                    }
                    TxtPredefinedValues3.ResetFilterCache();
                };
                
                // Parameter 4 follows the same lazy-bind-then-reset pattern.
                Vm.Parameter4FilterValues.CollectionChanged += (s, e) => {
                    if (LstPredefinedValues4.ItemsSource == null)
                    {
                        LstPredefinedValues4.Items.Clear();
                        LstPredefinedValues4.ItemsSource = Vm.Parameter4FilterValues;
                    }
                    TxtPredefinedValues4.ResetFilterCache();
                };
                
                // Parameter 5 follows the same lazy-bind-then-reset pattern.
                Vm.Parameter5FilterValues.CollectionChanged += (s, e) => {
                    if (LstPredefinedValues5.ItemsSource == null)
                    {
                        LstPredefinedValues5.Items.Clear();
                        LstPredefinedValues5.ItemsSource = Vm.Parameter5FilterValues;
                    }
                    TxtPredefinedValues5.ResetFilterCache();
                };
            }
            
            // Initialize Type dropdown controls
            initTypeDropdown(TxtType1, LstType1);
            initTypeDropdown(TxtType2, LstType2);
            initTypeDropdown(TxtType3, LstType3);
            initTypeDropdown(TxtType4, LstType4);
            initTypeDropdown(TxtType5, LstType5);
        }

        /// <summary>
        /// Applies the same QuaraNex settings used for the predefined values boxes. UpdateListBox
        /// runs before ShowListAtStartup is set, matching that order.
        /// </summary>
        private void initTypeDropdown(QuaraNex txt, ListBox lst)
        {
            txt.BoxType = 4;
            txt.MaxChar = 50;
            txt.MaxElmt = 3;
            txt.UpdateListBox(lst);
            txt.ShowListAtStartup = true;
        }
        
        /// <summary>
        /// Null when DataContext is null or of another type, which is why every handler below
        /// checks Vm before use.
        /// </summary>
        private ViewModels.Config_StockParamViewModel Vm => DataContext as ViewModels.Config_StockParamViewModel;
        
        public int ParameterCount
        {
            get => (int)GetValue(ParameterCountProperty);
            set => SetValue(ParameterCountProperty, value);
        }
        
        /// <summary>
        /// Clamps the new value to 1..5 before passing it to the view model. For example, 0 becomes
        /// 1 and 9 becomes 5, while 3 stays 3. Nothing happens if DataContext does not yet hold the
        /// view model.
        /// </summary>
        private static void OnParameterCountChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is Config_StockParam page && page.Vm != null && e.NewValue is int newCount)
            {
                page.Vm.setParameterCount(Math.Max(1, Math.Min(5, newCount)));
            }
        }
        
        // Predefined Values Events - Using QuaraNex components
        
        private void TxtPredefinedValues1_GotFocus(object sender, RoutedEventArgs e)
        {
        }
        
        private void TxtPredefinedValues1_LostFocus(object sender, RoutedEventArgs e)
        {
        }
        
        /// <summary>
        /// Prefers PredefinedValueItem.Value when the selected item is of that type, and falls back
        /// to ToString() for any other item. The popup is closed only when something is actually
        /// selected.
        /// </summary>
        private void LstPredefinedValues1_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (LstPredefinedValues1.SelectedItem != null && Vm != null)
            {
                var selectedItem = LstPredefinedValues1.SelectedItem as PredefinedValueItem;
                Vm.Parameter1PredefinedValue = selectedItem?.Value ?? LstPredefinedValues1.SelectedItem.ToString();
                
                Vm.IsPredefinedValues1PopupOpen = false;
            }
        }

        private void TxtPredefinedValues2_GotFocus(object sender, RoutedEventArgs e) { }
        private void TxtPredefinedValues2_LostFocus(object sender, RoutedEventArgs e) { }
        /// <summary>
        /// Same selection-to-value logic as parameter 1, targeting Parameter2PredefinedValue and
        /// its popup flag.
        /// </summary>
        private void LstPredefinedValues2_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (LstPredefinedValues2.SelectedItem != null && Vm != null)
            {
                var selectedItem = LstPredefinedValues2.SelectedItem as PredefinedValueItem;
                Vm.Parameter2PredefinedValue = selectedItem?.Value ?? LstPredefinedValues2.SelectedItem.ToString();
                Vm.IsPredefinedValues2PopupOpen = false;
            }
        }

        private void TxtPredefinedValues3_GotFocus(object sender, RoutedEventArgs e) { }
        private void TxtPredefinedValues3_LostFocus(object sender, RoutedEventArgs e) { }
        /// <summary>
        /// Same selection-to-value logic, targeting parameter 3.
        /// </summary>
        private void LstPredefinedValues3_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (LstPredefinedValues3.SelectedItem != null && Vm != null)
            {
                var selectedItem = LstPredefinedValues3.SelectedItem as PredefinedValueItem;
                Vm.Parameter3PredefinedValue = selectedItem?.Value ?? LstPredefinedValues3.SelectedItem.ToString();
                Vm.IsPredefinedValues3PopupOpen = false;
            }
        }

        private void TxtPredefinedValues4_GotFocus(object sender, RoutedEventArgs e) { }
        private void TxtPredefinedValues4_LostFocus(object sender, RoutedEventArgs e) { }
        /// <summary>
        /// Same selection-to-value logic, targeting parameter 4.
        /// </summary>
        private void LstPredefinedValues4_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (LstPredefinedValues4.SelectedItem != null && Vm != null)
            {
                var selectedItem = LstPredefinedValues4.SelectedItem as PredefinedValueItem;
                Vm.Parameter4PredefinedValue = selectedItem?.Value ?? LstPredefinedValues4.SelectedItem.ToString();
                Vm.IsPredefinedValues4PopupOpen = false;
            }
        }

        private void TxtPredefinedValues5_GotFocus(object sender, RoutedEventArgs e) { }
        private void TxtPredefinedValues5_LostFocus(object sender, RoutedEventArgs e) { }
        /// <summary>
        /// Same selection-to-value logic, targeting parameter 5.
        /// </summary>
        private void LstPredefinedValues5_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (LstPredefinedValues5.SelectedItem != null && Vm != null)
            {
                var selectedItem = LstPredefinedValues5.SelectedItem as PredefinedValueItem;
                Vm.Parameter5PredefinedValue = selectedItem?.Value ?? LstPredefinedValues5.SelectedItem.ToString();
                Vm.IsPredefinedValues5PopupOpen = false;
            }
        }
        /// <summary>
        /// WPF reports Alt combinations as Key.System, with the real key in SystemKey, so Alt+M
        /// must be matched through SystemKey. F8 counts only when no modifier is held, so Shift+F8
        /// and similar combinations pass through.
        /// </summary>
        private void PredefinedValuesList_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Alt+M - Modify predefined value
            if (e.Key == Key.System && e.SystemKey == Key.M && (Keyboard.Modifiers & ModifierKeys.Alt) == ModifierKeys.Alt)
            {
                handleAltM(e);
            }
            // F8 - Delete predefined value (no modifiers)
            else if (e.Key == Key.F8 && Keyboard.Modifiers == ModifierKeys.None)
            {
                handleF8Delete(e);
            }
        }

        /// <summary>
        /// Key checks run in order, and only the first matching branch runs for a given key press.
        /// </summary>
        private void Page_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // F2 - Save form (global handler)
            if (e.Key == Key.F2 && Keyboard.Modifiers == ModifierKeys.None)
            {
                // F2 is marked handled only when the save command can execute. Otherwise the key
                // keeps routing to other handlers.
                if (Vm?.SaveCommand?.CanExecute(null) == true)
                {
                    Vm.SaveCommand.Execute(null);
                    e.Handled = true;
                }
            }
            // ESC - Close inner popups (like StockParamValues popup)
            else if (e.Key == Key.Escape)
            {
                // Clears both the open flag and the page held by the view model, matching what the
                // close button does.
                if (Vm != null && Vm.IsStockParamValuesPopupOpen)
                {
                    Vm.IsStockParamValuesPopupOpen = false;
                    Vm.CurrentStockParamValuesPage = null;
                    e.Handled = true; // IMPORTANT: Stop propagation to parent popup
                }
                else
                {
                    // If no inner popup is open, mark as handled anyway
                    e.Handled = true;
                }
            }
            // Alt+M - Modify predefined value
            else if (e.Key == Key.System && e.SystemKey == Key.M && (Keyboard.Modifiers & ModifierKeys.Alt) == ModifierKeys.Alt)
            {
                // Same helper as the per-box handler. Because the target comes from focus and open
                // popups, the result does not depend on which handler received the key.
                handleAltM(e);
            }
            // F8 - Delete predefined value (no modifiers)
            else if (e.Key == Key.F8 && Keyboard.Modifiers == ModifierKeys.None)
            {
                handleF8Delete(e);
            }
        }


        /// <summary>
        /// Does nothing when no predefined-values box is focused or open; the index is then 0 and
        /// the key stays unhandled. Otherwise it passes the 1-based index and the selected text to
        /// the view model. That text is null when the list has no selection.
        /// </summary>
        private void handleAltM(KeyEventArgs e)
        {
            if (Vm == null) return;
            int paramIdx = getFocusedPredefinedValuesIndex();
            if (paramIdx > 0)
            {
                string selectedValue = getSelectedListBoxValue(paramIdx);
                Vm.modifyPredefinedValue(paramIdx, selectedValue);
                e.Handled = true;
            }
        }

        /// <summary>
        /// Mirrors handleAltM but calls deletePredefinedValue. The key is marked handled only when
        /// a parameter index was found.
        /// </summary>
        private void handleF8Delete(KeyEventArgs e)
        {
            if (Vm == null) return;
            int paramIdx = getFocusedPredefinedValuesIndex();
            if (paramIdx > 0)
            {
                string selectedValue = getSelectedListBoxValue(paramIdx);
                Vm.deletePredefinedValue(paramIdx, selectedValue);
                e.Handled = true;
            }
        }
        
        /// <summary>
        /// Uses ToString() on the selected item, not PredefinedValueItem.Value as the double-click
        /// handlers do. Returns null for an index outside 1..5 or when nothing is selected.
        /// </summary>
        private string getSelectedListBoxValue(int paramIndex)
        {
            ListBox lst = null;
            switch (paramIndex)
            {
                case 1: lst = LstPredefinedValues1; break;
                case 2: lst = LstPredefinedValues2; break;
                case 3: lst = LstPredefinedValues3; break;
                case 4: lst = LstPredefinedValues4; break;
                case 5: lst = LstPredefinedValues5; break;
            }
            return lst?.SelectedItem?.ToString();
        }

        /// <summary>
        /// Checks parameters 1 to 5 in order and returns the first match. An open popup counts even
        /// without focus. For example, if popup 1 is open while box 3 has focus, the result is 1. A
        /// result of 0 means no match.
        /// </summary>
        private int getFocusedPredefinedValuesIndex()
        {
            // Check if any TextBox has focus
            if (TxtPredefinedValues1.IsKeyboardFocusWithin || LstPredefinedValues1.IsKeyboardFocusWithin || PopupPredefinedValues1.IsOpen) return 1;
            if (TxtPredefinedValues2.IsKeyboardFocusWithin || LstPredefinedValues2.IsKeyboardFocusWithin || PopupPredefinedValues2.IsOpen) return 2;
            if (TxtPredefinedValues3.IsKeyboardFocusWithin || LstPredefinedValues3.IsKeyboardFocusWithin || PopupPredefinedValues3.IsOpen) return 3;
            if (TxtPredefinedValues4.IsKeyboardFocusWithin || LstPredefinedValues4.IsKeyboardFocusWithin || PopupPredefinedValues4.IsOpen) return 4;
            if (TxtPredefinedValues5.IsKeyboardFocusWithin || LstPredefinedValues5.IsKeyboardFocusWithin || PopupPredefinedValues5.IsOpen) return 5;
            return 0;
        }

        /// <summary>
        /// Performs the same reset as ESC: closes the popup and clears the page reference held by
        /// the view model.
        /// </summary>
        private void BtnCloseStockParamValuesPopup_Click(object sender, RoutedEventArgs e)
        {
            // Close StockParamValues popup
            if (Vm != null)
            {
                Vm.IsStockParamValuesPopupOpen = false;
                Vm.CurrentStockParamValuesPage = null;
            }
        }
    }
}
