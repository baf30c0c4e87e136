/*
 * Supplies fixed sample data for a dashboard: ready-formatted headline strings, named amounts,
 * scatter points and two five-value polar series. The twelve-month series line up index by index
 * with Months, which runs from April to March. NamedValue and PointValue are immutable holders
 * whose values are set only through their constructors.
 */
using System.Collections.Generic;
namespace Presentation.Models
{
public static class DashboardPOCData
{
public const double TargetAchievedPercent = 78;
/// <summary>
/// These display strings are fixed text, not computed from the monthly series below.
/// </summary>
public const string TotalSalesDisplay = "₹ 2.24 Cr";
public const string OrdersDisplay = "2,480";
public const string CustomersDisplay = "1,187";
public const string RevenueDisplay = "₹ 55.4 L";
public static readonly string[] Months =
{
"Apr", "May", "Jun", "Jul", "Aug", "Sep", "Oct", "Nov", "Dec", "Jan", "Feb", "Mar"
};
public static readonly double[] MonthlySales =
{
1250000, 1480000, 1390000, 1720000, 1650000, 1890000, 2340000, 2180000, 1960000, 1740000, 1820000, 2450000
};
public static readonly double[] MonthlyOrders =
{
142, 168, 155, 194, 187, 213, 268, 249, 221, 198, 206, 279
};
public static readonly double[] RevenueGrowth =
{
310000, 368000, 342000, 431000, 408000, 472000, 589000, 542000, 487000, 431000, 452000, 612000
};
/// <summary>
/// CashSales and CreditSales add up to MonthlySales in every month, for example April: 720000 +
/// 530000 = 1250000.
/// </summary>
public static readonly double[] CashSales =
{
720000, 810000, 760000, 940000, 890000, 1010000, 1290000, 1180000, 1060000, 950000, 990000, 1340000
};
public static readonly double[] CreditSales =
{
530000, 670000, 630000, 780000, 760000, 880000, 1050000, 1000000, 900000, 790000, 830000, 1110000
};
/// <summary>
/// The lists are exposed as IReadOnlyList and the fields are readonly, so callers can neither
/// reassign them nor add or remove entries through this type.
/// </summary>
public static readonly IReadOnlyList<NamedValue> TopProducts = new List<NamedValue>
{
new NamedValue("Keyboard", 486000),
new NamedValue("Scanner", 712000),
new NamedValue("Monitor", 968000),
new NamedValue("Printer", 1240000),
new NamedValue("Laptop", 2180000)
};
public static readonly IReadOnlyList<NamedValue> PaymentModes = new List<NamedValue>
{
new NamedValue("Cash", 2840000),
new NamedValue("UPI", 4120000),
new NamedValue("Credit", 3260000),
new NamedValue("Cheque", 1180000)
};
public static readonly IReadOnlyList<NamedValue> ExpenseCategories = new List<NamedValue>
{
new NamedValue("Salaries", 1850000),
new NamedValue("Rent", 620000),
new NamedValue("Logistics", 480000),
new NamedValue("Utilities", 290000),
new NamedValue("Marketing", 410000)
};
public static readonly IReadOnlyList<PointValue> ProfitVsInvestment = new List<PointValue>
{
new PointValue(120, 38), new PointValue(185, 61), new PointValue(240, 72), new PointValue(310, 104),
new PointValue(150, 41), new PointValue(275, 88), new PointValue(420, 131), new PointValue(365, 118),
new PointValue(198, 55), new PointValue(288, 95), new PointValue(455, 142), new PointValue(330, 101)
};
public static readonly string[] PolarCategories = { "Sales", "Collection", "Margin", "Fulfilment", "Retention" };
/// <summary>
/// PolarThisYear and PolarLastYear each hold one value per entry of PolarCategories, in the same
/// order.
/// </summary>
public static readonly double[] PolarThisYear = { 86, 74, 68, 91, 79 };
public static readonly double[] PolarLastYear = { 71, 68, 62, 77, 73 };
}
public class NamedValue
{
public NamedValue(string name, double value) { Name = name; Value = value; }
public string Name { get; }
public double Value { get; }
}
public class PointValue
{
public PointValue(double x, double y) { X = x; Y = y; }
public double X { get; }
public double Y { get; }
}
}
