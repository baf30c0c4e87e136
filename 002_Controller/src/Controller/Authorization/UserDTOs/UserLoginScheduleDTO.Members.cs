using System;
using System.Collections.Generic;

namespace Controller.Authorization.UserDTOs
{
    /// <summary>
    /// The UserLoginScheduleDTO members the program reads and sets.
    /// </summary>
    public partial class UserLoginScheduleDTO
    {
        public Domain.Enums.DayType dayType { get; set; }
        public TimeSpan fromTime { get; set; }
        public TimeSpan toTime { get; set; }
    }
}
