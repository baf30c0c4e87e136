using System;
using Controller.Constants;
using Controller.Helpers;
using Controller.Registry;
using Xunit;

namespace Tests.Controller
{
    [Collection("ContextFactory")]
    public class CommonFncTests
    {
        [Theory]
        [InlineData(null, true)]
        [InlineData("   ", true)]
        [InlineData(" a ", false)]
        public void BlankStrTreatsNullAndSpacesAsBlank(string text, bool blank)
        {
            Assert.Equal(blank, CommonFnc.BlankStr(text));
        }

        [Fact]
        public void CompareStrTrimsAndIgnoresCaseUnlessAsked()
        {
            Assert.Equal(0, CommonFnc.CompareStr(" Box ", "BOX", false));
            Assert.NotEqual(0, CommonFnc.CompareStr("Box", "BOX", true));
            Assert.Equal(0, CommonFnc.CompareStr(null, "  ", false));
            Assert.Equal(-1, CommonFnc.CompareStr("A", "B"));
        }

        [Fact]
        public void DivideNumGivesZeroForAZeroDivisorAndRoundsOnlyWhenAsked()
        {
            Assert.Equal(0, CommonFnc.DivideNum(10, 0));
            Assert.Equal(3.33, CommonFnc.DivideNum(10, 3, 2));
            Assert.Equal(10.0 / 3, CommonFnc.DivideNum(10, 3, -1));
        }

        [Fact]
        public void ZeroAndEqualityUseATolerance()
        {
            Assert.True(CommonFnc.IfZero(0.00001));
            Assert.False(CommonFnc.IfZero(0.001));
            Assert.True(CommonFnc.EqualNums(0.1 + 0.2, 0.3));
        }

        [Theory]
        [InlineData("1,234.50", 1234.5)]
        [InlineData("abc", 0)]
        [InlineData("", 0)]
        public void Text2DblReadsNumbersWithSeparatorsAndFallsBackToZero(string text, double value)
        {
            Assert.Equal(value, CommonFnc.Text2Dbl(text));
        }

        [Fact]
        public void FormatNumRoundsSeparatesAndBlanksZeroOnRequest()
        {
            Assert.Equal("1234.57", CommonFnc.FormatNum(1234.567, 16, 2));
            Assert.Equal("1,234.57", CommonFnc.FormatNum(1234.567, 16, 2, true));
            Assert.Equal("", CommonFnc.FormatNum(0, 16, 2, false, true));
            Assert.Equal("0.00", CommonFnc.FormatNum(0, 16, 2));
            Assert.Equal("3", CommonFnc.formatNum(2.5, 0));
        }

        [Fact]
        public void FinancialMonthsCountFromTheYearStart()
        {
            var aprilStart = new DateTime(2025, 4, 1);
            Assert.Equal(4, CommonFnc.Fin2ActualMonth(1, aprilStart));
            Assert.Equal(3, CommonFnc.Fin2ActualMonth(12, aprilStart));
            Assert.Equal(10, CommonFnc.Actual2FinMonth(1, aprilStart));
            Assert.Equal(1, CommonFnc.Actual2FinMonth(1, new DateTime(2025, 1, 1)));

            CommonFnc.GetFinMonthStartDateEndDate(11, aprilStart, out DateTime s, out DateTime e);
            Assert.Equal(new DateTime(2026, 2, 1), s);
            Assert.Equal(new DateTime(2026, 2, 28), e);

            CommonFnc.GetQuarterStartDateEndDate(4, aprilStart, out s, out e);
            Assert.Equal(new DateTime(2026, 1, 1), s);
            Assert.Equal(new DateTime(2026, 3, 31), e);
        }

        [Fact]
        public void FormatDateFollowsTheCompanyOrderAndBlanksTheZeroDate()
        {
            string sep = CompSettings.DateSeperator;
            int fmt = CompSettings.DateFormat;
            try
            {
                CompSettings.DateSeperator = "-";
                CompSettings.DateFormat = 1;
                Assert.Equal("05-03-2026", CommonFnc.formatDate(new DateTime(2026, 3, 5), true));
                Assert.Equal("5-3-2026", CommonFnc.formatDate(new DateTime(2026, 3, 5), false));
                CompSettings.DateFormat = 2;
                Assert.Equal("03-05-2026", CommonFnc.formatDate(new DateTime(2026, 3, 5), true));
                Assert.Equal("          ", CommonFnc.formatDate(new DateTime(1900, 1, 1), true));
            }
            finally
            {
                CompSettings.DateSeperator = sep;
                CompSettings.DateFormat = fmt;
            }
        }

        [Theory]
        [InlineData("March", 3)]
        [InlineData("dec", 12)]
        [InlineData("Ma", 0)]
        [InlineData("", 0)]
        public void MonthNamesMapToCalendarNumbers(string name, int month)
        {
            Assert.Equal(month, CommonFnc.fullMonthStr2No(name));
        }

        [Fact]
        public void AmountsWithDrCrShowTheMagnitudeAndTheSideOfTheSign()
        {
            Assert.Equal("1,500.50 Dr", CommonFnc.formatAmountWithDC(-1500.5, 16, 2));
            Assert.Equal("1,500.50 Cr", CommonFnc.formatAmountWithDC(1500.5, 16, 2));
            Assert.Equal("25.00 Dr", CommonFnc.formatAmountWithDC(25, 16, 2, true, false));
            Assert.Equal("0.00", CommonFnc.formatAmountWithDC(0, 16, 2));
            Assert.Equal("10.00", CommonFnc.formatAmountWithDC(-10, 16, 2, false, true, true));
        }

        [Fact]
        public void TaxableIsTakenOutOfATotalIncludingTaxAndCess()
        {
            Assert.Equal(1000m, CommonFnc.calculateTaxableFromTotal(1190m, 18m, 1m));
            Assert.Equal(1180m, CommonFnc.calculateTaxableFromTotal(1180m, 0m, 0m));
        }

        [Fact]
        public void AddressesSplitAtSpacesIntoFixedLines()
        {
            string[] lines = CommonFnc.splitAddress("12 Long Street Name Near The Big Market Square City", 20, 4);
            Assert.Equal(new[] { "12 Long Street Name", "Near The Big Market", "Square City", "" }, lines);
        }

        [Theory]
        [InlineData("0+0.00", true)]
        [InlineData("5+-5", true)]
        [InlineData("  ", true)]
        [InlineData("5+2.5", false)]
        public void CompoundDiscountIsBlankWhenItsStagesAddUpToZero(string disc, bool blank)
        {
            Assert.Equal(blank, CommonFnc.BlankCompDiscStr(disc));
        }

        [Fact]
        public void OnlineServicesStayOffWhileTheEngineReportsTheLicenceServiceExpired()
        {
            string msg = "";
            Assert.True(CommonFnc.DemoOrBLSExpired(ref msg));
            Assert.False(string.IsNullOrEmpty(msg));
        }

        [Fact]
        public void CompanySettingsLoadFromTheirXmlByFieldName()
        {
            int qty = CompSettings.QtyDecimal;
            bool bill = CompSettings.BillByBill;
            DateTime fy = CompSettings.CurFY;
            try
            {
                CompSettings.loadConfiguration("<CompSettings><QtyDecimal>3</QtyDecimal><BillByBill>Y</BillByBill>" +
                    "<CurFY>2025-04-01</CurFY><NoSuchSetting>x</NoSuchSetting></CompSettings>");
                Assert.Equal(3, CompSettings.QtyDecimal);
                Assert.True(CompSettings.BillByBill);
                Assert.Equal(new DateTime(2025, 4, 1), CompSettings.CurFY);
                Assert.ThrowsAny<FormatException>(() => CompSettings.loadConfiguration("<CompSettings><QtyDecimal>two</QtyDecimal></CompSettings>"));
            }
            finally
            {
                CompSettings.QtyDecimal = qty;
                CompSettings.BillByBill = bill;
                CompSettings.CurFY = fy;
            }
        }

        [Fact]
        public void CompanyNumberFormatGroupsInLakhsUnlessMillionsAreChosen()
        {
            bool millions = CompSettings.MillionsFormat;
            try
            {
                CompSettings.MillionsFormat = false;
                Assert.Equal("1,23,45,678.90", 12345678.9.ToString("N2", CommonFnc.getCompanyNumberFormat()));
                CompSettings.MillionsFormat = true;
                Assert.Equal("12,345,678.90", 12345678.9.ToString("N2", CommonFnc.getCompanyNumberFormat()));
            }
            finally
            {
                CompSettings.MillionsFormat = millions;
            }
        }

        [Fact]
        public void VoucherTypeNamesMapBothWays()
        {
            Assert.Equal("Journal", CommonFnc.vchType2FullName(16, 0, false));
            Assert.Equal(9, CommonFnc.fullName2VchType(" sales "));
            Assert.Equal("", CommonFnc.vchType2FullName(999));
            Assert.Equal(0, CommonFnc.fullName2VchType("Nothing"));
        }

        [Fact]
        public void DatesAreReadDayFirstAndBadTextGivesNoDate()
        {
            Assert.Equal(new DateTime(2025, 4, 1), CommonFnc.str2Date("1/4/2025"));
            Assert.Equal(new DateTime(2025, 4, 1), CommonFnc.str2Date("01-Apr-2025"));
            Assert.False(CommonFnc.ifDateIsValid("31/2/2025"));
            Assert.Equal(new DateTime(2026, 1, 31), CommonFnc.GetUniversalDateStr2Date("2026-01-31"));
        }

        [Fact]
        public void MsmeTypesMapBothWaysAndUnknownTextIsNone()
        {
            foreach (int code in CommonFnc.getMSMETypeCol())
                Assert.Equal(code, CommonFnc.getMSMETypeStr2Int(CommonFnc.getMSMETypeInt2Str(code)));
            Assert.Equal(2, CommonFnc.getMSMETypeStr2Int("small"));
            Assert.Equal(0, CommonFnc.getMSMETypeStr2Int("Large"));
            Assert.Equal("None", CommonFnc.getMSMETypeInt2Str(7));
        }
    }

    [Collection("ContextFactory")]
    public class DbContextLifecycleTests
    {
        [Fact]
        public void FormLoadScopeWithoutADataLayerIsANoOpAndNoOtherYearIsAvailable()
        {
            DbContextLifecycle.OpenFormLoadScopeFactory = null;
            DbContextLifecycle.OpenFinancialYearScopeFactory = null;
            DbContextLifecycle.FinancialYearAvailableCheck = null;
            using (DbContextLifecycle.openFormLoadScope()) { }
            Assert.False(DbContextLifecycle.financialYearAvailable(2024));
        }
    }
}
