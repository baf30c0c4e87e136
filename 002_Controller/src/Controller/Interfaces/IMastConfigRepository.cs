using Controller.DTOs;

namespace Controller.Interfaces
{
    public interface IMastConfigRepository
    {
        MastConfigDTO LoadConfig(int vchType);
        /// <summary>
        /// On save, statusMessage is returned through the ref parameter alongside the success flag.
        /// </summary>
        bool SaveConfig(MastConfigDTO config, ref string statusMessage);
        /// <summary>
        /// Check if any optional fields are enabled
        /// </summary>
        bool HasOptionalFields(int vchType);

        /// <summary>
        /// Count how many optional fields are enabled
        /// </summary>
        int GetOptionalFieldCount(int vchType);

        /// <summary>
        /// Save master action and ask to save data flags
        /// </summary>
        void SaveActionData(int vchType, bool actionData);

        /// <summary>
        /// Unlike the other members this takes no voucher type, so its flags are not keyed per
        /// voucher.
        /// </summary>
        void SaveRetainPDCDateForVch(bool maintainPDC, bool reIssue, bool IsDefault);

        /// <summary>
        /// The three flags as SaveRetainPDCDateForVch last saved them (all false when never saved).
        /// </summary>
        void LoadRetainPDCDateForVch(out bool maintainPDC, out bool reIssue, out bool IsDefault);
    }
}
