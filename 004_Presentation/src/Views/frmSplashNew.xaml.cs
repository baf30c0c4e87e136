using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Controls;
using System.Threading;
using System.Timers;
using Heimdall;
using Presentation.ViewModels;
using Controller.Constants;


namespace Presentation.Views
{
	public partial class frmSplashNew : Window
	{
		public frmSplashNew Instance;

		public frmSplashNew()
		{
			InitializeComponent();

			DataContext = new ViewModels.frmSplashNewViewModel();

			// Lay out and animate the letters after load
			Loaded += OnLoaded;

			// Timer to close the splash when init completes
			System.Timers.Timer timer = new System.Timers.Timer(100);
			timer.Elapsed += Timer_Elapsed;
			timer.Start();
		}

		/// <summary>
		/// Runs on a thread-pool thread every 100 ms, so reading hideSplash and closing must go
		/// through the dispatcher. The constructor keeps no reference to the timer, so it is
		/// stopped through sender.
		/// </summary>
		private void Timer_Elapsed(object sender, ElapsedEventArgs e)
		{
			// Once shutdown has begun the dispatcher can no longer run the callback, so ticks
			// arriving then are dropped.
			if (Dispatcher.HasShutdownStarted || Dispatcher.HasShutdownFinished)
				return;

			try
			{
				Dispatcher.Invoke(() =>
				{
					if (GlobalVars.hideSplash)
					{
						((System.Timers.Timer)sender).Stop();
						Close();
					}
				});
			}
			catch (OperationCanceledException)
			{
                // App is closing – safe to exit silently
            }
		}

		/// <summary>
		/// Hides the word until the window content has been rendered once, so every
		/// letter has its ActualWidth and can be placed before it is shown.
		/// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
		{
			// Hide the whole thing until the letters are at their final positions
			TxtMagic.Visibility = Visibility.Hidden;

			ContentRendered += OnContentRendered;
		}

		private void OnContentRendered(object sender, EventArgs e)
		{
			// Unsubscribe first so the layout and animations run only once, even if the content
			// renders again.
			ContentRendered -= OnContentRendered;

			LayoutMagicLetters();
			TxtMagic.Visibility = Visibility.Visible;
			StartMagicGradientAnimation();
		}

		/// <summary>
		/// Measures the 5 letters, slides them into place and fades in M, G and C.
		/// Called after ContentRendered so ActualWidth values are available.
		/// </summary>
		private void LayoutMagicLetters()
		{
			// Order matters: indexes 1 and 3 (A and I) form the centred block that the other
			// letters slide out of.
			var letters = new[] { LetterM, LetterA, LetterG, LetterI, LetterC };
			var widths = new double[5];
			for (int i = 0; i < letters.Length; i++)
				widths[i] = letters[i].ActualWidth;

			// Full natural width = sum of letter widths
			double canvasW = 0;
			foreach (double w in widths) canvasW += w;
			TxtMagic.Width = canvasW;

			// Natural cumulative left for each letter
			var cumLeft = new double[5];
			double accumulator = 0;
			for (int i = 0; i < 5; i++)
			{
				cumLeft[i] = accumulator;
				accumulator += widths[i];
			}

			// Visual width = A + I only
			double visualW = widths[1] + widths[3];   // A + I

			// Center of the visual (A+I) block within the full canvas
			double rightStart = (canvasW - visualW) / 2.0;   // where A starts when A+I is centred
			double rightEnd = rightStart + widths[1];        // where I starts when A+I is centred

			// Set explicit Canvas.Left once to the natural position
			for (int i = 0; i < 5; i++)
				Canvas.SetLeft(letters[i], cumLeft[i]);

			// Each letter gets a TranslateTransform that starts it inside the centred A+I block,
			// then slides it out to its natural position
			var transforms = new TranslateTransform[5];
			// Example with widths M 80, A 60, G 70, I 30, C 60: canvas 300, lefts
			// 0/80/140/210/240, A+I 90 wide, rightStart 105, rightEnd 165. The offsets are then M
			// 105, A 25, G 25, I -45, C -75.
			for (int i = 0; i < 5; i++)
			{
				transforms[i] = new TranslateTransform();
				letters[i].RenderTransform = transforms[i];
			}

			// M, A → start where A begins
			transforms[0].X = rightStart - cumLeft[0]; // M
			transforms[1].X = rightStart - cumLeft[1]; // A
			// G, I, C → start where I begins
			transforms[2].X = rightEnd - cumLeft[2]; // G
			transforms[3].X = rightEnd - cumLeft[3]; // I
			transforms[4].X = rightEnd - cumLeft[4]; // C

			// Single storyboard: all letters slide in + fade
			var ease = new CubicEase { EasingMode = EasingMode.EaseOut };
			var delay = TimeSpan.FromSeconds(1);
			var dur = new Duration(TimeSpan.FromMilliseconds(700)); // each letter's slide duration
			var fadeDur = new Duration(TimeSpan.FromMilliseconds(350)); // fade duration

			var sb = new Storyboard();

			for (int i = 0; i < 5; i++)
			{
				// Runs from the offset set above to 0, so every letter ends at its Canvas.Left.
				// During the 1 s delay the letters stay at their offsets.
				var slide = new DoubleAnimation(transforms[i].X, 0, dur)
				{
					BeginTime = delay,
					EasingFunction = ease
				};
				Storyboard.SetTarget(slide, letters[i]);
				Storyboard.SetTargetProperty(slide,
					new PropertyPath("(UIElement.RenderTransform).(TranslateTransform.X)"));
				sb.Children.Add(slide);
			}

			// Fade in only M, G, C
			var fadeLetters = new[] { LetterM, LetterG, LetterC };
			foreach (var ltr in fadeLetters)
			{
				var fade = new DoubleAnimation(0, 1, fadeDur)
				{
					BeginTime = delay
				};
				Storyboard.SetTarget(fade, ltr);
				Storyboard.SetTargetProperty(fade, new PropertyPath(UIElement.OpacityProperty));
				sb.Children.Add(fade);
			}

			sb.Begin(this);
		}

		/// <summary>
		/// Gives M, G and C one shared LinearGradientBrush (blue → cyan → emerald) spanning
		/// the whole word, and animates each of its three stops back and forth between two
		/// colours, giving the word a flowing "smoke" effect.
		/// </summary>
		private void StartMagicGradientAnimation()
		{
			// --- Smoke palette -----------------------------------------------------
			var blue = Color.FromRgb(0x00, 0x40, 0xFF);   // Brighter blue #0040FF
			var cyan = Color.FromRgb(0x00, 0xB4, 0xFF);   // Brighter electric cyan #00B4FF
			var emerald = Color.FromRgb(0x00, 0xD8, 0xC8);   // Brighter emerald-teal #00D8C8
			// -----------------------------------------------------------------------

			// Canvas width = full M-A-G-I-C length (natural reading direction)
			double w = TxtMagic.Width;
			// Width stays NaN if never set and is 0 when the letters measured zero wide. Using 600
			// keeps the brush from having equal start and end points.
			if (double.IsNaN(w) || w <= 0) w = 600.0;

			// Each stop begins at the colour its animation starts from, so the first frame shows
			// no jump.
			var stop3blue = new GradientStop(blue, 0.0);
			var stop3cyan = new GradientStop(cyan, 0.5);
			var stop3emerald = new GradientStop(emerald, 1.0);

			var sharedBrush = new LinearGradientBrush
			{
				StartPoint = new Point(0.0, 0.5),
				EndPoint = new Point(w, 0.5),
				MappingMode = BrushMappingMode.Absolute,
				GradientStops = { stop3blue, stop3cyan, stop3emerald }
			};

			// All three letters share the same brush instance
			LetterM.Foreground = sharedBrush;
			LetterG.Foreground = sharedBrush;
			LetterC.Foreground = sharedBrush;

			// Each stop swings to the next colour and back (3 s each way), forever:
			//   blue-stop    : blue    ↔ cyan
			//   cyan-stop    : cyan    ↔ emerald
			//   emerald-stop : emerald ↔ blue

			var legDuration = new Duration(TimeSpan.FromSeconds(3));

			// --- Leg 1 : blue → cyan ------------------------------------------------
			var anim1 = new ColorAnimation(blue, cyan, legDuration)
			{
				AutoReverse = true,
				RepeatBehavior = RepeatBehavior.Forever,
				EasingFunction = new SineEase
				{
					EasingMode = EasingMode.EaseInOut
				}
			};
			// With AutoReverse one full swing takes 6 s, 3 s out and 3 s back.
			stop3blue.BeginAnimation(GradientStop.ColorProperty, anim1);

			// --- Leg 2 : cyan → emerald ------------------------------------------
			var anim2 = new ColorAnimation(cyan, emerald, legDuration)
			{
				AutoReverse = true,
				RepeatBehavior = RepeatBehavior.Forever,
				EasingFunction = new SineEase
				{
					EasingMode = EasingMode.EaseInOut
				}
			};
			stop3cyan.BeginAnimation(GradientStop.ColorProperty, anim2);

			// --- Leg 3 : emerald → blue ------------------------------------------
			var anim3 = new ColorAnimation(emerald, blue, legDuration)
			{
				AutoReverse = true,
				RepeatBehavior = RepeatBehavior.Forever,
				EasingFunction = new SineEase
				{
					EasingMode = EasingMode.EaseInOut
				}
			};
			stop3emerald.BeginAnimation(GradientStop.ColorProperty, anim3);
		}
	}
}
