using System;
using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Presentation.Helpers
{
    /// <summary>
    /// The small preview of an uploaded file (the bank statement details screen): a picture is decoded at the
    /// preview's size, a PDF shows the PDF logo as ImageLoader does; other files (spreadsheets, text) have none.
    /// </summary>
    public static class FilePreviewHelper
    {
        private static readonly string[] pictureExtensions = { ".png", ".jpg", ".jpeg", ".bmp", ".gif", ".tif", ".tiff" };

        /// <summary>The preview, or null when the file is missing, unreadable or not a picture or PDF.</summary>
        public static ImageSource BuildThumbnail(string path, int width, int height)
        {
            if (string.IsNullOrWhiteSpace(path) || !File.Exists(path)) return null;
            string ext = Path.GetExtension(path).ToLowerInvariant();
            if (ext == ".pdf") return System.Windows.Application.Current?.TryFindResource("PdfLogo") as ImageSource;
            if (Array.IndexOf(pictureExtensions, ext) < 0) return null;
            try
            {
                var bitmap = new BitmapImage();
                bitmap.BeginInit();
                bitmap.CacheOption = BitmapCacheOption.OnLoad;
                bitmap.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
                bitmap.UriSource = new Uri(path, UriKind.Absolute);
                // Only the width is given, so the picture keeps its proportions within the preview.
                bitmap.DecodePixelWidth = width;
                bitmap.EndInit();
                bitmap.Freeze();
                return bitmap;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
