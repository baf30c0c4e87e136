/*
 * Hosts a ChangeFYViewModel as the page's DataContext and turns its state into navigation. Two
 * text-box and list pairs let the user pick the item and party masters to carry. Keys are handled
 * at page level: F2 saves, Escape closes, and two Ctrl+Alt+S chords call into the view model.
 * Navigation away is blocked while vm.IsWorking is true. When vm.IsDone becomes true or
 * RequestClose fires, closeForm either resets to the landing page or steps back.
 */
using Presentation.ViewModels;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Presentation.Views
{
    public partial class ChangeFY : Page
    {
        private readonly ChangeFYViewModel vm;
        /// <summary>
        /// Done reads vm.IsDone, so the caller can check after the page closes whether the run
        /// finished.
        /// </summary>
        public bool Done => vm.IsDone;

        public ChangeFY()
        {
            InitializeComponent();
            Services.ThemeManager.Attach(this);
            // The view model must exist before initializeControls and wireEvents, because both
            // read from it.
            vm = new ChangeFYViewModel();
            DataContext = vm;
            initializeControls();
            wireEvents();
        }

        /// <summary>
        /// Chains to the parameterless constructor, so this value is set only after controls and
        /// events are already wired.
        /// </summary>
        public ChangeFY(int carryBalType) : this()
        {
            vm.SetCarryBalType = carryBalType;
        }

        private void wireEvents()
        {
            this.PreviewKeyDown += changeFY_PreviewKeyDown;
            vm.PropertyChanged += vm_PropertyChanged;
            vm.RequestClose += () => closeForm();
            this.Loaded += changeFY_Loaded;
        }

        /// <summary>
        /// GetNavigationService returns null when the page has no navigation host; in that case
        /// navigation away is never guarded.
        /// </summary>
        private void changeFY_Loaded(object sender, RoutedEventArgs e)
        {
            var navigationService = System.Windows.Navigation.NavigationService.GetNavigationService(this);
            if (navigationService != null)
            {
                navigationService.Navigating += onNavigating;
            }
        }

        /// <summary>
        /// Cancels every navigation while work runs, including the GoBack that closeForm issues,
        /// and beeps instead.
        /// </summary>
        private void onNavigating(object sender, System.Windows.Navigation.NavigatingCancelEventArgs e)
        {
            if (vm != null && vm.IsWorking)
            {
                e.Cancel = true;
                System.Media.SystemSounds.Beep.Play();
            }
        }

        private void vm_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only a change to true triggers a close; IsDone becoming false is ignored.
            if (e.PropertyName == nameof(ChangeFYViewModel.IsDone) && vm.IsDone)
            {
                closeForm();
            }
        }

        private void changeFY_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            bool ctrl = (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control;
            bool alt = (Keyboard.Modifiers & ModifierKeys.Alt) == ModifierKeys.Alt;
            bool shift = (Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift;

            // Both Ctrl+Alt+S chords are checked before the IsWorking guard, so they still work
            // during a run; Shift picks which one runs.
            if (ctrl && alt && shift && e.Key == Key.S)
            {
                vm.ProgressSubDetailVisible = true;
                e.Handled = true;
                return;
            }
            if (ctrl && alt && !shift && e.Key == Key.S)
            {
                vm.ToggleSqlTempDbMode();
                e.Handled = true;
                return;
            }

            // While work runs, every other key is swallowed, so F2 and Escape cannot start a
            // second save or leave mid-run.
            if (vm.IsWorking)
            {
                e.Handled = true;
                return;
            }
            // F2 only counts with no modifiers. Escape is taken with any modifiers.
            if (e.Key == Key.F2 && Keyboard.Modifiers == ModifierKeys.None)
            {
                if (vm.SaveCommand != null && vm.SaveCommand.CanExecute(null))
                {
                    vm.SaveCommand.Execute(null);
                }
                e.Handled = true;
                return;
            }
            if (e.Key == Key.Escape)
            {
                closeForm();
                e.Handled = true;
            }
        }

        private void closeForm()
        {
            // After a finished run, the shared navigation service's content and history are
            // cleared before it goes to the landing page. Otherwise the page steps back in its
            // host, or closes the window when there is no back entry.
            if (vm.IsDone)
            {
                var navService = Services.NavigationService.Instance;
                navService.ClearContent();
                navService.ClearHistory();
                navService.NavigateTo(Services.NavigationService.landingPage());
            }
            else
            {
                var navigationService = System.Windows.Navigation.NavigationService.GetNavigationService(this);
                if (navigationService != null && navigationService.CanGoBack)
                {
                    navigationService.GoBack();
                }
                else
                {
                    var window = Window.GetWindow(this);
                    if (window != null)
                    {
                        window.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Both pairs get the same settings: BoxType 4, MaxChar 40, MaxElmt 3, and the list shown
        /// at startup. Items.Clear comes before ItemsSource because WPF throws if ItemsSource is
        /// set while Items still holds entries.
        /// </summary>
        private void initializeControls()
        {
            TxtItemMastersToBeCarried.BoxType = 4;
            TxtItemMastersToBeCarried.MaxChar = 40;
            TxtItemMastersToBeCarried.MaxElmt = 3;
            TxtItemMastersToBeCarried.ShowListAtStartup = true;
            LstItemMastersToBeCarried.Visibility = Visibility.Visible;
            LstItemMastersToBeCarried.Items.Clear();
            LstItemMastersToBeCarried.ItemsSource = vm.ItemMasterOptions;
            TxtItemMastersToBeCarried.UpdateListBox(LstItemMastersToBeCarried);

            TxtPartyMastersToBeCarried.BoxType = 4;
            TxtPartyMastersToBeCarried.MaxChar = 40;
            TxtPartyMastersToBeCarried.MaxElmt = 3;
            TxtPartyMastersToBeCarried.ShowListAtStartup = true;
            LstPartyMastersToBeCarried.Visibility = Visibility.Visible;
            LstPartyMastersToBeCarried.Items.Clear();
            LstPartyMastersToBeCarried.ItemsSource = vm.PartyMasterOptions;
            TxtPartyMastersToBeCarried.UpdateListBox(LstPartyMastersToBeCarried);

            TxtItemMastersToBeCarried.GotFocus += txtItemMastersToBeCarried_gotFocus;
            TxtItemMastersToBeCarried.LostFocus += txtItemMastersToBeCarried_lostFocus;
            TxtPartyMastersToBeCarried.GotFocus += txtPartyMastersToBeCarried_gotFocus;
            TxtPartyMastersToBeCarried.LostFocus += txtPartyMastersToBeCarried_lostFocus;
        }

        private void txtItemMastersToBeCarried_gotFocus(object sender, RoutedEventArgs e)
        {
            PopupItemMastersToBeCarried.IsOpen = true;
        }

        private void txtItemMastersToBeCarried_lostFocus(object sender, RoutedEventArgs e)
        {
            // Runs at Background priority so focus has settled first. If focus moved into the
            // list, the popup stays open. The view model is told about the change on every focus
            // loss either way.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!LstItemMastersToBeCarried.IsKeyboardFocusWithin)
                {
                    PopupItemMastersToBeCarried.IsOpen = false;
                }
                vm.onItemDropdownChanged();
            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        private void txtPartyMastersToBeCarried_gotFocus(object sender, RoutedEventArgs e)
        {
            PopupPartyMastersToBeCarried.IsOpen = true;
        }

        private void txtPartyMastersToBeCarried_lostFocus(object sender, RoutedEventArgs e)
        {
            // Same deferred check as the item selector, but it notifies onAccountDropdownChanged.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!LstPartyMastersToBeCarried.IsKeyboardFocusWithin)
                {
                    PopupPartyMastersToBeCarried.IsOpen = false;
                }
                vm.onAccountDropdownChanged();
            }), System.Windows.Threading.DispatcherPriority.Background);
        }
    }
}
