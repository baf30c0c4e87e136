using Controller.DTOs;
using Newtonsoft.Json;

namespace Infrastructure.Repositories.EF;

/// <summary>
/// The list of holidays (RECTYPE_HOLIDAYS) and the event notification configuration
/// (RECTYPE_EVENT_NOTI_CONFIG) kept as Config rows: Code 0, Value = the DTO as JSON.
/// </summary>
public partial class MasterServiceRepository
{
    public const short RECTYPE_HOLIDAYS = 193;
    public const short RECTYPE_EVENT_NOTI_CONFIG = 194;

    /// <summary>The saved holidays; a blank list when none is saved.</summary>
    public HolidaysDTO loadHolidays()
    {
        string json = setting(RECTYPE_HOLIDAYS, 0);
        return (string.IsNullOrEmpty(json) ? null : JsonConvert.DeserializeObject<HolidaysDTO>(json)) ?? new HolidaysDTO();
    }

    public void saveHolidays(HolidaysDTO holidays)
    {
        if (holidays == null) return;
        setSetting(RECTYPE_HOLIDAYS, 0, JsonConvert.SerializeObject(holidays));
    }

    /// <summary>The saved event notification configuration; a blank one (off) when none is saved.</summary>
    public EventNotiConfigDTO loadEventNotiConfig()
    {
        string json = setting(RECTYPE_EVENT_NOTI_CONFIG, 0);
        return (string.IsNullOrEmpty(json) ? null : JsonConvert.DeserializeObject<EventNotiConfigDTO>(json)) ?? new EventNotiConfigDTO();
    }

    public void saveEventNotiConfig(EventNotiConfigDTO config)
    {
        if (config == null) return;
        setSetting(RECTYPE_EVENT_NOTI_CONFIG, 0, JsonConvert.SerializeObject(config));
    }
}
