using Controller.Printing.DTOs;
using Domain.DTOs;
using Domain.Entities;
using System.Collections.Generic;

namespace Controller.Printing.Barcode_Printing.Interfaces
{
    /// <summary>
    /// Data access for barcode labels: item label data, saved layouts, items to print and master
    /// lookups.
    /// </summary>
    public interface IBarCodeRepository
    {
        #region Bulding Barcode Data 

        /// <summary>
        /// Builds all the data one label needs for the item with this id.
        /// </summary>
        BCDataDTO getBCData(int ItemId);

        #endregion

        #region Layout Management Section

        /// <summary>
        /// Saves the barcode print format layout from Layout Editor
        /// </summary>
        /// <param name="printFormat">Format to be saved</param>
        void saveFormat(BarcodePrintFormatEntity printFormat);

        /// <summary>
        /// Loads barcode layout from DB using layout name provided
        /// </summary>
        /// <param name="LayoutName">Layout name to load</param>
        /// <returns>Desrialized layout binary data</returns>
        public BarcodePrintFormatEntity loadFormat(string LayoutName);

        /// <summary>
        /// Checks if a barcode layout with the provided name exists in DB
        /// </summary>
        /// <param name="formatName">Layout name to check</param>
        public bool formatExists(string formatName);

        /// <summary>
        /// Renames the Layout in Database
        /// </summary>
        /// <param name="OldName">Name to replace</param>
        /// <param name="NewName">New Name after changes</param>
        public void renameFormat(string OldName, string NewName);

        /// <summary>
        /// Delete the Barcode Format in Database
        /// </summary>
        void deleteFormat(string layoutName);

        /// <summary>
        /// Gets the List of All Barcode Layout names
        /// </summary>
        /// <returns>Returns List of Strings</returns>
        List<string> getAllFormatNames();

        /// <summary>
        /// The label data of the item a code names: codeType BC_TYPE_BCN (the item's barcode, its alias),
        /// BC_TYPE_SR_NO (a serial no.) or BC_TYPE_BATCH (a batch no.) of the item serial rows; null when none.
        /// </summary>
        BCDataDTO getBCDataForCode(int codeType, string code);

        /// <summary>
        /// A named barcode structure (the structure screens' values as JSON); null when none is saved.
        /// </summary>
        string loadBarcodeStructure(string name);
        void saveBarcodeStructure(string name, string json);

        /// <summary>
        /// The number-encoding codes (digits 0-9, then the decimal point) as JSON; null when none are saved.
        /// </summary>
        string loadEncodingCodes();
        void saveEncodingCodes(string json);

        #endregion

        #region Barcode Printing

        /// <summary>
        /// Gets a Postable List of Barcode details
        /// </summary>
        /// <returns>Postable List </returns>
        public List<BCItemDetDTO> getItemList();

        /// <summary>
        /// Checks if any item exists in the db
        /// </summary>
        public bool isAnyItemExists();

        /// <summary>
        /// The items in stock (itemCode only when not 0) at material centre mcCode (every centre when 0) on date,
        /// PhyStock their stock: the sum of their item lines' quantities (inward positive) dated up to date.
        /// </summary>
        List<BCItemDetDTO> getItemStockList(int mcCode, int itemCode, System.DateTime date);


        /// <summary>
        /// Checks if any VoucherBasedDetail record exists for the given IDs.
        /// </summary>
        /// <param name="VchIds">List of Voucher ITitle Ids</param>
        /// <returns>True if any record exists; otherwise, false.</returns>
        public bool isAnyVchExists(List<int> VchIds);
        /// <summary>
        /// True when the company holds any voucher at all.
        /// </summary>
        public bool isAnyVchExists();
        /// <summary>
        /// True when the company holds any voucher with item lines.
        /// </summary>
        public bool isAnyItemVchExists();
        #endregion

        #region  General functions
        /// <summary>
        /// Latest sale price for the item in the named unit, so the unit name must match an
        /// existing unit.
        /// </summary>
        public double getBCNLatestSalesPrice(int itemId, string uomName);

        /// <summary>
        /// Category name for the category id.
        /// </summary>
        public string getItemCategoryName(int itemcatID);

        /// <summary>
        /// Party name, GST number and place for the account id, returned together.
        /// </summary>
        public (string partyNAme, string partyGST, string partyPlace) getMasterSLNames(int accId);

        /// <summary>
        /// Gets the Master Alias
        /// </summary>
        public string getMasterAlias(int MasterId, short MasterType);

        /// <summary>
        /// Gets the Print name of a Master
        /// </summary>
        public string getMasterPrintName(int MasterId);

        /// <summary>
        /// Returns Acc Notesg String
        /// </summary>
        public string getAccNotesStr(int AccId);

        /// <summary>
        /// Returns item Description string by Voucher and SrNo
        /// </summary>
        public string[] getItemDescByVchAndSrNo(int iTranId, int iSrNo);

        /// <summary>
        /// Returns Mrp_Datewise_ItemDetail nCategoryp2
        /// </summary>
        public string getItemCategoryStr(int ActId);


        #endregion

    }
}
