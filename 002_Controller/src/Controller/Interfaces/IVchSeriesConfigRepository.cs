/*
 * A persistence contract for voucher series setup. It covers the series record itself, the
 * configuration, group configuration, control masters, and POS grid and voucher settings. Deletion
 * is split into separate per-part methods, so removing a series fully means calling several of
 * them. Some methods report failure through a bool result together with a ref errMess string,
 * while others return nothing.
 */
using System.Collections.Generic;
using Controller.DTOs;

namespace Controller.Interfaces
{
    public interface IVchSeriesConfigRepository
    {
        int saveVchSeries(VchSeriesIDDTO dto, int vchType, string vchGrpConfig, int compCode);
        bool saveConfig(VchConfigDTO dto, ref string errMess);
        VchConfigDTO loadConfig(int vchSeriesCode);
        /// <summary>
        /// The result is a HashSet, so duplicate codes collapse and membership checks need no scan.
        /// </summary>
        System.Collections.Generic.HashSet<int> getSeriesCodesTaggedInOtherGroups(int currentVchSeriesCode);
        void saveVchSeriesGrpConfig(VchSeriesGrpConfigDTO dto);
        VchSeriesIDDTO getVchSeriesByCode(int intVchSeriesCode);
        void deleteVchConfiguration(int vchSeriesCode);
        bool deletePOSConfig(int vchSeriesCode);
        bool deleteVchNumbering(int vchSeriesCode);
        void deleteVchSeries(int code);
        void deleteVchSeriesGrpConfig(int vchSeriesCode);
        void deleteFolio1Record(int vchSeriesCode);
        int saveGroupMaster(VchSeriesGroupDTO dto, int compCode);
        ControlMastersInVchDTO getControlMastersInVch(int intVchSeriesCode);
        bool saveControlMastersInVch(ControlMastersInVchDTO dto);
        short getMasterType(int masterCode);
        bool saveVoucherConfiguration(VchConfigDTO configDto, ref string errMess);
        void initAllTablesContainingOFMast(int masterCode, int defaultMaster, int compCode);
        void savePOSGridConfig(long vchSeriesCode, POSGridConfigDTO configDTO);
        /// <summary>
        /// Besides the configuration, the out isDirty flag reports the state of the loaded grid
        /// configuration.
        /// </summary>
        POSGridConfigDTO loadPOSGridConfig(long vchSeriesCode, out bool isDirty);
        void savePOSVchConfig(long vchSeriesCode, POSVchConfigDTO configDTO);
        POSVchConfigDTO loadPOSVchConfig(long vchSeriesCode);
        /// <summary>
        /// Takes a numeric type selector along with the series code; the meaning of each type value
        /// is left to the implementation.
        /// </summary>
        long getStamp(int type, long vchSeriesCode);

        void refreshMasterContext();
    }
}
