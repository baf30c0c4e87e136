/*
 * Builds the GST challan page with a new view model as its data context. It sets box type 0 on the
 * reason and payment-mode fields, fills a fixed grid with four labelled tax rows and zeroed
 * amounts, and assigns numeric editors to the amount columns. The reason field takes focus when
 * the page loads.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Presentation.Controls;
using Presentation.Data;
using Presentation.ViewModels;

namespace Presentation.Views
{
    public partial class FrmGSTCreateChallan : System.Windows.Controls.Page
    {
        private readonly FrmGSTCreateChallanViewModel _vm;

        public FrmGSTCreateChallan()
        {
            InitializeComponent();

            _vm = new FrmGSTCreateChallanViewModel();
            DataContext = _vm;

            initializeControls();
            setupGstGrid();
            Loaded += frmGSTCreateChallan_Loaded;
        }

        private void initializeControls()
        {
            TxtReasonForChallan.BoxType = 0;
            TxtPaymentMode.BoxType      = 0;
        }

        private void setupGstGrid()
        {
            // The first column holds the row labels and stays fixed.
            GrdGSTDetails.FixedCols  = 1;
            GrdGSTDetails.GridWidth  = 620;
            GrdGSTDetails.GridHeight = 180;

            var columns = new List<GridColDef>
            {
                new GridColDef { Name = "Type",     Width = 90 },
                new GridColDef { Name = "Tax",      Width = 80, EditorType = "QuaraNex", BoxType = 1 },
                new GridColDef { Name = "Interest", Width = 80, EditorType = "QuaraNex", BoxType = 1 },
                new GridColDef { Name = "Penalty",  Width = 80, EditorType = "QuaraNex", BoxType = 1 },
                new GridColDef { Name = "Fees",     Width = 80, EditorType = "QuaraNex", BoxType = 1 },
                new GridColDef { Name = "Others",   Width = 80, EditorType = "QuaraNex", BoxType = 1 },
                new GridColDef { Name = "Total",    Width = 80 }
            };

            GrdGSTDetails.AddRows(4);
            // Six definitions, Tax through Total, are loaded. The Type column is set up separately
            // as column 0 with its own header and width of 90.
            GrdGSTDetails.LoadColumns(columns.GetRange(1, columns.Count - 1));
            GrdGSTDetails.SetColumnHeader(0, "Type");
            GrdGSTDetails.SetColumnWidth(0, 90);

            // Hard code the four tax rows and zero values
            string[] rows = { "CGST (0005)", "IGST (0008)", "Cess (0009)", "SGST (0006)" };
            for (int r = 0; r < rows.Length; r++)
                GrdGSTDetails.SetGridText(r, 0, rows[r]);

            // Zeroes 4 rows by columns 1 to 6, Tax through Total, which is 24 cells.
            for (int r = 0; r < 4; r++)
                for (int c = 1; c <= 6; c++)
                    GrdGSTDetails.SetGridText(r, c, "0");

            // There are five editors, matching the five column definitions that name QuaraNex as
            // their editor type; Total has none.
            var editors = new List<QuaraNex>
            {
                new() { BoxType = 1 },
                new() { BoxType = 1 },
                new() { BoxType = 1 },
                new() { BoxType = 1 },
                new() { BoxType = 1 }
            };
            GrdGSTDetails.AssignEditors(editors);
        }

        private void frmGSTCreateChallan_Loaded(object sender, RoutedEventArgs e)
        {
            TxtReasonForChallan.Focus();
        }
    }
}
