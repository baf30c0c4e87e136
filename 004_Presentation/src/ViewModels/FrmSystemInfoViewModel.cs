/*
 * Shows a read-only summary of release and licence details, data location, machine, operating
 * system, hardware, network and regional settings. Every value is a string held in its own
 * bindable property. The constructor builds a one-entry top bar and then calls
 * loadSystemInformation, which assigns all of them from literal text. Nothing in the class reads
 * the machine or refreshes the values afterwards.
 */
using System;
using System.Collections.ObjectModel;

namespace Presentation.ViewModels
{
    /// <summary>
    /// Values are stored as preformatted text, including counts, sizes and percentages, so they are
    /// shown exactly as assigned with no numeric conversion.
    /// </summary>
    public class FrmSystemInfoViewModel : ViewModelBase
    {


        #region Top Menu
        /// <summary>
        /// A collection with one entry, created in the constructor, that carries the title, icons
        /// and back command.
        /// </summary>
        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }
        #endregion

        #region Properties (Bound to UI)

        /// <summary>
        /// Every property below follows one pattern: a private backing field read by the getter and
        /// written by a public setter through ViewModelBase.SetProperty.
        /// </summary>
        private string _release;
        public string Release
        {
            get => _release;
            set => SetProperty(ref _release, value);
        }

        private string _updatedRelOnBusySite;
        public string UpdatedRelOnBusySite
        {
            get => _updatedRelOnBusySite;
            set => SetProperty(ref _updatedRelOnBusySite, value);
        }

        private string _busyInstalledPath;
        public string BusyInstalledPath
        {
            get => _busyInstalledPath;
            set => SetProperty(ref _busyInstalledPath, value);
        }

        private string _busyAgentRel;
        public string BusyAgentRel
        {
            get => _busyAgentRel;
            set => SetProperty(ref _busyAgentRel, value);
        }

        private string _busyModel;
        public string BusyModel
        {
            get => _busyModel;
            set => SetProperty(ref _busyModel, value);
        }

        private string _serialNo;
        public string SerialNo
        {
            get => _serialNo;
            set => SetProperty(ref _serialNo, value);
        }

        private string _licenseType;
        public string LicenseType
        {
            get => _licenseType;
            set => SetProperty(ref _licenseType, value);
        }

        private string _blsValidUpto;
        public string BLSValidUpto
        {
            get => _blsValidUpto;
            set => SetProperty(ref _blsValidUpto, value);
        }

        private string _edition;
        public string Edition
        {
            get => _edition;
            set => SetProperty(ref _edition, value);
        }

        private string _locationOfData;
        public string LocationOfData
        {
            get => _locationOfData;
            set => SetProperty(ref _locationOfData, value);
        }

        /// <summary>
        /// Held as text rather than a number, so a count is shown without formatting; NoOfUsers and
        /// NoOfPrintersInstalled are held the same way.
        /// </summary>
        private string _financialYears;
        public string FinancialYears
        {
            get => _financialYears;
            set => SetProperty(ref _financialYears, value);
        }

        /// <summary>
        /// The size and its unit, such as MB, share one string.
        /// </summary>
        private string _dataSize;
        public string DataSize
        {
            get => _dataSize;
            set => SetProperty(ref _dataSize, value);
        }

        private string _noOfUsers;
        public string NoOfUsers
        {
            get => _noOfUsers;
            set => SetProperty(ref _noOfUsers, value);
        }

        private string _bchpId;
        public string BCHPId
        {
            get => _bchpId;
            set => SetProperty(ref _bchpId, value);
        }

        private string _computerName;
        public string ComputerName
        {
            get => _computerName;
            set => SetProperty(ref _computerName, value);
        }

        private string _operatingSystem;
        public string OperatingSystem
        {
            get => _operatingSystem;
            set => SetProperty(ref _operatingSystem, value);
        }

        private string _firewallAndAntivirus;
        public string FirewallAndAntivirus
        {
            get => _firewallAndAntivirus;
            set => SetProperty(ref _firewallAndAntivirus, value);
        }

        /// <summary>
        /// Packs two figures into one string, the disk size and the RAM separated by " | ", so both
        /// appear in a single field.
        /// </summary>
        private string _hardDriveMemory;
        public string HardDriveMemory
        {
            get => _hardDriveMemory;
            set => SetProperty(ref _hardDriveMemory, value);
        }

        private string _processor;
        public string Processor
        {
            get => _processor;
            set => SetProperty(ref _processor, value);
        }

        private string _defaultPrinter;
        public string DefaultPrinter
        {
            get => _defaultPrinter;
            set => SetProperty(ref _defaultPrinter, value);
        }

        private string _networkAdapters;
        public string NetworkAdapters
        {
            get => _networkAdapters;
            set => SetProperty(ref _networkAdapters, value);
        }

        private string _noOfPrintersInstalled;
        public string NoOfPrintersInstalled
        {
            get => _noOfPrintersInstalled;
            set => SetProperty(ref _noOfPrintersInstalled, value);
        }

        private string _userLoggedIn;
        public string UserLoggedIn
        {
            get => _userLoggedIn;
            set => SetProperty(ref _userLoggedIn, value);
        }

        private string _hardDiskNo;
        public string HardDiskNo
        {
            get => _hardDiskNo;
            set => SetProperty(ref _hardDiskNo, value);
        }

        private string _machineId;
        public string MachineId
        {
            get => _machineId;
            set => SetProperty(ref _machineId, value);
        }

        /// <summary>
        /// Can carry more than one address, joined with '+' in a single string.
        /// </summary>
        private string _ipAddress;
        public string IPAddress
        {
            get => _ipAddress;
            set => SetProperty(ref _ipAddress, value);
        }

        /// <summary>
        /// Receives a date already rendered in the system format, not a format pattern; TimeFormat
        /// likewise receives a rendered time.
        /// </summary>
        private string _dateFormat;
        public string DateFormat
        {
            get => _dateFormat;
            set => SetProperty(ref _dateFormat, value);
        }

        private string _timeFormat;
        public string TimeFormat
        {
            get => _timeFormat;
            set => SetProperty(ref _timeFormat, value);
        }

        private string _systemLanguage;
        public string SystemLanguage
        {
            get => _systemLanguage;
            set => SetProperty(ref _systemLanguage, value);
        }

        /// <summary>
        /// Percentage text that includes the % sign.
        /// </summary>
        private string _screenScale;
        public string ScreenScale
        {
            get => _screenScale;
            set => SetProperty(ref _screenScale, value);
        }

        private string _screenResolution;
        public string ScreenResolution
        {
            get => _screenResolution;
            set => SetProperty(ref _screenResolution, value);
        }

        private string _region;
        public string Region
        {
            get => _region;
            set => SetProperty(ref _region, value);
        }

        private string _netFrameworkVersion;
        public string NetFrameworkVersion
        {
            get => _netFrameworkVersion;
            set => SetProperty(ref _netFrameworkVersion, value);
        }
        #endregion

        /// <summary>
        /// Builds the top bar first and then fills the properties, so every displayed value is set
        /// before the constructor returns.
        /// </summary>
        public FrmSystemInfoViewModel()
        {
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText = "System Information",
                    UsedForListing = false,

                    StarSource = Helpers.ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = Helpers.ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = Helpers.ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),

                    BackCommand = new Commands.RelayCommand(backCommandExecute)
                    
                }
            };


            loadSystemInformation();
        }

        /// <summary>
        /// Target of the top bar's back button; the command parameter is not used.
        /// </summary>
        private void backCommandExecute(object obj)
        {

        }


        /// <summary>
        /// Assigns all 33 display properties in one pass from literal strings. Calling it again
        /// would overwrite any values changed since.
        /// </summary>
        private void loadSystemInformation()
        {
            Release = "Busy 21 Rel. 13.9(Beta)";
            UpdatedRelOnBusySite = "Busy 21 Rel. 13.7";
            // The verbatim literal keeps the backslash in this path as a plain character rather
            // than an escape sequence; LocationOfData below uses the same form.
            BusyInstalledPath = @"C:\SyteRia";
            BusyAgentRel = "N.A.";
            BusyModel = "EM";
            SerialNo = "19119618";
            LicenseType = "Softlock";
            BLSValidUpto = "17/11/2026";
            Edition = "South Asia Edition";
            LocationOfData = @"D:\data 1";
            FinancialYears = "2";
            DataSize = "409.64 MB";
            NoOfUsers = "8";
            BCHPId = "RSS";
            ComputerName = "ALEX";
            OperatingSystem = "Microsoft Windows 11 Pro";
            FirewallAndAntivirus = "Windows Firewall";
            HardDriveMemory = "Disk: 279.4 GB | RAM: 7.66 GB";
            Processor = "11th Gen Intel(R) Core(TM) i5-11564";
            DefaultPrinter = "Microsoft Print to PDF";
            NetworkAdapters = "Intel(R) Wi-Fi 6E AX210 160MHz";
            NoOfPrintersInstalled = "9";
            UserLoggedIn = "Alex (Admin)";
            HardDiskNo = "0025_3881_71CD_A04a";
            MachineId = "4E2A3BDA56FBD9A5F5441GA2ZBE";
            IPAddress = "203.0.113.10+192.168.1.36";
            DateFormat = "26/12/2025";
            TimeFormat = "12:54:25";
            SystemLanguage = "English (United States)";
            ScreenScale = "100%";
            ScreenResolution = "1920x1080";
            Region = "United States";
            // Stored as text, so the version keeps its exact digits without being parsed into a
            // version type.
            NetFrameworkVersion = "4.8.09032";
        }
    }
}
