using System;
using System.Collections.Generic;
using System.Data;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Reports.ReportClass;
using Xunit;

namespace Tests.Reports
{
    /// <summary>
    /// The e-way bill / e-invoice error grid opens and rechecks the voucher of a row by its hidden _VchCode
    /// (a long, as FrmSelectEWayBillVchsViewModel.RecheckSingleVoucherAsync reads it).
    /// </summary>
    public class ErrorListVoucherCodeTests
    {
        [Fact]
        public void ErrorRowsKeepTheVoucherCodeTheGridRechecksBy()
        {
            var (_, errors) = GSTFunc.CheckSingleVoucherForErrors(new RepOptionsDTO(), (42L, "S/1", "Main", 9, new DateTime(2026, 4, 1))).Result;
            DataTable dt = CSR_Ewb_Einv_ErrList.CreateErrorDataTable();
            CSR_Ewb_Einv_ErrList.AddErrorRowsToTable(dt, errors);
            // A row of the voucher being entered carries no code: it stays empty.
            CSR_Ewb_Einv_ErrList.AddErrorRowsToTable(dt, new List<string[]> { new[] { "01-04-2026", "S/2", "Party", "Invalid GSTIN", "2001" } });

            Assert.True(dt.Rows[0]["_VchCode"] is long code && code == 42);
            Assert.Equal("Main", dt.Rows[0]["_Series"]);
            Assert.Equal(DBNull.Value, dt.Rows[1]["_VchCode"]);
        }
    }
}
