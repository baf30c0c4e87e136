/*
 * Shows a busy page while the session unlocks or switches user, cycling a status caption every two
 * seconds while the view model reports work. The view model drives the caption through three
 * events: StartSavingRequested resets to the first caption and starts the timer,
 * CompleteSavingRequested stops it and shows the first caption again, and UpdateSavingCaption
 * stops cycling and shows the text it passes.
 */
using Presentation.Services;
using Presentation.ViewModels;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Presentation.Views
{
    /// <summary>
    /// Interaction logic for frmLockBusy.xaml
    /// </summary>
    public partial class frmLockBusy : Page
    {
        private System.Windows.Threading.DispatcherTimer _captionTimer;
        private int _captionIndex;
        private string[] _captions;

        public frmLockBusy(bool switchUser = false)
        {
            InitializeComponent();
            Presentation.Services.ThemeManager.Attach(this);

            var vm = new Presentation.ViewModels.frmLockBusyViewModel(switchUser);
            this.DataContext = vm;

            // Shared caption set for both saving and loading states
            _captions = switchUser
                ? new[] { "Switching User...", "Authenticating...", "Loading permissions...", "Configuring session...", "Almost there..." }
                : new[] { "Unlocking...", "Verifying credentials...", "Restoring session...", "Almost there..." };

            _captionTimer = new System.Windows.Threading.DispatcherTimer
            {
                Interval = TimeSpan.FromSeconds(2)
            };
            _captionTimer.Tick += (s, e) =>
            {
                // Wraps with modulo, so with the four unlock captions index 3 returns to 0 and the
                // list repeats until the timer stops.
                _captionIndex = (_captionIndex + 1) % _captions.Length;
                SavingCaption.Text = _captions[_captionIndex];
            };

            vm.StartSavingRequested += () =>
            {
                _captionIndex = 0;
                SavingCaption.Text = _captions[0];
                _captionTimer.Start();
            };

            vm.CompleteSavingRequested += () =>
            {
                _captionTimer.Stop();
                SavingCaption.Text = _captions[0];
            };

            vm.UpdateSavingCaption += caption =>
            {
                // Stopping first keeps the next tick from overwriting the caption just passed in.
                _captionTimer.Stop();
                SavingCaption.Text = caption;
            };

            // The password box is masked as on the login page (FrmCheckUser).
            TxtPassword.MaxChar = 100;
            TxtPassword.IsPassword = true;

            this.Loaded += (s, e) => TxtUserName.Focus();
        }
    }
}
