// QuaraNex's layout: QuaraNex.xaml.cs declares the
// named elements root, innerTextBox and DropdownArrow and calls InitializeComponent, but there is no QuaraNex.xaml.
// This builds the same three elements in code: the entry box and the arrow button that opens the list.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace Presentation.Controls
{
    public partial class QuaraNex
    {
        public void InitializeComponent()
        {
            if (_contentLoaded) return;
            _contentLoaded = true;

            root = this;
            innerTextBox = new TextBox { VerticalContentAlignment = VerticalAlignment.Center };
            DropdownArrow = new Button
            {
                Content = "\u25BE",
                Width = 24,
                Focusable = false,
                IsTabStop = false,
                Visibility = Visibility.Collapsed
            };

            var grid = new Grid();
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            Grid.SetColumn(innerTextBox, 0);
            Grid.SetColumn(DropdownArrow, 1);
            grid.Children.Add(innerTextBox);
            grid.Children.Add(DropdownArrow);
            Content = grid;
        }

        void IComponentConnector.Connect(int connectionId, object target)
        {
            _contentLoaded = true;
        }
    }
}
