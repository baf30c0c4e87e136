/*
 * Builds the dashboard view model from fixed sample figures: text for four summary cards plus
 * LiveCharts series and axis arrays for each chart. The constructor runs every builder once, and
 * each builder reads from DashboardPOCData and fills only its own properties. The static palette
 * and the shared axis helpers give every chart the same colours, label size and gridline style.
 * All properties have private setters, so after construction they change only from inside this
 * class.
 */
using Presentation.Models;
using SkiaSharp;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;

using LiveChartsCore;
using LiveChartsCore.Defaults;
using LiveChartsCore.Measure;
using LiveChartsCore.SkiaSharpView;
using LiveChartsCore.SkiaSharpView.Drawing;
using LiveChartsCore.SkiaSharpView.Painting;
using LiveChartsCore.SkiaSharpView.Painting.Effects;

namespace Presentation.ViewModels
{
    public partial class frmDashboardPOCViewModel : INotifyPropertyChanged
    {
        // ------------------------------------------------------------
        // Modern, muted chart palette (aligned with the dashboard UI)
        // ------------------------------------------------------------
        private static readonly SKColor colBlue = SKColor.Parse("#2a78d6");
        private static readonly SKColor colGreen = SKColor.Parse("#008300");
        private static readonly SKColor colMagenta = SKColor.Parse("#e87ba4");
        private static readonly SKColor colYellow = SKColor.Parse("#eda100");
        private static readonly SKColor colAqua = SKColor.Parse("#1baf7a");
        private static readonly SKColor colOrange = SKColor.Parse("#eb6834");
        /// <summary>
        /// Axis labels use a grey and gridlines a lighter grey, so data series stand out against
        /// the axes.
        /// </summary>
        private static readonly SKColor colAxisText = SKColor.Parse("#79828f");
        private static readonly SKColor colSeparator = SKColor.Parse("#ebeef2");
        /// <summary>
        /// Colour for the unfilled part of the gauge ring, lighter than any series colour.
        /// </summary>
        private static readonly SKColor colGaugeTrack = SKColor.Parse("#e8ecf1");
        /// <summary>
        /// One label size, used by categoryAxis, valueAxis and namedValueAxis, so axis text matches
        /// across charts.
        /// </summary>
        private const Single axisTextSize = 12f;

        /// <summary>
        /// The builders each write separate properties and none reads another's output, so their
        /// order does not affect the result.
        /// </summary>
        public frmDashboardPOCViewModel()
        {
            buildSummaryCards();
            buildLineChart();
            buildColumnChart();
            buildBarChart();
            buildPieChart();
            buildDoughnutChart();
            buildAreaChart();
            buildStackedColumnChart();
            buildScatterChart();
            buildGauge();
            buildPolarChart();
        }

        // ------------------------------------------------------------
        // Summary cards
        // ------------------------------------------------------------
        public string TotalSales { get; private set; }
        public string Orders { get; private set; }
        public string Customers { get; private set; }
        public string Revenue { get; private set; }

        /// <summary>
        /// The card values are fixed, preformatted strings and are not calculated from
        /// DashboardPOCData.
        /// </summary>
        private void buildSummaryCards()
        {
            TotalSales = "₹ 2.24 Cr";
            Orders = "2,480";
            Customers = "1,187";
            Revenue = "₹ 55.4 L";
        }

        // ------------------------------------------------------------
        // 1. Line chart — Monthly Sales
        // ------------------------------------------------------------
        public ISeries[] LineSeriesData { get; private set; }
        public Axis[] LineXAxes { get; private set; }
        public Axis[] LineYAxes { get; private set; }

        private void buildLineChart()
        {
            // Values are copied into a new ObservableCollection, so changing the chart's
            // collection leaves the DashboardPOCData source unchanged.
            LineSeriesData = new ISeries[]
            {
                new LineSeries<double>
                {
                    Name = "Sales",
                    Values = new ObservableCollection<double>(DashboardPOCData.MonthlySales),
                    Stroke = new SolidColorPaint(colBlue) { StrokeThickness = 2.5f },
                    // Take the smooth curve's own stroke color instead of
                    // LiveCharts' default darkened tint.
                    GeometryStroke = new SolidColorPaint(colBlue) { StrokeThickness = 2.5f },
                    GeometryFill = new SolidColorPaint(SKColors.White),
                    GeometrySize = 9,
                    Fill = null,
                    LineSmoothness = 0.5,
                    YToolTipLabelFormatter = point => "₹ " + point.Coordinate.PrimaryValue.ToString("N0")
                }
            };

            // Category labels are matched to points by index, so Months should have one entry per
            // MonthlySales value.
            LineXAxes = new Axis[] { categoryAxis(DashboardPOCData.Months) };
            // Ticks are shown in lakhs: a tick at 250000 becomes "₹ 2.5L" because 250000 / 100000
            // = 2.5, formatted with one decimal.
            LineYAxes = new Axis[] { valueAxis(v => "₹ " + (v / 100000).ToString("N1") + "L") };
        }

        // ------------------------------------------------------------
        // 2. Column chart — Order Count
        // ------------------------------------------------------------
        public ISeries[] ColumnSeriesData { get; private set; }
        public Axis[] ColumnXAxes { get; private set; }
        public Axis[] ColumnYAxes { get; private set; }

        /// <summary>
        /// Uses the same month axis as the line chart but labels the value axis with plain whole
        /// numbers because the values are counts.
        /// </summary>
        private void buildColumnChart()
        {
            // Rx and Ry round the column corners, and MaxBarWidth caps column width when there are
            // few months.
            ColumnSeriesData = new ISeries[]
            {
                new ColumnSeries<double>
                {
                    Name = "Orders",
                    Values = new ObservableCollection<double>(DashboardPOCData.MonthlyOrders),
                    Fill = new SolidColorPaint(colBlue),
                    Rx = 4,
                    Ry = 4,
                    MaxBarWidth = 32,
                    YToolTipLabelFormatter = point => point.Coordinate.PrimaryValue.ToString("N0") + " orders"
                }
            };

            ColumnXAxes = new Axis[] { categoryAxis(DashboardPOCData.Months) };
            ColumnYAxes = new Axis[] { valueAxis(v => v.ToString("N0")) };
        }

        // ------------------------------------------------------------
        // 3. Bar chart — Product Revenue
        // ------------------------------------------------------------
        public ISeries[] BarSeriesData { get; private set; }
        public Axis[] BarXAxes { get; private set; }
        public Axis[] BarYAxes { get; private set; }

        /// <summary>
        /// RowSeries draws horizontal bars, so the categories go on the Y axis and the values on
        /// the X axis, the reverse of the column chart.
        /// </summary>
        private void buildBarChart()
        {
            // The tooltip uses XToolTipLabelFormatter because a row series shows its value along
            // the horizontal axis.
            BarSeriesData = new ISeries[]
            {
                new RowSeries<double>
                {
                    Name = "Sales",
                    Values = new ObservableCollection<double>(
                        DashboardPOCData.TopProducts.Select(p => p.Value)),
                    Fill = new SolidColorPaint(colAqua),
                    Rx = 4,
                    Ry = 4,
                    MaxBarWidth = 26,
                    XToolTipLabelFormatter = point => "₹ " + point.Coordinate.PrimaryValue.ToString("N0")
                }
            };

            // Labels and values are both projected from TopProducts, so label i belongs to bar i
            // as long as that sequence enumerates in the same order each time.
            BarYAxes = new Axis[]
            {
                categoryAxis(DashboardPOCData.TopProducts.Select(p => p.Name).ToArray())
            };
            // Uses the same lakh labeler as the sales axes, so 1200000 shows as "₹ 12.0L".
            BarXAxes = new Axis[] { valueAxis(v => "₹ " + (v / 100000).ToString("N1") + "L") };
        }

        // ------------------------------------------------------------
        // 4. Pie chart — Payment Modes
        // ------------------------------------------------------------
        public ISeries[] PieSeriesData { get; private set; }

        /// <summary>
        /// Each payment mode becomes its own single-value PieSeries, so every slice gets its own
        /// name, colour and legend entry.
        /// </summary>
        private void buildPieChart()
        {
            // Colours are picked by slice index modulo 4, so a fifth mode (i = 4) reuses colBlue.
            SKColor[] palette = { colBlue, colGreen, colMagenta, colYellow };
            // The white stroke separates adjacent slices, and HoverPushout moves a slice outward
            // when it is hovered.
            PieSeriesData = DashboardPOCData.PaymentModes.Select((slice, i) =>
                new PieSeries<double>
                {
                    Name = slice.Name,
                    Values = new double[] { slice.Value },
                    Fill = new SolidColorPaint(palette[i % palette.Length]),
                    Stroke = new SolidColorPaint(SKColors.White) { StrokeThickness = 2 },
                    HoverPushout = 6,
                    ToolTipLabelFormatter = point => "₹ " + point.Coordinate.PrimaryValue.ToString("N0")
                }).ToArray();
        }

        // ------------------------------------------------------------
        // 5. Donut chart — Expense Categories
        // ------------------------------------------------------------
        public ISeries[] DoughnutSeriesData { get; private set; }

        /// <summary>
        /// Built like the pie chart, with InnerRadius cutting out the centre to form a ring.
        /// </summary>
        private void buildDoughnutChart()
        {
            // Five colours are available, so slices wrap around only from the sixth category (i =
            // 5 gets colBlue).
            SKColor[] palette = { colBlue, colAqua, colYellow, colMagenta, colOrange };
            DoughnutSeriesData = DashboardPOCData.ExpenseCategories.Select((slice, i) =>
                new PieSeries<double>
                {
                    Name = slice.Name,
                    Values = new double[] { slice.Value },
                    Fill = new SolidColorPaint(palette[i % palette.Length]),
                    Stroke = new SolidColorPaint(SKColors.White) { StrokeThickness = 2 },
                    InnerRadius = 62,
                    HoverPushout = 6,
                    ToolTipLabelFormatter = point => "₹ " + point.Coordinate.PrimaryValue.ToString("N0")
                }).ToArray();
        }

        // ------------------------------------------------------------
        // 6. Area chart
        // ------------------------------------------------------------
        public ISeries[] AreaSeriesData { get; private set; }
        public Axis[] AreaXAxes { get; private set; }
        public Axis[] AreaYAxes { get; private set; }

        // ------------------------------------------------------------
        // 7. Stacked column — Payment Split by Month (Cash vs Credit)
        // ------------------------------------------------------------
        public ISeries[] StackedSeriesData { get; private set; }
        public Axis[] StackedXAxes { get; private set; }
        public Axis[] StackedYAxes { get; private set; }

        /// <summary>
        /// Two series with one value per month are stacked in each column, so the column height is
        /// Cash plus Credit for that month.
        /// </summary>
        private void buildStackedColumnChart()
        {
            // Only the Credit series has rounded corners (Rx and Ry), and each series formats its
            // own tooltip with its name in front.
            StackedSeriesData = new ISeries[]
            {
                new StackedColumnSeries<double>
                {
                    Name = "Cash",
                    Values = new ObservableCollection<double>(DashboardPOCData.CashSales),
                    Fill = new SolidColorPaint(colBlue),
                    MaxBarWidth = 32,
                    YToolTipLabelFormatter = point =>
                        "Cash  ₹ " + point.Coordinate.PrimaryValue.ToString("N0")
                },
                new StackedColumnSeries<double>
                {
                    Name = "Credit",
                    Values = new ObservableCollection<double>(DashboardPOCData.CreditSales),
                    Fill = new SolidColorPaint(colYellow),
                    Rx = 4,
                    Ry = 4,
                    MaxBarWidth = 32,
                    YToolTipLabelFormatter = point =>
                        "Credit  ₹ " + point.Coordinate.PrimaryValue.ToString("N0")
                }
            };

            // CashSales and CreditSales are matched to Months by index, so all three need the same
            // length.
            StackedXAxes = new Axis[] { categoryAxis(DashboardPOCData.Months) };
            // The lakh labeler applies to the stacked total: Cash 300000 plus Credit 200000
            // reaches a tick of "₹ 5.0L".
            StackedYAxes = new Axis[] { valueAxis(v => "₹ " + (v / 100000).ToString("N1") + "L") };
        }

        // ------------------------------------------------------------
        // 8. Scatter chart — investment vs profit
        // ------------------------------------------------------------
        public ISeries[] ScatterSeriesData { get; private set; }
        public Axis[] ScatterXAxes { get; private set; }
        public Axis[] ScatterYAxes { get; private set; }

        // ------------------------------------------------------------
        // 9. Gauge — Annual Sales Achievement (78% of target)
        // ------------------------------------------------------------
        public ISeries[] GaugeSeriesData { get; private set; }

        /// <summary>
        /// Draws a gauge as two pie series that add up to 100, so the Achieved slice covers the
        /// same share of the ring as its percentage.
        /// </summary>
        private void buildGauge()
        {
            // The achieved percentage is a literal value here and is not taken from
            // DashboardPOCData.
            double achieved = 78;
            // With achieved = 78, remaining = 22 and the ring adds up to 100; an achieved value
            // over 100 would make remaining negative.
            double remaining = 100 - achieved;

            // Only Achieved has a data label, placed in the ring's centre as "78%". Remaining sets
            // DataLabelsPaint to null, and neither slice shows hover tooltips.
            GaugeSeriesData = new ISeries[]
            {
                new PieSeries<double>
                {
                    Name = "Achieved",
                    Values = new double[] { achieved },
                    Fill = new SolidColorPaint(colBlue),
                    InnerRadius = 72,
                    DataLabelsSize = 32,
                    DataLabelsPaint = new SolidColorPaint(new SKColor(20, 23, 28)),
                    DataLabelsPosition = PolarLabelsPosition.ChartCenter,
                    DataLabelsFormatter = point => point.Coordinate.PrimaryValue.ToString("N0") + "%",
                    IsHoverable = false
                },
                new PieSeries<double>
                {
                    Name = "Remaining",
                    Values = new double[] { remaining },
                    Fill = new SolidColorPaint(colGaugeTrack),
                    InnerRadius = 72,
                    DataLabelsPaint = null,
                    IsHoverable = false
                }
            };
        }

        // ------------------------------------------------------------
        // 10. Polar/radar chart
        // ------------------------------------------------------------
        public ISeries[] PolarSeriesData { get; private set; }
        public PolarAxis[] PolarAngleAxes { get; private set; }
        public PolarAxis[] PolarRadiusAxes { get; private set; }

        // ------------------------------------------------------------
        // Shared axis builders
        // ------------------------------------------------------------
        private static Axis categoryAxis(string[] labels)
        {
            // Category axes set SeparatorsPaint to null, so no gridlines run between categories;
            // only value axes draw them.
            return new Axis
            {
                Labels = labels,
                LabelsPaint = new SolidColorPaint(colAxisText),
                TextSize = axisTextSize,
                SeparatorsPaint = null
            };
        }

        /// <summary>
        /// Builds a value axis whose tick text comes from labeler, with light gridlines.
        /// </summary>
        private static Axis valueAxis(Func<double, string> labeler)
        {
            // MinLimit = 0 starts the axis at zero, so bar and column lengths stay proportional to
            // their values.
            Axis axis = new Axis
            {
                Labeler = labeler,
                LabelsPaint = new SolidColorPaint(colAxisText),
                TextSize = axisTextSize,
                SeparatorsPaint = new SolidColorPaint(colSeparator) { StrokeThickness = 1 },
                MinLimit = 0
            };
            return axis;
        }

        /// <summary>
        /// Adds a visible axis title to a valueAxis result, using the same colour and size as the
        /// tick labels.
        /// </summary>
        private static Axis namedValueAxis(string name, Func<double, string> labeler)
        {
            // Starts from valueAxis and only adds title settings, so a named axis also starts at
            // zero and keeps gridlines.
            Axis axis = valueAxis(labeler);
            axis.Name = name;
            axis.NamePaint = new SolidColorPaint(colAxisText);
            axis.NameTextSize = axisTextSize;
            return axis;
        }

        // ------------------------------------------------------------
        // INotifyPropertyChanged
        // ------------------------------------------------------------
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills propertyName with the name of the calling property or method when
        /// no argument is passed.
        /// </summary>
        private void onPropertyChanged([CallerMemberName] String propertyName = null)
        {
            // The null-conditional call raises the event only when at least one handler is
            // attached.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
