/*
 * A WPF page that plays a video address inside a WebView2 control. On Loaded it waits for the
 * WebView2 core, turns off browser extras and rewrites recognised YouTube links into embed
 * addresses. It then serves a small HTML page holding an iframe by intercepting requests to a
 * virtual host. Leaving the page, through the back button or Unloaded, hides the web view at once
 * and queues its disposal on the dispatcher. Two flags coordinate that disposal with
 * initialization, because leaving can happen while EnsureCoreWebView2Async is still pending.
 */
using System;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Web.WebView2.Core;
using Presentation.Services;

namespace Presentation.Views
{
    public partial class FrmVideoPlayer : Page
    {
        /// <summary>
        /// True from the moment the core exists until disposal. disposeWebView tears down the
        /// control only while this is set.
        /// </summary>
        private bool isWebViewInitialized = false;
        /// <summary>
        /// Set when disposal is asked for before the core exists; Loaded then disposes the web view
        /// as soon as initialization ends.
        /// </summary>
        private bool isDisposePending = false;
        /// <summary>
        /// The address given by the caller, rewritten by convertToEmbedUrl when Loaded runs.
        /// </summary>
        private string videoUrl;

        public FrmVideoPlayer(string url)
        {
            InitializeComponent();
            this.videoUrl = url;

            this.Loaded += FrmVideoPlayer_Loaded;
            this.Unloaded += FrmVideoPlayer_Unloaded;
        }

        /// <summary>
        /// An async void event handler that nothing awaits, so every exception must be caught here
        /// and reported to the user.
        /// </summary>
        private async void FrmVideoPlayer_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                await VideoWebView.EnsureCoreWebView2Async();
                isWebViewInitialized = true;
                // If the page was left while the core was still being created, the control is
                // disposed now and setup is skipped.
                if (isDisposePending)
                {
                    disposeWebView();
                    return;
                }

                VideoWebView.CoreWebView2.Settings.AreDefaultContextMenusEnabled = false;
                VideoWebView.CoreWebView2.Settings.AreDevToolsEnabled = false;
                VideoWebView.CoreWebView2.Settings.IsZoomControlEnabled = false;
                VideoWebView.CoreWebView2.Settings.IsStatusBarEnabled = false;

                // The loading overlay stays up until the first navigation completes, whether that
                // navigation succeeded or failed.
                VideoWebView.CoreWebView2.NavigationCompleted += (s, args) =>
                {
                    LoadingOverlay.Visibility = Visibility.Collapsed;
                };

                string embedUrl = convertToEmbedUrl(videoUrl);
                // Requests matching this pattern are handed to WebResourceRequested, which
                // supplies their content instead of letting them go to the network.
                VideoWebView.CoreWebView2.AddWebResourceRequestedFilter("https://player.local/*", CoreWebView2WebResourceContext.All);

                VideoWebView.CoreWebView2.WebResourceRequested += (s, args) =>
                {
                    // Every intercepted request, whatever its path, gets the same player page,
                    // rebuilt each time from the embedUrl captured above.
                    string html = buildPlayerHtml(embedUrl);
                    var responseStream = new MemoryStream(Encoding.UTF8.GetBytes(html));
                    // A 200 status with an HTML content type makes the browser treat the stream as
                    // an ordinary page.
                    args.Response = VideoWebView.CoreWebView2.Environment.CreateWebResourceResponse(responseStream, 200, "OK", "Content-Type: text/html; charset=utf-8");
                };

                // Navigating to the virtual address triggers the handler above, which supplies the
                // page.
                VideoWebView.CoreWebView2.Navigate("https://player.local/index.html");
            }
            catch (Exception ex)
            {
                LoadingOverlay.Visibility = Visibility.Collapsed;
                MessageBox.Show(
                    $"Error initializing video player: {ex.Message}\n\nMake sure Microsoft Edge WebView2 Runtime is installed.",
                    "Video Player Error",
                    MessageBoxButton.OK,
                    MessageBoxImage.Error
                );
            }
        }

        private string convertToEmbedUrl(string url)
        {
            string videoId = null;

            var match = System.Text.RegularExpressions.Regex.Match(url, @"[?&]v=([a-zA-Z0-9_-]{11})");
            if (match.Success)
                videoId = match.Groups[1].Value;

            if (string.IsNullOrEmpty(videoId))
            {
                match = System.Text.RegularExpressions.Regex.Match(url, @"youtu\.be/([a-zA-Z0-9_-]{11})");
                if (match.Success)
                    videoId = match.Groups[1].Value;
            }

            if (string.IsNullOrEmpty(videoId))
            {
                match = System.Text.RegularExpressions.Regex.Match(url, @"youtube\.com/embed/([a-zA-Z0-9_-]{11})");
                if (match.Success)
                    videoId = match.Groups[1].Value;
            }

            return (!string.IsNullOrEmpty(videoId)) ? $"https://www.youtube.com/embed/{videoId}?autoplay=1&rel=0" : url;
        }

        private string buildPlayerHtml(string embedUrl)
        {
            // Only an http or https address goes into the page, HTML-encoded so that a quote cannot
            // end the src attribute; any other link (a javascript: one, say) gives a blank frame.
            bool isWebAddress = Uri.TryCreate(embedUrl, UriKind.Absolute, out Uri parsedUrl)
                && (parsedUrl.Scheme == Uri.UriSchemeHttps || parsedUrl.Scheme == Uri.UriSchemeHttp);
            string safeUrl = isWebAddress ? System.Net.WebUtility.HtmlEncode(embedUrl) : "about:blank";
            // The CSS braces are doubled because this is an interpolated verbatim string. The
            // single-quoted src receives the encoded address or about:blank.
            return $@"<!DOCTYPE html>
<html>
<head>
<meta charset='utf-8'>
<style>
    * {{ margin: 0; padding: 0; box-sizing: border-box; }}
    html, body {{ width: 100%; height: 100%; overflow: hidden; background: #1A1A2E; }}
    iframe {{ width: 100%; height: 100%; border: none; }}
</style>
</head>
<body>
<iframe
    src='{safeUrl}'
    title='Video Player'
    frameborder='0'
    allow='accelerometer; autoplay; clipboard-write; encrypted-media; gyroscope; picture-in-picture; web-share'
    allowfullscreen>
</iframe>
</body>
</html>";
        }

        /// <summary>
        /// The control is hidden before navigating back, and disposal is queued at Background
        /// priority so that GoBack proceeds first.
        /// </summary>
        private void BtnBack_Click(object sender, RoutedEventArgs e)
        {
            HideHostedWebView();
            this.Dispatcher.BeginInvoke(new Action(disposeWebView), System.Windows.Threading.DispatcherPriority.Background);
            Presentation.Services.NavigationService.Instance.GoBack();
        }

        /// <summary>
        /// Unloaded also fires after the back button, so disposeWebView can be queued twice. The
        /// second call finds isWebViewInitialized false and only sets the pending flag.
        /// </summary>
        private void FrmVideoPlayer_Unloaded(object sender, RoutedEventArgs e)
        {
            HideHostedWebView();
            this.Dispatcher.BeginInvoke(new Action(disposeWebView), System.Windows.Threading.DispatcherPriority.Background);
        }

        /// <summary>
        /// A host can call this to hide the control. Errors are swallowed so hiding never throws,
        /// and UpdateLayout applies the collapse at once.
        /// </summary>
        public void HideHostedWebView()
        {
            try
            {
                if (VideoWebView != null && VideoWebView.Visibility != Visibility.Collapsed)
                {
                    VideoWebView.Visibility = Visibility.Collapsed;
                    VideoWebView.UpdateLayout();
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// The counterpart of HideHostedWebView, and it swallows errors in the same way.
        /// </summary>
        public void RestoreHostedWebView()
        {
            try
            {
                if (VideoWebView != null && VideoWebView.Visibility != Visibility.Visible)
                {
                    VideoWebView.Visibility = Visibility.Visible;
                }
            }
            catch
            {
            }
        }

        private void disposeWebView()
        {
            // Before the core exists, this call only records the request, and Loaded acts on it
            // once EnsureCoreWebView2Async finishes.
            if (!isWebViewInitialized)
            {
                isDisposePending = true;
                return;
            }
            try
            {
                // The player page is replaced with an empty one before the control is disposed. A
                // failure here does not stop the Dispose below.
                VideoWebView?.CoreWebView2?.NavigateToString("<html><body></body></html>");
            }
            catch
            {
            }
            try
            {
                VideoWebView?.Dispose();
            }
            catch
            {
            }
            // Cleared so that a later call does not dispose the control again.
            isWebViewInitialized = false;
        }
    }
}
