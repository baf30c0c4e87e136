/*
 * Backs a screen titled Mobile App Entries that shows a selectable grid of master entries and a
 * grid of voucher entries. The constructor builds a single top-bar item, then six default
 * MasterEntryItem rows and five default VoucherEntryItem rows, then a save command, in that order.
 * Each grid item raises its own change notifications, so edits to a row update the view without
 * replacing the collection. SaveExecute reports through a standard message box.
 */
using Presentation.Commands;
using Presentation.Helpers;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;

namespace Presentation.ViewModels
{
    public class ImportApprovalFromCloudSyncViewModel : INotifyPropertyChanged
    {
        #region INotifyPropertyChanged Implementation
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Returns false and raises nothing when the new value equals the stored one. object.Equals
        /// is used, so two nulls or two equal strings count as unchanged. Otherwise it stores the
        /// value and raises PropertyChanged for the caller's property name. Callers can use the
        /// result to run follow-up work only on a real change.
        /// </summary>
        protected bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            if (Equals(storage, value))
                return false;

            storage = value;
            OnPropertyChanged(propertyName);
            return true;
        }
        #endregion

        #region Properties
        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

        /// <summary>
        /// Both fields start with fixed display text and change only through their setters, which
        /// skip notification for an unchanged value.
        /// </summary>
        private string _bdepValue = "ABCD";
        public string BdepValue
        {
            get { return _bdepValue; }
            set { SetProperty(ref _bdepValue, value); }
        }

        private string _uidValue = "XXXXXXXX";
        public string UidValue
        {
            get { return _uidValue; }
            set { SetProperty(ref _uidValue, value); }
        }

        /// <summary>
        /// Created once in InitializeCollections. Later changes come from the items' own
        /// notifications, not from replacing these instances.
        /// </summary>
        public ObservableCollection<MasterEntryItem> MasterEntries { get; set; }
        public ObservableCollection<VoucherEntryItem> VoucherEntries { get; set; }

        public ICommand SaveCommand { get; set; }
        #endregion

        #region Constructor
        /// <summary>
        /// TopMenu, the collections and SaveCommand have plain auto-property setters that raise no
        /// notification, so they must all be assigned here, before the view binds.
        /// </summary>
        public ImportApprovalFromCloudSyncViewModel()
        {
            InitializeTopMenu();
            InitializeCollections();
            InitializeCommands();
        }
        #endregion

        #region Initialization
        private void InitializeTopMenu()
        {
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText = "Mobile App Entries",
                    UsedForListing = false,
                    StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(BackCommandExecute)
                }
            };
        }

        /// <summary>
        /// Row counts are fixed at six and five, and each row is a new default item, so the grids
        /// show that many empty rows.
        /// </summary>
        private void InitializeCollections()
        {
            // Initialize Master Entries (6 rows)
            MasterEntries = new ObservableCollection<MasterEntryItem>();
            for (int i = 0; i < 6; i++)
            {
                MasterEntries.Add(new MasterEntryItem());
            }

            // Initialize Voucher Entries (5 rows)
            VoucherEntries = new ObservableCollection<VoucherEntryItem>();
            for (int i = 0; i < 5; i++)
            {
                VoucherEntries.Add(new VoucherEntryItem());
            }
        }

        private void InitializeCommands()
        {
            // CanSave returns true for any argument, so the command's availability never depends
            // on the grid contents.
            SaveCommand = new RelayCommand(SaveExecute, CanSave);
        }
        #endregion

        #region Command Methods
        private void BackCommandExecute(object obj)
        {
        }

        private void SaveExecute(object obj)
        {
            try
            {
                MessageBox.Show("Data saved successfully!", "Success", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Error saving data: {ex.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private bool CanSave(object obj)
        {
            return true;
        }
        #endregion
    }

    #region Helper Classes
    /// <summary>
    /// One row of the master grid. Every setter raises PropertyChanged even when the value is
    /// unchanged, unlike SetProperty in the view model.
    /// </summary>
    public class MasterEntryItem : INotifyPropertyChanged
    {
        private bool _isSelected;
        private string _srNo;
        private string _masterType;
        private string _masterName;
        private string _mobileAppUser;

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set { _isSelected = value; OnPropertyChanged(); }
        }

        public string SrNo
        {
            get { return _srNo; }
            set { _srNo = value; OnPropertyChanged(); }
        }

        public string MasterType
        {
            get { return _masterType; }
            set { _masterType = value; OnPropertyChanged(); }
        }

        public string MasterName
        {
            get { return _masterName; }
            set { _masterName = value; OnPropertyChanged(); }
        }

        public string MobileAppUser
        {
            get { return _mobileAppUser; }
            set { _mobileAppUser = value; OnPropertyChanged(); }
        }
    }
    #endregion
}
