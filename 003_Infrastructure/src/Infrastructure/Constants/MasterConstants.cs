/*
 * Holds the numeric codes the infrastructure shares: the account and item master kinds, GST dealer
 * types 1 to 6, two ledger types, and reference and method codes. They are static fields rather
 * than constants, so the ledger types take the controller's values when this class is first used,
 * and any code can reassign any of them at run time.
 */
using Domain.Entities;

namespace Infrastructure.Constants
{
    public static class MasterConstants
    {
        public static short ACC_MAST = 1;
        public static short ITEM_MAST = 2;
        public static int GST_TYPE_OF_DEALER_UNREG = 1;
        public static int GST_TYPE_OF_DEALER_REG = 2;
        public static int GST_TYPE_OF_DEALER_COMPOSITION = 3;
        public static int GST_TYPE_OF_DEALER_UIN_USER = 4;
        public static int GST_TYPE_OF_DEALER_OVERSEAS_TOURIST = 5;
        public static int GST_TYPE_OF_DEALER_GOVERNMENT_BODY = 6;
        /// <summary>
        /// Ledger types are copied from Controller.Constants.MasterConstants at type initialization so both sets of
        /// constants keep the same values.
        /// </summary>
        public static int LEDGER_TYPE_GENERAL = Controller.Constants.MasterConstants.LEDGER_TYPE_GENERAL;
        public static int LEDGER_TYPE_SUB = Controller.Constants.MasterConstants.LEDGER_TYPE_SUB;
        public static short ACC_REF = 1;
        public static short METHOD_NEWREF = 1;
        public static short METHOD_ADJUSTMENT = 2;
    }
}
