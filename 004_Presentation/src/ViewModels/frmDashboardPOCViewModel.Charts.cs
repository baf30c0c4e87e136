using System.Collections.ObjectModel;
using System.Linq;
using LiveChartsCore;
using LiveChartsCore.Defaults;
using LiveChartsCore.SkiaSharpView;
using LiveChartsCore.SkiaSharpView.Painting;
using Presentation.Models;
using SkiaSharp;

namespace Presentation.ViewModels
{
    /// <summary>
    /// The area, scatter and polar charts of the chart page, which the constructor builds:
    /// built in the manner of the other charts, from the figures DashboardPOCData keeps for them.
    /// </summary>
    public partial class frmDashboardPOCViewModel
    {
        /// <summary>Revenue growth by month, as a filled line over the Months labels.</summary>
        private void buildAreaChart()
        {
            AreaSeriesData = new ISeries[]
            {
                new LineSeries<double>
                {
                    Name = "Revenue",
                    Values = new ObservableCollection<double>(DashboardPOCData.RevenueGrowth),
                    Stroke = new SolidColorPaint(colGreen) { StrokeThickness = 2 },
                    Fill = new SolidColorPaint(colGreen.WithAlpha(60)),
                    GeometrySize = 0,
                    LineSmoothness = 0.5,
                    YToolTipLabelFormatter = point => "₹ " + point.Coordinate.PrimaryValue.ToString("N0")
                }
            };
            AreaXAxes = new Axis[] { categoryAxis(DashboardPOCData.Months) };
            AreaYAxes = new Axis[] { valueAxis(v => "₹ " + (v / 100000).ToString("N1") + "L") };
        }

        /// <summary>Profit against investment, one point per pair of ProfitVsInvestment (both in thousands).</summary>
        private void buildScatterChart()
        {
            ScatterSeriesData = new ISeries[]
            {
                new ScatterSeries<ObservablePoint>
                {
                    Name = "Profit vs Investment",
                    Values = new ObservableCollection<ObservablePoint>(
                        DashboardPOCData.ProfitVsInvestment.Select(p => new ObservablePoint(p.X, p.Y))),
                    Fill = new SolidColorPaint(colMagenta.WithAlpha(180)),
                    GeometrySize = 12
                }
            };
            ScatterXAxes = new Axis[] { namedValueAxis("Investment (₹ K)", v => v.ToString("N0")) };
            ScatterYAxes = new Axis[] { namedValueAxis("Profit (₹ K)", v => v.ToString("N0")) };
        }

        /// <summary>This year against last year on the PolarCategories, as two closed lines.</summary>
        private void buildPolarChart()
        {
            PolarSeriesData = new ISeries[]
            {
                new PolarLineSeries<double>
                {
                    Name = "This Year",
                    Values = new ObservableCollection<double>(DashboardPOCData.PolarThisYear),
                    Stroke = new SolidColorPaint(colBlue) { StrokeThickness = 2 },
                    Fill = new SolidColorPaint(colBlue.WithAlpha(50)),
                    GeometrySize = 6,
                    LineSmoothness = 0,
                    IsClosed = true
                },
                new PolarLineSeries<double>
                {
                    Name = "Last Year",
                    Values = new ObservableCollection<double>(DashboardPOCData.PolarLastYear),
                    Stroke = new SolidColorPaint(colYellow) { StrokeThickness = 2 },
                    Fill = null,
                    GeometrySize = 6,
                    LineSmoothness = 0,
                    IsClosed = true
                }
            };
            PolarAngleAxes = new PolarAxis[]
            {
                new PolarAxis
                {
                    Labels = DashboardPOCData.PolarCategories,
                    LabelsPaint = new SolidColorPaint(colAxisText),
                    TextSize = axisTextSize
                }
            };
            PolarRadiusAxes = new PolarAxis[]
            {
                new PolarAxis
                {
                    LabelsPaint = new SolidColorPaint(colAxisText),
                    TextSize = axisTextSize,
                    SeparatorsPaint = new SolidColorPaint(colSeparator) { StrokeThickness = 1 },
                    MinLimit = 0,
                    MaxLimit = 100
                }
            };
        }
    }
}
