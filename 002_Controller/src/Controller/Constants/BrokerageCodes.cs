namespace Controller.Constants
{
    /// <summary>
    /// Level brokerage is worked at (CompSettings.BrokerageLevel): 0 on the voucher, from the
    /// brokers of the account masters; 1 item-wise (RepOptionCodes.AcFunc, the item master).
    /// </summary>
    public static class BrokerageLevel
    {
        public const int Master = 0;
        public const int Item = 1;
    }

    /// <summary>
    /// Where the default brokerage is specified (CompSettings.DefaultBrokerageSpecifiedAt): 0 in the
    /// broker master (the salesman screen shows its commission settings then), 1 in the voucher series.
    /// </summary>
    public static class DefaultBrokerage
    {
        public const int Master = 0;
        public const int Series = 1;
    }

    /// <summary>Country of the company (CompSettings.Country), under the name the voucher screens use (COUNTRY).</summary>
    public static class CountryType
    {
        public const int India = COUNTRY.INDIA;
    }
}
