/*
 * Alarm service over a warning-alarm repository, with a per-thread cache of WarningAlarmDTO
 * entries keyed by int.
 */
using System.Collections.Generic;
using Controller.DTOs;
using Controller.Interfaces;

namespace Controller.Services
{
    public partial class WarningAlarmService
    {
        /// <summary>
        /// ThreadStatic gives each thread its own dictionary. With no initializer it starts null on
        /// every thread and must be created before first use there.
        /// </summary>
        [System.ThreadStatic]
        private static Dictionary<int, WarningAlarmDTO> alarmCache;

        private readonly IWarningAlarmRepository warningAlarmRepository;
    }
}
