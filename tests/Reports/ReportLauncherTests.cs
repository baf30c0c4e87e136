using System.Collections.Generic;
using Controller.DTOs;
using Controller.Reports;
using Controller.Reports.ReportRegistry;
using Xunit;

namespace Tests.Reports
{
    public class ReportLauncherTests
    {
        [Fact]
        public void MenuCodeOpensRegisteredReportWithItsOptions()
        {
            ReportRegistry.Register(new ReportDefinition
            {
                RepID = 990021, MenuCode = "T99-02-05", Caption = "Sales Register", CsrName = "CSR_AccRegister", ProjectName = "BMBS1",
                DefaultOptions = new List<int> { 275, 1, 2 }, ShowOnLV = true,
                InitializeOptions = o => { o.Int1 = 9; o.RepTitle = "from definition"; }
            });
            var shown = new List<(RepOptionsDTO opt, List<int> options, bool showOptions)>();
            ReportLauncher.Presenter = (o, ids, show) => { shown.Add((o, ids, show)); return true; };
            try
            {
                Assert.True(ReportLauncher.LaunchByMenuCode("T99-02-05", "Cash", o => o.Int1 = o.Int1 + 1));
                var (opt, ids, showOptions) = shown[0];
                Assert.Equal(990021, opt.RepID);
                Assert.Equal("CSR_AccRegister", opt.CsrName);
                Assert.Equal("from definition", opt.RepTitle);
                Assert.Equal(10, opt.Int1);                        // caller's change runs after the definition's
                Assert.Equal("Cash", opt.MasterName1);
                Assert.True(opt.ShowOnLV);
                Assert.Equal(new List<int> { 275, 1, 2 }, ids);
                Assert.True(showOptions);

                Assert.False(ReportLauncher.LaunchByMenuCode("T99-99-99"));
                Assert.Single(shown);

                var direct = new RepOptionsDTO { RepOptions = new List<int> { 7 } };
                Assert.True(ReportLauncher.LaunchSubReportDirect(1207, direct));
                Assert.Equal(1207, shown[1].opt.RepID);
                Assert.False(shown[1].showOptions);
            }
            finally { ReportLauncher.Presenter = null; }
        }

        [Fact]
        public void MenuCodeFromTheCatalogueOpensItsReport()
        {
            var shown = new List<(RepOptionsDTO opt, List<int> options, bool showOptions)>();
            ReportLauncher.Presenter = (o, ids, show) => { shown.Add((o, ids, show)); return true; };
            try
            {
                Assert.True(ReportLauncher.LaunchByMenuCode("M09-02-06"));      // Account Books > Purchase Register
                RepOptionsDTO opt = shown[0].opt;
                Assert.Equal(21, opt.RepID);
                Assert.Equal("CSR_AccRegister", opt.CsrName);
                Assert.Equal(2, opt.tmpVchType);                                 // purchase vouchers
                Assert.Equal("Purchase Register", opt.Caption);
                Assert.NotNull(global::Controller.Reports.ReportClass.ScreenReportFactory.Create(opt.CsrName));

                Assert.True(ReportLauncher.LaunchByRepID(4035));                 // E-Invoice Audit, as the dashboard opens it
                Assert.Equal("CSR_EInvoiceAudit", shown[1].opt.CsrName);
                Assert.Equal(new List<int> { 275, 1, 2 }, shown[1].options);

                Assert.False(ReportLauncher.LaunchByMenuCode("M09-99-99"));
                Assert.Equal(2, shown.Count);
            }
            finally { ReportLauncher.Presenter = null; }
        }

        [Fact]
        public void NothingOpensWithoutAPresenter()
        {
            ReportLauncher.Presenter = null;
            Assert.False(ReportLauncher.LaunchSubReport(21, new RepOptionsDTO()));
        }

        [Fact]
        public void FilePathIsFoundInResultMessage()
        {
            Assert.Equal(@"C:\Exports\GSTR1_042026.json",
                ReportLauncher.TryExtractFilePathFromMessage(@"JSON file created successfully at C:\Exports\GSTR1_042026.json"));
            Assert.Equal(@"\\server\share\r.xlsx", ReportLauncher.TryExtractFilePathFromMessage(@"Saved to \\server\share\r.xlsx."));
            Assert.Null(ReportLauncher.TryExtractFilePathFromMessage("Uploaded successfully"));
            Assert.Null(ReportLauncher.TryExtractFilePathFromMessage(null));
        }
    }
}
