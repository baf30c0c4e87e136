// Rules below the screens: the voucher configuration's stored codes (FrmVchConfigChild), the inward serial-number
// entry (ItemSNQtyIn), the advance-reference adjustment (GSTAdvanceRefAdjust), the import screens' master lists,
// the OCR bill sundry defaults, a stock parameter row's price (MultiStockParamInput) and the copy vouchers dates.
using System.Collections.Generic;
using System.Linq;
using Controller.Authorization.AuthServices;
using Controller.Authorization.UserDTOs;
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Interfaces;
using Controller.OCR;
using Controller.Printing.Barcode_Printing.Services;
using Controller.Registry;
using Controller.Services;
using Domain.Entities;
using Infrastructure.Repositories.EF;
using Tests.Infrastructure;
using Xunit;

namespace Tests.Presentation
{
    public class MasterAndVoucherScreenRulesTests
    {
        [Fact]
        public void VchConfig_OptionTextsGoBackToTheStoredCodes()
        {
            // The series configuration stores the screen's option positions; text it does not know is the first.
            Assert.Equal(1, CommonFnc.keyFieldStr2Type(CommonFnc.keyFieldType2Str(1)));
            Assert.Equal(1, CommonFnc.smConsiderStr2Type("Consolidate"));
            Assert.Equal(0, CommonFnc.dateStr2Type("nonsense"));
            Assert.Equal((int)ModMain.fieldType.semiVariableType, CommonFnc.tranTypeStr2Mode("Semi-Variable"));
            Assert.Equal((int)ModMain.fieldType.variableType, CommonFnc.tranTypeStr2Mode(""));
            // Material issue and receipt name the same codes differently; a name alone still gives its code back.
            Assert.Equal(4, CommonFnc.mimrTranStr2Type(CommonFnc.mimrTranType2Str(4, VoucherConstants.MATERIAL_RECEIPT)));
            Assert.Equal(4, CommonFnc.mimrTranStr2Type(CommonFnc.mimrTranType2Str(4, VoucherConstants.MATERIAL_ISSUE)));
            Assert.Equal(6, CommonFnc.spsrprTranStr2Type(CommonFnc.spsrprTranType2Str(6)));
        }

        private static ItemSerialNoDataDTO sn(string no, int gridSn) => new ItemSerialNoDataDTO { SerialNo = no, GridSN = gridSn };

        [Fact]
        public void SerialEntry_ChecksDuplicatesQuantityAndGaps()
        {
            var svc = new ItemSerialNoService();
            var input = new ItemSerialNoInputDTO { MainQty = 3 };

            var dup = svc.ValidateSerialNumbers(new List<ItemSerialNoDataDTO> { sn("A1", 1), sn("a1", 2) }, input);
            Assert.False(dup.IsValid);
            Assert.Contains("Row No. 1 - 2", dup.ErrorMessage);
            Assert.False(svc.ValidateSerialNumbers(new List<ItemSerialNoDataDTO> { sn("A1", 1), sn("A2", 2), sn("A3", 3), sn("A4", 4) }, input).IsValid);
            var fewer = svc.ValidateSerialNumbers(new List<ItemSerialNoDataDTO> { sn("A1", 1) }, input);
            Assert.True(fewer.IsValid && fewer.RequiresUserConfirmation);

            Assert.True(svc.ValidateNoBlankRowsInBetween(new List<ItemSerialNoDataDTO> { sn("A1", 1), sn("A2", 2) }).IsValid);
            Assert.Contains("Row No. 2", svc.ValidateNoBlankRowsInBetween(new List<ItemSerialNoDataDTO> { sn("A1", 1), sn("A3", 3) }).ErrorMessage);
            Assert.False(svc.ValidateSingleRow(sn("A1\tA2", 1), 1, true).Success);
            Assert.True(svc.ValidateSingleRow(sn("A1\tA2", 1), 1, false).Success);
        }

        [Fact]
        public void AdvanceAdjust_SplitsTaxInclusiveAmounts()
        {
            CompSettings.CurDecimal = 2;
            var det = new GSTAdvanceService(null).calculateTaxAmtsFromTotalAmt(1180, 0, 9, 9, 0, 0);
            Assert.Equal(1000, det.TaxableAmt);
            Assert.Equal(90, det.TaxAmt);
            Assert.Equal(90, det.TaxAmt1);

            // The taxable value takes the rounding remainder, so the parts add up to the amount.
            var odd = new GSTAdvanceService(null).calculateTaxAmtsFromTotalAmt(100, 1, 18, 0, 1, 0);
            Assert.Equal(100, odd.TaxableAmt + odd.TaxAmt + odd.SchgAmt, 6);
        }

        [Fact]
        public void ParamRow_APriceTypedOverTheDiscountedListPriceIsKept()
        {
            CompSettings.CurDecimal = 2;
            bool paramDisc = CompSettings.EnableParamDisc;
            CompSettings.EnableParamDisc = true;
            try
            {
                // A parameter row of 3 priced at its list price of 200 less 10 %, then 170 typed as its price.
                var row = new global::Presentation.ViewModels.ParamRowViewModel { Qty = 3, ListPrice = 200, Disc = 10 };
                Assert.Equal(180m, row.Price);
                row.Price = 170;
                Assert.Equal(170m, row.Price);
                Assert.Equal(510m, row.Amount);
            }
            finally { CompSettings.EnableParamDisc = paramDisc; }
        }

        private static ItemGstDetDTO adv(string refNo, double amt, int row, double rate = 18)
            => new ItemGstDetDTO { ItemSrNo = row, OrgVchNo = refNo, AdvanceAmt = amt, TaxPercent = rate, TaxPercent1 = 0 };

        [Fact]
        public void AdvanceAdjust_GridLimits()
        {
            CompSettings.CurDecimal = 2;
            var svc = new GSTAdvanceService(null);
            var invoice = new VchGstSumDTO { ItemGstDet = new List<ItemGstDetDTO> { new ItemGstDetDTO { TaxPercent = 18, TaxableAmt = 1000, TaxAmt = 180 } } };
            var pending = new List<ItemGstDetDTO> { adv("R1", 500, 0), adv("R2", 2000, 0) };

            Assert.True(svc.validateGridData(new List<ItemGstDetDTO> { adv("R1", 500, 1) }, 60, 1180, 1, 0, invoice, pending, null).IsValid);

            var overRef = svc.validateGridData(new List<ItemGstDetDTO> { adv("R1", 300, 1), adv("R1", 300, 2) }, 60, 1180, 1, 0, invoice, pending, null);
            Assert.Equal(2, overRef.FailedRowNo);
            // What this voucher adjusted on the reference before counts as pending again.
            Assert.True(svc.validateGridData(new List<ItemGstDetDTO> { adv("R1", 600, 1) }, 60, 1180, 1, 0, invoice, pending,
                new List<ItemGstDetDTO> { adv("R1", 100, 1) }).IsValid);

            Assert.Contains("Tax Rate", svc.validateGridData(new List<ItemGstDetDTO> { adv("R2", 100, 1, 12) }, 60, 1180, 1, 0, invoice, pending, null).ErrorMessage);
            Assert.Equal(1, svc.validateGridData(new List<ItemGstDetDTO> { adv("R2", 1200, 1) }, 60, 1180, 1, 0, invoice, pending, null).FailedRowNo);
            Assert.Equal(0, svc.validateGridData(new List<ItemGstDetDTO> { adv("R2", 1200, 1) }, 61, 1000, 1, 0, invoice, pending, null).FailedRowNo);
        }

        [Fact]
        public void ImportScreens_MasterListGivesNamesAndTotal()
        {
            var db = new InMemoryMasterDbContext();
            db.Master1Set.Add(new Master1Entity { Code = 5, MasterType = 5, Name = "Spares" });
            db.Master1Set.Add(new Master1Entity { Code = 6, MasterType = 5, Name = "Cables" });
            db.Master1Set.Add(new Master1Entity { Code = 7, MasterType = 8, Name = "Pcs." });

            var page = new MastListingService(new MastListingRepository(db)).getMastListPaged(5, 0, 1, null, null, null, null, "Name", true);

            Assert.Equal(new[] { "Cables" }, page.Item1.Select(r => r.C1));
            Assert.Equal(2, page.Item2);
        }

        [Fact]
        public void OcrBillSundry_AppliedOnFollowsBasisAndNature()
        {
            Assert.Equal(OcrBsOptions.AppliedOnTaxable, OcrBsOptions.DefaultAppliedOn(OcrBsOptions.NatureIGST, OcrBsOptions.BasisPercentage));
            Assert.Equal(OcrBsOptions.AppliedOnNettBill, OcrBsOptions.DefaultAppliedOn(OcrBsOptions.NatureDiscount, OcrBsOptions.BasisPercentage));
            Assert.Equal("", OcrBsOptions.DefaultAppliedOn(OcrBsOptions.NatureIGST, OcrBsOptions.BasisAbsolute));
        }

        [Fact]
        public void CopyVouchers_OpensWithTheDatesOfItsRange()
        {
            // The constructor builds the top bar (WPF images), so the defaults run on a bare instance.
            var vm = Bare.bare<global::Presentation.ViewModels.CopyVouchersViewModel>();
            Bare.call(vm, "initializeDefaults");
            var today = System.DateTime.Today;
            Assert.Equal("This Month", vm.Range);
            Assert.Equal(new System.DateTime(today.Year, today.Month, 1).ToString("dd/MM/yyyy"), vm.StartDate);
            Assert.Equal(today.ToString("dd/MM/yyyy"), vm.EndDate);
        }
    }

    [Collection("Controller.ServiceRegistry")]
    public class ItemAliasTests
    {
        [Fact]
        public void AutoAliases_NumberItemsOfTheGroupInNameOrder_KeepingExistingOnes()
        {
            var db = new InMemoryMasterDbContext();
            db.Master1Set.Add(new Master1Entity { Code = 50, MasterType = 5, Name = "Cables" });
            db.Master1Set.Add(new Master1Entity { Code = 51, MasterType = 5, Name = "Copper", ParentGroupCode = 50 });
            db.Master1Set.Add(new Master1Entity { Code = 60, MasterType = 6, Name = "Wire 2mm", ParentGroupCode = 51 });
            db.Master1Set.Add(new Master1Entity { Code = 61, MasterType = 6, Name = "Wire 1mm", ParentGroupCode = 50, Alias = "W1" });
            db.Master1Set.Add(new Master1Entity { Code = 62, MasterType = 6, Name = "Bulb", Alias = "B" });
            ServiceRegistry.Register<IMastListingRepository>(new MastListingRepository(db));
            var svc = new ItemService(new ItemRepository(db));

            var (updated, total, err) = svc.autoGenerateItemAliases(false, 50, "C-", "", 7, false, null);

            Assert.Equal((1, 2, ""), (updated, total, err));
            Assert.Equal("C-7", db.Master1Set.Single(m => m.Code == 60).Alias);
            Assert.Equal("W1", db.Master1Set.Single(m => m.Code == 61).Alias);
            Assert.Equal(3, svc.autoGenerateItemAliases(true, 0, "", "X", 1, true, null).updated);
            Assert.Equal("1X", db.Master1Set.Single(m => m.Code == 62).Alias);
        }
    }

    public class SubUserTests
    {
        [Fact]
        public void SubUser_SavedRightsLoadBack_WithCreditSlotsAndHashedPassword()
        {
            var db = new InMemoryMasterDbContext();
            var svc = new UserService(new UserRepository(db));
            var controls = new Dictionary<int, Dictionary<int, UserMasterControlsDTO>>
            {
                [9] = new Dictionary<int, UserMasterControlsDTO>
                {
                    [0] = new UserMasterControlsDTO
                    {
                        account = new MasterControl { masterType = 2, masterCode = 40, applyControlsOnMasters = true },
                        accountCr = new MasterControl { masterType = 1, masterGrpCode = 117 },
                    }
                }
            };
            string msg = "";
            bool ok = svc.createSubUser(new UserProfileDTO { userName = "BR1", password = "br1" }, new UserGeneralPermissionsDTO { allowExport = true, branchName = "BR1" },
                new List<UserVchPermissionsDTO> { new UserVchPermissionsDTO { entityType = 9, canCreate = true } }, new List<UserMasterPermissionsDTO>(),
                new List<UserReportPermissionsDTO>(), new List<UserConfigPermissionsDTO>(), new List<UserMenuPermissionsDTO>(), new List<UserLoginScheduleDTO>(),
                new Dictionary<int, Dictionary<int, UserBackDateDTO>> { [9] = new Dictionary<int, UserBackDateDTO> { [2] = new UserBackDateDTO { maxBackDateDays = 3 } } },
                controls, true, 1, null, "BR1", true, ref msg);
            Assert.True(ok, msg);

            string pwd = null;
            var cfg = svc.loadSubUserConfiguration("BR1", ref pwd);
            Assert.True(cfg.userProfile.userId > 0);
            Assert.NotEqual("BR1", pwd);
            Assert.True(cfg.generalPermissions.allowExport);
            Assert.Equal("BR1", cfg.generalPermissions.branchName);
            Assert.True(cfg.voucherPermissions.Single().canCreate);
            Assert.Equal(3, cfg.backDatePermissions[9][2].maxBackDateDays);
            Assert.Equal(40, cfg.masterControlPermisssions[9][0].account.masterCode);
            Assert.Equal(117, cfg.masterControlPermisssions[9][0].accountCr.masterGrpCode);

            // A second user of the same name is refused.
            Assert.False(svc.createSubUser(new UserProfileDTO { userName = "br1" }, null, null, null, null, null, null, null, null, null, true, 1, null, "X", true, ref msg));
            Assert.Equal(0, svc.loadSubUserConfiguration("Nobody", ref pwd).userProfile.userId);
        }

        [Fact]
        public void BackDateScreen_ElevenSavedEntries_OkKeepsAllEleven()
        {
            // The screen's data steps as its constructor runs them (its top bar holds WPF images): rows for the
            // saved entries, the entries loaded into them, then OK writes the rows back into the caller's list.
            int[] types = { 9, 2, 3, 10, 19, 14, 16, 15, 17, 18, 12 };
            var saved = types.Select((t, i) => new UserBackDateDTO { orderOfEntity = i + 1, vchtype = t, vchSeriesCode = 1, maxBackDateDays = i + 1, allowBackDateEntry = true, checkWithSystemDate = true }).ToList();
            var vm = Bare.bare<global::Presentation.ViewModels.Config_UserBackDateViewModel>();
            typeof(global::Presentation.ViewModels.Config_UserBackDateViewModel).GetField("_existingDataRef", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(vm, saved);
            Bare.call(vm, "initializeData", saved.Count);
            Bare.call(vm, "loadExistingData", saved.ToList());
            Bare.call(vm, "executeOkCommand", (object)null);

            Assert.Equal(11, saved.Count);
            Assert.Equal(11, saved.Single(x => x.vchtype == 12).maxBackDateDays);
        }
    }

    public class BarcodeFormatTests
    {
        [Fact]
        public void Formats_SaveRenameExportImport()
        {
            var db = new InMemoryMasterDbContext();
            var svc = new BarCodeService(new BarCodeRepository(db));
            string msg;

            var fmt = svc.getDefaultFormat("Shelf");
            fmt.DataSetName = "Items";
            Assert.True(svc.saveFormat(fmt, 1, null, out msg), msg);
            Assert.False(svc.saveFormat(svc.getDefaultFormat("shelf"), 1, null, out msg));
            Assert.True(svc.saveFormat(svc.getDefaultFormat("Rack"), 1, null, out msg), msg);

            // Renaming onto another format's name is refused; a free name renames the stored format.
            var loaded = svc.loadFormat("Shelf");
            Assert.Equal("Items", loaded.DataSetName);
            loaded.FormatName = "Rack";
            Assert.False(svc.saveFormat(loaded, 2, "Shelf", out msg));
            loaded.FormatName = "Shelf 2";
            Assert.True(svc.saveFormat(loaded, 2, "Shelf", out msg), msg);
            Assert.False(svc.formatExists("Shelf"));
            Assert.Equal("Items", svc.loadFormat("Shelf 2").DataSetName);

            string file = System.IO.Path.GetTempFileName();
            try
            {
                Assert.True(svc.exportFormatToFile("Shelf 2", file, out msg), msg);
                var read = svc.readFormatFromFile(file, out msg);
                Assert.Equal("Shelf 2", read.FormatName);
                System.IO.File.WriteAllText(file, "not a format");
                Assert.Null(svc.readFormatFromFile(file, out msg));
            }
            finally { System.IO.File.Delete(file); }
        }
    }
}
