using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Interfaces;
using Controller.Registry;
using Controller.Reports.OnEnterHandlers;
using Presentation.Controls;
using Presentation.ViewModels;
using Presentation.Views;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Presentation.Services
{
    /// <summary>
    /// Service for displaying popup pages with overlay support.
    /// Implemented as a singleton to ensure only one instance manages popup events.
    /// </summary>
    public class PopupService : IPopupService
    {
        /// <summary>Gets the singleton instance of PopupService.</summary>
        private static PopupService _instance;
        private static readonly object _lock = new object();

        public static PopupService Instance
        {
            get
            {
                // Double-checked locking: the outer check avoids taking the lock after the
                // instance exists; the inner one stops two threads both creating it.
                if (_instance == null)
                {
                    lock (_lock)
                    {
                        if (_instance == null)
                        {
                            _instance = new PopupService();
                        }
                    }
                }
                return _instance;
            }
        }

        private PopupService()
        {
            // Private constructor to prevent external instantiation
        }

        /// <summary>Occurs when a popup page is requested to be shown.</summary>
        public event EventHandler<PopupEventArgs> PopupRequested;

        /// <summary>Occurs when the currently displayed popup is requested to close.</summary>
        public event EventHandler PopupCloseRequested;

        /// <summary>Occurs when a busy overlay is requested to be shown.</summary>
        public event EventHandler<BusyOverlayEventArgs> BusyOverlayRequested;

        /// <summary>Occurs when the busy overlay is requested to be hidden.</summary>
        public event EventHandler BusyOverlayCloseRequested;

        /// <summary>Occurs when UI is requested to be blocked.</summary>
        public event EventHandler UIBlockRequested;

        /// <summary>Occurs when UI is requested to be unblocked.</summary>
        public event EventHandler UIUnblockRequested;

        public Func<double> GetBusyOverlayProgress { get; set; }

        private string _currentBusyStatusMessage = "";

        /// <summary>
        /// Gets the topmost popup window or main window based on activation, ownership, and opened time
        /// </summary>
        private Window GetTopmostWindow()
        {
            // Get all windows including secondary windows
            var allWindows = Application.Current.Windows.OfType<Window>()
                .Where(w => w.IsVisible && w != Application.Current.MainWindow && w.Content != null && 
                            w.GetType().Name != "AdornerWindow" && w.GetType().Name != "PopupRoot")
                .ToList();
            
            if (allWindows.Count == 0)
                return null;

            // Prefers the active window, then one that owns no other listed window (the deepest in
            // an owner chain), then the first listed.
            return allWindows.FirstOrDefault(w => w.IsActive)
                ?? allWindows.FirstOrDefault(w => !allWindows.Any(other => other.Owner == w))
                ?? allWindows.FirstOrDefault();
        }

        /// <summary>
        /// Displays the specified popup page asynchronously.
        /// </summary>
        /// <param name="popupPage">The page to display as popup.</param>
        /// <exception cref="ArgumentNullException">Thrown when popupPage is null.</exception>
        public void Show(Page popupPage)
        {
            if (popupPage == null)
                throw new ArgumentNullException(nameof(popupPage));

            // Close any open menus before showing the popup
            Controls.TopBarMenuItem.CloseAllOpenMenus();

            // Without a subscriber this does nothing, so the popup is not shown and any
            // synchronous wait on it never ends.
            PopupRequested?.Invoke(this, new PopupEventArgs(popupPage));
        }

        /// <summary>
        /// Requests the current popup to close.
        /// </summary>
        public void Close()
        {
            PopupCloseRequested?.Invoke(this, EventArgs.Empty);
        }

        public void ShowSuccess(string title, string message, Action onClose = null)
        {
            // The same handler is passed for both buttons, so dismissal by either button counts as
            // closing.
            Action handler = () =>
            {
                // Runs before the caller's callback whichever button closes the success message,
                // so the next quit prompt is skipped.
                NavigationService.Instance.SuppressNextQuitPrompt();
                onClose?.Invoke();
            };
            ShowMessage(MessageBoxType.Success, title, message, "OK", "", handler, handler);
        }

        public void ShowInfo(string title, string message, Action onClose = null)
        {
            // Information and warning messages are dropped while logging out, and onClose is then
            // never called; errors and successes are still shown.
            if (!GlobalVars.logingOut)
            {
                ShowMessage(MessageBoxType.Information, title, message, "OK", "", onClose, onClose);
            }
        }

        public void ShowWarning(string title, string message, Action onClose = null)
        {
            if (!GlobalVars.logingOut)
            {
                ShowMessage(MessageBoxType.Warning, title, message, "OK", "", onClose, onClose);
            }
        }

        public void ShowError(string title, string message, Action onClose = null)
        {
            ShowMessage(MessageBoxType.Attention, title, message, "OK", "", onClose, onClose);
        }

        public void ShowMessage(
            MessageBoxType type, 
            string title, 
            string message, 
            string primaryButtonText = "OK", 
            string secondaryButtonText = "Close", 
            Action onPrimary = null, 
            Action onSecondary = null)
        {
            // Ensure method runs on UI thread
            if (!System.Windows.Application.Current.Dispatcher.CheckAccess())
            {
                System.Windows.Application.Current.Dispatcher.Invoke(() => ShowMessage(type, title, message, primaryButtonText, secondaryButtonText, onPrimary, onSecondary));
                return;
            }

            // Detect calling window and use appropriate BusyOverlay
            Window callingWindow = GetTopmostWindow();

            // DisableNavigationOnClose keeps the popup from navigating the host frame when it
            // closes.
            var popup = new Presentation.Views.Frm2Option(type, title, message, primaryButtonText, secondaryButtonText);
            popup.DisableNavigationOnClose = true; // Disable navigation for Frm2Option popup
            
            // Try to show in popup overlay first (preferred - stays within window context, no navigation)
            if (callingWindow != null && TryShowInPopupOverlay(callingWindow, popup, (result) => 
            {
                if (result == Presentation.ViewModels.DialogResult.Primary)
                    onPrimary?.Invoke();
                else
                    onSecondary?.Invoke();
            }))
            {
                // Successfully showed in popup overlay - no navigation
                return;
            }
            
            // Fallback to standard popup service
            var viewModel = popup.DataContext as Presentation.ViewModels.Frm2OptionViewModel;
            if (viewModel != null)
            {
                viewModel.RequestClose += (s, result) =>
                {
                    Close();
                    if (result == Presentation.ViewModels.DialogResult.Primary)
                        onPrimary?.Invoke();
                    else
                        onSecondary?.Invoke();
                };
            }
            Show(popup);
        }

        /// <summary>
        /// Tries to show a popup in the PopupOverlay system of a specific window instance
        /// </summary>
        private bool TryShowInPopupOverlay(Window window, Page popupPage, Action<Presentation.ViewModels.DialogResult> onClose)
        {
            try
            {
                // Get the current page from the window's frame
                var page = window.Content as Page;
                if (page != null)
                {
                    // Try to get the ViewModel from the page
                    var viewModel = page.GetType().GetProperty("ViewModel")?.GetValue(page) ?? page.DataContext;
                    if (viewModel == null) return false;

                    var vmType = viewModel.GetType();
                    // OpenPopup(Page) is preferred; OpenPopup(object) is accepted as a second
                    // signature. Both OpenPopup and a parameterless ClosePopup must exist,
                    // otherwise false is returned.
                    var openPopupMethod = vmType.GetMethod("OpenPopup", new Type[] { typeof(Page) }) ??
                                         vmType.GetMethod("OpenPopup", new Type[] { typeof(object) });
                    
                    var closePopupMethod = vmType.GetMethod("ClosePopup", Type.EmptyTypes);

                    if (openPopupMethod != null && closePopupMethod != null)
                    {
                        // Ensure window is active and on top before showing popup
                        EnsureWindowOnTop(window);
                        
                        // Close any open menus before showing the popup
                        Controls.TopBarMenuItem.CloseAllOpenMenus();
                        
                        // Set up close handler before opening popup
                        var popupVM = popupPage.DataContext as Presentation.ViewModels.Frm2OptionViewModel;
                        if (popupVM != null)
                        {
                            // Registered before OpenPopup is invoked so a close raised during
                            // opening is not missed; ClosePopup runs before the caller's callback
                            // so the overlay is gone when the callback reacts.
                            popupVM.RequestClose += (s, result) =>
                            {
                                closePopupMethod.Invoke(viewModel, null);
                                onClose?.Invoke(result);
                            };
                        }
                        
                        openPopupMethod.Invoke(viewModel, new object[] { popupPage });
                        return true;
                    }
                }
            }
            catch
            {
                // If it fails, return false to use fallback
            }
            
            return false;
        }

        /// <summary>
        /// Ensures a window is active, visible, and brought to front
        /// </summary>
        private void EnsureWindowOnTop(Window window)
        {
            if (window == null) return;

            // Window properties may only be touched on the window's dispatcher thread.
            if (!window.Dispatcher.CheckAccess())
            {
                window.Dispatcher.Invoke(() => EnsureWindowOnTop(window));
                return;
            }

            // Ensure window is visible
            if (!window.IsVisible)
            {
                window.Show();
            }

            // Restore window if minimized
            if (window.WindowState == WindowState.Minimized)
            {
                window.WindowState = WindowState.Normal;
            }

            // Bring window to front and activate it
            window.Activate();
            
            // Use Topmost temporarily to ensure it's on top
            window.Topmost = true;
            window.Topmost = false;
            
            // Ensure it has focus
            window.Focus();
        }

        public void ShowMessage3(
            MessageBoxType type, 
            string title, 
            string message, 
            string primaryButtonText = "OK", 
            string secondaryButtonText = "Details", 
            string tertiaryButtonText = "Cancel", 
            Action onPrimary = null, 
            Action onSecondary = null, 
            Action onTertiary = null)
        {
            // Ensure method runs on UI thread
            if (!System.Windows.Application.Current.Dispatcher.CheckAccess())
            {
                System.Windows.Application.Current.Dispatcher.Invoke(() => ShowMessage3(type, title, message, primaryButtonText, secondaryButtonText, tertiaryButtonText, onPrimary, onSecondary, onTertiary));
                return;
            }

            var popup = new Presentation.Views.Frm3Option(type, title, message, primaryButtonText, secondaryButtonText, tertiaryButtonText);
            popup.DisableNavigationOnClose = true; // Disable navigation for Frm3Option popup
            
            var callingWindow = GetTopmostWindow();
            if (callingWindow != null && TryShowInPopupOverlay3(callingWindow, popup, (result) =>
            {
                if (result == Presentation.ViewModels.DialogResult3.Primary)
                    onPrimary?.Invoke();
                else if (result == Presentation.ViewModels.DialogResult3.Secondary)
                    onSecondary?.Invoke();
                else if (result == Presentation.ViewModels.DialogResult3.Tertiary)
                    onTertiary?.Invoke();
            }))
            {
                // Successfully showed in popup overlay - no navigation
                return;
            }
            
            var viewModel = popup.DataContext as Presentation.ViewModels.Frm3OptionViewModel;
            if (viewModel != null)
            {
                viewModel.RequestClose += (s, result) =>
                {
                    Close();
                    if (result == Presentation.ViewModels.DialogResult3.Primary)
                        onPrimary?.Invoke();
                    else if (result == Presentation.ViewModels.DialogResult3.Secondary)
                        onSecondary?.Invoke();
                    else if (result == Presentation.ViewModels.DialogResult3.Tertiary)
                        onTertiary?.Invoke();
                };
            }
            Show(popup);
        }

        /// <summary>
        /// Tries to show a 3-option popup in the PopupOverlay system of a specific window instance
        /// </summary>
        private bool TryShowInPopupOverlay3(Window window, Page popupPage, Action<Presentation.ViewModels.DialogResult3> onClose)
        {
            try
            {
                // Get the current page from the window's frame
                var page = window.Content as Page;
                if (page != null)
                {
                    // Try to get the ViewModel from the page
                    var viewModel = page.GetType().GetProperty("ViewModel")?.GetValue(page) ?? page.DataContext;
                    if (viewModel == null) return false;

                    var vmType = viewModel.GetType();
                    var openPopupMethod = vmType.GetMethod("OpenPopup", new Type[] { typeof(Page) }) ??
                                         vmType.GetMethod("OpenPopup", new Type[] { typeof(object) });
                    
                    var closePopupMethod = vmType.GetMethod("ClosePopup", Type.EmptyTypes);

                    if (openPopupMethod != null && closePopupMethod != null)
                    {
                        // Ensure window is active and on top before showing popup
                        EnsureWindowOnTop(window);
                        
                        // Close any open menus before showing the popup
                        Controls.TopBarMenuItem.CloseAllOpenMenus();
                        
                        // Set up close handler before opening popup
                        var popupVM = popupPage.DataContext as Presentation.ViewModels.Frm3OptionViewModel;
                        if (popupVM != null)
                        {
                            popupVM.RequestClose += (s, result) =>
                            {
                                closePopupMethod.Invoke(viewModel, null);
                                onClose?.Invoke(result);
                            };
                        }
                        
                        openPopupMethod.Invoke(viewModel, new object[] { popupPage });
                        return true;
                    }
                }
            }
            catch
            {
                // If it fails, return false to use fallback
            }
            
            return false;
        }

        /// <summary>
        /// Show a 2-option message box and return the selected button index (0, 1, or 2) asynchronously.
        /// </summary>
        public void ShowMessageWithResult(
            MessageBoxType type, 
            string title, 
            string message, 
            string primaryButtonText = "OK", 
            string secondaryButtonText = "Close", 
            Action<int> onResult = null)
        {
            // Ensure method runs on UI thread
            if (!System.Windows.Application.Current.Dispatcher.CheckAccess())
            {
                System.Windows.Application.Current.Dispatcher.Invoke(() => ShowMessageWithResult(type, title, message, primaryButtonText, secondaryButtonText, onResult));
                return;
            }

            var popup = new Presentation.Views.Frm2Option(type, title, message, primaryButtonText, secondaryButtonText);
            popup.DisableNavigationOnClose = true; // Disable navigation for Frm2Option popup
            
            var callingWindow = GetTopmostWindow();
            if (callingWindow != null && TryShowInPopupOverlay(callingWindow, popup, (result) => 
            {
                // Pass index: Primary = 1, Secondary = 2, Cancel/None = 0
                int idx = result == Presentation.ViewModels.DialogResult.Primary ? 1 : (result == Presentation.ViewModels.DialogResult.Secondary ? 2 : 0);
                onResult?.Invoke(idx);
            }))
            {
                // Successfully showed in popup overlay - no navigation
                return;
            }
            
            var viewModel = popup.DataContext as Presentation.ViewModels.Frm2OptionViewModel;
            if (viewModel != null)
            {
                viewModel.RequestClose += (s, result) =>
                {
                    Close();
                    // Pass index: Primary = 1, Secondary = 2, Cancel/None = 0
                    int idx = result == Presentation.ViewModels.DialogResult.Primary ? 1 : (result == Presentation.ViewModels.DialogResult.Secondary ? 2 : 0);
                    onResult?.Invoke(idx);
                };
            }
            Show(popup);
        }

        /// <summary>
        /// Synchronous version that allows blocking until user responds.
        /// Returns: 0 = Cancel/Close, 1 = Primary, 2 = Secondary
        /// </summary>
        public int ShowMessageWithResultSync(
            MessageBoxType type, 
            string title, 
            string message, 
            string primaryButtonText = "OK", 
            string secondaryButtonText = "Close",
            bool defaultToSecondary = false)
        {
            int resultValue = 0;
            bool isComplete = false;

            var popup = new Presentation.Views.Frm2Option(type, title, message, primaryButtonText, secondaryButtonText);
            popup.DisableNavigationOnClose = true; // Disable navigation for Frm2Option popup
            // Set before the popup is shown so the initial focus goes to the second button.
            popup.DefaultToSecondary = defaultToSecondary;
            
            // Try to detect if called from a secondary/dialog window
            var callingWindow = GetTopmostWindow();
            
            // First, try to show in popup overlay if window has one
            if (callingWindow != null && TryShowInPopupOverlay(callingWindow, popup, (result) =>
            {
                if (result == Presentation.ViewModels.DialogResult.Primary)
                {
                    resultValue = 1;
                }
                else if (result == Presentation.ViewModels.DialogResult.Secondary)
                {
                    resultValue = 2;
                }
                else
                {
                    resultValue = 0;
                }
                isComplete = true;
            }))
            {
                // Wait for the popup overlay method to complete
                while (!isComplete)
                {
                    System.Windows.Threading.Dispatcher.CurrentDispatcher.Invoke(
                        System.Windows.Threading.DispatcherPriority.Background,
                        new Action(() => { }));
                }
                return resultValue;
            }
            
            // If called from a secondary window, use ShowDialog() to ensure modal behavior
            if (callingWindow != null && callingWindow != Application.Current.MainWindow)
            {
                var dialogWindow = new Window
                {
                    Content = popup,
                    Width = 520,
                    MinHeight = 220,
                    SizeToContent = SizeToContent.Height,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner,
                    Owner = callingWindow,
                    ResizeMode = ResizeMode.NoResize,
                    ShowInTaskbar = false,
                    WindowStyle = WindowStyle.None,
                    AllowsTransparency = true,
                    Background = System.Windows.Media.Brushes.Transparent
                };

                var viewModel = popup.DataContext as Presentation.ViewModels.Frm2OptionViewModel;
                if (viewModel != null)
                {
                    viewModel.RequestClose += (s, result) =>
                    {
                        if (result == Presentation.ViewModels.DialogResult.Primary)
                        {
                            resultValue = 1;
                        }
                        else if (result == Presentation.ViewModels.DialogResult.Secondary)
                        {
                            resultValue = 2;
                        }
                        else
                        {
                            resultValue = 0;
                        }
                        // Closing the dialog window ends ShowDialog below, which then returns the
                        // value set just before.
                        dialogWindow.Close();
                    };
                }

                dialogWindow.ShowDialog();
                return resultValue;
            }

            // Otherwise, use the normal popup service and wait for completion
            var viewModelFallback = popup.DataContext as Presentation.ViewModels.Frm2OptionViewModel;
            if (viewModelFallback != null)
            {
                // Close() runs before the result is stored, so the overlay is dismissed even if a
                // later handler depends on resultValue.
                viewModelFallback.RequestClose += (s, result) =>
                {
                    Close();
                    if (result == Presentation.ViewModels.DialogResult.Primary)
                    {
                        resultValue = 1;
                    }
                    else if (result == Presentation.ViewModels.DialogResult.Secondary)
                    {
                        resultValue = 2;
                    }
                    else
                    {
                        resultValue = 0;
                    }
                    isComplete = true;
                };
            }

            Show(popup);
            
            // Wait for user response using a busy-wait loop since we can't await in sync code
            while (!isComplete)
            {
                System.Windows.Threading.Dispatcher.CurrentDispatcher.Invoke(
                    System.Windows.Threading.DispatcherPriority.Background,
                    new Action(() => { }));
            }

            return resultValue;
        }

        /// <summary>
        /// Shows a Yes/No confirmation dialog synchronously.
        /// Returns true if user clicks Yes, false if No.
        /// </summary>
        public bool AskYesNo(string message, string title = "Confirm")
        {
            // Only the first button returns true; No and closing the prompt both return false.
            return ShowMessageWithResultSync(MessageBoxType.Warning, title, message, "Yes", "No") == 1;
        }

        /// <summary>
        /// Shows a Yes/No confirmation dialog with No as the default selected button.
        /// Returns true if user clicks Yes, false if No.
        /// </summary>
        public bool AskYesNoDefaultNo(string message, string title = "Confirm")
        {
            return ShowMessageWithResultSync(MessageBoxType.Warning, title, message, "Yes", "No", defaultToSecondary: true) == 1;
        }

        /// <summary>
        /// Shows an OK/Cancel confirmation dialog synchronously.
        /// Returns true if user clicks OK, false if Cancel.
        /// </summary>
        public bool AskOkCancel(string message, string title = "Confirm")
        {
            return ShowMessageWithResultSync(MessageBoxType.Warning, title, message, "OK", "Cancel") == 1;
        }

        // --- 3-option helper for Yes / No / Cancel ---
        public int AskYesNoCancel(string message, string title = "Confirm")
        {
            // The 1 makes Yes the default button; the result is 1 Yes, 2 No, 3 Cancel, 0 closed.
            return GetOption3(message, "Yes", "No", "Cancel", title, 1);
        }

        /// <summary>
        /// Get one of two options from the user.
        /// Returns: 0 = Close, 1 = first option, 2 = second option
        /// </summary>
        public int GetOption2(string message, string option1, string option2, string title = "Select Option", bool defaultToSecondary = false)
        {
            return ShowMessageWithResultSync(MessageBoxType.Warning, title, message, option1, option2, defaultToSecondary);
        }

        // --- Sync Dialog Wrappers ---

        /// <summary>
        /// Shows a question about changing names across financial years
        /// </summary>
        public bool ToChangeName(string msg = "Name of this master has been changed. Do you want this change to be reflected in other financial years also?", string title = "Reflect Name Change?")
        {
            return AskYesNo(msg, title);
        }

        /// <summary>
        /// Shows a question about quitting the current master entry screen
        /// </summary>
        public bool ToQuitMaster(string msg = "Do you want to quit?", string title = "Quit?")
        {
            return AskYesNo(msg, title);
        }

        /// <summary>
        /// Shows a question about quitting the current record entry screen
        /// </summary>
        public bool ToQuitRec(string msg = "Do you want to quit?", string title = "Quit?")
        {
            return AskYesNo(msg, title);
        }

        /// <summary>
        /// Shows a question about deleting a master record
        /// </summary>
        public bool ToDeleteMaster(string msg = "Delete this master?", string title = "Delete?")
        {
            return ShowMessageWithResultSync(MessageBoxType.Attention, title, msg, "Yes", "No") == 1;
        }

        /// <summary>
        /// Shows a question about saving form data
        /// </summary>
        public bool ToSaveForm(string msg = "Save this information?", string title = "Save?")
        {
            return AskYesNo(msg, title);
        }

        /// <summary>
        /// Shows a question about saving a master record
        /// </summary>
        public bool ToSaveMaster(string msg = "Save this master?", string title = "Save?")
        {
            return AskYesNo(msg, title);
        }

        /// <summary>
        /// Shows an error message about invalid field data
        /// </summary>
        public void FieldInvalidMsg(string message, string title = "Invalid Data !!")
        {
            // An empty secondary caption leaves only OK; the result is ignored, and this call
            // still blocks until the prompt is dismissed.
            ShowMessageWithResultSync(MessageBoxType.Warning, title, message, "OK", "");
        }

        /// <summary>
        /// Shows GST return filing options.
        /// Dialog wrapper for frmOptionsGST popup
        /// </summary>
        public int showOptionsGST(int repId, string msg, List<string> options, string title)
        {
            int resultValue = 0;
            bool isComplete = false;

            // Create the popup
            var popup = new FrmOptionsGST(repId, msg, options, title);
            popup.DisableNavigationOnClose = true; // Disable navigation for frmOptionsGST popup

            // Try to get the calling window to display as dialog
            var callingWindow = Application.Current.Windows.OfType<Window>().FirstOrDefault(w => w.IsActive);

            // If called from a secondary window, use the dialog approach instead
            if (callingWindow != null && callingWindow != Application.Current.MainWindow)
            {
                var dialogWindow = new Window
                {
                    Content = popup,
                    Width = 520,
                    Height = 350,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner,
                    Owner = callingWindow,
                    ResizeMode = ResizeMode.NoResize,
                    ShowInTaskbar = false,
                    WindowStyle = WindowStyle.None,
                    AllowsTransparency = true,
                    Background = System.Windows.Media.Brushes.Transparent
                };

                var viewModel = popup.DataContext as FrmOptionsGSTViewModel;
                if (viewModel != null)
                {
                    viewModel.RequestClose += (s, result) =>
                    {
                        resultValue = result;
                        dialogWindow.Close();
                    };
                    
                    // Add keyboard handler for F2 and Enter
                    dialogWindow.KeyDown += (s, e) =>
                    {
                        // F2 and Enter trigger the focused option button, or the first one when
                        // none has focus; Escape runs the close command.
                        if (e.Key == System.Windows.Input.Key.F2 || e.Key == System.Windows.Input.Key.Return)
                        {
                            int focusedIndex = popup.GetFocusedButtonIndex();
                            if (focusedIndex >= 0)
                            {
                                viewModel.OptionButtons[focusedIndex].Command?.Execute(null);
                            }
                            else if (viewModel.OptionButtons.Count > 0)
                            {
                                viewModel.OptionButtons[0].Command?.Execute(null);
                            }
                            e.Handled = true;
                        }
                        else if (e.Key == System.Windows.Input.Key.Escape)
                        {
                            viewModel.CloseCommand?.Execute(null);
                            e.Handled = true;
                        }
                    };
                    
                    // Focus first button when dialog opens
                    dialogWindow.ContentRendered += (s, e) =>
                    {
                        popup.FocusFirstButton();
                    };
                }

                dialogWindow.ShowDialog();
                return resultValue;
            }

            // Otherwise, use the normal popup service
            var viewModelService = popup.DataContext as FrmOptionsGSTViewModel;
            if (viewModelService != null)
            {
                viewModelService.RequestClose += (s, result) =>
                {
                    Close();
                    resultValue = result;
                    isComplete = true;
                };
            }

            Show(popup);
            
            // Focus first button after popup is displayed
            popup.FocusFirstButton();
            
            // Wait for user response
            while (!isComplete)
            {
                System.Windows.Threading.Dispatcher.CurrentDispatcher.Invoke(
                    System.Windows.Threading.DispatcherPriority.Background,
                    new Action(() => { }));
            }

            return resultValue;
        }

        /// <summary>
        /// Shows GST API OTP input dialog and returns the OTP entered by user
        /// If OTP is blank, API will be bypassed/skipped
        /// Works with both popup overlay and dialog window contexts
        /// </summary>
        public (string otp, bool entryDone) GetGSTR2AOTP(int recType, bool isEVCOTP = false)
        {
            // Try to get the current popup overlay controller
            Action<Page> openPopup = null;
            Action closePopup = null;

            try
            {
                var mainWindow = Application.Current.MainWindow;
                if (mainWindow != null)
                {
                    // Try to get the main page's PopupOverlayController
                    if (mainWindow.FindName("MainFrame") is Frame mainFrame && mainFrame.Content is Page mainPage)
                    {
                        if (mainPage.DataContext != null)
                        {
                            var vm = mainPage.DataContext;
                            var openMethod = vm.GetType().GetMethod("OpenPopup", new[] { typeof(Page) }) ??
                                           vm.GetType().GetMethod("OpenPopup", new[] { typeof(object) });
                            var closeMethod = vm.GetType().GetMethod("ClosePopup", Type.EmptyTypes);

                            if (openMethod != null && closeMethod != null)
                            {
                                openPopup = p => openMethod.Invoke(vm, new object[] { p });
                                closePopup = () => closeMethod.Invoke(vm, null);
                            }
                        }
                    }
                }
            }
            catch { }

            return GetGSTR2AOTP(recType, openPopup, closePopup, isEVCOTP);
        }

        /// <summary>
        /// Shows GST API OTP input dialog with specific open/close popup handlers
        /// This allows the dialog to use the correct page's PopupOverlayController
        /// </summary>
        public (string otp, bool entryDone) GetGSTR2AOTP(int recType, Action<Page> onShowOtpPage, Action onCloseOtpPage, bool isEVCOTP = false)
        {
            // The EVC prefix only appears in the GSTR-3B, CMP-08 and default GSTR-1 titles, e.g.
            // 138 with isEVCOTP gives "Specify GSTR-3B EVC OTP".
            string recTypeStatic = isEVCOTP ? "EVC " : "";
            string message;

            switch (recType)
            {
                case 135:
                    message = "Specify GSTR-2A OTP";
                    break;
                case 143:
                    message = "Specify GSTR-2B OTP";
                    break;
                case 138:
                    message = $"Specify GSTR-3B {recTypeStatic}OTP";
                    break;
                case 144:
                    message = "Specify GSTR-4A OTP";
                    break;
                case 145:
                    message = "Specify IFF OTP";
                    break;
                case 149:
                    message = "Specify Cash Ledger OTP";
                    break;
                case 150:
                    message = "Specify Credit Ledger OTP";
                    break;
                case 176:
                    message = "Specify IMS OTP";
                    break;
                case 175:
                    message = "Specify Table-8A of GSTR-9 OTP";
                    break;
                case 179:
                case 181:
                    message = "Specify E-Ledger OTP";
                    break;
                case 180:
                    message = "Specify GSTR-1A OTP";
                    break;
                case 160:
                    message = $"Specify CMP-08 {recTypeStatic}OTP";
                    break;
                case 191:
                    message = "Specify TDS & TCS Credit OTP";
                    break;
                case 192:
                    message = "Specify GSTR-9 OTP";
                    break;
                case 186:
                    message = "Specify GSTR-4 Annual OTP";
                    break;
                // Any recType not listed, including 0, is treated as a GSTR-1 OTP.
                default:
                    message = $"Specify GSTR-1 {recTypeStatic}OTP";
                    break;
            }

            var viewModel = new frmGetTextViewModel(GetTextFormType.OTP, "");
            viewModel.titleText = message;  // Set dynamic title
            viewModel.narrationLabel = message;  // Set dynamic message for NarrationLabel binding
            // TopMenu may be null or empty, so its title is only overwritten when a first entry
            // exists.
            if (viewModel.TopMenu != null && viewModel.TopMenu.Count > 0)
            {
                viewModel.TopMenu[0].TitleText = message;  // Set dynamic title in TopMenu for display
            }
            var popup = new frmGetText(viewModel);
            
            string enteredOTP = null;
            bool isComplete = false;

            viewModel.RequestClose += (sender, success) =>
            {
                if (success)
                {
                    // enteredOTP stays null on cancel, which is what makes entryDone false.
                    enteredOTP = viewModel.GetResultValue();
                }
                
                // Close popup using provided handler
                if (onCloseOtpPage != null)
                    onCloseOtpPage();
                else
                    Close();
                    
                isComplete = true;
            };

            // Open popup using provided handler or default Show()
            if (onShowOtpPage != null)
                onShowOtpPage(popup);
            else
                Show(popup);

            // Wait for user response using a busy-wait loop since we can't await in sync code
            while (!isComplete)
            {
                System.Windows.Threading.Dispatcher.CurrentDispatcher.Invoke(
                    System.Windows.Threading.DispatcherPriority.Background,
                    new Action(() => { })
                );
            }

            // Return OTP and whether user provided a value
            return (enteredOTP ?? "", enteredOTP != null);
        }

        /// <summary>
        /// Shows BDEP ID input dialog for transaction deletion verification
        /// </summary>
        /// <param name="bdepId">BDEP ID to display/validate</param>
        /// <param name="openPopup">Optional: Custom popup opening handler</param>
        /// <param name="closePopup">Optional: Custom popup closing handler</param>
        /// <returns>Tuple with entered BdepId, Password, and success flag</returns>
        public (string bdepId, string password, bool entryDone) InputBDEPIDForDeletion(string bdepId, 
            Action<Page> openPopup = null, Action closePopup = null)
        {
            var popup = new FrmDeleteBDEPValidate(bdepId);
            
            bool isComplete = false;

            popup.RequestClose += (sender, args) =>
            {
                // Close popup using provided handler
                if (closePopup != null)
                    closePopup();
                else
                    Close();
                    
                isComplete = true;
            };

            // Open popup using provided handler or default Show()
            if (openPopup != null)
                openPopup(popup);
            else
                Show(popup);

            // Wait for user response using a busy-wait loop since we can't await in sync code
            while (!isComplete)
            {
                System.Windows.Threading.Dispatcher.CurrentDispatcher.Invoke(
                    System.Windows.Threading.DispatcherPriority.Background,
                    new Action(() => { })
                );
            }

            // Return the entered BdepId, Password and success flag
            if (popup.EntryDone)
            {
                return (popup.BdepId ?? "", popup.Password ?? "", true);
            }
            else
            {
                return ("", "", false);
            }
        }

        // --- Popup helpers used by OnEnter handlers ---

        /// <summary>
        /// ShowOnEnterChs: displays a choice list and optional exception button(s) to the user.
        /// Returns (choice index, entry done flag).
        /// </summary>
        public (int choice, bool openViewer) ShowOnEnterChs(List<OnEnterUserChoice> choices, 
            int repId = 0, SROnEnterInfoDTO srInfo = null, RepOptionsDTO repOpt = null, 
            int action = 1, string title = "View Options")
        {
            var popup = new frmOnEnterChs();
            popup.SetOnEnterData(choices, repId, srInfo, repOpt, action, title);
            
            // Configure as popup overlay
            popup.SetPopupOverlayMode(title);
            
            bool isComplete = false;

            var viewModel = popup.GetViewModel();
            // Marked as an overlay before Show so the view model behaves as one from the first
            // render.
            viewModel.IsPopupOverlay = true;
            viewModel.RequestClose += (sender, success) =>
            {
                Close();
                isComplete = true;
            };

            // Always show as popup overlay (no dialog window)
            Show(popup);

            // Wait for user response using a busy-wait loop since we can't await in sync code
            while (!isComplete)
            {
                System.Windows.Threading.Dispatcher.CurrentDispatcher.Invoke(
                    System.Windows.Threading.DispatcherPriority.Background,
                    new Action(() => { })
                );
            }

            // Both values are read from the view model after the wait, since the close handler
            // only signals completion.
            return (viewModel.Choice, viewModel.EntryDone);
        }

        // --- Message3 / Option3 wrappers ---

        /// <summary>
        /// Show a 3-option non-blocking message box and return the selected button index asynchronously.
        /// </summary>
        public void ShowMessage3WithResult(
            MessageBoxType type, 
            string title, 
            string message, 
            string primaryButtonText = "OK", 
            string secondaryButtonText = "Details", 
            string tertiaryButtonText = "Cancel", 
            Action<int> onResult = null)
        {
            if (!System.Windows.Application.Current.Dispatcher.CheckAccess())
            {
                System.Windows.Application.Current.Dispatcher.Invoke(() => ShowMessage3WithResult(type, title, message, primaryButtonText, secondaryButtonText, tertiaryButtonText, onResult));
                return;
            }

            var popup = new Presentation.Views.Frm3Option(type, title, message, primaryButtonText, secondaryButtonText, tertiaryButtonText);
            popup.DisableNavigationOnClose = true; // Disable navigation for Frm3Option popup
            
            var callingWindow = GetTopmostWindow();
            if (callingWindow != null && TryShowInPopupOverlay3(callingWindow, popup, (result) =>
            {
                // 1 Primary, 2 Secondary, 3 Tertiary, 0 anything else, e.g. closing without a
                // button.
                int idx = result == Presentation.ViewModels.DialogResult3.Primary ? 1 : (result == Presentation.ViewModels.DialogResult3.Secondary ? 2 : (result == Presentation.ViewModels.DialogResult3.Tertiary ? 3 : 0));
                onResult?.Invoke(idx);
            }))
            {
                return; // Successfully showed in popup overlay
            }
            
            var viewModel = popup.DataContext as Presentation.ViewModels.Frm3OptionViewModel;
            if (viewModel != null)
            {
                viewModel.RequestClose += (s, result) =>
                {
                    Close();
                    int idx = result == Presentation.ViewModels.DialogResult3.Primary ? 1 : (result == Presentation.ViewModels.DialogResult3.Secondary ? 2 : (result == Presentation.ViewModels.DialogResult3.Tertiary ? 3 : 0));
                    onResult?.Invoke(idx);
                };
            }
            Show(popup);
        }

        /// <summary>
        /// Get one of three options from the user.
        /// </summary>
        public int GetOption3(string message, string option1, string option2, string option3, string title, int defaultButton = 1, bool checkRepMastControl = false)
        {
            int resultValue = 0;

            var popup = new Presentation.Views.Frm3Option(MessageBoxType.Warning, title, message, option1, option2, option3);
            popup.DisableNavigationOnClose = true; // Disable navigation for Frm3Option popup
            popup.DefaultButton = defaultButton;
            popup.CheckRepMastControl = checkRepMastControl;

            // Try to detect if called from a secondary window
            var callingWindow = Application.Current.Windows.OfType<Window>().FirstOrDefault(w => w.IsActive);

            // A secondary active window gets a modal dialog it owns; the main window or no active
            // window falls through to the PopupRequested event.
            if (callingWindow != null && callingWindow != Application.Current.MainWindow)
            {
                var dialogWindow = new Window
                {
                    Content = popup,
                    Width = 500,
                    Height = 280,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner,
                    Owner = callingWindow,
                    ResizeMode = ResizeMode.NoResize,
                    ShowInTaskbar = false,
                    WindowStyle = WindowStyle.None,
                    AllowsTransparency = true,
                    Background = System.Windows.Media.Brushes.Transparent
                };

                var viewModel = popup.DataContext as Presentation.ViewModels.Frm3OptionViewModel;
                if (viewModel != null)
                {
                    viewModel.RequestClose += (s, result) =>
                    {
                        resultValue = result == Presentation.ViewModels.DialogResult3.Primary ? 1 : 
                                     (result == Presentation.ViewModels.DialogResult3.Secondary ? 2 : 
                                     (result == Presentation.ViewModels.DialogResult3.Tertiary ? 3 : 0));
                        dialogWindow.Close();
                    };
                }

                dialogWindow.ShowDialog();
                return resultValue;
            }

            // Use DispatcherFrame to properly handle modal waiting
            var frame = new System.Windows.Threading.DispatcherFrame();
            
            var viewModelService = popup.DataContext as Presentation.ViewModels.Frm3OptionViewModel;
            if (viewModelService != null)
            {
                viewModelService.RequestClose += (s, result) =>
                {
                    Close();
                    resultValue = result == Presentation.ViewModels.DialogResult3.Primary ? 1 : 
                                 (result == Presentation.ViewModels.DialogResult3.Secondary ? 2 : 
                                 (result == Presentation.ViewModels.DialogResult3.Tertiary ? 3 : 0));
                    frame.Continue = false;  // Stop the dispatcher frame
                };
            }

            Show(popup);
            
            // Push frame - this waits until frame.Continue becomes false
            System.Windows.Threading.Dispatcher.PushFrame(frame);

            return resultValue;
        }

        /// <summary>
        /// Maps the option count to a popup: 0 or null gives 0, 1 shows a warning and returns 1, 2
        /// and 3 use the two- and three-option prompts, and 4 or more add a fourth button; options
        /// past the fourth are never shown.
        /// </summary>
        public int GetOptions(string message, IList<string> options, string title)
        {
            // 1-3 options map to the 1/2/3-option popups;
            // 4 or more use the 3-option popup with a fourth button
            if (options == null || options.Count == 0) return 0;
            if (options.Count == 1)
            {
                // ShowWarning is asynchronous and may do nothing while logging out, yet 1 is
                // always returned as if the single option were chosen.
                ShowWarning(title, message);
                return 1;
            }
            if (options.Count == 2)
            {
                return GetOption2(message, options[0], options[1], title);
            }
            if (options.Count == 3)
            {
                return GetOption3(message, options[0], options[1], options[2], title);
            }

            // use 4-option popup
            int resultValue = 0;

            var popup = new Presentation.Views.Frm3Option(MessageBoxType.Warning, title, message, options[0], options[1], options[2]);
            popup.DisableNavigationOnClose = true; // Disable navigation for Frm3Option popup
            
            // Try to detect if called from a secondary window
            var callingWindow = Application.Current.Windows.OfType<Window>().FirstOrDefault(w => w.IsActive);

            if (callingWindow != null && callingWindow != Application.Current.MainWindow)
            {
                var dialogWindow = new Window
                {
                    Content = popup,
                    Width = 620,
                    Height = 280,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner,
                    Owner = callingWindow,
                    ResizeMode = ResizeMode.NoResize,
                    ShowInTaskbar = false,
                    WindowStyle = WindowStyle.None,
                    AllowsTransparency = true,
                    Background = System.Windows.Media.Brushes.Transparent
                };

                var viewModel = popup.DataContext as Presentation.ViewModels.Frm3OptionViewModel;
                if (viewModel != null)
                {
                    // The fourth caption must be set before ShowDialog because the dialog is
                    // rendered as soon as it opens.
                    viewModel.QuaternaryButtonText = options[3];  // Set fourth option before ShowDialog
                    viewModel.RequestClose += (s, result) =>
                    {
                        // ToInt is used instead of the inline mapping so a Quaternary result is
                        // read as 4 rather than 0.
                        resultValue = ToInt(result);
                        dialogWindow.Close();
                    };
                }

                dialogWindow.ShowDialog();
                return resultValue;
            }

            // Use DispatcherFrame to properly handle modal waiting
            var frame = new System.Windows.Threading.DispatcherFrame();
            
            var viewModelService = popup.DataContext as Presentation.ViewModels.Frm3OptionViewModel;
            if (viewModelService != null)
            {
                // The fourth caption is set before Show so the overlay renders it from the start.
                viewModelService.QuaternaryButtonText = options[3];  // Set fourth option before showing
                viewModelService.RequestClose += (s, result) =>
                {
                    Close();
                    resultValue = ToInt(result);
                    frame.Continue = false;  // Stop the dispatcher frame
                };
            }

            Show(popup);
            
            // Push frame - this waits until frame.Continue becomes false
            System.Windows.Threading.Dispatcher.PushFrame(frame);

            return resultValue;
        }

        /// <summary>
        /// Synchronous version of ShowMessage3WithResult.
        /// Returns: 0 = Close, 1 = Primary, 2 = Secondary, 3 = Tertiary
        /// </summary>
        public int ShowMessage3WithResultSync(
            MessageBoxType type, 
            string title, 
            string message, 
            string primaryButtonText = "OK", 
            string secondaryButtonText = "Details", 
            string tertiaryButtonText = "Cancel")
        {
            int resultValue = 0;
            bool isComplete = false;

            var popup = new Frm3OptionsBig(type, title, message, primaryButtonText, secondaryButtonText, tertiaryButtonText);
            popup.DisableNavigationOnClose = true; // Disable navigation for Frm3OptionsBig popup
            
            // Try to detect if called from a secondary window and use that as owner
            Window callingWindow = Application.Current.Windows.OfType<Window>().FirstOrDefault(w => w.IsActive);
            
            if (callingWindow != null && callingWindow != Application.Current.MainWindow)
            {
                // Create as dialog with calling window as owner
                var dialogWindow = new Window
                {
                    Content = popup,
                    Width = 700,
                    Height = 320,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner,
                    Owner = callingWindow,
                    ResizeMode = ResizeMode.NoResize,
                    ShowInTaskbar = false,
                    WindowStyle = WindowStyle.None,
                    AllowsTransparency = true,
                    Background = System.Windows.Media.Brushes.Transparent
                };

                var viewModel = popup.DataContext as Frm3OptionsBigViewModel;
                if (viewModel != null)
                {
                    viewModel.RequestClose += (s, result) =>
                    {
                        // A Quaternary result maps to 0 here, unlike ToInt.
                        resultValue = result == DialogResult3.Primary ? 1 : (result == DialogResult3.Secondary ? 2 : (result == DialogResult3.Tertiary ? 3 : 0));
                        dialogWindow.Close();
                    };
                }

                dialogWindow.ShowDialog();
                return resultValue;
            }

            // Otherwise use the normal popup service
            var viewModelService = popup.DataContext as Frm3OptionsBigViewModel;
            if (viewModelService != null)
            {
                viewModelService.RequestClose += (s, result) =>
                {
                    Close();
                    resultValue = result == DialogResult3.Primary ? 1 : (result == DialogResult3.Secondary ? 2 : (result == DialogResult3.Tertiary ? 3 : 0));
                    isComplete = true;
                };
            }

            Show(popup);
            
            // Wait for user response
            while (!isComplete)
            {
                System.Windows.Threading.Dispatcher.CurrentDispatcher.Invoke(
                    System.Windows.Threading.DispatcherPriority.Background,
                    new Action(() => { }));
            }

            return resultValue;
        }

        /// <summary>
        /// Show a non-blocking busy overlay on the current popup window.
        /// </summary>
        public void ShowBusyOverlay(string message, string statusMessage = "", bool showProgressBar = false, bool showCard = false)
        {
            // The latest status is kept so it can be read back outside the overlay; it is cleared
            // on hide.
            _currentBusyStatusMessage = statusMessage;
            BusyOverlayRequested?.Invoke(this, new BusyOverlayEventArgs(message, statusMessage, showProgressBar, showCard));
        }

        /// <summary>
        /// Update the busy overlay status message without recreating the overlay.
        /// </summary>
        public void UpdateBusyOverlayStatus(string statusMessage)
        {
            _currentBusyStatusMessage = statusMessage;
            // Send a special event to update only the status without recreating overlay
            BusyOverlayRequested?.Invoke(this, new BusyOverlayEventArgs(null, statusMessage, false, false));
        }

        /// <summary>
        /// Force close the busy overlay.
        /// </summary>
        public void HideBusyOverlay()
        {
            _currentBusyStatusMessage = "";
            BusyOverlayCloseRequested?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Request blocking of the UI.
        /// </summary>
        public void BlockUI()
        {
            UIBlockRequested?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Request unblocking of the UI.
        /// </summary>
        public void UnblockUI()
        {
            UIUnblockRequested?.Invoke(this, EventArgs.Empty);
        }

        public SkipMonthOptionResult ShowSkipMonthOption(int quarterNo, bool showFilingFrequency, bool showVchSeriesOption)
        {
            var result = new SkipMonthOptionResult();
            bool isComplete = false;

            // Quarter descriptions
            string quarterDesc = "";
            // Quarter numbers outside 1 to 4 get no period description; 0 or less hides the
            // skip-month choice completely.
            switch (quarterNo)
            {
                case 1: quarterDesc = "(Apr-Jun)"; break;
                case 2: quarterDesc = "(Jul-Sep)"; break;
                case 3: quarterDesc = "(Oct-Dec)"; break;
                case 4: quarterDesc = "(Jan-Mar)"; break;
            }

            string[] skipOptions = new[] { "<<-None->>", "Skip Month 1", "Skip Month 2", "Skip Both" };

            var page = new Page
            {
                Background = System.Windows.Media.Brushes.White
            };

            var mainPanel = new StackPanel { Margin = new Thickness(20) };

            // Title
            mainPanel.Children.Add(new TextBlock 
            { 
                Text = "Period To Skip !!", 
                FontSize = 16, 
                FontWeight = System.Windows.FontWeights.Bold, 
                Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(220, 38, 38)),
                Margin = new Thickness(0, 0, 0, 16)
            });

            // Filing Frequency (for GSTR-1)
            ComboBox cmbFrequency = null;
            ComboBox cmbSkipMonth = null;
            ComboBox cmbVchSeries = null;
            StackPanel skipMonthPanel = null;

            if (showFilingFrequency)
            {
                mainPanel.Children.Add(new TextBlock 
                { 
                    Text = "Select Filing Frequency", 
                    FontSize = 13, 
                    FontWeight = System.Windows.FontWeights.SemiBold, 
                    Margin = new Thickness(0, 0, 0, 4)
                });
                
                cmbFrequency = new ComboBox 
                { 
                    Width = 250, 
                    HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                    Margin = new Thickness(0, 0, 0, 12)
                };
                cmbFrequency.Items.Add("Monthly");
                cmbFrequency.Items.Add("Quarterly");
                cmbFrequency.SelectedIndex = 0;
                mainPanel.Children.Add(cmbFrequency);
            }

            // Skip Month (for Quarterly GSTR-1)
            if (quarterNo > 0)
            {
                skipMonthPanel = new StackPanel();
                skipMonthPanel.Children.Add(new TextBlock 
                { 
                    Text = $"Skip Month for Quarter {quarterNo} {quarterDesc}", 
                    FontSize = 13, 
                    FontWeight = System.Windows.FontWeights.SemiBold, 
                    Margin = new Thickness(0, 0, 0, 4)
                });
                
                cmbSkipMonth = new ComboBox 
                { 
                    Width = 250, 
                    HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                    Margin = new Thickness(0, 0, 0, 12)
                };
                foreach (var opt in skipOptions)
                    cmbSkipMonth.Items.Add(opt);
                cmbSkipMonth.SelectedIndex = 0;
                skipMonthPanel.Children.Add(cmbSkipMonth);
                mainPanel.Children.Add(skipMonthPanel);

                // Show/Hide based on filing frequency for GSTR-1
                if (showFilingFrequency && cmbFrequency != null)
                {
                    cmbFrequency.SelectionChanged += (s, e) =>
                    {
                        var isQuarterly = string.Equals(cmbFrequency.SelectedItem?.ToString(), "Quarterly", StringComparison.OrdinalIgnoreCase);
                        skipMonthPanel.Visibility = isQuarterly ? Visibility.Visible : Visibility.Collapsed;
                    };
                    // Starts hidden because Monthly is preselected above, and SelectionChanged
                    // does not fire for that initial choice.
                    skipMonthPanel.Visibility = Visibility.Collapsed;
                }
            }

            // VchSeriesGroup Option
            if (showVchSeriesOption)
            {
                try
                {
                    // Any failure loading voucher series groups just leaves the selector out; the
                    // dialog still opens.
                    var masterService = Controller.Registry.ServiceRegistry.Resolve<IMasterServiceRepository>();
                    var vchSeriesGroups = masterService.getVchSeriesGroupList();
                    if (vchSeriesGroups != null && vchSeriesGroups.Count > 0)
                    {
                        mainPanel.Children.Add(new TextBlock 
                        { 
                            Text = "Select Voucher Series Group", 
                            FontSize = 13, 
                            FontWeight = System.Windows.FontWeights.SemiBold, 
                            Margin = new Thickness(0, 0, 0, 4)
                        });
                        
                        cmbVchSeries = new ComboBox 
                        { 
                            Width = 250, 
                            HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                            Margin = new Thickness(0, 0, 0, 12)
                        };
                        cmbVchSeries.Items.Add("<<-ALL->>");
                        foreach (var grp in vchSeriesGroups)
                            cmbVchSeries.Items.Add(grp.Name);
                        cmbVchSeries.SelectedIndex = 0;
                        mainPanel.Children.Add(cmbVchSeries);
                    }
                }
                catch { }
            }

            // OK/Cancel buttons
            var buttonPanel = new StackPanel 
            { 
                Orientation = System.Windows.Controls.Orientation.Horizontal, 
                Margin = new Thickness(0, 16, 0, 0)
            };
            
            var okButton = new Button
            {
                Content = "OK",
                Width = 80,
                Height = 30,
                Margin = new Thickness(0, 0, 10, 0),
                Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(79, 70, 229)),
                Foreground = System.Windows.Media.Brushes.White,
                BorderThickness = new Thickness(0),
                Cursor = System.Windows.Input.Cursors.Hand
            };
            
            var cancelButton = new Button
            {
                Content = "Cancel",
                Width = 80,
                Height = 30,
                Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(209, 213, 219)),
                Foreground = System.Windows.Media.Brushes.Black,
                BorderThickness = new Thickness(0),
                Cursor = System.Windows.Input.Cursors.Hand
            };

            okButton.Click += (s, e) =>
            {
                result.EntryDone = true;
                
                // Filing Frequency
                if (showFilingFrequency && cmbFrequency != null)
                {
                    result.FilingFrequency = cmbFrequency.SelectedItem?.ToString() ?? "Monthly";
                }

                // Skip Month (only if visible/applicable)
                if (quarterNo > 0 && cmbSkipMonth != null)
                {
                    // The skip month is recorded only when its panel is visible, so a Monthly
                    // frequency leaves the result's defaults in place.
                    if (skipMonthPanel == null || skipMonthPanel.Visibility == Visibility.Visible)
                    {
                        result.SkipMonthStr = cmbSkipMonth.SelectedItem?.ToString() ?? skipOptions[0];
                        // Stored 1-based: None is 1, Skip Month 1 is 2, Skip Month 2 is 3, Skip
                        // Both is 4.
                        result.SkipMonthPos = cmbSkipMonth.SelectedIndex + 1;
                    }
                }

                // VchSeries
                if (showVchSeriesOption && cmbVchSeries != null)
                {
                    string selectedGroup = cmbVchSeries.SelectedItem?.ToString() ?? "<<-ALL->>";
                    // The ALL entry leaves the group code and name at their defaults.
                    if (selectedGroup != "<<-ALL->>")
                    {
                        try
                        {
                            result.VchSeriesGrpCode = MasterHelper.MasterName2CodeIfExist(selectedGroup, MasterConstants.VCH_SERIES_GRP_MAST); // VchSeriesGroup = 51
                            result.VchSeriesGrpName = selectedGroup;
                        }
                        catch
                        {
                            // If the name lookup throws, the code is set to 0 and the name is left
                            // unset.
                            result.VchSeriesGrpCode = 0;
                        }
                    }
                }

                Close();
                isComplete = true;
            };

            cancelButton.Click += (s, e) =>
            {
                result.EntryDone = false;
                Close();
                isComplete = true;
            };

            buttonPanel.Children.Add(okButton);
            buttonPanel.Children.Add(cancelButton);
            mainPanel.Children.Add(buttonPanel);

            page.Content = mainPanel;
            // The page is built in code and shown through the popup event, so no overlay lookup or
            // dialog window is used here.
            Show(page);

            // Wait for user response
            while (!isComplete)
            {
                System.Windows.Threading.Dispatcher.CurrentDispatcher.Invoke(
                    System.Windows.Threading.DispatcherPriority.Background,
                    new Action(() => { }));
            }

            return result;
        }

        /// <summary>
        /// Shows a password input dialog and returns the entered password.
        /// Returns empty string if user cancels.
        /// </summary>
        public string ShowPasswordInputSync(string title, string message)
        {
            return TryGetPasswordSync(title, message, out var password) ? password : "";
        }

        public bool TryGetPasswordSync(string title, string message, out string password)
        {
            // If called from background thread, marshal to UI thread
            if (!Application.Current.Dispatcher.CheckAccess())
            {
                string outPwd = "";
                var result = Application.Current.Dispatcher.Invoke(() => TryGetPasswordSync(title, message, out outPwd));
                password = outPwd;
                return result;
            }

            string enteredPassword = "";
            bool wasConfirmed = false;
            bool isComplete = false;

            var popup = new Views.FrmPasswordInput(title, message);
            popup.DisableNavigationOnClose = true; // Disable navigation for FrmPasswordInput popup

            // Subscribed before either show path so the result and completion flag are recorded
            // whichever way the prompt opens; on cancel the password is reset to an empty string.
            popup.RequestClose += (sender, confirmed) =>
            {
                if (confirmed)
                {
                    enteredPassword = popup.EnteredPassword;
                }
                else
                {
                    enteredPassword = "";
                }
                wasConfirmed = confirmed;
                isComplete = true;
                // Close() raises PopupCloseRequested even when the overlay or dialog path was
                // used.
                Close();
            };

            var callingWindow = GetTopmostWindow();
            if (callingWindow != null && TryShowPasswordInPopupOverlay(callingWindow, popup))
            {
                // Successfully showed in popup overlay
                // Wait for user response
                while (!isComplete)
                {
                    System.Windows.Threading.Dispatcher.CurrentDispatcher.Invoke(
                        System.Windows.Threading.DispatcherPriority.Background,
                        new Action(() => { }));
                }

                password = enteredPassword;
                return wasConfirmed;
            }

            if (callingWindow != null && callingWindow != Application.Current.MainWindow)
            {
                var dialogWindow = new Window
                {
                    Content = popup,
                    Width = 520,
                    MinHeight = 220,
                    SizeToContent = SizeToContent.Height,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner,
                    Owner = callingWindow,
                    ResizeMode = ResizeMode.NoResize,
                    ShowInTaskbar = false,
                    WindowStyle = WindowStyle.None,
                    AllowsTransparency = true,
                    Background = System.Windows.Media.Brushes.Transparent
                };

                // This second handler runs after the one above, so the result is already stored
                // when the dialog window closes and ShowDialog returns.
                popup.RequestClose += (s, confirmed) => dialogWindow.Close();
                dialogWindow.ShowDialog();

                password = enteredPassword;
                return wasConfirmed;
            }

            Show(popup);

            // Wait for user response
            while (!isComplete)
            {
                System.Windows.Threading.Dispatcher.CurrentDispatcher.Invoke(
                    System.Windows.Threading.DispatcherPriority.Background,
                    new Action(() => { }));
            }

            password = enteredPassword;
            return wasConfirmed;
        }

        /// <summary>
        /// Same reflection lookup as TryShowInPopupOverlay, but without a completion callback
        /// because the caller's own RequestClose handler records the result.
        /// </summary>
        private bool TryShowPasswordInPopupOverlay(Window window, Views.FrmPasswordInput popup)
        {
            // Reflection or overlay failures are swallowed and reported as false so the caller
            // falls back to a dialog window or the popup event.
            try
            {
                var page = window.Content as Page;
                if (page != null)
                {
                    var viewModel = page.GetType().GetProperty("ViewModel")?.GetValue(page) ?? page.DataContext;
                    if (viewModel == null) return false;

                    var vmType = viewModel.GetType();
                    var openPopupMethod = vmType.GetMethod("OpenPopup", new Type[] { typeof(Page) }) ??
                                          vmType.GetMethod("OpenPopup", new Type[] { typeof(object) });
                    var closePopupMethod = vmType.GetMethod("ClosePopup", Type.EmptyTypes);

                    if (openPopupMethod != null && closePopupMethod != null)
                    {
                        EnsureWindowOnTop(window);
                        Controls.TopBarMenuItem.CloseAllOpenMenus();

                        // This handler is added after the one in TryGetPasswordSync, so the result
                        // is recorded before the overlay closes; the overlay close is attached
                        // here because this method knows the host view model.
                        popup.RequestClose += (s, confirmed) =>
                        {
                            closePopupMethod.Invoke(viewModel, null);
                        };

                        openPopupMethod.Invoke(viewModel, new object[] { popup });
                        return true;
                    }
                }
            }
            catch { }

            return false;
        }

        /// <summary>
        /// Maps a 4-option dialog result to its button index (0 = none).
        /// </summary>
        internal static int ToInt(Presentation.ViewModels.DialogResult3 result)
        {
            // Quaternary maps to 4, which the three-option mappings elsewhere would read as 0.
            switch (result)
            {
                case Presentation.ViewModels.DialogResult3.Quaternary:
                    return 4;
                case Presentation.ViewModels.DialogResult3.Tertiary:
                    return 3;
                case Presentation.ViewModels.DialogResult3.Secondary:
                    return 2;
                case Presentation.ViewModels.DialogResult3.Primary:
                    return 1;
            }
            return 0;
        }
    }
}
