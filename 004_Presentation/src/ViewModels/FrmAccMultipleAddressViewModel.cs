/*
 * Backs a page that edits a list of account aliases, each an AddressDTO that can also carry
 * address, GSTIN and contact fields. The view model holds no grid of its own and talks to the view
 * only through events: LoadDataRequested and LoadDefaultDataRequested ask the view to show rows,
 * SaveAddressesRequested hands rows back, and CloseRequested asks it to close. The caller first
 * fills it through setData. The OK command raises SaveAddressesRequested with null, and the view
 * passes its rows to finalizeSave. finalizeSave stamps each row's Mode, clears or flags address
 * fields, and validates alias names; only when every name passes does it raise
 * SaveAddressesRequested with the list and then CloseRequested.
 */
using Controller.Constants;
using Controller.DTOs;
using CrossCutting.Constants;
using Presentation.Commands;
using Presentation.Helpers;
using Presentation.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;

namespace Presentation.ViewModels
{
    /// <summary>
    /// Notifies through its own setProperty helper; AdditionalInformation, Addresses and TopMenu
    /// bypass it and raise no PropertyChanged.
    /// </summary>
    public class FrmAccMultipleAddressViewModel : INotifyPropertyChanged
    {
        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }
        private string _additionalInformation;
        public string AdditionalInformation
        {
            get => _additionalInformation;
            // Stores the value and raises AdditionalInfoSelectionChanged on every assignment, even
            // when the value is unchanged, and raises no PropertyChanged, so the view learns of a
            // new selection only through that event.
            set
            {
                _additionalInformation = value;
                AdditionalInfoSelectionChanged?.Invoke(this, value);
            }
        }

        private ObservableCollection<string> _additionalInfoOptions;
        public ObservableCollection<string> AdditionalInfoOptions
        {
            get => _additionalInfoOptions;
            set => setProperty(ref _additionalInfoOptions, value);
        }

        // Local instance of Addresses for view binding and modifications
        public List<AddressDTO> Addresses { get; set; } = new List<AddressDTO>();

        public ICommand OkCommand { get; private set; }

        private string _accName;
        public string AccName
        {
            get => _accName;
            set => setProperty(ref _accName, value);
        }

        private string _alias;
        public string Alias
        {
            get => _alias;
            set => setProperty(ref _alias, value);
        }

        private Visibility _additionalInfoVisibility;
        public Visibility AdditionalInfoVisibility
        {
            get => _additionalInfoVisibility;
            set => setProperty(ref _additionalInfoVisibility, value);
        }

        /// <summary>
        /// Each event is raised with a null-conditional call, so a request with no subscriber is
        /// simply dropped.
        /// </summary>
        public event EventHandler CloseRequested;
        public event EventHandler<string> AdditionalInfoSelectionChanged;
        public event EventHandler<List<AddressDTO>> SaveAddressesRequested;
        public event EventHandler LoadDataRequested;
        public event EventHandler<AddressDTO> LoadDefaultDataRequested;

        /// <summary>
        /// Kept from setData for loadDefaultData, which only ever sends its first entry.
        /// </summary>
        private List<AddressDTO> _defaultData;

        public FrmAccMultipleAddressViewModel()
        {
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText = "Multiple Alias",
                    UsedForListing = false,
                    StarSource = ImageLoader.LoadImage(@"Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage(@"Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage(@"Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(backCommandExecute)
                }
            };

            AdditionalInfoOptions = new ObservableCollection<string>
            {
                "Address, GSTIN and Contact Details",
                "None"
            };
            // Runs before any handler can subscribe, so the AdditionalInfoSelectionChanged raised
            // by these assignments reaches no one. With the setting off, the selector is hidden
            // and finalizeSave forces Mode None whatever is selected.
            if (CompSettings.DiffAddContactInAccMulAlias)
            {
                AdditionalInfoVisibility = Visibility.Visible;
                AdditionalInformation = "Address, GSTIN and Contact Details";
            }
            else
            {
                AdditionalInfoVisibility = Visibility.Collapsed;
                AdditionalInformation = "None";
            }

            OkCommand = new RelayCommand(_ => saveAddresses());
        }

        public void setData(List<AddressDTO> existingAddresses, List<AddressDTO> defaultData)
        {
            // Keeps the caller's list itself rather than a copy, so the in-place edits made later
            // in finalizeSave show in the caller's objects; a null list becomes an empty one.
            Addresses = existingAddresses ?? new List<AddressDTO>();

            _defaultData = defaultData;

            // Set AdditionalInformation based on existing data
            if (Addresses.Count > 0)
            {
                // Mode '0' = None, '11' = Address, GSTIN and Contact Details
                int modeVal = 0;
                // A Mode that fails to parse leaves modeVal at 0 and so selects "None". Only the
                // first address decides: Modes "11" then "0" select the full option.
                int.TryParse(Addresses[0].Mode, out modeVal);

                if (modeVal == 0)
                {
                    AdditionalInformation = "None";
                }
                else
                {
                    AdditionalInformation = "Address, GSTIN and Contact Details";
                }
            }
            else
            {
              
                // With no existing aliases the full option is chosen even when the setting is off
                // and the selector hidden; in that case finalizeSave still writes None.
                AdditionalInformation = "Address, GSTIN and Contact Details";
            }

            // Raised last, so handlers see Addresses and AdditionalInformation already updated.
            LoadDataRequested?.Invoke(this, EventArgs.Empty);
        }

        private void backCommandExecute(object obj)
        {
            // Prefers the navigation stack; CloseRequested is raised only when there is nothing to
            // go back to.
            if (NavigationService.Instance.CanGoBack)
            {
                NavigationService.Instance.GoBack();
                return;
            }

            CloseRequested?.Invoke(this, EventArgs.Empty);
        }

        private bool validateAddresses()
        {
            if (Addresses == null) return true;

            // Case-insensitive, so "Shop" as entry 1 and "SHOP" as entry 2 fail at entry 2 as
            // duplicates.
            var aliases = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

            // Stops at the first failing entry with a single popup, using 1-based entry numbers.
            // AccName and Alias are compared only when they are non-empty, so an empty main name
            // or alias never rejects an entry.
            for (int i = 0; i < Addresses.Count; i++)
            {
                var item = Addresses[i];
                
                // 1. Blank Check
                if (string.IsNullOrWhiteSpace(item.AliasName))
                {
                    PopupService.Instance.FieldInvalidMsg($"Entry No. {i + 1}: Account Alias cannot be blank.", "Invalid Data !!");
                    return false;
                }

                // 2. Duplicate Row Check
                if (aliases.Contains(item.AliasName))
                {
                    PopupService.Instance.FieldInvalidMsg($"Entry No. {i + 1}: Duplicate Alias '{item.AliasName}' found.", "Invalid Data !!");
                    return false;
                }
                aliases.Add(item.AliasName);

                // 3. Cross-Field Duplication Check (vs Main Account)
                if (!string.IsNullOrEmpty(AccName) && string.Equals(item.AliasName, AccName, StringComparison.OrdinalIgnoreCase))
                {
                    PopupService.Instance.FieldInvalidMsg($"Entry No. {i + 1}: Account Alias cannot be same as Main Account Name.", "Invalid Data !!");
                    return false;
                }

                // 4. Cross-Field Duplication Check (vs Main Alias)
                if (!string.IsNullOrEmpty(Alias) && string.Equals(item.AliasName, Alias, StringComparison.OrdinalIgnoreCase))
                {
                    PopupService.Instance.FieldInvalidMsg($"Entry No. {i + 1}: Account Alias cannot be same as Main Account Alias.", "Invalid Data !!");
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Handlers of SaveAddressesRequested get null here and the real list later from
        /// finalizeSave, so they have to tell the two cases apart by the argument.
        /// </summary>
        private void saveAddresses()
        {
            SaveAddressesRequested?.Invoke(this, null); // Let View provide data and call finalizeSave
        }

        public void finalizeSave(List<AddressDTO> addresses)
        {
            // Replaces the list given to setData with whatever the view passes; those objects are
            // then modified in place.
            Addresses = addresses;
            string modeToSet;
            // Mode is stored as the enum's integer value in text form, the same form setData
            // parses back.
            if (!CompSettings.DiffAddContactInAccMulAlias)
            {
                modeToSet = ((int)AddressInclusionMode.None).ToString();
            }
            else
            {
                // A null or empty selection counts as the full option; any other text, including
                // "None", gives None.
                modeToSet = (AdditionalInformation == "Address, GSTIN and Contact Details" || string.IsNullOrEmpty(AdditionalInformation))
                            ? ((int)AddressInclusionMode.AddressWithGstnAndContact).ToString()
                            : ((int)AddressInclusionMode.None).ToString();
            }

            if (Addresses != null)
            {
                foreach (var addr in Addresses)
                {
                    addr.Mode = modeToSet;
                    // The address fields themselves are kept; BlankAddressLines only records
                    // whether all four lines are empty or whitespace.
                    if (modeToSet == ((int)AddressInclusionMode.AddressWithGstnAndContact).ToString())
                    {
                        // If the address lines are empty, set blank=true
                        if (string.IsNullOrWhiteSpace(addr.Address1) && string.IsNullOrWhiteSpace(addr.Address2) &&
                            string.IsNullOrWhiteSpace(addr.Address3) && string.IsNullOrWhiteSpace(addr.Address4))
                        {
                            addr.BlankAddressLines = true;
                        }
                        else
                        {
                            addr.BlankAddressLines = false;
                        }
                    }
                    else if (modeToSet == ((int)AddressInclusionMode.None).ToString())
                    {
                        // In None mode every field listed here is emptied and Distance is set to
                        // 0; AliasName is left as it is.
                        addr.Address1 = "";
                        addr.Address2 = "";
                        addr.Address3 = "";
                        addr.Address4 = "";
                        addr.Place = "";
                        addr.Station = "";
                        addr.Distance = 0;
                        addr.StateName = "";
                        addr.PINCode = "";
                        addr.GSTNo = "";
                        addr.Mobile = "";
                        addr.Email = "";
                        addr.ITPAN = "";
                        addr.AadharNo = "";
                        addr.AccName = "";
                        addr.Contact = "";
                        addr.BlankAddressLines = false;
                    }
                }
            }

            // Validation runs after the Mode and field changes above, so a failed check leaves
            // those changes in the objects while neither save nor close is raised.
            if (!validateAddresses()) return;
            
            // Both events fire only after every alias has passed validateAddresses, save first and
            // close second.
            SaveAddressesRequested?.Invoke(this, Addresses);
            CloseRequested?.Invoke(this, EventArgs.Empty);
        }

        public void loadDefaultData()
        {
            // Nothing is raised when setData received no defaults or an empty list.
            if (_defaultData != null && _defaultData.Count > 0)
            {
                LoadDefaultDataRequested?.Invoke(this, _defaultData[0]);
            }
        }   

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void onPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected bool setProperty<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            // An equal value returns false without notifying, so assigning the same value again
            // raises nothing.
            if (EqualityComparer<T>.Default.Equals(field, value)) return false;
            field = value;
            onPropertyChanged(propertyName);
            return true;
        }
    }
}
