using System;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using Controller.BusyObjects;
using Controller.Constants;
using Controller.DTOs;
using Controller.Interfaces;
using Controller.Registry;
using Controller.Services;
using Domain.Entities;
using Infrastructure.Initializer;
using Presentation.ViewModels;
using Tests.Infrastructure;
using Xunit;

namespace Tests.Reports
{
    /// <summary>
    /// F4 in the bank reconciliation register (FrmClrDate): the clearing date handed to the engine is kept in the
    /// company's data, where the voucher screens (getVchClearingStatus) and the bank reconciliation read it back.
    /// </summary>
    [Collection("ContextFactory")]
    public class BankRecoClearDateTests
    {
        private static readonly DateTime day = new DateTime(2025, 6, 10);
        private const int Bank = 14;

        private static long receipt()
        {
            var db = new InMemoryMasterDbContext();
            void master(int code, string name, int parent) => db.Master1Set.Add(new Master1Entity { Code = code, MasterType = 2, Name = name, ParentGroupCode = parent });
            master(10, "Cash", 111);
            master(11, "Ravi Traders", 116);
            master(Bank, "State Bank", 112);
            InfrastructureInitializer.RegisterRepositories(db);
            var dto = new InvoiceDTO { VchType = 14, VchNo = "R-1", Date = day, MasterName1 = "Ravi Traders" };
            dto.AccEntries.Add(new AccDetail { AccountName = "State Bank", AmountType = 1, AmtMainCur = 500 });
            dto.AccEntries.Add(new AccDetail { AccountName = "Ravi Traders", AmountType = 2, AmtMainCur = 500 });
            string err = "";
            long code = 0;
            Assert.True(new InvoiceService().createInvoice(dto, ref err, false, 0, ref code), err);
            return code;
        }

        /// <summary>As FrmClrDateViewModel.okExecute hands the date (0d to take it off) to the engine.</summary>
        private static void updateClearingDate(object date, long vchCode, int accCode)
        {
            object fi = BusyObj.fi1;
            fi.GetType().InvokeMember("UpdateClearingDate", BindingFlags.InvokeMethod, null, fi,
                new object[] { date, (int)vchCode, accCode, 1, (short)14, Bank, false, 0, "R-1" }, null);
        }

        [Fact]
        public void ClearingDate_KeptAndReadBack_UntilTakenOff()
        {
            long code = receipt();
            var reco = ServiceRegistry.Resolve<IBankRecoExportRepository>();

            updateClearingDate(day.AddDays(3), code, Bank);
            Assert.Equal(1, new InvoiceService().getVchClearingStatus(code));
            Assert.Equal(((long)code, day.AddDays(3)), reco.GetClearedBankEntries(Bank).Select(e => (e.VchId, e.ClearingDate)).Single());

            updateClearingDate(0d, code, 0);   // no ledger on the row: the register's bank
            Assert.Equal(0, new InvoiceService().getVchClearingStatus(code));
            Assert.Equal(code, reco.GetUnclearedBankEntries(Bank).Single().VchId);
        }

        [Fact]
        public void ClearingDate_OfAnAccountTheVoucherHasNoEntryOf_Refused()
        {
            long code = receipt();
            var ex = Assert.Throws<TargetInvocationException>(() => updateClearingDate(day, code, 10));
            Assert.IsType<COMException>(ex.InnerException);
            Assert.Equal(0, new InvoiceService().getVchClearingStatus(code));
        }

        [Fact]
        public void ClearedRowsSelectedTogether_WithAFrozenClearingDate_AreLocked()
        {
            receipt();
            var saved = CompSettings.FREEZE_INFO;
            CompSettings.FREEZE_INFO = new FreezeConfigDTO { DataFreezed = true, FreezeDate = day.AddDays(5) };
            try
            {
                var vm = Tests.Presentation.Bare.bare<FrmClrDateViewModel>();
                vm.ClearingDateCanBeChanged = vm.ClearEntryCanBeChanged = true;   // as its field initialisers set them
                vm.SetDataMultiple(new() { 1, 2 }, new() { Bank, Bank }, new() { 1, 1 }, new() { 14, 14 }, new() { day, day },
                    new() { "R-1", "R-2" }, new() { 14, 14 }, new() { 0, 0 }, Bank, day.AddDays(3));
                Assert.False(vm.ClearingDateCanBeChanged || vm.ClearEntryCanBeChanged);
            }
            finally { CompSettings.FREEZE_INFO = saved; }
        }
    }
}
