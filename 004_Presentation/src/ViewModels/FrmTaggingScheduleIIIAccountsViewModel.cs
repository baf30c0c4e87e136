/*
 * Holds the state of a dialog that shows two Schedule III tagging strings for one master record:
 * one for the balance sheet and one for profit and loss. The constructor stores the code, creates
 * the listing service, builds the single top bar entry, fills both option lists from OtherServices
 * and sets both taggings to empty strings. loadData then reads the record and turns its I20 and
 * I21 integers into strings, and SetInitialValues can overwrite them with non-empty strings. Back,
 * OK and Save all raise CloseRequested, OK and Save only after ValidateAll, and the caller then
 * reads the chosen strings through the getter methods. AccountListItem is a separate bindable row
 * holding a selection flag, a name and a code.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Input;
using Controller.Helpers;
using Controller.Services;
using Domain.Entities;
using Presentation.Commands;
using Presentation.Helpers;

namespace Presentation.ViewModels
{
    public class FrmTaggingScheduleIIIAccountsViewModel : INotifyPropertyChanged
    {
        #region Variables to store value
        // this will store master code value
        private int _masterCode;
        // Service
        private readonly MastListingService _mastListingService;

        private string _balanceSheetTagging;
        private string _profitLossTagging;


        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

        public string BalanceSheetTagging
        {
            get => _balanceSheetTagging;
            set => setProperty(ref _balanceSheetTagging, value);
        }
        public string ProfitLossTagging
        {
            get => _profitLossTagging;
            set => setProperty(ref _profitLossTagging, value);
        }

        public ObservableCollection<string> BalanceSheetOptions { get; set; }
        public ObservableCollection<string> ProfitLossOptions { get; set; }
        #endregion

        #region Declaring icommands
        public ICommand OkCommand { get; private set; }
        public ICommand SaveCommand { get; private set; }
        #endregion

        #region Events
        public event EventHandler? CloseRequested;
        #endregion

        #region Constructors and Destructors
        public FrmTaggingScheduleIIIAccountsViewModel(int masterCode)
        {
            _masterCode = masterCode;

            // Any exception from creating the service is passed on to the caller, so the dialog
            // does not open with empty taggings.
            try
            {
                _mastListingService = new MastListingService();
            }
            catch (Exception)
            {
                throw;
            }

            // A single entry with UsedForListing false; its back arrow closes the dialog through
            // backCommandExecute.
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText = "Tagging of Schedule III Accounts",
                    UsedForListing = false,
                    StarSource = ImageLoader.LoadImage(@"Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage(@"Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage(@"Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(backCommandExecute),
                },
            };

            // Both lists are filled once here and are not refreshed by loadData.
            BalanceSheetOptions = new ObservableCollection<string>(OtherServices.getAllScheduleIIIAc());
            ProfitLossOptions = new ObservableCollection<string>(OtherServices.getAllPLScheduleIIIAc());

            // Starting from empty strings keeps the getters from returning null until something
            // assigns null to a tagging.
            BalanceSheetTagging = "";
            ProfitLossTagging = "";

            // icommand
            OkCommand = new RelayCommand(okCommandExecute);
            // Save shares the OK handler, so both validate and close in the same way.
            SaveCommand = new RelayCommand(okCommandExecute);
        }
        #endregion

        #region Load data functions and fill mast listing
        /// <summary>
        /// Call this after construction; if SetInitialValues runs afterwards, its non-empty
        /// arguments replace what this method set.
        /// </summary>
        public void loadData()
        {
            try
            {
                // A null service leaves both taggings at the empty strings set in the
                // constructor.
                if (_mastListingService == null)
                    return;

                if (_masterCode == 0)
                    return;

                Master1Entity masterData = _mastListingService.getMaster1ByCode(_masterCode);

                if (masterData != null)
                {

                    // A null I20 is passed to the converter as 0; the string that 0 maps to is
                    // decided by OtherServices.
                    int value = masterData.I20 ?? 0;
                    // The converters require an out location; the first value is overwritten by
                    // the second call and neither is read here.
                    int sheetLocation;
                    BalanceSheetTagging = OtherServices.convertBSScheduleIIIAcIntToStr(value, out sheetLocation);

                    int valueProfitLoss = masterData.I21 ?? 0;
                    ProfitLossTagging = OtherServices.convertPLScheduleIIIAcIntToStr(valueProfitLoss, out sheetLocation);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        // Method to set initial values for balance sheet and profit loss taggings
        public void SetInitialValues(string balanceSheet, string profitLoss)
        {
            // A null or empty argument keeps the current tagging, so this method cannot clear a
            // value.
            if (!string.IsNullOrEmpty(balanceSheet))
            {
                BalanceSheetTagging = balanceSheet;
            }

            if (!string.IsNullOrEmpty(profitLoss))
            {
                ProfitLossTagging = profitLoss;
            }
        }
        #endregion

        #region Can execute and execute function of all methods
        // Method to get the balance sheet tagging value as string
        public string GetBalanceSheetTaggingString()
        {
            return BalanceSheetTagging!;
        }

        // Method to get the profit loss tagging value as string
        public string GetProfitLossTaggingString()
        {
            return ProfitLossTagging!;
        }

        /// <summary>
        /// Returns the tagging string itself, not a number, and maps null to an empty string.
        /// </summary>
        public string GetBalanceSheetTaggingInt()
        {
            if (BalanceSheetTagging != null)
                return BalanceSheetTagging!;
            return "";
        }

        public string GetProfitLossTaggingInt()
        {
            if (ProfitLossTagging != null)
                return ProfitLossTagging!;
            return "";
        }

        /// <summary>
        /// Closes without running ValidateAll, and sends the same EventArgs.Empty as OK, so
        /// listeners cannot tell the two paths apart from the event alone.
        /// </summary>
        private void backCommandExecute(object obj)
        {
            CloseRequested?.Invoke(this, EventArgs.Empty);
        }

        private void okCommandExecute(object obj)
        {
            if (!ValidateAll())
                return;

            CloseRequested?.Invoke(this, EventArgs.Empty);
        }
        #endregion

        #region Validations functions
        /// <summary>
        /// Returns true, so okCommandExecute always goes on to raise CloseRequested.
        /// </summary>
        private bool ValidateAll()
        {
            return true;
        }
        #endregion


        #region  Others

        public event PropertyChangedEventHandler? PropertyChanged;

        protected virtual void onPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string? propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// For example, setting BalanceSheetTagging to the string it already holds returns false
        /// and raises no event, while a new value is stored and announced under the caller's
        /// property name, which CallerMemberName supplies.
        /// </summary>
        protected bool setProperty<T>(ref T field, T value,
                                      [System.Runtime.CompilerServices.CallerMemberName] string? propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
                return false;

            field = value;
            onPropertyChanged(propertyName);

            return true;
        }
        #endregion
    }

    /// <summary>
    /// A bindable list row whose setters raise PropertyChanged on every assignment, even when the
    /// value does not change, unlike setProperty above.
    /// </summary>
    public class AccountListItem : INotifyPropertyChanged
    {
        private bool _isSelected;
        private string _accountName;
        private long _masterCode;

        public event PropertyChangedEventHandler? PropertyChanged;

        protected void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string prop = null!)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(prop));
        }

        public bool isSelected
        {
            get => _isSelected;
            set { _isSelected = value; OnPropertyChanged(nameof(isSelected)); }
        }

        public string accountName
        {
            get => _accountName;
            set { _accountName = value; OnPropertyChanged(nameof(accountName)); }
        }

        /// <summary>
        /// Stored as a long, while the view model above keeps its master code as an int.
        /// </summary>
        public long masterCode
        {
            get => _masterCode;
            set { _masterCode = value; OnPropertyChanged(nameof(masterCode)); }
        }
    }
}
