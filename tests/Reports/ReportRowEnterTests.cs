// Enter (or a double-click) on a report row: the grid hands the row and its on-enter info to OnEnterActionService, which
// runs the report's registered OnEnter handler; and the IMS status update's check of the last IMS action.
using System.Collections.Generic;
using System.Data;
using Controller.DTOs;
using Controller.Reports.OnEnterHandlers;
using Controller.Reports.OnEnterHandlers.Handlers;
using Infrastructure.Repositories.EF;
using Presentation.Services;
using Tests.Infrastructure;
using Xunit;

namespace Tests.Reports
{
    public class ReportRowEnterTests
    {
        private class RecordingHandler : DefaultOnEnterHandler
        {
            public OnEnterContext Seen;
            public override OnEnterActionType ResolveAction(OnEnterContext context)
            {
                Seen = context;
                if (context.OnEnterInfo?.Str1 == "fail") throw new System.InvalidOperationException();
                return base.ResolveAction(context);
            }
        }

        [Fact]
        public void RowWithOnEnterInfoReachesTheReportsHandler_VoucherRowIsConsumed()
        {
            var handler = new RecordingHandler();
            OnEnterHandlerRegistry.Register(990043, handler);
            // The grid's table: report columns, then the hidden on-enter columns; OnEnterData holds each row's info.
            var table = new DataTable();
            table.Columns.Add("Party", typeof(string));
            table.Columns.Add("_VchCode", typeof(long));
            table.Rows.Add("Cash", 0L);
            table.Rows.Add("Ramesh", 77L);
            var onEnterData = new List<SROnEnterInfoDTO> { new SROnEnterInfoDTO(), new SROnEnterInfoDTO { VchCode = 77, Str1 = "S/77" } };
            var repOpt = new RepOptionsDTO { RepID = 990043 };
            DataRowView row = table.DefaultView[1];
            var service = OnEnterActionService.Instance;

            OnEnterActionResult result = service.HandleRowEnter(990043, repOpt, onEnterData[table.Rows.IndexOf(row.Row)], row, 1);
            Assert.Same(row, handler.Seen.RowData);
            Assert.Equal("S/77", handler.Seen.OnEnterInfo.Str1);
            Assert.Same(repOpt, handler.Seen.RepOpt);
            Assert.Equal(1, handler.Seen.ColumnIndex);
            Assert.True(result.Handled);
            Assert.Equal(77, result.VchCode);
            Assert.True(service.ProcessResult(result, OnEnterActionType.VoucherEdit));

            // A row without a voucher or master does nothing; a failing handler leaves the row to the grid.
            Assert.False(service.HandleRowEnter(990043, repOpt, onEnterData[0], table.DefaultView[0]).Handled);
            Assert.False(service.HandleRowEnter(990043, repOpt, new SROnEnterInfoDTO { Str1 = "fail" }, row).Handled);
            Assert.False(service.ProcessResult(new OnEnterActionResult(), OnEnterActionType.VoucherEdit));
        }

        [Fact]
        public void IMSStatusMayBeTaggedOnlyOnceAnIMSDownloadIsKept()
        {
            var repo = new GSTRepository(new InMemoryMasterDbContext());
            Assert.False(repo.chkIfIMSLastActionDownload("27AAAPL1234C1Z5"));
            Assert.True(repo.saveGSTReturnFile(143, 12, true, "{\"gstr2b\":1}"));      // another return's download
            Assert.False(repo.chkIfIMSLastActionDownload("27AAAPL1234C1Z5"));
            Assert.True(repo.saveGSTReturnFile(176, 12, true, "{\"ims\":1}"));
            Assert.True(repo.chkIfIMSLastActionDownload("27AAAPL1234C1Z5"));
        }
    }
}
