using System.Collections.Generic;
using Controller.Constants;
using Controller.Services;
using Infrastructure.Database.DatabaseContext;
using Infrastructure.Repositories.EF;
using Tests.Infrastructure;
using Xunit;

namespace Tests.Services
{
    /// <summary>The inventory configuration's lists (stock parameters, serial-no descriptions) are kept with the company settings.</summary>
    [Collection("ContextFactory")]
    public class CompSettingsListsTests
    {
        [Fact]
        public void StockParametersAndSerialNoDescriptionsAreReadBackAfterTheCompanyIsOpenedAgain()
        {
            var oldParams = CompSettings.StockParamCol; var oldDesc = CompSettings.ItemSNDesc; var oldWidth = CompSettings.ItemSNDescWidth;
            ContextFactory.SetThreadDbContext(new InMemoryMasterDbContext());
            try
            {
                var service = new CompanyService(new CompanyRepository());
                CompSettings.StockParamCol = new List<StockParamDetail>
                {
                    new StockParamDetail { ParamName = "Size", ParamMaxChar = 5, ParamValues = new List<StockParamValue> { new StockParamValue { Value = "XL", ConFactor = 2 } } },
                };
                CompSettings.ItemSNDesc = new[] { null, "Warranty", "Colour" };
                CompSettings.ItemSNDescWidth = new[] { 0f, 12.5f, 8f };
                string msg = "";
                Assert.True(service.saveCompSettings(ref msg), msg);

                CompSettings.StockParamCol = null; CompSettings.ItemSNDesc = null; CompSettings.ItemSNDescWidth = null;
                service.loadCompSettings();
                Assert.Equal(("Size", 5, "XL", 2.0), (CompSettings.StockParamCol[0].ParamName, CompSettings.StockParamCol[0].ParamMaxChar,
                    CompSettings.StockParamCol[0].ParamValues[0].Value, CompSettings.StockParamCol[0].ParamValues[0].ConFactor));
                Assert.Equal(new[] { null, "Warranty", "Colour" }, CompSettings.ItemSNDesc);
                Assert.Equal(12.5f, CompSettings.ItemSNDescWidth[1]);
            }
            finally
            {
                ContextFactory.SetThreadDbContext(null);
                CompSettings.StockParamCol = oldParams; CompSettings.ItemSNDesc = oldDesc; CompSettings.ItemSNDescWidth = oldWidth;
            }
        }
    }
}
