/*
 * Loads warning and TDS config entities and saves both in one call, reporting failure through the
 * bool and errMess.
 */
using Domain.Entities;

namespace Controller.Interfaces
{
    public interface IWarningAlarmRepository
    {
        ConfigEntity getWarningConfig();
        ConfigEntity getWarningConfigForRead();
        ConfigEntity getTdsConfig();
        bool save(ConfigEntity warningConfigEntity, ConfigEntity tdsConfigEntity, ref string errMess);
    }
}
