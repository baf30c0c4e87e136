using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Controller.BusyObjects;
using Controller.Constants;
using Controller.DTOs;
using Controller.Interfaces;
using Controller.Printing.Services;
using Controller.Registry;
using Controller.Services;
using Domain.Entities;
using Infrastructure.Database.DatabaseContext;
using Infrastructure.Initializer;
using Infrastructure.Repositories.EF;
using Newtonsoft.Json.Linq;
using Tests.Vouchers;
using Xunit;
using static Tests.Vouchers.VoucherTestData;

namespace Tests.Infrastructure
{
    /// <summary>
    /// The GST return files, HSN lists, ITC and IMS tagging, print settings, TDS references and the carrying of
    /// pending ITC, through the services and repositories the screens call, on the repositories
    /// InfrastructureInitializer registers over the test data layer.
    /// </summary>
    [Collection("ContextFactory")]
    public class GstPrintTdsFamiliesTests
    {
        private static readonly DateTime day = new DateTime(2025, 6, 10);
        private const string SupplierGstin = "27AAAAA0000A1Z5";

        /// <summary>A company with a supplier (with its GSTIN), accounts, an item and a TDS category, its repositories registered.</summary>
        private static InMemoryMasterDbContext company()
        {
            var db = new InMemoryMasterDbContext();
            db.master(117, 1, "Sundry Creditors");
            db.master(10, 2, "Cash");
            db.master(11, 2, "Ravi Traders", 117);
            db.master(12, 2, "Purchase");
            db.master(13, 2, "Contract Exp");
            db.master(14, 2, "TDS Payable");
            db.master(20, 6, "Pen");
            db.master(60, 22, "194C Contractors");
            db.MasterAddressInfoSet.Add(new MasterAddressInfoEntity { ID = 1, CMASTERID = "11", CTXREGCODE = SupplierGstin });
            InfrastructureInitializer.RegisterRepositories(db);
            return db;
        }

        /// <summary>A purchase of 10 pens from Ravi Traders with 90 of input tax, as the invoice screen gives it.</summary>
        private static InvoiceDTO purchase(string vchNo, DateTime date)
        {
            var dto = new InvoiceDTO { VchType = VoucherConstants.PURCHASE, VchNo = vchNo, Date = date, MasterName1 = "Ravi Traders", MasterName2 = "Purchase" };
            dto.ItemEntries.Add(new ItemDetail { ItemName = "Pen", Qty = 10, Price = 50, Amt = 500, STPercent = 18, STAmount = 90 });
            return dto;
        }

        [Fact]
        public void Gstr2AFile_KeptThroughTheEngineLoadedBackAndItsPurchaseTagged()
        {
            company();
            long code = save(purchase("P-17", day));
            var itcPending = ServiceRegistry.Resolve<IITCPendingRepository>();
            Assert.Equal((code, 90.0), itcPending.getITCPendingVchDet().Select(r => ((long)r.L1, r.D1)).Single());

            // As the download screen hands a downloaded month (June: financial month 3) to the engine.
            string json = "{\"b2b\":[{\"ctin\":\"" + SupplierGstin + "\",\"inv\":[{\"inum\":\"P-17\",\"idt\":\"10-06-2025\",\"val\":590,\"itms\":[{\"itm_det\":{\"txval\":500,\"iamt\":90}}]}]}]}";
            object[] saved = BusyObj.fi1.SaveGSTReturnFiles(new object[] { 3 }, new object[] { json }, 135, true, false, 3, "");
            Assert.True((bool)saved[0]);
            saved = BusyObj.fi1.SaveGSTReturnFiles(new object[] { 3 }, new object[] { json }, 135, true, false, 3, "");

            var gst = ServiceRegistry.Resolve<IGSTRepository>();
            var file = gst.loadGSTR2AFile(0, 135, true).Single();   // one file a month: the second save replaced the first
            Assert.Equal(3, file.I1);
            Assert.Equal(file.S1, gst.loadGSTR2AFileNew(1, 3, 0, 135, false).Single().S1);
            Assert.Empty(gst.loadGSTR2AFileNew(4, 12, 0, 135, false));
            Assert.Empty(gst.loadGSTR2AFile(1, 135, true));   // nothing saved from a file yet
            // As the save screen hands the engine a JSON file the user browsed to.
            string path = Path.Combine(Path.GetTempPath(), "gstr2a-" + Guid.NewGuid().ToString("N") + ".json");
            File.WriteAllText(path, json);
            try { Assert.True((bool)BusyObj.fi1.SaveGSTReturnFiles(new object[] { 3 }, new object[] { path }, 135, false, false, 0)[0]); }
            finally { File.Delete(path); }
            Assert.Equal(json, gst.loadGSTR2AFile(1, 135, true).Single().S1);
            Assert.Empty(gst.loadGSTR2AFile(0, 143, true));   // nor a GSTR-2B

            // The supplier's invoice in the file is the purchase; the GSTR-2 invoice tagging marks its ITC claimed in June.
            var invoice = JObject.Parse(file.S1)["b2b"].Single(p => (string)p["ctin"] == SupplierGstin)["inv"].Single();
            var vch = new InvoiceService().getInvoiceByCode(code, VoucherConstants.PURCHASE);
            Assert.Equal(vch.VchNo, (string)invoice["inum"]);
            Assert.Equal(VoucherConstants.PURCHASE, gst.getVchTypeFromVchCode(code, out string noVch));
            Assert.Equal("", noVch);
            gst.updateITCClaimedStatusInTable(true, VoucherConstants.PURCHASE, code, "", day, "", day, 1, 3, false, 1, 3, 2025, out string err);
            Assert.Equal("", err);
            Assert.Empty(itcPending.getITCPendingVchDet());
            gst.updateITCClaimedStatusInTable(true, VoucherConstants.PURCHASE, 999, "", day, "", day, 1, 3, false, 1, 3, 2025, out err);
            Assert.Equal("Voucher not found.", err);

            gst.deleteGSTR2AFile(3, 0, 135);
            Assert.Empty(gst.loadGSTR2AFile(0, 135, true));
        }

        [Fact]
        public void HsnLists_TheItemsCodesWithTheirUnits()
        {
            var db = company();
            string err = "";
            Assert.True(new GroupService().CreateGroup(MasterConstants.IGRP_MAST, new GroupMastDTO { Name = "Stationery" }, ref err), err);
            Assert.True(new UnitMasterService().createUnitMaster(new UnitMastDTO { Name = "Pcs" }, ref err), err);
            Assert.True(new UnitMasterService().createUnitMaster(new UnitMastDTO { Name = "Box" }, ref err), err);
            var items = new ItemService();
            void item(string name, string group, string hsn, string unit)
                => Assert.True(items.createItem(new ItemDTO { Name = name, ParentGroup = group, HSNCode = hsn, MainUnit = unit, MainUnitName = unit }, ref err), err);
            item("Ball Pen", "Stationery", "9608", "Pcs");
            item("Marker", "Stationery", "9608", "Pcs");
            item("Pencil", "Stationery", "9609", "Pcs");
            item("Eraser", "Stationery", "", "Pcs");
            item("Ink", null, "3215", "Box");
            var gst = ServiceRegistry.Resolve<IGSTRepository>();
            gst.saveHSNCodeDesc(new List<GeneralDTO> { new GeneralDTO { S1 = "9608", S2 = "Ball point pens" } });
            int pcs = db.Master1Set.Single(m => m.Name == "Pcs").Code, box = db.Master1Set.Single(m => m.Name == "Box").Code;

            // The bulk HSN validation of the group: its items' codes, blank ones too, with the saved descriptions.
            int stationery = db.Master1Set.Single(m => m.Name == "Stationery").Code;
            Assert.Equal(new[] { ("", "", pcs), ("9608", "Ball point pens", pcs), ("9609", "", pcs) },
                gst.getHSNDataForBulk(stationery).Select(r => (r.S1, r.S2, r.L1)).ToArray());
            Assert.Equal(4, gst.getHSNDataForBulk(0).Count);
            // The HSN description screen's load: every code with its unit.
            Assert.Equal(new[] { ("3215", box, "Box"), ("9608", pcs, "Pcs"), ("9609", pcs, "Pcs") },
                gst.getDistinctHSNAndUnitCodes().Select(r => (r.S1, r.L1, r.S3)).ToArray());
        }

        [Fact]
        public void HsnDescriptionScreen_RowWithCodeAndUnitButNoDescription_NotPassed()
        {
            var vm = Tests.Presentation.Bare.bare<global::Presentation.ViewModels.ComCodeDescViewModel>();
            var rows = Enumerable.Range(0, 999).Select(_ => new GeneralDTO()).ToArray();
            rows[0] = new GeneralDTO { S1 = "9608", S3 = "Pcs", S2 = "" };
            vm.GetType().GetField("udtData", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(vm, rows);
            // The refusal's message is a WPF popup, which does not load under Mono.
            bool passed;
            try { passed = (bool)Tests.Presentation.Bare.call(vm, "validData", (object)null); }
            catch (System.Reflection.TargetInvocationException e) when (e.InnerException is FileNotFoundException) { passed = false; }
            Assert.False(passed);
        }

        [Fact]
        public void ImsTagging_ActionsCountedPerTypeAndTheVouchersITCFollowsItsInputType()
        {
            var db = company();
            string savedGstin = CompSettings.GSTNo;
            CompSettings.GSTNo = "03CCCCC2222C1Z5";
            try
            {
                db.MasterAddressInfoSet.Add(new MasterAddressInfoEntity { ID = 2, CMASTERID = "13", CTXREGCODE = "29BBBBB1111B1Z5" });
                // The purchase account is of section 17(5): an accepted invoice gets that ITC status, not "claimed".
                db.ConfigSet.Add(new ConfigEntity { RecType = AccountRepository.RECTYPE_ACCOUNT_DTO, Code = 12, Value = "{\"InputType\":1}" });
                long code = save(purchase("P-1", day));
                var gst = ServiceRegistry.Resolve<IGSTRepository>();

                // As FrmIMSInvoiceTaggingViewModel.UpdateIMSDataStatus saves an acceptance.
                int itcStatus = global::Controller.Helpers.GSTFunc.GetITCStatusFromInputType(gst.getInputTypeFromVchCode(code));
                gst.updateIMSStatusInTable("A", "P-1", SupplierGstin, 1);
                gst.updateITCStatusMonthInTable(true, VoucherConstants.PURCHASE, "P-1", itcStatus, 3, code);
                Assert.Equal(2, ((GSTRepository)gst).getVchITCTag(code).Status);
                gst.updateIMSStatusInTable("R", "P-2", SupplierGstin, 1);
                gst.updateIMSStatusInTable("A", "P-2", SupplierGstin, 1);   // its action changed
                gst.updateIMSStatusInTable("P", "CN-1", SupplierGstin, 5);
                gst.updateIMSStatusInTable("N", "X-9", "29BBBBB1111B1Z5", 1);

                List<(int, int, int, int, int)> summary(IMSSummaryInputDTO input)
                    => gst.getIMSSummaryData(input, "03CCCCC2222C1Z5").Select(s => (s.TranType, s.NoActionCount, s.AcceptCount, s.RejectCount, s.PendingCount)).ToList();
                Assert.Equal(new[] { (1, 1, 2, 0, 0), (2, 0, 0, 0, 1) }, summary(new IMSSummaryInputDTO { IMSStatusStr = "All", SectionStr = "All", ReportDateMode = 1 }));
                Assert.Equal(new[] { (1, 0, 2, 0, 0) }, summary(new IMSSummaryInputDTO { IMSStatusStr = "Accepted", SectionStr = "All" }));
                Assert.Equal(new[] { (2, 0, 0, 0, 1) }, summary(new IMSSummaryInputDTO { IMSStatusStr = "All", SectionStr = "B2B-CN" }));
                Assert.Equal(new[] { (1, 1, 0, 0, 0) }, summary(new IMSSummaryInputDTO { IMSStatusStr = "All", SectionStr = "All", FilterOnParty = true, PartyCode = 13 }));
                Assert.Empty(gst.getIMSSummaryData(new IMSSummaryInputDTO { IMSStatusStr = "All", SectionStr = "All" }, "07DDDDD3333D1Z5"));
            }
            finally
            {
                CompSettings.GSTNo = savedGstin;
            }
        }

        [Fact]
        public void LandscapeMode_SavedReadAndReset()
        {
            var print = new PrintingService(new PrintRepository(new InMemoryMasterDbContext()));
            bool notFound = false;
            Assert.False(print.getLandscapeMode(7, ref notFound));
            Assert.True(notFound);

            print.saveLandscapeMode(7, true);
            Assert.True(print.getLandscapeMode(7, ref notFound));
            Assert.False(notFound);
            print.saveLandscapeMode(7, false);
            Assert.False(print.getLandscapeMode(7, ref notFound));
            Assert.False(notFound);   // portrait is saved, not missing
            Assert.False(print.getLandscapeMode(8, ref notFound));
            Assert.True(notFound);

            print.saveLandscapeMode(7, true, false, true);
            print.getLandscapeMode(7, ref notFound);
            Assert.True(notFound);
        }

        [Fact]
        public void TdsReference_DeductedPartlyPaidAndFreedWhenThePaymentIsDeleted()
        {
            company();
            // A contract bill with TDS deducted, as CreateAccVchDoubleEntryViewModel.populateDTO gives it after the TDS screen.
            InvoiceDTO bill(List<TDSInfoDTO> tds)
            {
                var dto = new InvoiceDTO { VchType = VoucherConstants.JOURNAL, VchNo = "J-1", Date = day, TDSDets = tds?.Cast<object>().ToList() };
                dto.AccEntries.Add(new AccDetail { AccountName = "Contract Exp", AmountType = 1, AmtMainCur = 10000 });
                dto.AccEntries.Add(new AccDetail { AccountName = "Ravi Traders", AmountType = 2, AmtMainCur = 9900 });
                dto.AccEntries.Add(new AccDetail { AccountName = "TDS Payable", AmountType = 2, AmtMainCur = 100 });
                return dto;
            }
            long billCode = save(bill(new List<TDSInfoDTO> { new TDSInfoDTO { Method = 1, RefNo = "J-1", AccName = "Ravi Traders", TDSCategory = "194C Contractors", VchAmt = 10000, TDSRate = 1, TdsAmt = 100, EntryDate = day, DateOfCredit = day } }));
            var tds = ServiceRegistry.Resolve<ITDSRepository>();
            var made = tds.loadTDSDetForVoucher(billCode).Single();
            long refCode = made.TmpRefCode;
            Assert.True(refCode > 0);
            Assert.Equal(("J-1", 100.0), (made.RefNo, made.TdsAmt));
            Assert.False(tds.isValidNewTDSRef("j-1", 60, 0, out string err));   // another voucher may not repeat it
            Assert.True(tds.isValidNewTDSRef("J-1", 60, billCode, out err));
            Assert.Equal(11, tds.getExpCodeFromRefCodeOfTDS(refCode));

            // A payment of 60 of it, as TDSPaymentFormViewModel adjusts a pending reference.
            var pending = tds.getTDSPendingRef(60, 0, day).Single();
            Assert.Equal((refCode, 100.0), (pending.TmpRefCode, pending.TdsAmt));
            Assert.Empty(tds.getTDSPendingRef(60, 13, day));
            Assert.True(tds.validateTDSAdjRef(refCode, 60, 1, 0, out err), err);
            var pay = new InvoiceDTO { VchType = VoucherConstants.PAYMENT, VchNo = "PY-1", Date = day };
            pay.AccEntries.Add(new AccDetail { AccountName = "TDS Payable", AmountType = 1, AmtMainCur = 60 });
            pay.AccEntries.Add(new AccDetail { AccountName = "Cash", AmountType = 2, AmtMainCur = 60 });
            pay.TDSDets = new List<object> { new TDSInfoDTO { Method = 2, TmpRefCode = refCode, RefNo = "J-1", TDSCategory = "194C Contractors", TdsAmt = 60, EntryDate = day } };
            long payCode = save(pay);

            Assert.True(tds.ifNewTDSRefAdjudted(refCode));
            Assert.Equal(40, tds.getTDSRefBalanceAmount(refCode).TdsAmt);
            Assert.Equal(100, tds.getTDSRefBalanceAmount(refCode, true).TdsAmt);
            Assert.Equal(40, tds.getTDSPendingRef(60, 11, day).Single().TdsAmt);
            Assert.Equal(60, tds.loadTDSAdjustmentsForVoucher(payCode).Single().TdsAmt);
            Assert.False(tds.ifNewTDSRefHasZeroBalance(refCode, false));

            // Modified with the details loaded back, the bill keeps its reference.
            Assert.Equal(billCode, save(bill(tds.loadTDSDetForVoucher(billCode)), billCode));
            Assert.Equal(refCode, tds.loadTDSDetForVoucher(billCode).Single().TmpRefCode);
            // Modified without opening the TDS screen, it keeps its details too.
            save(bill(null), billCode);
            Assert.Equal(1, tds.getTDSCountForVoucher(billCode));

            string delErr = "";
            Assert.True(new InvoiceService().delete(payCode, VoucherConstants.PAYMENT, ref delErr), delErr);
            Assert.False(tds.ifNewTDSRefAdjudted(refCode));
            Assert.Equal(100, tds.getTDSRefBalanceAmount(refCode).TdsAmt);
            Assert.Equal(0, tds.getTDSCountForVoucher(payCode));
        }

        [Fact]
        public void PendingItc_CarriedIntoTheNextYearOnceItsPartiesExistThere()
        {
            string dataPath = Path.Combine(Path.GetTempPath(), "itc-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(dataPath, "0001"));
            var savedOpen = ContextFactory.openAccessFile;
            var years = new Dictionary<int, InMemoryMasterDbContext> { { 2025, new InMemoryMasterDbContext() }, { 2026, new InMemoryMasterDbContext() } };
            foreach (int y in years.Keys) File.WriteAllText(Path.Combine(dataPath, "0001", "DB" + y + ".bds"), "");
            ContextFactory.openAccessFile = path => years[int.Parse(Path.GetFileNameWithoutExtension(path).Substring(2))];
            try
            {
                var db = years[2025];
                db.Master1Set.Add(new Master1Entity { Code = 11, MasterType = MasterConstants.ACC_MAST, Name = "Ravi Traders" });
                db.Master1Set.Add(new Master1Entity { Code = 20, MasterType = MasterConstants.ITEM_MAST, Name = "Pen" });
                ContextFactory.SetThreadDbContext(null);
                InfrastructureInitializer.Initialize(false, false, "0001", 2025, dataPath, false);
                long pending = save(purchase("P-1", new DateTime(2025, 5, 10)));
                long claimed = save(purchase("P-2", new DateTime(2025, 5, 11)));
                ServiceRegistry.Resolve<IGSTRepository>().updateITCClaimedStatusInTable(true, 2, claimed, "", day, "", day, 1, 2, false, 0, 0, 0, out string err);
                // An entry the year before carried into this one, still pending.
                db.GSTITCPendingVchDetSet.Add(new GSTITCPendingVchDetEntity { Number1 = 7, Number2 = 2024, ShortValue = 2, Text1 = "Ravi Traders", Text2 = "OLD-7", Date1 = new DateTime(2025, 2, 1), Amount1 = 50, OptionalShort1 = 0 });

                var svc = new ITCPendingService();
                var rows = svc.GetITCPendingVchDet(out bool mastersOk);
                Assert.Equal(new[] { "P-1", "OLD-7" }, rows.Select(r => r.S2));
                Assert.False(mastersOk);   // the party is not in the next year yet

                var next = years[2026];
                next.Master1Set.Add(new Master1Entity { Code = 11, MasterType = MasterConstants.ACC_MAST, Name = "Ravi Traders" });
                rows = svc.GetITCPendingVchDet(out mastersOk);
                Assert.True(mastersOk);
                svc.UpdateITCPendingVchs(svc.GetITCPendingVchDet4CurYear(rows));
                svc.UpdateITCPendingVchs(svc.GetITCPendingVchDet4CurYear(rows));   // carried again: replaced, not doubled
                Assert.Equal(new[] { ((int)pending, 2025, 90.0), (7, 2024, 50.0) },
                    next.GSTITCPendingVchDetSet.ToList().OrderByDescending(r => r.Number2).Select(r => (r.Number1, r.Number2, r.Amount1 ?? 0)).ToArray());
                Assert.Equal(2, new ITCPendingRepository(next).getITCPendingVchDet().Count);

                // Next year the carried purchase is tagged as claimed and is no longer pending there.
                new GSTRepository(next).updateITCClaimedStatusInTable(true, 2, pending, "", day, "2025", day, 1, 1, false, 0, 0, 0, out err);
                Assert.Equal("", err);
                Assert.Equal(new[] { "OLD-7" }, new ITCPendingRepository(next).getITCPendingVchDet().Select(r => r.S2));
            }
            finally
            {
                ContextFactory.openAccessFile = savedOpen;
                ContextFactory.SetThreadDbContext(null);
                DbContextLifecycle.OpenFormLoadScopeFactory = null;
                DbContextLifecycle.OpenFinancialYearScopeFactory = null;
                DbContextLifecycle.FinancialYearAvailableCheck = null;
                Directory.Delete(dataPath, true);
            }
        }
    }
}
