using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Interfaces;
using Controller.Registry;
using Controller.Services;
using CrossCutting.Configuration;
using Domain.Entities;
using Xunit;
using static Tests.Services.LoopbackHttp;

namespace Tests.Services
{
    /// <summary>The listings' saved preferences (date filter, sort) through ListingFiltersService.</summary>
    [Collection("Controller.ServiceRegistry")]
    public class ListingFiltersTests
    {
        private sealed class ListingFiltersStore : IListingFiltersRepository
        {
            public readonly List<MastVchListingFiltersEntity> Rows = new List<MastVchListingFiltersEntity>();

            public MastVchListingFiltersEntity getFilters(int menuCode, int vchType, int createdByType, int createdById)
                => Rows.Find(r => r.ScreenType == menuCode && r.VoucherType == vchType && r.CreatedByType == createdByType && r.UserCode == createdById);

            public void saveFilters(MastVchListingFiltersEntity filters)
            {
                if (!Rows.Contains(filters)) Rows.Add(filters);
            }
        }

        [Fact]
        public void ASortSavedLaterKeepsTheDateFilterSavedBeforeAndListingsStayApart()
        {
            var store = new ListingFiltersStore();
            ServiceRegistry.Register<IListingFiltersRepository>(store);

            ListingFiltersService.saveFilters(screenType: 2, voucherType: 9, userId: 0, dateFilterKey: 5,
                customDateFrom: new DateTime(2026, 4, 1), customDateTo: new DateTime(2026, 4, 30));
            ListingFiltersService.saveFilters(2, 9, dateRangeTypeCode: 0, sortColumn: "VchNo", sortAscending: false);

            var saved = ListingFiltersService.loadFilters(2, 9, userId: 0);
            Assert.Single(store.Rows);
            Assert.Equal(5, saved.DateFilterKey);
            Assert.Equal(new DateTime(2026, 4, 30), saved.CustomDateTo);
            Assert.Equal("VchNo", saved.SortColumn);
            Assert.False(saved.SortAscending);

            // Another voucher type of the same listing has nothing saved.
            Assert.Null(ListingFiltersService.loadFilters(2, 2, 0));
        }
    }

    /// <summary>Quantities a voucher holds and the tax type names the voucher screens show.</summary>
    public class VoucherItemRulesTests
    {
        [Fact]
        public void QuantityInVoucherCountsOnlyTheItemInTheChosenUnit()
        {
            var entries = new List<ItemDetail>
            {
                new ItemDetail { tmpItemCode = 7, QtyMainUnit = 10, QtyAltUnit = 1 },
                new ItemDetail { tmpItemCode = 8, QtyMainUnit = 99, QtyAltUnit = 9 },
                null,
                new ItemDetail { tmpItemCode = 7, QtyMainUnit = -4, QtyAltUnit = 2 },
            };
            var services = new OtherServices();
            Assert.Equal(6, services.getItemQtyInVch(7, entries, true));
            Assert.Equal(3, services.getItemQtyInVch(7, entries, false));
            Assert.Equal(0, services.getItemQtyInVch(7, null, true));
        }

        [Fact]
        public void SalesTaxTypeNamesFollowTheCompanySettingCodes()
        {
            var services = new OtherServices();
            Assert.Equal("VAT", services.getSalesTaxTypeNo2Str(VAT_GST_TYPE.VAT_TYPE));
            Assert.Equal("GST", services.getSalesTaxTypeNo2Str(VAT_GST_TYPE.GST_TYPE));
            Assert.Equal("CST", services.getSalesTaxTypeNo2Str(VAT_GST_TYPE.CST_TYPE));
            Assert.Equal("", services.getSalesTaxTypeNo2Str(9));
        }
    }

    /// <summary>The cloud-sync login service's answer on whether the application server is online (stand-in on 127.0.0.1).</summary>
    [Collection("ApiBaseUrl")]
    public class XmppOnlineTests
    {
        [Fact]
        public async Task OnlineIsWhatTheServiceAnswersAndAnUnreachableServiceCountsAsOffline()
        {
            var listener = listen(out string url);
            var server = answer(listener, (req, sent) => "{\"Online\":true}");
            try
            {
                Environment.SetEnvironmentVariable("API_BASE_URL", url);
                ApiConfig.initialize();
                Assert.True(await CSLoginService.Instance.IsXmppUserOnlineAsync(4711));
                string posted = await server;
                Assert.Contains("1036", posted);
                Assert.Contains("4711", posted);

                listener.Close();
                Assert.False(await CSLoginService.Instance.IsXmppUserOnlineAsync(4711));
            }
            finally
            {
                Environment.SetEnvironmentVariable("API_BASE_URL", null);
                ApiConfig.initialize();
                listener.Close();
            }
        }
    }
    /// <summary>The file of entries the branch office rejected, as the head-office sync screen opens it.</summary>
    public class DataSyncReportTests
    {
        [Fact]
        public void RejectedEntriesAreListedMastersByNameAndVouchersBySeriesDateAndNumber()
        {
            var rejected = new List<SyncRecordDTO>
            {
                new SyncRecordDTO { Kind = global::Domain.Enums.SyncEntityKind.Master, VmType = 2, MasterName = "Ram Traders" },
                new SyncRecordDTO { Kind = global::Domain.Enums.SyncEntityKind.Voucher, VmType = 9, VchSrName = "Main", Date = new DateTime(2026, 4, 5), VchNo = "17" },
            };
            string path = new DataSyncReportWriter().ShowDetailsOfRejectDataSync(rejected, t => "Account" + t, t => "Sales" + t);
            string[] lines = File.ReadAllLines(path);
            Assert.Equal(2, lines.Length);
            Assert.Equal("Account2 : 'Ram Traders'", lines[0]);
            Assert.StartsWith("Sales9 :  Series-'Main', Date-'", lines[1]);
            Assert.EndsWith("and Voucher No.-'17'", lines[1]);
        }
    }
}

