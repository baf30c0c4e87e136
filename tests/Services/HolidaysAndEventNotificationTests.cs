// The list of holidays and the event notification configuration as their screens keep them (ListOfHolidaysViewModel,
// FrmEventNotiConfigDetViewModel, Config_EventNotiViewModel through MasterService): Config rows of the company, read
// back when the screens open.
using System.Collections.Generic;
using System.Linq;
using Controller.DTOs;
using Controller.Services;
using Infrastructure.Repositories.EF;
using Tests.Infrastructure;
using Xunit;

namespace Tests.Services
{
    public class HolidaysAndEventNotificationTests
    {
        [Fact]
        public void SavedHolidays_ReopenWithTheirValues()
        {
            var db = new InMemoryMasterDbContext();
            Assert.Empty(new MasterService(new MasterServiceRepository(db)).loadHolidays().Holidays);

            new MasterService(new MasterServiceRepository(db)).saveHolidays(new HolidaysDTO
            {
                FirstWeeklyOff = "Sunday", SecondWeeklyOff = "Saturday",
                Holidays = new List<HolidayDTO> { new HolidayDTO { Date = "26-01-2026", Description = "Republic Day" }, new HolidayDTO { Date = "15-08-2026", Description = "Independence Day" } }
            });

            HolidaysDTO opened = new MasterService(new MasterServiceRepository(db)).loadHolidays();
            Assert.Equal("Sunday", opened.FirstWeeklyOff);
            Assert.Equal("Saturday", opened.SecondWeeklyOff);
            Assert.Equal(new[] { "26-01-2026|Republic Day", "15-08-2026|Independence Day" }, opened.Holidays.Select(h => h.Date + "|" + h.Description));
            Assert.Single(db.ConfigSet.Where(c => c.RecType == MasterServiceRepository.RECTYPE_HOLIDAYS));
        }

        [Fact]
        public void SavedEventNotification_ReopensWithItsValues()
        {
            var db = new InMemoryMasterDbContext();
            var service = new MasterService(new MasterServiceRepository(db));
            Assert.Equal("N", service.loadEventNotiConfig().EnableEventNotification);

            service.saveEventNotiConfig(new EventNotiConfigDTO
            {
                EnableEventNotification = "Y", MobileNo = "9810000001",
                Rows = new List<EventNotiRowDTO> { new EventNotiRowDTO { Event = "Add Voucher", Condition = "Sales", Users = "All Users" } }
            });
            EventNotiConfigDTO opened = new MasterService(new MasterServiceRepository(db)).loadEventNotiConfig();
            Assert.Equal("Y", opened.EnableEventNotification);
            Assert.Equal("9810000001", opened.MobileNo);
            Assert.Equal("Add Voucher|Sales|All Users", string.Join(";", opened.Rows.Select(r => r.Event + "|" + r.Condition + "|" + r.Users)));
            Assert.Single(db.ConfigSet.Where(c => c.RecType == MasterServiceRepository.RECTYPE_EVENT_NOTI_CONFIG));
        }
    }
}
