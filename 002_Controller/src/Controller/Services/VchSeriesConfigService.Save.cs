using Controller.Constants;
using Controller.DTOs;

namespace Controller.Services
{
    public partial class VchSeriesConfigService
    {
        /// <summary>
        /// Creates (enumMode 1) or modifies (enumMode 2, code in TmpCode or VchSeriesID) a voucher series
        /// (masterType 21) or a voucher series group (masterType 51). The saved code is given back in TmpCode and
        /// VchSeriesID. False with msg when the name is blank or another series/group of the type has it.
        /// </summary>
        public bool saveVchSeries(VchSeriesIDDTO dto, int enumMode, string seriesCode, int masterType, ref string msg)
        {
            string name = (dto.SeriesName ?? "").Trim();
            string what = masterType == MasterConstants.VCH_SERIES_GRP_MAST ? "Voucher Series Group" : "Series";
            if (name.Length == 0)
            {
                msg = what + " name can't be blank.";
                return false;
            }
            if (enumMode == 2 && dto.VchSeriesID == 0) dto.VchSeriesID = dto.TmpCode;

            int code;
            if (masterType == MasterConstants.VCH_SERIES_GRP_MAST)
            {
                code = vchSeriesConfigRepository.saveGroupMaster(new VchSeriesGroupDTO
                {
                    VchSerGrp = enumMode == 2 ? dto.VchSeriesID : 0,
                    VchSerGrpName = name,
                    VchSerGrpDispName = name
                }, currentCompCode());
            }
            else
            {
                code = vchSeriesConfigRepository.saveVchSeries(dto, dto.VchType, null, currentCompCode());
            }

            if (code <= 0)
            {
                msg = what + " '" + name + "' already exists.";
                return false;
            }
            dto.VchSeriesID = code;
            dto.TmpCode = code;
            return true;
        }

        /// <summary>
        /// Deletes the series of that code with its configuration, POS settings, numbering and group tagging.
        /// </summary>
        public bool delete(int seriesCode, int enumMode, string seriesName, ref string msg)
        {
            if (seriesCode <= 0)
            {
                msg = "Series '" + seriesName + "' not found.";
                return false;
            }
            vchSeriesConfigRepository.deleteVchConfiguration(seriesCode);
            vchSeriesConfigRepository.deletePOSConfig(seriesCode);
            vchSeriesConfigRepository.deleteVchNumbering(seriesCode);
            vchSeriesConfigRepository.deleteVchSeriesGrpConfig(seriesCode);
            vchSeriesConfigRepository.deleteFolio1Record(seriesCode);
            vchSeriesConfigRepository.deleteVchSeries(seriesCode);
            return true;
        }

        /// <summary>Makes the repository read masters afresh (after series or groups were added elsewhere).</summary>
        public void RefreshMasterContext() => vchSeriesConfigRepository.refreshMasterContext();

        private static int currentCompCode()
        {
            int c;
            return int.TryParse(GlobalVars.compCode, out c) ? c : 0;
        }
    }
}
