using System;
using System.Windows;
using System.Windows.Controls;
using Presentation.ViewModels;
using Presentation.Controls;
using Presentation.Data;
using QuaraNex = Presentation.Controls.QuaraNex;

namespace Presentation.Views
{
    /// <summary>
    /// Code-behind for Captions (VchMastCaptions) page.
    /// MVVM with Grid - 5 columns total:
    /// - Col 0: S.No (readonly, set manually in ViewModel.GetGridData)
    /// - Col 1: Transaction Default Name (readonly)
    /// - Col 2: Change Caption (Y/N)
    /// - Col 3: Full Name (Editable when Change Caption = Y)
    /// - Col 4: Short Name (Editable when Change Caption = Y)
    /// </summary>
    public partial class Config_VchMastCaptions : Page
    {
        private Config_VchMastCaptionsViewModel viewModel;

        /// <summary>
        /// isPopupMode is only handed to the view model; this page does not use it directly.
        /// </summary>
        public Config_VchMastCaptions(bool isPopupMode = false)
        {
            InitializeComponent();

            // Initialize ViewModel
            viewModel = new Config_VchMastCaptionsViewModel(isPopupMode);
            DataContext = viewModel;

            // The grid layout is built before the handlers are attached and before Loaded fills
            // the rows, so the rows written there always land in configured columns.
            SetupCaptionsGrid();

            // Attach event handlers
            grdCaptions.MyGridTextChanged += GrdCaptions_MyGridTextChanged;
            grdCaptions.MyColEntryDone += GrdCaptions_MyColEntryDone;
            grdCaptions.KeyPress += GrdCaptions_KeyPress;
            grdCaptions.ValidateCol += GrdCaptions_ValidateCol;
            grdCaptions.MyCanEditCol += GrdCaptions_MyCanEditCol;

            // Initialize grid data AFTER control is loaded
            this.Loaded += (s, e) =>
            {
                // Loaded fires again each time the page re-enters the visual tree, and each time
                // every row is rewritten from the view model.
                LoadDataToGrid();
            };
        }

        private void SetupCaptionsGrid()
        {
            // Total columns: 5 (including S.No and Transaction Default Name)
            // Column layout:
            // 0: S.No (readonly) - 50px
            // 1: Transaction Default Name (readonly) - 200px
            // 2: Change Caption - 120px
            // 3: Full Name - 180px
            // 4: Short Name - 100px

            grdCaptions.FixedCols = 2;  // Lock S.No and Transaction Default Name
            // The column widths add up to 650 (50+200+120+180+100).
            grdCaptions.GridWidth = 670;
            grdCaptions.GridHeight = 400;

            // Define editable columns (grid columns 2-4)
            var cols = new System.Collections.Generic.List<Presentation.Data.GridColDef>
            {
                new Presentation.Data.GridColDef
                {
                    Name = "Change Caption",
                    Width = 120,
                    EditorType = "QuaraNex",
                    Hint = "Y/N",
                    BoxType = 6,
                    MaxChar = 1,
                    HasList = true,
                    ShowListAtStartup = true,
                    FixedListItems = new System.Collections.Generic.List<string> { "Y", "N" }
                },
                new Presentation.Data.GridColDef
                {
                    Name = "Full Name",
                    Width = 180,
                    EditorType = "QuaraNex",
                    Hint = "Enter Full Name",
                    BoxType = Controls.QuaraNex.BoxTypes.Text,
                    MaxChar = 20,
                    HasList = false
                },
                new Presentation.Data.GridColDef
                {
                    Name = "Short Name",
                    Width = 100,
                    EditorType = "QuaraNex",
                    Hint = "Enter Short Name",
                    BoxType = Controls.QuaraNex.BoxTypes.Text,
                    MaxChar = 4,
                    HasList = false
                }
            };

            // Important: Add rows BEFORE LoadColumns
            grdCaptions.AddRows(20);

            // With FixedCols = 2, these three definitions fill grid columns 2, 3 and 4, so list
            // index 0 is grid column 2.
            grdCaptions.LoadColumns(cols);

            // Set column headers
            grdCaptions.SetColumnHeader(0, "S.No");
            // The two fixed columns have no GridColDef, so their header and width are set here by
            // hand.
            grdCaptions.SetColumnWidth(0, 50);
            grdCaptions.SetColumnHeader(1, "Transaction Default Name");
            grdCaptions.SetColumnWidth(1, 200);

            // Assign editors for col 2-4 (indices 0-2 in component)
            var editors = new System.Collections.Generic.List<QuaraNex>();
            // The editor order must match the order in cols: Change Caption, Full Name, Short
            // Name.
            editors.Add(new QuaraNex { Hint = "Y/N" });
            editors.Add(new QuaraNex { Hint = "Enter Full Name" });
            editors.Add(new QuaraNex { Hint = "Enter Short Name" });
            grdCaptions.AssignEditors(editors);
        }

        private void LoadDataToGrid()
        {
            // Without items the 20 added rows stay blank.
            if (viewModel == null || viewModel.captionItems == null)
                return;

            // Grid row i always shows captionItems[i]; the event handlers rely on this index
            // match.
            for (int i = 0; i < viewModel.captionItems.Count; i++)
            {
                var item = viewModel.captionItems[i];

                // Col 0: S.No (readonly)
                grdCaptions.SetGridText(i, 0, item.sNo.ToString());

                // Col 1: Transaction Default Name (readonly)
                grdCaptions.SetGridText(i, 1, item.transactionDefaultName);

                // Col 2: Change Caption
                grdCaptions.SetGridText(i, 2, item.changeCaption);

                // Cols 3-4: Full Name, Short Name
                grdCaptions.SetGridText(i, 3, item.fullName);
                grdCaptions.SetGridText(i, 4, item.shortName);
            }
        }

        // ============================================
        // EVENT HANDLERS
        // ============================================

        private void GrdCaptions_MyGridTextChanged(object sender, BusyGrid.MyGridTextChangedEventArgs e)
        {
            int row = e.p_Row;
            int col = e.p_Col;
            string val = e.p_Contents;

            // Rows past the item count are blank rows with no item behind them, so edits there are
            // ignored.
            if (viewModel == null || row < 0 || row >= viewModel.captionItems.Count)
                return;

            // The view model is updated first so that isEditable below already reflects the new
            // Y/N value.
            viewModel.UpdateCaptionFromGrid(row, col, val);

            // Handle readonly columns reverting or updating dependent values
            if (col == 2) // Change Caption changed
            {
                var item = viewModel.captionItems[row];

                // If Change Caption = N, make Full/Short Name readonly and reset to defaults
                if (!item.isEditable)
                {
                    // Switching to N discards any typed names. The item fields are also assigned
                    // directly, so the item holds the defaults whether or not the grid reports
                    // these writes back.
                    grdCaptions.SetGridText(row, 3, item.transactionDefaultName);  // Full Name = default
                    grdCaptions.SetGridText(row, 4, item.defaultShortName);         // Short Name = default
                    item.fullName = item.transactionDefaultName;
                    item.shortName = item.defaultShortName;
                }
            }
        }

        private void GrdCaptions_MyColEntryDone(object sender, BusyGrid.MyColEntryDoneEventArgs e)
        {
        }

        private void GrdCaptions_KeyPress(object sender, BusyGrid.KeyPressEventArgs e)
        {
        }

        private void GrdCaptions_ValidateCol(object sender, BusyGrid.ValidateColEventArgs e)
        {
            // Col 2 (Change Caption) validation: Y or N only
            if (e.p_ColNo == 2)
            {
                // ToUpper lets lowercase y/n pass. A blank or null cell passes because only
                // non-empty values are checked.
                string val = grdCaptions.GetGridText(e.p_RowNo, e.p_ColNo)?.ToUpper();
                if (!string.IsNullOrEmpty(val) && val != "Y" && val != "N")
                {
                    e.Cancel = true;
                    e.ErrorMessage = "Only Y or N allowed";
                    return;
                }
            }
        }

        /// <summary>
        /// Handle field editability dynamically - check if Change Caption is Y for Full/Short Name columns
        /// </summary>
        private void GrdCaptions_MyCanEditCol(object sender, BusyGrid.MyCanEditColEventArgs e)
        {
            // Col 3, 4 (Full Name, Short Name) edit rules:
            // Editable only if Change Caption = Y in same row
            if (e.ColNo == 3 || e.ColNo == 4)
            {
                int row = e.RowNo;
                // Rows outside the item range fall through here, so blank rows stay editable.
                if (row >= 0 && row < viewModel.captionItems.Count)
                {
                    var item = viewModel.captionItems[row];
                    if (!item.isEditable)  // isEditable = (changeCaption == "Y")
                    {
                        e.Cancel = true;
                        e.strError = "Change Caption must be Y to edit this column";
                        return;
                    }
                }
            }
        }
    }
}
