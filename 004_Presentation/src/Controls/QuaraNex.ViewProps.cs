// QuaraNex members that the views set in XAML: the screens set these
// attributes on QuaraNex but no other file declares them. Border sets the box's border
// thickness, MaximumLength is the MaxChar limit under the screens' other name, Pasting is the inner
// text box's DataObject.Pasting bubbling up to the box; the rest are kept as plain values.
using System.Windows;
using System.Windows.Media;

namespace Presentation.Controls
{
    public partial class QuaraNex
    {
        /// <summary>Raised when text is pasted into the box (the inner text box's DataObject.Pasting).</summary>
        public static readonly RoutedEvent PastingEvent = DataObject.PastingEvent.AddOwner(typeof(QuaraNex));

        public event DataObjectPastingEventHandler Pasting
        {
            add => AddHandler(PastingEvent, value);
            remove => RemoveHandler(PastingEvent, value);
        }

        /// <summary>Border width of the box; sets BorderThickness on all sides.</summary>
        public static readonly DependencyProperty BorderProperty =
            DependencyProperty.Register(nameof(Border), typeof(double), typeof(QuaraNex),
                new PropertyMetadata(0.0, (d, e) => ((QuaraNex)d).BorderThickness = new Thickness((double)e.NewValue)));

        public double Border
        {
            get => (double)GetValue(BorderProperty);
            set => SetValue(BorderProperty, value);
        }

        /// <summary>Longest entry allowed: the same limit as MaxChar.</summary>
        public int MaximumLength
        {
            get => MaxChar;
            set => MaxChar = value;
        }

        public static readonly DependencyProperty Border3DStyleProperty =
            DependencyProperty.Register(nameof(Border3DStyle), typeof(string), typeof(QuaraNex), new PropertyMetadata(null));

        public string Border3DStyle
        {
            get => (string)GetValue(Border3DStyleProperty);
            set => SetValue(Border3DStyleProperty, value);
        }

        public static readonly DependencyProperty Border3DVisibleProperty =
            DependencyProperty.Register(nameof(Border3DVisible), typeof(bool), typeof(QuaraNex), new PropertyMetadata(false));

        public bool Border3DVisible
        {
            get => (bool)GetValue(Border3DVisibleProperty);
            set => SetValue(Border3DVisibleProperty, value);
        }

        public static readonly DependencyProperty RulerWidthProperty =
            DependencyProperty.Register(nameof(RulerWidth), typeof(double), typeof(QuaraNex), new PropertyMetadata(0.0));

        public double RulerWidth
        {
            get => (double)GetValue(RulerWidthProperty);
            set => SetValue(RulerWidthProperty, value);
        }

        public static readonly DependencyProperty CornerRadiusProperty =
            DependencyProperty.Register(nameof(CornerRadius), typeof(CornerRadius), typeof(QuaraNex), new PropertyMetadata(default(CornerRadius)));

        public CornerRadius CornerRadius
        {
            get => (CornerRadius)GetValue(CornerRadiusProperty);
            set => SetValue(CornerRadiusProperty, value);
        }

        public static readonly DependencyProperty StrokeThicknessProperty =
            DependencyProperty.Register(nameof(StrokeThickness), typeof(double), typeof(QuaraNex), new PropertyMetadata(0.0));

        public double StrokeThickness
        {
            get => (double)GetValue(StrokeThicknessProperty);
            set => SetValue(StrokeThicknessProperty, value);
        }

        public static readonly DependencyProperty AccentProperty =
            DependencyProperty.Register(nameof(Accent), typeof(Brush), typeof(QuaraNex), new PropertyMetadata(null));

        public Brush Accent
        {
            get => (Brush)GetValue(AccentProperty);
            set => SetValue(AccentProperty, value);
        }

        public static readonly DependencyProperty HighlightCornerProperty =
            DependencyProperty.Register(nameof(HighlightCorner), typeof(double), typeof(QuaraNex), new PropertyMetadata(0.0));

        public double HighlightCorner
        {
            get => (double)GetValue(HighlightCornerProperty);
            set => SetValue(HighlightCornerProperty, value);
        }

        public static readonly DependencyProperty HighlightWidthProperty =
            DependencyProperty.Register(nameof(HighlightWidth), typeof(double), typeof(QuaraNex), new PropertyMetadata(0.0));

        public double HighlightWidth
        {
            get => (double)GetValue(HighlightWidthProperty);
            set => SetValue(HighlightWidthProperty, value);
        }

        public static readonly DependencyProperty TypeProperty =
            DependencyProperty.Register(nameof(Type), typeof(int), typeof(QuaraNex), new PropertyMetadata(0));

        public int Type
        {
            get => (int)GetValue(TypeProperty);
            set => SetValue(TypeProperty, value);
        }

        public static readonly DependencyProperty DataTypeProperty =
            DependencyProperty.Register(nameof(DataType), typeof(string), typeof(QuaraNex), new PropertyMetadata(null));

        public string DataType
        {
            get => (string)GetValue(DataTypeProperty);
            set => SetValue(DataTypeProperty, value);
        }

        public static readonly DependencyProperty AutoTabProperty =
            DependencyProperty.Register(nameof(AutoTab), typeof(bool), typeof(QuaraNex), new PropertyMetadata(true));

        public bool AutoTab
        {
            get => (bool)GetValue(AutoTabProperty);
            set => SetValue(AutoTabProperty, value);
        }

        public static readonly DependencyProperty StatusProperty =
            DependencyProperty.Register(nameof(Status), typeof(bool), typeof(QuaraNex), new PropertyMetadata(true));

        public bool Status
        {
            get => (bool)GetValue(StatusProperty);
            set => SetValue(StatusProperty, value);
        }
    }
}
