using Controller;
using Presentation.Commands;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace Presentation.ViewModels
{
  /// <summary>
  /// View model for a dialog with three action buttons and a close action. Colours and icon follow
  /// MessageType, and the pressed button is reported through Result and RequestClose.
  /// </summary>
  public  class Frm3OptionsBigViewModel : INotifyPropertyChanged
    {
        private string _title;
        private string _message;
        /// <summary>
        /// These defaults apply only to the parameterless constructor. The other constructor
        /// overwrites all three with its own defaults, which happen to match.
        /// </summary>
        private string _primaryButtonText = "OK";
        private string _secondaryButtonText = "Details";
        private string _tertiaryButtonText = "Cancel";
        private MessageBoxType _messageType;
        private Brush _titleColor;
        private Brush _iconBackground;
        private Brush _iconForeground;
        private Brush _primaryButtonBackground;
        private Brush _primaryButtonHover;
        private Brush _primaryButtonForeground;
        private string _iconPath;

        public event PropertyChangedEventHandler PropertyChanged;
        public event EventHandler<DialogResult3> RequestClose;

        /// <summary>
        /// The caller's member name is passed automatically, so each property setter raises the
        /// change for itself without a string literal.
        /// </summary>
        protected void onPropertyChanged([CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        public string Title
        {
            get => _title;
            set { _title = value; onPropertyChanged(); }
        }

        public string Message
        {
            get => _message;
            set { _message = value; onPropertyChanged(); }
        }

        public string PrimaryButtonText
        {
            get => _primaryButtonText;
            set { _primaryButtonText = value; onPropertyChanged(); }
        }

        public string SecondaryButtonText
        {
            get => _secondaryButtonText;
            set { _secondaryButtonText = value; onPropertyChanged(); }
        }

        public string TertiaryButtonText
        {
            get => _tertiaryButtonText;
            set { _tertiaryButtonText = value; onPropertyChanged(); }
        }

        public MessageBoxType MessageType
        {
            get => _messageType;
            // Raises the change for MessageType first. UpdateColors then raises a change for every
            // brush and for IconPath.
            set
            {
                _messageType = value;
                onPropertyChanged();
                // Keeps the colours in step when the type changes after construction. Without this
                // call, bindings would keep showing the previous type's colours.
                UpdateColors();
            }
        }

        public Brush TitleColor
        {
            get => _titleColor;
            set { _titleColor = value; onPropertyChanged(); }
        }

        public Brush IconBackground
        {
            get => _iconBackground;
            set { _iconBackground = value; onPropertyChanged(); }
        }

        public Brush IconForeground
        {
            get => _iconForeground;
            set { _iconForeground = value; onPropertyChanged(); }
        }

        public Brush PrimaryButtonBackground
        {
            get => _primaryButtonBackground;
            set { _primaryButtonBackground = value; onPropertyChanged(); }
        }

        public Brush PrimaryButtonHover
        {
            get => _primaryButtonHover;
            set { _primaryButtonHover = value; onPropertyChanged(); }
        }

        public Brush PrimaryButtonForeground
        {
            get => _primaryButtonForeground;
            set { _primaryButtonForeground = value; onPropertyChanged(); }
        }

        /// <summary>
        /// Path markup for the icon shape. UpdateColors replaces it for each of the four message
        /// types.
        /// </summary>
        public string IconPath
        {
            get => _iconPath;
            set { _iconPath = value; onPropertyChanged(); }
        }

        // To store which button was pressed
        public DialogResult3 Result { get; private set; }

        /// <summary>
        /// These are assigned once in initializeCommands. The setters raise no change notification,
        /// so a replacement set after binding would not reach the view.
        /// </summary>
        public ICommand PrimaryCommand { get; set; }
        public ICommand SecondaryCommand { get; set; }
        public ICommand TertiaryCommand { get; set; }
        public ICommand CloseCommand { get; set; }

        /// <summary>
        /// Creates a new instance of the Frm3OptionsBigViewModel class with default settings.
        /// </summary>
        public Frm3OptionsBigViewModel()
        {
            // Initialize commands   
            initializeCommands();
            // MessageType still holds the enum's default value here. If that value matches none of
            // the four cases, the brushes and IconPath stay null.
            UpdateColors();
        }

        /// <summary>
        /// Creates a new instance of the Frm3OptionsBigViewModel class with the specified properties.
        /// </summary>
        /// <remarks>This constructor prepares the view model for display by initializing required
        /// commands and setting up color themes based on the specified message type.</remarks>
        /// <param name="messageType">The type of message to display, which determines the style and severity of the message box.</param>
        /// <param name="title">The title text to display in the message box dialog.</param>
        /// <param name="message">The main message content to be shown to the user.</param>
        /// <param name="primaryButtonText">The text for the primary action button. Defaults to "OK" if not specified.</param>
        /// <param name="secondaryButtonText">The text for the secondary action button. Defaults to "Details" if not specified.</param>
        /// <param name="tertiaryButtonText">The text for the tertiary action button. Defaults to "Cancel" if not specified.</param>
        public Frm3OptionsBigViewModel(MessageBoxType messageType, string title, string message, 
            string primaryButtonText = "OK", string secondaryButtonText = "Details", 
            string tertiaryButtonText = "Cancel")
        {
           // Assigning the fields directly raises no PropertyChanged and skips the MessageType
           // setter. For that reason UpdateColors must be called explicitly below.
           _messageType = messageType;
            _title = title;
            _message = message;
            _primaryButtonText = primaryButtonText;
            _secondaryButtonText = secondaryButtonText;
            _tertiaryButtonText = tertiaryButtonText;
            
            initializeCommands();
            // This must run after _messageType is assigned, because the switch reads MessageType
            // to pick the palette.
            UpdateColors();
        }

        /// <summary>
        /// Initialize user commands
        /// </summary>
        private void initializeCommands()
        {
            PrimaryCommand = new RelayCommand(executePrimary);
            SecondaryCommand = new RelayCommand(executeSecondary);
            TertiaryCommand = new RelayCommand(executeTertiary);
            CloseCommand = new RelayCommand(executeClose);
        }

        /// <summary>
        /// Uodates colors according to the message option type
        /// </summary>
        private void UpdateColors()
        {
           // There is no default branch. A type outside these four leaves every brush and IconPath
           // as they were, which is null on a fresh instance.
           switch (MessageType)
            {
                case MessageBoxType.Information:
                    // Title, icon foreground and primary button share one colour. The hover brush
                    // is a darker shade of it.
                    TitleColor = new SolidColorBrush(Color.FromRgb(37, 99, 235));
                    IconBackground = new SolidColorBrush(Color.FromRgb(219, 234, 254));
                    IconForeground = new SolidColorBrush(Color.FromRgb(37, 99, 235));
                    PrimaryButtonBackground = new SolidColorBrush(Color.FromRgb(37, 99, 235));
                    PrimaryButtonHover = new SolidColorBrush(Color.FromRgb(29, 78, 216));
                    PrimaryButtonForeground = new SolidColorBrush(Colors.White);
                    IconPath = "M12 2C6.48 2 2 6.48 2 12s4.48 10 10 10 10-4.48 10-10S17.52 2 12 2zm1 15h-2v-6h2v6zm0-8h-2V7h2v2z";
                    break;

                case MessageBoxType.Warning:
                    // For Warning the primary button uses its own colour pair, unlike the other
                    // types where it matches the title colour.
                    TitleColor = new SolidColorBrush(Color.FromRgb(234, 179, 8));
                    IconBackground = new SolidColorBrush(Color.FromRgb(254, 249, 195));
                    IconForeground = new SolidColorBrush(Color.FromRgb(234, 179, 8));
                    PrimaryButtonBackground = new SolidColorBrush(Color.FromRgb(249, 115, 22));
                    PrimaryButtonHover = new SolidColorBrush(Color.FromRgb(234, 88, 12));
                    PrimaryButtonForeground = new SolidColorBrush(Colors.White);
                    IconPath = "M1 21h22L12 2 1 21zm12-3h-2v-2h2v2zm0-4h-2v-4h2v4z";
                    break;

                case MessageBoxType.Success:
                    TitleColor = new SolidColorBrush(Color.FromRgb(34, 197, 94));
                    IconBackground = new SolidColorBrush(Color.FromRgb(220, 252, 231));
                    IconForeground = new SolidColorBrush(Color.FromRgb(34, 197, 94));
                    PrimaryButtonBackground = new SolidColorBrush(Color.FromRgb(34, 197, 94));
                    PrimaryButtonHover = new SolidColorBrush(Color.FromRgb(22, 163, 74));
                    PrimaryButtonForeground = new SolidColorBrush(Colors.White);
                    IconPath = "M12 2C6.48 2 2 6.48 2 12s4.48 10 10 10 10-4.48 10-10S17.52 2 12 2zm-2 15l-5-5 1.41-1.41L10 14.17l7.59-7.59L19 8l-9 9z";
                    break;

                case MessageBoxType.Attention:
                    TitleColor = new SolidColorBrush(Color.FromRgb(239, 68, 68));
                    IconBackground = new SolidColorBrush(Color.FromRgb(254, 226, 226));
                    IconForeground = new SolidColorBrush(Color.FromRgb(239, 68, 68));
                    PrimaryButtonBackground = new SolidColorBrush(Color.FromRgb(239, 68, 68));
                    PrimaryButtonHover = new SolidColorBrush(Color.FromRgb(220, 38, 38));
                    // Each call creates new brushes, so every change of type replaces the bound
                    // brush instances.
                    PrimaryButtonForeground = new SolidColorBrush(Colors.White);
                    IconPath = "M12 2C6.48 2 2 6.48 2 12s4.48 10 10 10 10-4.48 10-10S17.52 2 12 2zm1 15h-2v-2h2v2zm0-4h-2V7h2v6z";
                    break;
            }
        }

        /// <summary>
        /// Call back for primary button
        /// </summary>
        /// <param name="parameter">some potential parametert for delegates</param>
        private void executePrimary(object parameter)
        {
            // Result is set before the event is raised, so a handler that reads Result instead of
            // the event argument sees the same value.
            Result = DialogResult3.Primary;
            // With no subscriber the dialog does not close. Result is still recorded, though.
            RequestClose?.Invoke(this, DialogResult3.Primary);
        }

        /// <summary>
        /// Call back for secondary button
        /// </summary>
        /// <param name="parameter">some potential parametert for delegates</param>
        private void executeSecondary(object parameter)
        {
            Result = DialogResult3.Secondary;
            RequestClose?.Invoke(this, DialogResult3.Secondary);
        }

        /// <summary>
        /// Call back for tertialy button
        /// </summary>
        /// <param name="parameter">some potential parametert for delegates</param>
        private void executeTertiary(object parameter)
        {
            Result = DialogResult3.Tertiary;
            RequestClose?.Invoke(this, DialogResult3.Tertiary);
        }

        /// <summary>
        /// Call back for close actions
        /// </summary>
        /// <param name="parameter">some potential parametert for delegates</param>
        private void executeClose(object parameter)
        {
            // The close action reports None, so callers can tell a dismissal apart from any of the
            // three buttons.
            Result = DialogResult3.None;
            RequestClose?.Invoke(this, DialogResult3.None);
        }

    }

}
