/*
 * Wraps HoBoMasterGuard.ApplyHoBoGate for modifying and deleting masters. A refused gate becomes
 * an error popup plus a false return, so callers only need to abort.
 */
using Controller.DTOs;
using Controller.Services;
using CrossCutting;
using Domain.Enums;

namespace Presentation.Services
{
    /// <summary>
    /// Shared HO/BO master rights checks.
    /// </summary>
    public static class HoBoMasterRights
    {
        /// <summary>
        /// True is passed as the first gate argument with the master's old name; when the gate
        /// allows the action, the method returns true without any popup.
        /// </summary>
        public static bool canSaveModify(int masterType, string oldName)
        {
            if (HoBoMasterGuard.ApplyHoBoGate(true, masterType, MasterAction.Modify, oldName))
                return true;
            PopupService.Instance.ShowError("Can't Save !", "You don't have the rights to modify this master.");
            return false;
        }

        public static bool canDelete(int masterType, string oldName)
        {
            if (HoBoMasterGuard.ApplyHoBoGate(true, masterType, MasterAction.Delete, oldName))
                return true;
            PopupService.Instance.ShowError("Can't Delete !", "You don't have the rights to delete this master.");
            return false;
        }
    }
}
