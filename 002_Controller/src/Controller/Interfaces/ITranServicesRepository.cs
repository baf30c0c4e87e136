/*
 * Declares existence checks over stored transactions, such as multi-MC, challan adjustment,
 * returns, aliases, PDC, advances, schemes and parameter-value use. It also declares item pricing
 * rows for a voucher, master codes by IT PAN, and a summed account amount.
 */
using System.Collections.Generic;
using Domain.Entities;
using Domain.Enums;
using System;
using Domain.DTOs;

namespace Controller.Interfaces
{
    public interface ITranServicesRepository
    {
        bool ifMCWiseInventoryTranExists();
        bool ifMultiMCExist();
        bool isVchWithMCAtItemLevelExist();
        bool ifChallanAdjustmentExist();
        bool ifSaleReturnQtyTranExist();
        bool ifPurcReturnQtyTranExist();
        bool ifMultipleItemAliasExist();
        /// <summary>
        /// vchTypeCodesStr is ref, so the implementation can write text back to the caller
        /// alongside the bool.
        /// </summary>
        bool tranExistForVchTypes(List<int> vchTypeCodes, ref string vchTypeCodesStr);
        bool tranExistsForOtherVchTypes(int vchCode, DateTime stDt, DateTime edDt);
        bool tranExistForPDC();
        bool checkIfAdvanceTranExists();
        List<Tran2ItemRow> getTran2ItemDataForPricing(long vchCode, long itemCode,
                                                        DateTime mfgDate, bool ignoreMfgDateAndGivePricesOfAllMfgDates);
        /// <summary>
        /// itemDetails is ref, so text can come back beside the bool result.
        /// </summary>
        bool isSchemeTranExistBetweenDateRange(long schemeCode, DateTime stDt, DateTime edDt, ref string itemDetails);

        List<int> getMasterCodesByITPAN(string itPAN);

        double getTran2AccDataSum(int mastCode, DateTime stDt, long vchCode, short[] vchTyes, bool fromBankReco);

        /// <summary>
        /// Whether a stock parameter value (parameter pNo) is used in vouchers or masters; with chkGrp only for items
        /// of the group grpCode.
        /// </summary>
        bool isTranExistForParamValue(string paramValue, long grpCode, bool chkGrp, int pNo);
    }
}
