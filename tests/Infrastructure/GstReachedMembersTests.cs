using System;
using System.Collections.Generic;
using System.Linq;
using Controller.BusyObjects;
using Controller.Constants;
using Controller.DTOs;
using Controller.Interfaces;
using Controller.Registry;
using Controller.Services;
using Domain.Entities;
using Infrastructure.Initializer;
using Tests.Vouchers;
using Xunit;
using static Tests.Vouchers.VoucherTestData;

namespace Tests.Infrastructure
{
    /// <summary>
    /// The GST repository members the screens reach that were left refusing: the optional fields of vouchers
    /// updated on many vouchers at once, a material centre's from place for the transport details, and the
    /// original invoice of a purchase's debit/credit note found in a GSTR-2A file; through the services and
    /// repositories the screens resolve, over the test data layer.
    /// </summary>
    [Collection("ContextFactory")]
    public class GstReachedMembersTests
    {
        private static readonly DateTime day = new DateTime(2025, 6, 10);
        private const string SupplierGstin = "27AAAAA0000A1Z5";

        private static InMemoryMasterDbContext company()
        {
            var db = new InMemoryMasterDbContext();
            db.master(116, 1, "Sundry Debtors");
            db.master(11, 2, "Ravi Traders", 116);
            db.master(12, 2, "Sales");
            db.master(13, 2, "Mohan Stores", 116);
            db.master(50, MasterConstants.SERIES_MAST, "Main", 0, (short)VoucherConstants.SALE);
            db.MasterAddressInfoSet.Add(new MasterAddressInfoEntity { ID = 1, CMASTERID = "11", CTXREGCODE = SupplierGstin });
            InfrastructureInitializer.RegisterRepositories(db);
            return db;
        }

        private static long sale(string vchNo, string party, VchOtherInfoDTO info)
            => save(new InvoiceDTO { VchType = VoucherConstants.SALE, VchSeriesName = "Main", VchNo = vchNo, Date = day, MasterName1 = party, MasterName2 = "Sales", VchOtherInfoDetails = info });

        [Fact]
        public void VoucherOptionalFields_ListedByPeriodSavedAndReadBack()
        {
            company();
            string err = "";
            Assert.True(new VchConfigService().Save(new VchConfigDTO { VsCode = 50, NoOfFld = 2, OfDet = new List<VchOFDetDTO> { new VchOFDetDTO(), new VchOFDetDTO() } }, ref err), err);
            long ravi = sale("S-1", "Ravi Traders", new VchOtherInfoDTO { Transport = "Blue Dart", OFValues = new List<string> { "Order 7", "Red" } });
            sale("S-2", "Mohan Stores", new VchOtherInfoDTO());
            var gst = ServiceRegistry.Resolve<IGSTRepository>();

            // As the date-wise screen lists Ravi Traders' vouchers (account range 1) and saves an edited field.
            var row = gst.loadVouchersForDateWiseOF(day, day, VoucherConstants.SALE, 50, 1, 11).Single();
            Assert.Equal((ravi, 2), (row.tmpVchCode, row.tmpVchConfig.NoOfFld));
            var masterService = new MasterService();
            masterService.UpdateVchOptionalFieldsVals(row.tmpVchConfig, row.VchOtherInfoDetails);
            Assert.Equal(new[] { "Order 7", "Red" }, row.VchOtherInfoDetails.OFValues.Take(2));
            row.VchOtherInfoDetails.OFValues[1] = "Green";
            masterService.getVchOptionalFieldsVals(row.tmpVchConfig, row.VchOtherInfoDetails);
            Assert.True(gst.saveVchOptionalFields(row.tmpVchCode, row.VchOtherInfoDetails));
            Assert.Equal(2, gst.loadVouchersForDateWiseOF(day, day, VoucherConstants.SALE, 50, 0, 0).Count);

            // The voucher-wise screen reads them back; the voucher's other details are kept, and it opens with them.
            var info = gst.loadVchOtherInfoWithOF(ravi);
            Assert.Equal(("Order 7", "Green", "Blue Dart"), (info.OFValues[0], info.OFValues[1], info.Transport));
            Assert.Equal("Green", new InvoiceService().getInvoiceByCode(ravi, VoucherConstants.SALE).VchOtherInfoDetails.OFValues[1]);
            Assert.False(gst.saveVchOptionalFields(999, info));
        }

        [Fact]
        public void MaterialCentreAddress_SavedWithTheMasterGivesTheFromPlaceAndPin()
        {
            company();
            var service = new MCMastService();
            string err = "";
            var dto = new MCMastDTO { MasterType = 11, Name = "Bhiwandi Godown", Address = new AddressDTO { Address1 = "Plot 4", Station = "Bhiwandi", PINCode = "421302" } };
            Assert.True(service.saveMCMaster(dto, ref err), err);
            Assert.Equal(("Bhiwandi", "421302"), ServiceRegistry.Resolve<IGSTRepository>().getFromPlacePINFromMCMast(dto.Code));

            // Modified from the master screen, which opens it with its address.
            var open = service.getMCMasterByName(11, "Bhiwandi Godown");
            Assert.Equal(("Plot 4", "Bhiwandi"), (open.Address.Address1, open.Address.Station));
            open.Address.Station = "Thane";
            Assert.True(service.modifyMCMaster(11, "Bhiwandi Godown", open, ref err), err);
            Assert.Equal(("Thane", "421302"), ServiceRegistry.Resolve<IGSTRepository>().getFromPlacePINFromMCMast(dto.Code));
            Assert.Equal(("", ""), ServiceRegistry.Resolve<IGSTRepository>().getFromPlacePINFromMCMast(999));
        }

        [Fact]
        public void OriginalInvoiceOfAPurchaseNote_FoundAmongTheSuppliersGstr2AInvoices()
        {
            company();
            string json = "{\"b2b\":[{\"ctin\":\"" + SupplierGstin + "\",\"inv\":[{\"inum\":\"INV-9\",\"idt\":\"05-06-2025\",\"val\":590}]}]}";
            Assert.True((bool)BusyObj.fi1.SaveGSTReturnFiles(new object[] { 3 }, new object[] { json }, 135, true, false, 3, "")[0]);
            var invoices = ServiceRegistry.Resolve<IInvoiceRepository>();

            // As the debit/credit note screen asks when the books have no such purchase.
            string hsn = "", unit = "";
            DateTime date = DateTime.MinValue;
            Assert.True(invoices.purchaseVchnoExistInB2b("Main", 11, " inv-9", ref hsn, ref unit, ref date));
            Assert.Equal((new DateTime(2025, 6, 5), "", ""), (date, hsn, unit));
            Assert.False(invoices.purchaseVchnoExistInB2b("Main", 11, "INV-10", ref hsn, ref unit, ref date));
            Assert.False(invoices.purchaseVchnoExistInB2b("Main", 13, "INV-9", ref hsn, ref unit, ref date));   // a party with no GSTIN
        }
    }
}
