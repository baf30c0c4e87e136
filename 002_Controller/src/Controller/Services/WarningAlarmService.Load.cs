using System.Collections.Generic;
using Controller.DTOs;
using Controller.Interfaces;
using Controller.Registry;
using Newtonsoft.Json;

namespace Controller.Services
{
    public partial class WarningAlarmService
    {
        public WarningAlarmService() : this(null) { }

        public WarningAlarmService(IWarningAlarmRepository repository)
        {
            warningAlarmRepository = repository ?? ServiceRegistry.Resolve<IWarningAlarmRepository>();
        }

        /// <summary>
        /// Opens a save scope: until clearSaveScopeCache, the settings are read from the database once per
        /// country on this thread and reused.
        /// </summary>
        public static void beginSaveScope() => alarmCache = new Dictionary<int, WarningAlarmDTO>();

        /// <summary>Ends the save scope; later reads go to the database again.</summary>
        public static void clearSaveScopeCache() => alarmCache = null;

        /// <summary>
        /// The company's warnings and alarms settings (all zero when none were saved). Inside a save scope and
        /// with useCache, the copy read first in the scope is given back.
        /// </summary>
        public WarningAlarmDTO loadWarningAlarmConfiguration(int countryId, bool useCache = true)
        {
            WarningAlarmDTO cached;
            if (useCache && alarmCache != null && alarmCache.TryGetValue(countryId, out cached)) return cached;

            string json = warningAlarmRepository.getWarningConfigForRead()?.Value;
            WarningAlarmDTO dto = string.IsNullOrWhiteSpace(json)
                ? new WarningAlarmDTO()
                : JsonConvert.DeserializeObject<WarningAlarmDTO>(json) ?? new WarningAlarmDTO();

            if (alarmCache != null) alarmCache[countryId] = dto;
            return dto;
        }

        /// <summary>
        /// Stores the settings (as JSON in the company's warning configuration row; the TDS row is kept as it is).
        /// </summary>
        public bool saveWarningAlarmConfiguration(WarningAlarmDTO dto, ref string errMess)
        {
            var warning = warningAlarmRepository.getWarningConfig();
            warning.Value = JsonConvert.SerializeObject(dto);
            bool ok = warningAlarmRepository.save(warning, warningAlarmRepository.getTdsConfig(), ref errMess);
            if (ok && alarmCache != null) alarmCache.Clear();
            return ok;
        }
    }
}
