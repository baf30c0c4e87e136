using Controller.Helpers;
using Presentation.Services;
using System;
using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Presentation.Helpers
{
    /// <summary>
    /// Cross-cutting image/PDF loading used by the Product, Customer and Attribute
    /// popups and tiles. Lives in the WPF layer (not Controller) because the results
    /// are WPF ImageSource values tied to the UI thread.
    /// </summary>
    public static class ImageLoader
    {
        public const string ImageNotReadableMessage =
            "The selected image file is not readable. Please use a valid image file.";

        // Corrupt or unsupported image files surface as format, not-supported or COM
        // exceptions; the message-text check catches decoder errors wrapped in other types.
        public static string getFriendlyImageErrorMessage(Exception ex)
        {
            // ex may be null; the null-conditional checks then give the generic message with empty
            // details.
            bool isFormatError =
                ex is FileFormatException
                || ex is NotSupportedException
                || ex is System.Runtime.InteropServices.COMException
                || (ex?.Message != null && ex.Message.IndexOf("imaging component", StringComparison.OrdinalIgnoreCase) >= 0);

            return isFormatError
                ? ImageNotReadableMessage
                : $"Could not load image file ({ex?.Message}).";
        }

        /// <summary>
        /// Validates that the given file path references a readable image.
        /// Returns false only when an existing file cannot be decoded as an image.
        ///
        /// PDFs, blank paths and missing files are treated as valid: a PDF is not a bitmap,
        /// so BitmapImage would always fail on one, and there is nothing to validate when
        /// no file is involved.
        /// </summary>
        public static bool isReadableImageFile(string p_path)
        {
            // Blank, PDF and missing paths all return true; only a failed decode returns false.
            if (string.IsNullOrWhiteSpace(p_path))
            {
                return true;
            }

            // Checks the last three characters only, so "x.pdf" and a name ending in "pdf" without
            // a dot both count as PDF.
            if (p_path.Length >= 3 &&
                string.Equals(p_path.Substring(p_path.Length - 3), "Pdf", StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            if (!File.Exists(p_path))
            {
                return true;
            }

            try
            {
                var bitmapImage = new BitmapImage();
                bitmapImage.BeginInit();
                // OnLoad reads the whole file in EndInit, so decode errors surface inside this try
                // and the file is not kept open.
                bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                bitmapImage.UriSource = new Uri(p_path, UriKind.Absolute);
                bitmapImage.EndInit();
                bitmapImage.Freeze();
                return true;
            }
            catch
            {
                return false;
            }
        }

        // =====================================================
        // Load a packaged (pack://) image embedded in the app assembly.
        // Used for bundled assets such as the "no picture" placeholder.
        //
        // `relativePath` is relative to the Presentation project, e.g.
        // "/Resources/Images/NoPicture.png" — it is appended as-is to
        // "pack://application:,,,/" (a leading "/" is stripped first).
        //
        // Returns null if the resource can't be resolved (bad path / not packaged),
        // so callers can fall back gracefully instead of throwing.
        // =====================================================
        public static ImageSource LoadImage(this string relativePath)
        {
            if (string.IsNullOrEmpty(relativePath)) return null;

            try
            {
                relativePath = relativePath.TrimStart('/');

                var uri = new Uri("pack://application:,,,/" + relativePath, UriKind.Absolute);

                var bitmap = new BitmapImage();
                bitmap.BeginInit();
                bitmap.UriSource = uri;
                bitmap.CacheOption = BitmapCacheOption.OnLoad;
                bitmap.EndInit();
                // Frozen so the image can be shared across threads and elements.
                bitmap.Freeze();

                return bitmap;
            }
            catch (Exception)
            {
                // Graceful fallback: unresolvable packaged image => no image.
                return null;
            }
        }

        public static ImageSource loadImageOrPdfLogo(string p_path)
        {
            // Missing resources yield null rather than an exception, as TryFindResource does.
            if (string.IsNullOrEmpty(p_path)) return System.Windows.Application.Current?.TryFindResource("NoImagePlaceholder") as ImageSource;

            try
            {
                // If the path ends in "Pdf" we show a generic PDF logo rather than
                // attempting to decode the PDF as an image.
                if (p_path.Length >= 3 &&
                    string.Equals(p_path.Substring(p_path.Length - 3), "Pdf", StringComparison.OrdinalIgnoreCase))
                {
                    return System.Windows.Application.Current?.TryFindResource("PdfLogo") as ImageSource;
                }

                if (!File.Exists(p_path))
                {
                    // A missing file gets the placeholder silently; only decode failures show an
                    // error.
                    return System.Windows.Application.Current?.TryFindResource("NoImagePlaceholder") as ImageSource;
                }

                var bitmapImage = new BitmapImage();
                bitmapImage.BeginInit();
                // OnLoad releases the file after loading, so the same path can later be
                // overwritten by File.Copy.
                bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                bitmapImage.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
                bitmapImage.UriSource = new Uri(p_path, UriKind.Absolute);
                bitmapImage.EndInit();
                bitmapImage.Freeze();

                return bitmapImage;
            }
            catch (Exception ex)
            {
                // The error popup is deferred to the Dispatcher (UI) thread.
                System.Windows.Application.Current?.Dispatcher.BeginInvoke(new Action(() =>
                {
                    // Errors inside the deferred popup are swallowed so a failing popup cannot
                    // crash the dispatcher loop.
                    try { PopupService.Instance.ShowError("Could not Load Image !", getFriendlyImageErrorMessage(ex)); } catch { }
                }));

                return System.Windows.Application.Current?.TryFindResource("NoImagePlaceholder") as ImageSource;
            }
        }

        /// <summary>
        /// Loads the picture at the given path into the image box, or a PDF logo for PDF files.
        /// Clears the image box when no picture exists.
        /// </summary>
        /// <param name="p_imageBox"></param>
        /// <param name="p_path"></param>
        public static void checkPdfThenLoadPicture(System.Windows.Controls.Image p_imageBox, string p_path)
        {
            if (p_imageBox == null) return;

            try
            {
                // Attached file is a PDF: show the PDF logo
                if (!string.IsNullOrEmpty(p_path) &&
                    p_path.Length >= 3 &&
                    string.Equals(p_path.Substring(p_path.Length - 3), "Pdf", StringComparison.OrdinalIgnoreCase))
                {
                    p_imageBox.Source = System.Windows.Application.Current?.TryFindResource("PdfLogo") as ImageSource;
                    return;
                }

                // Empty or missing paths clear the box silently with no error popup.
                if (string.IsNullOrEmpty(p_path) || !System.IO.File.Exists(p_path))
                {
                    p_imageBox.Source = null;
                    return;
                }

                var bitmapImage = new BitmapImage();
                bitmapImage.BeginInit();
                bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                bitmapImage.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
                bitmapImage.UriSource = new Uri(p_path, UriKind.Absolute);
                bitmapImage.EndInit();
                bitmapImage.Freeze();

                p_imageBox.Source = bitmapImage;
            }
            catch (Exception ex)
            {
                p_imageBox.Source = null;

                // Unlike loadImageOrPdfLogo the error is shown synchronously, so this must run on
                // the UI thread.
                PopupService.Instance.ShowError("Could not Load Image !", getFriendlyImageErrorMessage(ex));
            }
        }
    }
}
