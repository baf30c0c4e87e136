/*
 * Sets up an event-notification page with a mobile number text box and a 16-row BusyGrid with
 * Event, Condition and User(s) columns. The Event and User(s) columns offer fixed drop-down lists.
 * After the grid is built, the view model creates 16 row models and their values are copied into
 * the grid. The text-changed handler is attached only after that copying, and from then on each
 * edit updates one property of the matching row model, chosen by column.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using Controller.Helpers;
using Presentation.Controls;
using Presentation.ViewModels;
using CommonText = Presentation.Controls.QuaraNex;

namespace Presentation.Views
{
    public partial class FrmEventNotiConfigDet : Page
    {
        /// <summary>
        /// Holds the row models; its Rows list is indexed by grid row number.
        /// </summary>
        private FrmEventNotiConfigDetViewModel vm;

        public FrmEventNotiConfigDet()
        {
            InitializeComponent();
            vm = new FrmEventNotiConfigDetViewModel();
            DataContext = vm;
            initializeControls();
        }

        private void initializeControls()
        {
            initializeMobileNo();
            initializeGrid();
        }

        private void initializeMobileNo()
        {
            TxtMobileNo.BoxType = CtrlType.TEXTBOX;
            TxtMobileNo.MaxChar = 40;
        }

        private void initializeGrid()
        {
            // Column 0 is a fixed row-number column that is not passed to LoadColumns. The
            // editable grid columns are therefore 1 Event, 2 Condition and 3 User(s), matching the
            // switch in the change handler.
            GrdEventNotiConfig.FixedCols = 1;
            GrdEventNotiConfig.GridWidth = 880;
            GrdEventNotiConfig.GridHeight = 420;
            List<Data.GridColDef> allCols = new List<Data.GridColDef>
            {
                new Data.GridColDef { Name = "#", Width = 50 },
                new Data.GridColDef
                {
                    Name = "Event",
                    Width = 200,
                    EditorType = "QuaraNex",
                    Hint = "Select Event",
                    HasList = true,
                    BoxType = CtrlType.COMBOBOX,
                    MaxElmt = 10,
                    ShowListAtStartup = true,
                    FixedListItems = new List<string>
                    {
                        "Company Log-in",
                        "Company Log-out",
                        "Switch Users",
                        "Add Master",
                        "Modify Master",
                        "Delete Master",
                        "Add Voucher",
                        "Modify Voucher",
                        "Delete Voucher"
                    }
                },
                new Data.GridColDef
                {
                    Name = "Condition",
                    Width = 350,
                    EditorType = "QuaraNex",
                    Hint = "Enter Condition",
                    HasList = false,
                    BoxType = CtrlType.TEXTBOX,
                    MaxChar = 100
                },
                new Data.GridColDef
                {
                    Name = "User(s)",
                    Width = 280,
                    EditorType = "QuaraNex",
                    Hint = "Select User(s)",
                    HasList = true,
                    BoxType = CtrlType.COMBOBOX,
                    MaxElmt = 5,
                    ShowListAtStartup = true,
                    FixedListItems = new List<string>
                    {
                        "All Users",
                        "All Users except Super User"
                    }
                }
            };
            // The row count 16 is repeated in AddRows, both loops and InitializeRows, so all four
            // must change together.
            GrdEventNotiConfig.AddRows(16);
            GrdEventNotiConfig.LoadColumns(allCols.GetRange(1, allCols.Count - 1));
            GrdEventNotiConfig.SetColumnHeader(0, "#");
            GrdEventNotiConfig.SetColumnWidth(0, 50);
            for (int i = 0; i < 16; i++)
            {
                GrdEventNotiConfig.SetGridText(i, 0, (i + 1).ToString());
            }
            List<CommonText> allEditors = new List<CommonText>
            {
                new CommonText { Hint = "Select Event", BoxType = CtrlType.COMBOBOX, ShowListAtStartup = true, MaxElmt = 10 },
                new CommonText { Hint = "Enter Condition", BoxType = CtrlType.TEXTBOX, MaxChar = 100 },
                new CommonText { Hint = "Select User(s)", BoxType = CtrlType.COMBOBOX, ShowListAtStartup = true, MaxElmt = 5 }
            };
            GrdEventNotiConfig.AssignEditors(allEditors);
            // Must run before the copy loop, which reads vm.Rows[0] through vm.Rows[15].
            vm.InitializeRows(16);
            // The saved rows the view model loaded, then every edit goes back to vm.Rows.
            for (int i = 0; i < 16; i++)
            {
                GrdEventNotiConfig.SetGridText(i, 1, vm.Rows[i].Event);
                GrdEventNotiConfig.SetGridText(i, 2, vm.Rows[i].Condition);
                GrdEventNotiConfig.SetGridText(i, 3, vm.Rows[i].Users);
            }
            GrdEventNotiConfig.MyGridTextChanged += GrdEventNotiConfig_MyGridTextChanged;
        }

        private void GrdEventNotiConfig_MyGridTextChanged(object sender, BusyGrid.MyGridTextChangedEventArgs e)
        {
            int row = e.p_Row;
            int col = e.p_Col;
            string contents = e.p_Contents;
            // Edits from rows that have no row model are ignored.
            if (vm == null || row < 0 || row >= vm.Rows.Count)
            {
                return;
            }
            EventNotiConfigRowModel rowModel = vm.Rows[row];
            switch (col)
            {
                // Choosing an event clears the Condition both in the row model and in grid column
                // 2, so a condition typed for the previous event is not kept.
                case 1:
                    rowModel.Event = contents;
                    rowModel.Condition = string.Empty;
                    GrdEventNotiConfig.SetGridText(row, 2, string.Empty);
                    break;
                case 2:
                    // Whatever the event, the typed text, blank or not, is stored as the row's
                    // Condition.
                    string eventName = rowModel.Event;
                    if (!string.IsNullOrWhiteSpace(contents) && isEventRequiringCondition(eventName))
                    {
                        rowModel.Condition = contents;
                    }
                    else if (!string.IsNullOrWhiteSpace(contents) && !isEventRequiringCondition(eventName))
                    {
                        rowModel.Condition = contents;
                    }
                    else
                    {
                        rowModel.Condition = contents;
                    }
                    break;
                case 3:
                    rowModel.Users = contents;
                    break;
            }
        }

        /// <summary>
        /// True only for the six add, modify and delete events on masters and vouchers. Log-in,
        /// log-out, switch users, blank text and any other text give false, and matching is exact
        /// and case-sensitive.
        /// </summary>
        private bool isEventRequiringCondition(string eventName)
        {
            if (string.IsNullOrWhiteSpace(eventName))
            {
                return false;
            }
            return eventName == "Add Master" ||
                   eventName == "Modify Master" ||
                   eventName == "Delete Master" ||
                   eventName == "Add Voucher" ||
                   eventName == "Modify Voucher" ||
                   eventName == "Delete Voucher";
        }
    }
}
