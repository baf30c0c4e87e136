using System;
using System.Collections.Generic;
using Controller.DTOs;
using Controller.Services;
using Infrastructure.Repositories.EF;
using Tests.Infrastructure;
using Xunit;

namespace Tests.Services
{
    /// <summary>The e-way bill transport popup, the branch master and the grid limits, through what their screens call.</summary>
    public class TransportBranchAndGridLimitsTests
    {
        /// <summary>
        /// frmGetTransportDetViewModel (it can't run here: its top bar holds WPF images) saves with update's arguments
        /// and opens with getData's fields.
        /// </summary>
        [Fact]
        public void TransportPopup_KeepsPinEWayBillAndDateInTheirOwnFields()
        {
            var gst = new GSTRepository(new InMemoryMasterDbContext());
            var day = new DateTime(2025, 5, 2);
            gst.saveVchOtherInfo(5, "Fast Cargo", "GR1", day, 0, 120, "MH12AB1234", "Pune", "", "INBOM4", day);   // a port code set elsewhere
            string portCode = gst.loadVchOtherInfo(5).PortCode;

            gst.saveVchOtherInfo(5, "Fast Cargo", "GR1", day, 0, 120, "MH12AB1234", "Pune", "331000000001", portCode, day.AddDays(1), false, false, "411001");

            var info = gst.loadVchOtherInfo(5);
            Assert.Equal(("411001", "331000000001", day.AddDays(1), "INBOM4"), (info.PINCode, info.EWayBillNo, info.EWayBillDate, info.PortCode));
            gst.saveVchOtherInfo(5, "Fast Cargo", "GR1", day, 0, 120, "MH12AB1234", "Pune", "331000000001", "", day);   // the bulk screen, no PIN
            Assert.Equal("411001", gst.loadVchOtherInfo(5).PINCode);
        }

        // frmMultiBranchDetails' alias box (TxtAlias_ValidateEntry) while "Delhi" (DL01) is being renamed "New Delhi".
        [Fact]
        public void BranchRenamed_KeepsItsAlias_WhichAnotherBranchMayNotTake()
        {
            var branches = new BranchService(new BranchRepository(new InMemoryMasterDbContext()));
            string err = "";
            Assert.True(branches.createBranch(new BranchDTO { MasterType = 24, BranchName = "Delhi", BranchAlias = "DL01" }, ref err), err);
            var vm = (global::Presentation.ViewModels.frmMultiBranchDetailsViewModel)System.Runtime.Serialization.FormatterServices
                .GetUninitializedObject(typeof(global::Presentation.ViewModels.frmMultiBranchDetailsViewModel));
            foreach (var (field, value) in new (string, object)[] { ("_branchService", branches), ("_branchCode", 1001), ("_originalBranchName", "Delhi"), ("_branchName", "New Delhi"), ("_alias", "DL01") })
                vm.GetType().GetField(field, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(vm, value);

            Assert.True(vm.txtBranchCode_ValidateEntry());
            Assert.False(branches.validBranchAlias("Pune", "DL01", ref err));
        }

        [Fact]
        public void Branch_SavesWithItsDetails_ReopensAndIsRenamed()
        {
            var branches = new BranchService(new BranchRepository(new InMemoryMasterDbContext()));
            string err = "";
            Assert.True(branches.validBranchAlias("Delhi", "DL01", ref err));   // as the screen checks the alias of the branch it holds
            var delhi = new BranchDTO { MasterType = 24, BranchName = "Delhi", BranchAlias = "DL01", Address1 = "12 Ring Road", StateCode = 7, ITPAN = "AAAPL1234C",
                SpecifyVchSeriesGrp = true, VchSeriesGrpCode = 60, CompName = "Delhi Branch", MCNameCol = new List<string> { "Main Store" } };
            Assert.True(branches.createBranch(delhi, ref err));

            var opened = branches.getBranch("delhi");
            Assert.Equal(("DL01", "12 Ring Road", 7, "AAAPL1234C", true, 60L, "Delhi Branch"),
                (opened.BranchAlias, opened.Address1, opened.StateCode, opened.ITPAN, opened.SpecifyVchSeriesGrp, opened.VchSeriesGrpCode, opened.CompName));
            Assert.Equal(new[] { "Main Store" }, opened.MCNameCol);
            Assert.True(branches.validBranchAlias("Delhi", "DL01", ref err));
            Assert.False(branches.validBranchAlias("Pune", "dl01", ref err));

            opened.BranchName = "New Delhi";
            opened.Address1 = "14 Ring Road";
            Assert.True(branches.modifyBranch("Delhi", opened, ref err));
            Assert.Null(branches.getBranch("Delhi"));
            var renamed = branches.getBranch("New Delhi");
            Assert.Equal(("DL01", "14 Ring Road", 7), (renamed.BranchAlias, renamed.Address1, renamed.StateCode));
            Assert.Single(branches.getBranchList());
        }

        [Fact]
        public void GridLimits_OfOneCompanyAreNotThoseOfTheNextOpened()
        {
            var first = new MasterService(new MasterServiceRepository(new InMemoryMasterDbContext()));
            Assert.True(first.saveMaxElmtInGrid(new MaxElmtInGridDTO { MaxItem = 50 }));
            Assert.Equal(50, first.getMaxElmtInGrid().MaxItem);

            var second = new MasterService(new MasterServiceRepository(new InMemoryMasterDbContext()));
            Assert.Equal(0, second.getMaxElmtInGrid().MaxItem);
        }
    }
}
