namespace Controller.Constants
{
    /// <summary>
    /// Codes of the predefined account groups the menus open account lists under, as the customer and
    /// supplier menus pass them: Sundry Debtors (customers) 116, Sundry Creditors (suppliers) 117.
    /// </summary>
    public static class SystemPredefAcGroups
    {
        public const int sundryDebtors = 116;
        public const int sundryCreditors = 117;
    }

    /// <summary>
    /// RepOptionsDTO.ReportDateMode values of GST return reports: 1 month-wise, 2 quarter-wise.
    /// </summary>
    public static class ReportDateMask
    {
        public const int FinancialMonth = 1;
        public const int Quarter = 2;
    }

    /// <summary>
    /// CompSettings.ReturnFillingMode: 0 undefined, 1 monthly, 2 quarterly.
    /// </summary>
    public static class TaxFilingFreq
    {
        public const int Undefined = 0;
        public const int Monthly = 1;
        public const int Quarterly = 2;
    }

    /// <summary>
    /// CompSettings.TypeOfDealer: 1 is a composition dealer (the dealer who files quarterly).
    /// </summary>
    public static class TaxDealerType
    {
        public const int Composition = 1;
    }

    /// <summary>
    /// A report's account range (RepOptionsDTO.AccRange): 1 one specified account, 2 an account group.
    /// </summary>
    public static class FilterIndicatorType
    {
        public const int Specified = 1;
        public const int Community = 2;
    }

    /// <summary>
    /// CompSettings.SeriesType: 1 the same (single) voucher series on every device, 2 new series.
    /// </summary>
    public static class SeriesType
    {
        public const int Same = 1;
        public const int Single = Same;
        public const int New = 2;
    }
}
