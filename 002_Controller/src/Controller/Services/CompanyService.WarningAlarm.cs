using Controller.DTOs;

namespace Controller.Services
{
    public partial class CompanyService
    {
        /// <summary>
        /// The company's warnings and alarms settings, read afresh (not from a voucher save scope); forEdit is
        /// the Warnings/Alarms configuration screen reading them for editing.
        /// </summary>
        public WarningAlarmDTO loadWarningAlarm(int countryId, bool forEdit = false)
            => new WarningAlarmService().loadWarningAlarmConfiguration(countryId, false);

        /// <summary>Stores the company's warnings and alarms settings.</summary>
        public bool saveWarningAlarm(WarningAlarmDTO dto, ref string errMess)
            => new WarningAlarmService().saveWarningAlarmConfiguration(dto, ref errMess);
    }
}
