/*
 * Backs a dialog that collects a list of master names of one kind, chosen by a masterType code
 * from MasterConstants, with Account as the default. Names come in through AddAccount, or are
 * loaded from codes through setExistingSelections. getSelectedCodes turns them back into codes,
 * and all of these use MasterHelper lookups keyed by masterType. Save refuses an empty list with a
 * popup and otherwise raises RequestClose with true. The title and the validation wording both
 * follow masterType.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Navigation;
using Controller.Helpers;
using Presentation.Commands;
using Presentation.Helpers;
using Presentation.Services;
using Presentation.ViewModels;

namespace Presentation.ViewModels
{
    public class frmSelectMaster1ViewModel : ViewModelBase
    {
        /// <summary>
        /// Set before initializeTopMenu in both constructors, because the title is derived from it;
        /// nothing shown changes it afterwards.
        /// </summary>
        private int masterType;
        private string _selectAccountText;
        private string _selectedAccount;

        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }
        /// <summary>
        /// Holds display names, not codes; AddAccount keeps duplicates out.
        /// </summary>
        public ObservableCollection<string> SelectedAccounts { get; set; }
        /// <summary>
        /// The bool carries the outcome. save passes true, and the back button does not raise this
        /// event.
        /// </summary>
        public event EventHandler<bool> RequestClose;

        public string SelectAccountText
        {
            get => _selectAccountText;
            set => SetProperty(ref _selectAccountText, value);
        }

        public string SelectedAccount
        {
            get => _selectedAccount;
            set => SetProperty(ref _selectedAccount, value);
        }

        public ICommand RemoveSelectedCommand { get; }
        public ICommand SaveCommand { get; }

        public frmSelectMaster1ViewModel()
        {
            masterType = Controller.Constants.MasterConstants.ACC_MAST; // Default to Account
            SelectedAccounts = new ObservableCollection<string>();
            
            initializeTopMenu();

            RemoveSelectedCommand = new RelayCommand(removeSelected);
            SaveCommand = new RelayCommand(save);
        }

        public frmSelectMaster1ViewModel(int masterType)
        {
            this.masterType = masterType;
            SelectedAccounts = new ObservableCollection<string>();
            
            initializeTopMenu();

            RemoveSelectedCommand = new RelayCommand(removeSelected);
            SaveCommand = new RelayCommand(save);
        }

        private void initializeTopMenu()
        {
            string title = getMasterTitle();
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>()
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText = title,
                    BackCommand = new RelayCommand(cmdExecuteBack),
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png")
                }
            };
        }

        private void removeSelected()
        {
            // Removes by value, then clears the selection, so a second run finds nothing to remove
            // until another name is selected.
            if (!string.IsNullOrEmpty(SelectedAccount) && SelectedAccounts.Contains(SelectedAccount))
            {
                SelectedAccounts.Remove(SelectedAccount);
                SelectedAccount = null;
            }
        }

        public void AddAccount(string accountName)
        {
            if (string.IsNullOrEmpty(accountName))
                return;

            // Resolve the display name of the master, falling back to the given name
            string accountDisplay = MasterHelper.masterCode2NameIfExist(
                MasterHelper.masterName2CodeIfExist(accountName, masterType));

            // An empty result from the name-to-code-to-name round trip means no display name was
            // found.
            if (string.IsNullOrEmpty(accountDisplay))
            {
                accountDisplay = accountName;
            }

            // Contains compares strings exactly, so the same name in different casing is added as
            // a separate entry.
            if (!SelectedAccounts.Contains(accountDisplay))
            {
                SelectedAccounts.Add(accountDisplay);
            }
        }

        private void save()
        {
            // With ITEM_MAST, for example, an empty list shows "Please select at least one Item."
            // and the dialog stays open.
            if (SelectedAccounts.Count == 0)
            {
                string masterName = getMasterNameForValidation();
                PopupService.Instance.FieldInvalidMsg($"Please select at least one {masterName}.", "Can't Save!");
                return;
            }

            // Close dialog with success
            RequestClose?.Invoke(this, true);
        }

        private void cmdExecuteBack(object obj)
        {
            // Goes back when the element sits in a navigation context with history, otherwise
            // closes its window. RequestClose is not raised on this path, so the host gets no save
            // result from it.
            if (obj is DependencyObject element)
            {
                System.Windows.Navigation.NavigationService navigationService = System.Windows.Navigation.NavigationService.GetNavigationService(element);
                if (navigationService != null && navigationService.CanGoBack)
                {
                    navigationService.GoBack();
                }
                else
                {
                    Window parentWindow = Window.GetWindow(element);
                    parentWindow?.Close();
                }
            }
        }

        public void setExistingSelections(List<long> existingCodes)
        {
            // The list is cleared before the null check, so passing null empties any current
            // selection.
            SelectedAccounts.Clear();
            if (existingCodes == null)
                return;

            foreach (long code in existingCodes)
            {
                string name = MasterHelper.masterCode2NameIfExist(code);
                // Codes whose name lookup comes back empty are dropped without notice.
                if (!string.IsNullOrEmpty(name))
                {
                    SelectedAccounts.Add(name);
                }
            }
        }

        public List<long> getSelectedCodes()
        {
            List<long> codes = new List<long>();
            foreach (string account in SelectedAccounts)
            {
                // Names are looked up with the current masterType, and a code of zero or less is
                // skipped. So a name that AddAccount kept as typed only contributes when it
                // resolves to a positive code.
                long code = MasterHelper.masterName2CodeIfExist(account, masterType);
                if (code > 0)
                {
                    codes.Add(code);
                }
            }
            return codes;
        }

        private string getMasterTitle()
        {
            // Master types not listed get the generic title "Select Masters".
            switch (masterType)
            {
                case Controller.Constants.MasterConstants.ACC_MAST:
                    return "Select Accounts";
                case Controller.Constants.MasterConstants.ITEM_MAST:
                    return "Select Items";
                case Controller.Constants.MasterConstants.BROKER_MAST:
                    return "Select Brokers";
                case Controller.Constants.MasterConstants.AGRP_MAST:
                    return "Select Account Groups";
                default:
                    return "Select Masters";
            }
        }

        private string getMasterNameForValidation()
        {
            switch (masterType)
            {
                case Controller.Constants.MasterConstants.ACC_MAST:
                    return "Account";
                case Controller.Constants.MasterConstants.ITEM_MAST:
                    return "Item";
                case Controller.Constants.MasterConstants.BROKER_MAST:
                    return "Broker";
                case Controller.Constants.MasterConstants.AGRP_MAST:
                    return "Account Group";
                default:
                    return "Master";
            }
        }
    }
}
