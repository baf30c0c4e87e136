/*
 * View model for a help and legal screen. It exposes a title, support contact strings, a list of
 * video cards and commands for copying contact details or opening links. The constructor sets
 * every value once. Each link command, including every card's command, runs through openUrl. That
 * method checks for a network, tries the shell, then explorer, and finally puts the link on the
 * clipboard with a message. Property setters raise PropertyChanged on every assignment, even when
 * the value does not change.
 */
using Presentation.Commands;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Net.NetworkInformation;
using System.Windows;

namespace Presentation.ViewModels
{
    public class HelpLegalViewModel : INotifyPropertyChanged
    {
        private string _titleText;
        public string TitleText
        {
            get => _titleText;
            set { _titleText = value; OnPropertyChanged(nameof(TitleText)); }
        }

        private string _supportEmail;
        public string SupportEmail
        {
            get => _supportEmail;
            set { _supportEmail = value; OnPropertyChanged(nameof(SupportEmail)); }
        }

        private string _supportPhone;
        public string SupportPhone
        {
            get => _supportPhone;
            set { _supportPhone = value; OnPropertyChanged(nameof(SupportPhone)); }
        }

        /// <summary>
        /// Get-only, so bindings keep one instance. ObservableCollection notifies the view on each
        /// Add, and cards show in the order the constructor adds them.
        /// </summary>
        public ObservableCollection<HelpCardModel> VideoCards { get; } = new ObservableCollection<HelpCardModel>();

        public RelayCommand CopyEmailCommand { get; }
        public RelayCommand CopyPhoneCommand { get; }
        public RelayCommand OpenTermsCommand { get; }
        public RelayCommand OpenPrivacyCommand { get; }

        /// <summary>
        /// At this point nothing has subscribed to PropertyChanged yet, so the setter notifications
        /// raised here go to no one.
        /// </summary>
        public HelpLegalViewModel()
        {
            TitleText = "Help & Legal";
            SupportEmail = "support@helpdesk.example";
            SupportPhone = "5550100100";

            CopyEmailCommand = new RelayCommand(OnCopyEmail);
            CopyPhoneCommand = new RelayCommand(OnCopyPhone);

            // These lambdas ignore the command parameter. The target URL is fixed when the command
            // is built.
            OpenTermsCommand = new RelayCommand(_ => openUrl("https://helpdesk.example/terms-of-use/"));
            OpenPrivacyCommand = new RelayCommand(_ => openUrl("https://helpdesk.example/privacy-policy/"));

            // Each card gets its own command, so clicking a card opens only that card's link.
            VideoCards.Add(new HelpCardModel { Title = "Quick Tour in Seconds!", ActionCommand = makeOpenVideoCommand("https://youtu.be/suJOWgbTOgI") });
            VideoCards.Add(new HelpCardModel { Title = "Activate License in just 3 Steps", ActionCommand = makeOpenVideoCommand("https://youtu.be/Gy6LOF6DX0k") });
            VideoCards.Add(new HelpCardModel { Title = "GST in Seconds", ActionCommand = makeOpenVideoCommand("https://youtu.be/uo174vr8fbU") });
            VideoCards.Add(new HelpCardModel { Title = "One Click Company Switching", ActionCommand = makeOpenVideoCommand("https://youtu.be/isqrkv0Q2Q4") });
            VideoCards.Add(new HelpCardModel { Title = "Favourites Feature in SYTERIA", ActionCommand = makeOpenVideoCommand("https://youtu.be/YYkTgd8cKlk") });
            VideoCards.Add(new HelpCardModel { Title = "Find Correct HSN/SAC Codes in Seconds", ActionCommand = makeOpenVideoCommand("https://youtu.be/6KDK8EibQ-Q") });
            VideoCards.Add(new HelpCardModel { Title = "Create Item Masters Faster in SYTERIA", ActionCommand = makeOpenVideoCommand("https://youtu.be/Les_Otx63ec") });
        }

        private void OnOpenVideo(object obj)
        {
            System.Windows.MessageBox.Show("Opening video...", "YouTube Help Video", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
        }

        /// <summary>
        /// The lambda captures url, so each returned command keeps its own link, independent of
        /// later calls.
        /// </summary>
        private RelayCommand makeOpenVideoCommand(string url)
        {
            return new RelayCommand(_ => openUrl(url));
        }

        private void openUrl(string url)
        {
            // A null, empty or whitespace URL returns silently, with no message to the user.
            if (string.IsNullOrWhiteSpace(url))
                return;

            // No network: show friendly message
            if (!NetworkInterface.GetIsNetworkAvailable())
            {
                // GetIsNetworkAvailable reports whether any network interface is up. A true result
                // does not prove the link itself can be reached.
                MessageBox.Show(
                    "Internet connection is required to open this link.\n\nPlease check your network connection and try again.",
                    "No Internet Connection",
                    MessageBoxButton.OK,
                    MessageBoxImage.Warning);
                return;
            }

            // Has network: try to open in default browser, then via explorer, fall back to clipboard
            try
            {
                // UseShellExecute = true hands the URL to the shell's default handler. Without it,
                // Process.Start would treat the URL as an executable path and fail.
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo
                {
                    FileName = url,
                    UseShellExecute = true
                });
            }
            catch (Exception)
            {
                try
                {
                    // The second attempt passes the URL as an argument to explorer.exe, which can
                    // also dispatch it to a browser.
                    System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo
                    {
                        FileName = "explorer.exe",
                        Arguments = url,
                        UseShellExecute = true
                    });
                }
                catch
                {
                    // Clipboard errors are swallowed so the message still appears. The message
                    // repeats the URL, so the user can copy it even if SetText failed.
                    try { Clipboard.SetText(url); } catch { }
                    MessageBox.Show(
                        "We couldn't open your default browser to view this link.\n\n" +
                        "The link has been copied to your clipboard — please paste it into your browser:\n\n" + url,
                        "Browser Not Available",
                        MessageBoxButton.OK,
                        MessageBoxImage.Warning);
                }
            }
        }

        private void OnCopyEmail(object obj)
        {
            // Any clipboard failure is swallowed, and the user gets no feedback either way.
            try { System.Windows.Clipboard.SetText(SupportEmail); } catch { }
        }

        private void OnCopyPhone(object obj)
        {
            try { System.Windows.Clipboard.SetText(SupportPhone); } catch { }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills prop with the caller's name when it is omitted. The setters here
        /// pass nameof explicitly instead.
        /// </summary>
        private void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string prop = null)
        {
            // The null-conditional call skips raising the event when no handler is attached.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(prop));
        }
    }
}
