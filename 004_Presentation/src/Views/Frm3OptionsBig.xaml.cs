/*
 * Code-behind for a larger page that offers three choices. It builds its view model, binds it as
 * the DataContext, and forwards each button click to the matching view-model command when that
 * command exists and can execute. It has no keyboard shortcuts and no reporting check. It focuses
 * the primary button directly on Loaded, without queuing. When the view model requests close, the
 * page goes back in its frame's journal unless DisableNavigationOnClose is set.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Presentation.ViewModels;
using Presentation.Services;

namespace Presentation.Views
{
    // ──────────────────────────────────────────────────────────────
    // Frm3OptionsBig – Code-Behind (Theme-Adaptive)
    // ──────────────────────────────────────────────────────────────
    public partial class Frm3OptionsBig : Page
    {
        private Frm3OptionsBigViewModel vm;

        public bool DisableNavigationOnClose { get; set; } = false;

        public Frm3OptionsBig()
        {
            InitializeComponent();
            ThemeManager.Attach(this);
            vm = new Frm3OptionsBigViewModel();
            this.DataContext = vm;
            vm.RequestClose += ViewModel_RequestClose;

            this.Loaded += Frm3OptionsBig_Loaded;
        }

        public Frm3OptionsBig(MessageBoxType messageType, string title, string message,
            string primaryButtonText = "OK",
            string secondaryButtonText = "Details",
            string tertiaryButtonText = "Cancel")
        {
            InitializeComponent();
            ThemeManager.Attach(this);
            vm = new Frm3OptionsBigViewModel(messageType, title, message,
                primaryButtonText, secondaryButtonText, tertiaryButtonText);
            this.DataContext = vm;
            vm.RequestClose += ViewModel_RequestClose;

            this.Loaded += Frm3OptionsBig_Loaded;
        }

        private void Frm3OptionsBig_Loaded(object sender, RoutedEventArgs e)
        {
            // Focus is set immediately rather than queued, and there is no setting to choose
            // another default button.
            PrimaryButton.Focus();
            Keyboard.Focus(PrimaryButton);
        }

        private void ViewModel_RequestClose(object sender, DialogResult3 result)
        {
            if (DisableNavigationOnClose) return;

            // If there is no hosting frame or no back history, this handler does nothing.
            if (NavigationService != null && NavigationService.CanGoBack)
                NavigationService.GoBack();
        }

        private void PrimaryButton_Click(object sender, RoutedEventArgs e)
        {
            if (vm.PrimaryCommand != null && vm.PrimaryCommand.CanExecute(null))
                vm.PrimaryCommand.Execute(null);
        }

        private void SecondaryButton_Click(object sender, RoutedEventArgs e)
        {
            if (vm.SecondaryCommand != null && vm.SecondaryCommand.CanExecute(null))
                vm.SecondaryCommand.Execute(null);
        }

        private void TertiaryButton_Click(object sender, RoutedEventArgs e)
        {
            if (vm.TertiaryCommand != null && vm.TertiaryCommand.CanExecute(null))
                vm.TertiaryCommand.Execute(null);
        }

        /// <summary>
        /// Exposes the view model's outcome to the caller.
        /// </summary>
        public DialogResult3 Result => vm.Result;
    }
}
