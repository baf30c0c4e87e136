// Print preview page (see PrintPreviewPage.xaml). Preview shows the PDF in a
// WebView2 inside the main frame; silent print loads it in a WebView2 of a hidden window and prints it to the configured
// Windows driver with the configured number of copies; the print dialog is WebView2's system dialog.
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Domain.DTOs;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.Wpf;

namespace Presentation.Views
{
    public partial class PrintPreviewPage : Page
    {
        private readonly string pdfFilePath;
        private readonly PrinterConfigDTO printerConfig;
        private readonly bool showPrintDialogOnLoad;

        public PrintPreviewPage(string pdfFilePath, PrinterConfigDTO printerConfig, bool showPrintDialogOnLoad = false)
        {
            InitializeComponent();
            this.pdfFilePath = pdfFilePath;
            this.printerConfig = printerConfig;
            this.showPrintDialogOnLoad = showPrintDialogOnLoad;
            TxtTitle.Text = Path.GetFileName(pdfFilePath);
            Loaded += PrintPreviewPage_Loaded;
        }

        /// <summary>Opens the PDF in the preview page of the main frame.</summary>
        public static void openPreviewWithPdf(string pdfFilePath, PrinterConfigDTO printerConfig, bool readFromThreeInchColumn, bool isBarcode)
        {
            Presentation.Services.NavigationService.Instance.NavigateTo(new PrintPreviewPage(pdfFilePath, printerConfig));
        }

        /// <summary>Opens the PDF and shows the system print dialog for it.</summary>
        public static void openPrintDialogWithPdf(string pdfFilePath)
        {
            Presentation.Services.NavigationService.Instance.NavigateTo(new PrintPreviewPage(pdfFilePath, null, true));
        }

        /// <summary>Prints the PDF to printerConfig.winDrvName (noOfCopies copies, at least one) without showing it.</summary>
        public static void openSilentPrintWithPdf(string pdfFilePath, PrinterConfigDTO printerConfig, bool readFromThreeInchColumn)
        {
            var webView = new WebView2();
            var host = new Window
            {
                Content = webView,
                Width = 800,
                Height = 600,
                Left = -10000,
                Top = -10000,
                ShowInTaskbar = false,
                ShowActivated = false,
                WindowStyle = WindowStyle.None
            };
            host.Show();
            host.Dispatcher.BeginInvoke(new Action(async () =>
            {
                try
                {
                    await webView.EnsureCoreWebView2Async();
                    await navigateAsync(webView.CoreWebView2, pdfFilePath);
                    await printAsync(webView.CoreWebView2, printerConfig);
                }
                catch (Exception ex)
                {
                    Presentation.Services.PopupService.Instance.ShowError("Print failed", ex.Message);
                }
                finally
                {
                    webView.Dispose();
                    host.Close();
                }
            }));
        }

        public void HideHostedWebView()
        {
            if (PdfWebView != null && PdfWebView.Visibility != Visibility.Collapsed)
            {
                PdfWebView.Visibility = Visibility.Collapsed;
                PdfWebView.UpdateLayout();
            }
        }

        public void RestoreHostedWebView()
        {
            if (PdfWebView != null && PdfWebView.Visibility != Visibility.Visible)
                PdfWebView.Visibility = Visibility.Visible;
        }

        private async void PrintPreviewPage_Loaded(object sender, RoutedEventArgs e)
        {
            Loaded -= PrintPreviewPage_Loaded;
            try
            {
                await PdfWebView.EnsureCoreWebView2Async();
                await navigateAsync(PdfWebView.CoreWebView2, pdfFilePath);
                if (showPrintDialogOnLoad)
                    PdfWebView.CoreWebView2.ShowPrintUI(CoreWebView2PrintDialogKind.System);
            }
            catch (Exception ex)
            {
                Presentation.Services.PopupService.Instance.ShowError("Could not show the preview", ex.Message);
            }
        }

        private void BtnBack_Click(object sender, RoutedEventArgs e)
        {
            HideHostedWebView();
            Presentation.Services.NavigationService.Instance.GoBack();
        }

        private async void BtnPrint_Click(object sender, RoutedEventArgs e)
        {
            if (PdfWebView.CoreWebView2 == null) return;
            // With a configured Windows driver the page prints straight to it; otherwise the system dialog opens.
            if (printerConfig != null && !string.IsNullOrWhiteSpace(printerConfig.winDrvName))
                await printAsync(PdfWebView.CoreWebView2, printerConfig);
            else
                PdfWebView.CoreWebView2.ShowPrintUI(CoreWebView2PrintDialogKind.System);
        }

        private static Task navigateAsync(CoreWebView2 core, string pdfFilePath)
        {
            var done = new TaskCompletionSource<bool>();
            EventHandler<CoreWebView2NavigationCompletedEventArgs> handler = null;
            handler = (s, args) =>
            {
                core.NavigationCompleted -= handler;
                if (args.IsSuccess) done.TrySetResult(true);
                else done.TrySetException(new IOException("Could not open " + pdfFilePath + " (" + args.WebErrorStatus + ")."));
            };
            core.NavigationCompleted += handler;
            core.Navigate(new Uri(Path.GetFullPath(pdfFilePath)).AbsoluteUri);
            return done.Task;
        }

        private static async Task printAsync(CoreWebView2 core, PrinterConfigDTO printerConfig)
        {
            CoreWebView2PrintSettings settings = core.Environment.CreatePrintSettings();
            settings.PrinterName = printerConfig.winDrvName;
            settings.Copies = Math.Max(1, printerConfig.noOfCopies);
            CoreWebView2PrintStatus status = await core.PrintAsync(settings);
            if (status != CoreWebView2PrintStatus.Succeeded)
                throw new InvalidOperationException("Printing to " + printerConfig.winDrvName + " ended with " + status + ".");
        }
    }
}
