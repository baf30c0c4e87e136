/*
 * Search page where the box TxtBasis drives a list, LstBasis, in the popup PopupBasis: focus opens
 * the popup, picking an item copies its text into the box and closes it, and Escape leaves the
 * page.
 */
using Presentation.ViewModels;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;
using System.Windows.Threading;
using Presentation.Controls;

namespace Presentation.Views
{
    public partial class SearchMenu : Page
    {
        #region Declarations
        private SearchMenuViewModel vm;
        #endregion

        #region Constructor
        public SearchMenu()
        {
            InitializeComponent();

            vm = new SearchMenuViewModel();
            DataContext = vm;
            initializeControls();
        }
        #endregion

        #region Initialize Controls
        private void initializeControls()
        {
            TxtBasis.BoxType = QuaraNex.BoxTypes.LISTBOX;
            // Empties the list before the box is linked to it by UpdateListBox, so it starts from
            // no items.
            LstBasis.Items.Clear();
            TxtBasis.UpdateListBox(LstBasis); // mandatory
            TxtBasis.AutoResizeList = true;
            TxtBasis.MaxElmt = 6;
            TxtBasis.ShowListAtStartup = true;  // Show list on control setup

            // PreviewKeyDown tunnels, so the page sees Escape before any control inside it can
            // handle the key.
            PreviewKeyDown += searchMenu_PreviewKeyDown;
        }
        #endregion

        #region Control Events

        private void searchMenu_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // ======== ESC key -> Close form ===========
            if (e.Key == Key.Escape)
            {
                closeForm();
                e.Handled = true;
            }
        }

        private void TxtBasis_GotFocus(object sender, RoutedEventArgs e)
        {
            PopupBasis.IsOpen = true;
        }

        private void TxtBasis_LostFocus(object sender, RoutedEventArgs e)
        {
            // Deferred at Background priority so the check runs after focus has moved; if it went
            // into the list, the popup stays open so the click can select an item.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!LstBasis.IsKeyboardFocusWithin)
                {
                    PopupBasis.IsOpen = false;
                }
            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        private void LstBasis_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectionChanged also fires when the selection is cleared, leaving SelectedItem
            // null; that case is ignored.
            if (LstBasis.SelectedItem != null)
            {
                TxtBasis.Text = LstBasis.SelectedItem.ToString();
                PopupBasis.IsOpen = false;
            }
        }
        #endregion

        #region Button Events
        private void closeForm()
        {
            var nav = NavigationService.GetNavigationService(this);

            // Inside a frame with back history the page navigates back; otherwise the hosting
            // window, if there is one, is closed.
            if (nav != null && nav.CanGoBack)
                nav.GoBack();
            else
                Window.GetWindow(this)?.Close();
        }
        #endregion
    }
}
