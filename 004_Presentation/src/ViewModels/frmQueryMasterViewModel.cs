/*
 * A dialog view model that collects a search string and a set of master categories (account, item,
 * warehouse, broker), then passes both to a report launch. The constructor sets the title, builds
 * a top bar whose back arrow quits, wires the commands and checks every enabled category. OK
 * checks that a category is selected and the search text is not blank, trims the text, turns the
 * checked flags into integer codes and launches report 1756 with both values set on its options.
 * Each SearchString change re-runs the indexer rule and keeps its message in Error.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Reports;
using Presentation.Commands;
using Presentation.Services;
using Presentation.Helpers;

namespace Presentation.ViewModels
{
    public class frmQueryMasterViewModel : INotifyPropertyChanged, IDataErrorInfo
    {
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName fills in the calling property's name, so each setter raises its own
        /// notification without passing a string.
        /// </summary>
        void onPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string name = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

        string _titleText;
        public string TitleText
        {
            get { return _titleText; }
            set { _titleText = value; onPropertyChanged(); }
        }

        string _searchString;
        public string SearchString
        {
            get { return _searchString; }
            set
            {
                _searchString = value;
                onPropertyChanged();
                // Validation follows the assignment so the indexer reads the new value and Error
                // matches the latest text.
                validateProperty("SearchString");
            }
        }

        bool _queryAccount;
        public bool QueryAccount
        {
            get { return _queryAccount; }
            set { _queryAccount = value; onPropertyChanged(); }
        }

        bool _queryBroker;
        public bool QueryBroker
        {
            get { return _queryBroker; }
            set { _queryBroker = value; onPropertyChanged(); }
        }

        bool _queryItem;
        public bool QueryItem
        {
            get { return _queryItem; }
            set { _queryItem = value; onPropertyChanged(); }
        }

        bool _queryWarehouse;
        public bool QueryWarehouse
        {
            get { return _queryWarehouse; }
            set { _queryWarehouse = value; onPropertyChanged(); }
        }

        public bool IsAccountEnabled => true;
        public bool IsItemEnabled => true;
        /// <summary>
        /// Warehouse and broker availability come from company settings and are read on each
        /// access, so setAllMasters sees the current flags.
        /// </summary>
        public bool IsWarehouseEnabled => Controller.Constants.CompSettings.MultiGodown;
        public bool IsBrokerEnabled => Controller.Constants.CompSettings.Brokers;

        public ICommand CheckAllCommand { get; }
        public ICommand UncheckAllCommand { get; }
        public ICommand OkCommand { get; }
        public ICommand QuitCommand { get; }

        public frmQueryMasterViewModel()
        {
            TitleText = "Global Query on Masters";

            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>()
            {
                new TopBarMenuMasterViewModel()
                {
                    TitleText = "Global Query on Masters",
                    UsedForListing = false,
                    StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(_ => executeQuit())
                }
            };

            // Assigning through the setter rather than the field raises notification and runs
            // validation once before any input.
            SearchString = "";

            CheckAllCommand = new RelayCommand(_ => setAllMasters(true));
            UncheckAllCommand = new RelayCommand(_ => setAllMasters(false));
            OkCommand = new RelayCommand(_ => executeOk());
            QuitCommand = new RelayCommand(_ => executeQuit());

            // Default: check all
            setAllMasters(true);
        }

        void setAllMasters(bool selectAll)
        {
            // Each flag is ANDed with its availability, so Check All never ticks a disabled
            // category; with MultiGodown false, QueryWarehouse stays false while the others become
            // true. Uncheck All clears all four.
            QueryAccount = selectAll && IsAccountEnabled;
            QueryItem = selectAll && IsItemEnabled;
            QueryWarehouse = selectAll && IsWarehouseEnabled;
            QueryBroker = selectAll && IsBrokerEnabled;
        }

        void executeOk()
        {
            // The category check comes before the blank-text check, so only one message shows;
            // both failures return before any report is launched.
            if (!anyMasterSelected())
            {
                PopupService.Instance.FieldInvalidMsg("No master type is selected. ", "Invalid data!");
                return;
            }

            if (CommonFnc.BlankStr(SearchString))
            {
                PopupService.Instance.FieldInvalidMsg("Search String can not be blank.", "Blank Search String !!");
                return;
            }

            // The lambda below captures these locals, so the options receive the trimmed text and
            // list as they were when OK was pressed.
            string searchText = (SearchString ?? "").Trim();
            List<int> mastTypes = buildMasterTypeList();

            ReportLauncher.LaunchByRepID(1756, "",
                repOpt =>
                {
                    repOpt.GlobalSearchString = searchText;
                    repOpt.tmpMastTypeCol = mastTypes;
                });
        }

        /// <summary>
        /// Codes are appended in a fixed order: account, item, warehouse, broker. Only Item and
        /// Broker checked gives [6, 19]; nothing checked gives an empty list, which executeOk
        /// rejects earlier.
        /// </summary>
        List<int> buildMasterTypeList()
        {
            List<int> list = new List<int>();
            if (QueryAccount)  list.Add(2);
            if (QueryItem)     list.Add(6);
            if (QueryWarehouse) list.Add(11);
            if (QueryBroker)   list.Add(19);
            return list;
        }

        void executeQuit()
        {
            NavigationService.Instance.GoBack();
        }

        bool anyMasterSelected()
        {
            return QueryAccount || QueryItem || QueryWarehouse || QueryBroker;
        }

        #region Validation
        void validateProperty(string propertyName)
        {
            // Keeps the indexer's result so Error returns the message from the most recent
            // validation.
            _error = this[propertyName];
        }
        #endregion

        #region IDataErrorInfo
        string _error;
        public string Error => _error;

        /// <summary>
        /// Only "SearchString" has a rule; any other column name returns null, meaning no error.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                string error = null;
                if (columnName == "SearchString" && CommonFnc.BlankStr(SearchString))
                    error = "Search String can not be blank.";
                return error;
            }
        }
        #endregion
    }
}
