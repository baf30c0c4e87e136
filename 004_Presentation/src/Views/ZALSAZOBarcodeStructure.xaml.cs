/*
 * Code-behind for a barcode structure page that creates ZALSAZOBarcodeStructureViewModel as its
 * DataContext and sets up six drop-down text boxes. Each drop-down is a text box paired with a
 * ListBox inside a Popup, and all six follow the same pattern. Focusing the box opens the popup.
 * Losing focus closes it, after a deferred check, unless focus moved into the list. Choosing an
 * item copies its text into the box and closes the popup. Component name and alignment lists are
 * filled from view-model collections, while the other four lists are cleared and left empty here.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Presentation.Commands;
using Presentation.Services;
using Presentation.ViewModels;
 
namespace Presentation.Views
{
    public partial class ZALSAZOBarcodeStructure : Page
    {
        /// <summary>
        /// Created in the constructor before initializeControls, which reads ComponentNameOptions
        /// and AlignmentOptions from it.
        /// </summary>
        private ZALSAZOBarcodeStructureViewModel vm;
 
        /// <summary>
        /// The order matters: InitializeComponent creates the named controls, and vm must exist
        /// before initializeControls binds lists to its collections.
        /// </summary>
        public ZALSAZOBarcodeStructure()
        {
            this.InitializeComponent();
            vm = new ZALSAZOBarcodeStructureViewModel();
            this.DataContext = vm;
            
            initializeControls();
        }
 
        /// <summary>
        /// Gives each list-backed box the same settings (BoxType 4, auto-resize, list shown at
        /// start-up, MaxElmt 6), except alignment, which uses MaxElmt 4; TxtWidth only gets a
        /// BoxType.
        /// </summary>
        private void initializeControls()
        {
            // These four lists get no items or ItemsSource here, so their popups open empty unless
            // items are added elsewhere.
            TxtStructureForPrinting.BoxType = 4;
            LstStructureForPrinting.Items.Clear();
            TxtStructureForPrinting.UpdateListBox(LstStructureForPrinting);
            TxtStructureForPrinting.AutoResizeList = true;
            TxtStructureForPrinting.MaxElmt = 6;
            TxtStructureForPrinting.ShowListAtStartup = true;
            
            TxtFormatType.BoxType = 4;
            LstFormatType.Items.Clear();
            TxtFormatType.UpdateListBox(LstFormatType);
            TxtFormatType.AutoResizeList = true;
            TxtFormatType.MaxElmt = 6;
            TxtFormatType.ShowListAtStartup = true;
            
            TxtCompositeBarCode.BoxType = 4;
            LstCompositeBarCode.Items.Clear();
            TxtCompositeBarCode.UpdateListBox(LstCompositeBarCode);
            TxtCompositeBarCode.AutoResizeList = true;
            TxtCompositeBarCode.MaxElmt = 6;
            TxtCompositeBarCode.ShowListAtStartup = true;
            
            TxtDelimiter.BoxType = 4;
            LstDelimiter.Items.Clear();
            TxtDelimiter.UpdateListBox(LstDelimiter);
            TxtDelimiter.AutoResizeList = true;
            TxtDelimiter.MaxElmt = 6;
            TxtDelimiter.ShowListAtStartup = true;
            
            TxtComponentName.BoxType = 4;
            LstComponentName.Items.Clear();
            // Items.Clear must come before ItemsSource is assigned, because WPF throws
            // InvalidOperationException when Items is changed while ItemsSource is in use.
            LstComponentName.ItemsSource = vm.ComponentNameOptions;
            TxtComponentName.UpdateListBox(LstComponentName);
            TxtComponentName.AutoResizeList = true;
            TxtComponentName.MaxElmt = 6;
            TxtComponentName.ShowListAtStartup = true;
            
            // No list, popup or focus handlers belong to this box.
            TxtWidth.BoxType = 1;
            
            TxtAlignment.BoxType = 4;
            LstAlignment.Items.Clear();
            LstAlignment.ItemsSource = vm.AlignmentOptions;
            TxtAlignment.UpdateListBox(LstAlignment);
            TxtAlignment.AutoResizeList = true;
            // A lower visible-item limit than the other drop-downs.
            TxtAlignment.MaxElmt = 4;
            TxtAlignment.ShowListAtStartup = true;
        }
 
        // StructureForPrinting Events
        private void TxtStructureForPrinting_GotFocus(object sender, RoutedEventArgs e)
        {
            // Opens on every focus, including focus returning from the list itself.
            PopupStructureForPrinting.IsOpen = true;
        }
 
        private void TxtStructureForPrinting_LostFocus(object sender, RoutedEventArgs e)
        {
            // Deferred to Background priority so the focus change finishes first; if the user
            // clicked into the list, IsKeyboardFocusWithin is true by then and the popup stays
            // open, whereas a direct check would close it before the click landed.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!LstStructureForPrinting.IsKeyboardFocusWithin)
                {
                    PopupStructureForPrinting.IsOpen = false;
                }
            }), System.Windows.Threading.DispatcherPriority.Background);
        }
 
        private void LstStructureForPrinting_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectionChanged also fires when the selection is cleared, leaving SelectedItem
            // null; that case is skipped so the box text is not wiped.
            if (LstStructureForPrinting.SelectedItem != null)
            {
                // The box receives the item's ToString result, so what is shown depends on the
                // item type in the list.
                TxtStructureForPrinting.Text = LstStructureForPrinting.SelectedItem.ToString();
                PopupStructureForPrinting.IsOpen = false;
            }
        }
 
        // FormatType Events
        private void TxtFormatType_GotFocus(object sender, RoutedEventArgs e)
        {
            PopupFormatType.IsOpen = true;
        }
 
        private void TxtFormatType_LostFocus(object sender, RoutedEventArgs e)
        {
            // Same deferred close as the structure drop-down, keeping the popup open while focus
            // is inside LstFormatType.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!LstFormatType.IsKeyboardFocusWithin)
                {
                    PopupFormatType.IsOpen = false;
                }
            }), System.Windows.Threading.DispatcherPriority.Background);
        }
 
        private void LstFormatType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Skips cleared selections, as in the structure list.
            if (LstFormatType.SelectedItem != null)
            {
                TxtFormatType.Text = LstFormatType.SelectedItem.ToString();
                PopupFormatType.IsOpen = false;
            }
        }
 
        // CompositeBarCode Events
        private void TxtCompositeBarCode_GotFocus(object sender, RoutedEventArgs e)
        {
            PopupCompositeBarCode.IsOpen = true;
        }
 
        private void TxtCompositeBarCode_LostFocus(object sender, RoutedEventArgs e)
        {
            // Same deferred check, for the composite barcode popup.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!LstCompositeBarCode.IsKeyboardFocusWithin)
                {
                    PopupCompositeBarCode.IsOpen = false;
                }
            }), System.Windows.Threading.DispatcherPriority.Background);
        }
 
        private void LstCompositeBarCode_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Ignores a null selection so clearing the list leaves the text unchanged.
            if (LstCompositeBarCode.SelectedItem != null)
            {
                TxtCompositeBarCode.Text = LstCompositeBarCode.SelectedItem.ToString();
                PopupCompositeBarCode.IsOpen = false;
            }
        }
 
        // Delimiter Events
        private void TxtDelimiter_GotFocus(object sender, RoutedEventArgs e)
        {
            PopupDelimiter.IsOpen = true;
        }
 
        private void TxtDelimiter_LostFocus(object sender, RoutedEventArgs e)
        {
            // Same deferred check, for the delimiter popup.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!LstDelimiter.IsKeyboardFocusWithin)
                {
                    PopupDelimiter.IsOpen = false;
                }
            }), System.Windows.Threading.DispatcherPriority.Background);
        }
 
        private void LstDelimiter_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Ignores a null selection, as in the other lists.
            if (LstDelimiter.SelectedItem != null)
            {
                TxtDelimiter.Text = LstDelimiter.SelectedItem.ToString();
                PopupDelimiter.IsOpen = false;
            }
        }
 
        // ComponentName Events
        private void TxtComponentName_GotFocus(object sender, RoutedEventArgs e)
        {
            PopupComponentName.IsOpen = true;
        }
 
        private void TxtComponentName_LostFocus(object sender, RoutedEventArgs e)
        {
            // Same deferred check, for the component name popup.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!LstComponentName.IsKeyboardFocusWithin)
                {
                    PopupComponentName.IsOpen = false;
                }
            }), System.Windows.Threading.DispatcherPriority.Background);
        }
 
        private void LstComponentName_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (LstComponentName.SelectedItem != null)
            {
                // Items come from vm.ComponentNameOptions, so this is the ToString of those option
                // objects.
                TxtComponentName.Text = LstComponentName.SelectedItem.ToString();
                PopupComponentName.IsOpen = false;
            }
        }
 
        // Alignment Events
        private void TxtAlignment_GotFocus(object sender, RoutedEventArgs e)
        {
            PopupAlignment.IsOpen = true;
        }
 
        private void TxtAlignment_LostFocus(object sender, RoutedEventArgs e)
        {
            // Same deferred check, for the alignment popup.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!LstAlignment.IsKeyboardFocusWithin)
                {
                    PopupAlignment.IsOpen = false;
                }
            }), System.Windows.Threading.DispatcherPriority.Background);
        }
 
        private void LstAlignment_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (LstAlignment.SelectedItem != null)
            {
                // Items come from vm.AlignmentOptions; their ToString text becomes the box text.
                TxtAlignment.Text = LstAlignment.SelectedItem.ToString();
                PopupAlignment.IsOpen = false;
            }
        }
    }
}
