/*
 * Code-behind for a page that edits per-series voucher control settings through a view model built
 * from a series code and a voucher type, optionally seeded with an existing dictionary of control
 * DTOs. Key presses are intercepted in the tunnelling phase: F2 runs the view model's save command
 * when it can execute, and Escape asks the view model to close. In the dictionary-based
 * constructor, a close request from the view model switches the host popup's header back to the
 * close button and then navigates back; outside standalone mode the page switches the header to
 * the back button once it loads. TxtSelect_Loaded pairs each selector text box in the row template
 * with the popup list that follows it in the same grid, choosing the item list and the character
 * limit by grid column.
 */
using Presentation;
using Presentation.Controls;
using Presentation.Services;
using Presentation.ViewModels;
using System.Collections;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Linq;
using System.Collections.Generic;
using System;
using System.Windows.Media;
using System.Linq;
using Controller;
using Controller.Authorization.UserDTOs;
using Controller.Constants;

namespace Presentation.Views
{
    public partial class FrmVchConfigControlMaster : Page
    {
        private FrmVchConfigControlMasterViewModel vm;
        private FrmUserProfileViewModel _parentVm;

        /// <summary>
        /// Attaches the theme and, on load, posts keyboard focus to the page at Input priority,
        /// behind higher-priority dispatcher work such as rendering, so that F2 and Escape reach
        /// Page_PreviewKeyDown.
        /// </summary>
        public FrmVchConfigControlMaster(int seriesCode, int vchType)
        {
            InitializeComponent();
            ThemeManager.Attach(this);
            vm = new FrmVchConfigControlMasterViewModel(seriesCode, vchType);
            DataContext = vm;

            this.Focusable = true;
            this.Loaded += (s, e) =>
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    this.Focus();
                    Keyboard.Focus(this);
                }), System.Windows.Threading.DispatcherPriority.Input);
            };
            this.Focusable = true;
            this.PreviewKeyDown += Page_PreviewKeyDown;

            this.Loaded += (s, e) => this.Focus();
        }

        /// <summary>
        /// Overload that seeds the view model with an existing control dictionary; unlike the other
        /// constructor it handles RequestClose and drives the popup header buttons.
        /// </summary>
        public FrmVchConfigControlMaster(int seriesCode, int vchType,
          Dictionary<int, UserMasterControlsDTO> existingDictionary)
        {
            InitializeComponent();
            vm = new FrmVchConfigControlMasterViewModel(seriesCode, vchType, existingDictionary);
            DataContext = vm;

            vm.RequestClose += (s, e) =>
            {
                setPopupHeaderButtons(false);
                if (NavigationService != null && NavigationService.CanGoBack)
                    NavigationService.GoBack();
            };
            this.Focusable = true;
            this.PreviewKeyDown += Page_PreviewKeyDown;

            this.Loaded += (s, e) => this.Focus();

            // Set popup header buttons when page is loaded
            if (!vm.StandaloneMode)
            {
                this.Loaded += (s, e) => setPopupHeaderButtons(true);
            }
        }

        /// <summary>
        /// Sets the ShowPopupBackButton / ShowPopupCloseButton properties on
        /// the user profile view model so the popup header shows the right button.
        /// Back button (←) for drill-down pages, close button (▼) on the main page.
        /// </summary>
        private void setPopupHeaderButtons(bool showBack)
        {
            // The parent view model is looked up once and cached; the search starts from whichever
            // window is active at call time, so if no window is active nothing changes and a later
            // call tries again.
            if (_parentVm == null)
            {
                // Find the active window's DataContext (FrmUserProfileViewModel)
                var activeWindow = Application.Current?.Windows
                    .OfType<Window>().FirstOrDefault(w => w.IsActive);
                if (activeWindow != null)
                {
                    _parentVm = findDataContext<FrmUserProfileViewModel>(activeWindow);
                }
            }

            if (_parentVm != null)
            {
                _parentVm.ShowPopupBackButton = showBack;
                _parentVm.ShowPopupCloseButton = !showBack;
            }
        }

        /// <summary>
        /// Depth-first search below parent, not counting parent itself, returning the first
        /// FrameworkElement whose DataContext is a T. Each child is tested before its subtree is
        /// searched, in child index order, and null comes back when nothing matches.
        /// </summary>
        private static T findDataContext<T>(DependencyObject parent) where T : class
        {
            int childCount = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < childCount; i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                if (child is FrameworkElement fe && fe.DataContext is T result)
                    return result;
                var found = findDataContext<T>(child);
                if (found != null) return found;
            }
            return null;
        }

        /// <summary>
        /// PreviewKeyDown tunnels from the page before the focused child handles the key, so these
        /// shortcuts still work while an editor inside the page has focus.
        /// </summary>
        private void Page_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.F2)
            {
                if (vm.SaveCommand?.CanExecute(null) == true)
                    vm.SaveCommand.Execute(null);
                // The key is consumed even when the save command is null or disabled, so F2 never
                // reaches child controls.
                e.Handled = true;
                return;
            }
            if (e.Key == Key.Escape)
            {
                vm.RequestCloseFromView();
                e.Handled = true;
            }
        }
        

        /// <summary>
        /// Runs for each QuaraNex in the row template and returns quietly unless the sender is a
        /// QuaraNex bound to a MasterControlRowDTO and placed directly inside a Grid.
        /// </summary>
        private void TxtSelect_Loaded(object sender, RoutedEventArgs e)
        {
            if (!(sender is QuaraNex txt)) return;
            if (!(txt.DataContext is MasterControlRowDTO rowDto)) return;
            if (!(txt.Parent is Grid grid)) return;

            // Locate the sibling popup wrapping the lst_FixedList ListBox
            Popup popup = null;
            ListBox lst = null;
            bool foundSelf = false;
            // Only the first Popup after this text box in the grid's child order is taken, so each
            // text box gets its own popup even when several share a grid; that popup must wrap a
            // Border whose child is a ListBox.
            foreach (UIElement child in grid.Children)
            {
                if (child == txt) { foundSelf = true; continue; }
                if (!foundSelf) continue;
                if (child is Popup p)
                {
                    popup = p;
                    if (p.Child is Border b && b.Child is ListBox lb) lst = lb;
                    break;
                }
            }
            if (popup == null || lst == null) return;

            popup.PlacementTarget = txt;

            // The grid column selects the row's list and the character limit: column 1 uses
            // c2_permissionList with 10, column 2 uses c3_list with 10, and column 3 uses c4_list
            // with 50; any other column leaves the editor unconfigured.
            int col = Grid.GetColumn(txt);
            IList items;
            int maxChar;
            switch (col)
            {
                case 1: items = rowDto.c2_permissionList; maxChar = 10; break;
                case 2: items = rowDto.c3_list; maxChar = 10; break;
                case 3: items = rowDto.c4_list; maxChar = 50; break;
                default: return;
            }

            // Clear any stale ListBox state before binding
            if (lst.ItemsSource == null)
            {
                // WPF throws if ItemsSource is assigned while Items holds manually added entries,
                // so those entries are removed first.
                lst.Items.Clear();
            }
            lst.ItemsSource = items;
            lst.Visibility = Visibility.Visible;

            // Use MaxElmt for the list size.
            txt.BoxType = (int)TextBoxCat.Catalogue;
            txt.MaxChar = maxChar;
            // MaxElmt takes the list's count at load time, for example 4 items gives MaxElmt 4.
            txt.MaxElmt = items.Count;
            txt.UpdateListBox(lst);
            txt.ShowListAtStartup = true;

            // Col 3 only: refresh the list whenever its items change.
            if (col == 3 && items is INotifyCollectionChanged incc)
            {
                // The handler switches the ListBox from ItemsSource to manually filled Items,
                // copies in the current items and resets the text box's filter cache; ItemsSource
                // has to be cleared first because Items can't be edited while it is set.
                NotifyCollectionChangedEventHandler handler = (s, args) =>
                {
                    if (lst.ItemsSource != null) lst.ItemsSource = null;
                    lst.Items.Clear();
                    foreach (var item in items) lst.Items.Add(item);
                    txt.ResetFilterCache();
                };
                incc.CollectionChanged += handler;

                // Unsubscribing on Unloaded keeps the row's collection from holding the handler,
                // and with it the text box and list, after the row leaves the tree.
                txt.Unloaded += (s, args) => { incc.CollectionChanged -= handler; };
            }
        }

        /// <summary>
        /// Every entry is accepted whatever its content.
        /// </summary>
        private void TxtSelect_ValidateEntry(object sender, ValidateEntryEventArgs e)
        {
            e.IsValid = true;
        }
    }
}
