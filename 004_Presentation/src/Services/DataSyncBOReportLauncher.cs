/*
 * Turns Data-Sync statistics rows into DataTables and opens them in ReportGridView. Col builds
 * column definitions named C1, C2, and so on to match the table columns that NewTable and
 * ShowSeriesCountReport create. Hidden columns prefixed with an underscore follow the visible
 * ones. Un-numbered, un-tagged and un-approved reports go through LaunchDrillable with fresh
 * report options and a report id. The invalid-MC report uses the plain Launch path.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Presentation.ViewModels.Reports;
using Presentation.Views.Reports;

namespace Presentation.Services
{
    /// <summary>
    /// Builds the four Data-Sync statistics sub-reports (Un-Numbered vouchers,
    /// Un-Tagged, Un-Approved, Invalid-MC items/vouchers) and opens them in the
    /// report grid. Rows carry _VchCode, _ControlCode and a running _RecordNo.
    /// </summary>
    public static class DataSyncBOReportLauncher
    {
        // Align constants.
        private const int LEFT = 1;
        /// <summary>
        /// These alignment and data-type codes are passed unchanged into SRFieldInfoDTO.Alignment
        /// and DataType.
        /// </summary>
        private const int RIGHT = 2;
        private const int TEXT = 0;
        private const int LONG = 3;

        public static void ShowUnNumbered(IList<SendVchRowDTO> rows)
        {
            var fields = new List<SRFieldInfoDTO>
            {
                Col(1, "Voucher Type", 1400, LEFT, TEXT),
                Col(2, "Series", 1100, LEFT, TEXT),
                Col(3, "Date", 1100, LEFT, TEXT),
                Col(4, "Party Name\\Source MC", 1300, LEFT, TEXT),
                Col(5, "MC Name\\Target MC\\BOM", 1600, LEFT, TEXT)
            };
            // The values passed to Rows.Add follow this column order: C1–C5, then _VchCode,
            // _ControlCode, _Int1, _RecordNo.
            var t = NewTable(5);
            t.Columns.Add("_VchCode", typeof(long));
            t.Columns.Add("_ControlCode", typeof(long));
            t.Columns.Add("_Int1", typeof(int));
            t.Columns.Add("_RecordNo", typeof(long));   // running sequence
            // Pre-increment numbers rows from 1, so three rows get _RecordNo 1, 2 and 3; an empty
            // list opens an empty grid.
            long n = 0;
            foreach (var r in rows)
                t.Rows.Add(CommonFnc.vchType2FullName(r.VchType), r.SeriesName ?? "", FormatDate(r.Date),
                           r.PartyName ?? "", r.McName ?? "", r.VchCode, r.VchCode, r.VchType, ++n);

            LaunchDrillable(1201, "UnNumbered Voucher Statistics", fields, t);
        }

        public static void ShowUnTagged(IList<SeriesCountRowDTO> rows)
            => ShowSeriesCountReport(1203, "UnTagged Voucher Statistics", rows);

        public static void ShowUnApproved(IList<SeriesCountRowDTO> rows)
            => ShowSeriesCountReport(1204, "UnApproved Voucher Statistics", rows);

        public static void ShowInvalidMC()
        {
            var fields = new List<SRFieldInfoDTO>
            {
                Col(1, "Type", 1100, LEFT, TEXT),
                Col(2, "Item Name", 1100, LEFT, TEXT),
                Col(3, "Parent Group", 1300, LEFT, TEXT),
                Col(4, "Item MC", 1300, LEFT, TEXT),
                Col(5, "Voucher Type", 1400, LEFT, TEXT),
                Col(6, "Series", 1100, LEFT, TEXT),
                Col(7, "Date", 1100, LEFT, TEXT),
                Col(8, "Vch. No.", 800, LEFT, TEXT),
                Col(9, "Party Name\\Source MC", 1300, LEFT, TEXT),
                Col(10, "MC Name\\Target MC\\BOM", 1600, LEFT, TEXT)
            };
            // Opens ten text columns matching the ten headings, with no rows added.
            Launch(1202, "Item Master/Vouchers Statistics ( Invalid MC )", fields, NewTable(10));
        }

        // ---------------- Un-Tagged / Un-Approved (numeric Count column) ----------------

        private static void ShowSeriesCountReport(int repId, string title, IList<SeriesCountRowDTO> rows)
        {
            var fields = new List<SRFieldInfoDTO>
            {
                Col(1, "Voucher Type", 1400, LEFT, TEXT),
                Col(2, "Series", 1100, LEFT, TEXT),
                Col(3, "Total", 1100, RIGHT, LONG, true /* DisplayTotal: grid shows sum in footer */)
            };
            // C3 is int to carry the numeric count that the Total column sums in the footer.
            var t = new DataTable();
            t.Columns.Add("C1", typeof(string));
            t.Columns.Add("C2", typeof(string));
            t.Columns.Add("C3", typeof(int));
            t.Columns.Add("_VchCode", typeof(long));
            t.Columns.Add("_ControlCode", typeof(long));
            t.Columns.Add("_Long1", typeof(long));
            t.Columns.Add("_Bool1", typeof(bool));
            t.Columns.Add("_RecordNo", typeof(long));   // running sequence
            // Starting from int.MinValue makes the first row show its voucher type name.
            int lastVch = int.MinValue;
            long n = 0;
            foreach (var r in rows)
            {
                // Consecutive rows of the same type show the name only once; VchType values 9, 9,
                // 12 display as name, blank, name.
                string vch = r.VchType == lastVch ? "" : CommonFnc.vchType2FullName(r.VchType);
                lastVch = r.VchType;
                // VchType is widened to long for both _VchCode and _ControlCode, _Long1 holds the
                // series code, and _Bool1 is always true.
                t.Rows.Add(vch, r.SeriesName ?? "", r.Count, (long)r.VchType, (long)r.VchType, r.SeriesCode, true, ++n);
            }

            LaunchDrillable(repId, title, fields, t);
        }

        // ---------------- helpers ----------------

        private static SRFieldInfoDTO Col(int id, string heading, int widthTwips, int align, int dataType, bool showTotal = false)
            => new SRFieldInfoDTO
            {
                Name = "C" + id,
                ColumnID = id,
                Heading = heading,
                Width = widthTwips,
                Alignment = align,
                DataType = dataType,
                ShowTotal = showTotal
            };

        private static DataTable NewTable(int textCols)
        {
            var t = new DataTable();
            for (int i = 1; i <= textCols; i++) t.Columns.Add("C" + i, typeof(string));
            return t;
        }

        /// <summary>
        /// A null date shows as an empty cell.
        /// </summary>
        private static string FormatDate(DateTime? d) => d == null ? "" : CommonFnc.formatDate((DateTime)d, true);

        private static void Launch(int repId, string title, List<SRFieldInfoDTO> fields, DataTable data)
        {
            var vm = new ReportGridViewModel();
            vm.SetData(data, fields, title);
            NavigationService.Instance.NavigateTo(new ReportGridView(vm));
        }

        /// <summary>
        /// Same surface as Launch, but opens the grid with report options for the
        /// given report id (screen-report only, sortable, caller-supplied data).
        /// </summary>
        private static void LaunchDrillable(int repId, string title, List<SRFieldInfoDTO> fields, DataTable data)
        {
            var opt = new RepOptionsDTO();
            // Defaults are set first so the explicit assignments below override them.
            CommonFnc.initRepOptFields(opt, false);
            opt.RepID = repId;
            opt.Caption = title;
            opt.RepTitle = title;
            opt.ShowOnLV = true;
            opt.lvwAllowSorting = true;
            opt.UsedForScrRepOnly = true;
            opt.DirectPrintFromGrid = true;
            opt.DoNotLoadSavedRepopt = true;     // fresh options, no saved per-user overrides
            var vm = new ReportGridViewModel(opt, repId, new List<int>());
            vm.DataSuppliedByCaller = true;      // data comes from the caller, never re-queried
            vm.SetData(data, fields, title);
            NavigationService.Instance.NavigateTo(new ReportGridView(vm));
        }
    }
}
