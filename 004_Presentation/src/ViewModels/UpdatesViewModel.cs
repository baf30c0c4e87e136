/*
 * Holds fixed version texts for the desktop release and the mobile app, plus six commands whose
 * actions each only show a message box naming the button pressed. All values are set when the
 * object is constructed, and no command here loads, marks or downloads anything.
 */
using System;

namespace Presentation.ViewModels
{
    public class UpdatesViewModel
    {
        /// <summary>
        /// Starting display texts; the setters let callers replace them, but the class raises no
        /// change notification, so a view already bound to them won't refresh.
        /// </summary>
        public string CurrentVersionText { get; set; } = "Busy 21 Rel 13.6";
        public string CurrentVersionStatus { get; set; } = "Downloaded";
        public string LatestVersionText { get; set; } = "Busy 21 Rel 13.7";
        public string MobileAppVersion { get; set; } = "Version 2.5.0";

        public System.Windows.Input.ICommand MarkDownloadedCommand { get; }
        public System.Windows.Input.ICommand WhatIsNewCommand { get; }
        public System.Windows.Input.ICommand DownloadLatestCommand { get; }
        public System.Windows.Input.ICommand ReleaseNotesCommand { get; }
        public System.Windows.Input.ICommand GetAppCommand { get; }
        public System.Windows.Input.ICommand AppWhatsNewCommand { get; }

        /// <summary>
        /// Each command wraps a lambda that ignores its parameter, and no can-execute function is
        /// passed to RelayCommand here.
        /// </summary>
        public UpdatesViewModel()
        {
            MarkDownloadedCommand = new Presentation.Commands.RelayCommand(_ =>
                System.Windows.MessageBox.Show("Marked as downloaded"));
            WhatIsNewCommand = new Presentation.Commands.RelayCommand(_ =>
                System.Windows.MessageBox.Show("What's New clicked"));
            DownloadLatestCommand = new Presentation.Commands.RelayCommand(_ =>
                System.Windows.MessageBox.Show("Download latest clicked"));
            ReleaseNotesCommand = new Presentation.Commands.RelayCommand(_ =>
                System.Windows.MessageBox.Show("Release notes clicked"));
            GetAppCommand = new Presentation.Commands.RelayCommand(_ =>
                System.Windows.MessageBox.Show("Get app clicked"));
            AppWhatsNewCommand = new Presentation.Commands.RelayCommand(_ =>
                System.Windows.MessageBox.Show("App what's new clicked"));
        }
    }
}
