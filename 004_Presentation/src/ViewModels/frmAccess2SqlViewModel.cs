using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Controller.Constants;
using Controller.DTOs;
using Controller.Interfaces;
using Controller.Registry;
using Controller.Services;
using Presentation.Commands;
using Presentation.Services;

namespace Presentation.ViewModels
{
    /// <summary>
    /// View model of the data conversion page (frmAccess2Sql; menus M01-08 from SQL Server, M10-30
    /// from Access). Proceed checks the SQL Server login and lists the companies of the source
    /// (the data path for Access, the server for SQL Server); Select takes the chosen company and
    /// asks for its user; Import checks that user's entries and converts the company into the local
    /// SQL Server through IDataConversionService.
    /// </summary>
    public class frmAccess2SqlViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        public event EventHandler RequestClose;
        public event EventHandler FocusUserNameRequested;
        public event EventHandler FocusImportRequested;
        public event EventHandler FocusCompanyListRequested;

        /// <summary>True when the source is an Access data folder (menu M10-30).</summary>
        public bool IsAccessMode { get; }
        /// <summary>True when the destination is Access (conversion from SQL Server).</summary>
        public bool DestIsAccess => !IsAccessMode;

        public ObservableCollection<SourceCompanyInfo> Companies { get; } = new ObservableCollection<SourceCompanyInfo>();

        private IDataConversionService conversion => ServiceRegistry.Resolve<IDataConversionService>();
        /// <summary>Whether the chosen Access company has users, one of whom must sign in for the import.</summary>
        private bool loginRequired;

        public ICommand BrowseCommand { get; }
        public ICommand ProceedCommand { get; }
        public ICommand SelectCommand { get; }
        public ICommand ImportCommand { get; }
        public ICommand BackCommand { get; }

        public frmAccess2SqlViewModel(bool accessSource = false)
        {
            IsAccessMode = accessSource;
            BrowseCommand = new RelayCommand(_ => browse());
            ProceedCommand = new RelayCommand(_ => proceed());
            SelectCommand = new RelayCommand(_ => select(), _ => SelectedCompanyRow != null);
            ImportCommand = new RelayCommand(_ => import(), _ => SelectedCompany != null);
            BackCommand = new RelayCommand(_ => RequestClose?.Invoke(this, EventArgs.Empty));
        }

        private string _busyDataPath = "";
        public string BusyDataPath { get => _busyDataPath; set => set(ref _busyDataPath, value); }
        private string _database = "";
        public string Database { get => _database; set => set(ref _database, value); }
        private bool _isDifferentServer;
        public bool IsDifferentServer { get => _isDifferentServer; set => set(ref _isDifferentServer, value); }
        private string _serverName = "";
        public string ServerName { get => _serverName; set => set(ref _serverName, value); }
        private string _userId = "";
        public string UserId { get => _userId; set => set(ref _userId, value); }
        private string _serverPassword = "";
        public string ServerPassword { get => _serverPassword; set => set(ref _serverPassword, value); }
        private string _portNo = "";
        public string PortNo { get => _portNo; set => set(ref _portNo, value); }
        private SourceCompanyInfo _selectedCompanyRow;
        public SourceCompanyInfo SelectedCompanyRow { get => _selectedCompanyRow; set => set(ref _selectedCompanyRow, value); }
        private SourceCompanyInfo _selectedCompany;
        public SourceCompanyInfo SelectedCompany { get => _selectedCompany; private set => set(ref _selectedCompany, value); }
        private string _importUserName = "";
        public string ImportUserName { get => _importUserName; set => set(ref _importUserName, value); }
        private string _importPassword = "";
        public string ImportPassword { get => _importPassword; set => set(ref _importPassword, value); }

        private void proceed()
        {
            if (!string.IsNullOrWhiteSpace(ServerName) && !string.IsNullOrWhiteSpace(UserId))
            {
                var common = ServiceRegistry.Resolve<ICommonRepository>();
                if (!common.ValidateSqlCredentials(UserId, ServerPassword ?? "", ServerName, PortNo ?? "", out string err))
                {
                    PopupService.Instance.ShowWarning("Invalid Login", string.IsNullOrEmpty(err) ? "SQL Server login failed." : err);
                    return;
                }
            }

            List<SourceCompanyInfo> list;
            string listError = "";
            if (IsAccessMode)
            {
                if (string.IsNullOrWhiteSpace(BusyDataPath))
                {
                    PopupService.Instance.ShowWarning("Validation", "Please select the data path.");
                    return;
                }
                list = conversion.GetSourceAccessCompanies(BusyDataPath.Trim(), ref listError);
            }
            else
                list = conversion.GetSourceSqlCompanies(ServerName ?? "", UserId ?? "", ServerPassword ?? "", !string.IsNullOrWhiteSpace(UserId), ref listError);
            if (!string.IsNullOrEmpty(listError))
            {
                PopupService.Instance.ShowWarning("Data Conversion", listError);
                return;
            }

            Companies.Clear();
            foreach (var c in list ?? new List<SourceCompanyInfo>()) Companies.Add(c);
            if (Companies.Count == 0)
            {
                PopupService.Instance.ShowWarning("Data Conversion", "No company found.");
                return;
            }
            SelectedCompanyRow = Companies[0];
            FocusCompanyListRequested?.Invoke(this, EventArgs.Empty);
        }

        private void browse()
        {
            using (var dialog = new System.Windows.Forms.FolderBrowserDialog { Description = "Select data folder", SelectedPath = BusyDataPath ?? "" })
                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK) BusyDataPath = dialog.SelectedPath;
        }

        private void select()
        {
            SelectedCompany = SelectedCompanyRow;
            string err = "", dbPass = "";
            loginRequired = IsAccessMode && conversion.IsSourceAccessLoginRequired(BusyDataPath.Trim(), SelectedCompany.CompanyName, ref err, ref dbPass);
            if (loginRequired) FocusUserNameRequested?.Invoke(this, EventArgs.Empty);
            else FocusImportRequested?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Checks the chosen company (and, for an Access company with users, the user's entries) and converts it into
        /// the local SQL Server, the page held as an exclusive operation meanwhile.
        /// </summary>
        private async void import()
        {
            if (loginRequired && string.IsNullOrWhiteSpace(ImportUserName))
            {
                PopupService.Instance.ShowWarning("Validation", "Please enter the user name.");
                FocusUserNameRequested?.Invoke(this, EventArgs.Empty);
                return;
            }
            var service = conversion;
            if (service.IsDestinationInUse())
            {
                PopupService.Instance.ShowWarning("Data Conversion", "Another conversion is in progress.");
                return;
            }
            string path = (BusyDataPath ?? "").Trim(), name = SelectedCompany.CompanyName, code = SelectedCompany.DatabaseName;
            string server = ServerName ?? "", login = UserId ?? "", password = ServerPassword ?? "", user = ImportUserName ?? "", userPassword = ImportPassword ?? "";
            string err = "";
            bool ok = IsAccessMode
                ? service.CheckReadyForImportFromAccess(path, name, loginRequired, user, userPassword, ref err)
                : service.CheckReadyForImport(server, login, password, code, !string.IsNullOrWhiteSpace(login), "", "", false, ref err);
            if (!ok)
            {
                PopupService.Instance.ShowWarning("Data Conversion", err);
                return;
            }
            var (licenceBackend, licenceStore) = CompInfoConnectionResolver.Resolve();
            string licenceDataPath = GlobalVars.dataPath;
            service.AcquireDestinationLock();
            GlobalVars.exclusiveOperationInProgress = true;
            PopupService.Instance.ShowBusyOverlay("Converting data of " + name + "...", "");
            try
            {
                ok = await System.Threading.Tasks.Task.Run(() => IsAccessMode
                    ? service.ConvertCompanyFromAccess(path, name, ref err)
                    : service.ConvertCompany(server, login, password, code, false, ref err));
            }
            finally
            {
                PopupService.Instance.HideBusyOverlay();
                GlobalVars.exclusiveOperationInProgress = false;
                service.ReleaseDestinationLock();
            }
            if (ok)
            {
                // The conversion switched the data settings to SQL Server: the licence record goes with them, as on
                // Data Management's save.
                var (backend, store) = CompInfoConnectionResolver.Resolve();
                CompInfoDataPathMigrator.HandleConfigChange(AppDomain.CurrentDomain.BaseDirectory, licenceBackend, licenceStore, licenceDataPath, backend, store);
                PopupService.Instance.ShowSuccess("Data Conversion", err);
            }
            else PopupService.Instance.ShowError("Data Conversion", err);
        }

        private void set<T>(ref T field, T value, [CallerMemberName] string name = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value)) return;
            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
