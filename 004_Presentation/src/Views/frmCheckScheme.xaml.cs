/*
 * A read-only page that lists scheme rows from its view model in a grid. The grid has a fixed
 * numbered column and six data columns. The constructor builds the view model from the passed
 * data, lays out and fills the grid, then blocks cell edits and row deletion through the grid's
 * events. F2 saves or quits, depending on whether the view model reports a benefit, and then
 * closes. Escape closes without doing either. Closing runs the caller's callback if one was given;
 * otherwise the app's navigation service goes back.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Input;
using Presentation.Controls;
using Presentation.Data;
using Presentation.Services;
using Presentation.ViewModels;

namespace Presentation.Views
{
    public partial class frmCheckScheme : Page
    {
        private frmCheckSchemeViewModel vm;
        /// <summary>
        /// Optional callback. When it is set, close() runs it instead of navigating back.
        /// </summary>
        private Action _closeAction;

        public frmCheckScheme(Controller.DTOs.CheckSchemeDataDTO data,
                              Action closeAction = null)
        {
            InitializeComponent();
            ThemeManager.Attach(this);
            _closeAction = closeAction;

            vm = new frmCheckSchemeViewModel(data);
            this.DataContext = vm;
            vm.RequestClose += (s, e) => close();

            initializeSchemeGrid();

            // Every edit attempt is cancelled and every delete is refused with a message. This
            // keeps the grid view-only even though editors are assigned.
            grdScheme.MyCanEditCol += (s, e) => e.Cancel = true;
            grdScheme.MyCanDeleteRow += (s, e) => { e.Cancel = true; e.strError = "Deletion of row is not allowed."; };

            this.PreviewKeyDown += page_PreviewKeyDown;
        }

        // Default constructor
        public frmCheckScheme() : this(null) { }

        private void close()
        {
            if (_closeAction != null) { _closeAction(); return; }
            // This is the app's own navigation singleton, not the Page's NavigationService
            // property.
            Presentation.Services.NavigationService.Instance.GoBack();
        }

        private void initializeSchemeGrid()
        {
            grdScheme.FixedCols  = 1;
            grdScheme.GridWidth  = 1040;
            grdScheme.GridHeight = 350;

            // Discount column visibility
            double discWidth = vm.ShowDiscountColumn ? 120 : 0;

            // When the view model hides the discount, its column gets width 0 but stays in place,
            // so grid columns 1 to 6 still match the row fields.
            var cols = new List<GridColDef>
            {
                new GridColDef { Name="Item",           Width=260, EditorType="QuaraNex", BoxType=QuaraNex.allTypeText,    MaxChar=100, IsReadOnly=true },
                new GridColDef { Name="Scheme Applied",  Width=280, EditorType="QuaraNex", BoxType=QuaraNex.allTypeText,    MaxChar=100, IsReadOnly=true },
                new GridColDef { Name="Qty.",            Width=100, EditorType="QuaraNex", BoxType=QuaraNex.decimalTypeText, MaxChar=12,  MaxDecimal=3, IsReadOnly=true },
                new GridColDef { Name="Unit",            Width=100, EditorType="QuaraNex", BoxType=QuaraNex.allTypeText,    MaxChar=20,  IsReadOnly=true },
                new GridColDef { Name="List Price",      Width=120, EditorType="QuaraNex", BoxType=QuaraNex.decimalTypeText, MaxChar=14,  MaxDecimal=2, IsReadOnly=true },
                new GridColDef { Name="Discount",        Width=discWidth, EditorType="QuaraNex", BoxType=QuaraNex.decimalTypeText, MaxChar=14, MaxDecimal=2, IsReadOnly=true }
            };

            // The grid always shows at least 13 rows. For example, 5 scheme rows give 13 grid
            // rows, 8 of them blank; 20 scheme rows give 20.
            int rows = Math.Max(vm.SchemeRows.Count, 13);
            grdScheme.AddRows(rows);
            grdScheme.LoadColumns(cols);
            // Column 0 is the fixed column set by FixedCols and holds the row number written by
            // populateGrid.
            grdScheme.SetColumnHeader(0, "#");
            populateGrid(rows);

            // One editor per data column, with the same order and limits as the column definitions
            // above.
            var editors = new List<QuaraNex>
            {
                new QuaraNex { BoxType = QuaraNex.allTypeText,    MaxChar=100 },
                new QuaraNex { BoxType = QuaraNex.allTypeText,    MaxChar=100 },
                new QuaraNex { BoxType = QuaraNex.decimalTypeText, MaxChar=12,  MaxDecimal=3 },
                new QuaraNex { BoxType = QuaraNex.allTypeText,    MaxChar=20  },
                new QuaraNex { BoxType = QuaraNex.decimalTypeText, MaxChar=14,  MaxDecimal=2 },
                new QuaraNex { BoxType = QuaraNex.decimalTypeText, MaxChar=14,  MaxDecimal=2 }
            };
            grdScheme.AssignEditors(editors);
        }

        /// <summary>
        /// Writes the 1-based row number into column 0 of each row. It then fills columns 1 to 6
        /// with the scheme row's fields, or with blanks for padding rows beyond the data.
        /// </summary>
        private void populateGrid(int rowCount)
        {
            for (int i = 0; i < rowCount; i++)
            {
                grdScheme.SetGridText(i, 0, (i + 1).ToString());
                if (i < vm.SchemeRows.Count)
                {
                    var r = vm.SchemeRows[i];
                    grdScheme.SetGridText(i, 1, r.Item);
                    grdScheme.SetGridText(i, 2, r.SchemeApplied);
                    grdScheme.SetGridText(i, 3, r.Qty);
                    grdScheme.SetGridText(i, 4, r.Unit);
                    grdScheme.SetGridText(i, 5, r.ListPrice);
                    grdScheme.SetGridText(i, 6, r.Discount);
                }
                else
                {
                    grdScheme.SetGridText(i, 1, ""); grdScheme.SetGridText(i, 2, "");
                    grdScheme.SetGridText(i, 3, ""); grdScheme.SetGridText(i, 4, "");
                    grdScheme.SetGridText(i, 5, ""); grdScheme.SetGridText(i, 6, "");
                }
            }
        }

        private void page_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape) { close(); e.Handled = true; return; }
            if (e.Key == Key.F2)
            {
                // Both branches fall through to close(), so F2 always leaves the page after
                // SaveRec or QuitRec.
                if (vm.HasBenefit)
                    vm.SaveRec();
                else
                    vm.QuitRec();
                close();
                e.Handled = true;
            }
        }
    }
}
