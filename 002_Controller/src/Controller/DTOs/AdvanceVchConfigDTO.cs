/*
 * Holds voucher configuration switches, each stored as an int rather than a bool. Values other
 * than 0 and 1 can therefore be held, and a field never assigned reads 0.
 */
#region


#endregion

namespace Controller.DTOs
{
    public partial class AdvanceVchConfigDTO
    {
        private int _useOrderForMIS;
        private int _usePalletForMIS;
        private int _manufacturingJournalWorksOrderValued;
        private int _manufacturingJournalCustomerDetails;
        private int _displayOrderGODOWN;
        private int _showOrderDetailRibbon;
        private int _itemStockGodownBinWise;
        private int _useStockJournalForJcOutput;
        private int _receiptNotePickListIndividual;
        private int _displayPostDeliveryBillAdjustmentSection;
        private int _displayOrderConsolidate;
        private int _displayOrderAddtoPick;
        private int _showPickListSummary;
    }
}
