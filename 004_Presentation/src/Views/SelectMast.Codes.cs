using Controller.Constants;
using Presentation.Controls;

namespace Presentation.Views
{
    // Codes SelectMast's group browse names. The page is opened with a master
    // type as its "ledger type" (callers pass 2 = ACC_MAST, 6 = ITEM_MAST, MastTag.BILLSUNDRY, ...; see
    // SelectMastViewModel.initializeForLedgerType). Every account kind below (party, cash/bank, fixed
    // assets, liquid, investment, stock, loan ledgers) is a master of type ACC_MAST, and each group the
    // browse offers for them is an account group (AGRP_MAST; the help rows of account groups, H1_AGRP),
    // as SelectMastViewModel.getGroupMasterType(2) resolves group names.
    public partial class SelectMast
    {
        private static class BoxTypes
        {
            public const int BrowseBox = (int)CConstants.quaraNexBoxType.BoxBrowse;
            public const int Browse = (int)CConstants.quaraNexBoxType.BoxBrowse;
        }

        private static class LedgerTypes
        {
            public const int PL = MasterConstants.ACC_MAST, DL = MasterConstants.ACC_MAST;
            public const int CS = MasterConstants.ACC_MAST, BK = MasterConstants.ACC_MAST;
            public const int FAK = MasterConstants.ACC_MAST, LQ = MasterConstants.ACC_MAST, IV = MasterConstants.ACC_MAST;
            public const int ST = MasterConstants.ACC_MAST, LD = MasterConstants.ACC_MAST;
        }

        private static class BrowseTypes
        {
            public const int PartyGroup = MasterConstants.H1_AGRP, CashBankGroup = MasterConstants.H1_AGRP;
            public const int FixedAssetsGroup = MasterConstants.H1_AGRP, LiquidGroup = MasterConstants.H1_AGRP;
            public const int InvestmentGroup = MasterConstants.H1_AGRP, LoanGroup = MasterConstants.H1_AGRP;
        }

        private static class MastTypes
        {
            public const int Party = MasterConstants.AGRP_MAST, CashBank = MasterConstants.AGRP_MAST;
            public const int FixedAssets = MasterConstants.AGRP_MAST, Liquid = MasterConstants.AGRP_MAST;
            public const int Investment = MasterConstants.AGRP_MAST, Loan = MasterConstants.AGRP_MAST;
        }
    }
}
