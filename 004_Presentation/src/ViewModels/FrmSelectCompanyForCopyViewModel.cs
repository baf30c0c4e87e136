/*
 * Drives a dialog that lists companies to pick as a copy source, narrows them with a search box
 * and reports the outcome through RequestClose. The constructor loads the list with CompanyService
 * after setting the data path in GlobalVars, and CompaniesView filters Companies again on each
 * SearchText change. Selecting runs a CompanyService check on the chosen code and closes with true
 * only when the check passes; quitting closes with false. The three check-box flags are turned
 * into a CopyCompanyMode by SelectedMode.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Data;
using System.Windows.Input;
using Controller.Constants;
using Controller.Helpers;
using Controller.Services;
using Presentation.Commands;
using Presentation.Services;

namespace Presentation.ViewModels
{
    public class CopyCompanyItem
    {
        public string Name { get; set; }
        public string Code { get; set; }
    }

    public class FrmSelectCompanyForCopyViewModel : INotifyPropertyChanged
    {
        private string _dataDirectory;
        private bool _isConfigOnly = true;
        private bool _isMastersConfig;
        private bool _isMastersConfigUsers;
        private string _searchText = string.Empty;
        private CopyCompanyItem _selectedCompany;

        public FrmSelectCompanyForCopyViewModel()
        {
            Companies = new ObservableCollection<CopyCompanyItem>();
            // The default view wraps Companies, so the filter applies to whatever loadCompanies
            // adds without the view being rebuilt.
            CompaniesView = CollectionViewSource.GetDefaultView(Companies);
            CompaniesView.Filter = filterCompany;

            // Enabled only while a company is selected. The SelectedCompany setter calls
            // RaiseCanExecuteChanged so the button state follows the selection.
            SelectCommand = new RelayCommand(
                _ => select(),
                _ => SelectedCompany != null);

            QuitCommand = new RelayCommand(
                _ => RequestClose?.Invoke(this, false));

            loadCompanies();
        }

        public string DataDirectory
        {
            get => _dataDirectory;
            set
            {
                _dataDirectory = value;
                onPropertyChanged(nameof(DataDirectory));
            }
        }

        public bool IsConfigOnly
        {
            get => _isConfigOnly;
            set
            {
                _isConfigOnly = value;
                onPropertyChanged(nameof(IsConfigOnly));
            }
        }

        public bool IsMastersConfig
        {
            get => _isMastersConfig;
            set
            {
                _isMastersConfig = value;
                onPropertyChanged(nameof(IsMastersConfig));
            }
        }

        public bool IsMastersConfigUsers
        {
            get => _isMastersConfigUsers;
            set
            {
                _isMastersConfigUsers = value;
                onPropertyChanged(nameof(IsMastersConfigUsers));
            }
        }

        /// <summary>
        /// Returns the widest mode that is checked: MastersConfigUsers wins over MastersConfig, and
        /// Config is returned otherwise. IsConfigOnly is not read here.
        /// </summary>
        public CopyCompanyMode SelectedMode
        {
            get
            {
                if (IsMastersConfigUsers)
                    return CopyCompanyMode.MastersConfigUsers;
                if (IsMastersConfig)
                    return CopyCompanyMode.MastersConfig;
                return CopyCompanyMode.Config;
            }
        }

        public ObservableCollection<CopyCompanyItem> Companies { get; }
        public ICollectionView CompaniesView { get; }

        public string SearchText
        {
            get => _searchText;
            set
            {
                _searchText = value;
                onPropertyChanged(nameof(SearchText));
                // Refresh re-runs filterCompany over every item, so the visible list follows each
                // value the binding delivers.
                CompaniesView.Refresh();
            }
        }

        public CopyCompanyItem SelectedCompany
        {
            get => _selectedCompany;
            set
            {
                _selectedCompany = value;
                onPropertyChanged(nameof(SelectedCompany));
                (SelectCommand as RelayCommand)?.RaiseCanExecuteChanged();
            }
        }

        public ICommand SelectCommand { get; }
        public ICommand QuitCommand { get; }

        public event EventHandler<bool> RequestClose;

        /// <summary>
        /// Keeps every item when the search is blank. Otherwise it keeps an item whose Name or Code
        /// contains the trimmed text, ignoring case; for example, "ab" matches a Code "XAB1".
        /// </summary>
        private bool filterCompany(object obj)
        {
            if (string.IsNullOrWhiteSpace(SearchText))
                return true;

            var item = obj as CopyCompanyItem;
            if (item == null)
                return false;

            var search = SearchText.Trim();
            return (item.Name != null && item.Name.IndexOf(search, StringComparison.OrdinalIgnoreCase) >= 0)
                || (item.Code != null && item.Code.IndexOf(search, StringComparison.OrdinalIgnoreCase) >= 0);
        }

        /// <summary>
        /// Only a company created in BusyMagic can be used as a copy source.
        /// </summary>
        private void select()
        {
            if (SelectedCompany == null)
                return;

            // The dialog stays open after the error so another company can be chosen.
            if (!new CompanyService().isBusyMagicCompany(SelectedCompany.Code))
            {
                PopupService.Instance.ShowError(
                    "Cannot Copy From This Company",
                    $"'{SelectedCompany.Name}' was created in Busy 21, so it cannot be used as a source to copy configuration, masters or users. Please choose a company that was created in BusyMagic.");
                return;
            }

            RequestClose?.Invoke(this, true);
        }

        /// <summary>
        /// Sets GlobalVars.dataPath from the provider before listing companies, so later code
        /// reading it sees the same source. When provider is 1 the path comes from CommonFnc;
        /// otherwise it is emptied. Any exception leaves the list as far as it got, possibly empty.
        /// </summary>
        private void loadCompanies()
        {
            try
            {
                CommonFnc.setBusyEnv();

                if (GlobalVars.provider == 1)
                {
                    // Access
                    GlobalVars.dataPath = CommonFnc.getAccessDataPath();
                    DataDirectory = "Data Directory: " + GlobalVars.dataPath;
                }
                else
                {
                    // SQL Server
                    GlobalVars.dataPath = "";
                    DataDirectory = "Data Directory: (SQL Server)";
                }

                var companyService = new CompanyService();
                var companies = companyService.getCompanyList(GlobalVars.dataPath, true);

                Companies.Clear();
                foreach (var c in companies)
                    Companies.Add(new CopyCompanyItem { Name = c.Name, Code = c.Code });
            }
            catch
            {
                // Keep the dialog usable even if the company list cannot be refreshed.
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void onPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string prop = null)
            => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(prop));
    }
}
