/*
 * Code-behind for the event notification page, which binds a Config_EventNotiViewModel built with
 * the popup flag and then builds a grid in code. The grid gets seven rows, a fixed "#" column
 * numbered 1 to 7, and three editable text columns for event, condition and users, each given its
 * own QuaraNex editor.
 */
using Presentation.Controls;
using Presentation.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace Presentation.Views
{
    public partial class Config_EventNoti : Page
    {
        public Config_EventNoti(bool isPopupMode = false)
        {
            InitializeComponent();
            this.DataContext = new Config_EventNotiViewModel(isPopupMode);

            // Setup the grid programmatically
            SetupEventGrid();
        }

        private void SetupEventGrid()
        {
            // Initialize grid layout
            GrdEventNoti.FixedCols = 1;
            GrdEventNoti.GridWidth = 630;
            GrdEventNoti.GridHeight = 250;

            // Define columns using GridColDef
            var columns = new System.Collections.Generic.List<Data.GridColDef>
            {
                new Data.GridColDef { Name = "#", Width = 50 },
                new Data.GridColDef { Name = "Event", Width = 180, EditorType = "QuaraNex", Hint = "Enter Event", HasList = false, BoxType = QuaraNex.BoxTypes.Plain_Text, MaxChar = 50 },
                new Data.GridColDef { Name = "Condition", Width = 180, EditorType = "QuaraNex", Hint = "Enter Condition", HasList = false, BoxType = QuaraNex.BoxTypes.Plain_Text, MaxChar = 50 },
                new Data.GridColDef { Name = "User(s)", Width = 200, EditorType = "QuaraNex", Hint = "Enter User(s)", HasList = false, BoxType = QuaraNex.BoxTypes.Plain_Text, MaxChar = 100 }
            };

            // The row count here and the bound of the numbering loop below must stay equal, or
            // rows go unnumbered or the loop addresses rows that were never added.
            GrdEventNoti.AddRows(7);

            // Load columns after the rows, skipping "#"
            GrdEventNoti.LoadColumns(columns.GetRange(1, columns.Count - 1));
            // GetRange(1, Count - 1) drops the "#" definition, so with four definitions
            // LoadColumns gets GetRange(1, 3), the three editable columns; column 0 gets its
            // header and width here instead.
            GrdEventNoti.SetColumnHeader(0, "#");
            GrdEventNoti.SetColumnWidth(0, 50);

            // Add sequence numbers in the first column
            for (int i = 0; i < 7; i++)
            {
                // Numbers are 1-based: row 0 shows "1" and row 6 shows "7".
                GrdEventNoti.SetGridText(i, 0, (i + 1).ToString());
            }

            // Assign editors
            var editors = new System.Collections.Generic.List<QuaraNex>
            {
                new QuaraNex { Hint = "Enter Event" },
                new QuaraNex { Hint = "Enter Condition" },
                new QuaraNex { Hint = "Enter User(s)" }
            };
            // The editors are listed in the same order as the editable column definitions: event,
            // condition, users.
            GrdEventNoti.AssignEditors(editors);
        }
    }
}
