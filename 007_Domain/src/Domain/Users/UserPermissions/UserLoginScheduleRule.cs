/*
 * Describes one login window for a user and day type, stored as two times of day; nothing checks
 * that fromTime comes before toTime.
 */
using System;
using Domain.Enums;

namespace Domain.Users.UserPermissions
{
    public sealed class UserLoginScheduleRule
    {
        private int _userId;
        private DayType _day;
        private TimeSpan _startTime;
        private TimeSpan _endTime;

        public int userId { get; set; }
        public DayType dayType { get; set; }
        public TimeSpan fromTime { get; set; }
        public TimeSpan toTime { get; set; }
    }
}
