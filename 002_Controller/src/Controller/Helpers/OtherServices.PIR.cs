using System;
using System.Collections.Generic;
using System.Linq;
using Controller.DTOs;
using Controller.Constants;

namespace Controller.Helpers
{
    /// <summary>
    /// Party-wise item rates (PIR) in the call shapes of the PIR configuration screen, over the master
    /// repository's loadPIR / savePIR / savePIRForItem.
    /// </summary>
    public partial class OtherServices
    {
        /// <summary>
        /// PIR rows of a party (or party group) for a voucher type: as on date (or, with allDates, every
        /// date up to toDate), for a branch, optionally only the latest per item, for the given items
        /// or, with itemGroupCode, for the items under that item group.
        /// </summary>
        public List<PIRData> loadPIR(int pirType, long code, int vchType, DateTime? date, long branchCode, bool allDates,
            long partyCode, DateTime? toDate, bool onlyLatest, List<long> itemCodes, long itemGroupCode)
        {
            if ((itemCodes == null || itemCodes.Count == 0) && itemGroupCode > 0)
                itemCodes = masterRepository().getAllChildArr(itemGroupCode, MasterConstants.ITEM_MAST);
            return masterRepository().loadPIR(pirType, code, vchType, date, -1L, allDates, branchCode, toDate, onlyLatest, itemCodes, partyCode);
        }

        /// <summary>
        /// Saves the PIR rows of a party (or party group). saveMode is the item scope (1 one item,
        /// 2 item group, 3 all items, 4 selected items); for one item its code stands in for an
        /// empty item list.
        /// </summary>
        public void savePIR(int pirType, long code, long grpCode, List<PIRData> pirData, int vchType, long itemCode,
            List<long> itemCodes, int saveMode, DateTime? date, long branchCode)
        {
            if ((itemCodes == null || itemCodes.Count == 0) && itemCode > 0)
                itemCodes = new List<long> { itemCode };
            masterRepository().savePIR(pirType, code, grpCode, pirData, vchType, branchCode, itemCodes, saveMode, date);
        }

        /// <summary>Saves one item's PIR row of a party for a voucher type as on date.</summary>
        public void savePIRForItem(int pirType, long code, PIRData pirData, int vchType, DateTime date, long branchCode)
        {
            masterRepository().savePIRForItem(pirType, code, pirData, vchType, date, branchCode);
        }

        /// <summary>
        /// The name the branch lists show for the head office (the company itself, branch code 0):
        /// the full caption, or else the short form "HO".
        /// </summary>
        public string GetHeadOfficeStr(bool fullCaption)
        {
            return fullCaption ? "Head Office" : "HO";
        }
    }
}
