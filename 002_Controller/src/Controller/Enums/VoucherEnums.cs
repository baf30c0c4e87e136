using Controller.Constants;

namespace Controller.Enums
{
    // Codes the account voucher screens (CreateAccVchSingleEntry) name as Controller.Enums.X when
    // they build bill-by-bill references; the values are those of the existing constants.

    /// <summary>Type of ledger (AccountDTO.TypeOfLedger): 0 general, 1 sub ledger under a general ledger.</summary>
    public static class LEDGER_TYPE
    {
        public const int GENERAL = (int)GridEnums.LedgerType.General;
        public const int SUB_GROUP = (int)GridEnums.LedgerType.Statutory;
    }

    /// <summary>Master types of the master tables (MasterConstants).</summary>
    public static class MASTER_TYPE
    {
        public const int ACCOUNT = MasterConstants.ACC_MAST;
    }

    /// <summary>Side of an amount (VoucherConstants.DEBIT / CREDIT).</summary>
    public static class DEBIT_CREDIT
    {
        public const int DEBIT = VoucherConstants.DEBIT;
        public const int CREDIT = VoucherConstants.CREDIT;
    }

    /// <summary>Voucher types (VoucherConstants).</summary>
    public static class VCH_TYPE
    {
        public const int Receipt = VoucherConstants.RECEIPT;
        public const int Payment = VoucherConstants.PAYMENT;
    }

    /// <summary>
    /// Method of a bill reference (VoucherConstants.METHOD_*); the single reference a voucher row
    /// gets by default is a new reference.
    /// </summary>
    public static class BILL_REFERENCE_TYPE
    {
        public const int NEW_REF = VoucherConstants.METHOD_NEWREF;
        public const int DEFAULT_REF = VoucherConstants.METHOD_NEWREF;
        public const int ADJUSTMENT = VoucherConstants.METHOD_ADJUSTMENT;
    }

    /// <summary>Record type of a bill reference: references of account rows are account data (Tran2 T2_ACC_DATA).</summary>
    public static class BILL_REF_RECTYPE
    {
        public const int Ledger = VoucherConstants.T2_ACC_DATA;
    }
}
