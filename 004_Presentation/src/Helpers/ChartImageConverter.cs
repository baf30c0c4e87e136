using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using LiveChartsCore;
using LiveChartsCore.Kernel.Sketches;
using LiveChartsCore.Measure;
using LiveChartsCore.SkiaSharpView.SKCharts;
using SkiaSharp;

namespace Presentation.Helpers
{
    /// <summary>
    /// Draws a chart of the chart page (frmDashboardPOC) as a picture with LiveChartsCore's SkiaSharp renderer,
    /// whose WPF chart controls are not to be had here. The bound values are the series and, for a cartesian
    /// chart, its X and Y axes, for a polar chart its angle and radius axes; the parameter names the kind
    /// ("cartesian", "pie" or "polar"). The picture is drawn at Width x Height and stretched by the Image.
    /// </summary>
    public class ChartImageConverter : IMultiValueConverter
    {
        public int Width { get; set; } = 480;
        public int Height { get; set; } = 280;

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            var series = values.ElementAtOrDefault(0) as IEnumerable<ISeries>;
            if (series == null) return null;
            InMemorySkiaSharpChart chart;
            switch ((parameter as string ?? "").ToLowerInvariant())
            {
                case "pie":
                    chart = new SKPieChart { Series = series, LegendPosition = LegendPosition.Right };
                    break;
                case "polar":
                    chart = new SKPolarChart
                    {
                        Series = series,
                        AngleAxes = values.ElementAtOrDefault(1) as IEnumerable<IPolarAxis> ?? new IPolarAxis[0],
                        RadiusAxes = values.ElementAtOrDefault(2) as IEnumerable<IPolarAxis> ?? new IPolarAxis[0],
                        LegendPosition = LegendPosition.Bottom
                    };
                    break;
                default:
                    chart = new SKCartesianChart
                    {
                        Series = series,
                        XAxes = values.ElementAtOrDefault(1) as IEnumerable<ICartesianAxis> ?? new ICartesianAxis[0],
                        YAxes = values.ElementAtOrDefault(2) as IEnumerable<ICartesianAxis> ?? new ICartesianAxis[0]
                    };
                    break;
            }
            chart.Width = Width;
            chart.Height = Height;
            chart.Background = SKColors.White;
            using (SKImage image = chart.GetImage())
            using (SKData png = image.Encode(SKEncodedImageFormat.Png, 100))
            {
                var bitmap = new BitmapImage();
                bitmap.BeginInit();
                bitmap.CacheOption = BitmapCacheOption.OnLoad;
                bitmap.StreamSource = new MemoryStream(png.ToArray());
                bitmap.EndInit();
                bitmap.Freeze();
                return bitmap;
            }
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
            => throw new NotSupportedException("A chart picture is not edited.");
    }
}
