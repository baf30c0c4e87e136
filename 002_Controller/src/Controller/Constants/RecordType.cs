namespace Controller.Constants
{
    /// <summary>
    /// Record types of the HELP1 name list (its RECTYPE column) that the browse boxes search, under
    /// the names the barcode screens use; the codes are MasterConstants' H1_* codes.
    /// </summary>
    public enum RecordType
    {
        Stock = MasterConstants.H1_ITEM,
        /// <summary>The stock (item) group list, which the screens' item-group boxes browse.</summary>
        GodownOrStockGroup = MasterConstants.H1_IGRP,
    }
}
