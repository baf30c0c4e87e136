using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Presentation.Controls;

namespace Presentation.Views
{
    /// <summary>
    /// The progress a listing page shows while its view model works: a bulk action counted row by row
    /// (start with the count, each row done, complete) or a load that creeps over its expected time and
    /// jumps to the stages reported. It lies over the page's root grid (as FrmMobileUserListing's
    /// DeletingOverlay) and may be told from a worker thread.
    /// </summary>
    internal sealed class ListingProgress
    {
        private readonly Grid _overlay;
        private readonly BusyProgressBar _bar = new BusyProgressBar { VerticalAlignment = VerticalAlignment.Top };

        public ListingProgress(Panel root)
        {
            _overlay = new Grid { Visibility = Visibility.Collapsed, Background = new SolidColorBrush(Color.FromArgb(0x40, 0, 0, 0)) };
            Panel.SetZIndex(_overlay, 10);
            Grid.SetRowSpan(_overlay, 100);
            Grid.SetColumnSpan(_overlay, 100);
            _overlay.Children.Add(_bar);
            root?.Children.Add(_overlay);
        }

        private void ui(Action a) => _overlay.Dispatcher.BeginInvoke(a);

        public void StartCount(int total) => ui(() => { _bar.Maximum = total > 0 ? total : 1; _bar.Value = 0; _overlay.Visibility = Visibility.Visible; });

        public void Count(int done) => ui(() => _bar.Value = done);

        public void StartTimed(TimeSpan expected) => ui(() => { _bar.Maximum = 100; _overlay.Visibility = Visibility.Visible; _bar.Start(expected, false); });

        public void Stage(int percent) => ui(() => _bar.SetStageProgress(percent));

        public void Complete() => ui(() => { _bar.Complete(); _overlay.Visibility = Visibility.Collapsed; });
    }
}
