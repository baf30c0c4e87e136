using Controller.Constants;
using Controller.Helpers;
using Controller.Services;
using Xunit;

namespace Tests.Services
{
    /// <summary>
    /// Rules added for the screens (TDS master/help/reversal, RCM reference, price and MRP popups):
    /// TDS amount rounding by company setting, deductee categories, the GST voucher-number symbol check and
    /// typed-number parsing.
    /// </summary>
    public class TdsGstAndScheduleRulesTests
    {
        private static void setRounding(bool on, bool tds, bool sur, int type)
        {
            CompSettings.TDSRoundOffAmts = on;
            CompSettings.TDSRoundOffTDSAmt = tds;
            CompSettings.TDSRoundOffSurAmt = sur;
            CompSettings.TDSRoundOffCessAmt = false;
            CompSettings.TDSRoundOffSHECessAmt = false;
            CompSettings.TDSRoundOffType = type;
        }

        [Fact]
        public void TdsAmountIsRoundedOnlyWhenTheCompanyRoundsThatAmount()
        {
            var svc = new TDSService();
            try
            {
                setRounding(false, true, true, 3);
                Assert.Equal(10.4, svc.getTDSAmtRoundedOff(10.4, 1));

                setRounding(true, true, false, 3);
                Assert.Equal(10.0, svc.getTDSAmtRoundedOff(10.4, 1));   // TDS amount, nearest
                Assert.Equal(10.5, svc.getTDSAmtRoundedOff(10.5, 2));   // surcharge not rounded
                Assert.Equal(11.0, svc.getTDSAmtRoundedOff(10.5, 1));   // half away from zero

                setRounding(true, true, false, 1);
                Assert.Equal(11.0, svc.getTDSAmtRoundedOff(10.1, 1));   // upper limit
                setRounding(true, true, false, 2);
                Assert.Equal(10.0, svc.getTDSAmtRoundedOff(10.9, 1));   // lower limit
            }
            finally { setRounding(false, false, false, 0); }
        }

        [Fact]
        public void DeducteeCategoryCodesRoundTripAndUnknownNamesGiveZero()
        {
            var svc = new TDSService();
            var list = svc.getTDSDeducteeCategoryList();
            for (short i = 1; i <= list.Count; i++)
                Assert.Equal(i, svc.tdsDeducteeCatName2No(svc.tdsDeducteeCatNo2Name(i)));
            Assert.Equal(0, svc.tdsDeducteeCatName2No("No Such Category"));
            Assert.Equal("", svc.tdsDeducteeCatNo2Name(0));
        }

        [Fact]
        public void GstVoucherNumberAllowsOnlySlashAndHyphen()
        {
            Assert.True(CommonFnc.CheckForSymBolsInVchNoForGST("RCM/05-Jan/01"));
            Assert.False(CommonFnc.CheckForSymBolsInVchNoForGST("INV#12"));
            Assert.False(CommonFnc.CheckForSymBolsInVchNoForGST("A B"));
        }

        [Fact]
        public void TypedNumbersParseOrFallBackToTheDefault()
        {
            Assert.Equal(1234.5, ConvertHelper.string2Double("1234.5"));
            Assert.Equal(7, ConvertHelper.string2Double("abc", 7));
            Assert.Equal(0, ConvertHelper.string2Double("  "));
            Assert.Equal("12", ConvertHelper.Index2Actual("  12     ", 25));
            Assert.Equal("  ab  ", ConvertHelper.PadCentreWithChar("ab", 6, " "));
        }
            [Fact]
        public void FinancialYearOfADateTurnsInTheBooksBeginningMonth()
        {
            var saved = CompSettings.BegDate;
            try
            {
                CompSettings.BegDate = new System.DateTime(2024, 4, 1);
                Assert.Equal(2023, VchHelper.getFyFromDate(new System.DateTime(2024, 3, 31)));
                Assert.Equal(2024, VchHelper.getFyFromDate(new System.DateTime(2024, 4, 1)));
                Assert.Equal(2024, VchHelper.getFyFromDate(new System.DateTime(2025, 1, 15)));
            }
            finally { CompSettings.BegDate = saved; }
        }

        [Fact]
        public void ScheduleIIITaggingCodesRoundTripWithTheirSheetSide()
        {
            int side;
            int code = OtherServices.convertBSScheduleIIIAcStrToInt("trade payables", out side);
            Assert.Equal("Trade Payables", OtherServices.convertBSScheduleIIIAcIntToStr(code, out int back));
            Assert.Equal(1, side);                                     // equity and liabilities
            Assert.Equal(1, back);
            OtherServices.convertBSScheduleIIIAcStrToInt("Inventories", out side);
            Assert.Equal(2, side);                                     // assets
            Assert.Equal(0, OtherServices.convertBSScheduleIIIAcStrToInt("", out side));   // untagged
            Assert.Equal("", OtherServices.convertPLScheduleIIIAcIntToStr(0, out side));
            int pl = 0;
            OtherServices.convertPLScheduleIIIAcStrToInt("Other Income", ref pl);
            Assert.Equal(1, pl);                                       // income
            OtherServices.convertPLScheduleIIIAcStrToInt("Finance Costs", ref pl);
            Assert.Equal(2, pl);                                       // expenses
        }
    }
}
