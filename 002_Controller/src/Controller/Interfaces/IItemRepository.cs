using System;
using System.Collections.Generic;
using Controller.DTOs;
using Domain.Entities;

namespace Controller.Interfaces
{
    public interface IItemRepository
    {
        /// <summary>
        /// Both create overloads that take XML hand back a barcode or QR value through the ref
        /// parameter, so callers must pass an initialised string.
        /// </summary>
        Boolean createItem(string xmlData, ref string barcodeQRValue);
        Boolean modifyItem(string p1, string xmlData, ref string barcodeQRValue);
        bool createItem(Master1Entity item);
        string getItemByName(string name);

        /// <summary>
        /// The XML record stored with the item of the name by createItem/modifyItem; null when there
        /// is no such item or record.
        /// </summary>
        string getItemXmlByName(string name);
        /// <summary>
        /// Sets the item's alias (blank clears it); false with the reason when the item is missing or
        /// another master already has the alias.
        /// </summary>
        bool updateItemAlias(long itemCode, string alias, out string errorMsg);
        string getItemByCode(long code);
        string getItemHSNAsOfDate(string itemCode, DateTime asOfDate);
        /// <summary>
        /// Returns batch references still pending for the given voucher and booking numbers within
        /// the date range; onlyLR and onlyPL narrow the result and both default to off.
        /// </summary>
        List<BatchReference> GetItemBatchesPendingRefs(long vchNo, long plBkgNo, long irBkgNo, int vchType, DateTime fromDate, DateTime toDate, bool onlyLR = false, bool onlyPL = false);
        int CheckIfBatchExist(long itemCode, List<string> batchNo, long irNo);
        /// <summary>
        /// The optional t1_Index defaults to -1 when no row index is supplied.
        /// </summary>
        BatchReference GetBatchRefDetailsIfExist(long itemCode, long irNo, string batchNo, long t1_Index = -1);
        List<ItemSerialNoDataDTO> GetAllItemsForSrNo(string srNo, long itemCode);
        List<BatchReference> GetAllItemsForBatchNo(string batchNo, long itemCode);
        /// <summary>
        /// fromDt is optional; the hierarchy count must match the one used when the quantity
        /// discounts were saved.
        /// </summary>
        List<IQDData> loadIQD(int vchType, long AccNo, int hierarchyCount, DateTime? fromDt = null);
        void saveIQD(List<IQDData> iqdData, long accNo, int hierarchyCount, int itemNoHierarchy, DateTime effectiveDate);
        /// <summary>
        /// oldDetailCode defaults to 0 when no existing detail code is given.
        /// </summary>
        DateTime? GetLastDateForIQDAndPIR(int vchType, long accNo, int hierarchyCount, long oldDetailCode = 0);
        /// <summary>
        /// The parameter-wise critical levels kept for the item in a material centre (0 = no
        /// material centre); empty when none are kept. Saving replaces that item's and centre's rows.
        /// </summary>
        List<ItemParamCriticalLevelDTO> loadItemParamCriticalLevels(long itemCode, long mcCode);
        void saveItemParamCriticalLevels(long itemCode, long mcCode, List<ItemParamCriticalLevelDTO> rows);
    }
}
