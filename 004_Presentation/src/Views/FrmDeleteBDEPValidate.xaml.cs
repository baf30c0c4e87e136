/*
 * Collects a BDEP ID and password on a page that is its own DataContext, so the bound text boxes
 * read and write BdepId and Password directly. OK, Return or F2 checks that both values are
 * non-blank. On failure it shows a warning and focuses the offending box. On success it sets
 * EntryDone and raises RequestClose. Cancel, Escape and RequestCancel clear EntryDone and raise
 * the same event, so a RequestClose listener uses EntryDone to tell a confirmed entry from a
 * cancelled one.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using Controller.Services;
using Presentation.Commands;
using Presentation.Services;

namespace Presentation.Views
{
    public partial class FrmDeleteBDEPValidate : System.Windows.Controls.Page, INotifyPropertyChanged
    {
        /// <summary>
        /// Becomes true only after both non-blank checks in OkButton_Click pass; every cancel path
        /// sets it back to false before RequestClose fires.
        /// </summary>
        public bool EntryDone { get; private set; }
        public string BdepId { get; set; }
        public string Password { get; set; }

        public ICommand OkCommand { get; }
        public ICommand CancelCommand { get; }

        public FrmDeleteBDEPValidate(string bdepId)
        {
            InitializeComponent();

            // Attach themed background so page follows the app Theme (colors).
            ThemeManager.Attach(this);

            BdepId = bdepId;
            Password = "";
            EntryDone = false;

            // Both commands call the click handlers with a null event argument, which the handlers
            // never read, so buttons, keys and commands share one code path.
            OkCommand = new RelayCommand(_ => OkButton_Click(this, null));
            CancelCommand = new RelayCommand(_ => CancelButton_Click(this, null));

            this.DataContext = this;

            // PreviewKeyDown tunnels down before the focused text box sees the key, so Return, F2
            // and Escape act as OK/Cancel from any field; Handled stops the key going further.
            this.PreviewKeyDown += (s, e) =>
            {
                if (e.Key == Key.Return || e.Key == Key.F2) { OkButton_Click(s, e); e.Handled = true; }
                else if (e.Key == Key.Escape) { CancelButton_Click(s, e); e.Handled = true; }
            };
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            // IsNullOrWhiteSpace rejects null, "" and values such as "   ", and the BDEP ID is
            // checked before the password, so only the first failing field gets a warning and
            // focus.
            if (string.IsNullOrWhiteSpace(BdepId))
            {
                PopupService.Instance.ShowWarning("Validation Error", "Please specify a BDEP ID.", null);
                TxtBdepId.Focus();
                return;
            }

            if (string.IsNullOrWhiteSpace(Password))
            {
                PopupService.Instance.ShowWarning("Validation Error", "Please specify a Password.", null);
                TxtPassword.Focus();
                return;
            }

            // EntryDone is set before RequestClose is raised, so a handler of that event already
            // sees the final result.
            EntryDone = true;
            RequestClose?.Invoke(this, EventArgs.Empty);
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            EntryDone = false;
            RequestClose?.Invoke(this, EventArgs.Empty);
        }

        public void RequestCancel()
        {
            EntryDone = false;
            RequestClose?.Invoke(this, EventArgs.Empty);
        }

        // Popup management
        private bool _isPopupOpen;
        public bool IsPopupOpen
        {
            get => _isPopupOpen;
            // PropertyChanged is raised on every set, even when the value is unchanged.
            set { _isPopupOpen = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsPopupOpen))); }
        }

        private object? _currentPopupPage;
        public object? CurrentPopupPage
        {
            get => _currentPopupPage;
            set { _currentPopupPage = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(CurrentPopupPage))); }
        }

        /// <summary>
        /// Sets the content before raising the open flag; ClosePopup clears the content before
        /// dropping the flag.
        /// </summary>
        public void OpenPopup(object page)
        {
            CurrentPopupPage = page;
            IsPopupOpen = true;
        }

        public void ClosePopup()
        {
            CurrentPopupPage = null;
            IsPopupOpen = false;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public event EventHandler RequestClose;
    }
}
