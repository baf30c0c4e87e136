/*
 * Holds fixed sample dashboard figures and derives summary values and display text from them. The
 * figures are rupee totals, counts and low-stock thresholds. The computed properties recombine the
 * constants on every read, and MarginTrend subtracts the purchases series from the sales series
 * month by month. ShortAmount and FullAmount turn an amount into label text, and CentreFontSize
 * picks a font size that fits that text.
 */
using System;
namespace Presentation.Models
{
public static class DashboardGraphData
{
public const double Sales = 110591486.11;
public const double Purchases = 97013005.01;
public const double Receipts = 33482185.81;
public const double Payments = 13673439.42;
public const double Receivables = 12946155.24;
public const double Payables = 11988301.8;
public const double Cash = -2201184.0;
public const double Bank = -353480.58;
public const int UnmovedItems = 212;
public const int TotalItemsCatalogue = 900;
public const int EInvoicePending = 75;
public const int EWayBillPending = 3;
/// <summary>Count of stock items below reorder level.</summary>
public const int LowStockItems = 0;
public const int LowStockReorderLevel = 12;
/// <summary>Sample upper bound so &quot;critical&quot; is reachable.</summary>
public const int LowStockScaleMax = 40;
public const int LowStockCriticalMax = 10;
public const int LowStockWatchMax = 22;
public const double UnmovedPercent = 19;
public const double CentreFontSizeDefault = 19;
public static double GrossMargin
{
get { return Sales - Purchases; }
}
public static double GrossMarginPercent
{
// Sales is a nonzero constant, so there is no division by zero. With the current figures,
// (110591486.11 − 97013005.01) / 110591486.11 × 100 ≈ 12.28.
get { return (GrossMargin / Sales) * 100.0; }
}
public static double CashAndBank
{
// Both parts are negative here, so the sum is −2554664.58.
get { return Cash + Bank; }
}
public static double NetFlow
{
get { return Receipts - Payments; }
}
public static double NetWorkingCapital
{
get { return Receivables - Payables; }
}
public static int PendingDocumentsTotal
{
get { return EInvoicePending + EWayBillPending; }
}
public static double[] MarginTrend
{
get
{
// The length comes from SalesTrend, so PurchasesTrend must have at least as many entries. Both
// have 12, and the first month gives 72 − 92 = −20.
var margin = new double[SalesTrend.Length];
for (int i = 0; i < margin.Length; i++)
{
margin[i] = SalesTrend[i] - PurchasesTrend[i];
}
return margin;
}
}
/// <summary>Auto-scaled short amount format (₹26.54 L, ₹1.39 Cr).</summary>
public static string ShortAmount(double rupees)
{
double amount = Math.Abs(rupees);
string sign = rupees < 0 ? "−" : "";
// Scales by crore (10,000,000), then by lakh (100,000). Sales gives "₹11.06 Cr" and Cash gives
// "−₹22.01 L", while anything below 100,000 is shown whole with no unit.
if (amount >= 10000000.0)
{
return sign + "₹" + (amount / 10000000.0).ToString("N2") + " Cr";
}
if (amount >= 100000.0)
{
return sign + "₹" + (amount / 100000.0).ToString("N2") + " L";
}
return sign + "₹" + amount.ToString("N0");
}
/// <summary>
/// Centre-amount font size: the more digits before the decimal point, the smaller
/// the size, so the label stays inside the ring.
/// </summary>
public static double CentreFontSize(string shortAmount)
{
if (string.IsNullOrEmpty(shortAmount))
return CentreFontSizeDefault;
// Only digits before the first '.' are counted, and group separators and the symbol are skipped.
// "₹11.06 Cr" has 2 digits and keeps the default 19, while "₹1,234" has no dot and 4 digits,
// giving 14.
int dot = shortAmount.IndexOf('.');
string integerPart = dot >= 0 ? shortAmount.Substring(0, dot) : shortAmount;
int digits = 0;
foreach (char c in integerPart)
if (char.IsDigit(c))
digits++;
if (digits >= 5) return 12.5;
if (digits == 4) return 14.0;
if (digits == 3) return 16.0;
return CentreFontSizeDefault;
}
public static string FullAmount(double rupees)
{
double amount = Math.Abs(rupees);
string sign = rupees < 0 ? "−" : "";
return sign + "₹" + amount.ToString("#,##,##,##,##0.00");
}
public static readonly string[] AgeingBuckets =
{
"0–30 d", "31–60 d", "61–90 d", "90+ d"
};
/// <summary>
/// Each ageing array lines up index by index with AgeingBuckets and sums to 100.
/// </summary>
public static readonly double[] ReceivablesAgeing = { 46, 28, 16, 10 };
public static readonly double[] PayablesAgeing = { 52, 26, 14, 8 };
public static readonly double[] SalesTrend = { 72, 78, 85, 80, 88, 95, 110, 105, 98, 92, 100, 103 };
public static readonly double[] PurchasesTrend = { 92, 89, 87, 84, 82, 83, 80, 78, 79, 75, 74, 67 };
public static readonly double[] CashTrend = { -6, -9, -14, -11, -18, -16, -22, -20, -25, -24, -26, -25.5 };
}
}
