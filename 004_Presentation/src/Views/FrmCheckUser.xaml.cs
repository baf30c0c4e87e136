/*
 * Hosts a user check (login) page whose view model is built from either a list of profile DTOs or
 * a list of profile entities and bound as the data context. The view model's close and
 * login-success events are raised again as the page's own events. F2 runs the login command and
 * Escape closes the page. The username box validates through the view model and reports failures
 * in a warning popup. Field validation is switched off around closing and popups through the
 * navigation service flag, and switched back on at ContextIdle priority.
 */
using Presentation.Controls;
using Presentation.Services;
using Presentation.ViewModels;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Domain.Entities;
using Controller.Authorization.UserDTOs;

namespace Presentation.Views
{
    public partial class FrmCheckUser : Page
    {
        public event EventHandler<LoginSuccessEventArgs> LoginSuccessful;
        public event EventHandler RequestClose;

        public FrmCheckUserViewModel ViewModel => vm;
        private FrmCheckUserViewModel vm;
        private bool _oldCompSync;

        /// <summary>
        /// The cast selects the DTO constructor, since a bare null would match both list overloads,
        /// so the view model receives a null list.
        /// </summary>
        public FrmCheckUser() : this((List<UserProfileDTO>)null) { }

        public FrmCheckUser(List<UserProfileDTO> userList, bool oldCompSync = false)
        {
            // Only this constructor sets the flag, so pages built from entities keep it false and
            // their success events carry false.
            _oldCompSync = oldCompSync;
            InitializeComponent();
            ThemeManager.Attach(this);
            vm = new FrmCheckUserViewModel(userList);
            DataContext = vm;

            vm.RequestClose += OnRequestClose;
            vm.LoginSuccessful += OnLoginSuccessful;

            initializeControls();

            PreviewKeyDown += Page_PreviewKeyDown;
            Loaded += (s, e) =>
            {
                TxtUserName.Focus();
            };
            Unloaded += (s, e) =>
            {
                // Tells the view model that the page has left the visual tree, however it was
                // closed.
                vm.notifyClosed();
            };
        }

        public FrmCheckUser(List<UserProfileEntity> userProfileEntities, bool deleteCompanyMode = false)
        {
            InitializeComponent();
            ThemeManager.Attach(this);
            vm = new FrmCheckUserViewModel(userProfileEntities, deleteCompanyMode);
            DataContext = vm;

            vm.RequestClose += OnRequestClose;
            vm.LoginSuccessful += OnLoginSuccessful;

            initializeControls();

            PreviewKeyDown += Page_PreviewKeyDown;
            Loaded += (s, e) =>
            {
                TxtUserName.Focus();
            };
            Unloaded += (s, e) =>
            {
                vm.notifyClosed();
            };
        }

        private void OnLoginSuccessful(object sender, EventArgs e)
        {
            // Raised with this page as sender, so subscribers see the page rather than the view
            // model.
            LoginSuccessful?.Invoke(this, new LoginSuccessEventArgs(_oldCompSync));
        }

        private void OnRequestClose(object sender, EventArgs e)
        {
            RequestClose?.Invoke(this, EventArgs.Empty);
        }

        private void Page_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.F2)
            {
                // Login runs only when the command exists and allows it, but F2 is marked handled
                // either way so it goes no further.
                if (vm.LoginCommand?.CanExecute(null) == true) vm.LoginCommand.Execute(null);
                e.Handled = true;
            }
            else if (e.Key == Key.Escape)
            {
                // Validation is suppressed before the close request, so focus leaving the fields
                // during teardown does not trigger validation popups. It is re-enabled only when
                // the dispatcher reaches ContextIdle, after pending input and layout work.
                Presentation.Services.NavigationService.Instance.SuppressFieldValidation = true;
                Dispatcher.BeginInvoke(new Action(() => Presentation.Services.NavigationService.Instance.SuppressFieldValidation = false), DispatcherPriority.ContextIdle);
                RequestClose?.Invoke(this, EventArgs.Empty);
                e.Handled = true;
            }
        }

        private void ShowValidationPopup(string message)
        {
            // Suppression lasts while the warning is shown and is lifted from the popup's close
            // callback, again deferred to ContextIdle.
            Presentation.Services.NavigationService.Instance.SuppressFieldValidation = true;
            PopupService.Instance.ShowWarning("Login Failed", message, () =>
            {
                Dispatcher.BeginInvoke(new Action(() => Presentation.Services.NavigationService.Instance.SuppressFieldValidation = false), DispatcherPriority.ContextIdle);
            });
        }

        private void initializeControls()
        {
            // Setup password focus request
            vm.RequestPasswordFocus += (s, e) => TxtPassword.Focus();

            TxtUserName.BoxType = QuaraNex.QuaraNexBoxTypes.BLACKBOX;
            TxtUserName.MaxChar = 100;
            TxtUserName.ValidateEntry += (s, e) => {
                // On failure the entry is rejected and the view model's message is shown, while a
                // valid name leaves e untouched.
                if (!vm.validateUserName(out string msg))
                {
                    e.IsValid = false;
                    ShowValidationPopup(msg);
                }
            };

            TxtPassword.BoxType = QuaraNex.QuaraNexBoxTypes.BLACKBOX;
            TxtPassword.MaxChar = 100;
            TxtPassword.IsPassword = true;
        }
    }
}
