/*
 * Code-behind for a form that records whether an item is rejected and the reason. It can run as a
 * navigated page or, after SetPopupMode, as an embedded popup. Each constructor builds a view
 * model, makes it the DataContext and calls wireUp. When the view model asks to close, a popup
 * raises RequestClose with the entry result, and a page navigates back. Keyboard shortcuts and the
 * close button are routed to the view model's Save and Quit commands.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Presentation.Services;
using Presentation.ViewModels;

namespace Presentation.Views
{
    public partial class FrmRejectEntry
    {
        FrmRejectEntryViewModel vm;
        /// <summary>
        /// Set only by SetPopupMode, and it decides which close path is taken, so it must be set
        /// before the form can close.
        /// </summary>
        private bool _isPopupMode = false;

        /// <summary>
        /// Hides the top bar and clears the background so a host can overlay the form, and switches
        /// closing from navigation to the RequestClose event.
        /// </summary>
        public void SetPopupMode()
        {
            _isPopupMode = true;
            TopBarRow.Visibility = Visibility.Collapsed;
            Background = Brushes.Transparent;
        }

        /// <summary>
        /// The argument is the view model's EntryDone when it closes itself, and always false when
        /// the close button is used.
        /// </summary>
        public event EventHandler<bool> RequestClose;

        /// <summary>
        /// These pass-through properties give false or null when there is no view model, so a host
        /// can read them without checking.
        /// </summary>
        public bool EntryDone => vm != null && vm.EntryDone;
        public bool Reject => vm != null && vm.Reject;
        public string RejectionReason => vm?.RejectionReason;
        public string Heading
        {
            get => vm?.Heading;
            set { if (vm != null) vm.Heading = value; }
        }

        public FrmRejectEntry()
        {
            InitializeComponent();
            vm = new FrmRejectEntryViewModel();
            DataContext = vm;
            wireUp();
        }

        public FrmRejectEntry(string heading, int choice = 1, int rejectionType = 0, bool reject = false, string rejectionReason = "")
        {
            InitializeComponent();
            vm = new FrmRejectEntryViewModel(heading, choice, rejectionType, reject, rejectionReason);
            DataContext = vm;
            wireUp();
        }

        public FrmRejectEntry(int type, long code, int choice = 1, bool reject = false, string rejectionReason = "")
        {
            InitializeComponent();
            vm = new FrmRejectEntryViewModel(type, code, choice, reject, rejectionReason);
            DataContext = vm;
            wireUp();
        }

        /// <summary>
        /// Runs after vm is assigned in every constructor, because it subscribes to
        /// vm.CloseRequested.
        /// </summary>
        void wireUp()
        {
            ThemeManager.Attach(this);
            vm.CloseRequested += (s, e) =>
            {
                if (_isPopupMode) RequestClose?.Invoke(this, vm.EntryDone);
                else Presentation.Services.NavigationService.Instance.GoBack();
            };
            PreviewKeyDown += frmRejectEntry_PreviewKeyDown;
            Loaded += frmRejectEntry_Loaded;
            initializeControls();
        }

        void initializeControls()
        {
            TxtRejectionReason.BoxType = Presentation.Controls.QuaraNex.InputBoxType.Text;
            // The reason is limited to 40 characters, and the tab order runs toggle, reason, then
            // save.
            TxtRejectionReason.MaxChar = 40;
            TglReject.TabIndex = 0;
            TxtRejectionReason.TabIndex = 1;
            BtnSave.TabIndex = 2;
        }

        private void frmRejectEntry_Loaded(object sender, RoutedEventArgs e)
        {
            // Background priority delays the focus call until layout and loading finish, so it is
            // not overridden by default focus.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                TglReject.Focus();
                System.Windows.Input.Keyboard.Focus(TglReject);
            }), DispatcherPriority.Background);
        }

        private void frmRejectEntry_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // F2 saves only without modifiers, and is marked handled even when saving is not
            // allowed so no other control sees it.
            if (e.Key == Key.F2 && Keyboard.Modifiers == ModifierKeys.None)
            {
                if (vm?.SaveCommand != null && vm.SaveCommand.CanExecute(null))
                    vm.SaveCommand.Execute(null);
                e.Handled = true;
                return;
            }

            if (e.Key == Key.Escape)
            {
                if (vm?.QuitCommand != null && vm.QuitCommand.CanExecute(null))
                    vm.QuitCommand.Execute(null);
                e.Handled = true;
            }
        }

        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            // In popup mode closing skips QuitCommand entirely and reports false to the host.
            if (_isPopupMode) RequestClose?.Invoke(this, false);
            else if (vm?.QuitCommand != null && vm.QuitCommand.CanExecute(null))
                vm.QuitCommand.Execute(null);
        }

        private void TglReject_Toggled(object sender, RoutedEventArgs e)
        {
            // Gives focus back to the toggle after it changes, deferred like the Loaded handler.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                TglReject.Focus();
                System.Windows.Input.Keyboard.Focus(TglReject);
            }), DispatcherPriority.Background);
        }

        private void LblReject_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            TglReject.Focus();
        }

        private void LblRejectionReason_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            TxtRejectionReason.Focus();
        }
    }
}
