/*
 * Hosts the serial number configuration page, binding it to a view model created from the
 * popup-mode flag and routing keyboard, focus and close behaviour to it. The constructor applies
 * theming, wires events and fills three dropdowns from the view model's option lists. Keyboard
 * focus returns to the sales-price toggle when the page loads and whenever the item description
 * popup closes. Outside popup mode, the view model's close request navigates the page back.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Presentation.Services;
using Presentation.ViewModels;

namespace Presentation.Views
{
    public partial class SerialNumberConfig : Page
    {
        private SerialNumberConfigViewModel viewModel;

        /// <summary>
        /// When isPopupMode is true, RequestClose is not subscribed, so this page never navigates
        /// back on its own.
        /// </summary>
        public SerialNumberConfig(bool isPopupMode = false)
        {
            InitializeComponent();
            ThemeManager.Attach(this);
            ThemeManager.Attach(PopupSelectActionCard);
            ThemeManager.Attach(LstSelectAction);
            ThemeManager.Attach(PopupSelectModeCard);
            ThemeManager.Attach(LstSelectMode);
            ThemeManager.Attach(PopupSelectBasisCard);
            ThemeManager.Attach(LstSelectBasis);

            viewModel = new SerialNumberConfigViewModel(isPopupMode);
            DataContext = viewModel;

            if (!isPopupMode)
            {
                viewModel.RequestClose += ViewModel_RequestClose;
            }

            // Must run after viewModel is assigned, because PopulateDropdowns returns early on
            // null.
            PopulateDropdowns();
            
            Focusable = true;
            Loaded += (s, e) => restoreFocus();
            viewModel.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(SerialNumberConfigViewModel.IsItemDescPopupOpen) && !viewModel.IsItemDescPopupOpen)
                {
                    restoreFocus();
                }
            };
            
            // PreviewKeyDown lets the page see F2 and Escape before the focused child does. F2
            // runs OkCommand only while the item description popup is closed and the command can
            // execute. Escape is handled only when that popup is open, so otherwise it passes on.
            PreviewKeyDown += (s, e) =>
            {
                if (e.Key == Key.F2)
                {
                    if (viewModel?.IsItemDescPopupOpen != true && viewModel?.OkCommand?.CanExecute(null) == true)
                    {
                        viewModel.OkCommand.Execute(null);
                        e.Handled = true;
                    }
                }
                if (e.Key == Key.Escape)
                {
                    if (viewModel?.IsItemDescPopupOpen == true)
                    {
                        viewModel.IsItemDescPopupOpen = false;
                        viewModel.CurrentItemDescPage = null;
                        e.Handled = true;
                    }
                }
            };
        }

        /// <summary>
        /// Deferred to ContextIdle so focus is set after pending layout work. Keyboard.Focus
        /// returns the element that actually got focus, and if that is not the toggle, the page
        /// itself takes focus.
        /// </summary>
        private void restoreFocus()
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (Keyboard.Focus(TglMaintainSalesPrice) != TglMaintainSalesPrice)
                {
                    Focus();
                }
            }), DispatcherPriority.ContextIdle);
        }

        /// <summary>
        /// Clears the open flag and the current page together, the same way Escape does.
        /// </summary>
        private void BtnCloseItemDescPopup_Click(object sender, RoutedEventArgs e)
        {
            if (viewModel != null)
            {
                viewModel.IsItemDescPopupOpen = false;
                viewModel.CurrentItemDescPage = null;
            }
        }

        /// <summary>
        /// Does nothing when there is no navigation service or no back history.
        /// </summary>
        private void ViewModel_RequestClose(object sender, System.EventArgs e)
        {
            if (NavigationService != null && NavigationService.CanGoBack)
            {
                NavigationService.GoBack();
            }
        }

        /// <summary>
        /// Each list is cleared before it is filled, so calling this again does not duplicate
        /// entries.
        /// </summary>
        private void PopulateDropdowns()
        {
            if (viewModel == null) return;
            LstSelectAction.Visibility = Visibility.Visible;
            TxtSelectAction.BoxType = 4;
            TxtSelectAction.MaxElmt = 3;
            TxtSelectAction.ShowListAtStartup = true;
            LstSelectAction.Items.Clear();
            foreach (var action in viewModel.ActionOptions) LstSelectAction.Items.Add(action);
            TxtSelectAction.UpdateListBox(LstSelectAction);

            LstSelectMode.Visibility = Visibility.Visible;
            TxtSelectMode.BoxType = 4;
            TxtSelectMode.MaxElmt = 3;
            TxtSelectMode.ShowListAtStartup = true;
            LstSelectMode.Items.Clear();
            foreach (var mode in viewModel.ModeOptions) LstSelectMode.Items.Add(mode);
            TxtSelectMode.UpdateListBox(LstSelectMode);

            LstSelectBasis.Visibility = Visibility.Visible;
            TxtSelectBasis.BoxType = 4;
            TxtSelectBasis.MaxElmt = 3;
            TxtSelectBasis.ShowListAtStartup = true;
            LstSelectBasis.Items.Clear();
            foreach (var basis in viewModel.BasisOptions) LstSelectBasis.Items.Add(basis);
            TxtSelectBasis.UpdateListBox(LstSelectBasis);
        }
    }
}
