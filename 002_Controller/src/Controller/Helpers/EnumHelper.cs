using Controller.Constants;

namespace Controller.Helpers
{
    /// <summary>
    /// Code names the account screens compare with (CustomerMast, CreateAccVchSingleEntry): form
    /// mode (1 create, as the screens' _mode), the default party category's dealer type, master
    /// types and reserved groups, ledger type ids and the payment/receipt voucher types.
    /// </summary>
    public static class EnumHelper
    {
        public static class CreateUpdateFormValue
        {
            public const int NEW = 1;
            public const int MODIFY = 2;
        }

        /// <summary>Dealer type (CommonFnc.getDealerStr's codes) a new commercial party starts with: regular.</summary>
        public static class CategoryEntityParty
        {
            public const int Commercial = MasterConstants.GST_TYPE_OF_DEALER_REG;
        }

        /// <summary>Master types and reserved groups of the account master's lookups.</summary>
        public static class StockMaster
        {
            public const int Country = MasterConstants.COUNTRY_MAST;
            public const int State = MasterConstants.STATE_MAST;
            public const int CashInHand = MasterHelper.GRP_CASH;
            public const int BankAccounts = MasterHelper.GRP_BANK;
            /// <summary>No code names this group: it is found by its reserved name (0 when absent).</summary>
            public static int FixedDepositAccounts => MasterHelper.MasterName2CodeIfExist("Fixed Deposits", (int)MasterConstants.AGRP_MAST);
        }

        /// <summary>Ledger types (MasterHelper.getLedgerTypeStr): 0 general, 1 sub ledger.</summary>
        public static class AccountHeadIds
        {
            public const int GeneralLedgerAcHeadId = 0;
            public const int SubLedgerAcHeadId = 1;
        }

        public static class AccountVoucherType
        {
            public const int Receipt = VoucherConstants.RECEIPT;
            public const int Payment = VoucherConstants.PAYMENT;
        }
    }
}
