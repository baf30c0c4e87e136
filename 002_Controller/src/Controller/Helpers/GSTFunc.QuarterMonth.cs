namespace Controller.Helpers
{
    public partial class GSTFunc
    {
        /// <summary>
        /// The financial month (1 = April) a quarter's GST return period is kept under: the
        /// quarter's last month (quarter 1 gives 3, quarter 4 gives 12).
        /// </summary>
        public static int GetFinMonthFromQuarterNo(int quarterNo) => quarterNo * 3;
    }
}
