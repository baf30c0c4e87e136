// A company opened as the company screen opens it takes the dates of its own year.
using System;
using Controller.Constants;
using Controller.Services;
using Presentation.DatabaseInitializer;
using Presentation.Helpers;
using Xunit;

namespace Tests.Infrastructure
{
    public partial class CompanyLifecycleTests
    {
        [Fact]
        public void OpenedCompany_TakesDatesOfItsYear_AndKeepsItsCountrysTax()
        {
            int fy = DateTime.Today.Month >= 4 ? DateTime.Today.Year : DateTime.Today.Year - 1;
            string msg = "";
            string xml = companyXml("Gulf Traders", "").Replace("2025", fy.ToString()).Replace("India", "UAE").Replace("Punjab", "Dubai");
            Assert.True(service.saveCompany(xml, ref msg, false, fy, dataPath), msg);
            new DbConfigSetter().setDbConfig("0001", fy, dataPath);
            service.loadCompanyConfig();
            service.loadCompSettings();

            // As an account voucher's validateDateEntry and the freeze screen check the date.
            Assert.True(CommonFunctions.ValidDateInCurFY(DateTime.Today, "Voucher Date", out msg), msg);
            Assert.True(FreezingService.ValidDateInCurFY(new DateTime(fy + 1, 3, 31), "Date", out msg), msg);
            Assert.False(FreezingService.ValidDateInCurFY(new DateTime(fy + 1, 4, 1), "Date", out msg));
            Assert.Equal("Date is out of range in current financial year.", msg);
            Assert.True(CompSettings.ApplicableVATUAE);
            Assert.Equal(2, CompSettings.TaxRateDecimal);
        }
    }
}
