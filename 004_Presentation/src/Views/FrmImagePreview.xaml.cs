/*
 * Shows a single image in a popup page, or hands PDF files to the shell. OpenFor is the entry
 * point: it drops blank or missing paths, opens a path ending in "pdf" with its default program,
 * reports unreadable images through PopupService, and otherwise shows a new preview page in the
 * popup. While loaded, the page listens on its host window for Escape or F2 to close the popup,
 * and removes that listener again on unload.
 */
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.IO;
using Presentation.Helpers;
using Presentation.Services;
using System;

namespace Presentation.Views
{
    public partial class FrmImagePreview : Page
    {
        // Fields(s)----------------->

            private Window _hostWindow;

        // Constructor(s)-----------------------> 

        public FrmImagePreview() : this("") { }
        /// <summary>
        /// loadImage runs in the constructor, so the image is assigned before the page is shown;
        /// the parameterless constructor passes an empty path, which leaves the preview blank.
        /// </summary>
        public FrmImagePreview(string p_imagePath)
        {
            this.InitializeComponent();
            ThemeManager.Attach(this);
            this.loadImage(p_imagePath);
            this.Loaded += onLoaded;
            this.Unloaded += onUnloaded;
        }

        // Method(s)------------------>

        private void onLoaded(object sender, RoutedEventArgs e)
        {
            _hostWindow = Window.GetWindow(this);

            if (_hostWindow != null)
            {
                // Passing true for handledEventsToo means Escape and F2 still close the popup even
                // when a control inside the window has already handled the key.
                _hostWindow.AddHandler(UIElement.PreviewKeyDownEvent, new KeyEventHandler(window_PreviewKeyDown), true);
            }
        }

        private void onUnloaded(object sender, RoutedEventArgs e)
        {
            if (_hostWindow != null)
            {
                // A fresh delegate still removes the handler because delegates to the same method
                // on the same instance compare equal; clearing _hostWindow stops a repeated
                // Unloaded from removing it twice.
                _hostWindow.RemoveHandler(UIElement.PreviewKeyDownEvent, new KeyEventHandler(window_PreviewKeyDown));
                _hostWindow = null;
            }
        }

        private void window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape || e.Key == Key.F2)
            {
                PopupService.Instance.Close();
                e.Handled = true;
            }
        }

        // Static(s)--------------------->

        public static void OpenFor(string p_path)
        {
            if (string.IsNullOrWhiteSpace(p_path))
            {
                return;
            }

            if (!File.Exists(p_path))
            {
                return;
            }

            // Compares the last three characters case-insensitively, so both "scan.PDF" and
            // "scan.pdf" go to the shell instead of the preview.
            if (p_path.Length >= 3 && string.Equals(p_path.Substring(p_path.Length - 3), "Pdf", StringComparison.OrdinalIgnoreCase))
            {
                try
                {
                    // UseShellExecute lets the operating system choose the program registered for
                    // the file; any failure is shown as an error popup rather than propagating.
                    Process.Start(new ProcessStartInfo(p_path) { UseShellExecute = true });
                }
                catch (Exception ex)
                {
                    PopupService.Instance.ShowError("Could not Load Image !", ImageLoader.getFriendlyImageErrorMessage(ex));
                }

                return;
            }

            if (!ImageLoader.isReadableImageFile(p_path))
            {
                PopupService.Instance.ShowError("Could not Load Image !", "The selected image file is not readable. Please use a valid image file.");

                return;
            }

            PopupService.Instance.Show(new FrmImagePreview(p_path));
        }

        private void loadImage(string p_path)
        {
            if (string.IsNullOrEmpty(p_path))
            {
                ImgPreview.Source = null;

                return;
            }

            try
            {
                if (p_path.Length >= 3 && string.Equals(p_path.Substring(p_path.Length - 3), "Pdf", StringComparison.OrdinalIgnoreCase))
                {
                    ImgPreview.Source = Application.Current?.TryFindResource("PdfLogo") as System.Windows.Media.ImageSource;

                    return;
                }

                if (!File.Exists(p_path))
                {
                    ImgPreview.Source = null;

                    return;
                }

                var bmp = new BitmapImage();
                bmp.BeginInit();
                // OnLoad reads the whole file during EndInit so no file handle stays open, and
                // IgnoreImageCache makes a changed file at the same path load fresh instead of
                // coming from WPF's image cache.
                bmp.CacheOption = BitmapCacheOption.OnLoad;
                bmp.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
                // A relative path makes this Uri constructor throw, which the catch below turns
                // into an empty preview.
                bmp.UriSource = new Uri(p_path, UriKind.Absolute);
                bmp.EndInit();
                // Freezing makes the bitmap immutable and usable from any thread.
                bmp.Freeze();
                ImgPreview.Source = bmp;
            }
            catch
            {
                ImgPreview.Source = null;
            }
        }

        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            PopupService.Instance.Close();
        }
    }
}
