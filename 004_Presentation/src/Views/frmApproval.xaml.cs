/*
 * Hosts the approval list for masters or vouchers, in to-be-approved or rejected mode. The
 * constructor builds a frmApprovalViewModel from its three arguments, then adds grid columns in
 * code according to that view model's flags. Key presses on the page and grid (F2, F4, Escape,
 * Enter, Space) are forwarded to view-model handlers. For voucher views it also links the type and
 * series filter boxes to their popups and list boxes, and rebuilds the series list whenever the
 * view model raises VchSeriesListChanged. Focus moves are queued on the dispatcher so they happen
 * after layout or focus changes already in progress.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Presentation.Controls;
using Presentation.Services;
using Presentation.ViewModels;

namespace Presentation.Views
{
    /// <summary>
    /// Single shared Approval page. One view serves Masters / Vouchers To-Be-Approved /
    /// Vouchers Rejected.
    /// </summary>
    public partial class frmApproval : Page
    {
        /// <summary>
        /// Read by every handler. Its flags are consulted for columns and filter setup only once,
        /// in the constructor, so later flag changes do not rebuild the grid.
        /// </summary>
        private readonly frmApprovalViewModel vm;

        public frmApproval(ApprovalEntityType entityType = ApprovalEntityType.Master,
                           ApprovalMode mode = ApprovalMode.ToBeApproved,
                           string userName = "A")
        {
            InitializeComponent();
            ThemeManager.Attach(this);
            // Besides the page itself, both popup cards and both list boxes are attached to
            // ThemeManager one by one.
            ThemeManager.Attach(PopVchTypeCard);
            ThemeManager.Attach(LstVchType);
            ThemeManager.Attach(PopVchSeriesCard);
            ThemeManager.Attach(LstVchSeries);

            vm = new frmApprovalViewModel(entityType, mode, userName);
            DataContext = vm;

            // Runs after vm exists and before the filter setup, since buildColumns reads the
            // view-model flags.
            buildColumns();

            // Only voucher views fill the filter lists, follow series changes and focus the type
            // box on load if the filter is open. Master views instead let the view model announce
            // an empty list once loaded.
            if (vm.IsVoucher)
            {
                initializeFilterDropdowns();
                vm.VchSeriesListChanged += vm_VchSeriesListChanged;
                this.Loaded += (s, e) => focusVchTypeIfFilterOpen();
            }

            vm.PropertyChanged += vm_PropertyChanged;

            if (vm.IsMaster)
            {
                this.Loaded += (s, e) => vm.AnnounceEmptyIfNeeded();
            }
        }

        // ------------------------------------------------------------------
        // Events
        // ------------------------------------------------------------------

        private void ApprovalDataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // If nothing is selected or the item is not an ApprovalRow, OpenRow receives null.
            vm.OpenRow(ApprovalDataGrid.SelectedItem as ApprovalRow);
        }

        private void ApprovalDataGrid_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            ApprovalRow selected = ApprovalDataGrid.SelectedItem as ApprovalRow;

            // Both keys are handled in the preview phase, so the DataGrid's own Enter and Space
            // handling does not also run.
            if (e.Key == Key.Return)
            {
                vm.OpenRow(selected);
                e.Handled = true;
            }
            else if (e.Key == Key.Space)
            {
                vm.ToggleRowSelection(selected);
                e.Handled = true;
            }
        }

        private void Page_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.F2)
            {
                vm.HandleF2();
                e.Handled = true;
            }
            else if (e.Key == Key.F4)
            {
                vm.HandleF4();
                e.Handled = true;
            }
            else if (e.Key == Key.Escape)
            {
                // Escape is marked handled only when HandleEscape reports it consumed the key;
                // otherwise the key keeps routing.
                if (vm.HandleEscape())
                {
                    e.Handled = true;
                }
            }
        }

        private void vm_VchSeriesListChanged(object sender, EventArgs e)
        {
            // Defer the list refresh until the current layout has committed.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                // MaxElmt is reset from the new series count before UpdateListBox rebuilds
                // LstVchSeries.
                TxtVchSeries.MaxElmt = vm.VchSeriesList.Count;
                TxtVchSeries.UpdateListBox(LstVchSeries);
            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        // ------------------------------------------------------------------
        // Column construction (fixed, mode-aware)
        // ------------------------------------------------------------------

        private void buildColumns()
        {
            // Column order depends on the view: rejected views hide the selection column and put
            // the rejection columns first, while other views add them last. For example, a
            // to-be-approved master view without checklist columns shows Master Name, Master Type,
            // Rejected By, Rejection Date & Time, Reason for Rejection.
            if (vm.IsRejectedView)
            {
                SelectColumn.Visibility = Visibility.Collapsed;
                addRejectionColumns();          // Rejected By / Rejection D/T / Reason
            }

            if (vm.IsMaster)
            {
                addTextColumn("Master Name", "MasterName", 260);
                addTextColumn("Master Type", "MasterType", 360);
            }
            else
            {
                addTextColumn("Date", "VchDate", 110);
                addTextColumn(vm.IsRejectedView ? "Vch Type" : "Type", "VchType", 130);
                addTextColumn("Vch Series", "VchSeries", 120);
                addTextColumn(vm.IsRejectedView ? "Vch No" : "Vch No.", "VchNo", 90);
                addTextColumn("Particulars", "Particulars", 260);
                addTextColumn("Amount", "Amount", 120, rightAlign: true);
                addTextColumn("Short Narration", "ShortNarration", 200);
            }

            if (vm.ShowCheckListColumns)
            {
                // The rejected view gets both the added and the modified pairs; other views get
                // only the added pair, with a shorter time header.
                if (vm.IsRejectedView)
                {
                    addTextColumn("Added By", "AddedBy", 140);
                    addTextColumn("Addition Date & Time", "AdditionTime", 180);
                    addTextColumn("Modified By", "ModifiedBy", 140);
                    addTextColumn("Modification Date & Time", "ModificationTime", 200);
                }
                else
                {
                    addTextColumn("Added By", "AddedBy", 140);
                    addTextColumn("Addition Time", "AdditionTime", 170);
                }
            }

            if (!vm.IsRejectedView)
            {
                addRejectionColumns();          // rejection columns — always present
            }
        }

        private void addRejectionColumns()
        {
            addTextColumn("Rejected By", "RejectedBy", 140);
            addTextColumn("Rejection Date & Time", "RejectionDateTime", 190);
            // The same RejectionReason binding gets a different header in the rejected view.
            addTextColumn(vm.IsRejectedView ? "Rejection Reason" : "Reason for Rejection", "RejectionReason", 290);
        }

        private void addTextColumn(string header, string path, double width, bool rightAlign = false)
        {
            // Width is in device-independent units, and the binding path is resolved against each
            // row item.
            DataGridTextColumn column = new DataGridTextColumn
            {
                Header = header,
                Width = width,
                Binding = new System.Windows.Data.Binding(path)
            };

            // ElementStyle styles the TextBlock shown outside edit mode, so only the displayed
            // value is right-aligned.
            if (rightAlign)
            {
                Style elementStyle = new Style(typeof(TextBlock));
                elementStyle.Setters.Add(new Setter(TextBlock.HorizontalAlignmentProperty, HorizontalAlignment.Right));
                column.ElementStyle = elementStyle;
            }

            ApprovalDataGrid.Columns.Add(column);
        }

        // ------------------------------------------------------------------
        // Voucher filter dropdowns
        // ------------------------------------------------------------------

        private void initializeFilterDropdowns()
        {
            LstVchType.Visibility = Visibility.Visible;
            // Items must be empty before ItemsSource is set, otherwise WPF throws
            // InvalidOperationException.
            LstVchType.Items.Clear();

            TxtVchType.BoxType = QuaraNex.BoxTypes.Text;
            TxtVchType.MaxChar = 30;
            // MaxElmt is taken from the count at this moment. The series count is refreshed later
            // in vm_VchSeriesListChanged, but the type count is not.
            TxtVchType.MaxElmt = vm.VchTypeList.Count;

            LstVchType.ItemsSource = vm.VchTypeList;
            TxtVchType.UpdateListBox(LstVchType);
            TxtVchType.ShowListAtStartup = true;

            LstVchSeries.Visibility = Visibility.Visible;
            LstVchSeries.Items.Clear();

            TxtVchSeries.BoxType = QuaraNex.BoxTypes.Text;
            TxtVchSeries.MaxChar = 30;
            TxtVchSeries.MaxElmt = vm.VchSeriesList.Count;

            LstVchSeries.ItemsSource = vm.VchSeriesList;
            TxtVchSeries.UpdateListBox(LstVchSeries);
            TxtVchSeries.ShowListAtStartup = true;
        }

        private void TxtVchType_GotFocus(object sender, RoutedEventArgs e)
        {
            PopVchType.IsOpen = true;
        }

        private void TxtVchType_LostFocus(object sender, RoutedEventArgs e)
        {
            // Closing waits until Background priority so the focus change has finished; if focus
            // ended up inside LstVchType, the popup stays open.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!LstVchType.IsKeyboardFocusWithin)
                {
                    PopVchType.IsOpen = false;
                }
            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        private void TxtVchSeries_GotFocus(object sender, RoutedEventArgs e)
        {
            PopVchSeries.IsOpen = true;
        }

        private void TxtVchSeries_LostFocus(object sender, RoutedEventArgs e)
        {
            // Same deferred check as for the type box, but for the series list and its popup.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!LstVchSeries.IsKeyboardFocusWithin)
                {
                    PopVchSeries.IsOpen = false;
                }
            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        private void vm_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only a change to true matters; closing the prompt or the filter triggers nothing
            // here.
            if (e.PropertyName == "IsReasonPromptOpen" && vm.IsReasonPromptOpen)
            {
                // Input priority runs after pending binding, layout and render work, so the
                // prompt's controls exist on screen when TxtReason takes focus.
                this.Dispatcher.BeginInvoke(new Action(() => TxtReason.Focus()),
                    System.Windows.Threading.DispatcherPriority.Input);
            }
            else if (e.PropertyName == "IsVoucherFilterOpen" && vm.IsVoucherFilterOpen)
            {
                focusVchTypeIfFilterOpen();
            }
        }

        /// <summary>
        /// Shared by the Loaded handler and the IsVoucherFilterOpen change, so the type box gets
        /// focus whether the filter is open at load or opened later.
        /// </summary>
        private void focusVchTypeIfFilterOpen()
        {
            if (!vm.IsVoucherFilterOpen)
            {
                return;
            }

            this.Dispatcher.BeginInvoke(new Action(() => TxtVchType.Focus()),
                System.Windows.Threading.DispatcherPriority.Input);
        }
    }
}
