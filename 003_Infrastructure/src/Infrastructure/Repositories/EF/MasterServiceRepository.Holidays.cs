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

    /// <summary>The saved DTO of the record type; a blank one when none is saved.</summary>
    private T savedDto<T>(short recType) where T : class, new()
    {
        string json = setting(recType, 0);
        return (string.IsNullOrEmpty(json) ? null : JsonConvert.DeserializeObject<T>(json)) ?? new T();
    }

    private void saveDto(short recType, object dto)
    {
        if (dto != null) setSetting(recType, 0, JsonConvert.SerializeObject(dto));
    }

    public HolidaysDTO loadHolidays() => savedDto<HolidaysDTO>(RECTYPE_HOLIDAYS);

    public void saveHolidays(HolidaysDTO holidays) => saveDto(RECTYPE_HOLIDAYS, holidays);

    /// <summary>Off ("N") with no events when none is saved.</summary>
    public EventNotiConfigDTO loadEventNotiConfig() => savedDto<EventNotiConfigDTO>(RECTYPE_EVENT_NOTI_CONFIG);

    public void saveEventNotiConfig(EventNotiConfigDTO config) => saveDto(RECTYPE_EVENT_NOTI_CONFIG, config);
}
