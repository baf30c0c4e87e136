/*
 * Builds a page of batch options fed from BatchDetailsViewModel. It has pop-up lists for
 * manufacture-date format, expiry-date format, issuing expired batches, negative-stock warnings
 * and duplicate-batch warnings, plus a warn-before-expiry number. The constructor themes the page
 * and each popup, creates the view model, and wires closing and an F2 save shortcut. It then
 * configures each list box the same way: clear it, set the box type and limits, bind it to a
 * view-model list and show the list at startup. The expired-batch rows are set up only when
 * BatchExpDateFormat is not 2, and closing in page mode navigates back.
 */
using Controller;
using Constants = Controller.Constants;
using Presentation.ViewModels;
using Presentation.Controls;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Presentation.Views
{
    public partial class BatchDetailsPage : Page
    {
        /// <summary>
        /// isPopupMode is passed on to the view model, and decides who closes the page; the page
        /// builds the same controls either way.
        /// </summary>
        public BatchDetailsPage(bool isPopupMode = false)
        {
            InitializeComponent();

            Presentation.Services.ThemeManager.Attach(this);
            
            // Attach dynamic binding to containers
            Presentation.Services.ThemeManager.Attach(PopupMfrDateCard);
            // Popup content sits in its own visual tree apart from the page, so each card and list
            // is attached individually.
            Presentation.Services.ThemeManager.Attach(LstMfrDate);
            Presentation.Services.ThemeManager.Attach(PopupNegativeStockCard);
            Presentation.Services.ThemeManager.Attach(LstNegativeStock);
            Presentation.Services.ThemeManager.Attach(PopupExpiryCard);
            Presentation.Services.ThemeManager.Attach(LstExpiryDate);
            Presentation.Services.ThemeManager.Attach(PopupIssueExpiredBatchCard);
            Presentation.Services.ThemeManager.Attach(LstIssueExpiredBatches);
            Presentation.Services.ThemeManager.Attach(PopupDuplicateBatchCard);
            Presentation.Services.ThemeManager.Attach(LstDuplicateBatch);

            var vm = new BatchDetailsViewModel(isPopupMode);
            DataContext = vm;
            // As a popup its opener closes it; as a page (opened from the menu) Back and Save go back.
            if (!isPopupMode)
                vm.RequestClose += ViewModel_RequestClose;

            // PreviewKeyDown tunnels from the page downward, so F2 is seen here even while a text
            // box inside has focus.
            this.PreviewKeyDown += (s, e) =>
            {
                if (e.Key == Key.F2)
                {
                    // Save runs only when the command allows it; otherwise F2 stays unhandled and
                    // reaches the focused control.
                    if (vm?.SaveCommand?.CanExecute(null) == true)
                    {
                        vm.SaveCommand.Execute(null);
                        e.Handled = true; // consume the F2
                    }
                }
            };

            LstMfrDate.Visibility = Visibility.Visible;
            // Items must be empty before ItemsSource is set, or WPF throws
            // InvalidOperationException; the same order is kept for every list below.
            LstMfrDate.Items.Clear();
            TxtMfrDate.BoxType = 4;
            TxtMfrDate.MaxChar = 40;
            TxtMfrDate.MaxElmt = 3;
            LstMfrDate.ItemsSource = vm.MfrDateFormat;   // ← bind
            TxtMfrDate.UpdateListBox(LstMfrDate);
            TxtMfrDate.ShowListAtStartup = true;

            LstExpiryDate.Visibility = Visibility.Visible;
            LstExpiryDate.Items.Clear();
            TxtExpiryDate.BoxType = 4;
            TxtExpiryDate.MaxChar = 40;
            TxtExpiryDate.MaxElmt = 3;
            LstExpiryDate.ItemsSource = vm.ExpireDateFormat;   // ← bind
            TxtExpiryDate.UpdateListBox(LstExpiryDate);
            TxtExpiryDate.ShowListAtStartup = true;

            if (Constants.CompSettings.BatchExpDateFormat != 2) //if BatchExpDateFormat == "2" dont show IssueExpiredBatch
            {
                LstIssueExpiredBatches.Visibility = Visibility.Visible;
                LstIssueExpiredBatches.Items.Clear();
                TxtIssueExpiredBatches.BoxType = 4;
                TxtIssueExpiredBatches.MaxChar = 40;
                TxtIssueExpiredBatches.MaxElmt = 3;
                LstIssueExpiredBatches.ItemsSource = vm.IssueExpiredBatchList;   // ← bind
                TxtIssueExpiredBatches.UpdateListBox(LstIssueExpiredBatches);
                TxtIssueExpiredBatches.ShowListAtStartup = true;

                TxtWarnBeforeExpiry.BoxType = 1;
                TxtWarnBeforeExpiry.MaxChar = 3;
            }
            else
            {
                // Collapsed rather than hidden, so both rows take no space; their boxes stay
                // unconfigured in this case.
                GrdIssueExpiredBatches.Visibility = Visibility.Collapsed;
                GrdWarnBeforeExpiry.Visibility = Visibility.Collapsed;
            }


            // The negative-stock and duplicate-batch lists are configured whatever the expiry-date
            // setting.
            LstNegativeStock.Visibility = Visibility.Visible;
            LstNegativeStock.Items.Clear();
            TxtNegativeStock.BoxType = 4;
            TxtNegativeStock.MaxChar = 40;
            TxtNegativeStock.MaxElmt = 3;
            LstNegativeStock.ItemsSource = vm.NegativeStockWarningList;   // ← bind
            TxtNegativeStock.UpdateListBox(LstNegativeStock);
            TxtNegativeStock.ShowListAtStartup = true;

            LstDuplicateBatch.Visibility = Visibility.Visible;
            LstDuplicateBatch.Items.Clear();
            TxtDuplicateBatch.BoxType = 4;
            TxtDuplicateBatch.MaxChar = 40;
            TxtDuplicateBatch.MaxElmt = 3;
            LstDuplicateBatch.ItemsSource = vm.DuplicateBatchWarningList;   // ← bind
            TxtDuplicateBatch.UpdateListBox(LstDuplicateBatch);
            TxtDuplicateBatch.ShowListAtStartup = true;

            // Focus is set on Loaded because before that the box is not in a live visual tree and
            // Focus has no effect.
            this.Loaded += (s, e) => TxtMfrDate.Focus();
        }

        /// <summary>
        /// Goes back only when there is history; with no NavigationService or no previous page, the
        /// request does nothing.
        /// </summary>
        private void ViewModel_RequestClose(object sender, EventArgs e)
        {
            // For normal page navigation
            if (NavigationService != null && NavigationService.CanGoBack)
            {
                NavigationService.GoBack();
                return;
            }
        }

        #region Using Events from xaml
        /// <summary>
        /// The handlers in this region are empty but named in the XAML, so each must stay as long
        /// as its XAML attribute refers to it.
        /// </summary>
        private void TxtMfrDate_GotFocus(object sender, RoutedEventArgs e)
        {
        }
        private void TxtMfrDate_LostFocus(object sender, RoutedEventArgs e)
        {
        }
        private void TxtExpiryDate_LostFocus(object sender, RoutedEventArgs e)
        {
        }
        private void TxtExpiryDate_GotFocus(object sender, RoutedEventArgs e)
        {
        }

        private void TxtIssueExpiredBatches_LostFocus(object sender, RoutedEventArgs e)
        {
        }
        private void TxtIssueExpiredBatches_GotFocus(object sender, RoutedEventArgs e)
        {
        }
        private void TxtNegativeStock_LostFocus(object sender, RoutedEventArgs e)
        {
        }
        private void TxtNegativeStock_GotFocus(object sender, RoutedEventArgs e)
        {
        }

        private void TxtDuplicateBatch_LostFocus(object sender, RoutedEventArgs e)
        {
        }
        private void TxtDuplicateBatch_GotFocus(object sender, RoutedEventArgs e)
        {
        }

        #endregion
    }
}
