/*
 * Shows the popup page where the user picks a report frequency, a start period and an end period,
 * all held in a view model passed in by the caller. Read-only properties expose the chosen values,
 * with fallbacks of monthly and a range of 1 to 12 when no view model exists. On Loaded, the page
 * fills the frequency, start and end boxes from the view model's lists and hooks an Escape handler
 * on the hosting window. When SelectedFrequency changes, the start and end lists are rebound to
 * the new period items. When the view model asks to close, the window handler is removed first and
 * RequestClose is raised with this page as the sender.
 */
using Presentation.Controls;
using Presentation.Services;
using Presentation.ViewModels;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Presentation.Views
{
    public partial class SelectReportPeriodPopup : Page
    {
        private readonly SelectReportPeriodPopupViewModel viewModel;
        /// <summary>
        /// Keeps the exact delegate that was added so the same instance can be removed later. It is
        /// null whenever no handler is attached.
        /// </summary>
        private KeyEventHandler _windowEscHandler;

        public event EventHandler RequestClose;

        /// <summary>
        /// These are the fallbacks when there is no view model: EntryDone is false, both monthly
        /// flags are true, and the range is 1 to 12.
        /// </summary>
        public bool EntryDone => viewModel != null && viewModel.EntryDone;
        public bool IsMonthly => viewModel == null || viewModel.IsMonthly;
        public bool IsFrequencyMonthly => viewModel == null || viewModel.IsFrequencyMonthly;
        public int StartIndex => viewModel?.StartIndex ?? 1;
        public int EndIndex => viewModel?.EndIndex ?? 12;

        public SelectReportPeriodPopup(SelectReportPeriodPopupViewModel vm)
        {
            InitializeComponent();
            ThemeManager.Attach(this);
            ThemeManager.Attach(PopFrequencyCard);
            ThemeManager.Attach(PopStartCard);
            ThemeManager.Attach(PopEndCard);
            viewModel = vm;
            this.DataContext = viewModel;
            // The window-level Escape handler is detached before the event is relayed, so the
            // window stops sending Escape to this page once it closes.
            viewModel.RequestClose += (s, e) => { detachWindowEscapeHandler(); RequestClose?.Invoke(this, EventArgs.Empty); };
            viewModel.PropertyChanged += onViewModelPropertyChanged;
            this.Loaded += onLoaded;
        }

        private void onLoaded(object sender, RoutedEventArgs e)
        {
            setupControls();
            // The handler is attached in Loaded because Window.GetWindow only finds a window once
            // the page is in one. If no window is found, no handler is attached.
            attachWindowEscapeHandler();
        }

        private void attachWindowEscapeHandler()
        {
            var window = Window.GetWindow(this);
            if (window == null) return;
            _windowEscHandler = (s, e) =>
            {
                // Only a bare Escape counts; Escape with any modifier is ignored. Because the
                // handler is on the window's preview event, it runs before the focused box sees
                // the key. It closes open lists and then runs CancelCommand.
                if (e.Key == Key.Escape && Keyboard.Modifiers == ModifierKeys.None)
                {
                    QuaraNex.CloseAllOpenLists();
                    viewModel.CancelCommand?.Execute(null);
                    e.Handled = true;
                }
            };
            window.PreviewKeyDown += _windowEscHandler;
        }

        private void detachWindowEscapeHandler()
        {
            // Calling this again after the handler is detached does nothing, because the field has
            // already been cleared.
            if (_windowEscHandler == null) return;
            var window = Window.GetWindow(this);
            if (window != null) window.PreviewKeyDown -= _windowEscHandler;
            _windowEscHandler = null;
        }

        private void setupControls()
        {
            // The frequency box is set up only when the view model shows that option. The start
            // and end boxes are always set up.
            if (viewModel.ShowFrequencyOption)
            {
                TxtFrequency.BoxType = 4;
                TxtFrequency.MaxChar = 20;
                TxtFrequency.MaxElmt = viewModel.Frequencies.Count;
                LstFrequency.ItemsSource = viewModel.Frequencies;
                TxtFrequency.UpdateListBox(LstFrequency);
                TxtFrequency.ShowListAtStartup = true;
                TxtFrequency.Text = viewModel.SelectedFrequency;
            }

            TxtStart.BoxType = 4;
            TxtStart.MaxChar = 20;
            // The start and end lists share the view model's PeriodItems collection. Each box's
            // MaxElmt is set to that collection's count.
            TxtStart.MaxElmt = viewModel.PeriodItems.Count;
            LstStart.ItemsSource = viewModel.PeriodItems;
            TxtStart.UpdateListBox(LstStart);
            TxtStart.ShowListAtStartup = true;
            TxtStart.Text = viewModel.SelectedStart;

            TxtEnd.BoxType = 4;
            TxtEnd.MaxChar = 20;
            TxtEnd.MaxElmt = viewModel.PeriodItems.Count;
            LstEnd.ItemsSource = viewModel.PeriodItems;
            TxtEnd.UpdateListBox(LstEnd);
            TxtEnd.ShowListAtStartup = true;
            TxtEnd.Text = viewModel.SelectedEnd;
        }

        private void onViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only changes to SelectedFrequency are handled; all other property changes return at
            // once.
            if (e.PropertyName != nameof(SelectReportPeriodPopupViewModel.SelectedFrequency)) return;

            // frequency changed — rebind Start/End lists to the new mode
            LstStart.ItemsSource = null;
            // ItemsSource is set to null first because WPF throws if Items.Clear is called while
            // ItemsSource is in use. Each box's filter cache is then reset and its text is set
            // from the view model's new selection.
            LstStart.Items.Clear();
            LstStart.ItemsSource = viewModel.PeriodItems;
            TxtStart.ResetFilterCache();
            TxtStart.Text = viewModel.SelectedStart;

            LstEnd.ItemsSource = null;
            LstEnd.Items.Clear();
            LstEnd.ItemsSource = viewModel.PeriodItems;
            TxtEnd.ResetFilterCache();
            TxtEnd.Text = viewModel.SelectedEnd;
        }

        private void TxtFrequency_GotFocus(object sender, RoutedEventArgs e) { }
        private void TxtFrequency_LostFocus(object sender, RoutedEventArgs e) { }
        private void TxtStart_GotFocus(object sender, RoutedEventArgs e) { }
        private void TxtStart_LostFocus(object sender, RoutedEventArgs e) { }
        private void TxtEnd_GotFocus(object sender, RoutedEventArgs e) { }
        private void TxtEnd_LostFocus(object sender, RoutedEventArgs e) { }
    }
}
