/*
 * A two-button message page: the view model holds the title, message, button texts, commands and
 * the final Result, and this code-behind adds keyboard handling, initial focus, an optional "don't
 * show again" check box and navigation back on close. Either constructor builds the view model,
 * sets it as DataContext and subscribes to its RequestClose before the page loads. When the view
 * model raises RequestClose, the page goes back in its NavigationService, unless
 * DisableNavigationOnClose is set, in which case the host removes the page itself and reads
 * Result.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Presentation.ViewModels;

namespace Presentation.Views
{
    public partial class Frm2Option : Page
    {
        /// <summary>
        /// Created once in the constructor and never replaced, so Result and both click handlers
        /// always act on the view model that is bound as DataContext.
        /// </summary>
        private Frm2OptionViewModel vm;

        /// <summary>
        /// When true, RequestClose does not navigate, and the host must close the page itself.
        /// </summary>
        public bool DisableNavigationOnClose { get; set; } = false;

        /// <summary>
        /// Uses the view model's default type, title, message and button texts.
        /// </summary>
        public Frm2Option()
        {
            InitializeComponent();
            Presentation.Services.ThemeManager.Attach(this);

            vm = new Frm2OptionViewModel();
            DataContext = vm;
            vm.RequestClose += ViewModel_RequestClose;

            this.Loaded += Frm2Option_Loaded;
            this.PreviewKeyDown += Frm2Option_PreviewKeyDown;
        }

        public Frm2Option(
            MessageBoxType messageType,
            string title,
            string message,
            string primaryButtonText = "OK",
            string secondaryButtonText = "Cancel")
        {
            InitializeComponent();
            Presentation.Services.ThemeManager.Attach(this);

            vm = new Frm2OptionViewModel(messageType, title, message, primaryButtonText, secondaryButtonText);
            DataContext = vm;
            vm.RequestClose += ViewModel_RequestClose;

            this.Loaded += Frm2Option_Loaded;
            this.PreviewKeyDown += Frm2Option_PreviewKeyDown;
        }

        /// <summary>Default button to focus on load: the second button when true, otherwise the primary one.</summary>
        public bool DefaultToSecondary { get; set; } = false;

        /// <summary>
        /// DefaultToSecondary is read only when the queued callback runs, so set it before the page
        /// loads.
        /// </summary>
        private void Frm2Option_Loaded(object sender, RoutedEventArgs e)
        {
            // Focus the default button after layout so Enter/Esc work immediately.
            Dispatcher.BeginInvoke(DispatcherPriority.Input, new Action(() =>
                (DefaultToSecondary ? SecondaryButton : PrimaryButton).Focus()));
        }

        /// <summary>
        /// Both keys are marked handled so Escape or F2 does not also reach the host window or
        /// other controls.
        /// </summary>
        private void Frm2Option_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                vm.CloseCommand?.Execute(null);
                e.Handled = true;
            }
            else if (e.Key == Key.F2)
            {
                vm.PrimaryCommand?.Execute(null);
                e.Handled = true;
            }
        }

        /// <summary>
        /// The result argument is not used here; callers read the Result property instead. With no
        /// journal entry to go back to, nothing happens.
        /// </summary>
        private void ViewModel_RequestClose(object sender, DialogResult result)
        {
            if (DisableNavigationOnClose) return;
            if (NavigationService != null && NavigationService.CanGoBack)
                NavigationService.GoBack();
        }

        /// <summary>
        /// The check box's visibility is the only storage, so a Hidden state also reads as false.
        /// </summary>
        public bool ShowDontShowAgain
        {
            get => DontShowAgainCheck.Visibility == Visibility.Visible;
            set => DontShowAgainCheck.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// IsChecked is nullable, so an indeterminate (null) state counts as not checked.
        /// </summary>
        public bool DontShowAgain => DontShowAgainCheck.IsChecked == true;

        /// <summary>
        /// Runs only when the command exists and CanExecute allows it.
        /// </summary>
        private void PrimaryButton_Click(object sender, RoutedEventArgs e)
        {
            if (vm.PrimaryCommand != null && vm.PrimaryCommand.CanExecute(null))
            {
                vm.PrimaryCommand.Execute(null);
            }
        }

        private void SecondaryButton_Click(object sender, RoutedEventArgs e)
        {
            if (vm.SecondaryCommand != null && vm.SecondaryCommand.CanExecute(null))
            {
                vm.SecondaryCommand.Execute(null);
            }
        }

        public DialogResult Result => vm.Result;
    }
}
