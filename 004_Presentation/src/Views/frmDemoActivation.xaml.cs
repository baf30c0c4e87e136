/*
 * Sets up the demo/activation page by giving its view model the two optional callbacks, moving
 * focus to the mobile field after loading and letting only digits be typed into the pin code.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Presentation.ViewModels;
using Controller.Constants;

namespace Presentation.Views
{
    /// <summary>
    /// Demo / Activation page: Mobile + Pin Code to activate the trial,
    /// or an Activation Key to activate the licence.
    /// </summary>
    public partial class frmDemoActivation : Page
    {
        public frmDemoActivation(Action onActivateLicense = null, Action onActivateTrial = null)
        {
            InitializeComponent();

            DataContext = new frmDemoActivationViewModel(onActivateLicense, onActivateTrial);

            Loaded += (s, e) =>
            {
                // Focus is queued at Input priority instead of being set directly, so it runs
                // after the Loaded handler has returned.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    TxtMobile.Focus();
                }), System.Windows.Threading.DispatcherPriority.Input);
            };
        }

        private void TxtPinCode_MyPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Only the first character of the typed text is tested; marking the event handled
            // discards that input before it reaches the box.
            if (!char.IsDigit(e.Text[0]))
            {
                e.Handled = true;
            }
        }
    }
}
