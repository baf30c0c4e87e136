/*
 * Code-behind for a page that offers three choices. The view model holds the texts, the commands
 * and the result. Button clicks and the F2 key first pass an optional reporting-restriction check,
 * then run the matching view-model command. Escape runs the close command directly. When the view
 * model raises RequestClose, the page navigates back unless the caller disabled that. Callers set
 * CheckRepMastControl and DefaultButton before the page loads, because DefaultButton is read on
 * load and CheckRepMastControl on each click.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Presentation.ViewModels;
using Presentation.Services;
using Controller.Services;
using Controller.Helpers;

namespace Presentation.Views
{
    // ──────────────────────────────────────────────────────────────
    // Frm3Option – Code-Behind (Theme-Adaptive)
    // ──────────────────────────────────────────────────────────────
    public partial class Frm3Option : Page
    {
        /// <summary>
        /// Created in each constructor and also set as the DataContext, so the bindings and the
        /// click handlers share the same commands and result.
        /// </summary>
        private Frm3OptionViewModel vm;

        /// <summary>
        /// When true, RequestClose leaves navigation to the caller instead of going back in the
        /// hosting frame's journal.
        /// </summary>
        public bool DisableNavigationOnClose { get; set; } = false;
        /// <summary>
        /// Set true by caller when the dialog hosts some reporting option.
        /// In that case, when user restriction is ACCOUNT, only the ONE action is allowed.
        /// </summary>
        public bool CheckRepMastControl { get; set; } = false;
        /// <summary>
        /// 1 = primary, 2 = secondary, 3 = tertiary.
        /// </summary>
        public int DefaultButton { get; set; } = 1;

        public Frm3Option()
        {
            InitializeComponent();
            ThemeManager.Attach(this);
            vm = new Frm3OptionViewModel();
            this.DataContext = vm;
            vm.RequestClose += ViewModel_RequestClose;

            this.Loaded += Frm3Option_Loaded;
            this.PreviewKeyDown += Frm3Option_PreviewKeyDown;
        }

        public Frm3Option(MessageBoxType messageType, string title, string message,
            string primaryButtonText = "OK",
            string secondaryButtonText = "Details",
            string tertiaryButtonText = "Cancel")
        {
            InitializeComponent();
            ThemeManager.Attach(this);
            vm = new Frm3OptionViewModel(messageType, title, message, primaryButtonText,
                secondaryButtonText, tertiaryButtonText);
            this.DataContext = vm;
            vm.RequestClose += ViewModel_RequestClose;

            this.Loaded += Frm3Option_Loaded;
            this.PreviewKeyDown += Frm3Option_PreviewKeyDown;
        }

        private void Frm3Option_Loaded(object sender, RoutedEventArgs e)
        {
            // Focus is queued at Input priority so it is applied after the page finishes loading.
            // Any DefaultButton other than 2 or 3 (for example 0 or 5) falls back to the primary
            // button.
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Input, new System.Action(() =>
            {
                var targetButton = DefaultButton == 3 ? TertiaryButton :
                                   DefaultButton == 2 ? SecondaryButton : PrimaryButton;
                targetButton.Focus();
                Keyboard.Focus(targetButton);
            }));
        }

        private void Frm3Option_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                // Escape does not call CheckForMastControlRep, so the reporting restriction never
                // blocks cancelling.
                vm.CloseCommand?.Execute(null);
                e.Handled = true;
            }
            else if (e.Key == Key.F2)
            {
                // F2 = Accept/Confirm — same action as primary button
                PrimaryButton_Click(PrimaryButton, e);
                e.Handled = true;
            }
        }

        private void ViewModel_RequestClose(object sender, DialogResult3 result)
        {
            if (DisableNavigationOnClose) return;

            // The page goes back only when it is hosted in a frame that has history; otherwise
            // this handler does nothing.
            if (NavigationService != null && NavigationService.CanGoBack)
                NavigationService.GoBack();
        }

        private void PrimaryButton_Click(object sender, RoutedEventArgs e)
        {
            // A refused caption returns here, so the primary command is not run.
            if (!CheckForMastControlRep(vm.PrimaryButtonText)) return;
            if (vm.PrimaryCommand != null && vm.PrimaryCommand.CanExecute(null))
                vm.PrimaryCommand.Execute(null);
        }

        private void SecondaryButton_Click(object sender, RoutedEventArgs e)
        {
            if (!CheckForMastControlRep(vm.SecondaryButtonText)) return;
            if (vm.SecondaryCommand != null && vm.SecondaryCommand.CanExecute(null))
                vm.SecondaryCommand.Execute(null);
        }

        private void QuaternaryButton_Click(object sender, RoutedEventArgs e)
        {
            // Unlike the other three buttons, this one runs its command without the
            // reporting-restriction check.
            if (vm.QuaternaryCommand != null && vm.QuaternaryCommand.CanExecute(null))
                vm.QuaternaryCommand.Execute(null);
        }

        private void TertiaryButton_Click(object sender, RoutedEventArgs e)
        {
            if (!CheckForMastControlRep(vm.TertiaryButtonText)) return;
            if (vm.TertiaryCommand != null && vm.TertiaryCommand.CanExecute(null))
                vm.TertiaryCommand.Execute(null);
        }

        /// <summary>
        /// Decides from the button caption whether the option may run. If CheckRepMastControl is
        /// off, or no reporting restriction applies, everything passes. Under an account
        /// restriction, only captions containing ONE pass. Otherwise, a caption passes if it has
        /// GROUP without ALL, or contains SELECTED or ONE. Example: 'All Groups' becomes 'ALL
        /// GROUPS', which contains both GROUP and ALL, so it is refused and an error popup is
        /// shown.
        /// </summary>
        private bool CheckForMastControlRep(string caption)
        {
            if (!CheckRepMastControl) return true;

            OtherServices oService = new OtherServices();
            if (!oService.RestrictionApplicableForReporting()) return true;

            // A null caption becomes empty, and upper-casing makes the match case-insensitive, so
            // 'Selected' and 'SELECTED' behave alike.
            string text = (caption ?? "").ToUpperInvariant();
            bool blnAllow;

            if (oService.RestrictionApplicableOnAccountForReporting())
            {
                blnAllow = text.Contains("ONE");
            }
            else
            {
                blnAllow = (text.Contains("GROUP") && !text.Contains("ALL")) ||
                            text.Contains("SELECTED") || text.Contains("ONE");
            }

            if (!blnAllow)
            {
                PopupService.Instance.ShowError("Can't View Report !",
                    "Your reporting is restricted to an Account/Group only. So you can not use this option.");
            }
            return blnAllow;
        }

        /// <summary>
        /// Forwards the view model's result, so callers do not need to reach into the view model.
        /// </summary>
        public DialogResult3 Result => vm.Result;
    }
}
