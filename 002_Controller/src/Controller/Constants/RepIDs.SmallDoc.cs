namespace Controller.Constants
{
    public partial class RepIDs
    {
        /// <summary>
        /// Print reports whose standard format is the small document format, as the print format
        /// configuration screen (FrmConfigPRRepViewModel.ifSmallDoc) lists them; the others use
        /// the large format.
        /// </summary>
        public static bool isSmallDocFormat(int prid)
        {
            switch (prid)
            {
                case PRID_RECEIPT: case PRID_DR_NOTE: case PRID_CR_NOTE: case PRID_PAYMENT: case PRID_CRM_CALL_REPORT:
                case PRID_PAYMENT_REMINDER: case PRID_STATEMENT_OFAC: case PRID_FORM_REMINDER: case PRID_CONFIRMATION: case PRID_CONFIRMATION_OF_VAT: case PRID_CONFIRMATION_OF_GST:
                case PRID_ACC_LABEL: case PRID_ITEM_LABEL: case PRID_EMP_LABEL:
                    return true;
                default:
                    return false;
            }
        }
    }
}
