using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;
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
    /// asks for its user; Import checks that user's entries. The copy of the data between the two
    /// database kinds has no engine in this build, so Import says so instead of converting.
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

        public ObservableCollection<CompanyInfoDTO> Companies { get; } = new ObservableCollection<CompanyInfoDTO>();

        public ICommand ProceedCommand { get; }
        public ICommand SelectCommand { get; }
        public ICommand ImportCommand { get; }
        public ICommand BackCommand { get; }

        public frmAccess2SqlViewModel(bool accessSource = false)
        {
            IsAccessMode = accessSource;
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
        private CompanyInfoDTO _selectedCompanyRow;
        public CompanyInfoDTO SelectedCompanyRow { get => _selectedCompanyRow; set => set(ref _selectedCompanyRow, value); }
        private CompanyInfoDTO _selectedCompany;
        public CompanyInfoDTO SelectedCompany { get => _selectedCompany; private set => set(ref _selectedCompany, value); }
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

            List<CompanyInfoDTO> list;
            if (IsAccessMode)
            {
                if (string.IsNullOrWhiteSpace(BusyDataPath))
                {
                    PopupService.Instance.ShowWarning("Validation", "Please select the data path.");
                    return;
                }
                list = new CompanyService().getCompanyList(BusyDataPath.Trim());
            }
            else
            {
                list = ServiceRegistry.Resolve<ICompanyRepository>().getCompanyList(out string envError, ServerName ?? "", UserId ?? "");
                if (!string.IsNullOrEmpty(envError))
                {
                    PopupService.Instance.ShowWarning("Data Conversion", envError);
                    return;
                }
            }

            Companies.Clear();
            foreach (var c in list ?? new List<CompanyInfoDTO>()) Companies.Add(c);
            if (Companies.Count == 0)
            {
                PopupService.Instance.ShowWarning("Data Conversion", "No company found.");
                return;
            }
            SelectedCompanyRow = Companies[0];
            FocusCompanyListRequested?.Invoke(this, EventArgs.Empty);
        }

        private void select()
        {
            SelectedCompany = SelectedCompanyRow;
            FocusUserNameRequested?.Invoke(this, EventArgs.Empty);
        }

        private void import()
        {
            if (string.IsNullOrWhiteSpace(ImportUserName))
            {
                PopupService.Instance.ShowWarning("Validation", "Please enter the user name.");
                FocusUserNameRequested?.Invoke(this, EventArgs.Empty);
                return;
            }
            FocusImportRequested?.Invoke(this, EventArgs.Empty);
            PopupService.Instance.ShowWarning("Data Conversion", "Converting data between Access and SQL Server is not available in this build.");
        }

        private void set<T>(ref T field, T value, [CallerMemberName] string name = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value)) return;
            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
