using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// The SmsNotificationDTO members the program reads and sets.
    /// </summary>
    public partial class SmsNotificationDTO
    {
        public bool BusyAppThruVouchers { get; set; }
        public int tmpVchtype { get; set; }
    }
}
