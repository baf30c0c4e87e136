/*
 * Drives a tree of voucher types and their series for editing per-user master controls, which are
 * held in a dictionary keyed by voucher type and then by code. The constructor uses a dictionary
 * given by the caller or loads the logged-in user's stored controls. It then builds the top-level
 * type nodes, hangs each type's series under them and drops types that have none. Expanding a type
 * node collapses the others. ControlCommand checks that a series is selected and raises
 * RequestNavigateToVchConfigControl, and GetMasterControlDataForSelectedNode returns that type's
 * inner dictionary. SaveCommand persists and reloads the session only in the logged-in-user case,
 * then raises RequestClose.
 */
using Controller;
using Controller.Authorization.UserDTOs;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Interfaces;
using Controller.Registry;
using Controller.Services;
using Presentation.Commands;
using Presentation.Helpers;
using Presentation.Services;
using Presentation.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace Presentation.ViewModels
{
    /// <summary>
    /// One tree node. Tag VT marks a voucher type, and SN or SNM marks a series. Selecting a node
    /// that has children expands it, and a change to expanded raises OnExpanded, which the owning
    /// view model uses to keep only one type open.
    /// </summary>
    public class UserMasterControlNodeViewModel : INotifyPropertyChanged
    {
        private string _name;
        private bool _isExpanded;
        private bool _isSelected;
        private ObservableCollection<UserMasterControlNodeViewModel> _children;
        /// <summary>
        /// Key, Tag, Code and VchType are plain fields and raise no change notification; this code
        /// sets them only in object initializers.
        /// </summary>
        public string Key;
        public string Tag;
        public int Code;
        public int VchType;

        public string Name
        {
            get => _name;
            set { _name = value; OnPropertyChanged(nameof(Name)); }
        }

        /// <summary>
        /// Raised only when the node changes to expanded, not when it collapses.
        /// </summary>
        public event EventHandler OnExpanded;
        public bool IsExpanded
        {
            get => _isExpanded;
            set
            {
                if (_isExpanded == value) return;
                _isExpanded = value;
                OnPropertyChanged(nameof(IsExpanded));
                if (_isExpanded) OnExpanded?.Invoke(this, EventArgs.Empty);
            }
        }

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                if (_isSelected == value) return;
                _isSelected = value;
                OnPropertyChanged(nameof(IsSelected));
                // This raises OnExpanded when it changes the value, so selecting a type node runs
                // the same collapse-the-others handling as expanding it directly.
                if (_isSelected && Children.Count > 0)
                    IsExpanded = true;
            }
        }



        public ObservableCollection<UserMasterControlNodeViewModel> Children
        {
            get => _children;
            set { _children = value; OnPropertyChanged(nameof(Children)); }
        }

        public UserMasterControlNodeViewModel()
        {
            Children = new ObservableCollection<UserMasterControlNodeViewModel>();
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string name = null) =>
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
    }
    public class FrmUserMasterControlsViewModel : INotifyPropertyChanged
    {
        // Data model to store DTOs for all vouchers
        private Dictionary<int, Dictionary<int, UserMasterControlsDTO>>?
          _masterControlDictionary;  // Key: VchType, Value: (Code, DTO)

        public event PropertyChangedEventHandler?
            PropertyChanged;

        protected void onPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string? propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private readonly MasterService _seriesMasterService;
        private UserMasterControlNodeViewModel _selectedNode;
        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { 
            get; 
        }
        public UserMasterControlNodeViewModel SelectedNode
        {
            get => _selectedNode;
            set
            {
                if(_selectedNode != value)
                {
                    _selectedNode = value;
                    onPropertyChanged(nameof(SelectedNode));
                }
            }
        }

        public ObservableCollection<UserMasterControlNodeViewModel> VoucherTypeNodes
        {
            get;
            set;
        }

        /// <summary>
        /// The outer key is VchType and the inner key is the series code. Only replacing the whole
        /// dictionary raises change notification; edits to the nested dictionaries do not.
        /// </summary>
        public Dictionary<int, Dictionary<int, UserMasterControlsDTO>>? MasterControlDictionary {
            get
            {
                return _masterControlDictionary;
            }
            set
            {
                _masterControlDictionary = value;
                onPropertyChanged(nameof(MasterControlDictionary));
            }
        }

        public ICommand ControlCommand { get; set; }
        public ICommand SaveCommand { get; set; }

        public event EventHandler RequestClose;
        public event EventHandler RequestNavigateToVchConfigControl;

        /// <summary>
        /// The parameterless and single-argument forms route to the main constructor. With no
        /// dictionary, the logged-in user's controls are loaded.
        /// </summary>
        public FrmUserMasterControlsViewModel() : this(null, null) { }

        public FrmUserMasterControlsViewModel(
            Dictionary<int, Dictionary<int, UserMasterControlsDTO>> existingDictionary) :
            this(existingDictionary, null)
        { }

        // Main constructor - handles both null and provided dictionaries
        private Dictionary<int, Dictionary<int, UserMasterControlsDTO>>? masterControlDictionary =
            new Dictionary<int, Dictionary<int, UserMasterControlsDTO>>();

        /// <summary>
        /// Steps run in order: the dictionary is set, type nodes are created from voucherTypeList
        /// (or from a default list when it is null or empty), series are loaded under those nodes
        /// and empty types are pruned, and then the commands are created.
        /// </summary>
        public FrmUserMasterControlsViewModel(
            Dictionary<int, Dictionary<int, UserMasterControlsDTO>> existingDictionary,
            List<int> voucherTypeList)
        {
            _seriesMasterService = new MasterService();

            // Initialize top menu
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
    {
        new TopBarMenuMasterViewModel
        {
            TitleText = "Master Control for Users",
            UsedForListing = false,
            StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
            BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
            SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
            BackCommand = new RelayCommand(backCmdExecute)
        }
    };

            // A dictionary passed in is used directly, not copied, so changes show up in the
            // caller's instance. Opened from the menu (no dictionary), the screen edits the
            // logged-in user's stored master controls, and Save writes them back.
            MasterControlDictionary = existingDictionary ?? loadOwnUserControls();
            initializeVoucherTypeNodes(voucherTypeList);
            loadTreeView();
            initializeCommands();
           this.masterControlDictionary = existingDictionary;
        }

        /// <summary>
        /// Builds the top-level nodes in list order and skips any voucher type whose full-name
        /// lookup is empty. Key is the name padded to 30 characters, and loadTreeView copies it to
        /// the child nodes.
        /// </summary>
        void initializeVoucherTypeNodes(List<int> voucherTypeList)
        {
            VoucherTypeNodes = new ObservableCollection<UserMasterControlNodeViewModel>();

            // Get all voucher type codes and names
            List<int>? enumValues = voucherTypeList != null && voucherTypeList.Count > 0 ?
                                    voucherTypeList :
                                    new List<int>
                                    {
                                        (int)Controller.Helpers.CommonFnc.VchType.SalesInvoice,
                                        (int)Controller.Helpers.CommonFnc.VchType.SalesInvoiceWithOrder,

                                        (int)Controller.Helpers.CommonFnc.VchType.PurchaseInvoice,
                                        (int)Controller.Helpers.CommonFnc.VchType.PurchaseInvoiceWithOrder,

                                        (int)Controller.Helpers.CommonFnc.VchType.Voucher,
                                        (int)Controller.Helpers.CommonFnc.VchType.JournalVoucher,
                                        (int)Controller.Helpers.CommonFnc.VchType.PettyCashVch,

                                        (int)Controller.Helpers.CommonFnc.VchType.CreditNote,
                                        (int)Controller.Helpers.CommonFnc.VchType.SalesReturn,
                                        
                                        (int)Controller.Helpers.CommonFnc.VchType.DebitNote,
                                        (int)Controller.Helpers.CommonFnc.VchType.PurchaseReturn,

                                        (int)Controller.Helpers.CommonFnc.VchType.Payment,
                                        (int)Controller.Helpers.CommonFnc.VchType.Receipt,
                                        (int)Controller.Helpers.CommonFnc.VchType.MatrixVoucher,
                                        (int)Controller.Helpers.CommonFnc.VchType.Contra
                                    };

            foreach (int enumValue in enumValues)
            {
                // Get the full voucher type name
                string? compactName = CommonFnc.vchType2FullName(enumValue);

                // Skip if the name is missing
                if (!string.IsNullOrEmpty(compactName))
                {
                    var vchTypeNode = new UserMasterControlNodeViewModel
                    {
                        Key = compactName.PadRight(30),
                        Name = compactName,
                        Tag = "VT",
                        VchType = enumValue,
                        IsExpanded = false
                    };
                    // Only type nodes get this handler; the series nodes added in loadTreeView do
                    // not.
                    vchTypeNode.OnExpanded += node_onExpanded;

                    VoucherTypeNodes.Add(vchTypeNode);
                }
            }
        }
        void loadTreeView()
        {
            // Series come from the registered IMasterServiceRepository, with one query per type
            // node.
            IMasterServiceRepository? masterService =
                ServiceRegistry.Resolve<IMasterServiceRepository>();
            // Iterate through each top-level voucher type node
            foreach (UserMasterControlNodeViewModel? topNode in VoucherTypeNodes)
            {
                // Load voucher series filtered by vchType
                IEnumerable<VchSeriesIDDTO>?
                    vchSeriesList = masterService.loadAllVchSeries(topNode.VchType);

                // Create mode node for series
                foreach (VchSeriesIDDTO? mode in vchSeriesList)
                {
                    // Tag is SNM when the series Source is 1 and SN otherwise, and controlExecute
                    // accepts either. Code holds the series' TmpCode.
                    UserMasterControlNodeViewModel? modeNode = new UserMasterControlNodeViewModel
                    {
                        Name = mode.SeriesName,
                        Tag = mode.Source == 1 ? "SNM" : "SN",
                        Key = topNode.Key,
                        Code = mode.TmpCode,
                        VchType = mode.VchType,
                        IsExpanded = false,
                    };

                    topNode.Children.Add(modeNode);
                }
            }

            // Remove nodes without children
            List<UserMasterControlNodeViewModel>? emptyNodes =
                VoucherTypeNodes.Where(n => n.Children.Count == 0).ToList();
            // Removal runs over a copied list, because removing from VoucherTypeNodes while
            // enumerating it would throw.
            foreach (UserMasterControlNodeViewModel? node in emptyNodes)
            {
                VoucherTypeNodes.Remove(node);
            }
        }

        private void initializeCommands()
        {
            ControlCommand = new RelayCommand(controlExecute);
            SaveCommand = new RelayCommand(saveExecute);
        }
        #region "Command Handlers"

        /// <summary>
        /// A RequestClose subscriber takes precedence, as when the form is shown modally. Otherwise
        /// obj must be a DependencyObject, used to go back in the hosting navigation service or,
        /// failing that, to close its window. If neither applies, nothing happens.
        /// </summary>
        private void backCmdExecute(object obj)
        {
            // If modal → close via event
            if (RequestClose != null)
            {
                RequestClose.Invoke(this, EventArgs.Empty);
                return;
            }

            // If navigation → try GoBack(), else close window
            if (obj is DependencyObject d)
            {
                var nav = System.Windows.Navigation.NavigationService.GetNavigationService(d);
                if (nav != null && nav.CanGoBack)
                {
                    nav.GoBack();
                    return;
                }

                var win = Window.GetWindow(d);
                win?.Close();
            }
        }


        /// <summary>
        /// Checks run in order: something is selected, it is a series rather than a type, and its
        /// VchType is non-zero. Only then is navigation requested. The event carries no data, so
        /// the handler reads SelectedNode itself.
        /// </summary>
        private void controlExecute(object obj)
        {
            if (SelectedNode == null)
            {
                PopupService.Instance.ShowWarning("Warning", "Please select a voucher series from the tree.");
                return;
            }

            // Check if a voucher series is selected (not just voucher type)
            if (SelectedNode.Tag != "SN" && SelectedNode.Tag != "SNM")
            {
                PopupService.Instance.ShowWarning("Warning", "Please select a voucher series (not just the voucher type).");
                return;
            }

            // Validate voucher type
            if (SelectedNode.VchType == 0)
            {
                PopupService.Instance.ShowWarning("Warning", "Invalid voucher type selected.");
                return;
            }

            // Request navigation to FrmVchConfigControl
            RequestNavigateToVchConfigControl?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Persists only when loadOwnUserControls has set _ownUserName. With a caller-supplied
        /// dictionary the edits are already in the caller's instance, so Save just closes. A failed
        /// save shows the error and keeps the window open. On success, switchUserContext runs again
        /// for the same user so that the session reads the new controls.
        /// </summary>
        private void saveExecute(object obj)
        {
            if (_ownUserName != null)
            {
                var userService = new Controller.Authorization.AuthServices.UserService();
                if (!userService.saveUserMasterControls(_ownUserName, MasterControlDictionary, out string errMsg))
                {
                    PopupService.Instance.ShowError("Failure", string.IsNullOrEmpty(errMsg) ? "Master controls could not be saved." : errMsg);
                    return;
                }
                // The running session reads the saved controls at once.
                new Controller.Authorization.AuthServices.LoginService().switchUserContext(_ownUserName, userService.checkIfAuthEnabledInBusy());
                PopupService.Instance.ShowSuccess("Success", "Master controls saved successfully.");
            }
               RequestClose?.Invoke(this, EventArgs.Empty);

        }

        /// <summary>The logged-in user whose controls the screen edits when opened from the menu.</summary>
        private string _ownUserName;

        /// <summary>
        /// Sets _ownUserName as a side effect, which switches Save into persisting mode; a missing
        /// current user becomes an empty name. password is passed in as null by reference, and its
        /// returned value is not used.
        /// </summary>
        private Dictionary<int, Dictionary<int, UserMasterControlsDTO>> loadOwnUserControls()
        {
            _ownUserName = Controller.Constants.GlobalVars.currUser ?? "";
            string password = null;
            return new Controller.Authorization.AuthServices.UserService().loadSubUserConfiguration(_ownUserName, ref password).masterControlPermisssions;
        }


        #endregion
        #region "Node expansion"

        /// <summary>
        /// Selects the expanded node and collapses every other type node, so at most one type is
        /// open at a time. Collapsing raises no event, so the loop does not re-enter this handler.
        /// </summary>
        private void node_onExpanded(object? sender, EventArgs e)
        {
            if (sender is not UserMasterControlNodeViewModel selectedNode) return;

            // Expand and select the clicked node itself
            selectedNode.IsSelected = true;

            // Collapse all other VoucherTypeNodes except the clicked one
            foreach (var node in VoucherTypeNodes)
            {
                if (node != selectedNode)
                    node.IsExpanded = false;
            }
        }



        #endregion
        // Get current data for selected node
        public Dictionary<int, UserMasterControlsDTO> GetMasterControlDataForSelectedNode()
        {
            // With no selection, or with VchType 0, a new empty dictionary that is not stored is
            // returned, so writes to it are lost. Otherwise the inner dictionary for the type is
            // created on first use and stored, and that same instance is returned, so edits go
            // straight into MasterControlDictionary. Every series of the same type shares it.
            if (SelectedNode == null || SelectedNode.VchType == 0)
                return new Dictionary<int, UserMasterControlsDTO>();

            int vchType = SelectedNode.VchType;

            // Return existing data or empty dictionary
            if (!MasterControlDictionary.ContainsKey(vchType))
            {
                MasterControlDictionary[vchType] =
                    new Dictionary<int, UserMasterControlsDTO>();
            }

            return MasterControlDictionary[vchType];
        }
    }
}
