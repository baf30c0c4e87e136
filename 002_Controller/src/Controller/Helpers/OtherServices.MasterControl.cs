using Controller.Constants;
using Controller.DTOs;

namespace Controller.Helpers
{
    public partial class OtherServices
    {
        /// <summary>
        /// The voucher series' control on the masters of one kind (controlMasters, set on the series'
        /// control-master screen): the slot of slotMasterType (2 accounts, 6 items, 4 cost centres,
        /// 11 material centres, 9 bill sundries, 13/14 sale/purchase types) names a master or a group;
        /// with Allow only that master (or the masters under that group) may be used, with Disallow
        /// every other one. A slot without restriction, a blank name or a name that resolves to no
        /// master passes. On refusal error says which name (and row, when rowNo &gt; 0) is refused.
        /// Nothing is shown here; showMsg is the caller's.
        /// </summary>
        public bool checkMasterControlValidation(ControlMastersInVchDTO controlMasters, string masterName, int masterType,
            int slotMasterType, int rowNo, ref string error, bool showMsg)
        {
            ControlMasterForVchDTO slot = controlSlot(controlMasters, slotMasterType);
            if (slot == null || !slot.Restriction || slot.MastCode == 0) return true;
            if (string.IsNullOrWhiteSpace(masterName)) return true;

            long code = MasterHelper.masterName2CodeIfExist(masterName.Trim(), masterType);
            if (code <= 0) return true;

            bool inControl = MasterHelper.ifChild(code, slot.MastCode);
            bool allowed = inControl == (slot.RestrictionType == (int)VchControl.Allow);
            if (!allowed)
                error = "'" + masterName.Trim() + "'" + (rowNo > 0 ? " (S.No - " + rowNo + ")" : "")
                        + " is not allowed in this voucher series.";
            return allowed;
        }

        private static ControlMasterForVchDTO controlSlot(ControlMastersInVchDTO controlMasters, int masterType)
        {
            if (controlMasters == null) return null;
            switch (masterType)
            {
                case MasterConstants.ACC_MAST:
                case MasterConstants.AGRP_MAST:
                    return controlMasters.AccControl;
                case MasterConstants.ITEM_MAST:
                case MasterConstants.IGRP_MAST:
                    return controlMasters.ItemControl;
                case MasterConstants.CC_MAST:
                case MasterConstants.CCGRP_MAST:
                    return controlMasters.CcControl;
                case MasterConstants.MC_MAST:
                case MasterConstants.MCGRP_MAST:
                    return controlMasters.MCControl;
                case MasterConstants.BS_MAST:
                    return controlMasters.BSControl;
                case MasterConstants.ST_MAST:
                case MasterConstants.PT_MAST:
                    return controlMasters.STPTControl;
                default:
                    return null;
            }
        }
    }
}
