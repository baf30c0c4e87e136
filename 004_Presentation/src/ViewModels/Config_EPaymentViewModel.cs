/*
 * Holds the e-payment file settings for one screen (client code, bank format, field separator,
 * file type and file naming convention), starting from fixed defaults. The back button and OK both
 * raise the same CloseRequested event with EventArgs.Empty and store nothing themselves, so the
 * event alone doesn't tell a listener which one was used. The public set methods go through the
 * property setters, so each change raises PropertyChanged.
 */
using Presentation.Commands;
using Presentation.Helpers;
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace Presentation.ViewModels
{
    public class Config_EPaymentViewModel : ViewModelBase
    {
        private string _clientCode;
        private string _bankFormat;
        private string _fieldSeparator;
        private string _fileType;
        private string _conventionOfFile;

        #region TopBar Properties
        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }
        #endregion

        #region Properties

        public string ClientCode
        {
            get => _clientCode;
            set => SetProperty(ref _clientCode, value);
        }

        public string BankFormat
        {
            get => _bankFormat;
            set => SetProperty(ref _bankFormat, value);
        }

        public string FieldSeparator
        {
            get => _fieldSeparator;
            set => SetProperty(ref _fieldSeparator, value);
        }

        public string FileType
        {
            get => _fileType;
            set => SetProperty(ref _fileType, value);
        }

        public string ConventionOfFile
        {
            get => _conventionOfFile;
            set => SetProperty(ref _conventionOfFile, value);
        }

        #endregion

        #region Commands

        public ICommand OkCommand { get; }

        #endregion

        #region Events

        public event EventHandler CloseRequested;

        #endregion

        #region Constructor

        public Config_EPaymentViewModel()
        {
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText = "Configuration - E-Payment",
                    UsedForListing = false,
                    StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(backCommandExecute)
                }
            };

            // Set default values
            ClientCode = string.Empty;
            // ClientCode above starts as an empty string rather than null; the other four start
            // from fixed texts that the set methods below can replace.
            BankFormat = "HDFC";
            FieldSeparator = ",[Comma]";
            FileType = "ASCII";
            ConventionOfFile = "ClientCode+DDMM.SRL";

            // Initialize Commands
            OkCommand = new RelayCommand(_ => onOk());
        }

        #endregion

        #region Methods

        /// <summary>
        /// The object parameter is ignored; it exists so the method fits the RelayCommand
        /// constructor used for BackCommand.
        /// </summary>
        private void backCommandExecute(object obj)
        {
            CloseRequested?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Raises the same event with the same arguments as the back path; nothing is validated or
        /// saved before closing.
        /// </summary>
        private void onOk()
        {
            CloseRequested?.Invoke(this, EventArgs.Empty);
        }

        #endregion

        #region Public Methods

        public void setBankFormat(string bankFormat)
        {
            // Assigning through the property, rather than the field, raises PropertyChanged so
            // bound controls refresh; the same holds for the three setters below.
            BankFormat = bankFormat;
        }

        public void setFieldSeparator(string separator)
        {
            FieldSeparator = separator;
        }

        public void setFileType(string fileType)
        {
            FileType = fileType;
        }

        public void setConventionOfFile(string convention)
        {
            ConventionOfFile = convention;
        }

        #endregion
    }
}
