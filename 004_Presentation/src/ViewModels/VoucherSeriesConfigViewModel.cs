/*
 * Shows a two-level tree of voucher types with their series under each, and turns the user's
 * selection into command availability, popups and navigation requests. The tree stays empty until
 * Refresh runs. Refresh first snapshots the selection and the expanded parents. It then rebuilds
 * the parent nodes from the voucher types the company settings allow, attaches the series loaded
 * from MasterService, and reapplies the snapshot. Each command's can-execute reads SelectedNode's
 * Tag, so the SelectedNode setter re-raises every command's state. Navigation is not done here:
 * each action raises NavigationRequested with a Target string and the selected node's type and
 * code, and a subscriber acts on it.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Services;
using Presentation.Commands;
using Presentation.Helpers;
using Presentation.Services;

namespace Presentation.ViewModels
{
    public partial class VoucherSeriesConfigViewModel : INotifyPropertyChanged
    {
        #region TreeView Fields
        private VoucherTypeNodeViewModel _selectedNode;
        private bool _isPopupOpen;
        private object _currentPopupPage;
        /// <summary>
        /// Callback stored by the two-argument OpenPopup and run by ClosePopup once the page has
        /// been cleared.
        /// </summary>
        private System.Action _onPopupClosed;

        #endregion

        #region TreeView Properties

        public ObservableCollection<VoucherTypeNodeViewModel> VoucherTypeNodes { get; set; }

        public VoucherTypeNodeViewModel SelectedNode
        {
            get => _selectedNode;
            set
            {
                _selectedNode = value;
                OnPropertyChanged(nameof(SelectedNode));
                // The setter does not compare old and new values, so every assignment, even the
                // same node or null, raises the notification and re-evaluates all ten commands.
                updateCommands();
            }
        }

        public bool IsPopupOpen
        {
            get => _isPopupOpen;
            set { _isPopupOpen = value; OnPropertyChanged(nameof(IsPopupOpen)); }
        }

        public object CurrentPopupPage
        {
            get => _currentPopupPage;
            set { _currentPopupPage = value; OnPropertyChanged(nameof(CurrentPopupPage)); }
        }

        /// <summary>
        /// The callback is invoked after IsPopupOpen and CurrentPopupPage are reset, so it sees the
        /// popup already closed. It is not cleared after running and stays set until the next
        /// OpenPopup replaces it.
        /// </summary>
        public void ClosePopup()
        {
            IsPopupOpen = false;
            CurrentPopupPage = null;
            _onPopupClosed?.Invoke();
        }

        public void OpenPopup(object page)
        {
            // Reset so that a callback stored by an earlier popup does not run when this one
            // closes.
            _onPopupClosed = null;
            CurrentPopupPage = page;
            IsPopupOpen = true;
        }

        public void OpenPopup(object page, System.Action onClose)
        {
            _onPopupClosed = onClose;
            CurrentPopupPage = page;
            IsPopupOpen = true;
        }

        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; }

        public RelayCommand AddNewCommand { get; }
        public RelayCommand VoucherNumberingCommand { get; }
        public RelayCommand ModifySeriesCommand { get; }
        public RelayCommand VoucherConfigurationCommand { get; }
        public RelayCommand DeleteSeriesCommand { get; }
        public RelayCommand OptionalFieldsPrintingCommand { get; }
        public RelayCommand MasterControlCommand { get; }
        public RelayCommand MultipleSeriesCreationCommand { get; }
        public RelayCommand VoucherSeriesGroupManagementCommand { get; }
        /// <summary>
        /// Read on every get and never announced through PropertyChanged, so a binding only picks
        /// up the gate's value when it reads the property.
        /// </summary>
        public bool ShowMultipleSeriesCreation => FeatureGate.IsEnabled("BMG_MULTIPLE_SERIES_INVOICES");

        public RelayCommand BulkVoucherNumberingCommand { get; }
        
        private readonly MasterService _seriesMasterService;
        private readonly VchSeriesConfigService _vchSeriesConfigService;
        private readonly VoucherNumberingService _voucherNumberingService;

        // Private variables
        private readonly List<int> vchTypesCol = new List<int>();
        /// <summary>
        /// Snapshot of the selected node taken by saveTreeState and matched again by
        /// restoreTreeState after the rebuild.
        /// </summary>
        private string _selectedNodeKey;
        private int _selectedNodeCode;
        private string _selectedNodeTag;
        /// <summary>
        /// Keys of parent nodes that were expanded before a rebuild. Only parent nodes are
        /// recorded.
        /// </summary>
        private HashSet<string> _expandedNodeKeys = new HashSet<string>();

        #endregion

        #region Constructor

        /// <summary>
        /// Creates the services and commands but loads no tree data, so VoucherTypeNodes is empty
        /// until Refresh is called.
        /// </summary>
        public VoucherSeriesConfigViewModel()
        {
            _seriesMasterService = new MasterService();
            _vchSeriesConfigService = new VchSeriesConfigService();
            _voucherNumberingService = new VoucherNumberingService();

            VoucherTypeNodes = new ObservableCollection<VoucherTypeNodeViewModel>();

            // Can-execute rules: AddNew needs a parent node (Tag VT). The per-series commands need
            // a series node (Tag SN or SNM). Multiple creation, group management and bulk
            // numbering accept either kind, but not an empty selection.
            AddNewCommand = new RelayCommand(_ => addNew(), _ => isMainNodeSelected());
            VoucherNumberingCommand = new RelayCommand(_ => voucherNumbering(), _ => isSeriesNodeSelected());
            ModifySeriesCommand = new RelayCommand(_ => modifySeries(), _ => isSeriesNodeSelected());
            VoucherConfigurationCommand = new RelayCommand(_ => voucherConfiguration(), _ => isSeriesNodeSelected());
            DeleteSeriesCommand = new RelayCommand(_ => deleteSeries(), _ => isSeriesNodeSelected());
            OptionalFieldsPrintingCommand = new RelayCommand(_ => optionalFieldsPrinting(), _ => isSeriesNodeSelected());
            MasterControlCommand = new RelayCommand(_ => masterControl(), _ => isSeriesNodeSelected());
            MultipleSeriesCreationCommand = new RelayCommand(_ => multipleSeriesCreation(),
                _ => isMainNodeSelected() || isSeriesNodeSelected());


            VoucherSeriesGroupManagementCommand = new RelayCommand(_ => voucherSeriesGroupManagement(), _ => isMainNodeSelected()||isSeriesNodeSelected());
            BulkVoucherNumberingCommand = new RelayCommand(_ => bulkVoucherNumbering(),_ => isMainNodeSelected()||isSeriesNodeSelected());

            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel() { TitleText="Voucher Series Config",UsedForListing=false,
                                                StarSource=ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                                                BackCommandSource=ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                                                SettingSource=ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                                                BackCommand = new RelayCommand(backCmdExectute)
                                              }
            };

        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Order matters. saveTreeState must read the old nodes before initiateTreeView clears
        /// them. restoreTreeState must run after loadTreeView, because series children exist only
        /// after that step.
        /// </summary>
        public void Refresh()
        {
            saveTreeState();
            initiateTreeView();
            loadTreeView();
            restoreTreeState();
        }

        #endregion

        #region Tree State Management

        /// <summary>
        /// The snapshot is reset first, so when nothing is selected no older selection survives
        /// into the next restore.
        /// </summary>
        private void saveTreeState()
        {
            _expandedNodeKeys.Clear();
            _selectedNodeKey = null;
            _selectedNodeCode = 0;
            _selectedNodeTag = null;
            
            if (SelectedNode != null)
            {
                _selectedNodeKey = SelectedNode.Key;
                _selectedNodeCode = SelectedNode.Code;
                _selectedNodeTag = SelectedNode.Tag;
            }

            if (VoucherTypeNodes != null)
            {
                foreach (var node in VoucherTypeNodes)
                {
                    if (node.IsExpanded)
                    {
                        _expandedNodeKeys.Add(node.Key);
                    }
                }
            }
        }

        /// <summary>
        /// Works on the newly built nodes, which are different instances from those that were
        /// saved, so matching is done by values, not by reference.
        /// </summary>
        private void restoreTreeState()
        {
            if (VoucherTypeNodes == null) return;
            
            foreach (var parentNode in VoucherTypeNodes)
            {
                if (_expandedNodeKeys.Contains(parentNode.Key))
                {
                    parentNode.IsExpanded = true;
                }
                // A parent is reselected only when the saved selection was a parent with the same
                // padded Key.
                if (_selectedNodeTag == "VT" && parentNode.Key == _selectedNodeKey && parentNode.Tag == _selectedNodeTag)
                {
                    parentNode.IsSelected = true;
                }
                foreach (var childNode in parentNode.Children)
                {
                    // A series is matched by Code and Tag in every parent, not only under its old
                    // parent's Key. The parent that holds the match is also expanded so the
                    // selected series is visible.
                    if (_selectedNodeTag == "SN" || _selectedNodeTag == "SNM")
                    {
                        if (childNode.Code == _selectedNodeCode && childNode.Tag == _selectedNodeTag)
                        {
                            childNode.IsSelected = true;
                            parentNode.IsExpanded = true;
                        }
                    }
                }
            }
        }

        #endregion

        #region TreeView Methods

        /// <summary>
        /// Goes back when the navigation history allows. Otherwise the parameter is used to find
        /// and close the hosting window. If the parameter is not a DependencyObject, nothing
        /// happens.
        /// </summary>
        private void backCmdExectute(object obj)
        {
            if (NavigationService.Instance.CanGoBack)
            {
                NavigationService.Instance.GoBack();
            }
            else if (obj is DependencyObject child)
            {
                var window = Window.GetWindow(child);
                window?.Close();

            }
        }


        /// <summary>
        /// List order is tree order. Optional types are added only when their company setting is
        /// on. For example, with indents, quotations and order processing all off, SALE becomes the
        /// first node. STOCKTRANSFER appears between FINALREPORT and PHYSICALSTOCK only when
        /// MultiGodown is set.
        /// </summary>
        private void initiateTreeView()
        {
            vchTypesCol.Clear();

            if (CompSettings.EnableIndentMgmt)
                vchTypesCol.Add((int)TranType.INDENT);

            if (CompSettings.EnableSaleQuotation)
                vchTypesCol.Add((int)TranType.SALEQUOT);

            if (CompSettings.EnablePurchaseQuotation)
                vchTypesCol.Add((int)TranType.PURCHASEQUOT);

            if (CompSettings.OrderProcessing)
            {
                vchTypesCol.Add((int)TranType.PURCHASEORD);
                vchTypesCol.Add((int)TranType.SALEORD);
            }

            vchTypesCol.Add((int)TranType.SALE);
            vchTypesCol.Add((int)TranType.POS);
            vchTypesCol.Add((int)TranType.PURCHASE);
            vchTypesCol.Add((int)TranType.SALERETURN);
            vchTypesCol.Add((int)TranType.PURCHASERETURN);
            vchTypesCol.Add((int)TranType.RECEIPT);
            vchTypesCol.Add((int)TranType.PAYMENT);
            vchTypesCol.Add((int)TranType.CONTRA);
            vchTypesCol.Add((int)TranType.JOURNAL);
            vchTypesCol.Add((int)TranType.FINALREPORT);

            if (CompSettings.MultiGodown)
                vchTypesCol.Add((int)TranType.STOCKTRANSFER);

            vchTypesCol.Add((int)TranType.PHYSICALSTOCK);
            vchTypesCol.Add((int)TranType.DEBITNOTEADJ);
            vchTypesCol.Add((int)TranType.CREDITNOTEADJ);

            buildVoucherTree();
        }

        /// <summary>
        /// Replaces every parent node with a fresh one and subscribes node_onExpanded on each new
        /// node. Series children are added later by loadTreeView.
        /// </summary>
        private void buildVoucherTree()
        {
            VoucherTypeNodes.Clear();

            foreach (var moduleTyp in vchTypesCol)
            {
                // Key is the full type name padded to 30 characters. loadTreeView turns it back
                // into a voucher type through key2VchType.
                var node = new VoucherTypeNodeViewModel
                {
                    Key = type2Key(moduleTyp),
                    Name = CommonFnc.vchType2FullName(moduleTyp, 0, false),
                    Tag = "VT",
                    VchType = moduleTyp,
                    IsExpanded = false // Initialize as false
                };
                
                // Subscribe to expansion event for exclusive expansion
                node.OnExpanded += node_onExpanded;

                VoucherTypeNodes.Add(node);
            }
        }

        /// <summary>
        /// Selects the parent being expanded and collapses every other parent, so at most one
        /// parent is open after a user expansion.
        /// </summary>
        private void node_onExpanded(object sender, System.EventArgs e)
        {
            if (sender is VoucherTypeNodeViewModel expandedNode)
            {
                expandedNode.IsSelected = true;
                // Collapse all other parent nodes
                foreach (var otherNode in VoucherTypeNodes)
                {
                    if (otherNode != expandedNode)
                    {
                        otherNode.IsExpanded = false;
                    }
                }
            }
        }

        /// <summary>
        /// Fetches all series in one service call. Each parent then decodes its voucher type from
        /// its Key and takes the rows of that type.
        /// </summary>
        private void loadTreeView()
        {
            var allRows = _seriesMasterService.loadAllVchSeries(true, 0);

            foreach (var node in VoucherTypeNodes)
            {
                var vchType = key2VchType(node.Key);

                // The full list is scanned once per parent node.
                var childRows = allRows.Where(s => s.VchType == vchType).ToList();

                foreach (var ch in childRows)
                {
                    bool shouldAdd = true;
                    
                    // Filter Order Processing order voucher types
                    if ((ch.VchType == (int)TranType.PURCHASEORD || ch.VchType == (int)TranType.SALEORD))
                    {
                        if (!CompSettings.OrderProcessing)
                            shouldAdd = false;
                    }
                    
                    // Filter Sale Quotation
                    else if (ch.VchType == (int)TranType.SALEQUOT)
                    {
                        if (!CompSettings.EnableSaleQuotation)
                            shouldAdd = false;
                    }
                    
                    // Filter Purchase Quotation
                    else if (ch.VchType == (int)TranType.PURCHASEQUOT)
                    {
                        if (!CompSettings.EnablePurchaseQuotation)
                            shouldAdd = false;
                    }
                    
                    if (shouldAdd)
                    {
                        // Children copy their parent's Key, so Key cannot tell series apart. Code
                        // (the row's TmpCode) and Tag identify a series, which restoreTreeState
                        // relies on.
                        var child = new VoucherTypeNodeViewModel
                        {
                            Name = ch.SeriesName,
                            Tag = ch.Source == VoucherSource.MENU ? "SNM" : "SN",
                            Key = node.Key,
                            Code = ch.TmpCode,
                            VchType = ch.VchType,
                            IsExpanded = false // Initialize as false
                        };
                        node.Children.Add(child);
                    }
                }
            }
        }

        /// <summary>
        /// Inverse of type2Key. The trailing padding is trimmed and the result is capped at 30
        /// characters before lookup. A null or empty key maps to 0.
        /// </summary>
        private int key2VchType(string key)
        {
            if (string.IsNullOrEmpty(key)) return 0;
            string fullName = key.Trim();
            if (fullName.Length > 30)
                fullName = fullName.Substring(0, 30);
            return CommonFnc.fullName2VchType(fullName);
        }

        /// <summary>
        /// A null name gives an empty key, which key2VchType turns into 0. Otherwise the name is
        /// right-padded to 30, e.g. a 4-character name gets 26 trailing spaces.
        /// </summary>
        private string type2Key(int vchType)
        {
            string title = CommonFnc.vchType2FullName(vchType, 0, false);
            if (title == null) return "";
            return title.PadRight(30);
        }

        #endregion

        #region TreeView Commands

        /// <summary>
        /// VT marks a voucher-type parent node.
        /// </summary>
        private bool isMainNodeSelected()
        {
            return SelectedNode != null && SelectedNode.Tag == "VT";
        }

        /// <summary>
        /// SN and SNM both mark series nodes. SNM is set by loadTreeView for series whose Source is
        /// MENU.
        /// </summary>
        private bool isSeriesNodeSelected()
        {
            return SelectedNode != null && (SelectedNode.Tag == "SN" || SelectedNode.Tag == "SNM");
        }

        /// <summary>
        /// The null-conditional calls make this a no-op for any command not yet assigned.
        /// </summary>
        private void updateCommands()
        {
            AddNewCommand?.RaiseCanExecuteChanged();
            VoucherNumberingCommand?.RaiseCanExecuteChanged();
            ModifySeriesCommand?.RaiseCanExecuteChanged();
            VoucherConfigurationCommand?.RaiseCanExecuteChanged();
            DeleteSeriesCommand?.RaiseCanExecuteChanged();
            OptionalFieldsPrintingCommand?.RaiseCanExecuteChanged();
            MasterControlCommand?.RaiseCanExecuteChanged();
            MultipleSeriesCreationCommand?.RaiseCanExecuteChanged();
            VoucherSeriesGroupManagementCommand?.RaiseCanExecuteChanged();
            BulkVoucherNumberingCommand?.RaiseCanExecuteChanged();
        }
        
        /// <summary>
        /// Every navigation action only raises this event. With no subscriber, those commands do
        /// nothing visible.
        /// </summary>
        public event System.EventHandler<NavArgs> NavigationRequested;

        /// <summary>
        /// Fields an action does not set stay 0 or null, e.g. voucherConfiguration sends no
        /// InputMode and group management sends no Code.
        /// </summary>
        public class NavArgs : System.EventArgs
        {
            public short InputMode { get; set; }
            public short VchType { get; set; }
            public int Code { get; set; }
            public string Target { get; set; }
        }

        /// <summary>
        /// Code 0 with Add mode asks the series master to create a new series for the selected
        /// parent's voucher type.
        /// </summary>
        private void addNew()
        {
            if (SelectedNode != null && isMainNodeSelected())
            {
                NavigationRequested?.Invoke(this, new NavArgs
                {
                    Target = "SeriesMaster",
                    InputMode = (short)EboSta.Add,
                    VchType = (short)SelectedNode.VchType,
                    Code = 0
                });
            }
        }

        /// <summary>
        /// Type and code are copied into locals before any callback is built, so the navigation
        /// target is fixed at click time.
        /// </summary>
        private void voucherNumbering()
        {
            if (SelectedNode == null) return;

            short vchType = (short)SelectedNode.VchType;
            int code = SelectedNode.Code;

            // With same-series numbering, the reconcile form is shown first. Navigation happens in
            // its callback only if no vouchers are pending reconciliation; otherwise an error is
            // shown and nothing navigates.
            if (CompSettings.SeriesType == VchSeriesType.SAME_SERIES)
            {
                CloudSyncUIHelper.ShowSameSeriesReconcileForm(3, () =>
                {
                    OtherServicesExt otherServices = new OtherServicesExt();
                    if (otherServices.IsAnyVchToReconcile(0))
                    {
                        PopupService.Instance.ShowError("Can't Proceed !", "Some vouchers are still pending for review");
                        return;
                    }

                    navigateToVoucherNumbering(vchType, code);
                });
            }
            else
            {
                navigateToVoucherNumbering(vchType, code);
            }
        }

        /// <summary>
        /// Opens voucher numbering in Modify mode for the given type and series code.
        /// </summary>
        private void navigateToVoucherNumbering(short vchType, int code)
        {
            NavigationRequested?.Invoke(this, new NavArgs
            {
                Target = "VoucherNumbering",
                InputMode = (short)EboSta.Modify,
                VchType = vchType,
                Code = code
            });
        }

        /// <summary>
        /// Reuses the SeriesMaster target from addNew, but in Modify mode with the selected series'
        /// Code.
        /// </summary>
        private void modifySeries()
        {
            if (SelectedNode != null)
            {
                NavigationRequested?.Invoke(this, new NavArgs
                {
                    Target = "SeriesMaster",
                    InputMode = (short)EboSta.Modify,
                    VchType = (short)SelectedNode.VchType,
                    Code = SelectedNode.Code
                });
            }
        }

        private void voucherConfiguration()
        {
            if (SelectedNode != null)
            {
                NavigationRequested?.Invoke(this, new NavArgs
                {
                    Target = "VoucherConfiguration",
                    VchType = (short)SelectedNode.VchType,
                    Code = SelectedNode.Code
                });
            }
        }

        /// <summary>
        /// Runs only after the user confirms. The service reports failure through its return value
        /// and fills errMsg by ref, and that text is shown. On success, Refresh rebuilds the tree
        /// while keeping expanded parents. The deleted series' saved Code then matches no child, so
        /// no series is reselected.
        /// </summary>
        private void deleteSeries()
        {
            if (SelectedNode != null &&
                PopupService.Instance.AskYesNo($"Do you want to delete the {SelectedNode.Name} config?", "Confirmation"))
            {
                string errMsg = string.Empty;
                if (_vchSeriesConfigService.delete(SelectedNode.Code, VchSeriesConfigKind.SERIES, SelectedNode.Name, ref errMsg))
                {
                    PopupService.Instance.ShowSuccess("Success", "Series Deleted Successfully.");
                    Refresh();
                }
                else
                {
                    PopupService.Instance.ShowError("Error", $"Could not delete Series: {errMsg}");
                }
            }
        }

        private void optionalFieldsPrinting()
        {
            if (SelectedNode != null)
            {
                NavigationRequested?.Invoke(this, new NavArgs
                {
                    Target = "OptionalFieldsPrinting",
                    VchType = (short)SelectedNode.VchType,
                    Code = SelectedNode.Code
                });
            }
        }

        private void masterControl()
        {
            if (SelectedNode != null)
            {
                NavigationRequested?.Invoke(this, new NavArgs
                {
                    Target = "MasterControl",
                    VchType = (short)SelectedNode.VchType,
                    Code = SelectedNode.Code
                });
            }
        }

        /// <summary>
        /// Uses 0 for both values when nothing is selected. If a parent is selected, Code is
        /// whatever the parent node holds, since loadTreeView sets Code only on series children.
        /// </summary>
        private void multipleSeriesCreation()
        {
            NavigationRequested?.Invoke(this, new NavArgs
            {
                Target = "MultipleSeriesCreation",
                VchType = (short)(SelectedNode != null ? SelectedNode.VchType : 0),
                Code = SelectedNode != null ? SelectedNode.Code : 0
            });
        }

        /// <summary>
        /// Only the voucher type is sent; Code stays 0 for the group screen.
        /// </summary>
        private void voucherSeriesGroupManagement()
        {
            NavigationRequested?.Invoke(this, new NavArgs
            {
                Target = "Config_VSGrp",
                VchType = (short)(SelectedNode != null ? SelectedNode.VchType : 0)
            });
        }

        /// <summary>
        /// Sends the same type and code pair as multipleSeriesCreation, with the same fallback to
        /// 0.
        /// </summary>
        private void bulkVoucherNumbering()
        {
            NavigationRequested?.Invoke(this, new NavArgs
            {
                Target = "BulkVoucherNumbering",
                VchType = (short)(SelectedNode != null ? SelectedNode.VchType : 0),
                Code = SelectedNode != null ? SelectedNode.Code : 0
            });
        }

        #endregion

        #region Binding

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName fills the name only when it is omitted; the setters here all pass
        /// nameof explicitly.
        /// </summary>
        protected void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string name = null)
            => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));

        #endregion
    }
}
