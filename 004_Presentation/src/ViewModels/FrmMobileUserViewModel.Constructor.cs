/*
 * Sets up a partial WPF view model for configuring a mobile app user. The constructor builds the
 * top bar, fills the range choice lists from `BusyObj.os.MasterRange2Name`, resets the working
 * DTOs, selection lists and strings, and binds every command to its handler method. The fields
 * below hold label text, counts and enable or visibility flags, which the constructor leaves at
 * their declared defaults. Handlers and properties elsewhere in the class read and change this
 * shared state.
 */
using Controller;
using Controller.BusyObjects;
using Controller.DTOs;
using Controller.Services;
using Presentation.Commands;
using Presentation.Helpers;
using Presentation.Services;
using Presentation.Views;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace Presentation.ViewModels
{
    public partial class FrmMobileUserViewModel : INotifyPropertyChanged, IKeyHandler
    {
        /// <summary>
        /// The selected account, item and broker ids are kept as `long` lists. The constructor
        /// assigns new empty lists again, so these initial instances are replaced.
        /// </summary>
        List<long> m_SelectedAccCol = new List<long>(), m_SelectedItemCol = new List<long>(), m_SelectedBrokerCol = new List<long>();

        // Signature
        string _selectedSignatureFullPath = "";
        /// <summary>
        /// Login and BDEP services come from their shared `Instance`, but each view model creates
        /// its own `BWSService`.
        /// </summary>
        private readonly CSLoginService csLoginService = CSLoginService.Instance;
        private readonly BDEPService bdepService = BDEPService.Instance;
        private readonly BWSService bwsService = new BWSService();

        public FrmMobileUserViewModel()
        {
            _topMenu = new TopBarMenuMasterViewModel
            {
                TitleText = "Mobile App User Configuration",
                BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                UsedForListing = false
            };
            // The back arrow and `QuitCommand` both end in `backCmdExecute`.
            _topMenu.BackCommand = new RelayCommand(backCmdExecute);

            // The account range offers the names for codes 1 to 4, each cast from the returned
            // value to `string`.
            AccountsOptions = new ObservableCollection<string>() { (string)Controller.BusyObjects.BusyObj.os.MasterRange2Name(1), (string)Controller.BusyObjects.BusyObj.os.MasterRange2Name(2), (string)Controller.BusyObjects.BusyObj.os.MasterRange2Name(3), (string)Controller.BusyObjects.BusyObj.os.MasterRange2Name(4) };

            // The "select" lists start empty and are filled after construction.
            SelectAccountOptions = new ObservableCollection<string>();

            // The item range uses the same four codes as the account range.
            ItemOptions = new ObservableCollection<string>() { (string)Controller.BusyObjects.BusyObj.os.MasterRange2Name(1), (string)Controller.BusyObjects.BusyObj.os.MasterRange2Name(2), (string)Controller.BusyObjects.BusyObj.os.MasterRange2Name(3), (string)Controller.BusyObjects.BusyObj.os.MasterRange2Name(4) };

            SelectItemOptions = new ObservableCollection<string>();

            // The salesman range offers codes 1, 3 and 4, leaving out 2.
            SalesmanOptions = new ObservableCollection<string>() { (string)Controller.BusyObjects.BusyObj.os.MasterRange2Name(1), (string)Controller.BusyObjects.BusyObj.os.MasterRange2Name(3), (string)Controller.BusyObjects.BusyObj.os.MasterRange2Name(4) };

            SelectSalesmanOptions = new ObservableCollection<string>();

            // The series choices start empty.
            SeriesOptions = new ObservableCollection<string>();

            // Fresh DTOs are created so that editing starts from blank user and general data.
            m_DataSyncUser = new CloudSyncUserDTO();
            m_udtData = new GeneralDTO();

            // The working collections and string fields are reset to empty values. Later code sees
            // empty strings and lists rather than null.
            m_SelectedAccCol = new List<long>();
            m_SelectedItemCol = new List<long>();
            m_SelectedBrokerCol = new List<long>();
            m_VchCol = new List<string>();
            m_LastAdded = "";
            m_RecordUserName = "";
            m_InvalidMsg = "";
            m_FileName = "";

            // Each command wraps an execute method defined elsewhere in this class.
            SaveCommand = new RelayCommand(saveExecute);
            DeleteCommand = new RelayCommand(deleteExecute);
            BrowseSignatureCommand = new RelayCommand(browseSignatureExecute);
            RemoveSignatureCommand = new RelayCommand(removeSignatureExecute);
            PreviewSignatureCommand = new RelayCommand(previewSignatureExecute);
            BrowseSeriesNameCommand = new RelayCommand(browseSeriesNameExecute);
            AccountBooksConfigCommand = new RelayCommand(accountBooksConfigExecute);
            OutstandingAnalysisConfigCommand = new RelayCommand(outstandingAnalysisConfigExecute);
            InventoryBooksConfigCommand = new RelayCommand(inventoryBooksConfigExecute);
            TopReportsConfigCommand = new RelayCommand(topReportsConfigExecute);
            VchListingRightsConfigCommand = new RelayCommand(vchListingRightsConfigExecute);
            OthersConfigCommand = new RelayCommand(othersConfigExecute);
            UserRightsWarningConfigCommand = new RelayCommand(userRightsWarningConfigExecute);
            // Quit ignores its command parameter and passes null to the back handler, so both
            // exits take one path.
            QuitCommand = new RelayCommand(_ => backCmdExecute(null));
        }

        /// <summary>
        /// The salesman range, like the other flags below, starts enabled or visible until a
        /// handler changes it.
        /// </summary>
        bool _isSalesmanRangeEnabled = true;
        string _realPassword = "";
        string _realRePassword = "";

        /// <summary>
        /// The selected-list and count labels start empty and are set once selections are made.
        /// </summary>
        string _selectedAccListLabel = "";
        string _selectedItemListLabel = "";
        string _selectedBrokerListLabel = "";
        string _accCountLabel = "", _itemCountLabel = "", _brokerCountLabel = "";

        string _accNameLabel = "Account Name", _selectAccountHint = "Select Account";
        bool _isAccNameLabelVisible = true;
        bool _isAccNameLabelEnabled = true;

        string _itemNameLabel = "Item Name", _selectItemHint = "Select Item";
        bool _isItemNameLabelVisible = true;
        bool _isItemNameLabelEnabled = true;
        bool _isSalesmanRangeLabelEnabled = true;

        /// <summary>
        /// The broker section's label text reads "Salesman Name".
        /// </summary>
        string _brokerNameLabel = "Salesman Name";
        bool _isSalesmanRowVisible = true;
        bool _isBrokerNameLabelVisible = true;
        bool _isBrokerNameLabelEnabled = true;
    }
}
