/*
 * Holds one login window for a user: a day from the DayType enum, plus a start and end time of day
 * as TimeSpan values.
 */
using Domain.Enums;
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Domain.Entities
{
    public class UserLoginScheduleEntity
    {
        public int Id { get; set; } 

        public int UserId { get; set; }


        public DayType Day { get; set; }

        public TimeSpan StartTime { get; set; }

        public TimeSpan EndTime { get; set; }

        // The names LoginScheduleMapper reads; they stand for the columns above.
        [NotMapped] public int userId { get => UserId; set => UserId = value; }
        /// <summary>
        /// These NotMapped aliases have no columns of their own, so writing dayType, fromTime or
        /// toTime changes Day, StartTime or EndTime directly.
        /// </summary>
        [NotMapped] public DayType dayType { get => Day; set => Day = value; }
        [NotMapped] public TimeSpan fromTime { get => StartTime; set => StartTime = value; }
        [NotMapped] public TimeSpan toTime { get => EndTime; set => EndTime = value; }
    }
}
