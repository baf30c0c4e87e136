/*
 * View-model state for a split-style button: caption, dropdown arrow icon path, size and brushes
 * as change-notifying properties, one main command, and a collection of dropdown entries. The view
 * binds to these properties and can call SetItems to replace the dropdown entries from plain
 * labels. Each generated entry gets a command that shows a message box naming that entry. Every
 * setter raises its notification even when the new value equals the old one.
 */
using Presentation.Commands;
using Presentation.Controls;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Media;

namespace Presentation.ViewModels
{
    /// <summary>
    /// Plain label/command/parameter holder; it does not implement change notification, so a
    /// binding will not see edits made after it is read.
    /// </summary>
    public class SplitButtonItem
    {
        public string Label { get; set; }
        public System.Windows.Input.ICommand Command { get; set; }
        public object CommandParameter { get; set; }
    }

    public class ButtonControlViewModel : ViewModelBase
    {
        private string _buttonText = "Button";
        public string ButtonText
        {
            get { return _buttonText; }
            set { _buttonText = value; OnPropertyChanged("ButtonText"); }
        }

        private string _arrowIconPath = "/Assets/arrow-down.png";
        public string ArrowIconPath
        {
            get { return _arrowIconPath; }
            set { _arrowIconPath = value; OnPropertyChanged("ArrowIconPath"); }
        }

        /// <summary>
        /// Getter-only, so bindings keep this same collection instance; SetItems clears and refills
        /// it in place rather than replacing it.
        /// </summary>
        public ObservableCollection<Presentation.Controls.ButtonItem> Items { get; } = new ObservableCollection<Presentation.Controls.ButtonItem>();

        private double _buttonWidth = 120;
        public double ButtonWidth
        {
            get { return _buttonWidth; }
            set { _buttonWidth = value; OnPropertyChanged("ButtonWidth"); }
        }

        private double _buttonHeight = 42;
        public double ButtonHeight
        {
            get { return _buttonHeight; }
            set { _buttonHeight = value; OnPropertyChanged("ButtonHeight"); }
        }

        private Brush _buttonBackground = new SolidColorBrush(Color.FromRgb(37, 99, 235));
        public Brush ButtonBackground
        {
            get { return _buttonBackground; }
            set { _buttonBackground = value; OnPropertyChanged("ButtonBackground"); }
        }

        private Brush _fontColor = new SolidColorBrush(Colors.White);
        public Brush FontColor
        {
            get { return _fontColor; }
            set { _fontColor = value; OnPropertyChanged("FontColor"); }
        }

        /// <summary>
        /// Each RGB component is lower than the default background's (37, 99, 235), so hovering
        /// shows a darker shade of the same colour.
        /// </summary>
        private Brush _hoverBackground = new SolidColorBrush(Color.FromRgb(30, 79, 185));
        public Brush HoverBackground
        {
            get { return _hoverBackground; }
            set { _hoverBackground = value; OnPropertyChanged("HoverBackground"); }
        }

        public System.Windows.Input.ICommand MainCommand { get; }

        public ButtonControlViewModel()
        {
            // Assigned once here because the property has no setter; every execution shows the
            // same fixed message box.
            MainCommand = new RelayCommand(_ => MessageBox.Show("Main button clicked (MVVM)"));
        }

        // Small helper the view can call to populate items
        public void SetItems(System.Collections.Generic.IEnumerable<string> labels)
        {
            // Clearing before the null check means a null argument leaves the dropdown empty
            // rather than keeping the old entries.
            Items.Clear();
            if (labels == null) return;
            foreach (var l in labels)
            {
                var sb = new Controls.ButtonItem();
                sb.Label = l;
                // The foreach variable is fresh for each iteration, so each lambda keeps its own
                // label: labels "A" and "B" show "A clicked" and "B clicked".
                sb.Command = new RelayCommand(_ => MessageBox.Show(l + " clicked"));
                Items.Add(sb);
            }
            // Raised once after all additions, on top of the collection's own per-item
            // notifications.
            OnPropertyChanged("Items");
        }
    }
}
