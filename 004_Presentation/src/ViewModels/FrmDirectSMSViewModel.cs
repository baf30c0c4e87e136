/*
 * Backs the Send SMS form. It holds the form's bound fields, its option lists and its commands,
 * and reports field errors through IDataErrorInfo. Each validated setter stores its value, raises
 * PropertyChanged, then runs that field's rule through the indexer and keeps the result in _error,
 * so Error reflects the field set most recently. The send command first checks internet
 * availability through BWSService, then re-runs the four field rules through validateAll, and
 * calls sendSms only when both checks pass. Either failure stops the command with a warning
 * message box.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Controller.Services;
using Presentation.Helpers;
using Presentation.Commands;
using Presentation.Views;
using Presentation.Controls;

namespace Presentation.ViewModels
{
    /// <summary>View Model for FrmDirectSMS (Send SMS)</summary>
    public class FrmDirectSMSViewModel : INotifyPropertyChanged, IDataErrorInfo
    {
        #region Top Menu

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Callers pass nameof explicitly. The CallerMemberName default applies only when the
        /// argument is omitted, and then it becomes the calling member's name.
        /// </summary>
        private void onPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string name = "")
            => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));

        /// <summary>
        /// Holds a single header entry for the top bar, whose BackCommand is bound to
        /// executeBackCommand.
        /// </summary>
        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

        public FrmDirectSMSViewModel()
        {
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText = "Send SMS",
                    UsedForListing = false,
                    StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(executeBackCommand)
                }
            };

            // Both commands are built once here and exposed through get-only properties, so
            // bindings always see the same instances.
            ConfigCommand = new RelayCommand(executeConfigCommand);
            SendCommand = new RelayCommand(executeSendCommand);

            initializeCollections();
        }

        /// <summary>
        /// Starts every option list empty. The list properties raise no change notification, so a
        /// list should be filled in place rather than replaced once the view has bound to it.
        /// </summary>
        private void initializeCollections()
        {
            SmsApiList = new ObservableCollection<string>();
            PickNumberFromList = new ObservableCollection<string>();
            SendSmsToList = new ObservableCollection<string>();
            AccountGroupList = new ObservableCollection<string>();
            BasisList = new ObservableCollection<string>();
            VoucherTypeList = new ObservableCollection<string>();
            VoucherSeriesList = new ObservableCollection<string>();
        }

        #endregion

        #region Collections

        public ObservableCollection<string> SmsApiList { get; set; }
        public ObservableCollection<string> PickNumberFromList { get; set; }
        public ObservableCollection<string> SendSmsToList { get; set; }
        public ObservableCollection<string> AccountGroupList { get; set; }
        public ObservableCollection<string> BasisList { get; set; }
        public ObservableCollection<string> VoucherTypeList { get; set; }
        public ObservableCollection<string> VoucherSeriesList { get; set; }

        #endregion

        #region Binding Properties

        private string _smsApi;
        public string SmsApi
        {
            get => _smsApi;
            set
            {
                // Each validated setter follows the same order: store the field, notify the view,
                // then run the field's rule so that _error describes the new value.
                _smsApi = value;
                onPropertyChanged(nameof(SmsApi));
                validateProperty(nameof(SmsApi));
            }
        }

        private string _paramValue1;
        public string ParamValue1
        {
            get => _paramValue1;
            set
            {
                // ParamValue1 to ParamValue3 have no case in the indexer, so setting them yields
                // null and clears whatever _error held.
                _paramValue1 = value;
                onPropertyChanged(nameof(ParamValue1));
                validateProperty(nameof(ParamValue1));
            }
        }

        private string _paramValue2;
        public string ParamValue2
        {
            get => _paramValue2;
            set
            {
                _paramValue2 = value;
                onPropertyChanged(nameof(ParamValue2));
                validateProperty(nameof(ParamValue2));
            }
        }

        private string _paramValue3;
        public string ParamValue3
        {
            get => _paramValue3;
            set
            {
                _paramValue3 = value;
                onPropertyChanged(nameof(ParamValue3));
                validateProperty(nameof(ParamValue3));
            }
        }

        private string _pickNumberFrom;
        public string PickNumberFrom
        {
            get => _pickNumberFrom;
            set
            {
                _pickNumberFrom = value;
                onPropertyChanged(nameof(PickNumberFrom));
                validateProperty(nameof(PickNumberFrom));
            }
        }

        private string _sendSmsTo;
        public string SendSmsTo
        {
            get => _sendSmsTo;
            set
            {
                _sendSmsTo = value;
                onPropertyChanged(nameof(SendSmsTo));
                validateProperty(nameof(SendSmsTo));
            }
        }

        private string _accountGroup;
        public string AccountGroup
        {
            get => _accountGroup;
            set
            {
                _accountGroup = value;
                onPropertyChanged(nameof(AccountGroup));
                validateProperty(nameof(AccountGroup));
            }
        }

        private string _whatsappNo;
        public string WhatsappNo
        {
            get => _whatsappNo;
            set
            {
                _whatsappNo = value;
                onPropertyChanged(nameof(WhatsappNo));
                validateProperty(nameof(WhatsappNo));
            }
        }

        private string _basis;
        public string Basis
        {
            get => _basis;
            set
            {
                _basis = value;
                onPropertyChanged(nameof(Basis));
                validateProperty(nameof(Basis));
            }
        }

        private string _voucherType;
        public string VoucherType
        {
            get => _voucherType;
            set
            {
                _voucherType = value;
                onPropertyChanged(nameof(VoucherType));
                validateProperty(nameof(VoucherType));
            }
        }

        private string _voucherSeries;
        public string VoucherSeries
        {
            get => _voucherSeries;
            set
            {
                _voucherSeries = value;
                onPropertyChanged(nameof(VoucherSeries));
                validateProperty(nameof(VoucherSeries));
            }
        }

        private string _startingDate;
        public string StartingDate
        {
            get => _startingDate;
            set
            {
                _startingDate = value;
                onPropertyChanged(nameof(StartingDate));
                validateProperty(nameof(StartingDate));
            }
        }

        private string _endingDate;
        public string EndingDate
        {
            get => _endingDate;
            set
            {
                _endingDate = value;
                onPropertyChanged(nameof(EndingDate));
                validateProperty(nameof(EndingDate));
            }
        }

        private bool _pdfAttachment;
        public bool PdfAttachment
        {
            get => _pdfAttachment;
            set
            {
                // This setter only notifies. Changing the flag doesn't re-run the FilePath rule,
                // so the FilePath error updates only when FilePath is next set or when validateAll
                // runs at send time.
                _pdfAttachment = value;
                onPropertyChanged(nameof(PdfAttachment));
            }
        }

        private string _filePath;
        public string FilePath
        {
            get => _filePath;
            set
            {
                _filePath = value;
                onPropertyChanged(nameof(FilePath));
                validateProperty(nameof(FilePath));
            }
        }

        private string _messageBodyText;
        public string MessageBodyText
        {
            get => _messageBodyText;
            set
            {
                _messageBodyText = value;
                onPropertyChanged(nameof(MessageBodyText));
                validateProperty(nameof(MessageBodyText));
            }
        }

        #endregion

        #region Commands

        public ICommand ConfigCommand { get; }
        public ICommand SendCommand { get; }

        private void executeConfigCommand(object obj)
        {
            MessageBox.Show("Config dialog will open here.", "Config", MessageBoxButton.OK, MessageBoxImage.Information);
        }

        /// <summary>
        /// The connectivity check runs before validation, so with no connection the field errors
        /// are never reported. They surface only once the check passes.
        /// </summary>
        private void executeSendCommand(object obj)
        {
            // Waits synchronously for the async connectivity check. Task.Run starts it on the
            // thread pool, so its awaits don't need to resume on the UI thread that this handler
            // is blocking.
            bool isInternetAvailable = Task.Run(async () => await BWSService.Instance.isInternetAvailable()).GetAwaiter().GetResult();
            if (!isInternetAvailable)
            {
                MessageBox.Show("It seems that Internet Connection is not available on your machine.",
                    "Internet Connection Error !", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            if (!validateAll())
            {
                MessageBox.Show("Please correct the validation errors.", "Validation Error",
                    MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            sendSms();
        }

        private void executeBackCommand(object obj)
        {
        }

        private void sendSms()
        {
            MessageBox.Show("SMS sent successfully!", "Success", MessageBoxButton.OK, MessageBoxImage.Information);
        }

        #endregion

        #region Validation


        /// <summary>
        /// Returns the message from the most recent setter's rule, or null when that rule passed.
        /// It isn't a summary of every field.
        /// </summary>
        public string Error => _error;

        /// <summary>
        /// Follows the IDataErrorInfo contract: it returns an error string for a named property, or
        /// null when that property is valid. Only four names have rules, and any other name,
        /// including unknown ones, falls through and yields null.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                string result = null;
                switch (columnName)
                {
                    case nameof(SmsApi):
                        if (string.IsNullOrWhiteSpace(SmsApi))
                            result = "SMS API is required.";
                        break;

                    case nameof(WhatsappNo):
                        // The number is optional, so a blank value passes. A non-blank value is
                        // checked only by length: "98765" fails, while any value of 10 or more
                        // characters passes.
                        if (!string.IsNullOrWhiteSpace(WhatsappNo) && WhatsappNo.Length < 10)
                            result = "Whatsapp No. must be at least 10 digits.";
                        break;

                    case nameof(FilePath):
                        // Required only while PdfAttachment is true. With the flag off, an empty
                        // path is accepted.
                        if (PdfAttachment && string.IsNullOrWhiteSpace(FilePath))
                            result = "File Path is required when PDF Attachment is enabled.";
                        break;

                    // Empty or whitespace text fails first. Otherwise the length is checked, so a
                    // 500-character message passes and a 501-character one fails.
                    case nameof(MessageBodyText):
                        if (string.IsNullOrWhiteSpace(MessageBodyText))
                            result = "Message Body Text is required.";
                        else if (MessageBodyText.Length > 500)
                            result = "Message Body Text should be less than 500 characters.";
                        break;
                }

                return result;
            }
        }

        /// <summary>
        /// Overwrites _error on every call, including with null, so a valid field clears an error
        /// left by a different field.
        /// </summary>
        private void validateProperty(string propertyName)
        {
            string error = this[propertyName];
            _error = error;
        }

        /// <summary>
        /// Evaluates all four rules without stopping at the first failure. It returns true only
        /// when each indexer call yields null or empty, and it recomputes from current values
        /// rather than reading _error.
        /// </summary>
        private bool validateAll()
        {
            bool isValid = true;
            if (!string.IsNullOrEmpty(this[nameof(SmsApi)])) isValid = false;
            if (!string.IsNullOrEmpty(this[nameof(WhatsappNo)])) isValid = false;
            if (!string.IsNullOrEmpty(this[nameof(FilePath)])) isValid = false;
            if (!string.IsNullOrEmpty(this[nameof(MessageBodyText)])) isValid = false;
            return isValid;
        }

        /// <summary>
        /// Backing store for Error, written only by validateProperty.
        /// </summary>
        private string _error;
        #endregion
    }

}
