using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// The event notification configuration (FrmEventNotiConfigDet, Config_EventNoti): whether it is on
    /// ("Y"/"N"), the mobile number notified and one row per event with its condition and users.
    /// </summary>
    public class EventNotiConfigDTO
    {
        public string EnableEventNotification { get; set; } = "N";
        public string MobileNo { get; set; }
        public List<EventNotiRowDTO> Rows { get; set; } = new List<EventNotiRowDTO>();
    }

    public class EventNotiRowDTO
    {
        public string Event { get; set; }
        public string Condition { get; set; }
        public string Users { get; set; }
    }
}
