// The date ranges DateFilterControl offers (the names the control, the
// dashboards and the voucher listing use).
namespace Presentation.Controls
{
    public enum DateFilterKey
    {
        Today,
        Yesterday,
        Last7Days,
        Last30Days,
        ThisWeek,
        LastWeek,
        ThisMonth,
        ThisQuarter,
        CurrentFinancialYear,
        ThisFinYear,
        TillCurrentDate,
        Custom
    }
}
