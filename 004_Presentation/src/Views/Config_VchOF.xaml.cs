/*
 * A page for configuring voucher optional fields in a 14-row grid with columns for field name,
 * type, decimal places and whether to maintain a master database. The view model owns the data and
 * saving, and its CloseRequested event sends the app back. F2 runs the save command, and Esc goes
 * back through the frame's navigation or, if there is no history, closes the host window.
 */
using Presentation.Controls;
using Presentation.Data;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;
using Presentation.ViewModels;

namespace Presentation.Views
{
    public partial class Config_VchOF : Page
    {
        private Config_VchOFViewModel _vm;

        public Config_VchOF()
        {
            InitializeComponent();
            _vm = new Config_VchOFViewModel();
            DataContext = _vm;
            // Goes back through the application's NavigationService singleton, while Esc below
            // uses the WPF frame's own NavigationService.
            _vm.CloseRequested += (s, e) => Presentation.Services.NavigationService.Instance.GoBack();

            this.PreviewKeyDown += page_PreviewKeyDown;
            initializeGrid();
        }

        private void page_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // F2 counts only with no modifier keys, and it is marked handled even when saving is
            // not allowed.
            if (e.Key == Key.F2 && Keyboard.Modifiers == ModifierKeys.None)
            {
                if (_vm?.SaveCommand?.CanExecute(null) == true)
                    _vm.SaveCommand.Execute(null);
                e.Handled = true;
            }
            else if (e.Key == Key.Escape)
            {
                // If the page has no frame or no back history, the host window is closed.
                var nav = NavigationService.GetNavigationService(this);
                if (nav != null && nav.CanGoBack)
                    nav.GoBack();
                else
                {
                    var win = Window.GetWindow(this);
                    if (win != null)
                        win.Close();
                }
                e.Handled = true;
            }
        }

        private void initializeGrid()
        {
            // Col 0: S.No (#) column stays fixed
            GrdVoucherOpFields.FixedCols = 1;
            GrdVoucherOpFields.GridWidth = 610;
            GrdVoucherOpFields.GridHeight = 350;

            var cols = new List<GridColDef>
            {
                new GridColDef { Name = "#",               Width = 40  },
                new GridColDef { Name = "Field Name",      Width = 120, EditorType = "QuaraNex", BoxType = Controls.QuaraNex.BoxTypes.Text, MaxChar = 20 },
                new GridColDef { Name = "Type",            Width = 100, EditorType = "QuaraNex", HasList = true, BoxType = Controls.QuaraNex.BoxTypes.LISTBOX, ShowListAtStartup = true, FixedListItems = new List<string> { "Text", "Numeric", "Date", "Y/N" } },
                new GridColDef { Name = "Decimal Places",  Width = 100, EditorType = "QuaraNex", BoxType = Controls.QuaraNex.BoxTypes.Text, MaxChar = 1 },
                new GridColDef { Name = "Maintain Master Database", Width = 180, EditorType = "QuaraNex", HasList = true, BoxType = Controls.QuaraNex.BoxTypes.LISTBOX, ShowListAtStartup = true, FixedListItems = new List<string> { "Y", "N" } }
            };

            // The row count must match the numbering loop below.
            GrdVoucherOpFields.AddRows(14);
            // GetRange(1, Count - 1) skips the "#" definition and passes the four editable
            // columns; column 0 is set up separately through SetColumnHeader and SetColumnWidth.
            GrdVoucherOpFields.LoadColumns(cols.GetRange(1, cols.Count - 1));

            GrdVoucherOpFields.SetColumnHeader(0, "#");
            GrdVoucherOpFields.SetColumnWidth(0, 40);

            for (int i = 0; i < 14; i++)
            {
                // Fills serial numbers 1 to 14.
                GrdVoucherOpFields.SetGridText(i, 0, (i + 1).ToString());
            }
        }

        /// <summary>
        /// Returns a new list on each call, with the same items as the Type column's
        /// FixedListItems.
        /// </summary>
        public List<string> GetTypeItems()
        {
            return new List<string> { "Text", "Numeric", "Date", "Y/N" };
        }

        public List<string> GetMaintainMasterDbItems()
        {
            return new List<string> { "Y", "N" };
        }
    }
}
