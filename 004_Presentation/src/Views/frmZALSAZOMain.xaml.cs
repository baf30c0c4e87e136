/*
 * Runs the barcode main page. Back navigation comes from the view model's close request and from
 * the Escape key. Once the page has loaded, focus goes to the print button when saved barcode
 * formats exist and to the configure button otherwise. Escape is caught twice: by the page's own
 * preview handler, and by a handler added to the host window on Loaded and removed on Unloaded.
 * The window and handler fields keep that hook paired and stop it from being added more than once.
 */
using Controller.Helpers;
using Controller.Printing.Barcode_Printing.Services;
using Presentation.Services;
using Presentation.ViewModels;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace Presentation.Views
{
    public partial class FrmZALSAZOMain : Page
    {
        private FrmZALSAZOMainViewModel vm;
        private KeyEventHandler _windowKeyDownHandler;
        private Window _hostWindowForKeys;

        public FrmZALSAZOMain()
        {
            InitializeComponent();
            ThemeManager.Attach(this);

            vm = new FrmZALSAZOMainViewModel();
            this.DataContext = vm;

            vm.CloseRequested += (s, e) => Presentation.Services.NavigationService.Instance.GoBack();
            this.PreviewKeyDown += Page_PreviewKeyDown;

            this.Loaded += (s, e) => {
                // Queued at Loaded priority so the focus change runs after the page's load work
                // instead of inside the Loaded event.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    int formatCount = 0;
                    try
                    {
                        var barCodeService = new BarCodeService();
                        var formats = barCodeService.getAllFormatNames();
                        // A null list counts as zero, so an empty result, a null or a thrown error
                        // all lead to the configure button.
                        formatCount = formats?.Count ?? 0;
                    }
                    catch (Exception ex)
                    {
                        CommonFnc.logErrorToFile("FrmZALSAZOMain.OnLoaded.getAllFormatNames", "error : " + ex.Message, ex);
                    }

                    // With 3 saved formats, focus goes to BtnPrintBarCodeFromItem; with 0, it goes
                    // to BtnConfigureBarCodeLabels.
                    var targetButton = formatCount > 0 ? BtnPrintBarCodeFromItem : BtnConfigureBarCodeLabels;
                    targetButton.Focus();
                    System.Windows.Input.Keyboard.Focus(targetButton);
                }), DispatcherPriority.Loaded);
            };

            // Hook ESC to be robust even if child controls eat key events.
            this.Loaded += FrmZALSAZOMain_Loaded_HookKeys;
            this.Unloaded += FrmZALSAZOMain_Unloaded_UnhookKeys;
        }

        private void FrmZALSAZOMain_Loaded_HookKeys(object sender, RoutedEventArgs e)
        {
            try
            {
                // Loaded can fire again when the page is shown again, and this guard stops a
                // second handler from being added.
                if (_windowKeyDownHandler != null)
                    return;

                var w = Window.GetWindow(this);
                if (w == null) return;

                _windowKeyDownHandler = Window_KeyDown_Escape;
                // Keeping the window lets Unloaded remove the handler from that same window, even
                // after the page has left it.
                _hostWindowForKeys = w;
                w.AddHandler(Keyboard.KeyDownEvent, _windowKeyDownHandler);
            }
            catch (Exception ex)
            {
                CommonFnc.logErrorToFile("FrmZALSAZOMain.HookKeys", "error : " + ex.Message, ex);
            }
        }

        private void FrmZALSAZOMain_Unloaded_UnhookKeys(object sender, RoutedEventArgs e)
        {
            try
            {
                if (_windowKeyDownHandler != null && _hostWindowForKeys != null)
                    _hostWindowForKeys.RemoveHandler(Keyboard.KeyDownEvent, _windowKeyDownHandler);

                // Both fields are cleared even if no handler was added, so the next Loaded can
                // hook again.
                _windowKeyDownHandler = null;
                _hostWindowForKeys = null;
            }
            catch { }
        }

        private void Window_KeyDown_Escape(object sender, KeyEventArgs e)
        {
            try
            {
                if (e.Key == Key.Escape)
                {
                    Presentation.Services.NavigationService.Instance.GoBack();
                    e.Handled = true;
                }
            }
            catch (Exception ex)
            {
                CommonFnc.logErrorToFile("FrmZALSAZOMain.Window_KeyDown", "error : " + ex.Message, ex);
            }
        }

        private void Page_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Handling the preview marks the paired bubbling KeyDown as handled too, so the window
            // handler does not call GoBack a second time for the same press.
            if (e.Key == Key.Escape)
            {
                Presentation.Services.NavigationService.Instance.GoBack();
                e.Handled = true;
            }
        }
    }
}
