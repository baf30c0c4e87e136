using System.Collections.Generic;
using System.Data;
using Presentation.ViewModels.Reports;
using Xunit;

namespace Tests.Reports
{
    public class ReportGridTotalsTests
    {
        /// <summary>The row the grid's CSV and PDF end with (ReportGridView writes TotalRow of its shown columns last).</summary>
        [Fact]
        public void TotalRow_SumsTheColumnsMarkedShowTotal()
        {
            var table = new DataTable();
            table.Columns.Add("Party", typeof(string));
            table.Columns.Add("Amount", typeof(object));
            table.Rows.Add("Ravi Traders", 100.5);
            table.Rows.Add("Mohan Stores", "250");
            var columns = new List<ReportGridViewModel.ReportColumnDefinition>
            {
                new ReportGridViewModel.ReportColumnDefinition { ColumnName = "Party" },
                new ReportGridViewModel.ReportColumnDefinition { ColumnName = "Amount", ShowTotal = true },
            };

            Assert.Equal(new[] { "Total", 350.5.ToString() }, ReportGridViewModel.TotalRow(table.DefaultView, columns, new[] { "Party", "Amount" }));
            Assert.Null(ReportGridViewModel.TotalRow(table.DefaultView, columns, new[] { "Party" }));
        }
    }
}
