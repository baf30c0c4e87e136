// ButtonControl members that the views set in XAML: Command is the screens'
// name for MainCommand (setting it sets MainCommand, so it runs on click/Enter like MainCommand);
// ButtonClick is raised when the button is clicked or activated by Enter/Space; BusyTip is a
// second tip text kept beside ToolTip. A text set as Content (Content="Save (F2)") is the button's
// label: it goes to ButtonText and the button's own layout stays in place. A screen that gives the
// button its own Template hides MainArea; a click on the button then does what a MainArea click does.
using System.Windows;
using System.Windows.Input;

namespace Presentation.Controls
{
    public partial class ButtonControl
    {
        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.Register(nameof(Command), typeof(ICommand), typeof(ButtonControl),
                new PropertyMetadata(null, (d, e) => ((ButtonControl)d).MainCommand = (ICommand)e.NewValue));

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public static readonly DependencyProperty BusyTipProperty =
            DependencyProperty.Register(nameof(BusyTip), typeof(string), typeof(ButtonControl), new PropertyMetadata(null));

        public string BusyTip
        {
            get => (string)GetValue(BusyTipProperty);
            set => SetValue(BusyTipProperty, value);
        }

        protected override void OnContentChanged(object oldContent, object newContent)
        {
            base.OnContentChanged(oldContent, newContent);
            if (newContent is string label && oldContent is UIElement)
            {
                ButtonText = label;
                Content = oldContent;
            }
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            if (!e.Handled && MainArea != null && !MainArea.IsVisible)
                MainArea_Click(this, e);
        }

        public static readonly RoutedEvent ButtonClickEvent =
            EventManager.RegisterRoutedEvent(nameof(ButtonClick), RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ButtonControl));

        public event RoutedEventHandler ButtonClick
        {
            add => AddHandler(ButtonClickEvent, value);
            remove => RemoveHandler(ButtonClickEvent, value);
        }
    }
}
