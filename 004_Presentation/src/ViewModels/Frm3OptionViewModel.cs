using Controller;
using Domain;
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
    /// Row for the scheme
    /// </summary>
    public class SchemeRow
    {
        /// <summary>
        /// All columns are already formatted strings, so no number formatting or arithmetic happens
        /// in this row type.
        /// </summary>
        public string Item { get; set; }
        public string SchemeApplied { get; set; }
        public string Qty { get; set; }
        public string Unit { get; set; }
        public string ListPrice { get; set; }
        public string Discount { get; set; }

        /// <summary>
        /// Indicates if the current row is a scheme one or article one
        /// </summary>
        public bool IsSchemeRow { get; set; }
    }

    /// <summary>
    /// Sets the data to be shown in the option dialog
    /// </summary>
    public class Frm3OptionViewModel : INotifyPropertyChanged
    {
        private string _title;
        private string _message;
        private string _primaryButtonText = "OK";
        private string _secondaryButtonText = "Details";
        private string _tertiaryButtonText = "Cancel";
        /// <summary>
        /// Neither constructor sets this field, so the fourth button starts hidden until
        /// QuaternaryButtonText is assigned.
        /// </summary>
        private string _quaternaryButtonText; // Optional - null/empty means not shown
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
        /// The caller's member name is passed automatically. Explicit names are still needed for
        /// computed properties such as QuaternaryVisibility.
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

        public string QuaternaryButtonText
        {
            get => _quaternaryButtonText;
            set 
            { 
                _quaternaryButtonText = value; 
                onPropertyChanged();
                // QuaternaryVisibility has no backing field and is derived from this text. Without
                // this second notification, the button would not appear or disappear when the text
                // changes.
                onPropertyChanged(nameof(QuaternaryVisibility));
            }
        }

        /// <summary>
        /// Both null and the empty string collapse the button. Whitespace-only text still shows it,
        /// for example " " is Visible.
        /// </summary>
        public Visibility QuaternaryVisibility =>
            string.IsNullOrEmpty(_quaternaryButtonText) ? Visibility.Collapsed : Visibility.Visible;

        public MessageBoxType MessageType
        {
            get => _messageType;
            // Raises the change for MessageType, then recolours. UpdateColors raises changes for
            // each brush and for IconPath.
            set
            {
                _messageType = value;
                onPropertyChanged();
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

        public string IconPath
        {
            get => _iconPath;
            set { _iconPath = value; onPropertyChanged(); }
        }

        // To store which button was pressed
        public DialogResult3 Result { get; private set; }

        /// <summary>
        /// These are set once in initializeCommands. The setters raise no change notification, so a
        /// command replaced after binding is not picked up by the view.
        /// </summary>
        public ICommand PrimaryCommand { get; set; }
        public ICommand SecondaryCommand { get; set; }
        public ICommand TertiaryCommand { get; set; }
        /// <summary>
        /// This command is created even while the fourth button is collapsed. Hiding the button
        /// does not disable the command.
        /// </summary>
        public ICommand QuaternaryCommand { get; set; }
        public ICommand CloseCommand { get; set; }

        public Frm3OptionViewModel()
        {
            // Initialize commands   
            initializeCommands();
            // MessageType holds the enum's default value here. If that value matches none of the
            // four cases, brushes and IconPath remain null.
            UpdateColors();
        }

        /// <summary>
        /// Initializes a new instance of the Frm3OptionViewModel class with the specified message details and button
        /// labels.
        /// </summary>
        /// <param name="messageType">The type of message to display, which determines the visual style and severity of the message box.</param>
        /// <param name="title">The title text to display in the message box dialog.</param>
        /// <param name="message">The main message content to be shown to the user.</param>
        /// <param name="primaryButtonText">The text to display on the primary action button. The default is "OK".</param>
        /// <param name="secondaryButtonText">The text to display on the secondary action button. The default is "Details".</param>
        /// <param name="tertiaryButtonText">The text to display on the tertiary action button. The default is "Cancel".</param>
        public Frm3OptionViewModel(MessageBoxType messageType, string title, string message,
           string primaryButtonText = "OK", string secondaryButtonText = "Details",
           string tertiaryButtonText = "Cancel")
        {
            // Fields are assigned directly, so no PropertyChanged is raised and the MessageType
            // setter is bypassed. That is why UpdateColors is called at the end.
            _messageType = messageType;
            _title = title;
            _message = message;
            _primaryButtonText = primaryButtonText;
            _secondaryButtonText = secondaryButtonText;
            // There is no parameter for the fourth button. Callers must set QuaternaryButtonText
            // afterwards for that button to be shown.
            _tertiaryButtonText = tertiaryButtonText;
           
            initializeCommands();
            // This runs after _messageType is assigned, because the switch reads MessageType to
            // choose the palette.
            UpdateColors();
        }

        /// <summary>
        /// Initialize commands to use
        /// </summary>
        private void initializeCommands()
        {
            PrimaryCommand = new RelayCommand(executePrimary);
            SecondaryCommand = new RelayCommand(executeSecondary);
            TertiaryCommand = new RelayCommand(executeTertiary);
            QuaternaryCommand = new RelayCommand(executeQuaternary);
            CloseCommand = new RelayCommand(executeClose);
        }
     
        /// <summary>
        /// Upddate colors according to the message type
        /// </summary>
        private void UpdateColors()
        {
            // There is no default branch. An unlisted type keeps the previous brushes and
            // IconPath, or null on a new instance.
            switch (MessageType)
            {
                case MessageBoxType.Information:
                    TitleColor = new SolidColorBrush(Color.FromRgb(37, 99, 235));
                    IconBackground = new SolidColorBrush(Color.FromRgb(219, 234, 254));
                    IconForeground = new SolidColorBrush(Color.FromRgb(37, 99, 235));
                    PrimaryButtonBackground = new SolidColorBrush(Color.FromRgb(37, 99, 235));
                    PrimaryButtonHover = new SolidColorBrush(Color.FromRgb(29, 78, 216));
                    PrimaryButtonForeground = new SolidColorBrush(Colors.White);
                    IconPath = "M12 2C6.48 2 2 6.48 2 12s4.48 10 10 10 10-4.48 10-10S17.52 2 12 2zm1 15h-2v-6h2v6zm0-8h-2V7h2v2z";
                    break;

                case MessageBoxType.Warning:
                    TitleColor = new SolidColorBrush(Color.FromRgb(234, 179, 8));
                    IconBackground = new SolidColorBrush(Color.FromRgb(254, 249, 195));
                    IconForeground = new SolidColorBrush(Color.FromRgb(234, 179, 8));
                    // For Warning the primary button uses a separate colour pair from the title
                    // and icon. Every other type reuses the title colour for the button.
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
                    PrimaryButtonForeground = new SolidColorBrush(Colors.White);
                    IconPath = "M12 2C6.48 2 2 6.48 2 12s4.48 10 10 10 10-4.48 10-10S17.52 2 12 2zm1 15h-2v-2h2v2zm0-4h-2V7h2v6z";
                    break;
            }
        }

        /// <summary>
        /// User request for closing with PRIMARY button
        /// </summary>
        /// <param name="parameter">parameter associated with callback</param>
        private void executePrimary(object parameter)
        {
            // Result is assigned before raising RequestClose, so a handler reading Result gets the
            // same value as the event argument.
            Result = DialogResult3.Primary;
            // If nothing subscribes to RequestClose, the dialog stays open, but Result already
            // holds Primary.
            RequestClose?.Invoke(this, DialogResult3.Primary);
        }

        /// <summary>
        /// User request for closing with SECONDARY button
        /// </summary>
        /// <param name="parameter">parameter associated with callback</param>
        private void executeSecondary(object parameter)
        {
            Result = DialogResult3.Secondary;
            RequestClose?.Invoke(this, DialogResult3.Secondary);
        }

        /// <summary>
        /// User request for closing with TERTIARY button 
        /// </summary>
        /// <param name="parameter">parameter associated with callback</param>
        private void executeTertiary(object parameter)
        {
            Result = DialogResult3.Tertiary;
            RequestClose?.Invoke(this, DialogResult3.Tertiary);
        }

        /// <summary>
        /// User request for closing with QUATERNARY button 
        /// </summary>
        /// <param name="parameter">parameter associated with callback</param>
        private void executeQuaternary(object parameter)
        {
            // Quaternary is reported only when the command is executed. Text or visibility alone
            // never changes Result.
            Result = DialogResult3.Quaternary;
            RequestClose?.Invoke(this, DialogResult3.Quaternary);
        }

        /// <summary>
        /// Closing without a button reports None, which keeps a dismissal distinct from all four
        /// buttons.
        /// </summary>
        private void executeClose(object parameter)
        {
            Result = DialogResult3.None;
            // Like the button handlers, Result is set first, and without a subscriber nothing
            // closes.
            RequestClose?.Invoke(this, DialogResult3.None);
        }
    }
}
