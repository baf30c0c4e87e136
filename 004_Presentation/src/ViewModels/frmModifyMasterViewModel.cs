/*
 * Backs a picker where the user types or chooses a document name for one of the listing master
 * types and is then sent to that document's configuration screen. The constructor fills a
 * name-keyed list of entries for the master type, sets the top-bar title and clears the entry
 * field. select resolves the entered name through the same keys. Type 1007 opens a DocCopyType
 * page directly, while 1008 and 1009 raise NavigateToConfig for the host to handle, and back and
 * quit both pop the navigation stack.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Presentation.Commands;
using Presentation.Helpers;
using Presentation.Services;
using Presentation.Views;
using Controller.Helpers;
using Controller.Constants;

namespace Presentation.ViewModels
{
    public class frmModifyMasterViewModel : ViewModelBase
    {
        /// <summary>
        /// Set while a warning popup is open so that repeated Select presses don't stack popups;
        /// cleared in the popup's close callback.
        /// </summary>
        private bool _isShowingMessage;
        private readonly short _masterType;
        private readonly string _masterName;
        private string _accountName;
        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }
        /// <summary>
        /// Keyed by each entry's display name; MasterList.Add throws on a repeated name, so every
        /// name here is unique.
        /// </summary>
        public Dictionary<string, MasterListComponents> MasterList { get; set; }
        public event EventHandler<string> FocusRequested;
        public event NavigateToConfigEventHandler NavigateToConfig;
        public string AccountName
        {
            get => _accountName;
            set => SetProperty(ref _accountName, value);
        }
        public ICommand SelectCommand { get; set; }
        public ICommand QuitCommand { get; set; }

        /// <summary>
        /// masterType picks both the title from getMasterTitle and the entries built by
        /// initializeMasterList.
        /// </summary>
        public frmModifyMasterViewModel(short masterType, string masterName = "Account")
        {
            _masterType = masterType;
            _masterName = masterName;
            SelectCommand = new RelayCommand(select);
            QuitCommand = new RelayCommand(quitForm);
            string title = getMasterTitle();
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText = title,
                    UsedForListing = false,
                    StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    BackCommand = new RelayCommand(quitForm)
                }
            };
            initializeMasterList();
            clearFields();
        }

        /// <summary>
        /// Mirrors MasterList's keys to their prid so select can test a typed name with one lookup.
        /// </summary>
        private readonly Dictionary<string, int> _nameToPrid = new Dictionary<string, int>();

        /// <summary>
        /// One selectable entry: its prid, the vchtype that CommonFnc.prid2VchType derives from it,
        /// and the display name from CommonFnc.prid2Name.
        /// </summary>
        public class MasterListComponents
        {
            public int prid { get; set; }
            public int vchtype { get; set; }
            public string pridName { get; set; }
        }

        /// <summary>
        /// Adds to MasterList before _nameToPrid, so if the derived name already exists Add throws
        /// and the second dictionary is left unchanged; both stay keyed by the same names.
        /// </summary>
        private void addMasterItem(int prid)
        {
            MasterListComponents lstLocation = new MasterListComponents
            {
                vchtype = CommonFnc.prid2VchType(prid),
                prid = prid,
                pridName = CommonFnc.prid2Name(prid)
            };
            MasterList.Add(lstLocation.pridName, lstLocation);
            _nameToPrid[lstLocation.pridName] = prid;
        }

        private void initializeMasterList()
        {
            MasterList = new Dictionary<string, MasterListComponents>();
            short masterType = _masterType;
            // 1007 and 1008 share one list whose optional entries follow the CompSettings flags;
            // 1009 gets a fixed list; any other type leaves MasterList empty.
            switch (masterType)
            {
                case 1007:
                case 1008:
                    {
                        addMasterItem(1);
                        addMasterItem(2);
                        addMasterItem(12);
                        addMasterItem(3);
                        addMasterItem(4);
                        addMasterItem(5);
                        addMasterItem(9);
                        addMasterItem(10);
                        if (CompSettings.EnableIndentMgmt)
                            addMasterItem(19);
                        if (CompSettings.EnableSaleQuotation)
                            addMasterItem(14);
                        if (CompSettings.EnablePurchaseQuotation)
                            addMasterItem(15);
                        if (CompSettings.OrderProcessing)
                        {
                            addMasterItem(8);
                            addMasterItem(7);
                        }
                        addMasterItem(6);
                        addMasterItem(11);
                        if (CompSettings.MultiGodown)
                            addMasterItem(13);
                        if (CompSettings.EnablePayroll)
                            addMasterItem(602);
                        addMasterItem(17);
                        break;
                    }
                case 1009:
                    {
                        addMasterItem(701);
                        addMasterItem(702);
                        addMasterItem(705);
                        addMasterItem(706);
                        addMasterItem(707);
                        addMasterItem(708);
                        addMasterItem(709);
                        addMasterItem(710);
                        addMasterItem(703);
                        addMasterItem(704);
                        break;
                    }
            }
        }

        /// <summary>
        /// Titles for the four MasterConstants types and the three listing types; any other value
        /// falls back to a generic title.
        /// </summary>
        private string getMasterTitle()
        {
            switch (_masterType)
            {
                case MasterConstants.ACC_MAST: return "Select Account to Modify";
                case MasterConstants.ITEM_MAST: return "Select Item to Modify";
                case MasterConstants.AGRP_MAST: return "Select Account Group to Modify";
                case MasterConstants.IGRP_MAST: return "Select Item Group to Modify";
                case 1007: return "Select Title Copy Configuration";
                case 1008: return "Select Standard Document Configuration";
                case 1009: return "Select Accounting Voucher Configuration";
                default: return "Select Master to Modify";
            }
        }

        /// <summary>
        /// A blank name gives a warning. For the listing types, a name not in _nameToPrid gives a
        /// warning whose close moves focus back to the AccountName field, and a known name opens
        /// the matching screen. Other master types stop after the blank check.
        /// </summary>
        private void select(object obj)
        {
            if (string.IsNullOrWhiteSpace(AccountName))
            {
                showMessage("Please select a document.");
                return;
            }

            if (useListingForPrinting())
            {
                if (!_nameToPrid.ContainsKey(AccountName))
                {
                    showMessage("Invalid document name. Please select a valid document.", () => FocusRequested?.Invoke(this, "AccountName"));
                    return;
                }

                // Example: with type 1008 and a name produced by addMasterItem(3),
                // NavigateToConfig receives prid 3 and the vchtype derived for it; with 1007 the
                // prid is narrowed to short for DocCopyType.
                switch (_masterType)
                {
                    case 1007:
                        {
                            int prid = _nameToPrid[AccountName];
                            var page = new DocCopyType((short)prid, 2);
                            NavigationService.Instance.NavigateTo(page);
                            break;
                        }
                    case 1008:
                    case 1009:
                        {
                            int prid = _nameToPrid[AccountName];
                            int vchType = MasterList[AccountName].vchtype;
                            NavigateToConfig?.Invoke(this, prid, vchType);
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// True just for the three types whose list initializeMasterList builds.
        /// </summary>
        private bool useListingForPrinting()
        {
            return _masterType == 1008 || _masterType == 1007 || _masterType == 1009;
        }

        private void quitForm(object obj)
        {
            NavigationService.Instance.GoBack();
        }

        /// <summary>
        /// onClose runs after the user dismisses the popup, and only if this call opened it; a call
        /// made while a popup is showing is dropped together with its callback.
        /// </summary>
        private void showMessage(string message, Action onClose = null)
        {
            if (!_isShowingMessage)
            {
                _isShowingMessage = true;
                PopupService.Instance.ShowWarning("Validation Error", message, () =>
                {
                    _isShowingMessage = false;
                    onClose?.Invoke();
                });
            }
        }

        private void clearFields()
        {
            AccountName = string.Empty;
        }

        /// <summary>
        /// Signature the host subscribes with to receive the chosen prid and its vchtype.
        /// </summary>
        public delegate void NavigateToConfigEventHandler(object sender, int prid, int vchType);
    }
}
