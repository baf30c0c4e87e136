/*
 * Shows a page for carrying PDC entries from last year, with a data grid built once the page has
 * loaded. InitializeGrid fixes the leading column, adds eight rows, loads column definitions and
 * assigns one QuaraNex editor to each data column.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Presentation.ViewModels;
using Presentation.Data;
using Presentation.Controls;

namespace Presentation.Views
{
    public partial class frmCarryPDCFromLastYear : Page
    {
        public frmCarryPDCFromLastYearViewModel ViewModel { get; set; }

        public frmCarryPDCFromLastYear()
        {
            InitializeComponent();
            ViewModel = new frmCarryPDCFromLastYearViewModel();
            this.DataContext = ViewModel;
            this.Loaded += frmCarryPDCFromLastYear_Loaded;
        }

        private void frmCarryPDCFromLastYear_Loaded(object sender, RoutedEventArgs e)
        {
            // The grid is configured in Loaded, after InitializeComponent has created
            // GrdPDCDetails and the page is in the visual tree.
            InitializeGrid();
        }

        private void InitializeGrid()
        {
            GrdPDCDetails.FixedCols = 1;
            GrdPDCDetails.GridWidth = 1400;
            GrdPDCDetails.GridHeight = 350;

            // The first, unnamed 40-wide entry describes the leading column. It is not passed to
            // LoadColumns; SetColumnHeader and SetColumnWidth apply it to column 0 instead.
            List<GridColDef> columnDefs = new List<GridColDef>
            {
                new GridColDef { Name = "", Width = 40 },
                new GridColDef { Name = "Bank", Width = 150, EditorType = "QuaraNex", Hint = "", HasList = false, BoxType = 0 },
                new GridColDef { Name = "PDC Date", Width = 120, EditorType = "QuaraNex", Hint = "DD-MM-YYYY", HasList = false, BoxType = 2 },
                new GridColDef { Name = "Type", Width = 100, EditorType = "QuaraNex", Hint = "", HasList = false, BoxType = 0 },
                new GridColDef { Name = "Party", Width = 200, EditorType = "QuaraNex", Hint = "", HasList = false, BoxType = 0 },
                new GridColDef { Name = "Payment", Width = 120, EditorType = "QuaraNex", Hint = "0.00", HasList = false, BoxType = 1 },
                new GridColDef { Name = "Receipt", Width = 120, EditorType = "QuaraNex", Hint = "0.00", HasList = false, BoxType = 1 },
                new GridColDef { Name = "Short Narration", Width = 180, EditorType = "QuaraNex", Hint = "", HasList = false, BoxType = 0 },
                new GridColDef { Name = "Narration", Width = 250, EditorType = "QuaraNex", Hint = "", HasList = false, BoxType = 0 }
            };

            GrdPDCDetails.AddRows(8);
            // Count is 9, so GetRange(1, 8) passes the eight definitions from Bank to Narration.
            GrdPDCDetails.LoadColumns(columnDefs.GetRange(1, columnDefs.Count - 1));
            GrdPDCDetails.SetColumnHeader(0, "");
            GrdPDCDetails.SetColumnWidth(0, 40);

            // Eight editors, one for each loaded definition in the same order; their Hint values
            // repeat the definitions', for example the second editor's DD-MM-YYYY matches PDC
            // Date. Keep both lists aligned when adding or removing a column.
            System.Collections.Generic.List<QuaraNex> editors = new System.Collections.Generic.List<QuaraNex>
            {
                new QuaraNex { Hint = "" },
                new QuaraNex { Hint = "DD-MM-YYYY" },
                new QuaraNex { Hint = "" },
                new QuaraNex { Hint = "" },
                new QuaraNex { Hint = "0.00" },
                new QuaraNex { Hint = "0.00" },
                new QuaraNex { Hint = "" },
                new QuaraNex { Hint = "" }
            };

            GrdPDCDetails.AssignEditors(editors);
        }
    }
}
