/*
 * A WPF user control that shows estimated progress driven by a 50 ms DispatcherTimer. In time
 * mode, Start makes Value climb linearly toward 90 over the given duration. In stage mode,
 * SetStageProgress sets a floor and Value creeps toward a ceiling 15 points above it. Complete
 * switches each tick to adding 2 until Value reaches 100. Every Value change raises
 * PropertyChanged for PercentageText so bindings refresh.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Presentation.Controls
{
    /// <summary>
    /// Interaction logic for BusyProgressBar.xaml
    /// </summary>
    public partial class BusyProgressBar : UserControl, System.ComponentModel.INotifyPropertyChanged
    {
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(double), typeof(BusyProgressBar), new PropertyMetadata(0.0, OnValueChanged));

        public static readonly DependencyProperty MaximumProperty =
            DependencyProperty.Register("Maximum", typeof(double), typeof(BusyProgressBar), new PropertyMetadata(100.0));

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is BusyProgressBar control)
            {
                // PercentageText is a computed property rather than a dependency property, so the
                // binding only refreshes when this event is raised.
                control.OnPropertyChanged(nameof(PercentageText));
            }
        }

        public double Maximum
        {
            get { return (double)GetValue(MaximumProperty); }
            set { SetValue(MaximumProperty, value); }
        }
        public double Value
        {
            get { return (double)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }
        /// <summary>
        /// The percentage is truncated, so Value 45.7 of 100 shows "45%". A zero Maximum shows "0%"
        /// instead of dividing by zero.
        /// </summary>
        public string PercentageText => Maximum != 0 ? $"{(int)(Value / Maximum * 100)}%" : "0%";

        private readonly DispatcherTimer _timer;
        private DateTime _startTime;
        private DateTime _stageStartTime;
        private TimeSpan _duration;
        private bool _waitingForCompletion = false;

        private double _stageValue;
        private double _stageCeiling;
        private bool _stageMode = false;

        public BusyProgressBar()
        {
            InitializeComponent();

            _timer = new DispatcherTimer
            {
                Interval = TimeSpan.FromMilliseconds(50)
            };
            _timer.Tick += OnTick;
        }

        /// <summary>
        /// Start resets every piece of timing and stage state and sets Value to 0, so it can rerun
        /// the bar from the beginning.
        /// </summary>
        public async void Start(TimeSpan duration, bool p_stageMode = false)
        {
            _duration = duration;
            _startTime = DateTime.Now;
            _stageStartTime = DateTime.Now;
            _waitingForCompletion = false;
            _stageMode = p_stageMode;
            _stageValue = 0d;
            _stageCeiling = 0d;
            Value = 0;
            _timer.Start();
        }

        public void SetStageProgress(int percent)
        {
            // Stage updates are ignored once Complete has begun the final run to 100.
            if (_waitingForCompletion) return;

            if (percent < 0) percent = 0;
            // The cap at 95 leaves the last stretch for Complete.
            if (percent > 95) percent = 95;

            // A lower percent than the current floor is raised to the floor, so the stage floor
            // never moves back.
            if (percent < _stageValue)
                percent = (int)_stageValue;

            _stageMode = true;
            _stageValue = percent;
            // For example, percent 40 gives ceiling 55, while percent 85 gives 95.
            _stageCeiling = Math.Min(percent + 15, 95);
            _stageStartTime = DateTime.Now;

            if (Value < percent)
                Value = percent;
        }

        public void Complete()
        {
            _waitingForCompletion = true;
            // The timer is restarted here because time mode may already have stopped it at 90.
            _timer.Start();
        }

        private async void OnTick(object sender, EventArgs e)
        {
            if (!_waitingForCompletion)
            {
                if (_stageMode)
                {
                    var stageElapsed = (DateTime.Now - _stageStartTime).TotalSeconds;
                    double secondsForStage = 10d; 
                    // With floor 40 and ceiling 55, after 5 s this adds 0.5 × 15 = 7.5, so Value
                    // is 47.5. From 10 s on, Value is held at 55.
                    var stageProgress = (stageElapsed / secondsForStage) * (_stageCeiling - _stageValue);

                    Value = Math.Min(_stageValue + stageProgress, _stageCeiling);
                }
                else
                {
                    var elapsedMs = (DateTime.Now - _startTime).TotalMilliseconds;
                    var progressRatio = elapsedMs / _duration.TotalMilliseconds;

                    // With a 20 s duration, Value is 45 after 10 s. Time mode stops the timer at
                    // 90 and waits for Complete.
                    if (progressRatio >= 1.0)
                    {
                        Value = 90;
                        _timer.Stop();
                    }
                    else
                    {
                        Value = progressRatio * 90;
                    }
                }
            }
            else
            {
                // At 2 per 50 ms tick, Value goes from 90 to 100 in five ticks.
                Value += 2;

                if (Value >= 100)
                {
                    Value = 100;
                    _timer.Stop();
                }
            }
        }
    }
}
