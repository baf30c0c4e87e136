using System;
using System.Collections.Generic;

namespace Controller.Authorization.UserDTOs
{
    /// <summary>
    /// The UserLoginScheduleDTO members the program reads and sets.
    /// </summary>
    public partial class UserLoginScheduleDTO
    {
        public int dayType { get; set; }
        public DateTime fromTime { get; set; }
        public DateTime toTime { get; set; }
    }
}
