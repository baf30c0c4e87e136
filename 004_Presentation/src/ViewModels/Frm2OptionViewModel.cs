/*
 * Backs a two-button message dialog: callers build it with a message type, title, text and button
 * captions, and bindings read its properties. Setting the message type runs UpdateColors, which
 * picks brushes and an icon path for Information, Warning, Success or Attention. The Message
 * setter rewrites the text so that drive-letter paths start on new lines and can wrap after
 * backslashes. Each of the three commands stores a DialogResult in Result and then raises
 * RequestClose, so the owner of the window can close it and read the outcome.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.ComponentModel;

namespace Presentation.ViewModels
{
    /// <summary>
    /// ViewModel para Frm2Option
    /// Este ViewModel implementa INotifyPropertyChanged para notificar cambios en las propiedades
    /// y RelayCommand para manejar las interacciones del usuario
    /// </summary>
    public class Frm2OptionViewModel : INotifyPropertyChanged
    {
        #region Private Fields
        /// <summary>
        /// Most of these backing fields are written through their properties so bindings get a
        /// change notice, but the parameterized constructor writes several directly before any
        /// binding exists.
        /// </summary>
        private string _title;
        private string _message;
        private MessageBoxType _messageType;
        private Brush _titleColor;
        private Brush _iconBackground;
        private Brush _iconForeground;
        private Brush _primaryButtonBackground;
        private Brush _primaryButtonHover;
        private Brush _primaryButtonForeground;
        private string _iconPath;
        /// <summary>
        /// These defaults hold only for the parameterless constructor; the other constructor
        /// overwrites both fields with its arguments.
        /// </summary>
        private string _primaryButtonText = "OK";
        private string _secondaryButtonText = "Cancel";
        /// <summary>
        /// The parameterless constructor leaves this at the Visibility default, Visible, so that
        /// dialog shows the secondary button with the default caption.
        /// </summary>
        private Visibility _secondaryButtonVisibility;
        #endregion

        #region Events
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Each command raises this after setting Result; with no subscriber nothing closes, though
        /// Result is still updated.
        /// </summary>
        public event EventHandler<DialogResult> RequestClose;
        /// <summary>
        /// CallerMemberName fills name when a setter calls this without an argument; every setter
        /// here passes nameof explicitly, which gives the same string.
        /// </summary>
        protected void onPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string name = null) => 
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        #endregion

        #region Properties
        public string Title
        {
            get { return _title; }
            set
            {
                _title = value;
                // Notificar el cambio de la propiedad
                onPropertyChanged(nameof(Title));
            }
        }

        public string Message
        {
            get { return _message; }
            set 
            { 
                // Null or empty text skips the rewriting and is stored as it is.
                if (!string.IsNullOrEmpty(value))
                {
                    // Insertar un salto de línea antes de cada nueva ruta (Unidad: Alfabeto:\)
                    // Buscamos espacios en blanco seguidos de una letra, dos puntos y barra invertida
                    value = System.Text.RegularExpressions.Regex.Replace(value, @"\s+(?=[A-Za-z]:\\)", "\n");
                    
                    // Establecer "zero width space" después de cada barra invertida "\"
                    // para permitir el salto de línea dentro de las rutas
                    value = value.Replace("\\", "\\\u200B");
                }

                _message = value;
                onPropertyChanged(nameof(Message));                
            }
        }

        public string PrimaryButtonText
        {
            get { return _primaryButtonText; }
            set
            {
                _primaryButtonText = value;
                onPropertyChanged(nameof(PrimaryButtonText));
            }
        }

        public string SecondaryButtonText
        {
            get { return _secondaryButtonText; }
            set
            {
                _secondaryButtonText = value;
                onPropertyChanged(nameof(SecondaryButtonText));
            }
        }

        public MessageBoxType MessageType
        {
            get { return _messageType; }
            set 
            { 
                // The field is set before UpdateColors runs because that method switches on the
                // field, not on value.
                _messageType = value;
                onPropertyChanged(nameof(MessageType));
                // Rebuilds the six brushes and the icon path, raising a change notice for each
                // one.
                UpdateColors();
            }
        }

        public Brush TitleColor
        {
            get { return _titleColor; }
            set
            {
                _titleColor = value;
                onPropertyChanged(nameof(TitleColor));
            }
        }

        public Brush IconBackground
        {
            get { return _iconBackground; }
            set
            {
                _iconBackground = value;
                onPropertyChanged(nameof(IconBackground));
            }
        }

        public Brush IconForeground
        {
            get { return _iconForeground; }
            set
            {
                _iconForeground = value;
                onPropertyChanged(nameof(IconForeground));
            }
        }

        public Brush PrimaryButtonBackground
        {
            get { return _primaryButtonBackground; }
            set
            {
                _primaryButtonBackground = value;
                onPropertyChanged(nameof(PrimaryButtonBackground));
            }
        }

        public Brush PrimaryButtonHover
        {
            get { return _primaryButtonHover; }
            set
            {
                _primaryButtonHover = value;
                onPropertyChanged(nameof(PrimaryButtonHover));
            }
        }

        public Brush PrimaryButtonForeground
        {
            get { return _primaryButtonForeground; }
            set
            {
                _primaryButtonForeground = value;
                onPropertyChanged(nameof(PrimaryButtonForeground));
            }
        }

        public string IconPath
        {
            get { return _iconPath; }
            set
            {
                _iconPath = value;
                onPropertyChanged(nameof(IconPath));
            }
        }

        /// <summary>
        /// Only the three command handlers write this; it keeps its default until one of them runs.
        /// </summary>
        public DialogResult Result { get; private set; }
        public Visibility SecondaryButtonVisibility 
        {
            get { return _secondaryButtonVisibility; }
            set 
            { 
                _secondaryButtonVisibility = value;
                // Notificar el cambio de la propiedad
                onPropertyChanged(nameof(SecondaryButtonVisibility));
            }
        }
        #endregion

        #region Commands
        /// <summary>
        /// Callers can replace a command through these public setters, but then that button no
        /// longer sets Result or raises RequestClose unless the replacement does so.
        /// </summary>
        public ICommand PrimaryCommand { get; set; }
        public ICommand SecondaryCommand { get; set; }
        public ICommand CloseCommand { get; set; }
        #endregion


        #region Constructor
        public Frm2OptionViewModel()
        {
            // Inicializar los comandos
            initializeCommands();
            // Applies the look for the default MessageBoxType value; if that value matches none of
            // the switch cases, every brush and IconPath stays null.
            UpdateColors();
        }
        /// <summary>
        /// Inicializa una nueva instancia de Frm2OptionViewModel
        /// </summary>
        /// <param name="messageType">Tipo de mensaje</param>
        /// <param name="title">Título del mensaje</param>
        /// <param name="message">Contenido del mensaje</param>
        /// <param name="primaryButtonText">Texto del botón principal</param>
        /// <param name="secondaryButtonText">Texto del botón secundario</param>
        public Frm2OptionViewModel(
            MessageBoxType messageType, 
            string title, 
            string message, 
            string primaryButtonText = "OK", 
            string secondaryButtonText = "Cancel")
        {
            _messageType = messageType;
            _title = title;
            // This goes through the property, unlike its neighbors, so the line breaks before
            // paths and the zero-width spaces also apply to constructor input.
            this.Message = message;
            _primaryButtonText = primaryButtonText;
            // A null or empty secondary caption hides the secondary button below; Hidden keeps the
            // button's layout space, unlike Collapsed.
            _secondaryButtonText = secondaryButtonText;
            // Inicializar los comandos
            initializeCommands();
            // This runs after _messageType is set so that the brushes match the requested type.
            UpdateColors();  // Actualizar colores basados en el tipo
            // Mostrar el botón secundario si hay un texto para él
            if (!string.IsNullOrEmpty(_secondaryButtonText))
                SecondaryButtonVisibility = Visibility.Visible;
            else
                SecondaryButtonVisibility = Visibility.Hidden;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Inicializa los comandos del ViewModel
        /// </summary>
        private void initializeCommands()
        {
            // Each command wraps one handler, and the handlers ignore the command parameter.
            PrimaryCommand = new Commands.RelayCommand(executePrimary);
            SecondaryCommand = new Commands.RelayCommand(executeSecondary);
            CloseCommand = new Commands.RelayCommand(executeClose);
        }

        /// <summary>
        /// Actualiza los colores basados en el tipo de mensaje
        /// </summary>
        private void UpdateColors()
        {
            // Only these four types are handled; any other value leaves the brushes and icon path
            // from the previous call, or null if no case has run yet.
            switch (_messageType)
            {
                case MessageBoxType.Information:
                    // In this case the title, icon foreground and button background share one
                    // color, and the hover brush uses lower RGB values than the button.
                    TitleColor = new SolidColorBrush(Color.FromRgb(37, 99, 235)); // #2563EB
                    IconBackground = new SolidColorBrush(Color.FromRgb(219, 234, 254)); // #DBEAFE
                    IconForeground = new SolidColorBrush(Color.FromRgb(37, 99, 235)); // #2563EB
                    PrimaryButtonBackground = new SolidColorBrush(Color.FromRgb(37, 99, 235)); // #2563EB
                    PrimaryButtonHover = new SolidColorBrush(Color.FromRgb(29, 78, 216)); // #1D4ED8
                    PrimaryButtonForeground = new SolidColorBrush(Colors.White);
                    // IconPath holds path geometry markup for the view to draw, and each case sets
                    // its own.
                    IconPath = "M12 2C6.48 2 2 6.48 2 12s4.48 10 10 10 10-4.48 10-10S17.52 2 12 2zm1 15h-2v-6h2v6zm0-8h-2V7h2v2z";
                    break;
                    
                case MessageBoxType.Warning:
                    TitleColor = new SolidColorBrush(Color.FromRgb(234, 179, 8)); // #EAB308
                    IconBackground = new SolidColorBrush(Color.FromRgb(254, 249, 195)); // #FEF9C3
                    IconForeground = new SolidColorBrush(Color.FromRgb(234, 179, 8)); // #EAB308
                    // Unlike the other cases, the Warning button background and hover differ from
                    // the title and icon color.
                    PrimaryButtonBackground = new SolidColorBrush(Color.FromRgb(249, 115, 22)); // #F97316
                    PrimaryButtonHover = new SolidColorBrush(Color.FromRgb(234, 88, 12)); // #EA580C
                    PrimaryButtonForeground = new SolidColorBrush(Colors.White);
                    IconPath = "M1 21h22L12 2 1 21zm12-3h-2v-2h2v2zm0-4h-2v-4h2v4z";
                    break;
                    
                case MessageBoxType.Success:
                    TitleColor = new SolidColorBrush(Color.FromRgb(34, 197, 94)); // #22C55E
                    IconBackground = new SolidColorBrush(Color.FromRgb(220, 252, 231)); // #DCFCE7
                    IconForeground = new SolidColorBrush(Color.FromRgb(34, 197, 94)); // #22C55E
                    PrimaryButtonBackground = new SolidColorBrush(Color.FromRgb(34, 197, 94)); // #22C55E
                    PrimaryButtonHover = new SolidColorBrush(Color.FromRgb(22, 163, 74)); // #16A34A
                    // Every case sets the button text brush to white, so only the backgrounds vary
                    // by type.
                    PrimaryButtonForeground = new SolidColorBrush(Colors.White);
                    IconPath = "M12 2C6.48 2 2 6.48 2 12s4.48 10 10 10 10-4.48 10-10S17.52 2 12 2zm-2 15l-5-5 1.41-1.41L10 14.17l7.59-7.59L19 8l-9 9z";
                    break;
                    
                case MessageBoxType.Attention:
                    TitleColor = new SolidColorBrush(Color.FromRgb(239, 68, 68)); // #EF4444
                    IconBackground = new SolidColorBrush(Color.FromRgb(254, 226, 226)); // #FEE2E2
                    IconForeground = new SolidColorBrush(Color.FromRgb(239, 68, 68)); // #EF4444
                    PrimaryButtonBackground = new SolidColorBrush(Color.FromRgb(239, 68, 68)); // #EF4444
                    PrimaryButtonHover = new SolidColorBrush(Color.FromRgb(220, 38, 38)); // #DC2626
                    PrimaryButtonForeground = new SolidColorBrush(Colors.White);
                    IconPath = "M12 2C6.48 2 2 6.48 2 12s4.48 10 10 10 10-4.48 10-10S17.52 2 12 2zm1 15h-2v-2h2v2zm0-4h-2V7h2v6z";
                    break;
            }
        }

        /// <summary>
        /// Ejecuta la acción del botón principal
        /// </summary>
        /// <param name="parameter">Parámetro del comando</param>
        private void executePrimary(object parameter)
        {
            // Result is set before the event fires, so a handler that reads Result already sees
            // Primary.
            Result = DialogResult.Primary;
            RequestClose?.Invoke(this, DialogResult.Primary);
        }

        /// <summary>
        /// Ejecuta la acción del botón secundario
        /// </summary>
        /// <param name="parameter">Parámetro del comando</param>
        private void executeSecondary(object parameter)
        {
            // This reports the second button, which the parameterized constructor shows only when
            // its caption is non-empty.
            Result = DialogResult.Secondary;
            RequestClose?.Invoke(this, DialogResult.Secondary);
        }

        /// <summary>
        /// Ejecuta la acción de cerrar el mensaje
        /// </summary>
        /// <param name="parameter">Parámetro del comando</param>
        private void executeClose(object parameter)
        {
            // None marks a close through the close command rather than either button, so callers
            // can tell a dismissal from a choice.
            Result = DialogResult.None;
            RequestClose?.Invoke(this, DialogResult.None);
        }
        #endregion
  
    }
}
