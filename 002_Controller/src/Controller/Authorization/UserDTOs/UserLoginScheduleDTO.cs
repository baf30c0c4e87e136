/*
 * One login window: a day type with from and to times held as TimeSpan values.
 */
using System;
using Domain.Enums;

namespace Controller.Authorization.UserDTOs
{
    public partial class UserLoginScheduleDTO
    {
        public DayType DayType { get; set; }

        public TimeSpan FromTime { get; set; }

        public TimeSpan ToTime { get; set; }
    }
}
