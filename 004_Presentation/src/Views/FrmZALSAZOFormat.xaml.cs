/*
 * Code-behind for a WPF page that binds a FrmZALSAZOFormatViewModel and adds keyboard and focus
 * behaviour on top of it. The constructor creates the view model, subscribes to its CloseRequested
 * and FormatAdded events, and registers the page's key, visibility, Loaded and Unloaded handlers.
 * Esc and F2 are handled in two places: the page's tunneling PreviewKeyDown, and a KeyDown handler
 * added to the host window on Loaded and removed on Unloaded. In both places Esc first closes an
 * open Add popup, then an open config file popup, and otherwise navigates back. Alt+letter
 * shortcuts run view model commands only while neither popup is open.
 */
using Presentation.ViewModels;
using Presentation.Services;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Presentation.Views
{
    public partial class FrmZALSAZOFormat : Page
    {
        /// <summary>
        /// Created once in the constructor and never reassigned, so the event subscriptions made
        /// there stay attached to the instance that drives the page.
        /// </summary>
        private FrmZALSAZOFormatViewModel vm;

        // Window-level key handler reference (used for removal)
        private KeyEventHandler _windowKeyDownHandler;
        /// <summary>
        /// Stores the window the handler was added to, so Unloaded removes it from that same window
        /// and not from whatever Window.GetWindow returns at that time.
        /// </summary>
        private Window _hostWindowForKeys;


        /// <summary>
        /// The parameterless path opens the page without auto-opening the Add popup.
        /// </summary>
        public FrmZALSAZOFormat() : this(false)
        {
        }

        public FrmZALSAZOFormat(bool autoOpenAddPopup)
        {
            InitializeComponent();
            Presentation.Services.ThemeManager.Attach(this);
            // The flag given here is read back in Loaded through AutoOpenAddPopup.
            vm = new FrmZALSAZOFormatViewModel(autoOpenAddPopup);
            DataContext = vm;

            // Close / navigate back if ViewModel requests it (e.g. "No" in Save Path dialog).
            vm.CloseRequested += (s, e) => Presentation.Services.NavigationService.Instance.GoBack();

            // When a new format is added: once the ListBox has the item and is laid out,
            // scroll it into view, then focus the Configure (C) button.
            vm.FormatAdded += (s, e) =>
            {
                // The nested dispatch runs first at Input priority, then at ApplicationIdle, which
                // is lower than Render and Loaded, so scrolling and focusing happen after bindings
                // and rendering have produced the new list item.
                Dispatcher.BeginInvoke(
                    new Action(() =>
                    {
                        Dispatcher.BeginInvoke(
                            new Action(() =>
                            {
                                try
                                {
                                    // ScrollIntoView receives the selected name itself as the
                                    // item, so it finds the entry only when the ListBox items are
                                    // those name values.
                                    if (!string.IsNullOrEmpty(vm.SelectedFormatName) && LstFormatNames != null)
                                    {
                                        // Forces a layout pass so the item's container exists
                                        // before scrolling to it.
                                        LstFormatNames.UpdateLayout();
                                        LstFormatNames.ScrollIntoView(vm.SelectedFormatName);
                                    }
                                    if (BtnConfigureFormat != null)
                                    {
                                        // Sets both logical focus within the page's focus scope
                                        // and keyboard focus on the Configure button.
                                        FocusManager.SetFocusedElement(this, BtnConfigureFormat);
                                        BtnConfigureFormat.Focus();
                                        Keyboard.Focus(BtnConfigureFormat);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // Logged and swallowed, so a failure here stays out of the
                                    // dispatcher's unhandled-exception path.
                                    Controller.Helpers.CommonFnc.logErrorToFile(
                                        "FrmZALSAZOFormat.FormatAdded",
                                        "error : " + ex.Message, ex);
                                }
                            }),
                            System.Windows.Threading.DispatcherPriority.ApplicationIdle);
                    }),
                    System.Windows.Threading.DispatcherPriority.Input);
            };

            // Page-level key handling via PreviewKeyDown (tunneling).
            PreviewKeyDown += Page_PreviewKeyDown;

            // Moves focus into the new-name text box whenever the Add popup overlay becomes
            // visible.
            PopupOverlay.IsVisibleChanged += PopupOverlay_IsVisibleChanged;

            Loaded += FrmZALSAZOFormat_Loaded;

            // Also hook the owning Window's KeyDown for Esc/F2.
            Loaded += FrmZALSAZOFormat_Loaded_HookKeys;
            // Loaded can fire again when the page is shown again, which hooks the window again
            // after this removal.
            Unloaded += FrmZALSAZOFormat_Unloaded_UnhookKeys;

        }

        private void FrmZALSAZOFormat_Loaded_HookKeys(object sender, RoutedEventArgs e)
        {
            try
            {
                // Loaded can fire more than once; without this guard a second handler would be
                // added and every key would be processed twice.
                if (_windowKeyDownHandler != null)
                {
                    return;
                }
                // When the page is not yet inside a window there is no hook, and only
                // PreviewKeyDown handles keys.
                var window = Window.GetWindow(this);
                if (window == null)
                {
                    return;
                }
                _windowKeyDownHandler = Window_KeyDown_EscapeOrF2;
                _hostWindowForKeys = window;
                // The handler does not receive already-handled events, and Preview and bubbling
                // KeyDown share their event args, so a key the page's PreviewKeyDown has marked
                // handled does not reach this handler.
                window.AddHandler(Keyboard.KeyDownEvent, _windowKeyDownHandler);
            }
            catch (Exception ex)
            {
                Controller.Helpers.CommonFnc.logErrorToFile(
                    "FrmZALSAZOFormat.HookKeys",
                    "error : " + ex.Message, ex);
            }
        }

        private void FrmZALSAZOFormat_Unloaded_UnhookKeys(object sender, RoutedEventArgs e)
        {
            try
            {
                if (_windowKeyDownHandler != null && _hostWindowForKeys != null)
                {
                    _hostWindowForKeys.RemoveHandler(
                        Keyboard.KeyDownEvent, _windowKeyDownHandler);
                }
                // The fields are cleared even when nothing was removed, so the next Loaded hooks
                // afresh. Errors during teardown are swallowed.
                _windowKeyDownHandler = null;
                _hostWindowForKeys = null;
            }
            catch
            {
            }
        }

        /// <summary>
        /// KeyDown at the owning Window. Handles Esc and F2.
        /// </summary>
        private void Window_KeyDown_EscapeOrF2(object sender, KeyEventArgs e)
        {
            try
            {
                if (e.Key == Key.Escape)
                {
                    if (vm != null && vm.IsAddPopupOpen)
                    {
                        vm.CloseAddPopup();
                        e.Handled = true;
                        return;
                    }
                    if (vm != null && vm.IsConfigFilePopupOpen)
                    {
                        vm.closeConfigFilePopup();
                        e.Handled = true;
                        return;
                    }
                    Presentation.Services.NavigationService.Instance.GoBack();
                    e.Handled = true;
                    return;
                }

                // e.Handled reflects whether the command actually ran, so an F2 that does nothing
                // keeps routing.
                if (e.Key == Key.F2 && vm != null && vm.IsAddPopupOpen)
                {
                    e.Handled = TryRun(vm.SaveNewFormatCommand);
                    return;
                }

                if (e.Key == Key.F2 && vm != null && vm.IsConfigFilePopupOpen)
                {
                    // With a null ConfigFilePopup the command is null, TryRun returns false and F2
                    // stays unhandled.
                    e.Handled = TryRun(vm.ConfigFilePopup?.OkCommand);
                    return;
                }
            }
            catch (Exception ex)
            {
                Controller.Helpers.CommonFnc.logErrorToFile(
                    "FrmZALSAZOFormat.Window_KeyDown",
                    "error : " + ex.Message, ex);
            }
        }

        private void FrmZALSAZOFormat_Loaded(object sender, RoutedEventArgs e)
        {
            // When host (e.g. DirectAddFormat) auto-opens the Add popup, do it here after view is loaded
            // And don't set focus to button - the popup will get focus in PopupOverlay_IsVisibleChanged
            if (vm != null && vm.AutoOpenAddPopup)
            {
                // Cleared before dispatching, so a later Loaded on the same page does not open the
                // popup again.
                vm.AutoOpenAddPopup = false;
                // Deferred to Input priority, and the command runs only when it exists and
                // CanExecute returns true.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (vm.AddFormatCommand != null && vm.AddFormatCommand.CanExecute(null))
                        vm.AddFormatCommand.Execute(null);
                }), System.Windows.Threading.DispatcherPriority.Input);
            }
            else
            {
                Dispatcher.BeginInvoke(new Action(setInitialFocus), System.Windows.Threading.DispatcherPriority.Input);
            }
            // Only containers that are already generated are affected, because ContainerFromItem
            // returns null for items without one.
            suppressFormatListFocusVisual();

            // Re-apply FocusVisualStyle=null after each template application.
            LstFormatNames.ItemContainerGenerator.StatusChanged += (s2, e2) =>
            {
                // Re-applies the style each time the generator finishes generating containers,
                // which covers containers created after Loaded.
                if (LstFormatNames.ItemContainerGenerator.Status
                    == System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated)
                {
                    suppressFormatListFocusVisual();
                }
            };
        }

        private void setInitialFocus()
        {
            // Example: with three formats, index 0 is selected and its container gets focus, or
            // the ListBox itself if that container is not generated yet. With zero formats, the
            // Add button gets focus.
            if (vm?.FormatNames != null && vm.FormatNames.Count > 0)
            {
                LstFormatNames.SelectedIndex = 0;
                var item = LstFormatNames.ItemContainerGenerator.ContainerFromIndex(0) as ListBoxItem;
                if (item != null)
                    item.Focus();
                else
                    LstFormatNames.Focus();
            }
            else
            {
                BtnAddFormat.Focus();
            }
        }

        private void suppressFormatListFocusVisual()
        {
            foreach (var item in LstFormatNames.Items)
            {
                var container = LstFormatNames.ItemContainerGenerator.ContainerFromItem(item) as ListBoxItem;
                if (container != null)
                    container.FocusVisualStyle = null;
            }
        }

        // ── Key handling ─────────────────────────────────────────────────────

        private void Page_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Tunneling means this runs before any child control sees the key, and it uses the
            // same Esc order as the window handler.
            if (e.Key == Key.Escape)
            {
                if (vm.IsAddPopupOpen)
                {
                    vm.CloseAddPopup();
                    e.Handled = true;
                    return;
                }
                if (vm.IsConfigFilePopupOpen)
                {
                    vm.closeConfigFilePopup();
                    e.Handled = true;
                    return;
                }
                Presentation.Services.NavigationService.Instance.GoBack();
                e.Handled = true;
                return;
            }

            if (vm.IsAddPopupOpen && e.Key == Key.F2)
            {
                e.Handled = TryRun(vm.SaveNewFormatCommand);
                return;
            }

            if (vm.IsConfigFilePopupOpen && e.Key == Key.F2)
            {
                e.Handled = TryRun(vm.ConfigFilePopup?.OkCommand);
                return;
            }

            // Alt+letter menu shortcuts for the left-panel buttons.
            // Use e.SystemKey when the key is still Key.System at this stage.
            if (!vm.IsAddPopupOpen && !vm.IsConfigFilePopupOpen
                && Keyboard.Modifiers == ModifierKeys.Alt)
            {
                // While Alt is held, WPF reports Key.System and puts the pressed letter in
                // SystemKey.
                var key = e.Key == Key.System ? e.SystemKey : e.Key;
                switch (key)
                {
                    // Alt+B returns without setting Handled, so the key keeps routing to other
                    // handlers.
                    case Key.B:
                        return;
                    // Letters without a case leave e.Handled unchanged.
                    case Key.A:
                        e.Handled = TryRun(vm.AddFormatCommand);
                        break;
                    case Key.M:
                        e.Handled = TryRun(vm.ModifyFormatCommand);
                        break;
                    case Key.D:
                        e.Handled = TryRun(vm.DeleteFormatCommand);
                        break;
                    case Key.C:
                        e.Handled = TryRun(vm.ConfigureFormatCommand);
                        break;
                    case Key.R:
                        e.Handled = TryRun(vm.ReadConfigDataCommand);
                        break;
                    case Key.W:
                        e.Handled = TryRun(vm.WriteConfigDataCommand);
                        break;
                }
            }
        }

        /// <summary>
        /// Returns true only when the command exists and CanExecute(null) allows it. Callers use
        /// the result as e.Handled.
        /// </summary>
        private static bool TryRun(ICommand command)
        {
            if (command != null && command.CanExecute(null))
            {
                command.Execute(null);
                return true;
            }
            return false;
        }

        private void PopupOverlay_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // IsVisibleChanged fires on both show and hide; only showing moves focus, deferred to
            // Input priority so the overlay is laid out first.
            if (PopupOverlay.Visibility == Visibility.Visible)
            {
                Dispatcher.BeginInvoke(
                    new Action(() => TxtNewFormatName.Focus()),
                    System.Windows.Threading.DispatcherPriority.Input);
            }
        }

        private void BtnClosePopup_Click(object sender, RoutedEventArgs e)
        {
            // Closing goes through the view model, the same path the Esc handlers use.
            vm.CloseAddPopup();
        }

        private void PopupOverlay_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                // Closes the Add popup on Esc without checking the config file popup's state.
                vm.CloseAddPopup();
                e.Handled = true;
            }
        }

        private void ConfigFilePopupOverlay_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                vm.closeConfigFilePopup();
                e.Handled = true;
                return;
            }

            if (e.Key == Key.F2)
            {
                // F2 counts as handled only when the popup's OK command ran.
                e.Handled = TryRun(vm.ConfigFilePopup?.OkCommand);
            }
        }
    }
}
