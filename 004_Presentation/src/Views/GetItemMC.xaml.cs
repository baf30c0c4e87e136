using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;
using Microsoft.Win32;
using Presentation.Commands;
using Presentation.Controls;
using Presentation.Services;
using Presentation.ViewModels;
using Controller.Constants;

namespace Presentation.Views
{
    /// <summary>
    /// Splits a list entry at a fixed column 40: the first 40 characters are the name and the rest
    /// is the value. For example, "Main Store" padded to 40 characters followed by "  120.00" gives
    /// the name "Main Store" and the value "120.00".
    /// </summary>
    public class MCStockItemConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A null or non-string value is treated as empty text.
            var text = value as string ?? string.Empty;
            
            // Any parameter other than "value", such as "name", returns the name part.
            bool isValueLine = (parameter as string) == "value";

            if (text.Length <= 40)
            {
                // Text of 40 characters or fewer has no value part, so the value line is blank.
                return isValueLine ? string.Empty : text.Trim();
            }

            return isValueLine ? text.Substring(40).Trim() : text.Substring(0, 40).Trim();
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // One-way binding - not required
            throw new NotSupportedException();
        }
    }

    public partial class GetItemMC : Page
    {
        private GetItemMCViewModel vm;
        private bool _closing;

        /// <summary>
        /// Gets the ViewModel for external access (e.g., to set Order and ParamStkItem)
        /// </summary>
        public GetItemMCViewModel ViewModel => vm;

        public GetItemMC()
        {
            InitializeComponent();
            ThemeManager.Attach(this);
            ThemeManager.Attach(PopupWarehouseCard);
            ThemeManager.Attach(LstWarehouse);
            vm = new GetItemMCViewModel();
            this.DataContext = vm;
            vm.RequestClose += (s, e) => Presentation.Services.NavigationService.Instance.GoBack();
            // ToggleButton already defaults to false, so this raises no Unchecked event. The list
            // is loaded only by InitializeMCList or a later toggle.
            TglDoNotShowZeroStock.IsChecked = false;
            // The OK button runs the same save path as Enter, Tab and F2.
            BtnOk.MainCommand = new RelayCommand(o => SaveRec());
            this.PreviewKeyDown += page_PreviewKeyDown;
            this.Loaded += GetItemMC_Loaded;
        }

        private void GetItemMC_Loaded(object sender, RoutedEventArgs e)
        {
            // Ensure controls have actual sizes before showing popups/keyboard
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                TxtWarehouse.Focus();
            }), System.Windows.Threading.DispatcherPriority.Input);
        }

        private void page_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Shift+Tab should CANCEL (equivalent to Escape); plain Tab should SAVE (equivalent to Enter)
            var modifiers = Keyboard.Modifiers;
            // Shift+Tab is checked first because the next condition matches Tab with any
            // modifiers.
            if (e.Key == Key.Tab && (modifiers & ModifierKeys.Shift) != 0)
            {
                CancelAndClose();
                e.Handled = true;
                return;
            }

            if (e.Key == Key.Return || e.Key == Key.Tab || (e.Key == Key.F2 && modifiers == ModifierKeys.None))
            {
                // The key is marked handled before saving, so Tab never moves focus, even when the
                // save fails.
                e.Handled = true;
                SaveRec();
            }
            else if (e.Key == Key.Escape)
            {
                // Close popup if open, then close page
                if (PopupWarehouse.IsOpen)
                {
                    PopupWarehouse.IsOpen = false;
                    e.Handled = true;
                }
                else
                {
                    CancelAndClose();
                    e.Handled = true;
                }
            }
        }

        private void SaveRec()
        {
            // Prefer explicit user selection from the dropdown so we don't depend
            // on the editable TextBox text (which can be stale or contain extra
            // formatting). Fall back to the editable text if nothing is selected.
            if (LstWarehouse.SelectedIndex >= 0 && LstWarehouse.SelectedItem != null)
            {
                // List entries carry the stock value after column 40. Only the name part is copied
                // into the box.
                TxtWarehouse.Text = ExtractMCName(LstWarehouse.SelectedItem.ToString());
            }
            else
            {
                TxtWarehouse.UpdateTextBoxVals();
            }

            string txtMCName = ExtractMCName(TxtWarehouse.GetInnerText());

            // Blank names are rejected before the master lookup is run.
            if (!string.IsNullOrWhiteSpace(txtMCName) && Controller.Helpers.MasterHelper.MasterNameExist(txtMCName, MasterConstants.MC_MAST, false))
            {
                // SelectedWarehouse is set before OkCommand runs, so the command sees the chosen
                // name.
                if (vm != null)
                    vm.SelectedWarehouse = txtMCName;

                _closing = true;
                PopupWarehouse.IsOpen = false;

                if (vm?.OkCommand?.CanExecute(null) == true)
                {
                    vm.OkCommand.Execute(null);
                }
            }
            else
            {
                if (vm != null)
                    vm.SelectedMCCode = 0;

                PopupService.Instance.FieldInvalidMsg("Invalid Warehouse !", "Invalid Data !!");
                // The focus change is deferred until the current key handling and the message call
                // have finished.
                this.Dispatcher.BeginInvoke(new Action(() => TxtWarehouse.Focus()),
                    System.Windows.Threading.DispatcherPriority.Background);
            }
        }

        /// <summary>
        /// Shared "nothing chosen, close popup" path used by Escape and Shift+Tab.
        /// </summary>
        private void CancelAndClose()
        {
            _closing = true;
            PopupWarehouse.IsOpen = false;

            var navService = System.Windows.Navigation.NavigationService.GetNavigationService(this);
            if (navService != null && navService.CanGoBack)
            {
                navService.GoBack();
                return;
            }

            var window = Window.GetWindow(this);
            // A page of the main window goes back through the program's navigation instead of closing the program.
            if (window == Application.Current?.MainWindow) Presentation.Services.NavigationService.Instance.GoBack();
            else if (window != null) window.Close();
        }

        /// <summary>
        /// Called externally to populate/refresh the Warehouse list.
        /// </summary>
        public void InitializeMCList()
        {
            UpdateMCList();
        }

        /// <summary>
        /// Reloads the Warehouse list from vm.LoadMCItems, honouring the zero-stock toggle.
        /// </summary>
        private void UpdateMCList()
        {
            // A null IsChecked counts as unchecked.
            bool doNotShowZeroStock = TglDoNotShowZeroStock.IsChecked ?? false;

            vm.LoadMCItems(doNotShowZeroStock);

            TxtWarehouse.BoxType = 4;
            TxtWarehouse.ResetFilterCache();
            // Entries are added one by one through Items, so without clearing, each reload would
            // append to the previous list.
            LstWarehouse.Items.Clear();

            foreach (var mc in vm.MCItems)
            {
                LstWarehouse.Items.Add(mc);
            }

            TxtWarehouse.UpdateListBox(LstWarehouse, PopupWarehouse);
            TxtWarehouse.AutoResizeList = true;
            TxtWarehouse.MaxElementInStaticList = 6;
            TxtWarehouse.ShowListAtStartup = true;
            LstWarehouse.Tag = "P";
        }

        /// <summary>
        /// Pre-selects a Warehouse so the screen opens with a value already set.
        /// Sets the text and syncs the VM.
        /// </summary>
        public void PreSelectWarehouse(string mcName)
        {
            // A null or blank name leaves both the text and the view model unchanged.
            if (string.IsNullOrWhiteSpace(mcName)) return;

            string displayName = mcName.Trim();

            TxtWarehouse.ForceText(displayName);
            if (vm != null)
                vm.SelectedWarehouse = displayName;
        }

        private void TglDoNotShowZeroStock_Changed(object sender, RoutedEventArgs e)
        {
            UpdateMCList();
            
            // Clear selection if selected MC name doesn't exist in the new list
            if (TglDoNotShowZeroStock.IsChecked ?? false)
            {
                if (!string.IsNullOrWhiteSpace(TxtWarehouse.Text))
                {
                    string textName = TxtWarehouse.Text.Trim();
                    bool found = false;
                    
                    foreach (var item in LstWarehouse.Items)
                    {
                        // Extract MC name from formatted item (first 40 chars)
                        if (ExtractMCName(item.ToString()) == textName)
                        {
                            found = true;
                            break;
                        }
                    }
                    
                    if (!found)
                    {
                        TxtWarehouse.Text = string.Empty;
                    }
                }
            }
        }

        private void TxtWarehouse_ValidateEntry(object sender, ValidateEntryEventArgs e)
        {
            string text = TxtWarehouse.Text;
            
            if (!string.IsNullOrWhiteSpace(text))
            {
                // Extract only the MC name (first 40 chars) if user selected from list
                TxtWarehouse.Text = ExtractMCName(text);
            }
            
            // Every entry is accepted here. The name is checked against the masters only in
            // SaveRec.
            e.IsValid = true;
        }

        /// <summary>
        /// Uses the same column-40 rule as the converter's name part. A string of exactly 40
        /// characters gives the same result under either length test.
        /// </summary>
        private string ExtractMCName(string listItem)
        {
            if (string.IsNullOrWhiteSpace(listItem))
                return string.Empty;

            return listItem.Length >= 40 ? listItem.Substring(0, 40).Trim() : listItem.Trim();
        }
    }
}
