/*
 * Sets up a page whose view model supplies the item lists for six of its lookup boxes, and drives
 * a popup list under each of those six. The constructor creates the view model, makes it the
 * DataContext, and then configures every input box and toggle. Each of the six lookups follows the
 * same cycle: focus opens its popup, choosing an item copies its text into the box and closes the
 * popup, and losing focus closes the popup unless focus went into the list. A separate click
 * handler flips the view model's IsMoreExpanded flag.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Presentation.ViewModels;
using Presentation.Controls;

namespace Presentation.Views
{
    public partial class FrmUpdateCriticalLevel : Page
    {
        /// <summary>
        /// Created once in the constructor and used both as DataContext and as the source of every
        /// ItemsSource below, so the popups show the view model's own collections.
        /// </summary>
        private UpdateCriticalLevelViewModel vm;

        public FrmUpdateCriticalLevel()
        {
            // Must run first, because the named controls used by initializeControls are only
            // created here.
            InitializeComponent();
            // The view model has to exist before initializeControls runs, since that method reads
            // its list properties.
            vm = new UpdateCriticalLevelViewModel();
            DataContext = vm;
            initializeControls();
        }

        /// <summary>
        /// Each box follows a fixed pattern: BoxType and MaxChar, then for the popup lookups
        /// MaxElmt, ShowListAtStartup, a visible list bound to a view model collection, and a call
        /// to UpdateListBox with that list. Keep ItemsSource assigned before UpdateListBox so the
        /// list handed over already has its source.
        /// </summary>
        private void initializeControls()
        {
            // Dropdown list population
            TxtSelectItemForUpdation1.BoxType = QuaraNex.BoxTypes.LookUpBox;
            TxtSelectItemForUpdation1.MaxChar = 40;
            TxtSelectItemForUpdation1.MaxElmt = 5;
            TxtSelectItemForUpdation1.ShowListAtStartup = true;
            LstSelectItemForUpdation1.Visibility = Visibility.Visible;
            LstSelectItemForUpdation1.ItemsSource = vm.SelectItemForUpdationList;
            TxtSelectItemForUpdation1.UpdateListBox(LstSelectItemForUpdation1);

            TxtSelectItemForUpdation2.BoxType = QuaraNex.BoxTypes.LookUpBox;
            TxtSelectItemForUpdation2.MaxChar = 40;
            TxtSelectItemForUpdation2.MaxElmt = 5;
            TxtSelectItemForUpdation2.ShowListAtStartup = true;
            LstSelectItemForUpdation2.Visibility = Visibility.Visible;
            LstSelectItemForUpdation2.ItemsSource = vm.SelectItemForUpdationList2;
            TxtSelectItemForUpdation2.UpdateListBox(LstSelectItemForUpdation2);

            TxtCheckConsumption1.BoxType = QuaraNex.BoxTypes.LookUpBox;
            TxtCheckConsumption1.MaxChar = 40;
            TxtCheckConsumption1.MaxElmt = 5;
            TxtCheckConsumption1.ShowListAtStartup = true;
            LstCheckConsumption1.Visibility = Visibility.Visible;
            LstCheckConsumption1.ItemsSource = vm.CheckConsumptionList;
            TxtCheckConsumption1.UpdateListBox(LstCheckConsumption1);

            TxtCheckConsumption2.BoxType = QuaraNex.BoxTypes.LookUpBox;
            TxtCheckConsumption2.MaxChar = 40;
            TxtCheckConsumption2.MaxElmt = 5;
            TxtCheckConsumption2.ShowListAtStartup = true;
            LstCheckConsumption2.Visibility = Visibility.Visible;
            LstCheckConsumption2.ItemsSource = vm.CheckConsumptionList2;
            TxtCheckConsumption2.UpdateListBox(LstCheckConsumption2);

            TxtUpdateLevelAt.BoxType = QuaraNex.BoxTypes.LookUpBox;
            TxtUpdateLevelAt.MaxChar = 40;
            TxtUpdateLevelAt.MaxElmt = 5;
            TxtUpdateLevelAt.ShowListAtStartup = true;
            LstUpdateLevelAt.Visibility = Visibility.Visible;
            LstUpdateLevelAt.ItemsSource = vm.UpdateLevelAtList;
            TxtUpdateLevelAt.UpdateListBox(LstUpdateLevelAt);

            // Gets the lookup settings but no list, ShowListAtStartup or popup here, unlike the
            // other six lookups.
            TxtNoOfDaysToBePicked.BoxType = QuaraNex.BoxTypes.LookUpBox;
            TxtNoOfDaysToBePicked.MaxChar = 40;
            TxtNoOfDaysToBePicked.MaxElmt = 5;

            // The three level values use the Integer box type with MaxChar 10; they are not
            // lookups, so they have no popup handlers below.
            TxtUpdateMinimumLevelValue.BoxType = QuaraNex.BoxTypes.Integer;
            TxtUpdateMinimumLevelValue.MaxChar = 10;

            TxtUpdateReOrderLevelValue.BoxType = QuaraNex.BoxTypes.Integer;
            TxtUpdateReOrderLevelValue.MaxChar = 10;

            TxtUpdateMaximumLevelValue.BoxType = QuaraNex.BoxTypes.Integer;
            TxtUpdateMaximumLevelValue.MaxChar = 10;

            TxtCheckConsumptionPatternFor.BoxType = QuaraNex.BoxTypes.LookUpBox;
            TxtCheckConsumptionPatternFor.MaxChar = 40;
            TxtCheckConsumptionPatternFor.MaxElmt = 5;
            TxtCheckConsumptionPatternFor.ShowListAtStartup = true;
            LstCheckConsumptionPatternFor.Visibility = Visibility.Visible;
            LstCheckConsumptionPatternFor.ItemsSource = vm.CheckConsumptionPatternForList;
            TxtCheckConsumptionPatternFor.UpdateListBox(LstCheckConsumptionPatternFor);

            TxtStartDate.BoxType = QuaraNex.BoxTypes.Date;
            TxtStartDate.MaxChar = 10;

            TxtEndDate.BoxType = QuaraNex.BoxTypes.Date;
            TxtEndDate.MaxChar = 10;

            // Toggle buttons default states
            TglUpdateMinimumLevel.IsChecked = true;
            // Like the minimum-level toggle above, these seven all start checked.
            TglUpdateReOrderLevel.IsChecked = true;
            TglUpdateMaximumLevel.IsChecked = true;
            TglSales.IsChecked = true;
            TglMaterialIssue.IsChecked = true;
            TglStockJournal.IsChecked = true;
            TglPurchasesReturn.IsChecked = true;
            TglStockTransfer.IsChecked = true;
        }

        #region Event_Handler
        // Dropdown list events
        private void TxtSelectItemForUpdation1_GotFocus(object sender, RoutedEventArgs e)
        {
            // Opening on focus shows the list as soon as the user tabs or clicks into the box.
            PopupSelectItemForUpdation1.IsOpen = true;
        }

        private void TxtSelectItemForUpdation1_LostFocus(object sender, RoutedEventArgs e)
        {
            // The check is deferred at Background priority so it runs after focus has settled on
            // the new element. Checked at once, IsKeyboardFocusWithin would still be false while a
            // click into the list is under way, and the popup would close before the selection
            // could register.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                // Focus inside the list means the user is picking an item, so the popup stays open
                // and SelectionChanged closes it instead.
                if (!LstSelectItemForUpdation1.IsKeyboardFocusWithin)
                {
                    PopupSelectItemForUpdation1.IsOpen = false;
                }
            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        private void LstSelectItemForUpdation1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectedItem is null when the selection is cleared; without this check ToString
            // would throw.
            if (LstSelectItemForUpdation1.SelectedItem != null)
            {
                // The box shows the item's ToString value, so for a list of strings it is the item
                // itself.
                TxtSelectItemForUpdation1.Text = LstSelectItemForUpdation1.SelectedItem.ToString();
                PopupSelectItemForUpdation1.IsOpen = false;
            }
        }

        /// <summary>
        /// Same open, deferred close and select cycle as the first item box, wired to the second
        /// box with its own list and popup.
        /// </summary>
        private void TxtSelectItemForUpdation2_GotFocus(object sender, RoutedEventArgs e)
        {
            PopupSelectItemForUpdation2.IsOpen = true;
        }

        private void TxtSelectItemForUpdation2_LostFocus(object sender, RoutedEventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!LstSelectItemForUpdation2.IsKeyboardFocusWithin)
                {
                    PopupSelectItemForUpdation2.IsOpen = false;
                }
            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        private void LstSelectItemForUpdation2_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (LstSelectItemForUpdation2.SelectedItem != null)
            {
                TxtSelectItemForUpdation2.Text = LstSelectItemForUpdation2.SelectedItem.ToString();
                PopupSelectItemForUpdation2.IsOpen = false;
            }
        }

        /// <summary>
        /// Same cycle again for the first consumption box and its popup.
        /// </summary>
        private void TxtCheckConsumption1_GotFocus(object sender, RoutedEventArgs e)
        {
            PopupCheckConsumption1.IsOpen = true;
        }

        private void TxtCheckConsumption1_LostFocus(object sender, RoutedEventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!LstCheckConsumption1.IsKeyboardFocusWithin)
                {
                    PopupCheckConsumption1.IsOpen = false;
                }
            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        private void LstCheckConsumption1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (LstCheckConsumption1.SelectedItem != null)
            {
                TxtCheckConsumption1.Text = LstCheckConsumption1.SelectedItem.ToString();
                PopupCheckConsumption1.IsOpen = false;
            }
        }

        /// <summary>
        /// Same cycle for the second consumption box.
        /// </summary>
        private void TxtCheckConsumption2_GotFocus(object sender, RoutedEventArgs e)
        {
            PopupCheckConsumption2.IsOpen = true;
        }

        private void TxtCheckConsumption2_LostFocus(object sender, RoutedEventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!LstCheckConsumption2.IsKeyboardFocusWithin)
                {
                    PopupCheckConsumption2.IsOpen = false;
                }
            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        private void LstCheckConsumption2_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (LstCheckConsumption2.SelectedItem != null)
            {
                TxtCheckConsumption2.Text = LstCheckConsumption2.SelectedItem.ToString();
                PopupCheckConsumption2.IsOpen = false;
            }
        }

        /// <summary>
        /// Same cycle for the level-at box and its list.
        /// </summary>
        private void TxtUpdateLevelAt_GotFocus(object sender, RoutedEventArgs e)
        {
            PopupUpdateLevelAt.IsOpen = true;
        }

        private void TxtUpdateLevelAt_LostFocus(object sender, RoutedEventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!LstUpdateLevelAt.IsKeyboardFocusWithin)
                {
                    PopupUpdateLevelAt.IsOpen = false;
                }
            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        private void LstUpdateLevelAt_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (LstUpdateLevelAt.SelectedItem != null)
            {
                TxtUpdateLevelAt.Text = LstUpdateLevelAt.SelectedItem.ToString();
                PopupUpdateLevelAt.IsOpen = false;
            }
        }

        /// <summary>
        /// Same cycle for the consumption-pattern box, the last of the six.
        /// </summary>
        private void TxtCheckConsumptionPatternFor_GotFocus(object sender, RoutedEventArgs e)
        {
            PopupCheckConsumptionPatternFor.IsOpen = true;
        }

        private void TxtCheckConsumptionPatternFor_LostFocus(object sender, RoutedEventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!LstCheckConsumptionPatternFor.IsKeyboardFocusWithin)
                {
                    PopupCheckConsumptionPatternFor.IsOpen = false;
                }
            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        private void LstCheckConsumptionPatternFor_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (LstCheckConsumptionPatternFor.SelectedItem != null)
            {
                TxtCheckConsumptionPatternFor.Text = LstCheckConsumptionPatternFor.SelectedItem.ToString();
                PopupCheckConsumptionPatternFor.IsOpen = false;
            }
        }

        // More section expander
        private void MoreSection_Click(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Each click inverts the flag, so two clicks restore the starting value; the handler
            // changes nothing on the page directly.
            vm.IsMoreExpanded = !vm.IsMoreExpanded;
        }
        #endregion
    }
}
