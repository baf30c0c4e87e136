/*
 * Shows invoice details for a voucher, either as a navigated page or, after SetPopupMode, as a
 * popup inside a host. Closing, whether from Esc, the close button or the view model's
 * NavigateBackAction, raises RequestClose when something has subscribed and otherwise steps back
 * through the page's own navigation service. The Esc handler is attached to the owning window on
 * load and detached on unload. SetData stores the voucher codes, loads them through the view model
 * and reports any resulting error in a popup.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Presentation.ViewModels;
using Presentation.Services;

namespace Presentation.Views
{
    public partial class frmCheckInvoiceIn2A : Page
    {
        private frmCheckInvoiceIn2AViewModel viewModel;
        /// <summary>
        /// Remembers the window whose PreviewKeyDown was hooked, so unload detaches from that same
        /// window.
        /// </summary>
        private Window hookedWindow;

        public long PrevYrVCode { get; set; }
        public long VchCode { get; set; }
        public event EventHandler RequestClose;

        public frmCheckInvoiceIn2A()
        {
            InitializeComponent();

            Services.ThemeManager.Attach(this);

            // Two Loaded handlers are attached: this one hooks the key handler, and
            // FrmCheckInvoiceIn2A_Loaded sets focus.
            this.Loaded += (s, ev) =>
            {
                var window = Window.GetWindow(this);
                if (window != null)
                {
                    window.PreviewKeyDown += Page_PreviewKeyDown;
                    hookedWindow = window;
                }
            };
            this.Unloaded += (s, ev) =>
            {
                if (hookedWindow != null)
                {
                    hookedWindow.PreviewKeyDown -= Page_PreviewKeyDown;
                    hookedWindow = null;
                }
            };

            viewModel = new frmCheckInvoiceIn2AViewModel();
            // A RequestClose subscriber takes priority over navigation; with neither a subscriber
            // nor a back entry, the request does nothing.
            viewModel.NavigateBackAction = () =>
            {
                if (RequestClose != null)
                {
                    RequestClose(this, EventArgs.Empty);
                    return;
                }

                if (NavigationService != null && NavigationService.CanGoBack)
                    NavigationService.GoBack();
            };

            this.DataContext = viewModel;
            this.Loaded += FrmCheckInvoiceIn2A_Loaded;
        }

        private void FrmCheckInvoiceIn2A_Loaded(object sender, RoutedEventArgs e)
        {
            // Deferred at Input priority so focus lands on the quit button after the page is
            // shown; the page itself is focused only when the button is null.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (BtnQuit != null)
                {
                    BtnQuit.Focus();
                    return;
                }

                this.Focus();
            }), System.Windows.Threading.DispatcherPriority.Input);
        }

        public void SetPopupMode()
        {
            TopBarContainer.Visibility = Visibility.Collapsed;
            BrdPopupHeader.Visibility = Visibility.Visible;

            RootGrid.VerticalAlignment = VerticalAlignment.Center;
            // Removes any height cap so the popup grid can grow with its content.
            GrdPopupContainer.MaxHeight = double.PositiveInfinity;
        }

        private void BtnClosePopup_Click(object sender, RoutedEventArgs e)
        {
            if (RequestClose != null)
            {
                RequestClose(this, EventArgs.Empty);
                return;
            }

            if (NavigationService != null && NavigationService.CanGoBack)
                NavigationService.GoBack();
        }

        private void Page_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Escape)
                return;

            // Esc is marked handled even when no close path is available.
            e.Handled = true;

            if (RequestClose != null)
            {
                RequestClose(this, EventArgs.Empty);
                return;
            }

            if (NavigationService != null && NavigationService.CanGoBack)
                NavigationService.GoBack();
        }

        public void SetData(long vchCode, long prevYrVCode, string itcStatusStr, long partyCode)
        {
            VchCode = vchCode;
            PrevYrVCode = prevYrVCode;

            viewModel.SetData(vchCode, prevYrVCode, itcStatusStr, partyCode);

            // The error is checked only after the view model has loaded, and any non-empty message
            // is shown under the title Invoice Details.
            if (!string.IsNullOrEmpty(viewModel.ErrorMessage))
            {
                PopupService.Instance.ShowError("Invoice Details", viewModel.ErrorMessage);
            }
        }
    }
}
