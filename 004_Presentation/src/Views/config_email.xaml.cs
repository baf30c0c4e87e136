/*
 * Code-behind for the email settings page, which creates a ConfigEmailViewModel and turns its
 * events into visual feedback: a busy progress bar and a sending overlay whose caption changes
 * every two seconds. The mode and report-as boxes are suggestion lists bound two-way to the view
 * model, and the password box is masked. Leaving the SMTP box asks the view model to check the
 * server text and fill the port, and leaving the username box asks it to fill the from and
 * reply-to fields. F2 saves when the save command allows it, and Escape goes back through the
 * shared navigation service.
 */
using Presentation.Controls;
using Presentation.ViewModels;
using Presentation.Services;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;

namespace Presentation.Views
{
    public partial class Config_Email : Page
    {
        private DispatcherTimer _captionTimer;
        /// <summary>
        /// Position in _captions; the timer advances it and a new send resets it to 0.
        /// </summary>
        private int _captionIndex = 0;
        private static readonly string[] _captions =
        {
            "Sending Test Email...",
            "Connecting to server...",
            "Delivering message...",
            "Verifying delivery...",
            "Almost there..."
        };

        public Config_Email()
        {
            InitializeComponent();
            ThemeManager.Attach(this);
            this.DataContext = new ConfigEmailViewModel();

            var vm = (ConfigEmailViewModel)this.DataContext;

            // Busy progress bar wiring
            vm.StartProgressRequested += (duration) => BusyPG.Start(duration, false);
            vm.CompleteProgressRequested += () => BusyPG.Complete();

            // Sending overlay caption timer
            _captionTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(2) };
            _captionTimer.Tick += (s, e) =>
            {
                // Modulo wraps the index: with five captions, index 4 becomes (4 + 1) % 5 = 0, so
                // "Almost there..." is followed by the first caption again.
                _captionIndex = (_captionIndex + 1) % _captions.Length;
                SendingCaption.Text = _captions[_captionIndex];
            };

            vm.StartSendingRequested += () =>
            {
                // Each send starts from the first caption instead of resuming where the last send
                // stopped.
                _captionIndex = 0;
                SendingCaption.Text = _captions[0];
                _captionTimer.Start();
            };

            vm.CompleteSendingRequested += () =>
            {
                // Only the text is reset here; _captionIndex is left as it is because
                // StartSendingRequested resets it.
                _captionTimer.Stop();
                SendingCaption.Text = _captions[0];
            };

            // Setup dropdown suggestion lists
            LstMode.Visibility = Visibility.Visible;
            // Items must be empty before ItemsSource is set, since WPF throws if ItemsSource is
            // assigned while Items holds entries.
            LstMode.Items.Clear();
            TxtMode.BoxType = QuaraNex.BoxTypes.Suggestion_List;
            TxtMode.MaxChar = 40;
            TxtMode.MaxElmt = 3;
            LstMode.ItemsSource = vm.ModeList;
            TxtMode.UpdateListBox(LstMode);
            TxtMode.ShowListAtStartup = true;
            // PropertyChanged pushes every text change to SelectedMode at once instead of waiting
            // for the box to lose focus.
            TxtMode.SetBinding(QuaraNex.TextProperty, new Binding("SelectedMode")
            {
                Source = vm,
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            });

            LstReportAs.Visibility = Visibility.Visible;
            LstReportAs.Items.Clear();
            TxtReportAs.BoxType = QuaraNex.BoxTypes.Suggestion_List;
            TxtReportAs.MaxChar = 40;
            TxtReportAs.MaxElmt = 3;
            LstReportAs.ItemsSource = vm.ReportAsList;
            TxtReportAs.UpdateListBox(LstReportAs);
            TxtReportAs.ShowListAtStartup = true;
            TxtReportAs.SetBinding(QuaraNex.TextProperty, new Binding("SelectedReportAs")
            {
                Source = vm,
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            });

            // Password field — always mask
            TxtPassword.IsPassword = true;
            TxtUsername.MakeTextAllSmall = true;

            // Set focus on load
            this.Loaded += (s, ev) => this.Focus();

            // Page-level key handling: F2 = Save, ESC = Back
            this.PreviewKeyDown += Page_PreviewKeyDown;
        }

        private void Page_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.F2)
            {
                var vm = this.DataContext as ConfigEmailViewModel;
                // canSave is null when the view model or command is missing, so testing for true
                // covers both the null and the false case.
                bool? canSave = vm?.SaveEmailConfigurationCommand?.CanExecute(null);
                if (vm != null && canSave == true)
                {
                    vm.SaveEmailConfigurationCommand.Execute(null);
                    e.Handled = true;
                }
            }
            else if (e.Key == System.Windows.Input.Key.Escape)
            {
                // Escape leaves the page without saving.
                Presentation.Services.NavigationService.Instance.GoBack();
                e.Handled = true;
            }
        }

        private void TxtSMTP_LostFocus(object sender, RoutedEventArgs e)
        {
            // The handler does nothing unless the data context is a ConfigEmailViewModel; format
            // validation runs before the port auto-fill each time.
            if (!(this.DataContext is ConfigEmailViewModel vm)) return;
            vm.validateSmtpServerFormat();
            vm.autoFillPortIfDefault();
        }

        private void TxtUsername_LostFocus(object sender, RoutedEventArgs e)
        {
            if (!(this.DataContext is ConfigEmailViewModel vm)) return;
            vm.autoFillFromAndReplyToFromUsername();
        }
    }
}
