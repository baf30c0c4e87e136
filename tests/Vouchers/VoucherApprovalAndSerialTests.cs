using System;
using System.Collections.Generic;
using System.Linq;
using Controller.Constants;
using Controller.DTOs;
using Controller.Interfaces;
using Controller.Registry;
using Controller.Services;
using Domain.Entities;
using Infrastructure.Repositories.EF;
using Xunit;

namespace Tests.Vouchers
{
    /// <summary>
    /// What a voucher saved through InvoiceService leaves for the approval screen (frmApproval, M10-31)
    /// and for the serial-number and parameter entries, on the repositories over the test data layer.
    /// </summary>
    [Collection("ContextFactory")]
    public class VoucherApprovalAndSerialTests : VoucherTestData
    {
        private readonly InvoiceService service = new InvoiceService();
        private readonly string oldUser = GlobalVars.currUser;
        private readonly bool oldApproval = CompSettings.EnableAuthorisation;
        private static readonly DateTime day = new DateTime(2025, 6, 10);

        public VoucherApprovalAndSerialTests()
        {
            register<IInvoiceRepository>(new InvoiceRepository(db));
            register<IMasterServiceRepository>(new MasterServiceRepository(db));
            db.Master1Set.Add(new Master1Entity { Code = 116, MasterType = 1, Name = "Sundry Debtors" });
            db.Master1Set.Add(new Master1Entity { Code = 11, MasterType = 2, Name = "Ravi Traders", ParentGroupCode = 116 });
            db.Master1Set.Add(new Master1Entity { Code = 12, MasterType = 2, Name = "Sales" });
            db.Master1Set.Add(new Master1Entity { Code = 20, MasterType = 6, Name = "Phone" });
            db.Master1Set.Add(new Master1Entity { Code = 30, MasterType = 11, Name = "Main Store" });
            db.Master1Set.Add(new Master1Entity { Code = 50, MasterType = 21, Name = "Main", Option1 = 9 });
            db.UserProfileSet.Add(new UserProfileEntity { userId = 1, userName = "ANIL", isSuperUser = true });
            db.UserProfileSet.Add(new UserProfileEntity { userId = 2, userName = "RITA" });
        }

        public override void Dispose()
        {
            GlobalVars.currUser = oldUser;
            CompSettings.EnableAuthorisation = oldApproval;
            base.Dispose();
        }

        private static InvoiceDTO sale(string no, params ItemDetail[] items)
        {
            var dto = new InvoiceDTO { VchType = 9, VchSeriesName = "Main", VchNo = no, Date = day, MasterName1 = "Ravi Traders", MasterName2 = "Sales", ConMCName = "Main Store" };
            dto.ItemEntries.AddRange(items);
            return dto;
        }

        [Fact]
        public void VoucherSavedByANonApprover_IsListedForApproval_ApprovedAndNoLongerPending()
        {
            CompSettings.EnableAuthorisation = true;
            new MasterService().SaveAuthorisationData(new List<AuthorisationRowDTO> { new AuthorisationRowDTO { Type = 9, Users = new List<string> { "Suresh" }, RestrictPrintEmailSMS = true } }, 1);
            new MasterService().SaveAuthorisationData(new List<AuthorisationRowDTO> { new AuthorisationRowDTO { MasterType = 2, Users = new List<string> { "Suresh" } } }, 0);
            var repo = ServiceRegistry.Resolve<IMasterServiceRepository>();
            DateTime from = new DateTime(2025, 4, 1), to = new DateTime(2026, 3, 31);

            GlobalVars.currUser = "RITA";
            long code = save(sale("S-1", new ItemDetail { ItemName = "Phone", Qty = 1, Price = 900, Amt = 900 }));
            string err = "";
            Assert.True(new AccountService(new AccountRepository(db)).createAccount(new AccountDTO { Name = "Mohan" }, ref err), err);
            Assert.Equal("Mohan", repo.getPendingApprovalMasters(false, "Suresh", false).Single().MasterName);
            Assert.Equal(code, repo.getPendingApprovalVouchers(9, 0, from, to, false, "Suresh", false).Single().VchCode);
            Assert.Equal((2, false), repo.resolveVoucherApproval(code, 9, 50, "RITA"));
            Assert.Equal((2, true), repo.resolveVoucherApproval(code, 9, 50, "Suresh"));
            Assert.Equal(2, service.getInvoiceByCode(code, 9).ApprovalDetails.ApprovalStatus);

            Assert.Equal(1, repo.approveVouchers(new[] { (int)code }, "Suresh", "ok"));
            Assert.Empty(repo.getPendingApprovalVouchers(9, 0, from, to, false, "Suresh", false));
            Assert.False(repo.vchLeftForApproval(9, code));
            Assert.Equal((1, true), repo.resolveVoucherApproval(code, 9, 50, "RITA"));
            Assert.Equal("Suresh", service.getInvoiceByCode(code, 9).ApprovalDetails.ApprovedBy);

            // Modified by a non-approver it waits again; the super user's save and a type with no row need no approval.
            save(sale("S-1", new ItemDetail { ItemName = "Phone", Qty = 2, Price = 900, Amt = 1800 }), code);
            Assert.True(repo.vchLeftForApproval(9, code));
            GlobalVars.currUser = "ANIL";
            Assert.False(repo.vchLeftForApproval(9, save(sale("S-2", new ItemDetail { ItemName = "Phone", Qty = 1, Price = 900, Amt = 900 }))));
            CompSettings.EnableAuthorisation = false;
            GlobalVars.currUser = "RITA";
            int plain = (int)save(sale("S-3"));
            Assert.Equal(0, db.Tran1Set.Single(t => t.VchCode == plain).ApprovalStatus);
        }

        [Fact]
        public void SerialsAndParameters_OfAPurchase_ArePendingUntilSold_AndComeBackWithTheVoucher()
        {
            var purchase = new InvoiceDTO { VchType = 2, VchNo = "P-1", Date = day, MasterName1 = "Ravi Traders", ConMCName = "Main Store" };
            purchase.ItemEntries.Add(new ItemDetail
            {
                ItemName = "Phone", Qty = 3, Price = 800, Amt = 2400,
                ItemSerialNoDet = new[] { "SN-1", "SN-2", "SN-3" }.Select(s => (ItemSerialNoDataDTO)new ItemSerialNoDetail { SerialNo = s, MainQty = 1, MRP = 999 }).ToList(),
                // As the stock journal hands them (MultiParamStockDet), two rows of the parameter entry.
                MultiParamStockDet = new List<object> { new ParamStockDetails { Param1 = "Red", MainQty = 2, BCN = "B1" }, new ParamStockDetails { Param1 = "Blue", MainQty = 1 } }
            });
            long pCode = save(purchase);
            var repo = ServiceRegistry.Resolve<IMasterServiceRepository>();
            Assert.Equal(new[] { "SN-1", "SN-2", "SN-3" }, repo.getPendingItemSerialNumbers(20, 30, 0, day).Select(s => s.SerialNo));

            var sold = new ItemDetail
            {
                ItemName = "Phone", Qty = 1, Price = 900, Amt = 900,
                ItemSerialNoDet = new List<ItemSerialNoDataDTO> { new ItemSerialNoDetail { SerialNo = "SN-2", MainQty = 1 } },
                ParamStockEntries = new List<ParamStockDetails> { new ParamStockDetails { Param1 = "Red", MainQty = 1, BCN = "B1" } }
            };
            long sCode = save(sale("S-1", sold));
            Assert.Equal(new[] { "SN-1", "SN-3" }, repo.getPendingItemSerialNumbers(20, 30, 0, day).Select(s => s.SerialNo));
            Assert.Equal(new[] { ("Red", 1.0), ("Blue", 1.0) }, repo.getPendingItemParamStockForVch(20, 30, 0, day, 9, 0, 0).Select(p => (p.Param1, p.tmpBalance1)));

            var open = service.getInvoiceByCode(pCode, 2).ItemEntries.Single();
            Assert.Equal(new[] { ("SN-1", 1.0, 999.0), ("SN-2", 1.0, 999.0), ("SN-3", 1.0, 999.0) }, open.ItemSerialNoDet.Select(s => (s.SerialNo, s.MainQty, s.MRP)));
            Assert.Equal(new[] { ("Red", 2.0, "B1"), ("Blue", 1.0, "") }, open.ParamStockEntries.Select(p => (p.Param1, p.MainQty, p.BCN)));
            Assert.Equal("SN-2", service.getInvoiceByCode(sCode, 9).ItemEntries.Single().ItemSerialNoDet.Single().SerialNo);

            // Modified to sell SN-3 instead; deleted, nothing of it stays pending or sold.
            sold.ItemSerialNoDet = new List<ItemSerialNoDataDTO> { new ItemSerialNoDetail { SerialNo = "SN-3", MainQty = 1 } };
            save(sale("S-1", sold), sCode);
            Assert.Equal(new[] { "SN-1", "SN-2" }, repo.getPendingItemSerialNumbers(20, 30, 0, day).Select(s => s.SerialNo));
            string err = "";
            Assert.True(service.delete(sCode, 9, ref err), err);
            Assert.Equal(3, repo.getPendingItemSerialNumbers(20, 30, 0, day).Count);
            Assert.Equal(3, repo.getPendingItemParamStockForVch(20, 30, 0, day, 9, 0, 0).Sum(p => p.tmpBalance1));
        }
    }
}
