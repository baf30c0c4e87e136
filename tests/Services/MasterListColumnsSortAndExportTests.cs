using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;
using Controller.Constants;
using Controller.DTOs;
using Controller.Services;
using Presentation.ViewModels;
using Xunit;

namespace Tests.Services
{
    /// <summary>
    /// The master list (FrmMastListing) through the service its view model calls: each column of a row holds the
    /// field its layout (Mast_ListingConfig) names, the export takes the whole list, and the sort the view model
    /// applies and saves (ApplySort, InitializeConfig) orders the next page and the list opened again.
    /// Followed for the view part (WPF does not run here): a header click calls ApplySort, the columns take the
    /// layout's visibility, and the top bar's export, print and e-mail reach the page as an IExportable that
    /// writes getAllRowsForExport's rows through the report grid's exports.
    /// </summary>
    [Collection("ContextFactory")]
    public class MasterListColumnsSortAndExportTests
    {
        /// <summary>The row's text in the column of the master type's layout with the caption.</summary>
        private static string cell(ReportRowsDTO row, int masterType, string caption)
        {
            string path = Mast_ListingConfig.getConfig(masterType).ColumnHeaders.Single(h => h.Caption == caption).BindingPath;
            return (string)typeof(ReportRowsDTO).GetProperty(path).GetValue(row);
        }

        private static string statusCell(ReportRowsDTO row, int masterType)
            => (string)typeof(ReportRowsDTO).GetProperty(Mast_ListingConfig.getConfig(masterType).ColumnHeaders.Single(h => h.ColumnType == "Status").BindingPath).GetValue(row);

        private static double number(string text) => double.Parse(text, CultureInfo.CurrentCulture);

        private static void items(int count)
        {
            string err = "";
            for (int i = 1; i <= count; i++)
                Assert.True(new ItemService().createItem(new ItemDTO { Name = "Item " + i.ToString("00"), MainUnit = "Pcs", SalePrice = i }, ref err), err);
        }

        [Fact]
        public void ItemRow_HasItsDetailsInTheColumnsItsLayoutNames()
        {
            MasterLifecycleTests.company();
            string err = "";
            Assert.True(new ItemService().createItem(new ItemDTO { Name = "Soap", PrintName = "Soap Bar", MainUnit = "Pcs", SalePrice = 25,
                PurchasePrice = 20, TaxCategory = "GST 18%" }, ref err), err);

            var row = MasterLifecycleTests.listing(MasterConstants.ITEM_MAST).Single();
            int item = MasterConstants.ITEM_MAST;
            Assert.Equal(("Soap", "Pcs", "GST 18%", "Soap Bar", "Active"),
                (cell(row, item, "Item Name"), cell(row, item, "Main Unit"), cell(row, item, "Tax Category"), cell(row, item, "Print Name"), statusCell(row, item)));
            Assert.Equal((25.0, 20.0), (number(cell(row, item, "Sale Price")), number(cell(row, item, "Purchase Price"))));
        }

        [Fact]
        public void AccountAndGroupRows_HaveTheirStatusAndPrimaryGroupWhereTheirLayoutsPutThem()
        {
            MasterLifecycleTests.company();
            string err = "";
            Assert.True(new AccountService().createAccount(new AccountDTO { Name = "Ravi Traders", ParentGroup = "Sundry Debtors",
                Address = new AddressDTO { GSTNo = "27AAAAA0000A1Z5" } }, ref err), err);
            Assert.True(new GroupService().CreateGroup(MasterConstants.AGRP_MAST, new GroupMastDTO { Name = "Local Debtors", ParentGroupName = "Sundry Debtors" }, ref err), err);

            int acc = MasterConstants.ACC_MAST, grp = MasterConstants.AGRP_MAST;
            var account = MasterLifecycleTests.listing(acc).Single();
            Assert.Equal(("Sundry Debtors", "27AAAAA0000A1Z5", "Active", null), (cell(account, acc, "Group"), cell(account, acc, "GSTIN"), statusCell(account, acc), cell(account, acc, "OF-2")));

            var groups = MasterLifecycleTests.listing(grp).ToDictionary(r => r.C1);
            Assert.Equal(("No", "Sundry Debtors", "Active"), (cell(groups["Local Debtors"], grp, "Primary"), cell(groups["Local Debtors"], grp, "Under Group"), statusCell(groups["Local Debtors"], grp)));
            Assert.Equal("Yes", cell(groups["Sundry Debtors"], grp, "Primary"));
        }

        [Fact]
        public void WholeList_ReachesTheExportBeyondTheFirstPage()
        {
            MasterLifecycleTests.company();
            items(32);
            var service = new MastListingService();
            Assert.Equal(30, service.getMastListPage(MasterConstants.ITEM_MAST, 0, 30, "", "All", null, null, "Name", true, null).rows.Count);

            var export = service.getAllMastList(MasterConstants.ITEM_MAST, "", "All", null, null, "Name", true, null);   // getAllRowsForExport
            Assert.Equal(32, export.Count);
            Assert.Equal(("Item 32", "Pcs", 32.0), (export[31].C1, export[31].C4, number(export[31].C5)));
        }

        [Fact]
        public void SortByNameDescending_OrdersTheNextPageAndComesBackWhenTheListIsReopened()
        {
            var db = MasterLifecycleTests.company();
            items(33);
            // As ApplySort saves it, and InitializeConfig reads it back when the list opens again.
            ListingFiltersService.saveFilters(1, MasterConstants.ITEM_MAST, dateRangeTypeCode: 0, sortColumn: "Name", sortAscending: false);
            var saved = ListingFiltersService.loadFilters(1, MasterConstants.ITEM_MAST, dateRangeTypeCode: 0);
            Assert.Equal(("Name", false), (saved.SortColumn, saved.SortAscending));

            var next = new MastListingService().getMastListPage(MasterConstants.ITEM_MAST, 30, 30, "", "All", null, null, saved.SortColumn, saved.SortAscending.Value, null);
            Assert.Equal(new[] { "Item 03", "Item 02", "Item 01" }, next.rows.Select(r => r.C1));

            // The status column's key puts the deactivated masters last.
            db.Master1Set.Single(m => m.Name == "Item 01").RecordStatus = MasterConstants.DEACTIVATE_MASTER;
            var byStatus = new MastListingService().getAllMastList(MasterConstants.ITEM_MAST, "", "All", null, null, "Status", true, null);
            Assert.Equal(("Item 01", "Deactive"), (byStatus.Last().C1, byStatus.Last().C24));
        }

        [Fact]
        public async Task TabChangedWhileTheFirstPageLoads_ListsTheNewTabsRows()
        {
            var db = MasterLifecycleTests.company();
            items(3);
            db.Master1Set.Single(m => m.Name == "Item 01").RecordStatus = MasterConstants.DEACTIVATE_MASTER;

            // The constructor builds the top bar (WPF images), so the page's list runs on an uninitialised instance.
            var vm = (FrmMastListingViewModel)FormatterServices.GetUninitializedObject(typeof(FrmMastListingViewModel));
            var type = typeof(FrmMastListingViewModel);
            void set(string name, object value) => type.GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(vm, value);
            set("_service", new MastListingService());
            set("_viewList", new ObservableCollection<FrmMastListingViewModel.MasterRowItem>());
            set("_currentMasterType", MasterConstants.ITEM_MAST);
            set("_activeFilter", "All");
            set("_searchTerm", "");
            set("_sortColumn", "Name");
            set("_sortAscending", true);

            // The first page's query is held, as a slow database holds it, while the Active tab is clicked.
            var gate = (SemaphoreSlim)type.GetField("_dbAccessGate", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            gate.Wait();
            vm.LoadNextPage();
            vm.ActiveFilter = "Active";
            gate.Release();

            for (int i = 0; i < 200 && (vm.IsLoading || vm.ViewList.Count == 0); i++) await Task.Delay(50);
            Assert.Equal(new[] { "Item 02", "Item 03" }, vm.ViewList.Select(r => r.RowData.C1));
        }
    }
}
