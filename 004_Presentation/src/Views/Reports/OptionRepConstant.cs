using Controller.Constants;

namespace Presentation.Views.Reports
{
    /// <summary>
    /// The report date option ids under the names FrmRepDateOptions uses; the ids themselves are
    /// Controller.Constants.RepOptions' OPT_*_DATE constants.
    /// </summary>
    internal static class OptionRepConstant
    {
        public const int StartDate = RepOptions.OPT_START_DATE;
        public const int EndDate = RepOptions.OPT_END_DATE;
        public const int RepDate = RepOptions.OPT_REP_DATE;
        public const int AnyStartDate = RepOptions.OPT_ANY_START_DATE;
        public const int AnyEndDate = RepOptions.OPT_ANY_END_DATE;
        public const int AnyRepDate = RepOptions.OPT_ANY_REP_DATE;
    }
}
