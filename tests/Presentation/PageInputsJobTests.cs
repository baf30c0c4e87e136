// Jobs whose inputs the pages now show: the masters export run on its Items toggle alone, and the user
// profile's "Allowed Price Change" popup whose cleared voucher type is saved with the user and shown cleared again.
// The view models' constructors build their top bars (WPF images), so their own methods run on uninitialised instances.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading;
using System.Xml.Linq;
using Controller.Authorization.AuthServices;
using Controller.Authorization.UserDTOs;
using Controller.DTOs;
using Controller.Interfaces;
using Controller.Registry;
using Controller.Services;
using Domain.Entities;
using Infrastructure.Repositories.EF;
using Presentation.ViewModels;
using Tests.Infrastructure;
using Xunit;

namespace Tests.Presentation
{
    internal static class Bare
    {
        public static T bare<T>() => (T)FormatterServices.GetUninitializedObject(typeof(T));

        public static object call(object target, string method, params object[] args)
            => target.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(target, args);
    }

    [Collection("Controller.ServiceRegistry")]
    public class MastersExportPageTests
    {
        private static T bare<T>() => Bare.bare<T>();
        private static object call(object target, string method, params object[] args) => Bare.call(target, method, args);

        [Fact]
        public void MastersExport_WithOnlyItemsTicked_WritesOnlyItems()
        {
            var db = new InMemoryMasterDbContext();
            db.Master1Set.Add(new Master1Entity { Code = 10, MasterType = 1, Name = "Debtors" });
            db.Master1Set.Add(new Master1Entity { Code = 20, MasterType = 2, Name = "Ram Traders", ParentGroupCode = 10 });
            db.Master1Set.Add(new Master1Entity { Code = 30, MasterType = 6, Name = "Pen" });
            ServiceRegistry.Register<IMastListingRepository>(new MastListingRepository(db));
            ServiceRegistry.Register<IMasterServiceRepository>(new MasterServiceRepository(db));
            string dir = Path.Combine(Path.GetTempPath(), "pb-mast-items-" + System.Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                // The page's toggles: Items on, every other master off; the file box names a complete path.
                var vm = bare<FrmExportMastDataViewModel>();
                vm.ItemEnabled = true;
                vm.ExportPath = dir + "\\MASTERS.DAT";
                var info = (XmlMastersExportInfoDTO)call(vm, "writeData2Object");
                Assert.NotNull(info);

                var svc = new DataExchangeXMLService();
                string log = "";
                Assert.True(svc.ExportMastersData2XML(info, svc.BuildWorkList(info, null), CancellationToken.None, ref log), log);
                var written = XDocument.Load(info.FileName).Root.Elements("Master").Select(m => (string)m.Element("Name")).ToList();
                Assert.Equal(new[] { "Pen" }, written);
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

    }

    [Collection("UserSession")]
    public class PriceChangePopupTests
    {
        private static T bare<T>() => Bare.bare<T>();
        private static object call(object target, string method, params object[] args) => Bare.call(target, method, args);

        [Fact]
        public void PriceChangeClearedInThePopup_IsSavedWithTheUser_AndShownClearedNextTime()
        {
            var users = new UserService(new UserRepository(new InMemoryMasterDbContext()));
            Dictionary<int, bool> allowed() => new Dictionary<int, bool> { [9] = true, [2] = true };

            // The profile opens the popup on its dictionary; the user clears Sales and presses OK.
            var profile = bare<FrmUserProfileViewModel>();
            profile.PriceChangeConfigSettings = allowed();
            profile.DiscountChangeConfigSettings = allowed();
            profile.MarkupChangeConfigSettings = allowed();
            profile.PriceChange = true;
            var popup = bare<ConfigSettingsPopupViewModel>();
            popup.populateTogglesFromDictionary(profile.PriceChangeConfigSettings);
            popup.DisallowPriceChangeSales = false;
            profile.PriceChangeConfigSettings = popup.convertTogglesToDictionary();

            // Save: the voucher rights take the popup's values and are stored with the user.
            var vch = new List<UserVchPermissionsDTO>
            {
                new UserVchPermissionsDTO { recordType = global::Domain.Enums.EntityType.VOUCHER, entityType = 9, canCreate = true },
                new UserVchPermissionsDTO { recordType = global::Domain.Enums.EntityType.VOUCHER, entityType = 2, canCreate = true }
            };
            call(profile, "updateUserVoucherPermissions", vch);
            string msg = "";
            Assert.True(users.createSubUser(new UserProfileDTO { userName = "CLERK" }, new UserGeneralPermissionsDTO(), vch, null, null, null,
                new List<UserMenuPermissionsDTO>(), null, null, null, true, 1, null, "pw", true, ref msg), msg);

            // Next time: the profile loads the user and opens the popup again.
            string password = null;
            var reopened = bare<FrmUserProfileViewModel>();
            reopened.PriceChangeConfigSettings = new Dictionary<int, bool>();
            reopened.DiscountChangeConfigSettings = new Dictionary<int, bool>();
            reopened.MarkupChangeConfigSettings = new Dictionary<int, bool>();
            call(reopened, "updateVoucherComponentsConfig", users.loadSubUserConfiguration("CLERK", ref password).voucherPermissions);
            var shown = bare<ConfigSettingsPopupViewModel>();
            shown.populateTogglesFromDictionary(reopened.PriceChangeConfigSettings);
            Assert.False(shown.DisallowPriceChangeSales);
            Assert.True(shown.DisallowPriceChangePurchase);
            Assert.True(shown.ShowPriceChangeSales && shown.ShowPriceChangePurchase);
        }
    }

    public class LoginSchedulePopupTests
    {
        [Fact]
        public void LoginTillTyped12_IsSavedAsNoon()
        {
            // The user profile's login schedule: Monday from 9 till 12, typed as plain hours.
            var vm = Bare.bare<FrmUserLoginScheduleViewModel>();
            vm.SpecifyWeekdays = true;
            vm.LoginSchedules = new System.Collections.ObjectModel.ObservableCollection<LoginScheduleItem>
            {
                new LoginScheduleItem { SerialNo = 1, Weekday = "Monday", LoginFrom = "9", LoginTill = "12" }
            };

            var row = vm.convertToLoginScheduleDTOList().Single();
            Assert.Equal(new System.TimeSpan(9, 0, 0), row.fromTime);
            Assert.Equal(new System.TimeSpan(12, 0, 0), row.toTime);
        }
    }
}
