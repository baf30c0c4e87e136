/*
 * Hosts a password-change form whose state and commands live in a view model, and reports the
 * outcome to callers through EntryDone and GetNewPwd, which fall back to false and an empty string
 * when no view model is present. The constructor builds the visuals, attaches theming, creates and
 * binds the view model, subscribes to its close and focus requests, and then sets up the four
 * input boxes. A close request sends the application's navigation service back one page. Escape
 * and F2 are routed to the view model's quit and save commands.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Presentation.Controls;
using Presentation.ViewModels;
using Presentation.Services;

namespace Presentation.Views
{
    public partial class ChangePassBDEP : Page
    {
        /// <summary>
        /// Created once in the constructor and never replaced; every handler and both public
        /// properties read through this one instance.
        /// </summary>
        private ChangePassBDEPViewModel _viewModel;

        /// <summary>Gets whether entry was confirmed (OK was clicked)</summary>
        public bool EntryDone => _viewModel?.EntryDone ?? false;

        /// <summary>Gets the new password that was entered</summary>
        public string GetNewPwd => _viewModel?.NewPassword ?? "";

        public ChangePassBDEP()
        {
            InitializeComponent();
            Services.ThemeManager.Attach(this);

            // Create ViewModel
            _viewModel = new ChangePassBDEPViewModel(null);
            // The view model has to exist before wireEvents runs, because that method subscribes
            // to its events.
            DataContext = _viewModel;

            wireEvents();
            // Runs after InitializeComponent because it sets properties on the named boxes that
            // InitializeComponent creates.
            initializeControls();
        }

        // ── EVENT WIRING ────────────────────────────────────────────────────────────

        private void wireEvents()
        {
            // Page events
            Loaded += page_Loaded;

            // Keyboard shortcuts
            PreviewKeyDown += page_PreviewKeyDown;

            // ViewModel events
            _viewModel.RequestClose += (s, e) =>
            {
                Services.NavigationService.Instance.GoBack();
            };

            _viewModel.FocusRequested += (s, fieldName) =>
            {
                // The focus change is queued on the dispatcher at Input priority rather than made
                // inside the event, so it happens after the code that raised the request has
                // returned.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    // Any name other than these four is ignored, and the null-conditional calls
                    // skip a box that is not there.
                    switch (fieldName)
                    {
                        case "BDEPID":
                            TxtBDEPID?.Focus();
                            break;
                        case "OldPassword":
                            TxtOldPassword?.Focus();
                            break;
                        case "NewPassword":
                            TxtNewPassword?.Focus();
                            break;
                        case "RecheckPassword":
                            TxtRecheckPassword?.Focus();
                            break;
                    }
                }), System.Windows.Threading.DispatcherPriority.Input);
            };
        }

        // ── INITIALIZATION ───────────────────────────────────────────────────────────

        private void page_Loaded(object sender, RoutedEventArgs e)
        {
            // Set initial focus to OldPassword field
            TxtOldPassword?.Focus();
        }

        private void initializeControls()
        {
            // Field 1: BDEP ID (disabled alpha)
            TxtBDEPID.BoxType = Controls.QuaraNex.NumType.Alpha;
            // The ID box is display-only, so only the three password boxes accept typing.
            TxtBDEPID.IsEnabled = false;

            // Field 2: Old Password - ALPHA, MaxChar=20
            TxtOldPassword.BoxType = Controls.QuaraNex.NumType.Alpha;
            // Each password box gets a 20-character limit and '*' masking; the new and recheck
            // boxes below repeat the same three settings.
            TxtOldPassword.MaxChar = 20;
            TxtOldPassword.PasswordChar = '*';

            // Field 3: New Password - ALPHA, MaxChar=20
            TxtNewPassword.BoxType = Controls.QuaraNex.NumType.Alpha;
            TxtNewPassword.MaxChar = 20;
            TxtNewPassword.PasswordChar = '*';

            // Field 4: Recheck Password - ALPHA, MaxChar=20
            TxtRecheckPassword.BoxType = Controls.QuaraNex.NumType.Alpha;
            TxtRecheckPassword.MaxChar = 20;
            TxtRecheckPassword.PasswordChar = '*';
        }

        // ── KEYBOARD HANDLING ─────────────────────────────────────────────────────

        private void page_PreviewKeyDown(object sender, KeyEventArgs e)
        {
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);

            switch (e.Key)
            {
                case Key.Escape:
                    // Escape = Cancel/Quit (same as Quit button)
                    if (_viewModel.QuitCommand?.CanExecute(null) == true)
                    {
                        _viewModel.QuitCommand.Execute(null);
                    }
                    // Escape is marked handled even when the quit command cannot run, so the key
                    // never travels on to other handlers.
                    e.Handled = true;
                    break;

                case Key.F2:
                    // F2 = Save/OK (same as Save button)
                    if (_viewModel.SaveCommand?.CanExecute(null) == true)
                    {
                        _viewModel.SaveCommand.Execute(null);
                        // F2 is marked handled only when save actually ran; if the command is
                        // missing or cannot execute, the key keeps routing to other elements.
                        e.Handled = true;
                    }
                    break;
            }
        }
    }
}
