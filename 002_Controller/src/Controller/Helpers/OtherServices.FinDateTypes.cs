namespace Controller.Helpers
{
    public partial class OtherServices
    {
        /// <summary>
        /// How a month number handed to the financial-month helpers (CommonFnc.Actual2FinMonth /
        /// Fin2ActualMonth, argument dateType) is counted: as a calendar month or as the month's
        /// position in the financial year.
        /// </summary>
        public enum FinDateTypes
        {
            dtCalenderMonth = 0,
            dtFinancialMonth = 1,
        }
    }
}
