/*
 * Declares create, modify, lookup, delete-check and delete for short masters, identified by name
 * or by code together with master type, and a transporter save with optional details; failures
 * return false with a message.
 */
using Controller.DTOs;

namespace Controller.Interfaces
{
    public interface IShortMasterRepository
    {
        bool createShortMaster(ShortMasterDTO dto, ref string errorMessage);
        bool modifyShortMaster(string oldName, ShortMasterDTO dto, ref string errorMessage);
        ShortMasterDTO getShortMasterByName(string name, short mastType);
        bool canDeleteShortMaster(long masterCode, short mastType, ref string errorMessage);
        bool deleteShortMaster(long masterCode, short mastType, ref string errMsg);
        bool saveTransporter(string name, string gstinNo, ref string errorMessage, TransporterDetDTO transporterDetDTO = null);
    }
}
