// The negative-cash warning at login (MainWindowViewModel.checkNegativeCashAtStartup) over the cash saved by
// vouchers. The main window's view model is made without its constructor, which needs WPF.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization;
using Controller.Constants;
using Controller.DTOs;
using Controller.Interfaces;
using Controller.Services;
using Infrastructure.Repositories.EF;
using Presentation.ViewModels;
using Xunit;

namespace Tests.Vouchers
{
    [Collection("ContextFactory")]
    public class NegativeCashWarningTests : VoucherTestData
    {
        private static readonly DateTime day = new DateTime(2025, 6, 2);

        public NegativeCashWarningTests()
        {
            register<IInvoiceRepository>(new InvoiceRepository(db));
            register<IMasterServiceRepository>(new MasterServiceRepository(db));
            register<IWarningAlarmRepository>(new WarningAlarmRepository(db));
            db.master(111, 1, "Cash-in-hand");
            db.master(10, 2, "Cash", 111);
            db.master(11, 2, "Ravi Traders", 116);
            db.master(50, 21, "Main", option1: 14);
            db.master(51, 21, "Main", option1: 19);
            CompanyConfig.curFYEndDate = new DateTime(2026, 3, 31);
        }

        private static void cashVoucher(short vchType, double amount)
        {
            var dto = new InvoiceDTO { VchType = vchType, VchSeriesName = "Main", VchNo = vchType + "-" + amount, Date = day, tmpVchConfig = new VchConfigDTO() };
            dto.AccEntries.Add(new AccDetail { AccountName = "Cash", AmountType = vchType == 14 ? 1 : 2, AmtMainCur = amount });
            dto.AccEntries.Add(new AccDetail { AccountName = "Ravi Traders", AmountType = vchType == 14 ? 2 : 1, AmtMainCur = amount });
            save(dto);
        }

        private static List<(string title, string message)> loginWarnings(int negativeCashStartup)
        {
            string err = "";
            Assert.True(new CompanyService().saveWarningAlarm(new WarningAlarmDTO { NegativeCashStartup = negativeCashStartup }, ref err), err);
            var warnings = new List<(string title, string message)>();
            var main = FormatterServices.GetUninitializedObject(typeof(MainWindowViewModel));
            typeof(MainWindowViewModel).GetMethod("checkNegativeCashAtStartup", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(main, new object[] { warnings });
            return warnings;
        }

        [Fact]
        public void CashReceiptRaisesNoWarning_APaymentBeyondTheCashDoes_AndTheSwitchOffRaisesNone()
        {
            cashVoucher(14, 1000);
            Assert.Empty(loginWarnings(1));

            cashVoucher(19, 1500);
            var warning = Assert.Single(loginWarnings(1));
            Assert.Equal("Negative Cash Balance !", warning.title);
            Assert.Contains("-500", warning.message);

            Assert.Empty(loginWarnings(0));
        }
    }
}
