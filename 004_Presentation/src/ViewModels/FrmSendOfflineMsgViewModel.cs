/*
 * Backs an offline e-mail/SMS screen that lists queued outgoing messages, loads one into an editor
 * when it is selected, and offers clear, delete and send. Picking an item through SelectedMessage
 * copies its subject into MessageSubject. The Delete and Send commands are gated by canDelete and
 * canSend, which read the selection and MessageContent. Clearing and deleting reset the selection
 * and both editor fields together. OfflineMessageItem is the row type, one bindable object per
 * message. The back button raises CloseRequested for the host to act on.
 */
using System;
using System.Windows.Input;
using System.Collections.ObjectModel;
using Presentation.Commands;
using Presentation.Helpers;

namespace Presentation.ViewModels
{
    public class FrmSendOfflineMsgViewModel : ViewModelBase
    {
        private string _username;
        private string _sendPending;
        
        // ObservableCollection for offline messages
        private ObservableCollection<OfflineMessageItem> _offlineMessages;
        private OfflineMessageItem _selectedMessage;
        
        // Message editor fields (for editing after loading)
        private string _messageContent;
        private string _messageSubject;

        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

        // Selection properties
        public string Username
        {
            get => _username;
            set => SetProperty(ref _username, value);
        }

        public string SendPending
        {
            get => _sendPending;
            set => SetProperty(ref _sendPending, value);
        }
        
        // Collection of offline messages
        public ObservableCollection<OfflineMessageItem> OfflineMessages
        {
            get => _offlineMessages;
            set => SetProperty(ref _offlineMessages, value);
        }
        
        /// <summary>
        /// The setter calls loadMessageDetails on every assignment, including null and re-assigning
        /// the same item; on null the editor keeps its current subject, so code that deselects must
        /// clear the editor itself, as clearAll and deleteMessage do.
        /// </summary>
        public OfflineMessageItem SelectedMessage
        {
            get => _selectedMessage;
            set
            {
                SetProperty(ref _selectedMessage, value);
                loadMessageDetails();
            }
        }
        
        public string MessageContent
        {
            get => _messageContent;
            set => SetProperty(ref _messageContent, value);
        }
        
        public string MessageSubject
        {
            get => _messageSubject;
            set => SetProperty(ref _messageSubject, value);
        }
        
        // Command properties
        public ICommand ClearAllCommand { get; }
        public ICommand DeleteCommand { get; }
        public ICommand SendCommand { get; }

        public event EventHandler CloseRequested;

        public FrmSendOfflineMsgViewModel()
        {
            // Same one-item title bar as the other option screens; only the back button has a
            // command, and it leads to backCommandExecute.
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText = "Offline E-Mail / SMS / BMS",
                    UsedForListing = false,
                    StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(backCommandExecute)
                }
            };

            // Initialize selection properties
            Username = "Select User";
            SendPending = "Select";
            
            // Initialize collections
            OfflineMessages = new ObservableCollection<OfflineMessageItem>();
            
            initializeSampleData();
            
            // Command implementations
            ClearAllCommand = new RelayCommand(_ => clearAll());
            // Delete needs a selection and Send needs non-blank content; how often the view
            // re-checks these conditions depends on RelayCommand.
            DeleteCommand = new RelayCommand(_ => deleteMessage(), _ => canDelete());
            SendCommand = new RelayCommand(_ => sendMessage(), _ => canSend());
            
            // Initialize editor fields
            MessageContent = "";
            MessageSubject = "";
        }

        private void backCommandExecute(object obj)
        {
            CloseRequested?.Invoke(this, EventArgs.Empty);
        }

        private void initializeSampleData()
        {
        }
        
        private void loadMessageDetails()
        {
            // Only the subject is copied from the item; MessageContent keeps whatever it held,
            // because OfflineMessageItem carries no body.
            if (SelectedMessage != null)
            {
                MessageSubject = SelectedMessage.Subject;
            }
        }
        
        private void clearAll()
        {
            OfflineMessages.Clear();
            MessageContent = "";
            MessageSubject = "";
            // Setting SelectedMessage last works because its setter runs loadMessageDetails, which
            // does nothing for null, so the subject just cleared stays empty.
            SelectedMessage = null;
        }
        
        private bool canDelete()
        {
            return SelectedMessage != null;
        }
        
        private void deleteMessage()
        {
            // Repeats the canDelete check so a direct call with no selection does nothing.
            if (SelectedMessage != null)
            {
                OfflineMessages.Remove(SelectedMessage);
                // The selection is dropped before the fields are cleared; with null the setter
                // loads nothing, so the next two lines leave the editor empty.
                SelectedMessage = null;
                MessageContent = "";
                MessageSubject = "";
            }
        }
        
        private bool canSend()
        {
            // Whitespace-only content such as "   " counts as empty, so Send stays disabled for
            // it.
            return !string.IsNullOrWhiteSpace(MessageContent);
        }
        
        private void sendMessage()
        {
            // Same test as canSend, so a call that skips the command's check returns without
            // acting.
            if (string.IsNullOrWhiteSpace(MessageContent))
                return;
        }
    }
    
    // Model class for offline messages
    public class OfflineMessageItem : ViewModelBase
    {
        /// <summary>
        /// IsChecked is a per-row tick, separate from the single SelectedMessage used by delete and
        /// the editor.
        /// </summary>
        private bool _isChecked;
        /// <summary>
        /// DateTime is a value type, so an item whose time is never set holds DateTime.MinValue
        /// rather than null.
        /// </summary>
        private DateTime _dateTime;
        private string _to;
        private string _subject;
        /// <summary>
        /// Text reason shown for a message whose send failed; it stays null until something assigns
        /// it.
        /// </summary>
        private string _reasonIfFailed;
        
        public bool IsChecked
        {
            get => _isChecked;
            set => SetProperty(ref _isChecked, value);
        }
        
        public DateTime DateTime
        {
            get => _dateTime;
            set => SetProperty(ref _dateTime, value);
        }
        
        public string To
        {
            get => _to;
            set => SetProperty(ref _to, value);
        }
        
        public string Subject
        {
            get => _subject;
            set => SetProperty(ref _subject, value);
        }
        
        public string ReasonIfFailed
        {
            get => _reasonIfFailed;
            set => SetProperty(ref _reasonIfFailed, value);
        }
    }
}
