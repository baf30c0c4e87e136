using System;
using System.Collections.Generic;
using Controller.Interfaces;
using Controller.Registry;

namespace Controller.Services
{
    public partial class TranServices
    {
        /// <summary>The repositories come from ServiceRegistry.</summary>
        public TranServices()
        {
            vchSeriesConfigRepository = ServiceRegistry.IsRegistered<IVchSeriesConfigRepository>() ? ServiceRegistry.Resolve<IVchSeriesConfigRepository>() : null;
            masterServiceRepository = ServiceRegistry.IsRegistered<IMasterServiceRepository>() ? ServiceRegistry.Resolve<IMasterServiceRepository>() : null;
            tranServicesRepository = ServiceRegistry.IsRegistered<ITranServicesRepository>() ? ServiceRegistry.Resolve<ITranServicesRepository>() : null;
        }

        // Whether vouchers of some kind exist in the company (the configuration screens lock an
        // option once such vouchers are there).
        public bool ifMCWiseInventoryTranExists() => tranServicesRepository.ifMCWiseInventoryTranExists();
        public bool ifMultiMCExist() => tranServicesRepository.ifMultiMCExist();
        public bool isVchWithMCAtItemLevelExist() => tranServicesRepository.isVchWithMCAtItemLevelExist();
        public bool ifChallanAdjustmentExist() => tranServicesRepository.ifChallanAdjustmentExist();
        public bool ifSaleReturnQtyTranExist() => tranServicesRepository.ifSaleReturnQtyTranExist();
        public bool ifPurcReturnQtyTranExist() => tranServicesRepository.ifPurcReturnQtyTranExist();
        public bool ifMultipleItemAliasExist() => tranServicesRepository.ifMultipleItemAliasExist();
        public bool tranExistForPDC() => tranServicesRepository.tranExistForPDC();
        public bool isTranExistForParamValue(string paramValue, long grpCode, bool chkGrp, int pNo) => tranServicesRepository.isTranExistForParamValue(paramValue, grpCode, chkGrp, pNo);

        /// <summary>
        /// Whether vouchers of any of these types exist; a failed lookup gives false with its
        /// message in errorMessage ("" otherwise).
        /// </summary>
        public bool tranExistForVchTypes(List<int> vchTypeCodes, out string errorMessage)
        {
            errorMessage = "";
            try
            {
                string vchTypeCodesStr = "";
                return tranServicesRepository.tranExistForVchTypes(vchTypeCodes, ref vchTypeCodesStr);
            }
            catch (Exception ex)
            {
                errorMessage = ex.Message;
                return false;
            }
        }
    }
}
