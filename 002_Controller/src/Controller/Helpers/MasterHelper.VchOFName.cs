using Controller.Interfaces;
using Controller.Registry;

namespace Controller.Helpers
{
    public static partial class MasterHelper
    {
        // Master types of voucher optional fields whose values come from a master list (1000-5000, as
        // MasterFormHelper and FrmShortMaster treat them). The voucher optional-field screens
        // (FrmConfigVchOF / Config_VchOF) save no number for these masters, so this is the plainest
        // numbering unique per (voucher type, field number): 1000 + vchType * 50 + (ofNo - 1), for voucher
        // types 0..79 and fields 1..20 (e.g. sale 9, field 3 -> 1452). MasterService.getOFRecTypeMastType,
        // GetVchOFName and MasterService.get/UpdateVchOptionalFieldsVals all use this one rule.
        public const int VCH_OF_MAST_BASE = 1000;
        public const int VCH_OF_MAST_PER_VCHTYPE = 50;
        public const int VCH_OF_MAX_FIELDS = 20;

        /// <summary>Master type of field ofNo (1-based) of voucher type vchType; 0 when outside the range.</summary>
        public static int VchOFMastType(int vchType, int ofNo)
        {
            if (ofNo < 1 || ofNo > VCH_OF_MAX_FIELDS || vchType < 0) return 0;
            int mastType = VCH_OF_MAST_BASE + vchType * VCH_OF_MAST_PER_VCHTYPE + (ofNo - 1);
            return mastType <= 5000 ? mastType : 0;
        }

        /// <summary>Voucher type and 1-based field number of a voucher optional-field master type; false
        /// when masterType is not one.</summary>
        public static bool VchOFFromMastType(int masterType, out int vchType, out int ofNo)
        {
            vchType = 0; ofNo = 0;
            if (masterType < VCH_OF_MAST_BASE || masterType > 5000) return false;
            int offset = masterType - VCH_OF_MAST_BASE;
            if (offset % VCH_OF_MAST_PER_VCHTYPE >= VCH_OF_MAX_FIELDS) return false;
            vchType = offset / VCH_OF_MAST_PER_VCHTYPE;
            ofNo = offset % VCH_OF_MAST_PER_VCHTYPE + 1;
            return true;
        }

        /// <summary>
        /// Caption of the voucher optional field whose values form the short master of masterType: the
        /// field name the first series of that voucher type configures for the field. "" when none.
        /// </summary>
        public static string GetVchOFName(short masterType)
        {
            if (!VchOFFromMastType(masterType, out int vchType, out int ofNo)) return "";
            var configRepo = ServiceRegistry.Resolve<IVchSeriesConfigRepository>();
            foreach (int seriesCode in getAllVchSeriesCodes(vchType) ?? new System.Collections.Generic.List<int>())
            {
                var config = configRepo.loadConfig(seriesCode);
                if (config?.OfDet == null || ofNo > config.NoOfFld || ofNo > config.OfDet.Count) continue;
                string name = config.OfDet[ofNo - 1]?.FieldName;
                if (!string.IsNullOrEmpty(name)) return name;
            }
            return "";
        }
    }
}
