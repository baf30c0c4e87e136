using System;
using System.Collections.Generic;
using System.Data;
using Controller.Reports;
using Controller.Reports.OnEnterHandlers;
using Controller.Reports.ReportRegistry;
using Xunit;

namespace Tests.Reports
{
    public class ReportPlumbingTests
    {
        [Fact]
        public void RowReaderWalksRecordsetRowsByFieldName()
        {
            // GetRows layout: data[field, row]
            object[,] data = { { "Nett Profit", "x" }, { 12.5, DBNull.Value }, { 115L, 7L } };
            var idx = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase) { { "C1", 0 }, { "D1", 1 }, { "L3", 2 } };
            var reader = new DaoRowReader(data, idx);

            Assert.Equal(2, reader.RecordCount);
            Assert.Equal("Nett Profit", reader.GetString("c1"));
            Assert.Equal(12.5, reader.GetDouble("D1"));
            Assert.Equal("D1", reader.Fields[1].Name);
            reader.MoveNext();
            Assert.Equal(0d, reader.GetDouble("D1"));      // DBNull reads as empty
            Assert.Equal(7L, reader.Fields["L3"].Value);
            Assert.Equal(0, reader.GetInt("NoSuchField"));
            reader.MoveNext();
            Assert.True(reader.EOF);
            Assert.Null(reader.GetString("C1"));
            Assert.Throws<KeyNotFoundException>(() => new DaoRowReader(data, idx).Fields["NoSuchField"]);
        }

        [Fact]
        public void RegistryFindsDefinitionsByMenuCodeAndRepID()
        {
            var def = new ReportDefinition { RepID = 990019, MenuCode = "T99-02-02", Caption = "Test Ledger", CsrName = "CSR_AccLedger" };
            ReportRegistry.Register(def);

            Assert.Same(def, ReportRegistry.GetByMenuCode("t99-02-02"));
            Assert.Same(def, ReportRegistry.GetByRepID(990019));
            Assert.Null(ReportRegistry.GetByMenuCode("T99-00-00"));
            Assert.Null(ReportRegistry.GetByMenuCode(null));
            Assert.NotNull(def.DefaultOptions);
        }

        private static DataRowView Row(string column, long value)
        {
            var t = new DataTable();
            t.Columns.Add("C1", typeof(string));
            if (column != null) t.Columns.Add(column, typeof(long));
            var r = t.NewRow();
            r["C1"] = "row";
            if (column != null) r[column] = value;
            t.Rows.Add(r);
            return t.DefaultView[0];
        }

        [Fact]
        public void DefaultEnterOpensVoucherOrMasterOfTheRow()
        {
            IOnEnterHandler handler = OnEnterHandlerRegistry.GetHandler(-12345);
            Assert.False(OnEnterHandlerRegistry.HasHandler(-12345));

            var vchCtx = new OnEnterContext { RepID = -12345, RowData = Row("_VchCode", 4711) };
            Assert.Equal(OnEnterActionType.VoucherEdit, handler.ResolveAction(vchCtx));
            OnEnterActionResult res = handler.Execute(vchCtx, OnEnterActionType.VoucherEdit);
            Assert.True(res.Handled);
            Assert.Equal(4711, res.VchCode);

            var mastCtx = new OnEnterContext { RowData = Row("_ControlCode", 12) };
            Assert.Equal(OnEnterActionType.MasterEntry, handler.ResolveAction(mastCtx));
            Assert.Equal(12, handler.Execute(mastCtx, OnEnterActionType.MasterEntry).MasterCode);

            Assert.Equal(OnEnterActionType.None, handler.ResolveAction(new OnEnterContext { RowData = Row(null, 0) }));
            Assert.Equal(OnEnterActionType.None, handler.ResolveAction(new OnEnterContext { RowData = Row("_VchCode", 0) }));
        }

        [Fact]
        public void QueryMasterEnterOffersStandardOrExtendedForm()
        {
            Assert.True(OnEnterHandlerRegistry.HasHandler(1756));
            IOnEnterHandler handler = OnEnterHandlerRegistry.GetHandler(1756);
            var ctx = new OnEnterContext { RepID = 1756, RowData = Row("_ControlCode", 31) };

            OnEnterActionType action = handler.ResolveAction(ctx);
            Assert.Equal(OnEnterActionType.ShowChoiceDialog, action);
            OnEnterActionResult offered = handler.Execute(ctx, action);
            Assert.Equal(2, offered.Choices.Count);
            Assert.Equal(2, offered.Choices[1].Result.ReturnValue);

            ctx.ChoiceIndex = 2;
            OnEnterActionResult chosen = handler.Execute(ctx, OnEnterActionType.MultipleRecords);
            Assert.True(chosen.Handled);
            Assert.Equal(31, chosen.MasterCode);
            Assert.Equal(2, chosen.ReturnValue);
            Assert.False(handler.ExecuteChoice(ctx, 3).Handled);
        }
    }
}
