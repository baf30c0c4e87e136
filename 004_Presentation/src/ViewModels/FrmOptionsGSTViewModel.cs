/*
 * Builds the data for a GST options dialog from a report ID, a message, a list of button captions
 * and a title, and reports which button closed it. The constructor makes one command per caption
 * and picks the optional eReturn and hint texts by report ID. Each button command goes through
 * selectOption, and CloseCommand goes through executeCloseCommand. Both set Result and raise
 * RequestClose, so the view must subscribe to RequestClose to close itself.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using Presentation.Commands;
using Presentation.Services;

namespace Presentation.ViewModels
{
    /// <summary>
    /// ViewModel for the GST Options popup dialog.
    /// Follows MVVM pattern - no UI element access, all data binding.
    /// </summary>
    public class FrmOptionsGSTViewModel : INotifyPropertyChanged
    {
        // ==================== Events ====================
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// The int argument is the same value as Result: the 1-based button index, or 0 when the
        /// dialog is closed without a choice.
        /// </summary>
        public event System.EventHandler<int> RequestClose;

        // ==================== INotifyPropertyChanged ====================
        private void onPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        // ==================== Properties ====================
        
        /// <summary>
        /// The selected option index (1-based), 0 means cancelled/closed
        /// </summary>
        public int Result { get; private set; }

        private string _title;
        public string Title
        {
            get { return _title; }
            set
            {
                _title = value;
                onPropertyChanged(nameof(Title));
            }
        }

        private string _message;
        public string Message
        {
            get { return _message; }
            set
            {
                _message = value;
                onPropertyChanged(nameof(Message));
            }
        }

        private string _eReturnMessage;
        public string EReturnMessage
        {
            get { return _eReturnMessage; }
            set
            {
                _eReturnMessage = value;
                onPropertyChanged(nameof(EReturnMessage));
                // ShowEReturnMessage is computed from this field and has no setter of its own, so
                // its change notice must be raised here for bindings to refresh.
                onPropertyChanged(nameof(ShowEReturnMessage));
            }
        }

        private string _hintMessage;
        public string HintMessage
        {
            get { return _hintMessage; }
            set
            {
                _hintMessage = value;
                onPropertyChanged(nameof(HintMessage));
                // ShowHintMessage is computed from this field, so it is notified here for the same
                // reason.
                onPropertyChanged(nameof(ShowHintMessage));
            }
        }

        public bool ShowEReturnMessage => !string.IsNullOrEmpty(EReturnMessage);
        public bool ShowHintMessage => !string.IsNullOrEmpty(HintMessage);

        public ObservableCollection<OptionButtonItem> OptionButtons { get; set; }

        public ICommand CloseCommand { get; }

        // ==================== Constructor ====================

        /// <summary>
        /// Creates an empty ViewModel
        /// </summary>
        public FrmOptionsGSTViewModel()
        {
            OptionButtons = new ObservableCollection<OptionButtonItem>();
            // The parameterless constructor leaves OptionButtons empty and Result at 0, so Close
            // is the only action it offers.
            CloseCommand = new RelayCommand(_ => executeCloseCommand(_));
        }
        
        /// <summary>
        /// Creates the ViewModel with options for display
        /// </summary>
        /// <param name="repId">Report ID to determine special handling</param>
        /// <param name="msg">Main message to display</param>
        /// <param name="options">List of option button captions</param>
        /// <param name="title">Window title</param>
        public FrmOptionsGSTViewModel(int repId, string msg, System.Collections.Generic.List<string> options, string title)
        {
            Title = title;
            Message = msg;
            Result = 0;
            OptionButtons = new ObservableCollection<OptionButtonItem>();
            // options must not be null, because the loop below reads options.Count directly.
            CloseCommand = new RelayCommand(_ => executeCloseCommand(_));

            // Create option buttons
            for (int i = 0; i < options.Count; i++)
            {
                // The for-loop variable i is shared by every iteration, so each lambda captures
                // this per-iteration copy instead; capturing i would make every button report
                // options.Count + 1.
                int optionIndex = i + 1; // 1-based index
                var button = new OptionButtonItem
                {
                    Caption = options[i],
                    Command = new RelayCommand(_ => selectOption(optionIndex))
                };
                OptionButtons.Add(button);
            }

            // Configure UI labels based on report type
            var gstReturnGstr1GSTR3BReportIds = new System.Collections.Generic.HashSet<int>
            {
                4021, 3863, 3869, 3770, 3785, 3990, 3885,
                3887, 3871, 4033, 3867, 4016, 4049, 4062
            };
            // Only IDs in this set can show the eReturn text at all; the hint check below uses its
            // own list, which includes 3753 and 4006, and these are not in the set.
            bool shouldShowEReturnMessage = gstReturnGstr1GSTR3BReportIds.Contains(repId);
            bool shouldShowHintMessage = repId == 3753 || 
                                        repId == 4006 ||
                                        repId == 4021 ||
                                        repId == 4033;
            string eReturnMessageToShow = "(We recommend you to check your data thoroughly and reconcile it with your Financial Data before generating eReturn. Once the eReturn has been uploaded, it can not be modified.)";
            
            // For 4021 and 4033, a caption equal to this text, ignoring case, swaps the eReturn
            // text for the portal-credentials note and removes the hint. Example: repId 4021 with
            // that caption shows only the credentials note; without it, the dialog shows the
            // default recommendation plus the 'Direct Upload' hint.
            if ((repId == 4021 || repId == 4033) && options.Count > 0)
            {
                foreach (string optionText in options)
                {
                    if (optionText.Equals("Validate GSTIN and check possible errors in Transaction", 
                        System.StringComparison.OrdinalIgnoreCase))
                    {
                        eReturnMessageToShow = "(To retrieve data from the GST Portal, the GST username and password must be configured in the GST/VAT Configuration.)";
                        shouldShowHintMessage = false;
                        break;
                    }
                }
            }
            
            // With an empty options list, no buttons are created and neither message is set, so
            // both Show flags stay false.
            if (shouldShowEReturnMessage && options.Count > 0)
            {
                EReturnMessage = eReturnMessageToShow;
            }
            
            if (options.Count > 0 && (shouldShowHintMessage || repId == 3793))
            {
                if (shouldShowHintMessage)
                {
                    // Example: repId 3753 is not in the eReturn set, so it shows only the
                    // 'Automatic' hint; 4033 shows the 'Direct Upload' hint.
                    if (repId == 4021 || repId == 4033)
                    {
                        HintMessage = "(In case of any problem with 'Direct Upload' option, generate 'JSON' file and upload to portal)";
                    }
                    else
                    {
                        HintMessage = "(In case of any problem with 'Automatic' option, generate 'JSON' file and upload to portal)";
                    }
                }
            }
        }

        // ==================== Commands ====================

        private void selectOption(int optionIndex)
        {
            // While the global BusyOnline flag is set, a caption containing "Excel" or "Govt.
            // Template" (case-insensitive) is refused. A warning is shown and the dialog stays
            // open with Result unchanged.
            if (Controller.Constants.GlobalVars.BusyOnline && optionIndex > 0 && optionIndex <= OptionButtons.Count)
            {
                // A null caption is treated as empty so the substring checks cannot throw.
                var captionCheck = OptionButtons[optionIndex - 1].Caption ?? "";
                if (captionCheck.IndexOf("Excel", System.StringComparison.OrdinalIgnoreCase) >= 0 ||
                    captionCheck.IndexOf("Govt. Template", System.StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    PopupService.Instance.ShowWarning("Can't Proceed !!", "You have been restricted to use this feature.", null);
                    return;
                }
            }
            // Result is set before RequestClose is raised so that handlers reading Result see the
            // chosen index.
            Result = optionIndex;
            RequestClose?.Invoke(this, Result);
        }

        private void executeCloseCommand(object obj)
        {
            // Any earlier Result is overwritten, so a dialog closed this way always reports 0.
            Result = 0; // 0 means cancelled/closed
            RequestClose?.Invoke(this, 0);
        }
    }

    /// <summary>
    /// Represents an option button in the GST Options dialog
    /// </summary>
    public class OptionButtonItem
    {
        public string Caption { get; set; }
        /// <summary>
        /// The constructor binds this command to one fixed 1-based index.
        /// </summary>
        public ICommand Command { get; set; }
    }
}
