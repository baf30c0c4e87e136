namespace Domain.Common
{
    /// <summary>
    /// Codes the screens give their entry boxes (QuaraNex BoxType: 1 BT_NUM, 2 BT_DATE, 4 BT_LIST)
    /// and the master type a box looks up (2 account, as MasterHelper takes it).
    /// </summary>
    public static class DataFields
    {
        public enum NumberType
        {
            Number = 1,
        }

        public enum DateTimeType
        {
            DateType_DDMMYYYY = 2,
        }

        public enum TextboxType
        {
            List = 4,
        }

        public enum MaximumCharLimit
        {
            MaxChar_4 = 4,
        }

        public enum MasterType
        {
            Account = 2,
        }
    }
}
