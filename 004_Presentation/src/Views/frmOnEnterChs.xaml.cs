using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Presentation.ViewModels;
using Controller.DTOs;

namespace Presentation.Views
{
    /// <summary>
    /// Interaction logic for frmOnEnterChs.xaml
    /// Can be shown as an overlay within the same window
    /// </summary>
    public partial class frmOnEnterChs : Page
    {
        #region Private Members
        private frmOnEnterChsViewModel vm;
        #endregion

        #region Public Properties
        /// <summary>
        /// Public accessor for the ViewModel
        /// </summary>
        public frmOnEnterChsViewModel ViewModel => vm;
        #endregion

        #region Public Methods
        public frmOnEnterChs()
        {
            InitializeComponent();
            Presentation.Services.ThemeManager.Attach(this);
            // The card sits inside a Popup, which renders in its own window outside the page's
            // visual tree, so it is attached to the theme separately.
            Presentation.Services.ThemeManager.Attach(PopupChoiceListCard);
            this.vm = new frmOnEnterChsViewModel();
            this.DataContext = this.vm;
            initializeControls();
            
            // Default to page mode (hides popup header)
            SetPageMode();

            // Set initial focus and open popup when loaded
            this.Loaded += frmOnEnterChs_Loaded;
        }

        /// <summary>
        /// Set data for On-Enter processing
        /// </summary>
        public void SetData(List<string> options, int repId, int action)
        {
            vm.SetData(options, repId, action);
            // Reassigned after vm.SetData so the list and QuaraNex show whatever ChoiceList the
            // ViewModel now holds.
            LstChoiceList.ItemsSource = vm.ChoiceList;
            TxtChoiceList.UpdateListBox(LstChoiceList);
            
            // Select first item by default
            if (LstChoiceList.Items.Count > 0)
            {
                // This raises SelectionChanged at once, which sets SelectedName to the first item
                // and closes the popup; the deferred SetInitialFocus then reopens it.
                LstChoiceList.SelectedIndex = 0;
            }
            SetInitialFocus();
        }

        /// <summary>
        /// Set data for On-Enter processing (SR mode)
        /// </summary>
        public void SetData(List<string> options, SROnEnterInfoDTO srOnEnterInfo, RepOptionsDTO repOpt, int action)
        {
            vm.SetData(options, srOnEnterInfo, repOpt, action);
            LstChoiceList.ItemsSource = vm.ChoiceList;
            TxtChoiceList.UpdateListBox(LstChoiceList);
            
            // Select first item by default
            if (LstChoiceList.Items.Count > 0)
            {
                LstChoiceList.SelectedIndex = 0;
            }
            SetInitialFocus();
        }

        /// <summary>
        /// Set data with both.RepOptions and SROnEnterInfo
        /// </summary>
        public void SetData(List<string> options, int repId, int action, RepOptionsDTO repOpt, SROnEnterInfoDTO onEnterInfo)
        {
            // Unlike the other SetData overloads, this one neither selects a first item nor sets
            // focus.
            vm.SetData(options, repId, action, repOpt, onEnterInfo);
            LstChoiceList.ItemsSource = vm.ChoiceList;
            TxtChoiceList.UpdateListBox(LstChoiceList);
        }

        /// <summary>
        /// Set data for popup mode with OnEnterUserChoice list from report handlers
        /// </summary>
        /// <param name="choices">List of OnEnterUserChoice from the report</param>
        /// <param name="repId">Report ID</param>
        /// <param name="srInfo">SR onenter info for full flow (optional)</param>
        /// <param name="repOpt">Report options (optional)</param>
        /// <param name="action">Action code</param>
        /// <param name="title">Popup title (optional)</param>
        public void SetOnEnterData(
            List<Controller.Reports.OnEnterHandlers.OnEnterUserChoice> choices,
            int repId = 0,
            SROnEnterInfoDTO srInfo = null,
            RepOptionsDTO repOpt = null,
            int action = 1,
            string title = "View Options")
        {
            vm.SetOnEnterChoices(choices, repId, srInfo, repOpt, action, title);
            LstChoiceList.ItemsSource = vm.ChoiceList;
            TxtChoiceList.UpdateListBox(LstChoiceList);

            // Select first item by default
            if (LstChoiceList.Items.Count > 0)
            {
                LstChoiceList.SelectedIndex = 0;
            }

            // Set focus for keyboard navigation
            SetInitialFocus();
        }

        /// <summary>
        /// Set page mode - shows the container and hides the popup header
        /// </summary>
        private void SetPageMode()
        {
            this.GrdPopupContainer.Visibility = Visibility.Visible;
            this.BrdPopupHeader.Visibility = Visibility.Collapsed;
        }

        private void initializeControls()
        {
            this.TxtChoiceList.BoxType = 4;
            this.TxtChoiceList.MaxChar = 200;
            this.TxtChoiceList.MaxElmt = 5;
            this.TxtChoiceList.ShowListAtStartup = true;
            LstChoiceList.ItemsSource = vm.ChoiceList;
            this.TxtChoiceList.UpdateListBox(LstChoiceList);
        }

        /// <summary>
        /// Set the popup window to close it after selection
        /// </summary>
        public void SetPopupWindow(Window window)
        {
            // The ViewModel is given the window so it can close it after a selection.
            vm.PopupWindow = window;
        }

        /// <summary>
        /// Show as popup overlay within the same window
        /// </summary>
        public void SetPopupOverlayMode(string title)
        {
            this.GrdPopupContainer.Visibility = Visibility.Visible;
            this.BrdPopupHeader.Visibility = Visibility.Visible;
            this.TxtPopupTitle.Text = title;

            // Open popup and set focus
            SetInitialFocus();
        }

        /// <summary>
        /// Get the ViewModel
        /// </summary>
        public frmOnEnterChsViewModel GetViewModel()
        {
            return vm;
        }
        #endregion

        #region Private Methods
        private void TxtChoiceList_GotFocus(object sender, RoutedEventArgs e)
        {
            // Open popup when focused
            PopupChoiceList.IsOpen = true;
        }

        private void TxtChoiceList_LostFocus(object sender, RoutedEventArgs e)
        {
            // Keep popup open for navigation
        }

        private void LstChoiceList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectedItem is null when the selection is cleared, for example when ItemsSource is
            // replaced; nothing is recorded then.
            if (LstChoiceList.SelectedItem != null && this.vm != null)
            {
                vm.SelectedName = LstChoiceList.SelectedItem.ToString();

                // Close popup after selection
                PopupChoiceList.IsOpen = false;

                // Return focus to main control
                TxtChoiceList.Focus();
            }
        }

        private void frmOnEnterChs_Loaded(object sender, RoutedEventArgs e)
        {
            SetInitialFocus();
        }

        private void SetInitialFocus()
        {
            // Deferred at Input priority, which runs after pending layout, render and Loaded work,
            // so the box can take focus and the popup can be placed under it. Repeated calls queue
            // repeated runs, and each one only sets focus and opens the popup.
            this.Dispatcher.BeginInvoke(
                System.Windows.Threading.DispatcherPriority.Input,
                new Action(() =>
                {
                    TxtChoiceList.Focus();
                    PopupChoiceList.IsOpen = true;
                }));
        }

        /// <summary>
        /// Handle keyboard events on the page
        /// </summary>
        private void Page_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Wired to the Grid's PreviewKeyDown, so Escape is taken before the box or list sees
            // it. The popup is closed first so it does not stay open over whatever follows
            // QuitCommand.
            if (e.Key == System.Windows.Input.Key.Escape)
            {
                e.Handled = true;
                
                // Close popup, then quit
                PopupChoiceList.IsOpen = false;
                vm.QuitCommand.Execute(null);
            }
        }
        #endregion
    }
}
