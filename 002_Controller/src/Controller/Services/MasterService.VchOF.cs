using System.Collections.Generic;
using Controller.DTOs;
using Controller.Helpers;

namespace Controller.Services
{
    public partial class MasterService
    {
        /// <summary>
        /// Record and master types of voucher optional field ofNo (1-based) of vchType: a field kept as a
        /// master list gets the short master type MasterHelper.VchOFMastType gives (1000-5000) and, as its
        /// list's record type, the same number (the HELP1 record type Help1Store lists those masters under;
        /// 0 when outside the range); a free-entry field's previous-values help gets
        /// h2RecType 1-10 for fields 1-10 and 41 onward for field 11 onward, the rule the optional-fields
        /// screen uses for master fields.
        /// </summary>
        public void getOFRecTypeMastType(int vchType, int ofNo, ref int recType, ref int mastType, ref int h2RecType)
        {
            mastType = MasterHelper.VchOFMastType(vchType, ofNo);
            recType = mastType;
            h2RecType = ofNo <= 10 ? ofNo : 41 + (ofNo - 10 - 1);
        }

        /// <summary>
        /// Before saving: lines the voucher's field values (OFValues, by field index) up with the series
        /// configuration: one value per configured field, blanks past NoOfFld, field details from the
        /// configuration.
        /// </summary>
        public void getVchOptionalFieldsVals(VchConfigDTO vchConfig, VchOtherInfoDTO vchOtherInfo)
        {
            alignVchOFValues(vchConfig, vchOtherInfo);
        }

        /// <summary>
        /// After loading: the same alignment, so the screen reads one value per configured field.
        /// </summary>
        public void UpdateVchOptionalFieldsVals(VchConfigDTO vchConfig, VchOtherInfoDTO vchOtherInfo)
        {
            alignVchOFValues(vchConfig, vchOtherInfo);
        }

        private static void alignVchOFValues(VchConfigDTO vchConfig, VchOtherInfoDTO vchOtherInfo)
        {
            if (vchConfig == null || vchOtherInfo == null) return;
            if (vchOtherInfo.OFValues == null) vchOtherInfo.OFValues = new List<string>();
            while (vchOtherInfo.OFValues.Count < MasterHelper.VCH_OF_MAX_FIELDS) vchOtherInfo.OFValues.Add("");
            for (int i = 0; i < vchOtherInfo.OFValues.Count; i++)
            {
                if (i >= vchConfig.NoOfFld || vchOtherInfo.OFValues[i] == null) vchOtherInfo.OFValues[i] = "";
            }
            vchOtherInfo.OFDetails = vchConfig.OfDet != null ? new List<VchOFDetDTO>(vchConfig.OfDet) : new List<VchOFDetDTO>();
            vchOtherInfo.OFCount = vchConfig.NoOfFld;
        }
    }
}
