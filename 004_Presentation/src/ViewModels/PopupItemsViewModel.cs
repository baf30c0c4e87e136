/*
 * Holds the bindable state of one popup list entry: its label, icon, the command it runs,
 * separator and logout flags, and an inline edit mode with its own text and commands. Each
 * notifying setter stores the value, then raises PropertyChanged with the property's name, even
 * when the value is unchanged. The edit, delete, save and cancel commands are supplied from
 * outside, and the class contains no logic that reacts to them.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using System.Windows.Media;

namespace Presentation.ViewModels
{
    public class PopupItemsViewModel : INotifyPropertyChanged
    {
        private string text;
        private ImageSource icon;
        private bool isSeparator;
        private bool isSeparatorBefore;
        private bool isLogout;
        private bool isFavoriteItem;
        private bool isEditing;
        private string editText;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Names are passed as string literals, so each must match its property exactly or bound
        /// views will not refresh.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            // The null-conditional invoke skips raising the event when nothing has subscribed.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public string Text
        {
            get { return text; }
            set
            {
                text = value;
                OnPropertyChanged("Text");
            }
        }

        public ImageSource Icon
        {
            get { return icon; }
            set
            {
                icon = value;
                OnPropertyChanged("Icon");
            }
        }

        /// <summary>
        /// Command properties raise no notification, so a command assigned after a view has read it
        /// is not picked up by that view.
        /// </summary>
        public ICommand Command { get; set; }

        public bool IsSeparator
        {
            get { return isSeparator; }
            set
            {
                isSeparator = value;
                OnPropertyChanged("IsSeparator");
            }
        }

        public bool IsSeparatorBefore
        {
            get { return isSeparatorBefore; }
            set
            {
                isSeparatorBefore = value;
                OnPropertyChanged("IsSeparatorBefore");
            }
        }

        public bool IsLogout
        {
            get { return isLogout; }
            set
            {
                isLogout = value;
                OnPropertyChanged("IsLogout");
            }
        }

        public bool IsFavoriteItem
        {
            get { return isFavoriteItem; }
            set
            {
                isFavoriteItem = value;
                OnPropertyChanged("IsFavoriteItem");
            }
        }

        public bool IsEditing
        {
            get { return isEditing; }
            set
            {
                isEditing = value;
                OnPropertyChanged("IsEditing");
            }
        }

        /// <summary>
        /// EditText is separate from Text, so typing into it leaves Text unchanged until other code
        /// copies it across.
        /// </summary>
        public string EditText
        {
            get { return editText; }
            set
            {
                editText = value;
                OnPropertyChanged("EditText");
            }
        }

        public ICommand EditCommand { get; set; }
        public ICommand DeleteCommand { get; set; }
        public ICommand SaveEditCommand { get; set; }
        public ICommand CancelEditCommand { get; set; }
    }
}
