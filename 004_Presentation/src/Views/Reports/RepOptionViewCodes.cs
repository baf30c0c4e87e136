using Controller.Constants;

namespace Presentation.Views.Reports
{
    // Master, record and range codes under the names the report option views (frmRepOptions,
    // frmRepOptionsDialog) use. Each value is the Controller constant it
    // stands for, or the number the views' own comments give (MasterType.Account 2 / Group 1,
    // RecType.Account 107 / Group 2, BalanceType 2 = "Opening Balance", ranges 1 one / 2 group / 3 all).

    /// <summary>Master types (MasterConstants); the warehouse is the MFG client, the salesman (broker) the bench mark.</summary>
    public static class MasterType
    {
        public const int Group = MasterConstants.AGRP_MAST;
        public const int Account = MasterConstants.ACC_MAST;
        public const int ItemGroup = MasterConstants.IGRP_MAST;
        public const int Item = MasterConstants.ITEM_MAST;
        public const int MFGClientGroup = MasterConstants.MCGRP_MAST;
        public const int MFGClient = MasterConstants.MC_MAST;
        public const int BenchMark = MasterConstants.BROKER_MAST;
    }

    /// <summary>Record types of the master browse (the H1_ help codes).</summary>
    public static class RecordType
    {
        public const int Item = MasterConstants.H1_ITEM;
        public const int ItemGroup = MasterConstants.H1_IGRP;
        public const int MfgClient = MasterConstants.H1_MC;
        public const int MfgClientGroup = MasterConstants.H1_MCGRP;
    }

    /// <summary>Record types the browse helpers take.</summary>
    public static class RecType
    {
        public const int Group = 2;
        public const int Account = 107;
        public const int TradersOrSalesman = MasterConstants.H1_BROKER;
    }

    /// <summary>Warehouse range: one warehouse (1), all (3); Zero is the no-warehouse choice.</summary>
    public static class MCRangeType
    {
        public const int Zero = 0;
        public const int One = 1;
        public const int All = 3;
    }

    /// <summary>Item range kinds a report can ignore (item range 2 = group).</summary>
    public static class ItemRangeFilter
    {
        public const int Group = 2;
    }

    /// <summary>Balance the stock reports consider (option 617: 1 closing, 2 opening).</summary>
    public static class BalanceType
    {
        public const int Closing = 1;
        public const int Opening = 2;
    }
}
